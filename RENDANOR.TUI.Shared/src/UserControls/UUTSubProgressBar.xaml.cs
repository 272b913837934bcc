/*
 * Code-behind for a plain WPF UserControl, not UserControlBase, so it gets no themed colour
 * defaults and holds no state of its own.
 */
namespace RENDANOR.TUI.UserControls
{
    using RENDANOR.TUI.Shared;
    using RENDANOR.TUI.Shared.Interfaces;
    using Models;

    using NationalInstruments.TestStand.Interop.API;

    using NLog;

    using Prism.Commands;
    using Prism.Events;

    using System.Windows;
    using System.Windows.Controls;

    using RENDANOR.TUI.Shared.Base;
    using TS = Shared.Models;

    /// <summary>
    /// Interaction logic for UUTSubProgressBar.xaml
    /// </summary>
    public partial class UutSubProgressBar : UserControl
    {
        public UutSubProgressBar()
        {
            // InitializeComponent builds the elements declared in the XAML; without it the control
            // shows nothing.
            InitializeComponent();           
        }
    }
}
