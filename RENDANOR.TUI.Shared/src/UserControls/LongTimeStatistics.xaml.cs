using System.Windows;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for LongTimeStatistics.xaml
    /// </summary>
    public partial class LongTimeStatistics : StatisticsBase {
        /// <summary>
        /// The StatisticsSession data and the pie-label sizing come from StatisticsBase.
        /// </summary>
        public LongTimeStatistics() {
            InitializeComponent();
        }
    }
}
