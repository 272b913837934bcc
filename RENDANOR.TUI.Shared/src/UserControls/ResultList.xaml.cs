/*
 * Holds the recent execution results and a command for opening a report file in dependency
 * properties, so its markup can bind to them. Its colours pair a transparent background with the
 * secondary operator-view foreground brush, which is looked up by key in resourceDictionary.
 */
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using Prism.Commands;
using System.Windows;
using System.Windows.Media;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for ResultList.xaml
    /// </summary>
    public partial class ResultList : UserControlBase {
        /// <summary>
        /// Only assigning a different queue object counts as a change to this property. The control
        /// registers no callback, so it does not watch the contents of the queue itself.
        /// </summary>
        public static readonly DependencyProperty LastResultsProperty =
            DependencyProperty.Register("LastResults", typeof(FixedSizedQueue<ExecutionResult>), typeof(ResultList));

        /// <summary>
        /// The property is typed as DelegateCommand&lt;object&gt;, so WPF rejects any value that is
        /// not a Prism delegate command with exactly that type argument.
        /// </summary>
        public static readonly DependencyProperty ShowReportFileCommandProperty =
            DependencyProperty.Register("ShowReportFileCommand", typeof(DelegateCommand<object>), typeof(ResultList));

        public FixedSizedQueue<ExecutionResult> LastResults {
            get { return (FixedSizedQueue<ExecutionResult>)GetValue(LastResultsProperty); }
            set { SetValue(LastResultsProperty, value); }
        }

        public DelegateCommand<object> ShowReportFileCommand {
            get { return (DelegateCommand<object>)GetValue(ShowReportFileCommandProperty); }
            set { SetValue(ShowReportFileCommandProperty, value); }
        }

        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"];
        internal override SolidColorBrush DefaultBackgroundBrush => new SolidColorBrush(Colors.Transparent);

        public ResultList() {
            InitializeComponent();
        }
    }
}
