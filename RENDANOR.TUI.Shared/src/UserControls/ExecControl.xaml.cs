/*
 * Holds a start command and a stop command in dependency properties, so the hosting view can set
 * them by binding. The control has no logic of its own and only stores the command objects it is
 * given.
 */
using RENDANOR.TUI.Shared.Services.CommandService;
using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for ExecControl.xaml
    /// </summary>
    public partial class ExecControl : UserControl {
        /// <summary>
        /// Both properties are registered without metadata, so each one is null until it is set and
        /// no callback runs when its value changes.
        /// </summary>
        public static readonly DependencyProperty CmdStartProperty =
            DependencyProperty.Register("CmdStart", typeof(IUiCommand), typeof(ExecControl));

        public static readonly DependencyProperty CmdStopProperty =
            DependencyProperty.Register("CmdStop", typeof(IUiCommand), typeof(ExecControl));

        public IUiCommand CmdStart {
            get { return (IUiCommand)GetValue(CmdStartProperty); }
            set { SetValue(CmdStartProperty, value); }
        }

        public IUiCommand CmdStop {
            get { return (IUiCommand)GetValue(CmdStopProperty); }
            set { SetValue(CmdStopProperty, value); }
        }

        public ExecControl() {
            InitializeComponent();
        }
    }
}
