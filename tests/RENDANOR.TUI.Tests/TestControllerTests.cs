/*
 * Runs the program's TestController, as composed by ControllerHost, and checks two things. UI
 * messages posted to the engine reach only the handler registered last for their id. Three
 * identical errors during a started test set the GUI.RepeatedError globals and act as
 * MaxErrorBehavior says. After each test the host is disposed and the temporary folder deleted,
 * and an IOException during deletion is ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Tests
{
    /// <summary>
    /// The program's TestController on the TestStand stand-in: UI-message dispatch and the reaction to
    /// repeated errors during a test (a WinForms hidden form holds the application manager: run under Xvfb).
    /// </summary>
    public class TestControllerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tuitests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// MaxRepeatedErrors = 3 matches the three identical results raised in the theory, so the
        /// third one reaches the limit.
        /// </summary>
        private readonly AppSettings settings = new AppSettings { AutoLoginUsername = "administrator", MaxRepeatedErrors = 3 };
        private ControllerHost host;

        public void Dispose()
        {
            host?.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void UIMessageFromTheEngine_ReachesTheHandlerLastRegisteredForItsId()
        {
            host = new ControllerHost(settings);
            var received = new List<string>();
            // Both handlers use id 12100, and the second registration takes over, so "first" never
            // receives a message.
            host.Controller.RegisterUIMessageHandler(12100, "first", m => received.Add("first " + m.StringData));
            host.Controller.RegisterUIMessageHandler(12100, "second", m => received.Add("second " + m.StringData));

            host.Engine.PostUIMessage(new UIMessage { Event = (UIMessageCodes)12100, StringData = "socket 1" });
            // No handler is registered for id 12101, and the message is expected to be dropped
            // without an error.
            host.Engine.PostUIMessage(new UIMessage { Event = (UIMessageCodes)12101, StringData = "no handler" });

            Assert.Equal(new[] { "second socket 1" }, received);
        }

        [Theory]
        [InlineData(MaxErrorBehavior.TerminateAll)]
        [InlineData(MaxErrorBehavior.StopButtonAction)]
        [InlineData(MaxErrorBehavior.SetErrorFlag)]
        public void RepeatedErrorsDuringATest_SetTheFlagsAndActAsMaxErrorBehaviorSays(MaxErrorBehavior behavior)
        {
            settings.MaxErrorBehavior = behavior;
            host = new ControllerHost(settings);
            Directory.CreateDirectory(folder);
            var sequenceFile = Path.Combine(folder, "station.seq");
            // An empty sequence file is enough for LoadTestProject and Start to create the single
            // execution that Single expects.
            File.WriteAllText(sequenceFile, string.Empty);
            host.Controller.LoadTestProject(sequenceFile);
            host.Controller.Start();
            var execution = host.Engine.Executions.Single();

            for (int i = 0; i < 3; i++)
                host.Controller.RaiseNewExecutionResult(new ExecutionResult
                {
                    ProductId = "P1",
                    ErrorCode = "-17000",
                    Result = "Error",
                    FailureStepInfo = new StepInfo { StepName = "Measure" }
                });

            var globals = host.Engine.TemporaryGlobals;
            Assert.True(globals.GetValBoolean("GUI.RepeatedError.Occurred", 0));
            Assert.Equal(3.0, globals.GetValNumber("GUI.RepeatedError.Count", 0));
            Assert.Equal("Measure", globals.GetValString("GUI.RepeatedError.StepName", 0));
            Assert.Equal(3, host.Controller.RepeatedErrorCount);
            // Only TerminateAll stops the execution, and only StopButtonAction clears
            // GUI.Model.Continue. SetErrorFlag just sets the flags checked above.
            Assert.Equal(behavior == MaxErrorBehavior.TerminateAll, execution.RunState == ExecutionRunStates.ExecRunState_Stopped);
            Assert.Equal(behavior != MaxErrorBehavior.StopButtonAction, globals.GetValBoolean("GUI.Model.Continue", 0));
        }
    }
}
