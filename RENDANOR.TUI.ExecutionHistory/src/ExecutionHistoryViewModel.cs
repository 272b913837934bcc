#region using

using DevExpress.Xpf.Grid;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Modules.Properties;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Commands;
using Prism.Mef.Modularity;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

#endregion

namespace RENDANOR.TUI.ExecutionHistory
{
    /// <summary>
    /// This is a Prism module that owns the shared history queue, registers its menu commands, and
    /// follows new test results.
    /// </summary>
    [Export, ModuleExport(typeof(ExecutionHistoryViewModel))]
    public class ExecutionHistoryViewModel : ModuleBase
    {
        #region private and protected fields
        private bool _autoScroll;
        private ExecutionResult _currentResult;
        [Import]
        private FixedSizedQueue<ExecutionResult> history { get; set; }

        #endregion

        private const string PROPNAME_REPORTFILE = "ReportFile";

        public DelegateCommand<object> ShowReportFileCommand { get ; set ; }

        public bool AutoScroll
        { 
            get => _autoScroll;
            set
            {
                if (_autoScroll == value)
                {
                    return;
                }

                // The change is persisted before the field is set. The equality check above keeps
                // the write from repeating when the setter is called with the current value.
                base.Settings.AutoScrollExecutionHistory = value;
                _autoScroll = value;

                OnPropertyChanged(nameof(AutoScroll));
            }
        }

        /// <summary>
        /// Gets or sets the current execution result.
        /// </summary>
        public ExecutionResult CurrentResult
        {
            get => _currentResult;
            set
            {
                if (_currentResult == value)
                {
                    return;
                }
                _currentResult = value;
                OnPropertyChanged(nameof(CurrentResult));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionHistoryViewModel"/> class.
        /// </summary>
        public ExecutionHistoryViewModel() : base()
        {
            base.Title = Resources.EXECHISTORY_TXT_Title;

            ICommandRegistry commandRegistry = base.CmdRegistry;
            // The trailing true and false flags differ between the show and reset commands. Both
            // sit at the default position.
            commandRegistry.Add(
                new UiCommand(id: "SHOW_EXECHISTORY", 
                text: Resources.EXECHISTORY_TXT_Title, 
                command: new DelegateCommand(() =>
                {
                    RequestNavigate("DockingMainRegion", "ExecutionHistoryView");
                }), CommandPosition.DEFAULT), true);

            commandRegistry.Add(
                new UiCommand(id: "RESET_EXECHISTORY", 
                text: Shared.Properties.Resources.HISTORY_TXT_ResetData, 
                command: new DelegateCommand(() =>
                {
                    ClearHistoryData();
                }), CommandPosition.DEFAULT), false);

            commandRegistry.AddCommandsToMenu("VIEW_MENU", new string[] { "SHOW_EXECHISTORY" });
            commandRegistry.AddCommandsToMenu("DATA_MENU", new string[] { "RESET_EXECHISTORY" });


            // The parameter is the row's report file path from the grid cell binding, and it is
            // opened with the configured external viewer.
            ShowReportFileCommand = new DelegateCommand<object>((o) =>
            {
                Utils.OpenReportFile(o, base.Settings.ExternalReportViewer, AppLog);
            });
        }

        public override void Initialize()
        {
            base.Initialize();

            // The size is applied before the queue is exposed, so the grid never shows more than
            // HistorySize entries. The size is kept in sync later by OnSettingsChanged.
            history.Size = base.Settings.HistorySize;
            History = history;

            base.Settings.PropertyChanged += OnSettingsChanged;
            base.TestController.NewExecutionResult += OnNewExecutionResult;

            // This opens the panel as soon as the module initializes.
            base.CmdRegistry["SHOW_EXECHISTORY"].Command.Execute(null);
            // This is set last so that the setter's write to the settings only happens when the
            // stored value differs from the current one.
            AutoScroll = base.Settings.AutoScrollExecutionHistory;
        }

        /// <summary>
        /// Clears the history data.
        /// </summary>
        /// <remarks>This method removes all entries from the history collection. The operation requires
        /// the appropriate privileges, which are checked before proceeding. If the user lacks the necessary
        /// privileges, the method returns without making any changes.</remarks>
        private void ClearHistoryData()
        {
            // Clearing needs the ConfigDatabase privilege. Without it, nothing happens.
            if (!base.TestController.UserHasPrivilege("ConfigDatabase", true, ""))
            {
                return;
            }

            history.Clear();
        }

        public System.Collections.Generic.IEnumerable<ExecutionResult> History { get; set ; }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // This assumes PropertyName is not null. A null value, which signals that all
            // properties changed, would throw here.
            if (e.PropertyName.Equals(nameof(AppSettings.HistorySize)))
            {
                history.Size = base.Settings.HistorySize;
            }
        }

        private void OnNewExecutionResult(object sender, NewExecutionResultEventArgs e)
        {
            history.Enqueue(e.Result);

            // The new result becomes the current grid item, which makes the view scroll to it
            // through CurrentItemChanged.
            if (_autoScroll)
            {
                CurrentResult = e.Result;
            }
        }
    }
}
