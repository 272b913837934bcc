using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using RENDANOR.TUI.Models;

namespace RENDANOR.TUI.StepResults {

    [Export("StepResultsView")]
    public partial class StepResultsView : UserControl {
        
        [Import(typeof(AppSettings))]
        private AppSettings Settings { get; set; }

        public StepResultsView() {
            InitializeComponent();
        }

        [ImportingConstructor]
        public StepResultsView(StepResultsViewModel viewModel) : this() {
            DataContext = viewModel;
        }

        /// <summary>
        /// When auto scroll is checked, the grid scrolls to the current row after the view model
        /// moves it to the newest result.
        /// </summary>
        private void StepResultsGrid_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e) {
            
            if (chkAutoScroll.IsChecked.Value) {
                this.StepResultsGrid.View.ScrollIntoView(this.StepResultsGrid.View.FocusedRowHandle);
            }
        }
    }
}
