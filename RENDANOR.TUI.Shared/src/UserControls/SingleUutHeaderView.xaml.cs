using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for SingleUutHeaderView.xaml
    /// </summary>
    public partial class SingleUutHeaderView : UserControl {
        /// <summary>
        /// Plain UserControl that does not get the UserControlBase brush defaults.
        /// </summary>
        public SingleUutHeaderView() {
            InitializeComponent();
        }
    }
}
