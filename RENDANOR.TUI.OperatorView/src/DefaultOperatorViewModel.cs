/*
 * Drives the operator screen. The constructor subscribes to test-controller events, settings
 * changes, the shared user-changed event and changes to the socket collection, and it registers
 * the error-acknowledge command. Initialize then creates collection views that filter environment
 * variables by group and sort sockets by PanelNr. Later events swap these views' sources and raise
 * change notifications so bindings pick up each new View. Socket-count or layout-setting changes
 * recompute the uniform-grid columns, rows and orientation in SetParallelViewUniformGrid.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Modules;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Models;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.OperatorView.Properties;
using Prism.Commands;
using Prism.Events;
using Prism.Mef.Modularity;
using Prism.Regions;
using Resources = RENDANOR.TUI.Shared.Properties.Resources;

namespace RENDANOR.TUI.OperatorView
{
    [ModuleExport(typeof(DefaultOperatorViewModel)), Export]
    public class DefaultOperatorViewModel : ModuleBase
    {
        private CollectionViewSource cvsUutInfo = new CollectionViewSource();
        private CollectionViewSource cvsStationInfo = new CollectionViewSource();
        private CollectionViewSource cvsExecutionInfo = new CollectionViewSource();
        /// <summary>
        /// The constructor replaces this queue through the LastResults setter, which also raises a
        /// change notification.
        /// </summary>
        private FixedSizedQueue<ExecutionResult> lastResults = new FixedSizedQueue<ExecutionResult>(5);
        private TestProject project;
        private ExecutionInfo selectedExecution;
        private int parallelViewNumberColumns;
        private Orientation uutGridOrientation;
        private int numRows;
        private IUiCommand showTestProjectHelpCommand;
        private DelegateCommand showOverlayWarningsCommand;
        private bool showOverlayWarnings;

        public DefaultOperatorViewModel()
        {
            // A placeholder project, so bindings show the "no project loaded" label before any
            // TestProjectLoaded event arrives.
            Project = new TestProject { Description = "", Label = Resources.TC_TXT_NoProjectLoaded, TsSequenceFile = string.Empty, Id = string.Empty };
            LastResults = new FixedSizedQueue<ExecutionResult>(300);
            TestController.NewExecutionResult += new EventHandler<NewExecutionResultEventArgs>(TestController_NewExecutionResult);
            TestController.TestProjectLoaded += new EventHandler<TestProjectLoadedEventArgs>(TestController_TestProjectLoaded);
            TestController.CurrentExecutionInfoChanged += new EventHandler<ExecutionInfoChangedEventArgs>(TestController_CurrentExecutionInfoChanged);
            Settings.PropertyChanged += new PropertyChangedEventHandler(Settings_PropertyChanged);
            // Runs on the UI thread, so the UserName notification is raised where bindings expect
            // it.
            SharedEvents.GetEvent<CurrentUserChangedEvent>().Subscribe(arg => SharedEvents_CurrentUserChanged(arg), ThreadOption.UIThread);
            Executions.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Executions_CollectionChanged);
            // Hands the bound command parameter to Utils.OpenReportFile along with the configured
            // external viewer and the log.
            ShowReportFileCommand = new DelegateCommand<object>(o=> Utils.OpenReportFile(o, Settings.ExternalReportViewer, AppLog));
            // The acknowledge command that AckErrorCmd reads from the registry.
            CmdRegistry.Add(new UiCommand("SYSSTAT_ACK_ERROR", Resources.CORE_TXT_AcknowledgeError, new DelegateCommand(() => Status.AcknowledgeError())), false);
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two layout settings change the grid, so other setting changes are ignored
            // here.
            if(e.PropertyName == "UutColumns" || e.PropertyName == "VerticalUutOrientation")
            {
                SetParallelViewUniformGrid();
            }
        }

        #region Module Members  
        public override void Initialize()
        {
            cvsUutInfo.IsLiveFilteringRequested = true;
            cvsUutInfo.Filter += new FilterEventHandler(cvsUutInfo_Filter);
            // With no current execution the source is null and the UUT view stays empty until
            // CurrentExecutionInfoChanged supplies one.
            cvsUutInfo.Source = TestController.CurrentExecutionInfo?.EnvVars;
            // A CollectionViewSource produces a new View when its Source is set, so bindings must
            // be told to read UutInfo again.
            OnPropertyChanged(nameof(UutInfo));

            //Info about the sockets
            cvsExecutionInfo.SortDescriptions.Add(new System.ComponentModel.SortDescription("PanelNr", System.ComponentModel.ListSortDirection.Ascending));
            // Live sorting re-sorts a socket when its PanelNr changes, not only when sockets are
            // added or removed.
            cvsExecutionInfo.IsLiveSortingRequested = true;
            cvsExecutionInfo.LiveSortingProperties.Add("PanelNr");
            cvsExecutionInfo.Source = TestController.AllTestSockets;
            OnPropertyChanged(nameof(ExecutionsInfo));

            // Info about the station
            cvsStationInfo.Source = Status.EnvVars;
            cvsStationInfo.IsLiveFilteringRequested = true;
            cvsStationInfo.Filter += new FilterEventHandler(cvsStationInfo_Filter);            

            // Called only after the views are wired.
            base.Initialize();
        }

        #endregion

        #region Command properties.

        public IUiCommand CmdStart
        {
            get { return CmdRegistry.Get("TC_START"); }
        }
        public IUiCommand CmdStop
        {
            get { return CmdRegistry.Get("TC_STOP"); }
        }

        public IUiCommand AckErrorCmd
        {
            get { return CmdRegistry.Get("SYSSTAT_ACK_ERROR"); }
        }

        public IUiCommand ShowTestProjectHelpCommand
        {
            get
            {
                if (showTestProjectHelpCommand == null)
                {
                    // Created lazily on first access. It can execute only when a project is set
                    // and has a non-empty ProjectHelpURL. TestController_TestProjectLoaded
                    // re-queries this after each load.
                    showTestProjectHelpCommand = new UiCommand("PROJECT_SHOW_HELP", Resources.CORE_TXT_SHOW_PROJECT_HELP,
                        new DelegateCommand(() => System.Diagnostics.Process.Start(Project != null ? Project.HelpPath : string.Empty), 
                            () =>
                            {
                                if (Project == null || string.IsNullOrEmpty(Project.ProjectHelpURL))
                                    return false;
                                return true;
                            }));
                }
                return showTestProjectHelpCommand;
            }
        }

        public DelegateCommand<object> ShowReportFileCommand { get; set; }

        public DelegateCommand ShowOverlayWarningsCommand
        {
            get
            {
                if (showOverlayWarningsCommand == null)
                {
                    // Flips the flag. The ShowOverlayWarnings setter raises the notification that
                    // bindings react to.
                    showOverlayWarningsCommand = new DelegateCommand(()=>ShowOverlayWarnings = !ShowOverlayWarnings);
                }
                return showOverlayWarningsCommand;
            }
        }
        #endregion

        #region IMPORTED properties


        [Import]
        public SystemStatus Status { get; set; }
        [Import]
        public ResultStatisticsViewModel ResultStatisticsViewModel { get; set; }

        /// <summary>
        /// Both statistics properties read through the imported view model, so they need that
        /// import to be satisfied first.
        /// </summary>
        public StatisticsInfo StatisticsTotalSession => ResultStatisticsViewModel.StatisticsTotalSession;

        public StatisticsInfo StatisticsTotalEternal => ResultStatisticsViewModel.StatisticsTotalEternal;

        #endregion

        #region Display Properties

        public ObservableCollection<ExecutionInfo> Executions
        {
            get { return TestController.AllTestSockets; }
        }

        public bool SocketSelectorIsVisible
        {
            get
            {
                // The selector is shown only with two or more sockets. The notification is raised
                // on socket collection changes and on execution changes.
                if (TestController.AllTestSockets.Count > 1)
                    return true;
                else
                    return false;
            }
        }
        
        public bool ShowOverlayWarnings
        {
            get { return showOverlayWarnings; }
            set { showOverlayWarnings = value; OnPropertyChanged(nameof(ShowOverlayWarnings)); }
        }

        public ICollectionView UutInfo
        {
            get
            {
                return cvsUutInfo.View;
            }
        }

        public ICollectionView StationInfo
        {
            get
            {
                return cvsStationInfo.View;
            }
        }

        public ICollectionView ExecutionsInfo
        {
            get
            {
                return cvsExecutionInfo.View;
            }
        }


        public FixedSizedQueue<ExecutionResult> LastResults
        {
            get { return lastResults; }
            set { ChangePropertyValue(nameof(LastResults), ref lastResults, ref value); }
        }

        public TestProject Project
        {
            get { return project; }
            set { ChangePropertyValue(nameof(Project), ref project, ref value); }
        }

        public ExecutionResult SelectedResult { get; set; }
        public Statistics SelectedStatistic { get; set; }

        public string UserName
        {
            get 
            {
                // Returns an empty string instead of failing when no user is logged in.
                if (TestController.CurrentUser == null)
                    return string.Empty;

                return TestController.CurrentUser.UserName;
            }
        }
        public int ParallelViewNumberColumns 
        { 
            get { return parallelViewNumberColumns; } 
            set { ChangePropertyValue(nameof(ParallelViewNumberColumns), ref parallelViewNumberColumns, ref value); } 
        }

        public Orientation UutGridOrientation 
        { 
            get { return uutGridOrientation; } 
            set { ChangePropertyValue(nameof(UutGridOrientation), ref uutGridOrientation, ref value); } 
        }

        public int NumRows 
        { 
            get { return numRows; } 
            set { ChangePropertyValue(nameof(NumRows), ref numRows, ref value); }
        }

        #endregion

        #region Methods

        void cvsUutInfo_Filter(object sender, FilterEventArgs e)
        {
            // Each item is cast to EnvVar and kept only when its group matches the configured
            // UUT-info group. The station filter below does the same with the station-info group.
            e.Accepted = ((EnvVar)e.Item).Group == Settings.EnvVarGroupUutInfo;
        }

        void cvsStationInfo_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = ((EnvVar)e.Item).Group == Settings.EnvVarGroupStationInfo;
        }


        void TestController_CurrentExecutionInfoChanged(object sender, ExecutionInfoChangedEventArgs e)
        {
            // The socket view source is reset to the same collection and re-announced, so bindings
            // re-read ExecutionsInfo.
            selectedExecution = TestController.CurrentExecutionInfo;

            cvsExecutionInfo.Source = TestController.AllTestSockets;
            OnPropertyChanged(nameof(ExecutionsInfo));

            // When the current execution becomes null, the UUT view keeps its previous environment
            // variables.
            if (selectedExecution != null)
            {
                cvsUutInfo.Source = selectedExecution.EnvVars;
                OnPropertyChanged(nameof(UutInfo));
            }
            OnPropertyChanged(nameof(SocketSelectorIsVisible));
        }

        void Executions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SocketSelectorIsVisible));
            SetParallelViewUniformGrid();
        }

        void SharedEvents_CurrentUserChanged(UserChangedEventArgs e)
        {
            OnPropertyChanged(nameof(UserName));
        }

        public string TsSequenceFileName
        {
            get
            {
                // Keeps the text after the last backslash. For example "C:\Seq\main.seq" gives
                // "main.seq", a path without a backslash is returned whole, and a missing project
                // gives "".
                string str = Project?.TsSequenceFile ?? "";
                if (str.LastIndexOf("\\") == -1)
                {
                    return str;
                }
                int startIndex = str.LastIndexOf("\\") + 1;
                return str.Substring(startIndex, str.Length - startIndex);
            }
            set
            {
                this.tsSequenceFileName = value;
            }
        }

        private string tsSequenceFileName;

        void TestController_TestProjectLoaded(object sender, TestProjectLoadedEventArgs e)
        {
            Project = e.Project;
            if (Executions != null)
            {
                // Clearing the sockets raises Executions_CollectionChanged, which already
                // recomputes the grid and the selector visibility.
                Executions.Clear();
            }
            if (UutInfo != null)
            {
                UutInfo.Refresh();
                // Detaching the source drops the previous project's UUT variables until a new
                // execution is selected.
                cvsUutInfo.Source = null;
                OnPropertyChanged(nameof(UutInfo));
            }
            if (StationInfo != null)
            {
                StationInfo.Refresh();
            }
            
            SetParallelViewUniformGrid();

            // The help command's enabled state depends on Project, which has just changed.
            ShowTestProjectHelpCommand.RaiseCommandCanExecuteChanged();
            OnPropertyChanged(nameof(TsSequenceFileName));
        }

        void TestController_NewExecutionResult(object sender, NewExecutionResultEventArgs e)
        {
            LastResults.Enqueue(e.Result);
        }

        private void SetParallelViewUniformGrid()
        {
            // Starts from the configured column count. A value below 1 selects the automatic
            // layout below.
            ParallelViewNumberColumns = Settings.UutColumns;
            // Computed first but assigned to UutGridOrientation only at the end, after columns and
            // rows are set.
            Orientation uutGridOrientation = Settings.VerticalUutOrientation ? Orientation.Vertical : Orientation.Horizontal;

           if (ParallelViewNumberColumns < 1)
           {
                // Automatic layout uses at most two rows. This local shadows the numRows field.
                int numRows = 2;
                if (Executions.Count < 6)
                {
                    // Fewer than 6 sockets sit in a single row with one column each: 4 sockets
                    // give 4 columns and 1 row, and 0 sockets give 0 columns.
                    ParallelViewNumberColumns = Executions.Count;
                    NumRows = 1;
                }
                else
                {
                    // For 6 or more sockets, they are split over two rows, rounding the columns
                    // up: 7 sockets give 7 / 2 = 3, plus 1 for the remainder, so 4 columns and 2
                    // rows.
                    ParallelViewNumberColumns = Executions.Count / numRows;

                    // Add one column if needed
                    if (Executions.Count % numRows != 0)
                        ParallelViewNumberColumns = ParallelViewNumberColumns + 1;

                    NumRows = numRows;
                }
           }
           else
           {
                // With fewer sockets than configured columns, the columns shrink to the socket
                // count in one row: 3 sockets with 4 configured columns give 3 columns and 1 row.
                if (Executions.Count < ParallelViewNumberColumns)
                {
                    ParallelViewNumberColumns = Executions.Count;
                    NumRows = 1;
                }
                else
                {
                    // Otherwise this is ceiling division: 10 sockets with 4 columns give (10 + 3)
                    // / 4 = 3 rows.
                    NumRows = (Executions.Count + ParallelViewNumberColumns - 1) / ParallelViewNumberColumns;
                }
           }

           UutGridOrientation = uutGridOrientation;
        }
        #endregion

    }
}
