using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// 004 UIMessageParser: TestStand execution events and UI messages become execution infos and results.
    /// </summary>
    public class UIMessageParserTests : System.IDisposable
    {
        private readonly ModuleHost host = new ModuleHost(typeof(UIMessageParser));

        public UIMessageParserTests()
        {
            host.Start<UIMessageParser>();
        }

        public void Dispose() => host.Dispose();

        /// <summary>A process-model test socket as TestStand starts it.</summary>
        private Execution StartSocket(int id)
        {
            // The model sequence file path puts the execution under a process model.
            var exec = new Execution { Id = id, DisplayName = "Socket", SequenceFilePath = "a.seq", ModelSequenceFilePath = "model.seq" };
            var locals = exec.ForegroundThread.GetSequenceContext(0, out _).Locals;
            // With IsController false and IsTestSocket true, the parser treats the execution as a
            // socket and lists it in AllTestSockets.
            locals.SetValBoolean("ModelThreadType.IsController", 1, false);
            locals.SetValBoolean("ModelThreadType.IsTestSocket", 1, true);
            host.Controller.ApplicationManager.RaiseStartExecution(exec, exec.ForegroundThread, false);
            return exec;
        }

        /// <summary>The process model's context after a UUT: parameters and its result list.</summary>
        private static SequenceContext ModelContext(string partNumber)
        {
            var ctx = new SequenceContext();
            // UUT.PartNumber becomes the result's ProductId. The serial number parameter is empty,
            // so the serial number comes from the message text.
            ctx.Parameters.SetValString("UUT.PartNumber", 1, partNumber);
            ctx.Parameters.SetValString("UUT.SerialNumber", 1, string.Empty);
            return ctx;
        }

        [Fact]
        public void FailedUut_BecomesResultWithFailingStepTimeAndReport()
        {
            var exec = StartSocket(7);
            var info = host.Controller.FindExecution(7);
            Assert.Equal(ExecutionState.Initializing, info.Status);
            Assert.Contains(info, host.Controller.AllTestSockets);

            // The text " SN42 " is trimmed to "SN42", and the numeric data 2 becomes SocketNr "2".
            host.Send(UIMessageCodes.UIMsg_ModelState_Identified, exec, " SN42 ", 2, ModelContext("P-1"));
            Assert.Equal(ExecutionState.Run, info.Status);
            Assert.Equal("SN42", info.SerialNr);

            var ctx = ModelContext("P-1");
            var locals = ctx.Root.Locals;
            // The top result failed, and its TotalTime of 12.5 becomes ExecTime. Inside its
            // MainSequence call, the failed step at index 1 supplies the error code from StepId,
            // the message from ReportText and the step name.
            locals.SetValString("ResultList[0].Status", 1, "Failed");
            locals.SetValNumber("ResultList[0].TS.TotalTime", 1, 12.5);
            locals.SetValString("ResultList[0].TS.SequenceCall.Sequence", 1, "MainSequence");
            locals.SetValString("ResultList[0].TS.SequenceCall.ResultList[0].Status", 1, "Passed");
            locals.SetValString("ResultList[0].TS.SequenceCall.ResultList[1].Status", 1, "Failed");
            locals.SetValString("ResultList[0].TS.SequenceCall.ResultList[1].TS.StepId", 1, "ID-17");
            locals.SetValString("ResultList[0].TS.SequenceCall.ResultList[1].TS.StepName", 1, "Voltage");
            locals.SetValString("ResultList[0].TS.SequenceCall.ResultList[1].ReportText", 1, "Voltage too low");
            // The report location becomes the result's only report file.
            exec.Report.Location = "/reports/uut7.xml";

            host.Send(UIMessageCodes.UIMsg_ModelState_TestingComplete, exec, "Failed", 2, ctx);

            // Single asserts that exactly one result was raised on TestingComplete.
            var result = host.Results.Single();
            Assert.Equal(ExecutionState.Failed, info.Status);
            Assert.Same(result, info.ExecResult);
            Assert.Equal(new[] { "Failed", "SN42", "P-1", "2" }, new[] { result.Result, result.SerialNr, result.ProductId, result.SocketNr });
            Assert.Equal(12.5, result.ExecTime);
            Assert.Equal("ID-17", result.ErrorCode);
            Assert.Equal("Voltage too low", result.ErrorMsg);
            Assert.Equal("Voltage", result.FailureStepInfo.StepName);
            Assert.Equal("MainSequence", result.FailureStepInfo.SequenceName);
            Assert.Equal(new[] { "/reports/uut7.xml" }, result.ReportFiles);
            Assert.Equal(result.Id, exec.RunTimeVariables.GetValString("GuiVars_ExecResultId", 0));
        }

        [Fact]
        public void Break_ThenResume_RestoresTheStateBeforeTheBreak()
        {
            var exec = StartSocket(3);
            host.Send(UIMessageCodes.UIMsg_ModelState_Identified, exec, "SN1", 1, ModelContext("P"));
            var info = host.Controller.FindExecution(3);

            host.Send(UIMessageCodes.UIMsg_BreakOnBreakpoint, exec);
            Assert.Equal(ExecutionState.Paused, info.Status);

            // Resuming restores Run, the state held before the break.
            host.Send(UIMessageCodes.UIMsg_ResumeFromBreak, exec);
            Assert.Equal(ExecutionState.Run, info.Status);
        }
    }
}
