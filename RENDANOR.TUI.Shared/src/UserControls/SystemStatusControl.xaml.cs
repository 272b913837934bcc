/*
 * Holds a SystemStatus object and a command for acknowledging errors in dependency properties, so
 * its markup can bind to them. It draws on a transparent background with the secondary foreground
 * brush from resourceDictionary. Neither property has a change callback, so new values reach the
 * view only through bindings.
 */
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Services.CommandService;
using System.Windows;
using System.Windows.Media;

namespace RENDANOR.TUI.UserControls {

    public partial class SystemStatusControl : UserControlBase {
        /// <summary>
        /// Only assigning a different SystemStatus object changes this property. Changes made
        /// inside the same instance are not seen by the property itself.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(SystemStatus), typeof(SystemStatusControl));

        public static readonly DependencyProperty AckErrorCmdProperty =
            DependencyProperty.Register("AckErrorCmd", typeof(IUiCommand), typeof(SystemStatusControl));

        public SystemStatus Status {
            get { return (SystemStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public IUiCommand AckErrorCmd {
            get { return (IUiCommand)GetValue(AckErrorCmdProperty); }
            set { SetValue(AckErrorCmdProperty, value); }
        }

        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"];
        internal override SolidColorBrush DefaultBackgroundBrush => new SolidColorBrush(Colors.Transparent);

        public SystemStatusControl() {
            InitializeComponent();
        }
    }
}
