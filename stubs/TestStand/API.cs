// Stand-in for NationalInstruments.TestStand.Interop.API: the engine as a plain host (property objects,
// users, station options, executions that the host or a test drives), sequence files, executions,
// threads, sequence contexts and UI messages with settable members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum PropertyValueTypes
    {
        PropValType_Number,
        PropValType_String,
        PropValType_Boolean,
        PropValType_Container,
        PropValType_Reference,
        PropValType_Enum,
        PropValType_NamedType
    }

    [Flags]
    public enum PropertyOptions
    {
        PropOption_NoOptions = 0,
        PropOption_InsertIfMissing = 0x1,
        PropOption_DoNothingIfExists = 0x2,
        PropOption_CoerceFromNumber = 0x4,
        PropOption_CoerceToNumber = 0x8,
        PropOption_CoerceFromString = 0x10,
        PropOption_CoerceToString = 0x20,
        PropOption_CoerceFromBoolean = 0x40,
        PropOption_CoerceToBoolean = 0x80,
        PropOption_CaseInsensitiveLookup = 0x100
    }

    public enum ExecutionRunStates
    {
        ExecRunState_Running,
        ExecRunState_Paused,
        ExecRunState_Stopped
    }

    public enum ExecutionTerminationStates
    {
        ExecTermState_Normal,
        ExecTermState_Aborting,
        ExecTermState_Terminating,
        ExecTermState_TerminatingInteractive,
        ExecTermState_KillingThreads
    }

    public enum InternalOptions
    {
        InternalOption_None = 0
    }

    public enum SequenceTypes
    {
        SeqType_Normal,
        SeqType_ExeEntryPoint,
        SeqType_CfgEntryPoint,
        SeqType_Callback
    }

    /// <summary>Codes of UI messages; codes from UIMsg_UserMessageBase on are the sequences' own.</summary>
    public enum UIMessageCodes
    {
        UIMsg_EndExecution = 1,
        UIMsg_StartExecution,
        UIMsg_BreakOnUserRequest,
        UIMsg_BreakOnBreakpoint,
        UIMsg_BreakOnRunTimeError,
        UIMsg_ResumeFromBreak,
        UIMsg_TerminatingExecution,
        UIMsg_AbortingExecution,
        UIMsg_TerminationCancelled,
        UIMsg_KillingExecutionThreads,
        UIMsg_ProgressPercent,
        UIMsg_ProgressText,
        UIMsg_ShutDownComplete,
        UIMsg_ShutDownCancelled,
        UIMsg_StartFileExecution,
        UIMsg_EndFileExecution,
        UIMsg_StartInteractiveExecution,
        UIMsg_EndInteractiveExecution,
        UIMsg_TerminatingInteractiveExecution,
        UIMsg_RuntimeError,
        UIMsg_DisplayReport,
        UIMsg_ReportChanged,
        UIMsg_ReportLocationChanged,
        UIMsg_ClientFileChanged,
        UIMsg_NonTerminatableThreadsArePreventingTermination,
        UIMsg_ModelState_Initializing,
        UIMsg_ModelState_Waiting,
        UIMsg_ModelState_Identified,
        UIMsg_ModelState_BeginTesting,
        UIMsg_ModelState_TestingComplete,
        UIMsg_ModelState_PostProcessing,
        UIMsg_ModelState_PostProcessingComplete,
        UIMsg_ModelState_EnabledStateSet,
        UIMsg_UserMessageBase = 10000
    }

    /// <summary>Error of the engine (TestStand reports errors as COM exceptions).</summary>
    public static class TSError
    {
        public const int UnknownVariableOrProperty = -17306;
        public const int TypeMismatch = -17308;
        public const int FileNotFound = -17000;

        internal static COMException Make(int code, string message) => new COMException(message, code);
    }

    /// <summary>A property tree: containers with named sub-properties and number, string or boolean values.
    /// Lookup strings are dotted paths ("GUI.Project.Name"); an array element ("ResultList[0]") is a
    /// sub-property of that name. Getting a missing property or a value of another type throws.</summary>
    public class PropertyObject
    {
        private readonly Dictionary<string, PropertyObject> children = new Dictionary<string, PropertyObject>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> order = new List<string>();
        private object value;

        public PropertyObject() : this(string.Empty, PropertyValueTypes.PropValType_Container) { }

        public PropertyObject(string name, PropertyValueTypes type)
        {
            Name = name;
            Type = type;
            value = DefaultValue(type);
        }

        public string Name { get; set; }

        public PropertyValueTypes Type { get; private set; }

        public string Comment { get; set; } = string.Empty;

        public int NumSubProperties => order.Count;

        public PropertyObject AsPropertyObject() => this;

        public IEnumerable<PropertyObject> SubProperties => order.Select(n => children[n]).ToList();

        public bool Exists(string lookupString, int options) => Find(lookupString, false, PropertyValueTypes.PropValType_Container) != null;

        public void NewSubProperty(string lookupString, PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            if (Find(lookupString, false, valueType) != null)
            {
                if ((options & (int)PropertyOptions.PropOption_DoNothingIfExists) != 0)
                    return;
                throw TSError.Make(TSError.UnknownVariableOrProperty, $"The property '{lookupString}' already exists.");
            }
            Find(lookupString, true, valueType);
        }

        public PropertyObject GetPropertyObject(string lookupString, int options) =>
            Find(lookupString, (options & (int)PropertyOptions.PropOption_InsertIfMissing) != 0, PropertyValueTypes.PropValType_Container)
            ?? throw Unknown(lookupString);

        public bool DeleteSubProperty(string lookupString, int options)
        {
            var parentPath = ParentPath(lookupString, out var name);
            var parent = parentPath.Length == 0 ? this : Find(parentPath, false, PropertyValueTypes.PropValType_Container);
            if (parent == null || !parent.children.Remove(name))
                return false;
            parent.order.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        /// <summary>
        /// The options argument of the getters is ignored here, so flags such as
        /// PropOption_CoerceToString have no effect and a value of another type always throws a
        /// type mismatch, whereas TestStand applies these coercion flags when it reads a value.
        /// </summary>
        public bool GetValBoolean(string lookupString, int options) => (bool)Get(lookupString, PropertyValueTypes.PropValType_Boolean);

        public double GetValNumber(string lookupString, int options) => (double)Get(lookupString, PropertyValueTypes.PropValType_Number);

        public string GetValString(string lookupString, int options) => (string)Get(lookupString, PropertyValueTypes.PropValType_String);

        public object GetValVariant(string lookupString, int options) => (string.IsNullOrEmpty(lookupString) ? this : Find(lookupString, false, PropertyValueTypes.PropValType_Container) ?? throw Unknown(lookupString)).value;

        public void SetValBoolean(string lookupString, int options, bool newValue) => Set(lookupString, options, PropertyValueTypes.PropValType_Boolean, newValue);

        public void SetValNumber(string lookupString, int options, double newValue) => Set(lookupString, options, PropertyValueTypes.PropValType_Number, newValue);

        public void SetValString(string lookupString, int options, string newValue) => Set(lookupString, options, PropertyValueTypes.PropValType_String, newValue ?? string.Empty);

        private object Get(string lookupString, PropertyValueTypes type)
        {
            var p = string.IsNullOrEmpty(lookupString) ? this : Find(lookupString, false, type) ?? throw Unknown(lookupString);
            if (p.Type != type)
                throw TSError.Make(TSError.TypeMismatch, $"Type mismatch: '{lookupString}' is {p.Type}, not {type}.");
            return p.value;
        }

        private void Set(string lookupString, int options, PropertyValueTypes type, object newValue)
        {
            var insert = (options & (int)PropertyOptions.PropOption_InsertIfMissing) != 0;
            var p = string.IsNullOrEmpty(lookupString) ? this : Find(lookupString, insert, type) ?? throw Unknown(lookupString);
            if (p.Type != type)
            {
                if (p.Type == PropertyValueTypes.PropValType_Container && p.order.Count == 0 && insert)
                    p.Type = type;
                else
                    throw TSError.Make(TSError.TypeMismatch, $"Type mismatch: '{lookupString}' is {p.Type}, not {type}.");
            }
            p.value = newValue;
        }

        private PropertyObject Find(string lookupString, bool create, PropertyValueTypes leafType)
        {
            if (string.IsNullOrEmpty(lookupString))
                return this;
            var current = this;
            var parts = lookupString.Split('.');
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                if (!current.children.TryGetValue(part, out var next))
                {
                    if (!create)
                        return null;
                    if (current.Type != PropertyValueTypes.PropValType_Container)
                        throw TSError.Make(TSError.TypeMismatch, $"'{current.Name}' is not a container.");
                    next = new PropertyObject(part, i == parts.Length - 1 ? leafType : PropertyValueTypes.PropValType_Container);
                    current.children[part] = next;
                    current.order.Add(part);
                }
                current = next;
            }
            return current;
        }

        private static string ParentPath(string lookupString, out string name)
        {
            var index = lookupString.LastIndexOf('.');
            name = index < 0 ? lookupString : lookupString.Substring(index + 1);
            return index < 0 ? string.Empty : lookupString.Substring(0, index);
        }

        private static object DefaultValue(PropertyValueTypes type)
        {
            switch (type)
            {
                case PropertyValueTypes.PropValType_Number:
                    return 0.0;
                case PropertyValueTypes.PropValType_String:
                    return string.Empty;
                case PropertyValueTypes.PropValType_Boolean:
                    return false;
                default:
                    return null;
            }
        }

        private static COMException Unknown(string lookupString) =>
            TSError.Make(TSError.UnknownVariableOrProperty, $"Unknown variable or property name '{lookupString}'.");
    }

    /// <summary>A file's property object: comment and version.</summary>
    public class PropertyObjectFile : PropertyObject
    {
        public string Path { get; set; }

        public string Version { get; set; } = string.Empty;
    }

    public class Sequence
    {
        public Sequence() { }

        public Sequence(string name, SequenceTypes type = SequenceTypes.SeqType_Normal)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        public SequenceTypes Type { get; set; }

        public bool ShowEntryPointForAllWindows { get; set; } = true;

        public PropertyObject Locals { get; } = new PropertyObject();

        public PropertyObject Parameters { get; } = new PropertyObject();

        /// <summary>
        /// This returns the Locals object. TestStand instead returns the sequence itself as a
        /// property object.
        /// </summary>
        public PropertyObject AsPropertyObject() => Locals;
    }

    /// <summary>A sequence file: its path, sequences (a new file holds MainSequence), its file properties and
    /// the process model it uses (none unless set).</summary>
    public class SequenceFile
    {
        private readonly PropertyObjectFile file = new PropertyObjectFile();

        public SequenceFile() : this(string.Empty) { }

        public SequenceFile(string path)
        {
            Path = path;
            file.Path = path;
            Sequences.Add(new Sequence("MainSequence"));
        }

        public string Path { get; set; }

        public List<Sequence> Sequences { get; } = new List<Sequence>();

        public int NumSequences => Sequences.Count;

        /// <summary>The process model sequence file of this file, or null.</summary>
        public SequenceFile ProcessModel { get; set; }

        public bool HasModel => ProcessModel != null;

        public Sequence GetSequenceByName(string name) => Sequences.FirstOrDefault(s => s.Name == name);

        public bool SequenceNameExists(string name) => GetSequenceByName(name) != null;

        public PropertyObjectFile AsPropertyObjectFile() => file;

        public PropertyObject AsPropertyObject() => file;
    }

    public class Report
    {
        public string Location { get; set; } = string.Empty;

        public string GetTempFile() => System.IO.Path.GetTempFileName();
    }

    public class Step
    {
        private readonly PropertyObject properties = new PropertyObject();

        public string Name { get; set; } = string.Empty;

        public string StepType { get; set; } = string.Empty;

        public PropertyObject AsPropertyObject() => properties;
    }

    /// <summary>Context of a running sequence: its locals, parameters and file, the step being run and the
    /// root context (the context itself when not set).</summary>
    public class SequenceContext
    {
        private SequenceContext root;

        public SequenceContext Root { get => root ?? this; set => root = value; }

        public PropertyObject Locals { get; set; } = new PropertyObject();

        public PropertyObject Parameters { get; set; } = new PropertyObject();

        public PropertyObject FileGlobals { get; set; } = new PropertyObject();

        public bool IsProcessModel { get; set; }

        public SequenceFile SequenceFile { get; set; } = new SequenceFile();

        public Sequence Sequence { get; set; }

        public Step Step { get; set; } = new Step();

        public Execution Execution { get; set; }

        public ExecutionThread Thread { get; set; }

        /// <summary>
        /// This returns the Locals object. In TestStand, the context's property object holds
        /// Locals, Parameters, FileGlobals and other containers as sub-properties. So here a lookup
        /// such as "Locals.X" finds nothing unless Locals itself holds a property named Locals.
        /// </summary>
        public PropertyObject AsPropertyObject() => Locals;
    }

    /// <summary>Stands in for TestStand's Thread (named ExecutionThread so that "Thread" stays System.Threading.Thread
    /// in files that import both namespaces).</summary>
    public class ExecutionThread
    {
        public int Id { get; set; }

        public string DisplayName { get; set; } = string.Empty;

        public Execution Execution { get; set; }

        /// <summary>The context at the top of the call stack (created on first request).</summary>
        public SequenceContext SequenceContext { get; set; }

        /// <summary>
        /// The call stack index is ignored. Every index gives the same top context, and frameId
        /// just echoes the index back. TestStand instead returns the context of the frame at that
        /// index.
        /// </summary>
        public SequenceContext GetSequenceContext(int callStackIndex, out int frameId)
        {
            frameId = callStackIndex;
            return SequenceContext ?? (SequenceContext = new SequenceContext { Thread = this, Execution = Execution, SequenceFile = Execution?.ClientFile ?? new SequenceFile() });
        }

        /// <summary>Sends a UI message from this thread to the application (through the engine).</summary>
        public void PostUIMessageEx(UIMessageCodes eventCode, double numericDataParam, string stringDataParam, object activeXDataParam, bool synchronous)
        {
            var message = new UIMessage
            {
                Event = eventCode,
                NumericData = numericDataParam,
                StringData = stringDataParam ?? string.Empty,
                ActiveXData = activeXDataParam,
                Execution = Execution,
                Thread = this,
                IsSynchronous = synchronous
            };
            (Execution?.Engine ?? throw new InvalidOperationException("The thread belongs to no engine.")).PostUIMessage(message);
        }

        public void PostUIMessage(UIMessageCodes eventCode, double numericDataParam, string stringDataParam, bool synchronous) =>
            PostUIMessageEx(eventCode, numericDataParam, stringDataParam, null, synchronous);
    }

    /// <summary>An execution: created running by Engine.NewExecution; Break / Resume pause and continue it;
    /// Terminate / Abort stop it, as does Complete (the host's end of the run), which raises its end.</summary>
    public class Execution
    {
        private ExecutionRunStates runState = ExecutionRunStates.ExecRunState_Running;
        private ExecutionTerminationStates termState = ExecutionTerminationStates.ExecTermState_Normal;

        public Execution()
        {
            ForegroundThread = new ExecutionThread { Execution = this, DisplayName = "Main" };
        }

        public int Id { get; set; }

        public string DisplayName { get; set; } = string.Empty;

        public string ResultStatus { get; set; } = string.Empty;

        public string SequenceFilePath { get; set; } = string.Empty;

        public string ModelSequenceFilePath { get; set; } = string.Empty;

        public PropertyObject ErrorObject { get; set; } = new PropertyObject();

        public PropertyObject RunTimeVariables { get; set; } = new PropertyObject();

        public Report Report { get; set; } = new Report();

        public SequenceFile ClientFile { get; set; }

        public ExecutionThread ForegroundThread { get; set; }

        /// <summary>
        /// The count is fixed at 1, and GetThread accepts only index 0. A TestStand execution
        /// reports as many threads as it actually runs.
        /// </summary>
        public int NumThreads => 1;

        public Engine Engine { get; internal set; }

        /// <summary>Number of single steps asked for since the last break.</summary>
        public int StepCount { get; private set; }

        public ExecutionRunStates RunState => runState;

        public ExecutionTerminationStates TerminationState => termState;

        public void GetStates(out ExecutionRunStates runState, out ExecutionTerminationStates termState)
        {
            runState = this.runState;
            termState = this.termState;
        }

        public ExecutionThread GetThread(int index) => index == 0 ? ForegroundThread : throw new ArgumentOutOfRangeException(nameof(index));

        public void Break()
        {
            if (runState == ExecutionRunStates.ExecRunState_Running)
            {
                runState = ExecutionRunStates.ExecRunState_Paused;
                StepCount = 0;
                Engine?.Post(this, UIMessageCodes.UIMsg_BreakOnUserRequest);
            }
        }

        public void Resume()
        {
            if (runState == ExecutionRunStates.ExecRunState_Paused)
            {
                runState = ExecutionRunStates.ExecRunState_Running;
                Engine?.Post(this, UIMessageCodes.UIMsg_ResumeFromBreak);
            }
        }

        /// <summary>
        /// All three step calls only count the request; they execute nothing, and the run state
        /// stays Paused. In TestStand, a step runs the next step and then breaks again.
        /// </summary>
        public void StepInto() => Step();

        public void StepOver() => Step();

        public void StepOut() => Step();

        public void Terminate()
        {
            if (runState == ExecutionRunStates.ExecRunState_Stopped)
                return;
            termState = ExecutionTerminationStates.ExecTermState_Terminating;
            Engine?.Post(this, UIMessageCodes.UIMsg_TerminatingExecution);
            Complete("Terminated");
        }

        public void TerminateInteractiveExecution() => Terminate();

        public void Abort()
        {
            if (runState == ExecutionRunStates.ExecRunState_Stopped)
                return;
            termState = ExecutionTerminationStates.ExecTermState_Aborting;
            Engine?.Post(this, UIMessageCodes.UIMsg_AbortingExecution);
            Complete("Aborted");
        }

        /// <summary>Ends the execution with the given result status (e.g. "Passed", "Failed", "Error").</summary>
        public void Complete(string resultStatus)
        {
            if (runState == ExecutionRunStates.ExecRunState_Stopped)
                return;
            runState = ExecutionRunStates.ExecRunState_Stopped;
            ResultStatus = resultStatus ?? string.Empty;
            Engine?.OnExecutionEnded(this);
        }

        private void Step()
        {
            if (runState != ExecutionRunStates.ExecRunState_Paused)
                throw TSError.Make(-17500, "The execution must be paused to step.");
            StepCount++;
        }
    }

    /// <summary>A UI message: every member settable, so a host or a test can make any message.</summary>
    public class UIMessage
    {
        public UIMessageCodes Event { get; set; }

        public Execution Execution { get; set; }

        public ExecutionThread Thread { get; set; }

        public string StringData { get; set; } = string.Empty;

        public double NumericData { get; set; }

        public object ActiveXData { get; set; }

        public bool IsSynchronous { get; set; }

        public bool IsCancelled { get; set; }

        public void Acknowledge() { }
    }

    public class User
    {
        private readonly HashSet<string> privileges = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public User() { }

        public User(string loginName, string password = "")
        {
            LoginName = loginName;
            FullName = loginName;
            Password = password ?? string.Empty;
        }

        public string LoginName { get; set; }

        public string FullName { get; set; }

        public string Password { get; set; } = string.Empty;

        /// <summary>Every privilege is granted.</summary>
        public bool AllPrivileges { get; set; }

        public bool ValidatePassword(string password) => string.Equals(Password ?? string.Empty, password ?? string.Empty, StringComparison.Ordinal);

        public bool HasPrivilege(string privilegeName) => AllPrivileges || privileges.Contains(privilegeName);

        public void SetPrivilege(string privilegeName, bool granted)
        {
            if (granted)
                privileges.Add(privilegeName);
            else
                privileges.Remove(privilegeName);
        }
    }

    public class StationOptions
    {
        public bool BreakOnStepFailure { get; set; }

        public bool BreakOnSequenceFailure { get; set; }

        public bool TracingEnabled { get; set; } = true;

        public string StationID { get; set; } = Environment.MachineName;

        /// <summary>Process model used for files that name none ("" = none).</summary>
        public string StationModelSequenceFilePath { get; set; } = string.Empty;
    }

    public class Adapter
    {
        public string KeyName { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>An expression; the stand-in evaluates literals (a quoted string, a number, True/False).</summary>
    public class Expression
    {
        public string Text { get; set; } = string.Empty;

        public PropertyObject Evaluate(object context, int options)
        {
            var text = (Text ?? string.Empty).Trim();
            var result = new PropertyObject();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                result.SetValString("", 0x1, text.Substring(1, text.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\"));
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                result.SetValNumber("", 0x1, number);
            else if (bool.TryParse(text, out var flag))
                result.SetValBoolean("", 0x1, flag);
            else
                throw TSError.Make(-17501, $"The expression '{Text}' cannot be evaluated by the stand-in.");
            return result;
        }
    }

    public class EditTimeMenuItem
    {
        public string ItemTextExpression { get; set; } = string.Empty;

        public bool Editable { get; set; }
    }

    public class EditTimeMenuItems : IEnumerable<EditTimeMenuItem>
    {
        private readonly List<EditTimeMenuItem> items;

        public EditTimeMenuItems(IEnumerable<EditTimeMenuItem> items)
        {
            this.items = items.ToList();
        }

        public int Count => items.Count;

        public EditTimeMenuItem this[int index] => items[index];

        public IEnumerator<EditTimeMenuItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RunTimeMenuItem
    {
        public string Text { get; set; } = string.Empty;

        public bool ItemEnabled { get; set; } = true;

        /// <summary>What the item does (set by the host).</summary>
        public Action Action { get; set; }

        public int InvokeCount { get; private set; }

        public void InvokeItem(object sequenceContextParam, int options)
        {
            InvokeCount++;
            Action?.Invoke();
        }
    }

    public class RunTimeMenuItems : IEnumerable<RunTimeMenuItem>
    {
        private readonly List<RunTimeMenuItem> items;

        public RunTimeMenuItems(IEnumerable<RunTimeMenuItem> items)
        {
            this.items = items.ToList();
        }

        public int Count => items.Count;

        public RunTimeMenuItem this[int index] => items[index];

        public IEnumerator<RunTimeMenuItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The TestStand engine as a plain host: it holds the temporary globals, the station options,
    /// the users (a new engine has "administrator" with an empty password and every privilege), the
    /// adapters, the tool menu items and the executions it made; it runs no sequence itself. Executions end
    /// when terminated, aborted or completed by the host; UI messages go to the application manager.</summary>
    public class Engine
    {
        private readonly Dictionary<int, object> internalOptions = new Dictionary<int, object>();
        private readonly List<Execution> executions = new List<Execution>();
        private User currentUser;
        private int nextExecutionId;

        public Engine()
        {
            var admin = new User("administrator") { AllPrivileges = true };
            Users.Add(admin);
        }

        public PropertyObject TemporaryGlobals { get; } = new PropertyObject();

        public PropertyObject Globals { get; } = new PropertyObject();

        public StationOptions StationOptions { get; } = new StationOptions();

        /// <summary>
        /// These are fixed defaults that a host may overwrite. TestStand reports the version of the
        /// installed engine.
        /// </summary>
        public string VersionString { get; set; } = "23.0.0.0";

        public int MajorVersion { get; set; } = 23;

        public int MinorVersion { get; set; }

        public string ComputerName { get; set; } = Environment.MachineName;

        public List<User> Users { get; } = new List<User>();

        public List<object> Adapters { get; } = new List<object>();

        public List<EditTimeMenuItem> EditTimeToolMenuItems { get; } = new List<EditTimeMenuItem>();

        public List<RunTimeMenuItem> RunTimeToolMenuItems { get; } = new List<RunTimeMenuItem>();

        public IList<Execution> Executions => executions.ToList();

        /// <summary>Raised for each UI message (the application manager passes it on).</summary>
        public event Action<UIMessage> UIMessagePosted;

        public event Action<Execution> ExecutionStarted;

        public event Action<Execution> ExecutionEnded;

        public event Action<User> CurrentUserChanged;

        public User CurrentUser
        {
            get => currentUser;
            set
            {
                if (ReferenceEquals(currentUser, value))
                    return;
                currentUser = value;
                CurrentUserChanged?.Invoke(value);
            }
        }

        public User GetUser(string loginName) => Users.FirstOrDefault(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));

        public User NewUser(string loginName, string password = "")
        {
            if (GetUser(loginName) != null)
                throw TSError.Make(-17502, $"The user '{loginName}' already exists.");
            var user = new User(loginName, password);
            Users.Add(user);
            return user;
        }

        public object GetInternalOption(InternalOptions option) => internalOptions.TryGetValue((int)option, out var v) ? v : 0;

        public void SetInternalOption(InternalOptions option, object value) => internalOptions[(int)option] = value;

        public object GetAdapterByKeyName(string keyName) =>
            Adapters.FirstOrDefault(a => (a as Adapter)?.KeyName == keyName || (a as AdapterAPI.LabVIEWAdapter)?.KeyName == keyName);

        public Expression NewExpression() => new Expression();

        public EditTimeMenuItems GetEditTimeToolMenuItems(int options) => new EditTimeMenuItems(EditTimeToolMenuItems);

        public RunTimeMenuItems GetRunTimeToolMenuItems(object sequenceContextParam, int options) => new RunTimeMenuItems(RunTimeToolMenuItems);

        /// <summary>
        /// This does nothing, unlike TestStand, which unloads the code modules loaded by steps.
        /// </summary>
        public void UnloadAllModules() { }

        /// <summary>
        /// The file's contents are never read, and the flag arguments are ignored. The result holds
        /// only MainSequence and has no process model, whereas TestStand loads the file's
        /// sequences, properties and model setting from disk.
        /// </summary>
        public SequenceFile GetSequenceFileEx(string path, int getSeqFileFlags = 0, int conflictHandler = 0)
        {
            if (!File.Exists(path))
                throw TSError.Make(TSError.FileNotFound, $"File not found: '{path}'.");
            return new SequenceFile(Path.GetFullPath(path));
        }

        /// <summary>Starts an execution of sequenceName (of the process model's entry point when a model is
        /// given); it runs until terminated, aborted or completed.</summary>
        public Execution NewExecution(SequenceFile sequenceFileParam, string sequenceNameParam, SequenceFile processModelParam,
            bool breakAtFirstStep, int executionTypeMaskParam, object sequenceArgsParam, object editArgsParam, object InteractiveArgsParam)
        {
            if (sequenceFileParam == null)
                throw new ArgumentNullException(nameof(sequenceFileParam));
            var owner = processModelParam ?? sequenceFileParam;
            if (!owner.SequenceNameExists(sequenceNameParam) && !sequenceFileParam.SequenceNameExists(sequenceNameParam))
                throw TSError.Make(-17503, $"The sequence '{sequenceNameParam}' does not exist in '{owner.Path}'.");
            var execution = new Execution
            {
                Id = ++nextExecutionId,
                DisplayName = $"{sequenceNameParam} - {Path.GetFileName(sequenceFileParam.Path)}",
                SequenceFilePath = sequenceFileParam.Path,
                ModelSequenceFilePath = processModelParam?.Path ?? string.Empty,
                ClientFile = sequenceFileParam,
                Engine = this
            };
            execution.ForegroundThread.Id = execution.Id;
            executions.Add(execution);
            ExecutionStarted?.Invoke(execution);
            if (breakAtFirstStep)
                execution.Break();
            return execution;
        }

        public void BreakAll()
        {
            foreach (var e in executions.ToList())
                e.Break();
        }

        public void TerminateAll()
        {
            foreach (var e in executions.ToList())
                e.Terminate();
        }

        public void AbortAll()
        {
            foreach (var e in executions.ToList())
                e.Abort();
        }

        /// <summary>Forgets an execution that has ended.</summary>
        public void ReleaseExecution(Execution execution) => executions.Remove(execution);

        /// <summary>Sends a UI message to the application.</summary>
        public void PostUIMessage(UIMessage message) => UIMessagePosted?.Invoke(message);

        internal void Post(Execution execution, UIMessageCodes code) =>
            PostUIMessage(new UIMessage { Event = code, Execution = execution, Thread = execution.ForegroundThread });

        internal void OnExecutionEnded(Execution execution)
        {
            Post(execution, UIMessageCodes.UIMsg_EndExecution);
            ExecutionEnded?.Invoke(execution);
        }
    }
}

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    /// <summary>The LabVIEW adapter: whether the LabVIEW server it uses is the development system.</summary>
    public class LabVIEWAdapter
    {
        public string KeyName { get; set; } = "G Flexible VI Adapter";

        public bool IsCurrentLabVIEWServerAnEditor { get; set; }
    }
}
