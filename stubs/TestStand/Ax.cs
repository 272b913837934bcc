// Stand-in for NationalInstruments.TestStand.Interop.UI.Ax: the application, execution-view and
// sequence-file-view managers and the visible TestStand controls, as plain WinForms controls. The
// managers pass the host engine's executions, users and UI messages on as .NET events; each event also has
// a public Raise method so a host or a test can send it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Thread = NationalInstruments.TestStand.Interop.API.ExecutionThread;

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    /// <summary>Base of the stand-in ActiveX controls: a WinForms control with ISupportInitialize.</summary>
    public abstract class AxTestStandControl : Control, ISupportInitialize
    {
        public bool Initializing { get; private set; }

        public void BeginInit() => Initializing = true;

        public void EndInit() => Initializing = false;
    }

    /// <summary>The application manager: owns the engine, opens sequence files, keeps the list of
    /// executions, logs users in and shuts the engine down.</summary>
    public class AxApplicationMgr : AxTestStandControl
    {
        private Engine engine;
        private readonly Executions executions = new Executions();
        private readonly HashSet<Execution> autoClose = new HashSet<Execution>();
        private readonly List<SequenceFile> openFiles = new List<SequenceFile>();

        public event _ApplicationMgrEvents_UIMessageEventEventHandler UIMessageEvent;

        public event _ApplicationMgrEvents_ReportErrorEventHandler ReportError;

        public event _ApplicationMgrEvents_QueryShutdownEventHandler QueryShutdown;

        public event EventHandler ShutDownCancelled;

        public event EventHandler ShutDownCompleted;

        public event EventHandler ExitApplication;

        public event _ApplicationMgrEvents_UserChangedEventHandler UserChanged;

        public event _ApplicationMgrEvents_StartExecutionEventHandler StartExecution;

        public event _ApplicationMgrEvents_EndExecutionEventHandler EndExecution;

        public event _ApplicationMgrEvents_ExecutionClosedEventHandler ExecutionClosed;

        /// <summary>
        /// The stub only stores these two settings and nothing reads them, so files changed on disk
        /// are never reloaded, whereas the TestStand application manager watches open files and
        /// reloads them according to this option.
        /// </summary>
        public AutomaticallyReloadModifiedFilesOptions AutomaticallyReloadModifiedFiles { get; set; }

        public int ReloadModifiedFilesInterval { get; set; }

        public bool LoginOnStart { get; set; } = true;

        public bool BreakOnFirstStep { get; set; }

        public bool IsEditor { get; set; }

        public bool IsStarted { get; private set; }

        public bool IsShuttingDown { get; private set; }

        public bool LoginLogoutRunning => LoginRunning;

        public bool LoginRunning { get; private set; }

        /// <summary>True while an execution of this manager is not stopped.</summary>
        public bool Executing => executions.Snapshot().Any(e => e.RunState != ExecutionRunStates.ExecRunState_Stopped);

        public Executions Executions => executions;

        public IList<SequenceFile> SequenceFiles => openFiles.ToList();

        /// <summary>The login dialog: returns the user to log in, or null to keep the current one. By default a
        /// small dialog asks for one of the engine's users and checks the password.</summary>
        public Func<Engine, User> LoginDialog { get; set; } = ShowLoginDialog;

        /// <summary>What the commands of the TestStand dialogs (adapters, station options, search directories …) show.</summary>
        public Action<CommandKinds> ShowDialog { get; set; }

        public Engine GetEngine()
        {
            if (engine == null)
            {
                engine = new Engine();
                engine.UIMessagePosted += msg => RaiseUIMessageEvent(msg);
                engine.ExecutionStarted += OnExecutionStarted;
                engine.ExecutionEnded += OnExecutionEnded;
                engine.CurrentUserChanged += user => RaiseUserChanged(user);
            }
            return engine;
        }

        public void Start()
        {
            GetEngine();
            IsStarted = true;
            IsShuttingDown = false;
            if (LoginOnStart)
                Login();
        }

        /// <summary>Asks QueryShutdown (a handler may reject), then closes the executions and files and raises
        /// ShutDownCompleted and ExitApplication. Returns false when the shutdown was rejected.</summary>
        public bool Shutdown()
        {
            var query = new _ApplicationMgrEvents_QueryShutdownEvent(QueryShutdownOptions.continueClosing);
            QueryShutdown?.Invoke(this, query);
            if (query.opt == QueryShutdownOptions.rejectClose)
            {
                ShutDownCancelled?.Invoke(this, EventArgs.Empty);
                return false;
            }
            IsShuttingDown = true;
            CloseAllExecutions();
            CloseAllSequenceFiles();
            IsStarted = false;
            ShutDownCompleted?.Invoke(this, EventArgs.Empty);
            ExitApplication?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Login()
        {
            if (LoginRunning)
                return;
            LoginRunning = true;
            try
            {
                var user = LoginDialog?.Invoke(GetEngine());
                if (user != null)
                    GetEngine().CurrentUser = user;
            }
            finally
            {
                LoginRunning = false;
            }
        }

        public void Logout() => GetEngine().CurrentUser = null;

        private static User ShowLoginDialog(Engine engine)
        {
            using (var form = new Form { Text = "Login", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false, ClientSize = new System.Drawing.Size(280, 110) })
            {
                var users = new ComboBox { Left = 90, Top = 10, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
                users.Items.AddRange(engine.Users.Select(u => (object)u.LoginName).ToArray());
                users.SelectedItem = engine.CurrentUser?.LoginName ?? (users.Items.Count > 0 ? users.Items[0] : null);
                var password = new TextBox { Left = 90, Top = 40, Width = 180, UseSystemPasswordChar = true };
                var ok = new Button { Text = "OK", Left = 110, Top = 75, Width = 75, DialogResult = DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Left = 195, Top = 75, Width = 75, DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[]
                {
                    new Label { Text = "User name:", Left = 10, Top = 13, Width = 80 }, users,
                    new Label { Text = "Password:", Left = 10, Top = 43, Width = 80 }, password, ok, cancel
                });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                while (form.ShowDialog() == DialogResult.OK)
                {
                    var user = engine.GetUser(users.SelectedItem as string);
                    if (user != null && user.ValidatePassword(password.Text))
                        return user;
                    MessageBox.Show(form, "The user name or password is not valid.", "Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return null;
            }
        }

        public SequenceFile OpenSequenceFile(string path)
        {
            var file = openFiles.FirstOrDefault(f => string.Equals(f.Path, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));
            if (file != null)
                return file;
            file = GetEngine().GetSequenceFileEx(path);
            openFiles.Add(file);
            return file;
        }

        /// <summary>Lets the user pick sequence files and opens them.</summary>
        public void OpenSequenceFilesDialog()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true, Filter = "Sequence Files (*.seq)|*.seq|All Files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    foreach (var name in dialog.FileNames)
                        OpenSequenceFile(name);
            }
        }

        /// <summary>The process model of the file: its own, else the station model when that file exists.</summary>
        public SequenceFile GetModelFile(SequenceFile sequenceFile, bool allowCached)
        {
            if (sequenceFile?.ProcessModel != null)
                return sequenceFile.ProcessModel;
            var station = GetEngine().StationOptions.StationModelSequenceFilePath;
            return !string.IsNullOrEmpty(station) && File.Exists(station) ? OpenSequenceFile(station) : null;
        }

        public bool CloseSequenceFile(SequenceFile sequenceFile) => openFiles.Remove(sequenceFile);

        public bool CloseAllSequenceFiles()
        {
            // This stub only empties its own list: the engine is not told and nothing about
            // modified files is checked, whereas the TestStand manager actually closes each open
            // sequence file.
            openFiles.Clear();
            return true;
        }

        /// <summary>Aborts the executions that still run and closes them all.</summary>
        public bool CloseAllExecutions()
        {
            foreach (var e in executions.Snapshot())
            {
                e.Abort();
                CloseExecution(e);
            }
            return true;
        }

        /// <summary>Closes an execution that has ended (a running one is left open).</summary>
        public bool CloseExecution(Execution execution)
        {
            if (execution == null || execution.RunState != ExecutionRunStates.ExecRunState_Stopped)
                return false;
            if (!executions.Remove(execution))
                return false;
            autoClose.Remove(execution);
            engine?.ReleaseExecution(execution);
            ExecutionClosed?.Invoke(this, new _ApplicationMgrEvents_ExecutionClosedEvent(execution));
            return true;
        }

        public void SetAutoCloseExecution(Execution execution, bool autoCloseExecution)
        {
            if (autoCloseExecution)
                autoClose.Add(execution);
            else
                autoClose.Remove(execution);
        }

        public bool GetAutoCloseExecution(Execution execution) => autoClose.Contains(execution);

        public Command GetCommand(CommandKinds kind) => CreateCommand(kind, this);

        public Commands NewCommands() => new Commands(CreateCommand);

        public void RaiseUIMessageEvent(UIMessage message) =>
            UIMessageEvent?.Invoke(this, new _ApplicationMgrEvents_UIMessageEventEvent(message, false));

        public void RaiseReportError(int errorCode, string errorMessage) =>
            ReportError?.Invoke(this, new _ApplicationMgrEvents_ReportErrorEvent(errorCode, errorMessage));

        public void RaiseUserChanged(User user) =>
            UserChanged?.Invoke(this, new _ApplicationMgrEvents_UserChangedEvent(user));

        public void RaiseStartExecution(Execution execution, Thread thread, bool initiallyHidden) =>
            StartExecution?.Invoke(this, new _ApplicationMgrEvents_StartExecutionEvent(execution, thread, initiallyHidden));

        public void RaiseEndExecution(Execution execution) =>
            EndExecution?.Invoke(this, new _ApplicationMgrEvents_EndExecutionEvent(execution));

        private void OnExecutionStarted(Execution execution)
        {
            executions.Add(execution);
            if (BreakOnFirstStep)
                execution.Break();
            RaiseStartExecution(execution, execution.ForegroundThread, false);
        }

        private void OnExecutionEnded(Execution execution)
        {
            RaiseEndExecution(execution);
            AxExecutionViewMgr.NotifyEnd(execution);
            if (autoClose.Contains(execution))
                CloseExecution(execution);
        }

        private Command CreateCommand(CommandKinds kind, object manager)
        {
            Action<bool> action;
            switch (kind)
            {
                case CommandKinds.CommandKind_Break:
                    action = _ => (manager as AxExecutionViewMgr)?.Execution?.Break();
                    break;
                case CommandKinds.CommandKind_Resume:
                    action = _ => (manager as AxExecutionViewMgr)?.Execution?.Resume();
                    break;
                case CommandKinds.CommandKind_Terminate:
                    action = _ => (manager as AxExecutionViewMgr)?.Execution?.Terminate();
                    break;
                case CommandKinds.CommandKind_Abort:
                    action = _ => (manager as AxExecutionViewMgr)?.Execution?.Abort();
                    break;
                case CommandKinds.CommandKind_Login:
                    action = _ => Login();
                    break;
                case CommandKinds.CommandKind_Logout:
                    action = _ => Logout();
                    break;
                case CommandKinds.CommandKind_Exit:
                    action = _ => Shutdown();
                    break;
                case CommandKinds.CommandKind_OpenSequenceFile:
                    action = _ => OpenSequenceFilesDialog();
                    break;
                // Any kind without its own case, such as Save, StepInto or RunCurrentSequence,
                // only passes the kind to ShowDialog (nothing when that is null), whereas in
                // TestStand these commands act on the file or execution.
                default:
                    action = _ => ShowDialog?.Invoke(kind);
                    break;
            }
            return new Command(kind, null, action);
        }
    }

    /// <summary>Shows one execution (Execution) in the controls connected to it; raises ExecutionChanged when
    /// another one is set and EndExecution when its execution ends.</summary>
    public class AxExecutionViewMgr : AxTestStandControl
    {
        private static readonly List<WeakReference<AxExecutionViewMgr>> instances = new List<WeakReference<AxExecutionViewMgr>>();
        private Execution execution;

        public AxExecutionViewMgr()
        {
            lock (instances)
                instances.Add(new WeakReference<AxExecutionViewMgr>(this));
        }

        public event _ExecutionViewMgrEvents_ExecutionChangedEventHandler ExecutionChanged;

        public event _ExecutionViewMgrEvents_EndExecutionEventHandler EndExecution;

        public Execution Execution
        {
            get => execution;
            set
            {
                if (ReferenceEquals(execution, value))
                    return;
                execution = value;
                ExecutionChanged?.Invoke(this, new _ExecutionViewMgrEvents_ExecutionChangedEvent(value));
            }
        }

        public StepGroupModes StepGroupMode { get; set; }

        /// <summary>The controls connected to this manager.</summary>
        public List<object> ConnectedControls { get; } = new List<object>();

        public int RefreshCount { get; private set; }

        public void AbortExecution() => execution?.Abort();

        /// <summary>
        /// Refresh only counts calls in this stub; in TestStand it redraws the connected controls.
        /// </summary>
        public void Refresh() => RefreshCount++;

        /// <summary>
        /// Each Connect method here only appends the object to ConnectedControls and ignores
        /// options, so nothing is bound or displayed, unlike TestStand, where the connected control
        /// then shows the manager's execution.
        /// </summary>
        public void ConnectExecutionView(object uiObj, int options) => ConnectedControls.Add(uiObj);

        public void ConnectVariables(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectThreadList(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectCallStack(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectExecutionList(object uiObj) => ConnectedControls.Add(uiObj);

        public void RaiseEndExecution(Execution ended) => EndExecution?.Invoke(this, new _ExecutionViewMgrEvents_EndExecutionEvent(ended));

        internal static void NotifyEnd(Execution ended)
        {
            List<AxExecutionViewMgr> managers;
            lock (instances)
            {
                instances.RemoveAll(w => !w.TryGetTarget(out _));
                managers = instances.Select(w => { w.TryGetTarget(out var m); return m; }).Where(m => m != null).ToList();
            }
            foreach (var manager in managers.Where(m => ReferenceEquals(m.execution, ended)))
                manager.RaiseEndExecution(ended);
        }
    }

    /// <summary>Shows one sequence file (SequenceFile) and offers its entry points: the execution and
    /// configuration entry points of its process model (of the file itself when it has none).</summary>
    public class AxSequenceFileViewMgr : AxTestStandControl
    {
        private SequenceFile sequenceFile;

        public event _SequenceFileViewMgrEvents_SequenceFileChangedEventHandler SequenceFileChanged;

        public SequenceFile SequenceFile
        {
            get => sequenceFile;
            set
            {
                if (ReferenceEquals(sequenceFile, value))
                    return;
                sequenceFile = value;
                SequenceFileChanged?.Invoke(this, new _SequenceFileViewMgrEvents_SequenceFileChangedEvent(value));
            }
        }

        public StepGroupModes StepGroupMode { get; set; }

        public List<object> ConnectedControls { get; } = new List<object>();

        public int RefreshCount { get; private set; }

        public EntryPoints ExecutionEntryPoints => MakeEntryPoints(SequenceTypes.SeqType_ExeEntryPoint);

        public EntryPoints ConfigurationEntryPoints => MakeEntryPoints(SequenceTypes.SeqType_CfgEntryPoint);

        public void Refresh() => RefreshCount++;

        /// <summary>
        /// As in the execution view manager, connecting only records the object (showFullPaths is
        /// ignored) and no view is filled, unlike TestStand, which binds the control to the shown
        /// file.
        /// </summary>
        public void ConnectSequenceView(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectVariables(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectSequenceList(object uiObj) => ConnectedControls.Add(uiObj);

        public void ConnectSequenceFileList(object uiObj, bool showFullPaths) => ConnectedControls.Add(uiObj);

        private EntryPoints MakeEntryPoints(SequenceTypes type)
        {
            var file = sequenceFile;
            if (file == null)
                return new EntryPoints(Enumerable.Empty<EntryPoint>());
            var owner = file.ProcessModel ?? file;
            return new EntryPoints(owner.Sequences.Where(s => s.Type == type).Select(s => new EntryPoint(s, _ =>
            {
                var engine = FindForm()?.Controls.OfType<AxApplicationMgr>().FirstOrDefault()?.GetEngine() ?? DefaultEngine;
                if (engine == null)
                    throw new InvalidOperationException("No engine to run the entry point.");
                return engine.NewExecution(file, s.Name, file.ProcessModel, false, 0, null, null, null);
            })));
        }

        /// <summary>Engine that runs entry points when the manager sits on no form with an application manager.</summary>
        public Engine DefaultEngine { get; set; }
    }

    /// <summary>Base of the visible TestStand controls; CreateContextMenu is raised by RaiseCreateContextMenu.</summary>
    public abstract class AxViewControl : AxTestStandControl
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class AxSequenceView : AxViewControl
    {
        public event _SequenceViewEvents_CreateContextMenuEventHandler CreateContextMenu;

        public void RaiseCreateContextMenu(int menuHandle, int x, int y) =>
            CreateContextMenu?.Invoke(this, new _SequenceViewEvents_CreateContextMenuEvent(menuHandle, x, y));
    }

    public class AxVariablesView : AxViewControl { }

    public class AxListBox : AxViewControl
    {
        public event _ListBoxEvents_CreateContextMenuEventHandler CreateContextMenu;

        public void RaiseCreateContextMenu(int menuHandle, int itemIndex) =>
            CreateContextMenu?.Invoke(this, new _ListBoxEvents_CreateContextMenuEvent(menuHandle, itemIndex));
    }

    public class AxComboBox : AxViewControl
    {
        public event _ComboBoxEvents_CreateContextMenuEventHandler CreateContextMenu;

        public void RaiseCreateContextMenu(int menuHandle) =>
            CreateContextMenu?.Invoke(this, new _ComboBoxEvents_CreateContextMenuEvent(menuHandle));
    }
}
