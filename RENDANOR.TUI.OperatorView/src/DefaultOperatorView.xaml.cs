/*
 * Exported to MEF both under the "DefaultOperatorView" contract name and as IOperatorView. When
 * MEF builds the control, the importing constructor first chains to the parameterless one, which
 * builds the XAML and sets Position to 42, and then binds the injected view model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RENDANOR.TUI.Shared.Interfaces;

namespace RENDANOR.TUI.OperatorView
{
    [Export("DefaultOperatorView")]
    [Export(typeof(IOperatorView))]
    public partial class DefaultOperatorView : UserControl, IOperatorView
    {
        public int Position { get; set; }


        public DefaultOperatorView()
        {
            InitializeComponent();
            Position = 42;
        }

        [ImportingConstructor]
        public DefaultOperatorView(DefaultOperatorViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
