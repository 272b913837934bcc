using System.Windows;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for SessionStatistics.xaml
    /// </summary>
    public partial class SessionStatistics : StatisticsBase {
        /// <summary>
        /// The StatisticsSession data and the pie-label sizing come from StatisticsBase.
        /// </summary>
        public SessionStatistics() {
            InitializeComponent();
        }
    }
}
