using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Result statistics per product (long-term or session) with their totals, the row filters and
    /// the reset commands of <see cref="ResultStatisticsViewModel"/>.
    /// </summary>
    [Export("ResultStatisticsView")]
    public partial class ResultStatisticsView : UserControl
    {
        public ResultStatisticsView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ResultStatisticsView(ResultStatisticsViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
