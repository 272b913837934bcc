using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using RENDANOR.TUI.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace RENDANOR.TUI.Shared.Interfaces
{
  /// <summary>
  /// Contract for the object that drives TestStand executions for the operator interface.
  /// Executions are addressed by their TestStand execution ID, and optionally by panel number.
  /// </summary>
  public interface ITestController
  {
    /// <summary>
    /// Raised through RaiseCurrentExecutionInfoChanged below. The other four events likewise each
    /// have a matching Raise method on this interface.
    /// </summary>
    event EventHandler<ExecutionInfoChangedEventArgs> CurrentExecutionInfoChanged;
    event EventHandler<NewExecutionResultEventArgs> NewExecutionResult;
    event EventHandler<NewUutIdentifiedEventArgs> NewUutIdentified;
    event EventHandler<StatusBarUpdateEventArgs> StatusBarUpdate;
    event EventHandler<TestProjectLoadedEventArgs> TestProjectLoaded;

    /// <summary>
    /// Both collections have public setters, so a binding to the old instance does not follow a
    /// replaced instance. Mutate the existing collection to keep views in step.
    /// </summary>
    ObservableCollection<ExecutionInfo> AllExecutions { get; set; }
    ObservableCollection<ExecutionInfo> AllTestSockets { get; set; }

    /// <summary>
    /// These ActiveX manager types tie every implementation to the TestStand UI controls, not only
    /// to the TestStand API.
    /// </summary>
    AxApplicationMgr ApplicationManager { get; }
    /// <summary>
    /// Two views of the current execution: this raw TestStand object, and CurrentExecutionInfo
    /// below. Both are settable, so an implementation has to keep them consistent.
    /// </summary>
    Execution CurrentExecution { get; set; }
    AxExecutionViewMgr ExecutionViewManager { get; }
    Execution RootExecution { get; }
    AxSequenceFileViewMgr SequenceFileViewManager { get; }
    IUser CurrentUser { get; }
    ExecutionInfo AutoExecutionInfo { get; set; }
    ExecutionInfo CurrentExecutionInfo { get; set; }
    /// <summary>
    /// Decides what happens when nothing is selected, for example after the current execution is
    /// removed.
    /// </summary>
    NullSelectionBehavior EmptySelectionBehavior { get; set; }

    /// <summary>
    /// Aborts the execution with the given execution ID
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void AbortExecution(int execId);
    /// <summary>
    /// Activates a selected project, setting the settings as specified in the TestProject settings.
    /// </summary>
    /// <param name="prj">The project settings</param>
    void ActivateProject(TestProject prj);

    /// <summary>
    /// Clears all env vars on the execution
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void ClearEnvVars(int execId);

    /// <summary>Clears error data in this Instance</summary>
    void ClearErrorData();

    /// <summary>
    /// Removes one execution from the tabs control
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void CloseExecution(int execId);

    /// <summary>Closes the currently open testproject.</summary>
    void CloseTestProject();
    /// <summary>Finds an execution by execution id
    /// Returns null if not found</summary>
    ExecutionInfo FindExecution(int execId);

    /// <summary>Gets the Execution with the ID specified, returns null if it does not exist</summary>
    ExecutionInfo GetExecution(int execId, int panelNr = -1);

    /// <summary>
    /// Loads the test project from the specified file name.
    /// </summary>
    /// <param name="filename">The filename.</param>
    void LoadTestProject(string filename);
    /// <summary>
    /// Loads the test project and makes it the current active project
    /// </summary>
    /// <param name="project"></param>
    void LoadTestProject(TestProject project);

    /// <summary>
    /// Authenticates a user with the chosen directory access service
    /// </summary>
    /// <param name="userName">Username as defined in the directory service</param>
    /// <param name="password">Password as defined in the directory service</param>
    /// <param name="errorMsg">Error message if the login fails</param>
    /// <returns></returns>
    bool Login(string userName, string password, out string errorMsg);
    /// <summary>
    /// Logs chosen user out of current session. 
    /// Returns to state expected before Login was called.
    /// </summary>
    void Logout();

    /// <summary>
    /// Creates the execution information for the given execution and panel
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    /// <param name="panelNr">The panel number</param>
    ExecutionInfo NewExecution(int execId, int panelNr);
    /// <summary>
    /// Creates the execution information for the given execution, station and panel
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    /// <param name="stationId">The station ID</param>
    /// <param name="panelNr">The panel number</param>
    ExecutionInfo NewExecution(int execId, string stationId, int panelNr);

    /// <summary>
    /// Pauses the execution with the given execution ID
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void PauseExecution(int execId);

    /// <summary>Invokes the CurrentExecutionInfoChanged event if there is a listener, passing in the current execution info</summary>
    void RaiseCurrentExecutionInfoChanged(ExecutionInfo execInfo);

    /// <summary>Invokes the NewExecutionResult event, if there is a subscriber, passing in the result specified</summary>
    void RaiseNewExecutionResult(ExecutionResult result);

    /// <summary>Raises the event containing the barcode of the uut currently under test</summary>
    void RaiseNewUutIdentified(ExecutionInfo execInfo);

    /// <summary>raises the status bar update event</summary>
    void RaiseStatusBarUpdate(int panelId, string text);

    /// <summary>raises the testprojectloaded event</summary>
    void RaiseTestProjectLoaded(TestProject project);

    /// <summary>
    /// Registers a TestStand UI Message handler
    /// </summary>
    /// <param name="msgId">The message ID</param>
    /// <param name="msgName">The message name - arbitrary string used in TestStand to indicate this message</param>
    /// <param name="handler">The handler to call when a TestStand message is sent using SendUIMessage</param>
    void RegisterUIMessageHandler(int msgId, string msgName, Expression<Action<UIMessage>> handler);
    /// <summary>
    /// Removes the execution tab (if in TAB mode), understanding sync/async execution
    /// </summary>
    /// <param name="execInfo">UTModule Execution information</param>
    void RemoveExecution(ExecutionInfo execInfo);
    /// <summary>
    /// Removes the execution tab (if in TAB mode), understanding sync/async execution
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void RemoveExecution(int execId);
    /// <summary>
    /// Resumes the execution with the given execution ID
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void ResumeExecution(int execId);
    /// <summary>
    /// Sets the current execution information to be the one with the indicated execution ID
    /// </summary>
    /// <param name="execId"> Execution Id of the TestStand execution </param>
    void SetCurrentExecution(int execId);

    /// <summary>sets a flag that causes the test io loop to exit after the next phase - used to automatically stop the unit test adapter after a panel insertion</summary>
    void SetStopFlag();

    /// <summary>
    /// Shuts down the test controller (releases it from memory)
    /// </summary>
    /// <returns>True if this application should close, false if not</returns>
    bool Shutdown();
    /// <summary>
    /// Starts the test controller
    /// </summary>
    void Start();

    /// <summary>
    /// Issues a step into command without waiting for execution to stop. Instead, it waits until execution status
    /// is TS_ExecStatus_Running or TS_ExecStatus_Paused
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void StepInto(int execId);
    /// <summary>
    /// Issues a step out command without waiting for execution to stop. Instead, it waits until execution status
    /// is TS_ExecStatus_Running or TS_ExecStatus_Paused
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void StepOut(int execId);
    /// <summary>
    /// Issues a step over command without waiting for execution to stop. Instead, it waits until execution status
    /// is TS_ExecStatus_Running or TS_ExecStatus_Paused
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void StepOver(int execId);
    /// <summary>Causes main test execution loop to stop.</summary>
    void Stop();
    /// <summary>
    /// Terminates the execution with the specified execution ID
    /// </summary>
    /// <param name="execId">Execution ID of the TestStand execution</param>
    void TerminateExecution(int execId);
    /// <summary>
    /// Checks that the user has a certain privilege. Optionally displays a warning box if not
    /// </summary>
    /// <param name="privilege">The privilege name</param>
    /// <param name="showWarning">Optionally show a warning box with the context appended to it</param>
    /// <param name="context">The context from which this changed various values - appended to the warning box message</param>
    /// <returns>True if the user has the specified privilege, false otherwise</returns>
    bool UserHasPrivilege(string privilege, bool showWarning = false, string context = "");
    /// <summary>
    /// Writes some globals used by the cycle count view model
    /// in order to share state between machines
    /// </summary>
    void WriteTemporaryGlobals();
    /// <summary>
    /// Where panel identifiers come from. GetExecution, NewExecution and RaiseStatusBarUpdate all
    /// take a panel number or panel ID.
    /// </summary>
    PanelIdSource PanelIdSource { get; set; }
    /// <summary>
    /// Settable from outside, so any caller can reset or change the count.
    /// </summary>
    int RepeatedErrorCount { get; set; }
    bool IsTracingEnabled { get; set; }

    /// <summary>
    /// Counterpart of WriteTemporaryGlobals. Reading before any write has happened returns whatever
    /// the globals already hold.
    /// </summary>
    void ReadTemporaryGlobals();
    /// <summary>
    /// The path to the currently loaded sequence file
    /// </summary>
    string SequenceFilePath { get; set; }
    /// <summary>
    /// Version of the currently loaded sequence file
    /// </summary>
    string SequenceFileVersion { get; set; }
    /// <summary>
    /// Comments from the change history of the currently loaded sequence file
    /// </summary>
    string SequenceFileComment { get; set; }
    /// <summary>
    /// The current unit test adapter project
    /// </summary>
    TestProject Project { get; set; }
  }
}
