using System.ComponentModel.Composition;
using System.Windows.Controls;
using RENDANOR.TUI.Shared.Interfaces;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Empty operator page, shown when no custom operator view is installed. It sorts after every
    /// other operator view, and the main window drops it as soon as another one is present.
    /// </summary>
    [Export("FallbackOperatorView")]
    [Export(typeof(IOperatorView))]
    public partial class FallbackOperatorView : UserControl, IOperatorView
    {
        public int Position { get; set; } = int.MaxValue;

        public FallbackOperatorView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FallbackOperatorView(FallbackOperatorViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
