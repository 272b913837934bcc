/*
 * Code-behind for a plain WPF UserControl that does not derive from UserControlBase, so it gets no
 * themed colour defaults; its constructor only loads the markup.
 */
namespace RENDANOR.TUI.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    using Prism.Commands;

    using RENDANOR.TUI.Shared;
    using RENDANOR.TUI.Shared.Interfaces;
    using RENDANOR.TUI.Models;
    using NationalInstruments.TestStand.Interop.API;
    using NLog;
    using RENDANOR.TUI.Shared.Base;

    public partial class SingleUutView : UserControl
    {
        public SingleUutView()
        {
            InitializeComponent();
        }
    }
}
