/*
 * Tracks TestStand executions for the UI by turning application-manager events and UI messages
 * into updates of per-execution ExecutionInfo records held by TestController. Initialize attaches
 * three engine event handlers and a table of UI message handlers. StartExecution creates and
 * classifies a record. Model-state messages then move its status through initializing, waiting,
 * identified and running. TestingComplete parses the outcome into an ExecutionResult, which is
 * raised through TestController and written to the "Results" log. EndExecution covers sequences
 * run without a process model and closes executions. A GuiVars_ExecResultId runtime variable on
 * the execution links late report-location messages to the current result or to one kept in the
 * history queue.
 */
namespace RENDANOR.TUI.Modules
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Text.RegularExpressions;
	using RENDANOR.TUI.Shared;
	using RENDANOR.TUI.Shared.Base;
	using RENDANOR.TUI.Shared.Common;
	using RENDANOR.TUI.Shared.Interfaces;
	using RENDANOR.TUI.Shared.Models;
	using RENDANOR.TUI.Shared.Properties;
	using Prism.Mef.Modularity;
	using NationalInstruments.TestStand.Interop.API;
	using NationalInstruments.TestStand.Interop.UI.Ax;
	using NLog;
	using RENDANOR.TUI.Models;

	/// <summary>
	/// Exported to MEF both as a plain part and as a Prism module, so composition fills the
	/// [Import] members before the module's Initialize is called.
	/// </summary>
	[Export]
    [ModuleExport(typeof(UIMessageParser))]
    public class UIMessageParser : ModuleBase
    {
		/// <summary>
		/// Optional bracketed prefix in group 2, remainder in group 3; because the inner ".*" is
		/// greedy, "[a]x]5" gives group 2 "a]x" and group 3 "5".
		/// </summary>
		private static Regex regexSetValNum = new Regex(@"^(\[(.*)\])?(.*)$");
		/// <summary>
		/// Same prefix rule, then the remainder is split at the first '|' because group 3 is lazy:
		/// "[k]name|x|y" gives group 2 "k", group 3 "name" and group 4 "x|y".
		/// </summary>
		private static Regex regexSetValStr = new Regex(@"^(\[(.*)\])?(.*?)\|(.*)$");
		/// <summary>
		/// Separate logger named "Results" that LogUutResult writes structured per-UUT events to,
		/// apart from the application log.
		/// </summary>
		private static Logger resultlog = LogManager.GetLogger("Results");

        /// <summary>
        /// Shared system status; it is changed only for the root execution, plus error and shutdown
        /// messages.
        /// </summary>
        [Import]
        private SystemStatus status;

		/// <summary>
		/// Bounded queue of earlier results, searched by id when a report location arrives after
		/// the execution's current result has been replaced.
		/// </summary>
		[Import]
		private FixedSizedQueue<ExecutionResult> history { get; set; }

		/// <summary>
		/// Called once by the module infrastructure; calling it again would attach the engine event
		/// handlers a second time.
		/// </summary>
		public override void Initialize()
		{
			RegisterAppMgrEvents();
			RegisterMessageHandlers();
		}

		/// <summary>
		/// Subscribe to the ApplicationMgr events, since the can not be intercepted by
		/// UIMessages.
		/// </summary>
		private void RegisterAppMgrEvents()
		{
			// StartExecution creates the record that the other handlers look up with
			// FindExecution; for executions it skips, those handlers find null and return.
			TestController.ApplicationManager.StartExecution += ApplicationManager_StartExecution;
			TestController.ApplicationManager.ExecutionClosed += ApplicationManager_ExecutionClosed;
			TestController.ApplicationManager.EndExecution += ApplicationManager_EndExecution;
		}

		/// <summary>
		/// Handles the EndExecution event of the ApplicationMgr object.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="_ApplicationMgrEvents_EndExecutionEvent"/> instance containing the event data.</param>
		void ApplicationManager_EndExecution(object sender, _ApplicationMgrEvents_EndExecutionEvent e)
		{
			Execution execObj = e.exec;
			// Reference comparison with the root execution, so only the root's completion switches
			// the system status back to Idle.
			var isRootSeq = execObj == TestController.RootExecution;
			if (isRootSeq)
			{
				status.RaiseSystemStatusChanged(SystemStatusValue.Idle);
				status.RaiseNewSystemStatusMessage(Resources.TC_TXT_ExecutionCompleted, SystemMessageType.Info, "Controller");
				AppLog.Info("Root Sequence execution completed [id:{0}] ('{1}')", e.exec.Id, e.exec.DisplayName);
			}
			else
			{
				AppLog.Debug("Execution completed [id:{0}] ('{1}')", e.exec.Id, e.exec.DisplayName);
			}

			// Looked up rather than created, so an execution already removed is not re-added here.
			var execInfo = TestController.FindExecution(e.exec.Id);
			// May happen when autocloseexec is off and user closes a result using UI
			if (execInfo == null)
			    return;

            // Executions without a process model send no TestingComplete message, so their result
            // is built here from ResultStatus; model-based ones get theirs in EvaluateTestResult.
            if (string.IsNullOrEmpty(execObj.ModelSequenceFilePath))
            {
                // Not Model based
                switch (execObj.ResultStatus.ToLower())
                {
	                case "passed":
		                execInfo.Status = ExecutionState.Passed;
		                break;
	                case "failed":
		                execInfo.Status = ExecutionState.Failed;
		                break;
	                case "terminated":
		                execInfo.Status = ExecutionState.Terminated;
		                break;
	                case "error":
		                execInfo.Status = ExecutionState.Error;
		                break;
	                default:
		                execInfo.Status = ExecutionState.Idle;
		                break;
                }
                execInfo.ResultValue = execObj.ResultStatus;
                // The end time is taken before the result is built so ExecTime matches ExecEnd: a
                // start at 10:00:00 and an end at 10:00:12.5 give 12.5 seconds.
                execInfo.ExecEnd = DateTime.Now;

                 var execResult = new ExecutionResult
                {
                    TsStart = execInfo.ExecStart.ToString(),
                    ExecTime = execInfo.ExecEnd.Subtract(execInfo.ExecStart).TotalSeconds,
                    ExecEnd = execInfo.ExecEnd,
                    TestPlan = execObj.SequenceFilePath,
                    TestType = execInfo.TestType,
                    TestMode = execInfo.ExecMode,
                    StationId = TestController.ApplicationManager.GetEngine().ComputerName,
                    Result = execObj.ResultStatus,
                    Infotext = "",
                    PanelId = "0",
                    User = TestController.CurrentUser != null ? TestController.CurrentUser.UserName : string.Empty,
                };

                // Code and Msg are read only when present on the error object, otherwise ErrorCode
                // and ErrorMsg stay unset.
                if (execObj.ErrorObject.Exists("Code", 0))
                {
                    execResult.ErrorCode = execObj.ErrorObject.GetValNumber("Code", 0).ToString();
                }

                if (execObj.ErrorObject.Exists("Msg", 0))
                {
                    execResult.ErrorMsg = execObj.ErrorObject.GetValString("Msg", 0);
                }

                // Filled only when there is a message, e.g. code 42 and "Timeout" give
                // "\nErrorCode: 42\nTimeout".
                if (!string.IsNullOrEmpty(execResult.ErrorMsg))
                {
                    execInfo.InfoText = $"\nErrorCode: {execResult.ErrorCode}\n{execResult.ErrorMsg}";
                }

                execInfo.ExecResult = execResult;

                TestController.RaiseNewExecutionResult(execInfo.ExecResult);
            }
			else if (!Settings.KeepLastResult)
			{
				execInfo.Status = ExecutionState.Idle;
			}

			// Closing raises ExecutionClosed, which removes the record; without auto close a
			// test-socket record is kept as AutoExecutionInfo so its last result stays selected.
			if (Settings.AutoCloseExecutions)
			{
				AppLog.Debug("Auto closing execution {0}", e.exec.Id);
				TestController.ApplicationManager.CloseExecution(e.exec);
			}
			else
			{
				if (execInfo.IsTestSocket)
					TestController.AutoExecutionInfo = execInfo;
			}
        }

		/// <summary>
		/// Called by TestStand whenever and execution has been closed using
		/// the Engine.CloseExecution method
		/// </summary>
		void ApplicationManager_ExecutionClosed(object sender, _ApplicationMgrEvents_ExecutionClosedEvent e)
		{
			// Null when the execution was never tracked (started hidden) or was already removed.
			ExecutionInfo execInfo = TestController.FindExecution(e.exec.Id);
			if (execInfo != null)
			{
				TestController.RemoveExecution(execInfo);
				AppLog.Debug("Execution {0} closed", e.exec.Id);
			}
		}

		/// <summary>
		/// Called by TestStand whenever and execution is about to start
		/// </summary>
		void ApplicationManager_StartExecution(object sender, _ApplicationMgrEvents_StartExecutionEvent e)
		{
			// Hidden executions get no record at all.
			if (e.initiallyHidden)
				return;

			var thName = e.thrd.DisplayName;

			// Context at call-stack index 0; its Root locals and SequenceFile drive the
			// classification below.
			var res = e.thrd.GetSequenceContext(0, out var frameId);

			// -1 is passed because no socket number is known yet; UIMsg_ModelState_Identified
			// later passes the message's number.
			ExecutionInfo execInfo = TestController.GetExecution(e.exec.Id, -1);

			// Reset runs before the assignments so they are not wiped by it.
			execInfo.Reset();
			execInfo.ExecStart = DateTime.Now;
			execInfo.Status = ExecutionState.Initializing;
			execInfo.InfoText = Resources.TC_TXT_ExecutionStarted;
			execInfo.DisplayName = thName;
			execInfo.IsExecuting = true;

			// Three cases: thread-type locals present, so both flags are read and sockets start
			// Initializing while controllers go to Run; a process model without them, giving a
			// controller that counts as a socket only if UUT.TestSocketIndex exists; otherwise a
			// plain sequence run as a single socket that is Initializing when its file has a model
			// and Run when not.
			if (res.Root.Locals.Exists("ModelThreadType.IsController", 0) && res.Root.Locals.Exists("ModelThreadType.IsTestSocket", 0))
			    {
				    execInfo.IsController = res.Root.Locals.GetValBoolean("ModelThreadType.IsController", 0);
				    execInfo.IsTestSocket = res.Root.Locals.GetValBoolean("ModelThreadType.IsTestSocket", 0);
                    execInfo.Status = execInfo.IsTestSocket ? ExecutionState.Initializing : ExecutionState.Run;
            }
			else if (res.IsProcessModel)
			{
				execInfo.IsController = true;
				// for backwards compatibility, support the old UUT.TestSocketIndex approach
				execInfo.IsTestSocket = res.Root.Locals.Exists("UUT.TestSocketIndex", 0);
				execInfo.Status = ExecutionState.Initializing;
			    }
			else
			{
				execInfo.IsController = false;
				execInfo.IsTestSocket = true;

				if (res.SequenceFile.HasModel)
					execInfo.Status = ExecutionState.Initializing;
				else
					execInfo.Status = ExecutionState.Run;
		    }

		    // AllTestSockets is kept to socket records only: a socket is added once and made
		    // current, and a record reclassified as non-socket is taken out.
		    if (execInfo.IsTestSocket)
		    {
			    TestController.AutoExecutionInfo = execInfo;
			    if (!TestController.AllTestSockets.Contains(execInfo))
					TestController.AllTestSockets.Add(execInfo);

		        TestController.SetCurrentExecution(execInfo.ExecutionId);
				TestController.CurrentExecutionInfo = execInfo;
			}
			else
			{
			    if (TestController.AllTestSockets.Contains(execInfo))
			        TestController.AllTestSockets.Remove(execInfo);
			}

	    }

		/// <summary>
		/// Evaluates the result of the finished execution to detect the test result.
		/// </summary>
		private void EvaluateTestResult(UIMessage msg)
		{
		    // Handles the TestingComplete message; StringData carries the outcome text and
		    // NumericData the socket number.
		    var execInfo = TestController.FindExecution(msg.Execution.Id);
		    if (execInfo == null)
		        return;

		    var seqContext = msg.ActiveXData as SequenceContext;
            execInfo.ExecEnd = DateTime.Now;
            execInfo.ProgressValue = 100;
            
            LogLevel logLevel;
            string progressInfo = string.Empty;

            // "DONE" counts as a pass; unknown text gives Idle plus a "Result: X" status message,
            // and each outcome picks the log level used by LogUutResult.
            switch (msg.StringData.ToUpper())
            {
	            case "PASSED":
	            case "DONE":
		            execInfo.Status = ExecutionState.Passed;
		            logLevel = LogLevel.Info;
		            break;
	            case "FAILED":
		            execInfo.Status = ExecutionState.Failed;
		            execInfo.IsFailed = true;
		            logLevel = LogLevel.Warn;
		            break;
	            case "ERROR":
		            execInfo.Status = ExecutionState.Error;
		            logLevel = LogLevel.Error;
		            break;
	            case "TERMINATED":
		            execInfo.Status = ExecutionState.Terminated;
		            logLevel = LogLevel.Debug;
		            break;
	            default:
		            logLevel = LogLevel.Info;
		            execInfo.Status = ExecutionState.Idle;
		            execInfo.StatusMessage = $"Result: {msg.StringData.ToUpper()}";
		            break;
            }

            // The raw text is stored, and the checks below compare this exact string, not the
            // upper-cased one.
            execInfo.ResultValue = msg.StringData;
            // saving this for use in other handlers, when the results (or lack of results)
            // are known...
            execInfo.ProgressText = progressInfo;

            var reportPath = msg.Execution.Report.Location;
            // if no result exists, wildcard UIMessages will not be available, so this has to 
            // be reset here...
            SetExecutionRuntimeVariable(msg.Execution, "ExecResultId", string.Empty);

            // ... and if we got a result we can proceed parsing it right away.
            if (execInfo.ResultValue != "Done")
            {
		        try
		        {
			        // The second argument is true for every outcome other than "Passed".
			        var parser = new TSResultParser();
			        parser.Parse(seqContext, execInfo.ResultValue != "Passed");
			        // Refreshes serial, product and run-time info before they are copied into the
			        // result.
			        UpdateUutIdInfo(msg, execInfo);

			        // ExecTime prefers the parser's total and falls back to wall-clock time when
			        // it is NaN; its ErrorCode is overwritten below, so it ends up empty unless
			        // the Failed or Error branch sets one.
			        var execResult = new ExecutionResult
			                         {
				                         SerialNr = execInfo.SerialNr,
				                         BatchNr = execInfo.BatchSerialNr,
				                         SocketNr = msg.NumericData.ToString(),
				                         ProductId = execInfo.ProductId,
				                         ProductInfo = execInfo.ProductInfo,
				                         TsStart = execInfo.ExecStart.ToString(),
				                         ExecId = execInfo.ExecutionId,
				                         ExecTime = double.IsNaN(parser.TotalTime) ? execInfo.ExecEnd.Subtract(execInfo.ExecStart).TotalSeconds : parser.TotalTime,
				                         ExecEnd = execInfo.ExecEnd,
				                         FailureStepInfo = parser.FailureStepInfo,
				                         TestPlan = msg.Execution.SequenceFilePath,
				                         TestType = execInfo.TestType,
				                         TestMode = execInfo.ExecMode,
				                         StationId = TestController.ApplicationManager.GetEngine().ComputerName,
				                         Result = msg.StringData,
				                         ErrorCode = parser.FailureStepInfo.StepId,
				                         Infotext = parser.FailureStepInfo.ReportText,
				                         PanelId = execInfo.PanelNr.ToString(),
				                         User = TestController.CurrentUser != null ? TestController.CurrentUser.UserName : string.Empty,
			                         };

                    var errMsgStr = string.Empty;
                    var errorCode = string.Empty;
			        try
			        {
						// Failed takes code and text from the failing step; Error takes them from
						// ResultList[0].Error in the root locals. A failure here is logged and
						// leaves both empty, and the result is still raised.
						if (execInfo.Status == ExecutionState.Failed)
                        {
                            var fsi = parser.FailureStepInfo;
                            if (!string.IsNullOrEmpty(fsi.StepId))
                            {
				        errorCode = fsi.StepId;
                        errMsgStr = fsi.ReportText;
                            }
                        }
			            else if (execInfo.Status == ExecutionState.Error &&
                            seqContext.Root.Locals.Exists("ResultList[0].Error", 0))
				        {
                            errorCode = seqContext.Root.Locals.GetValNumber("ResultList[0].Error.Code", 0).ToString();
                            errMsgStr = seqContext.Root.Locals.GetValString("ResultList[0].Error.Msg", 0);
                        }
			        }
			        catch (Exception ex)
			        {
				        AppLog.Debug(ex, "Error while parsing error information from result");
			        }

                    execResult.ErrorMsg = errMsgStr;
                    execResult.ErrorCode = errorCode;
                    execInfo.ErrorMsg = errMsgStr;
                    execInfo.ErrorCode = errorCode;

                    // for backwards compatibility
                    if (!string.IsNullOrEmpty(errorCode))
				        progressInfo = $"\nErrorCode: {errorCode}\n";

                    if (!string.IsNullOrEmpty(errMsgStr))
                    {
                        progressInfo += errMsgStr;
                    }

                    execInfo.ProgressText = progressInfo;
                    

                    // A bad report path is only logged, so it does not stop the result from being
                    // published.
                    try
                    {
				        if (!string.IsNullOrEmpty(reportPath))
				            execResult.AddReport(reportPath);
			        }
			        catch (Exception ex)
			        {
                        AppLog.Debug(ex, $"Invalid report file '{reportPath}'");
			        }


			        execInfo.ExecResult = execResult;

			        // making sure to write correct value to env var
			        SetExecutionRuntimeVariable(msg.Execution, "ExecResultId", execResult.Id);

                    TestController.RaiseNewExecutionResult(execInfo.ExecResult);

                    LogUutResult(execInfo, logLevel);

                    if (execInfo.IsTestSocket)
					    TestController.AutoExecutionInfo = execInfo;
		        }
		        catch (Exception ex)
		        {
			        AppLog.Error(ex, "Error in UIMsg handler 'TestingComplete'");
		        }
            }
        }

		/// <summary>
		/// Registers the message handlers.
		/// </summary>
		private void RegisterMessageHandlers()
		{
			// Each code is registered with its enum name; message codes not in this list get no
			// handling from this class.
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_AbortingExecution, UIMessageCodes.UIMsg_AbortingExecution.ToString(), x => UIMsg_AbortingExecution(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_BreakOnBreakpoint, UIMessageCodes.UIMsg_BreakOnBreakpoint.ToString(), x => UIMsg_BreakOnBreakpoint(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_BreakOnRunTimeError, UIMessageCodes.UIMsg_BreakOnRunTimeError.ToString(), x => UIMsg_BreakOnRunTimeError(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_BreakOnUserRequest, UIMessageCodes.UIMsg_BreakOnUserRequest.ToString(), x => UIMsg_BreakOnUserRequest(x));
            TestController.RegisterUIMessageHandler((int)UIMessageCodes.UIMsg_ClientFileChanged, UIMessageCodes.UIMsg_ClientFileChanged.ToString(), x => UIMsg_ClientFileChanged(x));
            TestController.RegisterUIMessageHandler((int)UIMessageCodes.UIMsg_DisplayReport, UIMessageCodes.UIMsg_DisplayReport.ToString(), x => UIMsg_DisplayReport(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_BeginTesting, UIMessageCodes.UIMsg_ModelState_BeginTesting.ToString(), x => UIMsg_ModelState_BeginTesting(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_EnabledStateSet, UIMessageCodes.UIMsg_ModelState_EnabledStateSet.ToString(), x => UIMsg_ModelState_EnabledStateSet(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_Identified, UIMessageCodes.UIMsg_ModelState_Identified.ToString(), x => UIMsg_ModelState_Identified(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_Initializing, UIMessageCodes.UIMsg_ModelState_Initializing.ToString(), x => UIMsg_ModelState_Initializing(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_PostProcessing, UIMessageCodes.UIMsg_ModelState_PostProcessing.ToString(), x => UIMsg_ModelState_PostProcessing(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_PostProcessingComplete, UIMessageCodes.UIMsg_ModelState_PostProcessingComplete.ToString(), x => UIMsg_ModelState_PostProcessingComplete(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_TestingComplete, UIMessageCodes.UIMsg_ModelState_TestingComplete.ToString(), x => UIMsg_ModelState_TestingComplete(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ModelState_Waiting, UIMessageCodes.UIMsg_ModelState_Waiting.ToString(), x => UIMsg_ModelState_Waiting(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_NonTerminatableThreadsArePreventingTermination, UIMessageCodes.UIMsg_NonTerminatableThreadsArePreventingTermination.ToString(), x => UIMsg_NonTerminatableThreadsArePreventingTermination(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ProgressPercent, UIMessageCodes.UIMsg_ProgressPercent.ToString(), x => UIMsg_ProgressPercent(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ProgressText, UIMessageCodes.UIMsg_ProgressText.ToString(), x => UIMsg_ProgressText(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ReportChanged, UIMessageCodes.UIMsg_ReportChanged.ToString(), x => UIMsg_ReportChanged(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ReportLocationChanged, UIMessageCodes.UIMsg_ReportLocationChanged.ToString(), x => UIMsg_ReportLocationChanged(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ResumeFromBreak, UIMessageCodes.UIMsg_ResumeFromBreak.ToString(), x => UIMsg_ResumeFromBreak(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_RuntimeError, UIMessageCodes.UIMsg_RuntimeError.ToString(), x => UIMsg_RuntimeError(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ShutDownCancelled, UIMessageCodes.UIMsg_ShutDownCancelled.ToString(), x => UIMsg_ShutDownCancelled(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_ShutDownComplete, UIMessageCodes.UIMsg_ShutDownComplete.ToString(), x => UIMsg_ShutDownComplete(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_TerminatingExecution, UIMessageCodes.UIMsg_TerminatingExecution.ToString(), x => UIMsg_TerminatingExecution(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_TerminatingInteractiveExecution, UIMessageCodes.UIMsg_TerminatingInteractiveExecution.ToString(), x => UIMsg_TerminatingInteractiveExecution(x));
			TestController.RegisterUIMessageHandler((int) UIMessageCodes.UIMsg_TerminationCancelled, UIMessageCodes.UIMsg_TerminationCancelled.ToString(), x => UIMsg_TerminationCancelled(x));
		}

		/// <summary>
		/// Marks the record Terminated and prefixes the message's text with the aborting caption.
		/// </summary>
		private void UIMsg_AbortingExecution(UIMessage msg)
		{
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;
            
            execInfo.Status = ExecutionState.Terminated;
            execInfo.StatusMessage = $"{Resources.TC_TXT_Aborting} {msg.StringData}";
		}

        private void UIMsg_BreakOnBreakpoint(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;

            // The status is saved so UIMsg_ResumeFromBreak can restore it.
            execInfo.PreBreakStatus = execInfo.Status;
            execInfo.Status = ExecutionState.Paused;  
        }

        private void UIMsg_BreakOnRunTimeError(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;

            // Saves the previous status but shows Error rather than Paused, so on resume
            // UIMsg_ResumeFromBreak derives the status from ResultValue instead of restoring it.
            execInfo.PreBreakStatus = execInfo.Status;
            execInfo.Status = ExecutionState.Error;
        }

        private void UIMsg_BreakOnUserRequest(UIMessage msg)
        {
			AppLog.Debug("BreakOnUserRequest in execId {0}", msg.Execution.Id);
            // A user break is treated exactly like a breakpoint.
            UIMsg_BreakOnBreakpoint(msg);
        }

        /// <summary>
        /// Only logs the new client file path.
        /// </summary>
        private void UIMsg_ClientFileChanged(UIMessage msg)
        {
            AppLog.Debug($"Client file changed: '{msg.Execution.ClientFile.Path}'");
        }

        private void UIMsg_DisplayReport(UIMessage msg)
        {
			var execInfo = TestController.FindExecution(msg.Execution.Id);
        }

		/// <summary>
		/// Root executions get an info message; with KeepLastResult off the record is cleared to
		/// Idle.
		/// </summary>
		private void UIMsg_EndExecution(UIMessage msg)
		{
            if (msg.Execution == TestController.RootExecution)
            {
                status.RaiseNewSystemStatusMessage("Execution finished", SystemMessageType.Info, "Controller");
            }

            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;
            
            if (!Settings.KeepLastResult)
            {
                execInfo.Status = ExecutionState.Idle;
            }
        }

		/// <summary>
		/// Same handling as UIMsg_EndExecution.
		/// </summary>
		private void UIMsg_EndFileExecution(UIMessage msg)
        {
            UIMsg_EndExecution(msg);
        }

        /// <summary>
        /// Same handling as UIMsg_EndExecution.
        /// </summary>
        private void UIMsg_EndInteractiveExecution(UIMessage msg)
        {
            UIMsg_EndExecution(msg);
        }

		private void UIMsg_ModelState_BeginTesting(UIMessage msg)
		{
            // For the root, system status goes to Running; its record is updated only when a
            // context exists and the root holds UUT.TestSocketIndex (or has no Root), otherwise
            // the method returns here.
            if (msg.Execution == TestController.RootExecution)
            {
                status.RaiseSystemStatusChanged(SystemStatusValue.Running);
                var seqContext = msg.ActiveXData as SequenceContext;
                if (seqContext == null)
                    return;
                if (seqContext.Root != null && !seqContext.Root.Locals.Exists("UUT.TestSocketIndex", 0))
                {
                    return;
                }
            }

			// A missing record is created with the default station id and the socket number from
			// NumericData, cast by truncation.
			ExecutionInfo execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
			{
				// Recovering from identification phase
				execInfo = TestController.NewExecution(msg.Execution.Id, Settings.DefaultStationId, (int) msg.NumericData);
				execInfo.StatusMessage = "Test started..." + " " + msg.StringData;
			}
			execInfo.ExecStart = DateTime.Now;
			execInfo.Status = ExecutionState.Run;
		}

		private void UIMsg_ModelState_EnabledStateSet(UIMessage msg)
		{
			var execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
				return;

			// bool.TryParse accepts "True" or "false" in any case; text such as "1" fails and only
			// logs a warning. The debug line shows the value held before the change.
			if (bool.TryParse(msg.StringData, out var isEnabled))
			{
				AppLog.Debug("Setting enabled state if exec id {0} to {1} (IsTestsocket:{2}, IsController:{3}", execInfo.Id, execInfo.IsEnabled, execInfo.IsTestSocket, execInfo.IsController);
				execInfo.IsEnabled = isEnabled;
			}
			else
			{
				AppLog.Warn("unable to evaluate ModelState_EnabledStateSet message. Stringdata: {0}, execId: {1}", msg.StringData, execInfo.Id);
			}
		}

		/// <summary>Handles the UIMsg_ModelState_Identified event.</summary>
		private void UIMsg_ModelState_Identified(UIMessage msg)
		{
			// Gets or creates the record for this socket number.
			var execInfo = TestController.GetExecution(msg.Execution.Id, (int) msg.NumericData);
			if (execInfo == null)
				return;

			// Set by UIMsg_ModelState_Waiting when the waiting state is hidden, so the previous
			// UUT's data is cleared here at identification instead.
			if (execInfo.IsDataFromLastUut)
				execInfo.Reset();

			execInfo.Status = ExecutionState.Run;
			// The trimmed message text is the first serial; UpdateUutIdInfo below replaces it when
			// UUT.SerialNumber is present and non-empty.
			execInfo.SerialNr = msg.StringData.Trim();

            if (execInfo.IsTestSocket)
            {
                UpdateUutIdInfo(msg, execInfo);
                if (string.IsNullOrEmpty(execInfo.StationId) && !string.IsNullOrEmpty(Settings.DefaultStationId))
                {
                    execInfo.StationId = Settings.DefaultStationId;
                }
                // The socket number becomes the panel number when panels follow sockets or none is
                // set yet, e.g. socket 2 gives PanelNr 2.
                if (TestController.PanelIdSource == PanelIdSource.SocketNumber || execInfo.PanelNr == -1)
                {
                    execInfo.PanelNr = (int) msg.NumericData;
                }
                if (!TestController.AllTestSockets.Contains(execInfo))
                    TestController.AllTestSockets.Add(execInfo);
            }
            else
            {
                // Keeps AllTestSockets limited to socket records.
                if (TestController.AllTestSockets.Contains(execInfo))
                    TestController.AllTestSockets.Remove(execInfo);
            }
			execInfo.StatusMessage = "Identified";
            TestController.RaiseNewUutIdentified(execInfo);
            AppLog.Debug($"ExecId {execInfo.ExecutionId}, PanelNr {execInfo.PanelNr}: New UUT identified, SN: {execInfo.SerialNr})");
		}

		private void UIMsg_ModelState_Initializing(UIMessage msg)
		{
			// Only the root's initializing phase changes the system status.
			if (msg.Execution == TestController.RootExecution)
			{
				status.RaiseSystemStatusChanged(SystemStatusValue.Initializing);
            }

			var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;

            execInfo.Status = ExecutionState.Initializing;
        }

        private void UIMsg_ModelState_PostProcessing(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
        }

        private void UIMsg_ModelState_PostProcessingComplete(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;
            
            // The report path from the execution is appended to the result built for this UUT.
            var reportLoc = msg.Execution.Report.Location;
            if (!string.IsNullOrEmpty(reportLoc))
            {
		        execInfo.ExecResult.AddReport(reportLoc);
                AppLog.Debug($"Process_PostPrecessingComplete: Added UUT report path '{reportLoc}'");
            }
		}

		private void UIMsg_RuntimeError(UIMessage msg)
		{
			try
			{
				int frameId;
				// Reads the error of the step at call-stack index 0; the record is set to Error
				// even when Occurred is false.
				PropertyObject stepProperties = msg.Thread.GetSequenceContext(0, out frameId).Step.AsPropertyObject();
				bool errOccurred = stepProperties.GetValBoolean(@"Result.Error.Occurred", 0);
				string errmsg = stepProperties.GetValString(@"Result.Error.Msg", 0);
				// The numeric code is cast to int, which truncates toward zero.
				int errcode = (int)stepProperties.GetValNumber(@"Result.Error.Code", 0);
                if (errOccurred)
                {
                    AppLog.Error($"Execution reported an error {errcode}: {errmsg}");
					status.RaiseNewSystemStatusMessage($"Error {errcode}: {errmsg}", SystemMessageType.Error, "Test Execution");
                }
                var execInfo = TestController.FindExecution(msg.Execution.Id);
                if (execInfo != null)
                {
                    execInfo.ErrorCode = errcode.ToString();
                    execInfo.ErrorMsg = errmsg;
                    execInfo.Status = ExecutionState.Error;
                }
            }
			catch
            {
            }
		}

		/// <summary>
		/// Outcome evaluation is shared with nothing else; see EvaluateTestResult.
		/// </summary>
		private void UIMsg_ModelState_TestingComplete(UIMessage msg)
		{
			EvaluateTestResult(msg);
		}

		private void UIMsg_ModelState_Waiting(UIMessage msg)
		{
		    var execInfo = TestController.FindExecution(msg.Execution.Id);
		    if (execInfo == null)
		        return;

			// When waiting is shown the record is reset at once; otherwise the last UUT's data
			// stays on screen and is flagged for reset at identification.
			if (Settings.ShowUutWaitingState)
			{
				execInfo.Reset();

				execInfo.StatusMessage = Resources.ExecutionState_Waiting + "... " + msg.StringData;
				execInfo.Status = ExecutionState.Waiting;
			}
            else
            {
                execInfo.IsDataFromLastUut = true;
            }
		}

		private void UIMsg_NonTerminatableThreadsArePreventingTermination(UIMessage msg)
		{
		}

		private void UIMsg_ProgressPercent(UIMessage msg)
		{
			var execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
				return;

			// Math.Round rounds halves to even, then the value is clamped to 0..100: 2.5 gives 2,
			// 150 gives 100 and -3 gives 0.
			int value = (int) Math.Round(msg.NumericData);
			if (value < 0)
				value = 0;
			else if (value > 100)
				value = 100;
			execInfo.ProgressValue = value;
		}

		private void UIMsg_ProgressText(UIMessage msg)
		{
			var execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
				return;
            // Carriage returns are stripped first so "a\r\nb" becomes "a", one platform newline,
            // "b" rather than a doubled break.
            execInfo.ProgressText = msg.StringData.Replace("\r", "").Replace("\n", Environment.NewLine);
        }

		private void UIMsg_ReportChanged(UIMessage msg)
		{
            var execInfo = TestController.FindExecution(msg.Execution.Id);
		}

        private void UIMsg_ReportLocationChanged(UIMessage msg)
        {
			var execInfo = TestController.FindExecution(msg.Execution.Id);

			// result provided in stringdata, since the thread is technically already dead...
			// however, we also need execution state specific data so the result can be added
			// to the corresponding result container..

			var reportLoc = string.IsNullOrEmpty(msg.StringData) ? 
				                (msg.ActiveXData as Report)?.Location : 
				                msg.StringData;

			// Empty after EvaluateTestResult clears it and null when never set, so either way no
			// result is matched.
			var execResultId = GetExecutionRuntimeVariable(msg.Execution, "ExecResultId");

			ExecutionResult execResult = null;
			// The current result is used when its id matches; otherwise the queue is searched,
			// giving null if that result has already dropped out of the history.
			if (execInfo != null && !string.IsNullOrEmpty(reportLoc))
			{
				if (execInfo.ExecResult != null && execInfo.ExecResult.Id == execResultId)
					execResult = execInfo.ExecResult;
				else if (!string.IsNullOrEmpty(execResultId))
					execResult = history.Where(x => x.Id == execResultId).FirstOrDefault();
			}

			// Nothing is added when no record, location or matching result exists.
			execResult?.AddReport(reportLoc);
		}

        private void UIMsg_ResumeFromBreak(UIMessage msg)
        {
			// Only the root's resume changes the system status.
			if (msg.Execution == TestController.RootExecution)
			    status.RaiseSystemStatusChanged(SystemStatusValue.Running);

			var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null)
                return;

            // A breakpoint pause is undone by restoring the saved status; any other status, such
            // as Error from a run-time error break, is re-derived from ResultValue, with Run when
            // no outcome is recorded yet.
            if (execInfo.Status == ExecutionState.Paused)
            {
                execInfo.Status = execInfo.PreBreakStatus;
            }
            else
            {
                switch (execInfo.ResultValue.ToUpper())
                {
                    case "PASSED":
                        execInfo.Status = ExecutionState.Passed;
                        break;
                    case "FAILED":
                        execInfo.Status = ExecutionState.Failed;
                        break;
                    case "ERROR":
                        execInfo.Status = ExecutionState.Error;
                        break;
                    case "TERMINATED":
                        execInfo.Status = ExecutionState.Terminated;
                        break;
                    default:
                        execInfo.Status = ExecutionState.Run;
                        break;
                }
            }
		}

		private void UIMsg_ShutDownCancelled(UIMessage msg)
		{
			// Shown as a warning in the system message list.
			status.RaiseNewSystemStatusMessage("Shutdown cancelled", SystemMessageType.Warning, "Controller");
		}

		private void UIMsg_ShutDownComplete(UIMessage msg)
		{
		}

		private void UIMsg_StartFileExecution(UIMessage msg)
		{
			UIMsg_StartExecution(msg);
		}

		private void UIMsg_StartExecution(UIMessage msg)
		{
		}

		private void UIMsg_StartInteractiveExecution(UIMessage msg)
		{
			UIMsg_StartExecution(msg);
		}

		private void UIMsg_TerminatingExecution(UIMessage msg)
		{
			// Same display as an abort but with the terminating caption.
			var execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
				return;
			execInfo.Status = ExecutionState.Terminated;
            execInfo.StatusMessage = $"{Resources.TC_TXT_Terminating} {msg.StringData}";
		}

		private void UIMsg_TerminatingInteractiveExecution(UIMessage msg)
		{
			UIMsg_TerminatingExecution(msg); // same function - no difference on interactive execution and non-interactive execution
		}

		private void UIMsg_TerminationCancelled(UIMessage msg)
		{
			var execInfo = TestController.FindExecution(msg.Execution.Id);
			if (execInfo == null)
				return;
		}

		/// <summary>Updates all instance data</summary>
		private void UpdateUutIdInfo(UIMessage msg, ExecutionInfo execInfo)
        {
			// ActiveXData must carry a SequenceContext; the three UUT parameters overwrite the
			// record only when present and non-empty.
			if (execInfo == null || msg == null)
				return;

            var seqContext = msg.ActiveXData as SequenceContext;

			if (seqContext.Parameters.Exists("UUT.SerialNumber", 0))
			{
                var serialNr = seqContext.Parameters.GetValString("UUT.SerialNumber", 0);
				if (!string.IsNullOrEmpty(serialNr))
				{
					execInfo.SerialNr = serialNr;
					AppLog.Trace("Exec:{0} Panel:{1} UUT Serial number: {2}", execInfo.ExecutionId, execInfo.PanelNr, execInfo.SerialNr);
				}
			}

			if (seqContext.Parameters.Exists("UUT.PartNumber", 0))
			{
                var productId = seqContext.Parameters.GetValString("UUT.PartNumber", 0);
				if (!string.IsNullOrEmpty(productId))
				{
					execInfo.ProductId = productId;
					AppLog.Trace("Exec:{0} Panel:{1} UUT ProductId: {2}", execInfo.ExecutionId, execInfo.PanelNr, execInfo.ProductId);
				}
			}

			if (seqContext.Parameters.Exists("UUT.BatchSerialNumber", 0))
			{
                var batchSerialNr = seqContext.Parameters.GetValString("UUT.BatchSerialNumber", 0);
				if (!string.IsNullOrEmpty(batchSerialNr))
				{
					execInfo.BatchSerialNr = batchSerialNr;
					AppLog.Trace("Exec:{0} Panel:{1} UUT BatchSerialNr: {2}", execInfo.ExecutionId, execInfo.PanelNr, execInfo.BatchSerialNr);
				}
			}

			// TestType and ExecMode are copied from run-time variables and mirrored into EnvVars
			// under the "_info_" section.
			if (msg.Execution.RunTimeVariables.Exists("TestType", 0))
			{
				execInfo.TestType = msg.Execution.RunTimeVariables.GetValString("TestType", 0);
				execInfo.EnvVars.SetValue("_info_", "TestType", execInfo.TestType);
			}

			if (msg.Execution.RunTimeVariables.Exists("ExecMode", 0))
			{
				execInfo.ExecMode = msg.Execution.RunTimeVariables.GetValString("ExecMode", 0);
				execInfo.EnvVars.SetValue("_info_", "ExecMode", execInfo.ExecMode);
			}

			// NOTE TO FUTURE MAINTAINER: varname change
			if (msg.Execution.RunTimeVariables.Exists("ProductCode", 0))
				execInfo.ProductInfo = msg.Execution.RunTimeVariables.GetValString("ProductCode", 0);
			else if (msg.Execution.RunTimeVariables.Exists("ProductInfo", 0))
				execInfo.ProductInfo = msg.Execution.RunTimeVariables.GetValString("ProductInfo", 0);

			if (!string.IsNullOrEmpty(execInfo.ProductInfo))
			{
				execInfo.EnvVars.SetValue("_info_", "ProductInfo", execInfo.ProductInfo);
			}

			// A ProductId run-time variable overrides the UUT.PartNumber value, even when empty,
			// but EnvVars is updated only for a non-empty id.
			if (msg.Execution.RunTimeVariables.Exists("ProductId", 0))
				execInfo.ProductId = msg.Execution.RunTimeVariables.GetValString("ProductId", 0);

			if (!string.IsNullOrEmpty(execInfo.ProductId))
			{
				execInfo.EnvVars.SetValue("_info_", "ProductId", execInfo.ProductId);
			}
        }

		private void Process_UutResultStatus(UIMessage msg)
		{
			ExecutionInfo execInfo;
			// Gets or creates the record, with -1 as the socket number.
			if ((execInfo = TestController.GetExecution(msg.Execution.Id, -1)) == null)
				return;

			ExecutionState resultStatus;
			try
			{
				// Case-insensitive parse, so "passed" gives Passed; a numeric string also parses
				// as the enum value of that number, and unknown text falls back to Idle.
				resultStatus = (ExecutionState) Enum.Parse(typeof(ExecutionState), msg.StringData, true);
			}
			catch
			{
				resultStatus = ExecutionState.Idle;
				AppLog.Debug("unknown resultstatus '{0}' for UserMsg_UutResultStatus for exec {1}", msg.StringData, execInfo.Id);
			}
			execInfo.Status = resultStatus;
		}

		private void Process_UutResultData(UIMessage msg)
		{
			ExecutionInfo execInfo;
			if ((execInfo = TestController.GetExecution(msg.Execution.Id, -1)) == null)
				return;

			// NumericData selects the payload kind: content is only logged, a reference adds
			// StringData as a report path, and any other value is ignored.
			if (msg.NumericData == (int)HARDWARE_PROXY_RESULTS_TYPE.Content) // Content
			{
				AppLog.Debug("UutResultData message with 'content' type is not (yet) implemented!");
				return;
			}

			if (msg.NumericData == (int)HARDWARE_PROXY_RESULTS_TYPE.Reference) // Reference
			{
				execInfo.ExecResult.AddReport(msg.StringData);
				AppLog.Trace("UserMsg_UutResultData: Added UUT report path '{0}'", msg.StringData);
				return;
			}
		}

		private void LogUutResult(ExecutionInfo exec, LogLevel loglevel)
        {
            // Message like "UUT 'SN1' (ST1_2) completed with status 'Failed'"; the properties let
            // log layouts write each field separately.
            var logEvent = new LogEventInfo(loglevel, "resultlog", $"UUT '{exec.SerialNr}' ({exec.StationId}_{exec.PanelNr}) completed with status '{exec.ResultValue}'");
            logEvent.Properties["ErrorCode"] = exec.ErrorCode;
            logEvent.Properties["ErrorMsg"] = exec.ErrorMsg;
            logEvent.Properties["ExecEnd"] = exec.ExecEnd;
            logEvent.Properties["ExecMode"] = exec.ExecMode;
            logEvent.Properties["ExecStart"] = exec.ExecStart;
            logEvent.Properties["ExecutionId"] = exec.ExecutionId;
            logEvent.Properties["TsExecId"] = exec.Id;
            logEvent.Properties["InfoText"] = exec.InfoText;
            logEvent.Properties["PanelNr"] = exec.PanelNr;
            logEvent.Properties["ProductId"] = exec.ProductId;
            logEvent.Properties["ProductInfo"] = exec.ProductInfo;
            logEvent.Properties["ResultValue"] = exec.ResultValue;
            logEvent.Properties["SerialNr"] = exec.SerialNr;
            logEvent.Properties["StationId"] = exec.StationId;
            logEvent.Properties["TestType"] = exec.TestType;
            resultlog.Log(logEvent);
        }

        /// <summary>
        /// No-op for a null execution; the variable is created if missing, and any write error is
        /// swallowed so handlers carry on.
        /// </summary>
        private static void SetExecutionRuntimeVariable(Execution execution, string name, string value)
        {
            if (execution == null)
                return;
            try
            {
                execution.RunTimeVariables.SetValString(GetGuiRuntimeVarName(name), (int)PropertyOptions.PropOption_InsertIfMissing, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the variable is missing or reading fails, including for a null
        /// execution.
        /// </summary>
        private static string GetExecutionRuntimeVariable(Execution execution, string name)
        {
            try
            {
                var varName = GetGuiRuntimeVarName(name);
                if (execution.RunTimeVariables.Exists(varName, 0))
                {
                    return execution.RunTimeVariables.GetValString(varName, 0x80);
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Prefixes names so "ExecResultId" is stored as "GuiVars_ExecResultId".
        /// </summary>
        private static string GetGuiRuntimeVarName(string name)
        {
            return $"GuiVars_{name}";
        }


    }
}
