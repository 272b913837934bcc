/*
 * Collects step results that TestStand sends as UI messages with a fixed code, keeping one history
 * per execution, and exposes the selected execution's history to the grid. UserMsg_UutStepResult
 * parses each pipe-separated message into a StepResult and appends it to that execution's
 * FixedSizedQueue, which HistoryOf creates on demand. Changes to the socket list, new UUTs and
 * settings changes add, clear, drop or resize those queues. Selecting an execution, either from
 * the controller or from the first result that arrives, swaps CurrentStepResults to that queue.
 * With AutoScroll on, CurrentStepResult follows the newest row of the shown queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Interfaces;
using NationalInstruments.TestStand.Interop.API;
using Prism.Commands;
using Prism.Mef.Modularity;
using RENDANOR.TUI.StepResults.Properties;

namespace RENDANOR.TUI.StepResults {
    [Export]
    [ModuleExport(typeof(StepResultsViewModel))]
    public class StepResultsViewModel : ModuleBase {
    	/// <summary>
    	/// Message code that Initialize registers UserMsg_UutStepResult under with the controller.
    	/// </summary>
    	private const int UIUserMsgUutStepResult = 12100;

        private ExecutionInfo selectedExecution;
        /// <summary>
        /// The queue bound to the grid. It is either one of the dictionary's per-execution queues,
        /// or the placeholder created in Initialize before any execution is selected.
        /// </summary>
        private FixedSizedQueue<StepResult> currentStepResults;
        private StepResult _currentStepResult;
        private bool _autoScroll = true;
        
        #region ShowErrorsCommand
        // Name of the SeqView command
        private const string CMD_SHOW = "SHOW_STEPRESULTS";
        #endregion

        /// <summary>
        /// Keyed by ExecutionId. Every value this class stores is a FixedSizedQueue, and the casts
        /// in HistoryOf, NewUutIdentified and OnSettingsChanged rely on that.
        /// </summary>
        private Dictionary<int, IEnumerable<StepResult>> stepResultsDictionary = new Dictionary<int, IEnumerable<StepResult>>();

        #region AppSettings

        /// <summary>
        /// Max visible rows
        /// </summary>
        public Int32 MaxRows {
            get {
                // The row limit lives in the shared settings rather than in this class, so it
                // persists with them.
                return Settings.StepResultsSize;
            }
            set {
                if (Settings.StepResultsSize == value) return;

                Settings.StepResultsSize = value;
                OnPropertyChanged("MaxRows");
            }

        }

        #endregion AppSettings

        public ExecutionInfo SelectedExecution {
            get {
                // Returns the controller's current execution, while the setter compares against
                // the backing field, which holds the last value assigned here.
                return TestController.CurrentExecutionInfo;
            }
            set {
                if (selectedExecution == value) return;
                selectedExecution = value;
                // A null selection resets the field but keeps the shown queue and raises no change
                // notification.
                if (selectedExecution == null) return;
                TestController.SetCurrentExecution(selectedExecution.ExecutionId);
                
                OnPropertyChanged("SelectedExecution");
                // Switches the grid to this execution's history, creating an empty one if none
                // exists yet.
                var results = HistoryOf(selectedExecution.ExecutionId);

                this.CurrentStepResults = results;

                // Moves the current row to the newest entry so the view can scroll to it.
                if (_autoScroll && results.Count > 0) {
                    CurrentStepResult = results?.Last();
                }

            }
        }

        public StepResult CurrentStepResult {
            get {
                return _currentStepResult;
            }
            set {
                if (_currentStepResult == value)
                    return;
                _currentStepResult = value;
                OnPropertyChanged(nameof(CurrentStepResult));
            }
        }


        public bool AutoScroll {
            get {
                return _autoScroll;
            }
            set {
                if (_autoScroll == value) return;
                // Writes the choice back to settings so it survives restarts.
                Settings.AutoScrollStepResults = value;
                _autoScroll = value;
                OnPropertyChanged("AutoScroll");
            }
        }

        public IEnumerable<ExecutionInfo> AllSockets {
            get { return TestController.AllTestSockets; }
        }


        /// <summary>
        /// Commands
        /// </summary>
        public DelegateCommand<object> ShowReportFileCommand { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public StepResultsViewModel() {

            Title = Properties.Resources.STEPRESULTS_TXT_Title;

            // Publish our command 
            AddMeToMainMenu(CMD_SHOW, Title, "StepResultsView", "stepResultsIcon");
            // Opens a report path (the view passes the current socket's report) with the
            // configured external viewer.
            ShowReportFileCommand = new DelegateCommand<object>(o => Utils.OpenReportFile(o, Settings.ExternalReportViewer, AppLog));
            // Wiring this up in the constructor means socket histories can be added before
            // Initialize runs.
            TestController.AllTestSockets.CollectionChanged += AllTestSockets_CollectionChanged;
        }

        /// <summary>
        /// Called by framework to initialize us
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            TestController.RegisterUIMessageHandler(UIUserMsgUutStepResult, "UiUserMsgUutStepResult", x => UserMsg_UutStepResult(x));
            // A zero size is treated as unset and becomes 500 rows.
            if (MaxRows == 0) MaxRows = 500;
            // Placeholder queue so the grid has something to bind to. It is not in the dictionary,
            // so later resizes skip it.
            CurrentStepResults = new FixedSizedQueue<StepResult>(MaxRows);
            Settings.PropertyChanged += OnSettingsChanged;
            TestController.NewExecutionResult += TestController_NewExecutionResult;
            TestController.NewUutIdentified += TestController_NewUutIdentified;
            TestController.CurrentExecutionInfoChanged += TestController_CurrentExecutionInfoChanged;
            // Runs the module's own menu command so the view opens at startup.
            CmdRegistry[CMD_SHOW].Command.Execute(null);
            // Restores the saved auto scroll state. The setter writes to settings only if the
            // value differs.
            AutoScroll = this.Settings.AutoScrollStepResults;
        }

        private void AllTestSockets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // A Reset (the socket list cleared) carries no OldItems, so every history goes and the
            // next result selects its socket again.
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                stepResultsDictionary.Clear();
                CurrentStepResults?.Clear();
                selectedExecution = null;
            }
            if (e.NewItems != null) {
                foreach (ExecutionInfo item in e.NewItems) {
                    if (!stepResultsDictionary.ContainsKey(item.ExecutionId)) {
                        // Each new socket gets an empty history, while a socket already known
                        // keeps its rows.
                        stepResultsDictionary[item.ExecutionId] = new FixedSizedQueue<StepResult>(MaxRows);
                    }
                }
            }
            if (e.OldItems != null) {
                foreach (ExecutionInfo item in e.OldItems) {
                    if (stepResultsDictionary.ContainsKey(item.ExecutionId)) {
                        stepResultsDictionary.Remove(item.ExecutionId);
                    }
                }
                // Once the last socket is gone, the grid is emptied, since it may still show a
                // removed socket's queue.
                if (stepResultsDictionary.Count == 0) {
                    CurrentStepResults.Clear();
                }
            }
        }

        private void TestController_NewUutIdentified(object sender, NewUutIdentifiedEventArgs e) {
            // A new UUT on a socket clears that socket's history in place, so a grid bound to the
            // same queue stays bound.
            if (stepResultsDictionary.ContainsKey(e.ExecInfo.ExecutionId)) {
                (stepResultsDictionary[e.ExecInfo.ExecutionId] as FixedSizedQueue<StepResult>).Clear();
            }
        }

        private void TestController_CurrentExecutionInfoChanged(object sender, ExecutionInfoChangedEventArgs e) {
            SelectedExecution = e.ExecInfo;
        }

        /// <summary>
        /// UserMsg TestStand event, in this case an Uut
        /// </summary>
        /// <param name="msg">The message provided by the engine</param>
        private void UserMsg_UutStepResult(UIMessage msg) {
            // Messages from executions the controller does not know are dropped.
            ExecutionInfo executionInfo = TestController.FindExecution(msg.Execution.Id);
            if (executionInfo == null) return;
            // Splitting an empty string still gives one empty element, so data is never empty
            // below.
            var data = msg.StringData.Split('|');
            StepResult result = new StepResult();
            // An empty message becomes a placeholder row stamped with the current time, and Valid
            // stays false.
            if (string.IsNullOrEmpty(msg.StringData)) {
                result.DisplayText = "- " + Properties.Resources.STEPRESULTS_TXT_EmptyMessage + " -";
                result.Timestamp = DateTime.Now.ToShortTimeString();
            } else {
                var dataCount = data.Length;
                // The expected layout is text|measurement|tag|timestamp|verdict.
                if (dataCount == 5) {
                    result.DisplayText = data[0].Trim();
                    result.Measurement = data[1].Trim();
                    result.Tag = data[2].Trim();
                    result.Timestamp = data[3].Trim();
                    result.Verdict = data[4].Trim();
                    result.Valid = true;
                } else {
                    // Adjust what we display based upon how many data we found
                    int displayCount = 1; 
                    // With more than five fields, the leading extras are rejoined as the text so
                    // the last four still map to the columns. For example, "a|b|c|d|e|f|g" gives 7
                    // fields and displayCount 3, so the text is "a|b|c" (untrimmed) and the
                    // remaining columns are d, e, f, g.
                    if (dataCount > 5) {
                        // Combine all remaining data as the display text if more than one message arrived
                        displayCount = dataCount - 4;
                        result.DisplayText = string.Join("|", data.Take(displayCount).ToArray());
                    } else if (data.Length > 0) {
                        // Just set the first element as the display text value
                        result.DisplayText = data[0].Trim();
                    }
                    // With fewer than five fields, displayCount stays 1 and the columns fill left
                    // to right. For example, "x|y" sets text x and measurement y, and the
                    // timestamp falls back to now.
                    if (dataCount > 1) {
                        result.Measurement = data[displayCount].Trim();
                    }
                    if (dataCount > 2) {
                        result.Tag = data[displayCount + 1].Trim();
                    }
                    if (dataCount > 3) {
                        result.Timestamp = data[displayCount + 2].Trim();
                    } else {
                        result.Timestamp = DateTime.Now.ToShortTimeString();
                    }
                    if (dataCount > 4) {
                        result.Verdict = data[displayCount + 3].Trim();
                    }
                    result.Valid = false;
                }
                // A leading '#' marks a heading row: the mark is stripped, the row is formatted as
                // a heading and its timestamp is blanked.
                if (result.DisplayText.StartsWith("#")) {
                    result.DisplayText = result.DisplayText.Substring(1);
                    result.Format = "Heading";
                    result.Timestamp = string.Empty;
                }
            }
            // Creates the history if this execution was never announced through AllTestSockets.
            var stepResultsList = HistoryOf(executionInfo.ExecutionId);
            stepResultsList.Enqueue(result);

            // Reference comparison: the current row moves only when the result belongs to the
            // execution being shown.
            if (_autoScroll && CurrentStepResults == stepResultsList) {
                CurrentStepResult = result;
            }

            // The first result after startup or a Reset selects its own execution, which brings
            // its history into view.
            if (selectedExecution == null) {
                SelectedExecution = executionInfo;
            }
        }

        /// <summary>
        /// The socket's history, created on first use for a socket that was not announced through
        /// AllTestSockets.
        /// </summary>
        private FixedSizedQueue<StepResult> HistoryOf(int executionId) {
            // Sized from MaxRows at creation. Later size changes reach existing queues through
            // OnSettingsChanged.
            if (!stepResultsDictionary.ContainsKey(executionId)) {
                stepResultsDictionary[executionId] = new FixedSizedQueue<StepResult>(MaxRows);
            }
            return stepResultsDictionary[executionId] as FixedSizedQueue<StepResult>;
        }

        public FixedSizedQueue<StepResult> CurrentStepResults {
            get {
                return currentStepResults;
            }
            set {
                // Replacing the queue notifies the grid, which then rebinds to the other
                // execution's rows.
                if (currentStepResults == value) return;
                currentStepResults = value;
                OnPropertyChanged("CurrentStepResults");
            }
        }

        private void TestController_NewExecutionResult(object sender, NewExecutionResultEventArgs e) {
            
        }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e) {
            // Resizes every stored history in place to the new limit.
            if (e.PropertyName.Equals("StepResultsSize")) {
                foreach (IEnumerable<StepResult> results in stepResultsDictionary.Values) {
                    (results as FixedSizedQueue<StepResult>).Size = Settings.StepResultsSize;
                }
            }
        }
    }
}
