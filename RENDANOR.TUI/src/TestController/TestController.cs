/*
 * Hosts the TestStand application manager and its two view managers as ActiveX controls on a
 * hidden WinForms form, and exposes them to other modules through ITestController. The constructor
 * builds the controls and wires their events. Initialize, which runs after the MEF imports are
 * set, gets the engine, starts the application manager, registers menu commands and forces the
 * break options off. A project flows through LoadTestProject, ActivateProject,
 * CleanupTestEnvironment, RunPreLoadCommand and LoadSequenceFile, which triggers the rebuild of
 * the entry point commands; StartExecution then prepares the GUI.* temporary globals and creates
 * the root execution. ExecutionInfo objects are kept per TestStand execution id in AllExecutions
 * and AllTestSockets, and shutdown ends in a single Dispose followed by ShutdownEvent.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using RENDANOR.TUI.Base;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Modules;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs;
using RENDANOR.TUI.Shared.Properties;
using Prism.Commands;
using Prism.Mef.Modularity;
using NLog;
using System.Collections.ObjectModel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using System.Windows.Forms;
using Prism.Events;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using System.Windows.Threading;
using System.Configuration.Provider;
using NationalInstruments.TestStand.Interop.UI;
using NLog.Config;

namespace RENDANOR.TUI.TestController
{
	// Exporting interface and Module ensures that Prism can call Initialize()
	// As a ITestController interface, the same TestController instance can retrieved by other moduels using DI.
	[Export(typeof(ITestController))]
	[ModuleExport(typeof(ITestController))]
	public class TestController : ModuleBase, ITestController, IDisposable
	{

		#region members
		// main execution frame command
		private const string CMD_TOGGLE_EDIT_MODE = "TC_TOGGLE_EDIT_MODE";
		/// <summary>
		/// The same key registers the command in AddMainCommands and later looks it up in
		/// ToggleBreakOnFirstStep to update its checked state, so both places must use this
		/// constant.
		/// </summary>
		private const string CMD_BREAKONFIRSTSTEP = CommandIDs.TC_BREAKONFIRSTSTEP;
		

		// A logger that can be used for TestController specific debug output
		private static readonly Logger tcLog = LogManager.GetLogger("TestCtrl");

		// Container for dynamic commands 
		private List<string> dynamicCEPCommands = new List<string>();
		/// <summary>
		/// These two lists hold the keys of the commands built from the sequence file's entry
		/// points, so the next SequenceFileChanged can remove exactly those commands before adding
		/// the new set.
		/// </summary>
		private List<string> dynamicEEPCommands = new List<string>();

        /// <summary>
        /// MEF sets imported fields after the constructor has run, so the constructor must not
        /// touch status; Initialize and the event handlers use it.
        /// </summary>
        [Import]
        private SystemStatus status;

        /// <summary>
        /// Set by MEF after construction; UserHasPrivilege, CurrentUser and both Login paths go
        /// through it, and CurrentUser may be null while nobody is logged in.
        /// </summary>
        [Import(typeof(IUserManager))]
        private IUserManager usermanager;

        /// <summary>
        /// Backing field of AutoExecutionInfo; this class only writes it through that property.
        /// </summary>
        private ExecutionInfo autoExecInfo = null;
		/// <summary>
		/// The TestStand execution treated as selected; the pause, resume and terminate "selected"
		/// commands act on its Id. SetCurrentExecution changes it through CurrentExecution with
		/// notification, but StartExecution assigns it directly.
		/// </summary>
		private Execution currentExec = null;
		/// <summary>
		/// Backing field of CurrentExecutionInfo; SyncCurrentExecutionInfo compares against it to
		/// avoid redundant setter calls.
		/// </summary>
		private ExecutionInfo currentExecInfo = null;
		/// <summary>
		/// Null until Initialize and set back to null by Dispose; the timer tick, IsTracingEnabled,
		/// UnloadAllModules and the temporary global readers and writers return early on null for
		/// that reason.
		/// </summary>
		private Engine engine = null;
		/// <summary>
		/// Filled by LoadSequenceFile and may stay null when the sequence file has no model;
		/// StartExecution passes it to NewExecution as is.
		/// </summary>
		private SequenceFile modelFile = null;
		/// <summary>
		/// Backing field of RepeatedErrorCount, written on every non-zero error detection alert.
		/// </summary>
		private int repeatedErrorCount;
		/// <summary>
		/// The execution created by the most recent StartExecution; exposed read-only as
		/// RootExecution.
		/// </summary>
		private Execution rootExec = null;
		/// <summary>
		/// Null means no sequence file is loaded; StartExecution refuses to run in that case and
		/// CloseTestProject resets it.
		/// </summary>
		private SequenceFile seqFile = null;
		/// <summary>
		/// Set after the first ShutDownCompleted has been handled; later events return early and
		/// Shutdown() then reports true.
		/// </summary>
		private bool shutdownCompleted = false;
		/// <summary>
		/// Cached copy of the engine's tracing option, refreshed once a second by the sync timer
		/// through IsTracingEnabled.
		/// </summary>
		private bool tracingEnabled = false;
		/// <summary>
		/// Set in the finally block of Dispose(bool), so a failing dispose still counts as done and
		/// a second call returns at once.
		/// </summary>
		private bool disposed;
		private AxExecutionViewMgr axExecutionViewMgr;
		private AxSequenceFileViewMgr axSequenceFileViewMgr;
		private AxApplicationMgr axApplicationMgr;
		/// <summary>
		/// Parent container for the three ActiveX controls, built in InitializeComponent; it is not
		/// shown anywhere in this class, and Dispose closes it before disposing the controls.
		/// </summary>
		private Form hiddenForm;
		private string sequenceFilePath = string.Empty;
		private string sequenceFileVersion = string.Empty;
		private string sequenceFileComment = string.Empty;
		/// <summary>
		/// Created only when AllModulesReady arrives, so handlers that run before that must
		/// tolerate null.
		/// </summary>
		private ErrorStatisticsManager errorStatistics;

		// Lock for thread synchronisation
		private readonly object tsControllerLock = new object();
		/// <summary>
		/// Maps a UIMessage event code to a compiled handler; one handler per code, and a later
		/// registration for the same code replaces the earlier one.
		/// </summary>
		private Dictionary<int, System.Action<UIMessage>> UiMsgHandlerRegistry = new Dictionary<int, Action<UIMessage>>();
		/// <summary>
		/// Parallel map of code to a display name, used only for logging and kept in step with the
		/// handler map.
		/// </summary>
		private Dictionary<int, string> UiMsgNameRegistry = new Dictionary<int, string>();
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it; its
        /// interval and start are set in Initialize.
        /// </summary>
        private DispatcherTimer timerTsSync = new DispatcherTimer();

        #endregion


        #region constuction & inital setup

        /// <summary>
        /// Constructor
        /// </summary>
        public TestController()
		{
           // Both collections exist before anything else, so bindings and Find/Get calls work even
           // before a project is loaded.
           AllExecutions = new ObservableCollection<ExecutionInfo>();
           AllTestSockets = new ObservableCollection<ExecutionInfo>();

			// Creating the ActiveX controls is where a missing TestStand installation or a bitness
			// mismatch surfaces; Environment.Is64BitProcess only selects which explanation is put
			// in the rethrown exception.
			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				if (Environment.Is64BitProcess)
				{
					throw new RENDANOR.TUI.Shared.Common.CustomException("Error starting TestStand 64-Bit engine. Make sure TestStand is properly intalled!\nNote: If you work with TestStand 32-Bit, also use the 32-Bit version of TUI!", ex);
				}
				else
				{
					throw new RENDANOR.TUI.Shared.Common.CustomException("Error starting TestStand 32-Bit engine. Make sure TestStand is properly intalled!", ex);
				}
			}

			// register event handler
			this.axApplicationMgr.UIMessageEvent += axApplicationMgr_UIMessageEvent;
			// The handlers are attached here, before Initialize calls Start, so they are in place
			// when the application manager begins raising events.
			this.axApplicationMgr.ReportError += axApplicationMgr_ReportError;
         this.axApplicationMgr.ShutDownCancelled += axApplicationMgr_ShutDownCancelled;
         this.axApplicationMgr.QueryShutdown += this.AxApplicationMgr_QueryShutdown;
         this.axApplicationMgr.ShutDownCompleted += axApplicationMgr_ShutDownCompleted;
         this.axApplicationMgr.ExitApplication += this.AxApplicationMgr_ExitApplication;
         this.axSequenceFileViewMgr.SequenceFileChanged += axSequenceFileViewMgr_SequenceFileChanged;
         this.axExecutionViewMgr.ExecutionChanged += axExecutionViewMgr_ExecutionChanged;
         this.axExecutionViewMgr.EndExecution += this.AxExecutionViewMgr_EndExecution;
         // Configure automatic modelfile reload options (if a modelfile is used)
         axApplicationMgr.AutomaticallyReloadModifiedFiles = NationalInstruments.TestStand.Interop.UI.AutomaticallyReloadModifiedFilesOptions.reloadModifiedFilesAutomaticallyFirstExecutionOnly;

			// file monitoring check interval in s
			axApplicationMgr.ReloadModifiedFilesInterval = 3;

			// Only the handler is attached here; the timer gets its 1 s interval and starts in
			// Initialize, after the engine exists.
			timerTsSync.Tick += timerTsSync_Tick;

			// attach to own events

			// instance event from ModuleBase that can be used to get notification on project open events
			TestProjectLoaded += TestController_TestProjectLoaded;

			// all modules are completely initialized. TUI is ready for login etc. Start autostart measurement based on applied settings
			SharedEvents.GetEvent<AllModulesReadyEvent>().Subscribe(SharedEvents_AllModulesReady, ThreadOption.UIThread);

         // evaluate status of teststand error detection checkbox
         SharedEvents.GetEvent<ErrorDetectionAlertEvent>().Subscribe(SharedEvents_ErrorDetectionAlert,ThreadOption.UIThread);

         // ClearErrorData publishes this same event, so a reset from StartExecution and a reset
         // from another module both end in SharedEvents_ClearErrorsEvent.
         SharedEvents.GetEvent<ClearErrorsEvent>().Subscribe(SharedEvents_ClearErrorsEvent, ThreadOption.UIThread);
		}

		/// <summary>
		/// Runs after the MEF imports are set. GetEngine is the first call that needs a working
		/// engine, so a failure here is rethrown with a bitness-specific message.
		/// </summary>
		public override void Initialize()
		{
			tcLog.Debug("Initializing TestController ActiveX components...");
			string engineVersion;

			try
			{
				this.engine = this.axApplicationMgr.GetEngine();
			}
			catch (Exception ex)
			{
				if (Environment.Is64BitProcess)
				{
					throw new RENDANOR.TUI.Shared.Common.CustomException("Error starting TestSTand engine. You are using the 64 bit version of TUI. To operate a TestStand 32 Bit installation, use the 32 Bit version of TUI!", ex);
				}
				else
				{
					throw new RENDANOR.TUI.Shared.Common.CustomException("Error starting TestSTand engine. Make sure TestStand (32bit) is properly intalled!", ex);
				}
			}

			// The status goes to Initializing before Start and command registration, and to Ready
			// once both have completed.
			status.RaiseSystemStatusChanged(SystemStatusValue.Initializing);

			tcLog.Debug("Starting TestStand ApplicationManager...");
			// Login is not done by the application manager at start; TryAutoLogin handles it once
			// all modules report ready.
			this.axApplicationMgr.LoginOnStart = false;
			this.axApplicationMgr.Start();

			tcLog.Debug("Adding TestController Commands to toolbar and menu...");
			// This must run before the Update*Warning calls at the end, because those look up
			// "TC_CFG_ADAPTERS" and "TC_CFG_TRACING_OFF" in the command registry to attach as
			// actions.
			AddMainCommands();

			// sync with teststand engine
			this.timerTsSync.Interval = new TimeSpan(0, 0, 1);
			tcLog.Debug("Starting TS Sync timer");
			// From here on the tracing state is polled once a second, so changes made elsewhere
			// show up in IsTracingEnabled.
			this.timerTsSync.Start();

			status.RaiseSystemStatusChanged(SystemStatusValue.Ready);

			// make sure the GUI container exists in the temporary globals
			if (!this.engine.TemporaryGlobals.Exists("GUI", 0))
			{
				// The later SetVal calls on GUI.RepeatedError.*, GUI.Model.Continue and
				// GUI.Project.* all need this container to exist.
				this.engine.TemporaryGlobals.NewSubProperty("GUI", PropertyValueTypes.PropValType_Container, false, string.Empty, 0);
			}

			// Break on step failure, break on sequence failure and break on first step are all
			// forced off at every start, so a station left in a debugging state does not pause
			// production runs; Break on First Step can be switched back on with its command.
			if (this.engine.StationOptions.BreakOnStepFailure)
			{
				this.engine.StationOptions.BreakOnStepFailure = false;
				tcLog.Info("Changed 'Engine.StationOptions.BreakOnStepFailure' to false!");
			}

			if (this.engine.StationOptions.BreakOnSequenceFailure)
			{
				this.engine.StationOptions.BreakOnSequenceFailure = false;
				tcLog.Info("Changed 'Engine.StationOptions.BreakOnSequenceFailure' to false!");
			}

			if (this.axApplicationMgr.BreakOnFirstStep)
			{
				this.axApplicationMgr.BreakOnFirstStep = false;
				tcLog.Info("Changed 'ApplicationMgr.BreakOnFirstStep' to false!");
			}

			engineVersion = this.engine.VersionString;
			tcLog.Info("Running TS engine version " + engineVersion);

			// Read-modify-write keeps the other bits of the option: a read value of 3 becomes 3 |
			// 16 = 19 before it is written back. A failure is only logged, so Initialize
			// continues.
			if (this.engine.MajorVersion >= 19)
			{
				AppLog.Debug("TS >= 2019 detected. Applying fix for async modelstate message ...");
				try
				{
					int optionValue = Convert.ToInt32(this.engine.GetInternalOption((InternalOptions)1028));
					optionValue |= 16;
					this.engine.SetInternalOption((InternalOptions)1028, optionValue);
					AppLog.Debug(string.Format("Internal option '1028' applied. new value: {0}", optionValue));
				}
				catch (Exception ex)
				{
					AppLog.Error(ex, "Failed to set InternalOption '1028'");
				}
			}

			// These warnings are evaluated once here; the adapter warning is refreshed again after
			// ConfigureAdapters, and the tracing warning on every tracing change.
			UpdateLabViewAdapterWarnings();
			UpdateTracingEnabledWarning();
			UpdateLogLevelWarning();
		}

		/// <summary>
		/// TestProjectLoaded is this class's own event, so the station env vars are cleared on
		/// every project load and also when CloseTestProject raises it with null.
		/// </summary>
		private void TestController_TestProjectLoaded(object sender, TestProjectLoadedEventArgs e)
		{
			tcLog.Trace("TestProjectLoadedEvent received...");
			tcLog.Debug("Clearing status.envvars ...");
			this.status.EnvVars.Clear();
		}

		private void SharedEvents_AllModulesReady(string arg)
		{
         // Error statistics are created before the login, so results from the first execution
         // after login are already counted.
         StartErrorStatistics();
         TryAutoLogin();
		}

		/// <summary>
		/// Repeated-error detection: every result is counted per product with the limits of the settings;
		/// repeated errors come back as ErrorDetectionAlertEvent (SharedEvents_ErrorDetectionAlert).
		/// </summary>
		private void StartErrorStatistics()
		{
         // The manager is sized from the settings at this moment; later setting changes do not
         // rebuild it.
         errorStatistics = new ErrorStatisticsManager(Settings.ErrorHistorySize, Settings.MaxManagedProducts);
         // Results are counted only through NewExecutionResult subscribers, so results raised
         // before AllModulesReady are not counted.
         NewExecutionResult += (sender, e) => errorStatistics.AddResult(e.Result);
		}

		private void SharedEvents_ClearErrorsEvent(EventArgs e)
      {
         // The null-conditional call covers a clear that arrives before StartErrorStatistics; the
         // TestStand flags are still reset, which needs the engine.
         errorStatistics?.Clear();
         ClearRepeatedErrorFlags();
      }

		private void SharedEvents_ErrorDetectionAlert(ErrorDetectionAlertEventArgs e)
		{
         // A count of 0 acts as a reset signal: the flags are cleared and no action is taken.
         if (e.Count == 0)
         {
            this.ClearRepeatedErrorFlags();
            tcLog.Debug("Repeated error count was 0, flags cleared!");
            return;
         }

         // The Occurred flag is read before the count is updated, so the warning and the
         // configured action only happen on the first alert after a clear. With alerts of 3 and
         // then 4, the first sets the flag and acts, and the second only updates Count to 4.
         bool errflagset = this.engine.TemporaryGlobals.GetValBoolean("GUI.RepeatedError.Occurred", 1);
			this.engine.TemporaryGlobals.SetValNumber("GUI.RepeatedError.Count", 1, Convert.ToDouble(e.Count));
			this.RepeatedErrorCount = e.Count;

         if (!errflagset)
         {
            this.status.RaiseNewSystemStatusMessage(e.Message, SystemMessageType.Warning, "TestController");
            tcLog.Info(
               "MaxErrorBehavior: {0}, StopButtonFunction: {1}, MaxRepeatedErrors: {2}, ErrorHistorySize: {3}, MaxErrorsInWindow: {4}",
               base.Settings.MaxErrorBehavior, base.Settings.StopButtonFunction, base.Settings.MaxRepeatedErrors,
               base.Settings.ErrorHistorySize, base.Settings.MaxErrorsInWindow);

            this.engine.TemporaryGlobals.SetValBoolean("GUI.RepeatedError.Occurred", 1, true);

            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.Message", 1, e.Message);
            // e.Result may be null, in which case the code field and the step fields are written
            // as empty strings.
            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.Code", 1, e.Result == null ? "" : e.Result.ErrorCode);
            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.StepId", 1, e.Result == null ? "" : e.Result.FailureStepInfo?.StepId);
            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.StepName", 1, e.Result == null ? "" : e.Result.FailureStepInfo?.StepName);
            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.SequenceName", 1, e.Result == null ? "" : e.Result.FailureStepInfo?.SequenceName);
            this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.SequenceFile", 1, e.Result == null ? "" : e.Result.FailureStepInfo?.SequenceFile);
            // The configured action runs only while something is executing; otherwise the flags
            // alone are left for sequences to read when they next run.
            if (this.axApplicationMgr.Executing)
            {
                // TerminateAll goes straight to the engine with no privilege check, while the Stop
                // branch passes through Stop's privilege check and its StopButtonFunction setting.
                if (base.Settings.MaxErrorBehavior == MaxErrorBehavior.TerminateAll)
                {
                    this.engine.TerminateAll();
                    this.status.RaiseNewSystemStatusMessage(Resources.TC_TXT_Terminating, SystemMessageType.Warning, "TestController");
                    return;
                }

                if (base.Settings.MaxErrorBehavior == MaxErrorBehavior.StopButtonAction)
                {
                    this.Stop();
                    return;
                }

                if (base.Settings.MaxErrorBehavior == MaxErrorBehavior.SetErrorFlag)
                {
                    // With SetErrorFlag the running sequences are expected to react to
                    // GUI.RepeatedError.Occurred themselves; only an info message is raised.
                    this.status.RaiseNewSystemStatusMessage(Resources.TC_TXT_SettingRepeatedErrorsFlag, SystemMessageType.Info, "TestController");
                    return;
                }

            }
         }
		}
		#endregion


		/// <summary>
		/// Event handler for TestStand Events
		/// Called from thread different from UI DISPATCHER, need to marshal changes back to UI thread
		/// </summary>
		private void axExecutionViewMgr_ExecutionChanged(object sender, _ExecutionViewMgrEvents_ExecutionChangedEvent e)
		{
			// Null selections are ignored; otherwise the selected TestStand execution and its
			// ExecutionInfo are both made current.
			if (e.exec == null) { return; }

			// SetCurrentExecution runs first, so when the CurrentExecutionInfo setter later calls
			// it again with the same id, it finds nothing to change.
			SetCurrentExecution(e.exec.Id);
			SyncCurrentExecutionInfo(e.exec.Id);
		}

		public ExecutionInfo NewExecution(int execId, string stationId, int panelNr)
		{
			// Goes through the two-argument overload, which replaces any ExecutionInfo that
			// already uses this id; StationId is set on the fresh object afterwards.
			ExecutionInfo execInfo = NewExecution(execId, panelNr);
			execInfo.StationId = stationId;
			return execInfo;
		}

		#region event handlers
		void axApplicationMgr_UIMessageEvent(object sender, _ApplicationMgrEvents_UIMessageEventEvent e)
		{
			Action<UIMessage> handler;
			// The UIMessage event code is the dictionary key; codes without a registered handler
			// are ignored.
			if (UiMsgHandlerRegistry.TryGetValue((int)e.uiMsg.Event, out handler))
			{
				handler.Invoke(e.uiMsg);
			}
		}

		void AxApplicationMgr_QueryShutdown(object sender, _ApplicationMgrEvents_QueryShutdownEvent e)
		{
			// A close is vetoed only while an execution runs; when Environment.HasShutdownStarted
			// is true, executions are terminated instead and closing continues.
			if (this.axApplicationMgr.Executing)
			{
				// reject close in interactive mode
				if (!Environment.HasShutdownStarted)
				{
					tcLog.Debug("EXIT: QueryShutdownEvent cancelled because of running executions");
					e.opt = QueryShutdownOptions.rejectClose;
					DialogService.ShowMessageBox(Resources.CORE_TXT_Warning, Resources.TC_TXT_StopExecFirst);
				}
				else
				{
					tcLog.Info("Windows shutdown initiated, terminating all executions!");
					// TerminateExecution applies its own Terminate privilege check, but e.opt is
					// set to continueClosing whatever that check returns.
					this.TerminateExecution(-1);
					e.opt = QueryShutdownOptions.continueClosing;
				}
			}
			else
			{
				// allow directly
				tcLog.Trace("EXIT: QueryShutdownEvent => continue");
				e.opt = QueryShutdownOptions.continueClosing;
			}
		}

		void axApplicationMgr_ShutDownCompleted(object sender, EventArgs e)
		{
			// This event may be fired multiple times, ensure to run shutdown logic only once
			tcLog.Debug("EXIT: axApplicationMgr_ShutDownCompleted >> Teststand reported shutdown completed.");
			if (shutdownCompleted)
			{
				tcLog.Debug("EXIT: axApplicationMgr_ShutDownCompleted << shutdown completed flag already set.");
				return;
			}
         // An error in Dispose is logged rather than thrown, so the flag is still set and
         // ShutdownEvent is still published.
         try
         {
            Dispose();
         }
         catch (Exception ex)
         {
            tcLog.Error(ex, "Error in Dispose() during shutdown");
         }
         shutdownCompleted = true;
			tcLog.Debug("EXIT: Raising Application ShutDown event...");
			// Other modules learn of the shutdown only here, after the TestStand controls are
			// disposed.
			this.SharedEvents.GetEvent<ShutdownEvent>().Publish(null);
			tcLog.Trace("EXIT: axApplicationMgr_ShutDownCompleted <<");
		}

		void axApplicationMgr_ShutDownCancelled(object sender, EventArgs e)
		{
			tcLog.Debug("EXIT: Teststand reported a cancelled shutdown (no action) ...");
		}

		void AxApplicationMgr_ExitApplication(object sender, EventArgs e)
		{
			tcLog.Debug("EXIT: AxApplicationMgr_ExitApplication event (no action) ...");
		}

		/// <summary>
		/// StartExecution switches reloading to fully automatic; ending an execution restores the
		/// first-execution-only mode set in the constructor.
		/// </summary>
		void AxExecutionViewMgr_EndExecution(object sender, _ExecutionViewMgrEvents_EndExecutionEvent e)
		{
			// update autoreload setting when TS is done
			axApplicationMgr.AutomaticallyReloadModifiedFiles = AutomaticallyReloadModifiedFilesOptions.reloadModifiedFilesAutomaticallyFirstExecutionOnly;
			// Any exception from reading the execution's properties or from logging is swallowed,
			// so this handler never throws back into TestStand.
			try
			{
				tcLog.Debug("EndExecutionEvent received for {0} ({1})", e.exec.Id, e.exec.DisplayName);
			}
			catch
			{ }
		}


		void axApplicationMgr_ReportError(object sender, _ApplicationMgrEvents_ReportErrorEvent e)
		{
			// TestStand errors become a warning status message with code and text; they are not
			// thrown.
			string msgText = string.Format("TestStand Error!\nCode:{0}\n{1}", e.errorCode, e.errorMessage);
			status.RaiseNewSystemStatusMessage(msgText, SystemMessageType.Warning, "TestStand Engine");
		}

		void axSequenceFileViewMgr_SequenceFileChanged(object sender, _SequenceFileViewMgrEvents_SequenceFileChangedEvent e)
		{
			// If the ApplicationManager is running a test, the events will not be raised because then we 
			// have already had a chance to populate them - NI Support
			if (this.ApplicationManager.Executing)
			{
				return;
			}

			// Every change of the displayed file, including the assignment in LoadSequenceFile,
			// rebuilds both sets of dynamic entry point commands.
			RegisterExecutionEntryPoints(axSequenceFileViewMgr.ExecutionEntryPoints);
			RegisterConfigurationEntryPoints(axSequenceFileViewMgr.ConfigurationEntryPoints);
		}

		private void timerTsSync_Tick(object sender, EventArgs e)
		{
			// Ticks before Initialize or after Dispose do nothing.
			if (engine == null) { return; }

			// Going through the property means that when the station option differs from the
			// cache, the value is written back, notified and the warning refreshed; equal values
			// cause no work.
			IsTracingEnabled = engine.StationOptions.TracingEnabled;
		}

		private void Uut_PanelNrChanged(object sender, EventArgs e)
		{
			// The sender must be an ExecutionInfo. The first one that reports a panel change while
			// there is no current info, or the current one has PanelNr -1, becomes current; a
			// later change with a valid current removes the handler from every known info.
			var execInfo = (ExecutionInfo)sender;

			// make the first identified uut the current one
			if (CurrentExecutionInfo == null || CurrentExecutionInfo.PanelNr == -1)
			{
				CurrentExecutionInfo = execInfo;
				return;
			}

			// a valid current executioninfo exists, stop listening for panel changes
			foreach (ExecutionInfo info in AllExecutions)
			{
				info.PanelNrChanged -= Uut_PanelNrChanged;
			}
		}

		#endregion

		#region Command registrations
		private void AddMainCommands()
		{
			// Each command is registered by key first; AddCommandsToMenu then places already
			// registered keys into a menu, so both must use the same strings.
			ICommandRegistry cmdReg = CmdRegistry;

			// --- FILE_MENU
			cmdReg.Add(new UiCommand("TC_LOGIN", Resources.TC_TXT_Login, new DelegateCommand(() => { Login(); })), false);
			cmdReg.Add(new UiCommand("TC_LOGOUT", Resources.TC_TXT_Logout, new DelegateCommand(() => { Logout(); })), false);
			cmdReg.Add(new UiCommand("TC_UNLOAD_ALL_MODULES", Resources.TC_TXT_UnloadAllModules, new DelegateCommand(() => { UnloadAllModules(); })), false);
			cmdReg.AddCommandsToMenu("FILE_MENU", new string[] {
						"TC_LOGIN",
						"TC_LOGOUT",
						"TC_UNLOAD_ALL_MODULES",
					});


			// --- EXECUTION_MENU EXEC COMMANDS

			cmdReg.Add(new UiCommand("TC_START", Resources.TC_TXT_Start, (new DelegateCommand(() => { this.Start(); }))), true);
			cmdReg.Add(new UiCommand("TC_RUN_MAINSEQUENCE", Resources.TC_TXT_RunMainSequence, (new DelegateCommand(() => { this.StartExecution("MainSequence"); }))), false);
			cmdReg.Add(new UiCommand("TC_STOP", Resources.TC_TXT_Stop, (new DelegateCommand(() => { this.Stop(); }))), true);
			cmdReg.Add(new UiCommand("TC_PAUSE_ALL", Resources.TC_TXT_PauseAll, (new DelegateCommand(() => { this.PauseExecution(-1); }))), true);
			cmdReg.Add(new UiCommand("TC_TERM_ALL", Resources.TC_TXT_TerminateAll, (new DelegateCommand(() => { this.TerminateExecution(-1); }))), true);
			cmdReg.Add(new UiCommand("TC_ABORT", Resources.TC_TXT_AbortAll, new DelegateCommand(() => { this.AbortExecution(-1); })), false);
			cmdReg.Add(new UiCommand("TC_PAUSE_SELECTED", Resources.TC_TXT_PauseSelected, (new DelegateCommand(() => { this.PauseSelectedExecution(); }))), false);
			cmdReg.Add(new UiCommand("TC_RESUME_SELECTED", Resources.TC_TXT_ResumeSelected, (new DelegateCommand(() => { this.ResumeSelectedExecution(); }))), false);
			cmdReg.Add(new UiCommand("TC_RESUME_ALL", Resources.TC_TXT_ResumeAll, (new DelegateCommand(() => { this.ResumeExecution(-1); }))), false);
			cmdReg.Add(new UiCommand("TC_TERM_SELECTED", Resources.TC_TXT_TerminateSelected, (new DelegateCommand(() => { this.TerminateSelectedExecution(); }))), false);
			// CTRL+D closes the finished executions; CloseExecution(-1) refuses with a warning
			// while anything is executing.
			cmdReg.Add(new UiCommand("TC_CLOSE_ALL_EXECUTIONS", Resources.TC_TXT_CloseFinishedExecutions, new DelegateCommand(() => { this.CloseExecution(-1); }), "CTRL+D"), false);
			cmdReg.Add(new UiCommand(CMD_BREAKONFIRSTSTEP, "Break on First Step", new DelegateCommand(this.ToggleBreakOnFirstStep)), false);

			cmdReg.AddCommandsToMenu("EXEC_MENU", new string[] {
						"TC_START",
						"TC_RUN_MAINSEQUENCE",
			            "TC_PAUSE_ALL",
						"TC_PAUSE_SELECTED",
						"TC_RESUME_SELECTED",
						"TC_RESUME_ALL",
						"TC_STOP",
						"TC_TERM_ALL",
						"TC_TERM_SELECTED",
						"TC_ABORT",
						"TC_CLOSE_ALL_EXECUTIONS",
						CMD_BREAKONFIRSTSTEP,
					});

			// --- CONFIG_MENU
			cmdReg.Add(new UiCommand("TC_CFG_ADAPTERS", Resources.TC_TXT_ConfigureAdapters, new DelegateCommand(this.ConfigureAdapters)), false);
			// Both tracing commands go through IsTracingEnabled and are not placed in a menu; the
			// OFF command is attached to the tracing warning as its action.
			cmdReg.Add(new UiCommand("TC_CFG_TRACING_OFF", Resources.TC_TXT_SwitchTracingOff, new DelegateCommand(() => { this.IsTracingEnabled = false; })), false);
			cmdReg.Add(new UiCommand("TC_CFG_TRACING_ON", Resources.TC_TXT_SwitchTracingOn, new DelegateCommand(() => { this.IsTracingEnabled = true; })), false);
			cmdReg.Add(new UiCommand("TC_CFG_STATIONOPTIONS", Resources.TC_TXT_ConfigureStationOption, new DelegateCommand(this.ConfigureStationOptions)), false);
			cmdReg.Add(new UiCommand("TC_CFG_SEARCHDIRS", Resources.TC_TXT_ConfigureSearchDirectories, new DelegateCommand(this.ConfigureSearchDirectories)), false);
			cmdReg.AddCommandsToMenu("CONFIG_MENU", new string[] {
						"TC_CFG_ADAPTERS",
						"TC_CFG_STATIONOPTIONS",
						"TC_CFG_SEARCHDIRS",
					});

			// these do not show up in a menu or as a button, do not need IUiCommand - can be handled using WPF RutedCommand and handler 
			cmdReg.Add(new UiCommand(CMD_TOGGLE_EDIT_MODE, "Toggle God Mode", new DelegateCommand(this.ToggleEditMode), "ALT+SHIFT+CTRL+G"), false);
		}


		/// <summary>
		/// Throws CustomWarning rather than CustomException; CloseExecution(-1) and
		/// LoadTestProject(TestProject) rely on it to refuse work during an execution.
		/// </summary>
		private void AssertNotExecuting()
		{
			// Check if exection is possible (i.e. no execution is active)
			if (this.axApplicationMgr.Executing)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomWarning(Resources.TC_TXT_StopExecFirst);
			}
		}

		private void ConfigureAdapters()
		{
			// The TestStand command opens its configuration dialog; the adapter settings may
			// change which LabVIEW server is used, so the warning is reevaluated right after.
			this.axApplicationMgr.GetCommand(CommandKinds.CommandKind_ConfigureAdapters).Execute(true);
			this.UpdateLabViewAdapterWarnings();
		}

		private void ConfigureSearchDirectories()
		{
			this.axApplicationMgr.GetCommand(CommandKinds.CommandKind_ConfigureSearchDirectories).Execute(true);
		}

		private void ConfigureStationOptions()
		{
			this.axApplicationMgr.GetCommand(CommandKinds.CommandKind_ConfigureStationOptions).Execute(true);
		}

		private void ToggleBreakOnFirstStep()
		{
			// Toggles the flag that Initialize forced to false at startup, then copies the new
			// value to the ribbon checkbox so both stay in step.
			this.axApplicationMgr.BreakOnFirstStep = !this.axApplicationMgr.BreakOnFirstStep;
			tcLog.Info("BreakOnFirstStep changed to {0}!", this.axApplicationMgr.BreakOnFirstStep);

			// update ribbon checkbox state
			CmdRegistry.Get(CMD_BREAKONFIRSTSTEP).IsChecked = this.axApplicationMgr.BreakOnFirstStep;
		}

		private void ToggleEditMode()
		{
			// IsEditor is toggled and then read back, so the log line and the checkbox reflect the
			// value the application manager actually holds.
			this.axApplicationMgr.IsEditor = !this.axApplicationMgr.IsEditor;
			if (this.axApplicationMgr.IsEditor)
			{
				tcLog.Info("Application manager is now in EDIT mode!");
			}
			else
			{
				tcLog.Info("Application manager has left EDIT mode!");
			}

			// update ribbon checkbox state
			CmdRegistry.Get(CMD_TOGGLE_EDIT_MODE).IsChecked = this.axApplicationMgr.IsEditor;
		}

		private void UnloadAllModules()
		{
			// Does nothing before Initialize or after Dispose.
			if (this.engine == null) { return; }
			this.engine.UnloadAllModules();
		}
		#endregion

		#region Entry Point registration
		// Add all defined execution entry points to menu
		private void RegisterExecutionEntryPoints(NationalInstruments.TestStand.Interop.UI.EntryPoints entryPoints)
		{
			ICommandRegistry cmdReg = CmdRegistry;
			// The old commands are removed first, so reloading a file does not leave stale entries
			// from the previous one.
			UnregisterDynamicCommands(dynamicEEPCommands);

			// The index counts every entry point, including skipped ones: F5 goes to position 0
			// and CTRL+F5 to position 1, so if the first entry point has no sequence, F5 is
			// assigned to none.
			int i = 0;

			foreach (NationalInstruments.TestStand.Interop.UI.EntryPoint ep in entryPoints)
			{
				if (ep.Sequence != null && !string.IsNullOrEmpty(ep.Sequence.Name))
				{
					string keys = string.Empty;
					if (i == 0) { keys = "F5"; }
					if (i == 1) { keys = "CTRL+F5"; }
					tcLog.Debug("Registering command for execution entry point '{0}' ({1})", ep.Name, i);
					// Keys are built from the sequence name. If Add throws, the error is logged
					// but the key stays in the list, so it is still passed to AddCommandsToMenu
					// and removed on the next rebuild.
					dynamicEEPCommands.Add("TC_EEP_" + ep.Sequence.Name);
					// Each iteration captures its own ep, and the sequence name is read again when
					// the command runs.
					UiCommand eepCmd = new UiCommand(dynamicEEPCommands.Last(), ep.Sequence.Name, new DelegateCommand(() => this.StartExecution(ep.Sequence.Name)), keys, "appbar_control_play", 42 + i);
					try
					{
						cmdReg.Add(eepCmd, false);
					}
					catch (Exception ex)
					{
						tcLog.Error(ex, "Could not add execution entry point '{0}'");
					}
				}
				i++;
			}

			// The entry point commands are appended to EXEC_MENU after the fixed execution
			// commands.
			cmdReg.AddCommandsToMenu("EXEC_MENU", dynamicEEPCommands.ToArray());
		}

		// Add all defined config entry points to menu
		private void RegisterConfigurationEntryPoints(NationalInstruments.TestStand.Interop.UI.EntryPoints entryPoints)
		{
			ICommandRegistry cmdReg = CmdRegistry;
			// Only entry points whose sequence sets ShowEntryPointForAllWindows become commands.
			UnregisterDynamicCommands(dynamicCEPCommands);

			int i = 0;

			foreach (NationalInstruments.TestStand.Interop.UI.EntryPoint ep in entryPoints)
			{
				if (ep.Sequence != null && ep.Sequence.ShowEntryPointForAllWindows)
				{
					string name = ep.Sequence.Name;
					tcLog.Debug("Registering command for configuration entry point '{0}' ({1})", name, i);
					string cmdKey = "TC_CEP_" + name;
					dynamicCEPCommands.Add(cmdKey);
					UiCommand ceeCmd = new UiCommand(
						cmdKey,
						name,
						new DelegateCommand(() => StartConfigurationEntryPoint(name)),
						string.Empty,
						"appbar_cog",
						42 + i);
					try
					{
						cmdReg.Add(ceeCmd, false);
					}
					catch (Exception ex)
					{
						tcLog.Error(ex, "Could not add configuration entry point '{0}'");
					}

				}
				i++;
			}
			cmdReg.AddCommandsToMenu("CONFIG_MENU", dynamicCEPCommands.ToArray());
		}

		private void UnregisterDynamicCommands(List<string> cmdList)
		{
			// Remove all valid dynamic entry point commands
			foreach (string cmdkey in cmdList)
			{
				// Removing each key and then clearing the list keeps the registry and the list
				// consistent for the next rebuild.
				this.CmdRegistry.Remove(cmdkey);
			}
			cmdList.Clear();
		}


		#endregion

		#region public functions / events
		public AxApplicationMgr ApplicationManager
		{
			get { return this.axApplicationMgr; }
		}

		public Execution CurrentExecution
		{
			get { return currentExec; }
			// SetProperty raises change notification, unlike the direct assignment in
			// StartExecution.
			set { SetProperty(ref currentExec, value); }
		}

		public AxExecutionViewMgr ExecutionViewManager
		{
			get { return this.axExecutionViewMgr; }
		}

		public AxSequenceFileViewMgr SequenceFileViewManager
		{
			get { return this.axSequenceFileViewMgr; }
		}

		public Execution RootExecution { get { return rootExec; } }


		/// <summary>
		/// Used when creating dynamic exec info objects
		/// Source: TC settings
		/// </summary>
		public PanelIdSource PanelIdSource
		{
			// Reads and writes the settings object directly, so the value persists with the other
			// settings.
			get { return this.Settings.PanelIdSource; }
			set { this.Settings.PanelIdSource = value; }
		}

		/// <summary>
		/// May be null while no user is logged in; UserHasPrivilege checks for that.
		/// </summary>
		public IUser CurrentUser { get { return this.usermanager.CurrentUser; } }

		/// <summary>
		/// List of all known executioninfo instances
		///  Instances with continued-id reusing and panelnr==0 will be replaced later on
		/// </summary>
		public ObservableCollection<ExecutionInfo> AllExecutions { get; set; }

      /// <summary>
      /// Holds the subset of AllExecutions whose IsTestSocket was true when added; NewExecution and
      /// RemoveExecution keep both collections in step.
      /// </summary>
      public ObservableCollection<ExecutionInfo> AllTestSockets { get; set; }

      public ExecutionInfo AutoExecutionInfo
		{
			get { return this.autoExecInfo; }
			// ChangePropertyValue stores the value and raises PropertyChanged for the given name.
			set
			{
				// enable change notification via OnPropertyChanged
				ChangePropertyValue("AutoExecutionInfo", ref autoExecInfo, ref value);
			}
		}

		/// <summary>
		/// Placeholder current executioninfo object.
		/// Returns the executioninfo object of the execution that is selected 
		/// in the teststand deployment view; "currentExecutionInfo" if not such object is known
		/// to the testapp, directly;
		/// </summary>
		public ExecutionInfo CurrentExecutionInfo
		{
			get { return this.currentExecInfo; }
			set
			{
				// Reference comparison, so setting the same object again raises nothing. A
				// non-null value first makes its TestStand execution current and shown; null only
				// clears the info.
				if (this.currentExecInfo != value)
				{
					if (value != null)
					{
						this.SetCurrentExecution(value.ExecutionId);
					}

					this.currentExecInfo = value;
					// PropertyChanged is raised before the CurrentExecutionInfoChanged event, so
					// bindings update first.
					OnPropertyChanged("CurrentExecutionInfo");
					// TestSocket should not be made current by default since this may cause confusion when the socket provides multiple Uuts at the same time
					RaiseCurrentExecutionInfoChanged(value);
				}
			}
		}

		/// <summary>
		/// this property defines how dataviews should behave if there is no exec. info to point at, e.g. after TS start - until first exec info is set
		/// </summary>
		public NullSelectionBehavior EmptySelectionBehavior { get; set; } 

		public bool IsTracingEnabled
		{
			get { return tracingEnabled; }
			set
			{
				// do nothing if we get called before ts is ready ! 
				if (engine == null) { return; }

				// avoid endless notification loop
				if (value != this.tracingEnabled)
				{
					// TestStand is written before the cache. The inequality check is what keeps
					// the once-a-second timer from rewriting and re-notifying an unchanged value.
					engine.StationOptions.TracingEnabled = value;
					tracingEnabled = value;
					OnPropertyChanged("IsTracingEnabled");
					UpdateTracingEnabledWarning();
				}
			}
		}

		/// <summary>
		/// Indicates the number of erros that LevelMonitoring detected, 0 otherwise
		/// </summary>
		public int RepeatedErrorCount
		{
			// Set from the error detection alert handler; change notification comes from
			// ChangePropertyValue.
			get { return repeatedErrorCount; }
			set
			{
				ChangePropertyValue("RepeatedErrorCount", ref repeatedErrorCount, ref value);
			}
		}

		public string SequenceFilePath
		{
			get { return this.sequenceFilePath; }
			set { SetProperty(ref sequenceFilePath, value); }
		}

		public string SequenceFileVersion
		{
			get { return this.sequenceFileVersion; }
			set { SetProperty(ref sequenceFileVersion, value); }
		}

		public string SequenceFileComment
		{
			get { return this.sequenceFileComment; }
			set { SetProperty(ref sequenceFileComment, value); }
		}

		/// <summary>
		/// A non-empty CustomSystemName in the settings wins; otherwise the engine's StationID is
		/// used, which needs the engine.
		/// </summary>
		public string SystemName
		{
			get
			{
				// Pull a custom system name from the Test Controller settings if available.
				if (!string.IsNullOrEmpty(this.Settings.CustomSystemName))
				{
					return this.Settings.CustomSystemName;
				}

				// Otherwise default to the StationId from StationOptions
				return this.engine.StationOptions.StationID;
			}
		}

		/// <summary>
		/// Set by ActivateProject only after the file has loaded; CloseTestProject resets it to
		/// null.
		/// </summary>
		public TestProject Project { get; set; }
		#endregion

		#region Low level execution handling
		/// <summary>
		/// A negative id aborts all executions through the engine. An unknown id is logged and
		/// returns before the status message.
		/// </summary>
		public void AbortExecution(int execId)
		{
			if (!UserHasPrivilege("Abort", true, "")) { return; }

			if (execId < 0)
			{
				tcLog.Debug("Aborting all executions by user request");
				this.engine.AbortAll();

			}
			else
			{
				Execution exec = FindTsExecution(execId);
				if (exec == null)
				{
					tcLog.Warn("Trying to abort an invalid execution id ({0})!", execId);
					return;
				}
				tcLog.Debug("Aborting execution id ({0})!", execId);
				exec.Abort();
			}

			this.status.RaiseNewSystemStatusMessage(Resources.TC_TXT_Aborting, SystemMessageType.Info, "User");
		}


		/// <summary>
		/// The order is privilege, project checks, path resolution, cleanup, preload command, load,
		/// then globals and notifications. The resolved path is written back into
		/// prj.TsSequenceFile.
		/// </summary>
		public void ActivateProject(TestProject prj)
		{

			if (!UserHasPrivilege("Execute", true, "")) { return; }

			if (prj == null)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_NoProjectLoaded);
			}

			if (string.IsNullOrEmpty(prj.TsSequenceFile))
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_PrjHasNoSeqFile);
			}

			// make absolute path of prj.TsSequenceFile
			if (!Path.IsPathRooted(prj.TsSequenceFile))
			{
				// Relative paths are resolved against the project file's folder: a project in
				// folder P with "seq\main.seq" becomes the full path of P\seq\main.seq.
				string _fullpathSeq = Path.GetFullPath(Path.Combine(prj.FileInfo.DirectoryName, prj.TsSequenceFile));
				prj.TsSequenceFile = _fullpathSeq;
				tcLog.Debug("TsSeq path evaluated to {0}", _fullpathSeq);
			}

			var fi = new FileInfo(prj.TsSequenceFile);
			if (!fi.Exists)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException($"{Resources.TC_TXT_SeqFileNotFound}: {prj.TsSequenceFile}");
			}

			// CustomExceptions pass through unchanged; any other exception is wrapped together
			// with the project file path.
			try
			{
				// Cancel any running sequences then close all open sequencefiles/executions and unload all modules

				CleanupTestEnvironment();

				// The preload command runs after the old environment is torn down and before the
				// sequence file is opened, and it blocks until its process exits.
				RunPreLoadCommand(prj);

				LoadSequenceFile(prj);

				// The project name and id go into GUI.Project.* so that sequences can read them.
				this.engine.TemporaryGlobals.SetValString("GUI.Project.Name", 1, prj.Label);
				this.engine.TemporaryGlobals.SetValString("GUI.Project.Id", 1, prj.Id);

				Project = prj;

				status.RaiseSystemStatusChanged(SystemStatusValue.Ready);

				// if the project was loaded via projectinfo (and not from a legacy seq-filepath), make its path persistent
				if (prj.FileInfo != null && prj.FileInfo.Exists)
				{
					// The project file is preferred as LastFile; a dummy project built from a .seq
					// or .xtst file has no FileInfo, so its sequence path is stored instead.
					Settings.LastFile = prj.FileInfo.FullName;
				}
				else if (!string.IsNullOrEmpty(prj.TsSequenceFile) && File.Exists(prj.TsSequenceFile))
				{
					// Remember loaded tsfile as lastfile instead...
					Settings.LastFile = prj.TsSequenceFile;
				}

				// Notify
				status.RaiseNewSystemStatusMessage($"{Resources.TC_TXT_ProjectLoaded}: '{prj.Label}'", SystemMessageType.Info, ownerId: "TestController");
				// notify other modules about this event
				RaiseTestProjectLoaded(prj);

				// Autostart if defined in xml
				if (prj.Autostart)
				{
					status.RaiseNewSystemStatusMessage(Resources.TC_TXT_AutostartingPrj, SystemMessageType.Info, ownerId: "TestController");
					// A null entry point makes StartExecution choose the project's start entry
					// point or the default one.
					this.StartExecution(null);
				}
			}
			catch (RENDANOR.TUI.Shared.Common.CustomException) { throw; }
			catch (Exception ex)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException($"{Resources.TC_TXT_ErrActivatingPrj}: '{prj.FileInfo?.FullName}'", ex);
			}
		}

		private void LoadSequenceFile(TestProject prj)
		{
			// open sequence and unlock modelfile
			try
			{
				// A COMException is turned into a CustomException carrying only its message; other
				// exceptions reach ActivateProject's wrapper.
				seqFile = this.axApplicationMgr.OpenSequenceFile(prj.TsSequenceFile);

			}
			catch (COMException cex)
			{
				// Report problems
				tcLog.Error(cex, "Error loading test sequence '{0}'", prj.TsSequenceFile);
				throw new RENDANOR.TUI.Shared.Common.CustomException(cex.Message);
			}

			if (seqFile == null)
			{
				tcLog.Error("Sequencefile '{0}' could not be loaded", prj.TsSequenceFile);
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_CouldNotLoadSeqFile);
			}

			tcLog.Debug("Sequencefile '{0}' loaded from ", seqFile.Path);

			// prepare model file
			this.modelFile = this.axApplicationMgr.GetModelFile(seqFile, true);

			// remark: reloading model file should be handled by TS automatically! see axApplicationMgr.AutomaticallyReloadModifiedFiles
			if (modelFile != null)
			{
				tcLog.Debug("Detected model file: '" + modelFile.Path + "'");
			}
			else
			{
				tcLog.Debug("Sequence file has no model file assigned");
			}

			// display sequence and invoke dynamic menu creation by event
			this.axSequenceFileViewMgr.SequenceFile = this.seqFile;
			// Assigning SequenceFile above raises SequenceFileChanged, which rebuilds the entry
			// point commands; both views are then refreshed.
			this.axExecutionViewMgr.Refresh();
			this.axSequenceFileViewMgr.Refresh();
			sequenceFilePath = this.seqFile.Path;

			// The file's comment and version are published through properties with notification;
			// only the local reference is dropped afterwards.
			var pof = seqFile.AsPropertyObjectFile();
			this.SequenceFileComment = pof.Comment;
			this.SequenceFileVersion = pof.Version;

			pof = null; // remove dcom ref
		}

		private void CleanupTestEnvironment()
		{
			// The engine is fetched from the application manager again instead of using the field,
			// and loading fails with EngineNotReady when it is null.
			Engine engine = this.axApplicationMgr.GetEngine();
			if (engine == null)
			{
				tcLog.Debug("Teststand engine not ready!");
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_EngineNotReady);
			}
			tcLog.Debug(string.Format("Teststand engine: {0}.{1}", engine.MajorVersion, engine.MinorVersion));

			// If the last execution is still apparently running, abort it.
			if (this.axExecutionViewMgr.Execution != null)
			{
				tcLog.Debug("Aborting running execution...");
				// Only the execution shown in the execution view is aborted here.
				this.axExecutionViewMgr.AbortExecution();
			}

			// Close any executions from the last run.
			tcLog.Debug("Closing all executions...");
			// CloseExecution(-1) checks the Terminate privilege and throws a CustomWarning if the
			// application manager still reports an execution, which stops the activation.
			this.CloseExecution(-1);

			// Close all the open sequence files in the Application Manager. 
			tcLog.Debug("Closing all sequences...");
			this.axApplicationMgr.CloseAllSequenceFiles();

			// Unload all modules - 
			tcLog.Debug("Unloading all modules...");
			engine.UnloadAllModules();

			// Wait up to 10 seconds for all executions to close. 
			// Unloading all modules does not unload modules that have active executions.
			int maxCloseCount = 0;
			// Polls every 100 ms and gives up once the counter exceeds 100, about 10 s. This
			// blocks the calling thread for the whole wait.
			while (this.axApplicationMgr.Executions.Count > 0)
			{
				Thread.Sleep(100);
				maxCloseCount++;
				if (maxCloseCount > 100)
				{
					throw new RENDANOR.TUI.Shared.Common.CustomException(string.Format("{0} {1}", Resources.TC_TXT_ErrClosingExecutions, Resources.TC_TXT_StartAborted));
				}
			}
			// The collections and env vars are cleared only after TestStand reports no remaining
			// executions.
			AllTestSockets.Clear();
			AllExecutions.Clear();
			this.status.EnvVars.Clear();
		}

		/// <summary>
		/// Does nothing without a project or without PreLoadCommand.
		/// </summary>
		private void RunPreLoadCommand(TestProject project)
		{

			// Run Preload command if defined
			if (string.IsNullOrEmpty(project?.PreLoadCommand))
			{
				return;
			}
			try
			{
				tcLog.Debug("PreLoadCommand defined, running '" + project.PreLoadCommand + "'");
				status.RaiseNewSystemStatusMessage(Resources.CORE_TXT_PRELOADCMD_EXEC, SystemMessageType.Info, ownerId: "TestController");
				Process proc = new Process();
				// With shell execute the command can be any file the shell can open, started in
				// the project file's folder; WaitForExit has no timeout.
				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.WorkingDirectory = project.FileInfo.DirectoryName;
				proc.StartInfo.FileName = project.PreLoadCommand;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;

				proc.Start();
				// Wait for the finish of the process to guarantee runnig the command before opening next modules
				proc.WaitForExit();

				status.RaiseNewSystemStatusMessage(Resources.CORE_TXT_PRELOADCMD_COMPLETED, SystemMessageType.Info, ownerId: "TestController");
			}
			catch (Exception ex)
			{
				tcLog.Error(ex, "Error during execution of PreLoadCommand");
				// Any failure, whether starting the process or a missing project folder, is logged
				// and rethrown with the preload failure text.
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.CORE_TXT_PRELOADCMD_FAILED + "\n\n" + ex.Message, ex);
			}
		}

		/// <summary>
		/// A negative id clears the env vars of every ExecutionInfo; an unknown id is only logged.
		/// </summary>
		public void ClearEnvVars(int execId)
		{

			if (execId < 0)
			{
				tcLog.Info("Clearing envvars of all executions by user request");
				foreach (ExecutionInfo execInfo in AllExecutions)
				{
					execInfo.EnvVars.Clear();
				}

			}
			else
			{
				var execinfo = FindExecution(execId);
				if (execinfo == null)
				{
					tcLog.Debug("Trying to clear envvars of an invalid executioninfo id ({0})!", execId);
					return;
				}
				tcLog.Info("Clearing envvars of executioninfo {0} by user request!", execId);
				execinfo.EnvVars.Clear();
			}

		}

		/// <summary>
		/// A negative id closes all executions, but only when none is executing. A single id must
		/// exist and be stopped, or a CustomException is thrown.
		/// </summary>
		public void CloseExecution(int execId)
		{
			if (!UserHasPrivilege("Terminate", true, "")) { return; }

			// close all
			if (execId < 0)
			{
				// Check if exection is possible (i.e. no execution is active)
				AssertNotExecuting();

				tcLog.Info("Closing all executions by user request");
				this.axApplicationMgr.CloseAllExecutions();
				return;
			}

			// close a single execution by id
			Execution exec = FindTsExecution(execId);
			if (exec == null)
			{
				tcLog.Warn("Trying to resume an invalid execution id ({0})!", execId);
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidExecId);
			}
			ExecutionRunStates runState;
			ExecutionTerminationStates termState;
			// Only the run state matters; any state other than stopped counts as running.
			exec.GetStates(out runState, out termState);
			if (runState != ExecutionRunStates.ExecRunState_Stopped)
			{
				// abort if it is still running
				tcLog.Info("Execution (id:{0}) is running!", execId);
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_ErrExecutionIsRunning);
			}

			tcLog.Info("Closing execution id ({0})!", execId);

			// remove the matching executioninfo
			var execInfo = FindExecution(exec.Id);
			if (execInfo != null)
			{
				// The ExecutionInfo is removed before TestStand closes the execution, so the views
				// drop it at the same time.
				RemoveExecution(execInfo);
			}

			this.axApplicationMgr.CloseExecution(exec);
		}

		/// <summary>
		/// Closes and unloads the current Test Project
		/// </summary>
		public void CloseTestProject()
		{
			// Refuses while executing, then closes executions and sequence files, clears the
			// project fields and notifies the subscribers with a null project.
			tcLog.Debug("CloseTestProject()");

			// Check if exection is possible (i.e. no execution is active)
			if (this.axApplicationMgr.Executing)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_StopExecFirst);
			}

			tcLog.Info("User is closing TestProject");

			// Cancel any running sequences then close all open sequencefiles/executions and unload all modules
			this.CloseExecution(-1);

			tcLog.Debug("Closing all sequence files...");
			this.axApplicationMgr.CloseAllSequenceFiles();

			tcLog.Debug("Unloading current project...");

			Project = null;
			seqFile = null;
			modelFile = null;
			// A null project tells subscribers that nothing is loaded; this class's own handler
			// clears the station env vars.
			RaiseTestProjectLoaded(null);

			status.RaiseNewSystemStatusMessage(Resources.TC_TXT_ProjectClosed, SystemMessageType.Info, ownerId: "TestController");

			this.SequenceFileVersion = null;
		}

		// Implement IDisposable pattern.
		public void Dispose()
		{
			// Disposes managed resources and suppresses finalization.
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			// Stops the timer, collects garbage, closes the form, then disposes the controls.
			// disposed is set in finally, so an exception midway still marks the object as
			// disposed.
			lock (this.tsControllerLock)
			{
				try
				{
					// Stop timers
					this.timerTsSync.Stop();

					// Clean up
					GC.Collect();
					// Collects unreachable objects and waits for their finalizers, so COM wrappers
					// that are no longer referenced are released before the controls are disposed.
					GC.WaitForPendingFinalizers();

					// Stops TestStand Application Mgr when hiddenForm is closed
					tcLog.Debug("Closing ApplicationManger hidden form");
					this.hiddenForm.Close();

					// The ActiveX controls and the form are disposed only on the Dispose() path.
					if (disposing)
					{
						if (this.axExecutionViewMgr != null)
						{
							tcLog.Trace("Disposing axExecutionViewMgr...");
							this.axExecutionViewMgr.Dispose();
						}

						if (this.axSequenceFileViewMgr != null)
						{
							tcLog.Trace("Disposing axSequenceFileViewMgr...");
							this.axSequenceFileViewMgr.Dispose();
						}

						if (this.axApplicationMgr != null)
						{
							tcLog.Trace("Disposing axApplicationMgr  ...");
							this.axApplicationMgr.Dispose();
						}

						// IsDisposed is checked so the form is not disposed a second time.
						if (this.hiddenForm != null && !this.hiddenForm.IsDisposed)
						{
							tcLog.Trace("Disposing hiddenForm...");
							this.hiddenForm.Dispose();
						}
					}

					// engien is exposed for other modules -> set null for safety...
					engine = null;

					tcLog.Trace("DoSynchronousGCForCOMObjectDestruction()");

					tcLog.Debug("EXIT: Dispose() << completed");
				}
				catch (Exception ex)
				{
					tcLog.Error(ex, "Error during dispose()");
				}
				finally
				{
					this.disposed = true;
				}
			}
		}

		/// <summary>
		/// Id 0 always yields null; otherwise the first ExecutionInfo with that id, or null.
		/// </summary>
		public ExecutionInfo FindExecution(int execId)
		{
			if (execId == 0) { return null;} 

			return AllExecutions
							 .Where(u => u.ExecutionId == execId).FirstOrDefault();
		}

		/// <summary>
		/// Get-or-create, unlike NewExecution, which replaces. A new entry subscribes to
		/// PanelNrChanged only while there is no current info or its PanelNr is -1.
		/// </summary>
		public ExecutionInfo GetExecution(int execId, int panelNr = -1)
		{
			if (execId == 0) { return null; } 
			ExecutionInfo execInfo = FindExecution(execId);

			if (execInfo == null)
			{
				execInfo = new ExecutionInfo(execId)
				{
					PanelNr = panelNr
				};
			   AllExecutions.Add(execInfo);
				// rebind summary if panelnr==0 - is overtaken by another uut...
				if (CurrentExecutionInfo == null || CurrentExecutionInfo.PanelNr == -1)
				{
					execInfo.PanelNrChanged += Uut_PanelNrChanged;
				}
			}

			return execInfo;
		}

		/// <summary>
		/// An empty filename opens a file dialog and a cancel returns. A path that does not exist
		/// leaves prj null, so ActivateProject throws NoProjectLoaded.
		/// </summary>
		public void LoadTestProject(string filename)
		{
			if (!UserHasPrivilege("Execute", true, "")) { return; }

			// Load dialog if filename is invalid
			TestProject prj = null;
			FileInfo fi;
			if (string.IsNullOrEmpty(filename))
			{
				var openViewModel = new OpenFileDialogViewModel();
				openViewModel.CheckFileExists = false;
				openViewModel.Filter = $"Supported files ({this.Settings.ProjectFileFilter}, *.seq, *.xtst)" +
							   $"|{this.Settings.ProjectFileFilter};*.seq;*.xtst" +             // Filter files by extension
							   $"|Test Projects ({this.Settings.ProjectFileFilter})|{this.Settings.ProjectFileFilter}" + // Filter files by extension
							   "|Sequence Files (*.seq)|*.seq" +
							   "|RENDANOR XmlTest Files (*.xtst)|*.xtst" +
							   "|All files (*.*)|*.*;";  // Filter files by extension

				openViewModel.AddExtension = true;
				openViewModel.Title = Resources.CORE_TXT_OpenProject;
				// returns Nullable<bool> so wrap in a bool call
				var result = DialogService.ShowOpenFileDialog(openViewModel);
				if (!result.Value)
				{
					return;
				}
				filename = openViewModel.FileName;
			}

			// Optionally load sequence file directly

			fi = new FileInfo(filename);
			if (fi.Exists)
			{
				// The project extension comes from the filter with "*" removed and is compared
				// case-insensitively: a filter of "*.abc" matches ".ABC".
				if (fi.Extension.ToLower() == this.Settings.ProjectFileFilter.Replace("*", "").ToLower())
				{
					tcLog.Debug("Loading testproject from '{0}'", fi.FullName);
					prj = TestProject.Load(filename);
				}
				else if (fi.Extension.ToLower() == ".seq" || fi.Extension.ToLower() == ".xtst")
				{
					tcLog.Debug("Loading sequence file from '{0}'", fi.FullName);
					// A sequence or .xtst file is wrapped in a throwaway project without FileInfo,
					// labelled with the file name.
					prj = new TestProject()
					{
						TsSequenceFile = fi.FullName,
						Label = new FileInfo(filename).Name,
						Created = DateTime.Now
					};
					tcLog.Debug("Created dummy project '{0}' for sequence file...", prj.Label);

				}
				else
				{
					// not a valid file/format
					throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.CORE_TXT_ErrInvalidFileOrFormat);
				}
			}

			ActivateProject(prj);
		}

		/// <summary>
		/// This overload refuses while executing; the string overload leaves running executions to
		/// CleanupTestEnvironment.
		/// </summary>
		public void LoadTestProject(TestProject project)
		{
			AssertNotExecuting();

			ActivateProject(project);
		}

		/// <summary>
		/// An empty user name shows the interactive login and always returns true with an empty
		/// message, whatever the dialog outcome; otherwise the user manager decides and fills
		/// errorMsg.
		/// </summary>
		public bool Login(string userName, string password, out string errorMsg)
		{
			// for empty user name login exlicit logins
			if (string.IsNullOrEmpty(userName))
			{
				// interactive login by user
				usermanager.Login();
				errorMsg = string.Empty;
				return true;
			}
			else
			{
				// login of user without dialog and consequently without password challenging the user
				return usermanager.Login(userName, password, out errorMsg);
			}
		}

		public void Logout()
		{
			usermanager.Logout();
		}

		/// <summary>
		/// Create new executioninfo object rebinding to a given teststand execid. 
		/// usually execinfo objects are continually indexed.
		/// </summary>
		public ExecutionInfo NewExecution(int execId, int panelNr)
		{
			// Id 0 yields null. An existing info with this id is removed from both collections and
			// replaced, because TestStand can reuse execution ids.
			if (execId == 0) { return null; } 

			ExecutionInfo execInfo = FindExecution(execId);
			if (execInfo != null)
			{
				// Reused execid. Clear old...
            AllExecutions.Remove(execInfo);
            if(this.AllTestSockets.Contains(execInfo)) AllTestSockets.Remove(execInfo);
				execInfo = null;
			}

			execInfo = new ExecutionInfo(execId)
			{
				PanelNr = panelNr
			};

         AllExecutions.Add(execInfo);
         // IsTestSocket is read right after construction, with only PanelNr set. Unlike
         // GetExecution, no PanelNrChanged handler is attached here.
         if (execInfo.IsTestSocket && !AllTestSockets.Contains(execInfo))
            {
                AllTestSockets.Add(execInfo);
            }

			return execInfo;
		}

		public void PauseSelectedExecution()
		{
			// Does nothing without a current execution.
			if (this.currentExec == null) { return; }
			PauseExecution(currentExec.Id);
		}

		public void PauseExecution(int execId)
		{
			// Needs the Debug privilege. A negative id pauses everything through the engine; an
			// unknown id is logged and ignored.
			if (!UserHasPrivilege("Debug", true, "")) { return; }

			if (execId < 0)
			{
				tcLog.Debug("Pausing all executions by user request");
				status.RaiseNewSystemStatusMessage($"{Resources.TC_TXT_PauseAll} ...", SystemMessageType.Info, ownerId: "User");
				this.engine.BreakAll();
			}
			else
			{
				Execution exec = FindTsExecution(execId);
				if (exec == null)
				{
					tcLog.Warn("Trying to pause an invalid execution id ({0})!", execId);
					return;
				}
				status.RaiseNewSystemStatusMessage($"{Resources.TC_TXT_PauseSelected}: ({execId})", SystemMessageType.Info, ownerId: "User");
				tcLog.Debug("Pausing execution id ({0})!", execId);
				exec.Break();
			}
		}

		/// <summary>
		/// The handler is taken as an expression only so that the called method can be logged. A
		/// body like m =&gt; Foo(m) logs "Foo", while a body that is not a method call logs
		/// "unknown method". The expression is compiled once and stored.
		/// </summary>
		public void RegisterUIMessageHandler(int msgId, string msgName, Expression<Action<UIMessage>> handler)
		{
			
			var action = (handler.Body as MethodCallExpression);
			string method = "unknown method";
			string assembly = "unknown assembly";
			if (action != null)
			{
				method = action.Method.Name;
				assembly = action.Method.Module.Assembly.FullName;
			}

			var act = UiMsgHandlerRegistry.ContainsKey(msgId) ? "Replacing" : "Registering";
			tcLog.Debug("{0} UIUserMessage (ID:{1}, Name:{2}, Func:{3}, Location:{4})", act, msgId, msgName, method, assembly);

			UiMsgHandlerRegistry[msgId] = handler.Compile();
			UiMsgNameRegistry[msgId] = msgName;
		}

		/// <summary>
		/// Unknown ids are ignored; the log line comes after removal.
		/// </summary>
		public void RemoveExecution(int execId)
		{
			var execInfo = FindExecution(execId);
			if (execInfo == null) { return; }

			RemoveExecution(execInfo);

			tcLog.Debug("Removing execution (id: {0}, panelNr:{1}", execInfo.Id, execInfo.PanelNr);
		
		}
		/// <summary>
		/// Removes the info from both collections; a null argument does nothing.
		/// </summary>
		public void RemoveExecution(ExecutionInfo execInfo)
		{
			if (execInfo != null)
			{
				AllExecutions.Remove(execInfo);
				if (AllTestSockets.Contains(execInfo))
				{
					AllTestSockets.Remove(execInfo);
				}
			}
		}
		/// <summary>
		/// Does nothing without a current execution.
		/// </summary>
		public void ResumeSelectedExecution()
		{
			if (this.currentExec == null) { return; }
			ResumeExecution(currentExec.Id);
		}

		/// <summary>
		/// A negative id resumes all through the application manager's executions. The status text
		/// is the ResumeAll text even for a single id.
		/// </summary>
		public void ResumeExecution(int execId)
		{
			if (!UserHasPrivilege("Debug", true, "")) { return; }

			if (execId < 0)
			{
				tcLog.Info("Resuming all executions by user request");
				this.axApplicationMgr.Executions.ResumeAll();
			}
			else
			{
				Execution exec = FindTsExecution(execId);
				if (exec == null)
				{
					tcLog.Warn("Trying to resume an invalid execution id ({0})!", execId);
					return;
				}
				tcLog.Info("Resume execution id ({0})!", execId);
				exec.Resume();
			}
			this.status.RaiseNewSystemStatusMessage(Resources.TC_TXT_ResumeAll, SystemMessageType.Info, ownerId: "User");
		}

      /// <summary>
      /// Looks up the TestStand execution with this id and reassigns CurrentExecution only if it
      /// differs: id 7 not found yields null, which clears a non-null current. The execution view
      /// is then made to follow currentExec.
      /// </summary>
      public void SetCurrentExecution(int execId)
		{
			if (
				this.axApplicationMgr.Executions.Cast<Execution>().Where(e => e.Id == execId).FirstOrDefault() != currentExec)
			{
				this.CurrentExecution = FindTsExecution(execId);
			}

			if (this.axExecutionViewMgr.Execution != currentExec)
			{
				this.axExecutionViewMgr.Execution = currentExec;
			}
		}


		/// <summary>
		/// This function sets the stop flag 'GUI.Model.Continue=False' for the current execution models.
		/// Individual models or sequences may define behavior based on this flag early on.
		/// </summary>
		public void SetStopFlag()
		{
			// Clears GUI.Model.Continue, which StartExecution sets to true before each run, and
			// moves the system status to Stopping.
			if (!UserHasPrivilege("Terminate", true, "")) { return; }
			this.engine.TemporaryGlobals.SetValBoolean("GUI.Model.Continue", 1, false);
			tcLog.Info("Stop flag ('GUI.Model.Continue=False') sent to executing sequence...");
			status.RaiseNewSystemStatusMessage(Resources.TC_TXT_Stopping, SystemMessageType.Info, ownerId: "Controller");
			status.RaiseSystemStatusChanged(SystemStatusValue.Stopping);
		}
		/// <summary>
		/// Acts as Resume while anything is executing, otherwise starts with an empty entry point
		/// so the project decides it; the called methods repeat their own privilege checks.
		/// </summary>
		public void Start()
		{
			tcLog.Debug("Start()");

			if (!UserHasPrivilege("Execute", true, "")) { return; }

			if (this.axApplicationMgr.Executing)
			{
				ResumeExecution(-1);
			}
			else
			{
				StartExecution(string.Empty);
			}
      }

		/// <summary>
		/// A running execution is broken first, because stepping needs a paused execution.
		/// </summary>
		public void StepInto(int execId)
		{
			if (!UserHasPrivilege("Debug", true, "")) { return; }

			Execution exec = FindTsExecution(execId);
			if (exec == null)
			{
				tcLog.Warn("Trying to StepInto an invalid execution id ({0})!", execId);
				return;
			}

			tcLog.Debug("StepInto execution id ({0})!", execId);
			ExecutionRunStates runstate;
			ExecutionTerminationStates termstate;
			exec.GetStates(out runstate, out termstate);
			if (runstate == ExecutionRunStates.ExecRunState_Running)
			{
				tcLog.Debug("Execution is executing, performing break...");
				exec.Break();
			}
			exec.StepInto();
		}

		/// <summary>
		/// Needs the Debug privilege; an unknown id is logged and ignored.
		/// </summary>
		public void StepOut(int execId)
		{
			if (!UserHasPrivilege("Debug", true, "")) { return; }

			Execution exec = FindTsExecution(execId);
			if (exec == null)
			{
				tcLog.Warn("Trying to StepOut an invalid execution id ({0})!", execId);
				return;
			}

			tcLog.Debug("StepOut execution id ({0})!", execId);
			exec.StepOut();
		}

		/// <summary>
		/// Needs the Debug privilege; an unknown id is logged and ignored.
		/// </summary>
		public void StepOver(int execId)
		{
			if (!UserHasPrivilege("Debug", true, "")) { return; }

			Execution exec = FindTsExecution(execId);
			if (exec == null)
			{
				tcLog.Warn("Trying to StepOver an invalid execution id ({0})!", execId);
				return;
			}

			tcLog.Debug("StepOver execution id ({0})!", execId);
			exec.StepOver();
		}

		/// <summary>
		/// This function will soft stop any current executions. Models or Sequences can deal with this flag early-on using 'GUI.Model.Continue' Temp Global
		/// noteL: stop functions should not rely or call pause/break teststand execution functions...
		/// </summary>
		public void Stop()
		{
			// Needs the Execute privilege and does nothing when idle. SetStopFlag and
			// TerminateExecution each apply their own Terminate check.
			if (!UserHasPrivilege("Execute", true, "")) { return; }

			if (!this.axApplicationMgr.Executing)
			{
				tcLog.Debug("Stop(): No active execution found...");
				return;
			}

			this.SetStopFlag();

			// FORCE TERMINATION
			if (this.Settings.StopButtonFunction == StopButtonFunction.Terminate)
			{
				tcLog.Debug("Stop button function = Terminate");
				this.TerminateExecution(-1);
			}
		}

		/// <summary>
		/// A negative id terminates everything through the engine; the status message follows
		/// except for an unknown id.
		/// </summary>
		public void TerminateExecution(int execId)
		{
			if (!UserHasPrivilege("Terminate", true, "")) { return; }

			tcLog.Debug("Terminating execution {0} by user request", execId);
			if (execId < 0)
			{
				this.engine.TerminateAll();
			}
			else
			{
				Execution exec = FindTsExecution(execId);
				if (exec == null)
				{
					tcLog.Warn("Trying to terminate an invalid execution id ({0})!", execId);
					return;
				}
				tcLog.Info("Terminating execution id ({0})!", execId);
				exec.Terminate();
			}
			this.status.RaiseNewSystemStatusMessage(Resources.TC_TXT_Terminating, SystemMessageType.Info, "User");
		}

		/// <summary>
		/// Does nothing without a current execution.
		/// </summary>
		public void TerminateSelectedExecution()
		{
         if(this.currentExec==null) { return; } 
			this.TerminateExecution(this.currentExec.Id);
		}

		/// <summary>
		/// Explicitly refreshes executioninfo and resultlist datacontext pointers after CurrentExecutoinInfo was raised
		/// </summary>
		private void SyncCurrentExecutionInfo(int execId)
		{
			// An unknown id leaves the current info unchanged; a different known info goes through
			// the setter and its notifications.
			var execinfo = FindExecution(execId);

			if(execinfo != null)
			{
				if (currentExecInfo != execinfo)
				{
					CurrentExecutionInfo = execinfo;
				}
			}
		}



		/// <summary>
		/// Write dynamic TemporaryGlobals to the executions temporary globals object.
		/// Use "TemporaryGlobals" module to handle static entries.
		/// this function uses the data values of the TCS model to determine the type info
		/// </summary>
		public void WriteTemporaryGlobals()
		{
			// Writes each project definition according to its declared type. The first invalid
			// value throws, and definitions written before it stay written.
			if(this.Project==null) { return; } // nothing to do
			if (this.engine == null) { return; } // Ignore if not (yet) initialized

			tcLog.Debug("Writing new temporary globals");
			double num;
			bool bl;

			foreach (PropertyDefinition pd in Project.TemporaryGlobals)
			{
				tcLog.Debug("TemporaryGlobals [{0}] ({1}) = '{2}'", pd.Name, pd.Type, pd.Value);
				switch (pd.Type)
				{
					case RENDANOR.TUI.Models.ValueType.String:
						this.engine.TemporaryGlobals.SetValString(pd.Name, 1, pd.Value);
						break;
					case RENDANOR.TUI.Models.ValueType.Numeric:
						// TryParse uses the current culture, so "1.5" parses as 1.5 only where "."
						// is the decimal separator.
						if (!double.TryParse(pd.Value, out num))
						{
							tcLog.Warn("TemporaryGlobals Variable '{0}':Could not parse value {1} as numeric", pd.Name, pd.Value);
							throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidDataTempGlobals);
						}
						else
						{
							this.engine.TemporaryGlobals.SetValNumber(pd.Name, 1, num);
						}
						break;
					case RENDANOR.TUI.Models.ValueType.Boolean:
						// bool.TryParse accepts "true" or "false" in any letter case, with
						// surrounding white space.
						if (!bool.TryParse(pd.Value, out bl))
						{
							tcLog.Warn("TemporaryGlobals Variable '{0}':Could not parse value {1} as Boolean", pd.Name, pd.Value);
							throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidDataTempGlobals);
						}
						else
						{
							this.engine.TemporaryGlobals.SetValBoolean(pd.Name, 1, bl);
						}
						break;
					default:
						tcLog.Warn("TemporaryGlobals Variable '{0}':Unsupported data type {1}", pd.Name, pd.Type);
						throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidDataTempGlobals);
				} // switch valuetype
			} // foreach temporaryglobal
		}



		/// <summary>
		/// Returns true only once the shutdown has completed, and false while one is already in
		/// progress; otherwise it saves the settings and returns the application manager's answer.
		/// </summary>
		public bool Shutdown()
		{
			tcLog.Debug("EXIT: TestController.ShutDown() >>");
			try
			{
				if (this.shutdownCompleted)
				{
					tcLog.Debug("EXIT: application manager unloaded, shutdown completed");
					return true;
				}

				if (this.axApplicationMgr.IsShuttingDown)
				{
					tcLog.Debug("EXIT: shutdown already in progress");
					return false;
				}

				// Save Test Controller settings
				tcLog.Debug("EXIT: saving settings");
				this.Settings.Save();

				tcLog.Debug("EXIT: requesting application manager ShutDown() ...");
				tcLog.Trace("EXIT: TestController.ShutDown() <<");
				return this.axApplicationMgr.Shutdown();
			}
			catch (Exception ex)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException("Error during TS Engine shutdown", ex, false);
			}
		}

		/// <summary>
		/// Inlining is turned off because StackFrame(1) must be the real caller: Stop denied to a
		/// user yields the context "Stop".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
      public bool UserHasPrivilege(string privilege, bool showWarning = false, string context = "")
		{
			// Access is denied when nobody is logged in or the user lacks the named privilege; the
			// dialog and log entry appear only when showWarning is true.
			if (this.usermanager.CurrentUser == null || !this.usermanager.CurrentUser.HasPrivilege(privilege))
			{
				if (string.IsNullOrEmpty(context))
				{
					context = new StackFrame(1).GetMethod().Name;
				}
				if (showWarning)
				{
					this.DialogService.ShowErrorMessage($"{Resources.USERMGR_TXT_AccessDenied}\n\n{string.Format(Resources.USERMGR_TXT_RequiredPrivilegeFmtStr, privilege)}");
					if (string.IsNullOrEmpty(context))
					{
						tcLog.Info("Access denied. Required privilege: {0}", privilege);
					}
					else
					{
						tcLog.Info("[{0}]: Access denied. Required privilege: {1}", context, privilege);
					}
				}
				return false;
			}
			return true;
		}
		#endregion

		#region private methods 
		/// <summary>
		/// Looks up the adapter by its key name. A missing adapter, or one that is not a
		/// LabVIEWAdapter, leaves the warning as it was.
		/// </summary>
		private void UpdateLabViewAdapterWarnings()
		{
			LabVIEWAdapter adapter = this.engine.GetAdapterByKeyName("G Flexible VI Adapter") as LabVIEWAdapter;
			if (adapter == null) { return; }

			// The warning carries the adapter configuration command as its action, which is why
			// commands must be registered first.
			if (adapter.IsCurrentLabVIEWServerAnEditor)
			{
            status.RaiseNewApplicationWarning("lvdevelop", Resources.APPWARNING_TXT_LvDevelop,
	            base.CmdRegistry.Get("TC_CFG_ADAPTERS"), Resources.APPWARNING_TXT_LvDevelopHint);
			}
			else
			{
				status.RaiseClearApplicationWarning("lvdevelop");
			}
		}

		private void UpdateLogLevelWarning()
		{
			bool dbgWarning = false;

			// Any logging rule that enables Debug or Trace is enough to raise the warning.
			foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
			{
            if (rule.Levels.Contains(LogLevel.Debug) || rule.Levels.Contains(LogLevel.Trace))
				{
					dbgWarning = true;
					break;
				}
			}

			if (dbgWarning)
			{
				status.RaiseNewApplicationWarning("loglevel",
										 Resources.APPWARNING_TXT_LogLevel,
					null,
					Resources.APPWARNING_TXT_LogLevelHint);
			}
			else
			{
				status.RaiseClearApplicationWarning("loglevel");
			}
		}

		/// <summary>
		/// Raises or clears the warning and also posts a status message on every call, so each
		/// tracing change produces one message.
		/// </summary>
		private void UpdateTracingEnabledWarning()
		{
			// show tracing enabled warning for simple tracing setting
			if (this.IsTracingEnabled)
			{
            status.RaiseNewApplicationWarning("tracingenabled", 
	            Resources.APPWARNING_TXT_TracingEnabled, 
	            CmdRegistry.Get("TC_CFG_TRACING_OFF"),
					Resources.APPWARNING_TXT_TracingEnabledHint);
				status.RaiseNewSystemStatusMessage($"{Resources.TC_TXT_TracingIs} {Resources.CORE_TXT_enabled}", SystemMessageType.Info, ownerId: "User");
			}
			else
			{
				status.RaiseClearApplicationWarning("tracingenabled");
				status.RaiseNewSystemStatusMessage($"{Resources.TC_TXT_TracingIs} {Resources.CORE_TXT_disabled}", SystemMessageType.Info, ownerId: "User");
			}
		}

		/// <summary>
		/// Resets every GUI.RepeatedError field that the alert handler writes, plus Source, so the
		/// next alert counts as the first one again.
		/// </summary>
		private void ClearRepeatedErrorFlags()
		{
         this.engine.TemporaryGlobals.SetValBoolean("GUI.RepeatedError.Occurred", 1, false);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.Code", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.Source", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.Message", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.StepId", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.StepName", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.SequenceName", 1, string.Empty);
			this.engine.TemporaryGlobals.SetValString("GUI.RepeatedError.SequenceFile", 1, string.Empty);

			// always set to 0!
			this.engine.TemporaryGlobals.SetValNumber("GUI.RepeatedError.Count", 1, 0.0);
		}

		/// <summary>
		/// Linear search over the application manager's executions; returns null when the manager
		/// is null or no id matches.
		/// </summary>
		private Execution FindTsExecution(int execId)
		{
			if (this.axApplicationMgr == null) { return null; }

			return this.axApplicationMgr.Executions.Cast<Execution>()
											.Where(e => e.Id == execId)
											.FirstOrDefault();

		}


		private void Login()
		{
			this.usermanager.Login();
		}

      /// <summary>
      /// The auto-login user is tried with an empty password; a failure is logged and falls back to
      /// the interactive login.
      /// </summary>
      private void TryAutoLogin()
		{
			string errorMsg;

			// Login with last user name if defined in settings
			if (!string.IsNullOrEmpty(Settings.AutoLoginUsername))
			{
				if (!Login(Settings.AutoLoginUsername, "", out errorMsg))
				{
					tcLog.Error($"Autologin failed for user '{Settings.AutoLoginUsername}'. " +
							$"Msg: {errorMsg}. Using normal login instead.");

					Login(string.Empty, string.Empty, out errorMsg);
				}
				else
				{
					tcLog.Info("Autologin successfully completed for user '{0}'", Settings.AutoLoginUsername);
				}

			}
			else
			{
				Login(string.Empty, string.Empty, out errorMsg);
			}
		}

		/// <summary>
		/// Read the dynamically defined temporary globals from the executions temporaryglobals into the Project model.
		/// This is done by asking the teststand engine what the current property type is. 
		/// </summary>
      public void ReadTemporaryGlobals()
		{
			// Copies the engine's current values back into the project's definitions by declared
			// type. An unsupported type nulls that value and throws, leaving the earlier ones
			// updated.
			if (this.Project == null) { return; }

			if (this.engine == null) { return; } // Ignore if not (yet) initialized

			tcLog.Debug("Reading temporary globals");
			double num;

			foreach (PropertyDefinition pd in this.Project.TemporaryGlobals)
			{
				tcLog.Debug("TemporaryGlobals [{0}] ({1}) = '{2}'", pd.Name, pd.Type, pd.Value);
				switch (pd.Type)
				{
					case RENDANOR.TUI.Models.ValueType.String:
						pd.Value = this.engine.TemporaryGlobals.GetValString(pd.Name, 0);
						break;
					case RENDANOR.TUI.Models.ValueType.Numeric:
						num = this.engine.TemporaryGlobals.GetValNumber(pd.Name, 0);
						// ToString uses the current culture, the same culture
						// WriteTemporaryGlobals parses with.
						pd.Value = num.ToString();
						break;
					case RENDANOR.TUI.Models.ValueType.Boolean:
						bool boolean = this.engine.TemporaryGlobals.GetValBoolean(pd.Name, 0);
						pd.Value = boolean.ToString();
						break;
					default:
						pd.Value = null;
						tcLog.Warn("Variable '{0}':Unsupported data type {1}", pd.Name, pd.Type);
						throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidDataTempGlobals);
				} // switch valuetype

			} // foreach temporaryglobal
		}

		private void StartConfigurationEntryPoint(string entryPointName)
		{
			// Needs the Configure privilege. The entry point is looked up again among the current
			// configuration entry points; if it is gone, InvalidConfigEP is thrown.
			if (!UserHasPrivilege("Configure", true, "")) { return; }

			NationalInstruments.TestStand.Interop.UI.EntryPoint ep =
				this.axSequenceFileViewMgr.ConfigurationEntryPoints
				.Cast<EntryPoint>()
				.Where(e => e.Sequence != null && e.Sequence.Name == entryPointName)
				.FirstOrDefault();

			if (ep == null)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_InvalidConfigEP);
			}
			tcLog.Debug("Starting configuration entry point '{0}'", entryPointName);
			ep.Run(Type.Missing);
		}

		private void StartExecution(string EntryPoint)
		{
			// Requires a loaded sequence file; the project itself is only needed when no entry
			// point name is given.
			if (!UserHasPrivilege("Execute", true, "")) { return; }

			if (seqFile == null)
			{
				throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_NoSequFileLoaded);
			}

			// TS execution
			try
			{
				// Resume if execution is already active...
				if (this.axApplicationMgr.Executing)
				{
					// While anything runs, a start request becomes a resume instead of a second
					// execution.
					ResumeExecution(-1);
					return;
				}

				// Fresh start required...
				tcLog.Debug("Closing all executions");
				// Finished executions are closed and then awaited with the same 100 ms by about 10
				// s polling as during cleanup.
				this.CloseExecution(-1);

				// Wait up to 10 seconds for all executions to close
				int maxCloseCount = 0;
				while (this.axApplicationMgr.Executions.Count > 0)
				{
					Thread.Sleep(100);
					maxCloseCount++;
					if (maxCloseCount > 100)
					{
						throw new RENDANOR.TUI.Shared.Common.CustomException($"{Resources.TC_TXT_ErrClosingExecutions} {Resources.TC_TXT_StartAborted}");
					}
				}

				// Unload all previously loaded modules for a clean start
				if (this.Settings.UnloadAllModulesBeforeExecution)
				{
					tcLog.Debug("Unloading all modules...");
					this.engine.UnloadAllModules();
				}

				// Find Entry Point to execute.
				if (string.IsNullOrEmpty(EntryPoint))
				{
					if (Project == null)
					{
						throw new RENDANOR.TUI.Shared.Common.CustomException(Resources.TC_TXT_NoProjectLoaded);
					}
					// Check for special entry point starter
					if (!string.IsNullOrEmpty(Project.TsEntryPointStart))
					{
						// The project's start entry point is matched case-insensitively and the
						// sequence's own spelling is used: "test uut" matches "Test UUT", and
						// EntryPoint becomes "Test UUT".
						EntryPoint = this.axSequenceFileViewMgr.ExecutionEntryPoints
											.Cast<NationalInstruments.TestStand.Interop.UI.EntryPoint>()
											.Where(ep => ep.Sequence.Name.ToLower() == Project.TsEntryPointStart.ToLower())
											.Select(ep => ep.Sequence.Name)
											.FirstOrDefault();

						if (string.IsNullOrEmpty(EntryPoint))
						{
							throw new RENDANOR.TUI.Shared.Common.CustomException(string.Format("{0}: {1}", Resources.TC_TXT_InvalidExecEP, Project.TsEntryPointStart));
						}
					}
					else
					{
						// Try default for now: first defined in the sequence file
						EntryPoint = this.axSequenceFileViewMgr.ExecutionEntryPoints
											.Cast<NationalInstruments.TestStand.Interop.UI.EntryPoint>()
											.Select(ep => ep.Sequence.Name)
											.FirstOrDefault();
					}
				}

				// The last fallback, when the file offers no entry point at all.
				if (string.IsNullOrEmpty(EntryPoint))
				{
					tcLog.Warn("No valid entry point found, using MainSequence call instead!");
					EntryPoint = "MainSequence";
				}

				// Prepare application 

				// set break flag machnism
				this.engine.TemporaryGlobals.SetValBoolean("GUI.Model.Continue", 1, true);
				// Clear certain TemporaryGlobals
				ClearRepeatedErrorFlags();

				// Publishing ClearErrorsEvent also clears the statistics and resets the
				// repeated-error flags a second time.
				if (Settings.ResetErrorsOnStart)
				{
					tcLog.Debug("Resetting error statistics (ResetErrorsOnStart is set)");
					ClearErrorData();
				}

				// update globals based on new xml
				WriteTemporaryGlobals();

				// something was changed, so teststand will reload modified files automatically. Whenever this happens the rest of the commands are quietly skipped...
				axApplicationMgr.AutomaticallyReloadModifiedFiles = AutomaticallyReloadModifiedFilesOptions.reloadModifiedFilesAutomatically;

				// Do not call Sequence OR Model File entrypoint using ApplicationMgr!!!
				// For applicationMgr: do NOT call the Sequence OR Model File entry point!
				tcLog.Debug("Starting execution of file {0} at with entry point {1}. Model: {2} ", seqFile.Path, EntryPoint,
					modelFile != null ? modelFile.Path : string.Empty);

				// display execution in testsocketexecution module
				status.RaiseNewSystemStatusMessage(Resources.TC_TXT_ExecutionStarted, SystemMessageType.Info, ownerId: "Controller");
				
				// The root execution runs the chosen entry point through the model file, if there
				// is one. currentExec is then set directly, without notification, and shown in the
				// execution view.
				rootExec = this.engine.NewExecution(seqFile, EntryPoint, modelFile,
					false, 0, null, null, null);

				currentExec = rootExec;
				this.ApplicationManager.SetAutoCloseExecution(rootExec, Settings.AutoCloseExecutions);

				this.axExecutionViewMgr.Execution = currentExec;
				tcLog.Debug("Execution started.");
			}
			catch (Exception ex)
			{
				// Every failure is wrapped, including the CustomExceptions thrown above, so their
				// messages appear after the ErrStartingExecution text.
				throw new RENDANOR.TUI.Shared.Common.CustomException(
					$"{Resources.TC_TXT_ErrStartingExecution}\n{ex.Message}", ex);
			}
		}

		/// <summary>
		/// Does not clear anything itself; every ClearErrorsEvent subscriber, including this class,
		/// reacts to the published event.
		/// </summary>
		public void ClearErrorData()
      {
         SharedEvents.GetEvent<ClearErrorsEvent>().Publish(new EventArgs());
      }

		#endregion  // private methods

		#region TestController related events

		/// <summary>
		/// These events are raised only through the Raise* wrappers below.
		/// </summary>
		public event EventHandler<ExecutionInfoChangedEventArgs> CurrentExecutionInfoChanged;
		public event EventHandler<StatusBarUpdateEventArgs> StatusBarUpdate;
		public event EventHandler<NewExecutionResultEventArgs> NewExecutionResult;
		public event EventHandler<NewUutIdentifiedEventArgs> NewUutIdentified;
		public event EventHandler<TestProjectLoadedEventArgs> TestProjectLoaded;

		#region Event wrappers

		public void RaiseStatusBarUpdate(int panelId, string text)
		{
			// Each wrapper copies the delegate to a local before the null check, so an unsubscribe
			// in between cannot cause a null call; nothing is logged when there are no
			// subscribers.
			var ev = StatusBarUpdate;
			if (ev != null)
			{
				tcLog.Debug("StatusBarUpdate (panel [{0}] = '{1}')", panelId,text);
				ev(this, new StatusBarUpdateEventArgs() { Text = text, PanelId = panelId });
			}
		}

		public void RaiseCurrentExecutionInfoChanged(ExecutionInfo execInfo)
		{
			var ev = CurrentExecutionInfoChanged;
			if (ev != null)
			{
				tcLog.Trace("CurrentExecutionInfoChanged (id:{0})", execInfo); 
				// do not make current by default since this may cause confusion when the socket provides multiple Uuts at the same time
				ev(this, new ExecutionInfoChangedEventArgs() { ExecInfo = execInfo });
			}
		}

		/// <summary>
		/// StartErrorStatistics subscribes here, so every reported result also feeds the
		/// repeated-error detection.
		/// </summary>
		public void RaiseNewExecutionResult(ExecutionResult result)
		{
			var ev = NewExecutionResult;
			if (ev != null)
			{
				tcLog.Debug("NewExecutionResult (execId:{0}, result:{1}, serial:{2}, err:{3})", result.ExecId, result.Result, result.SerialNr, result.ErrorCode) ;
				ev(this, new NewExecutionResultEventArgs() { Result = result });
			}
		}

		public void RaiseNewUutIdentified(ExecutionInfo execInfo)
		{
			var ev = NewUutIdentified;
			if (ev != null)
			{
				tcLog.Debug("NewUutIdentified (execId:{0}, panel:{1}, serial:{2}, partnr:{3})", execInfo.ExecutionId, execInfo.PanelNr, execInfo.SerialNr, execInfo.ProductId);
				ev(this, new NewUutIdentifiedEventArgs() { ExecInfo = execInfo });
			}
		}

		/// <summary>
		/// A null project means that the project was unloaded.
		/// </summary>
		public void RaiseTestProjectLoaded(TestProject project)
		{
			var ev = TestProjectLoaded;
			if (ev != null)
			{
				if(project == null)
				{
					tcLog.Info("TestProject unloaded!");
				}
				else
				{
					tcLog.Info("TestProject loaded (id:{0}, name:{1}, path:'{2}', seqfile:'{3}'", project.Id, project.Label, project.FileInfo, project.TsSequenceFile);
				}
				ev(this, new TestProjectLoadedEventArgs() { Project = project });
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// BeginInit and EndInit bracket the property setup of the three ActiveX controls; all
		/// three are placed on the hidden form before EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.hiddenForm = new System.Windows.Forms.Form();
			this.axExecutionViewMgr = new AxExecutionViewMgr();
			this.axSequenceFileViewMgr = new AxSequenceFileViewMgr();
			this.axApplicationMgr = new AxApplicationMgr();

			((System.ComponentModel.ISupportInitialize)(this.axApplicationMgr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axExecutionViewMgr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.axSequenceFileViewMgr)).BeginInit();

			// axApplicationMgr
			this.axApplicationMgr.Name = "axApplicationMgr";

			// axExecutionViewMgr
			this.axExecutionViewMgr.Name = "axExecutionViewMgr";

			// axSequenceFileViewMgr
			this.axSequenceFileViewMgr.Name = "axSequenceFileViewMgr";

			// hiddenForm
			this.hiddenForm.Controls.Add(this.axApplicationMgr);
			this.hiddenForm.Controls.Add(this.axExecutionViewMgr);
			this.hiddenForm.Controls.Add(this.axSequenceFileViewMgr);

			((System.ComponentModel.ISupportInitialize)(this.axApplicationMgr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axExecutionViewMgr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.axSequenceFileViewMgr)).EndInit();
		}
    }
}
