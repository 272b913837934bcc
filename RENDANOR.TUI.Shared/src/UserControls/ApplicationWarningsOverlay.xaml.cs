/*
 * Code-behind for a plain user control that only loads its XAML-defined content when it is
 * constructed.
 */
using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for ApplicationWarningsOverlay.xaml
    /// </summary>
    public partial class ApplicationWarningsOverlay : UserControl {
        public ApplicationWarningsOverlay() {
            InitializeComponent();
        }
    }
}
