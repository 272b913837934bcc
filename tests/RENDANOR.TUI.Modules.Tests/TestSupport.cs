using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using CommonServiceLocator;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NLog;
using Prism.Events;
using Prism.Mef;
using Prism.Modularity;
using Prism.Regions;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Services.Localization;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// Composes the modules under test as the app's bootstrapper does (MEF container, service locator over it,
    /// shared services), with a test controller in place of the app's TestController.
    /// </summary>
    internal sealed class ModuleHost : IDisposable
    {
        public ModuleHost(params Type[] modules)
        {
            Folder = Path.Combine(Path.GetTempPath(), "tuimodules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            Container = new CompositionContainer(new TypeCatalog(modules.Concat(new[] { typeof(SystemStatus), typeof(CommandRegistry), typeof(LocalizationService) })));
            // UI-thread subscriptions run at once: the aggregator takes the context current at its creation
            // (before the WinForms application manager installs its own).
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            var events = new EventAggregator();
            AppMgr = new AxApplicationMgr();
            Controller = new TestControllerDouble(AppMgr);
            Settings = new AppSettings { StatisticsDataFolder = Path.Combine(Folder, "statistics") };

            Container.ComposeExportedValue<ITestController>(Controller);
            Container.ComposeExportedValue(Settings);
            Container.ComposeExportedValue<IEventAggregator>(events);
            Container.ComposeExportedValue(LogManager.GetLogger("Application"));
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
            Container.ComposeExportedValue(new FixedSizedQueue<ExecutionResult>(100));
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            // The program creates the main menus before the modules start.
            foreach (var menu in Enum.GetNames(typeof(TopLevelMenuItems)))
                Registry.AddMenu(menu, menu);
        }

        public CompositionContainer Container { get; }

        public AxApplicationMgr AppMgr { get; }

        public TestControllerDouble Controller { get; }

        public AppSettings Settings { get; }

        public string Folder { get; }

        public SystemStatus Status => Container.GetExportedValue<SystemStatus>();

        public ICommandRegistry Registry => Container.GetExportedValue<ICommandRegistry>();

        /// <summary>Creates the module and initializes it, as the module manager does.</summary>
        public T Start<T>()
        {
            var module = Container.GetExportedValue<T>();
            ((IModule)module).Initialize();
            return module;
        }

        /// <summary>Sends a UI message through the application manager, as the engine does.</summary>
        public void Send(UIMessageCodes code, Execution execution, string text = "", double number = 0, object activeX = null)
        {
            AppMgr.RaiseUIMessageEvent(new UIMessage
            {
                Event = code,
                Execution = execution,
                Thread = execution?.ForegroundThread,
                StringData = text,
                NumericData = number,
                ActiveXData = activeX
            });
        }

        public void Send(int userMessage, Execution execution, string text = "", double number = 0) =>
            Send((UIMessageCodes)userMessage, execution, text, number);

        public void Dispose()
        {
            Container.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Runs posted callbacks at once.
    /// </summary>
    internal sealed class InlineSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => d(state);

        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    /// <summary>
    /// Test double of the app's TestController: execution bookkeeping and UI message dispatch as the app does
    /// them (handlers by message id, fed from the application manager's UIMessageEvent).
    /// </summary>
    internal sealed class TestControllerDouble : ITestController
    {
        private readonly Dictionary<int, Action<UIMessage>> handlers = new Dictionary<int, Action<UIMessage>>();

        public TestControllerDouble(AxApplicationMgr appMgr)
        {
            ApplicationManager = appMgr;
            appMgr.UIMessageEvent += (s, e) =>
            {
                if (handlers.TryGetValue((int)e.uiMsg.Event, out var handler))
                    handler(e.uiMsg);
            };
        }

        public Dictionary<int, string> HandlerNames { get; } = new Dictionary<int, string>();

        public List<ExecutionResult> Results { get; } = new List<ExecutionResult>();

        public event EventHandler<ExecutionInfoChangedEventArgs> CurrentExecutionInfoChanged;
        public event EventHandler<NewExecutionResultEventArgs> NewExecutionResult;
        public event EventHandler<NewUutIdentifiedEventArgs> NewUutIdentified;
        public event EventHandler<StatusBarUpdateEventArgs> StatusBarUpdate;
        public event EventHandler<TestProjectLoadedEventArgs> TestProjectLoaded;

        public ObservableCollection<ExecutionInfo> AllExecutions { get; set; } = new ObservableCollection<ExecutionInfo>();
        public ObservableCollection<ExecutionInfo> AllTestSockets { get; set; } = new ObservableCollection<ExecutionInfo>();
        public AxApplicationMgr ApplicationManager { get; }
        public Execution CurrentExecution { get; set; }
        public AxExecutionViewMgr ExecutionViewManager => null;
        public Execution RootExecution { get; set; }
        public AxSequenceFileViewMgr SequenceFileViewManager => null;
        public IUser CurrentUser => null;
        public ExecutionInfo AutoExecutionInfo { get; set; }
        public ExecutionInfo CurrentExecutionInfo { get; set; }
        public NullSelectionBehavior EmptySelectionBehavior { get; set; }
        public PanelIdSource PanelIdSource { get; set; }
        public int RepeatedErrorCount { get; set; }
        public bool IsTracingEnabled { get; set; }
        public string SequenceFilePath { get; set; }
        public string SequenceFileVersion { get; set; }
        public string SequenceFileComment { get; set; }
        public TestProject Project { get; set; } = new TestProject();

        public ExecutionInfo FindExecution(int execId) =>
            execId == 0 ? null : AllExecutions.FirstOrDefault(u => u.ExecutionId == execId);

        public ExecutionInfo GetExecution(int execId, int panelNr = -1)
        {
            if (execId == 0) return null;
            var execInfo = FindExecution(execId);
            if (execInfo == null)
                AllExecutions.Add(execInfo = new ExecutionInfo(execId) { PanelNr = panelNr });
            return execInfo;
        }

        public ExecutionInfo NewExecution(int execId, int panelNr)
        {
            RemoveExecution(execId);
            var execInfo = new ExecutionInfo(execId) { PanelNr = panelNr };
            AllExecutions.Add(execInfo);
            return execInfo;
        }

        public ExecutionInfo NewExecution(int execId, string stationId, int panelNr)
        {
            var execInfo = NewExecution(execId, panelNr);
            execInfo.StationId = stationId;
            return execInfo;
        }

        public void RemoveExecution(int execId) => RemoveExecution(FindExecution(execId));

        public void RemoveExecution(ExecutionInfo execInfo)
        {
            if (execInfo == null) return;
            AllExecutions.Remove(execInfo);
            AllTestSockets.Remove(execInfo);
        }

        public void RegisterUIMessageHandler(int msgId, string msgName, Expression<Action<UIMessage>> handler)
        {
            handlers[msgId] = handler.Compile();
            HandlerNames[msgId] = msgName;
        }

        public void RaiseNewExecutionResult(ExecutionResult result)
        {
            Results.Add(result);
            NewExecutionResult?.Invoke(this, new NewExecutionResultEventArgs { Result = result });
        }

        public void RaiseNewUutIdentified(ExecutionInfo execInfo) => NewUutIdentified?.Invoke(this, new NewUutIdentifiedEventArgs { ExecInfo = execInfo });
        public void RaiseTestProjectLoaded(TestProject project) => TestProjectLoaded?.Invoke(this, new TestProjectLoadedEventArgs { Project = project });
        public void RaiseCurrentExecutionInfoChanged(ExecutionInfo execInfo) => CurrentExecutionInfoChanged?.Invoke(this, new ExecutionInfoChangedEventArgs { ExecInfo = execInfo });
        public void RaiseStatusBarUpdate(int panelId, string text) => StatusBarUpdate?.Invoke(this, null);
        public bool UserHasPrivilege(string privilege, bool showWarning = false, string context = "") => true;
        public void SetCurrentExecution(int execId) { }

        public void AbortExecution(int execId) { }
        public void ActivateProject(TestProject prj) { }
        public void ClearEnvVars(int execId) { }
        public void ClearErrorData() { }
        public void CloseExecution(int execId) { }
        public void CloseTestProject() { }
        public void LoadTestProject(string filename) { }
        public void LoadTestProject(TestProject project) { }
        public bool Login(string userName, string password, out string errorMsg) { errorMsg = null; return false; }
        public void Logout() { }
        public void PauseExecution(int execId) { }
        public void ResumeExecution(int execId) { }
        public void SetStopFlag() { }
        public bool Shutdown() => true;
        public void Start() { }
        public void StepInto(int execId) { }
        public void StepOut(int execId) { }
        public void StepOver(int execId) { }
        public void Stop() { }
        public void TerminateExecution(int execId) { }
        public void WriteTemporaryGlobals() { }
        public void ReadTemporaryGlobals() { }
    }
}
