/*
 * Code-behind for a list view that makes its auto-sized grid columns fit their content again each
 * time the list is resized.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for EnvVarView.xaml
    /// </summary>
    public partial class EnvVarView : UserControlBase {

        public EnvVarView() {
            InitializeComponent();
        }

        /// <summary>
        /// Setting each auto-width column to its ActualWidth and then back to NaN makes WPF measure
        /// that column again. Columns that have a fixed width are left alone.
        /// </summary>
        private void lvUsers_SizeChanged(object sender, SizeChangedEventArgs e) {
            foreach (var column in ((GridView)lvUsers.View).Columns) {
                if (double.IsNaN(column.Width)) {
                    column.Width = column.ActualWidth;
                    column.Width = double.NaN;
                }
            }
        }

    }
}
