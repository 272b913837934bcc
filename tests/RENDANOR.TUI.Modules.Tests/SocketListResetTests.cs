/*
 * Checks that the modules following the controller's AllTestSockets list drop the sockets when the
 * list is cleared. The UUT overview must rebuild its tiles from the list's new content. The step
 * results module builds rows for a socket from user message 12100 and must empty them when the
 * list is cleared.
 */
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.StepResults;
using RENDANOR.TUI.UutOverview;
using Xunit;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// The operator view clears the socket list on project load (a Reset notification); the modules that
    /// follow the list must not keep the cleared sockets.
    /// </summary>
    public class SocketListResetTests : System.IDisposable
    {
        private readonly ModuleHost host = new ModuleHost(typeof(UutOverviewViewModel), typeof(StepResultsViewModel));

        public void Dispose() => host.Dispose();

        [Fact]
        public void UutOverview_RebuildsItsTilesAfterTheListIsCleared()
        {
            var vm = host.Start<UutOverviewViewModel>();
            var sockets = host.Controller.AllTestSockets;
            sockets.Add(new ExecutionInfo(1));
            sockets.Add(new ExecutionInfo(2));

            // After Clear, only execution 3 is added, so sockets 1 and 2 must not remain among the
            // tiles.
            sockets.Clear();
            var next = new ExecutionInfo(3);
            sockets.Add(next);

            Assert.Equal(new[] { next }, vm.Executions.Select(w => w.ExecutionInfo));
        }

        [Fact]
        public void StepResults_AreListedPerSocket_AndDroppedWithTheClearedList()
        {
            var vm = host.Start<StepResultsViewModel>();
            var exec = new Execution { Id = 4 };
            // GetExecution(4, 1) gives the ExecutionInfo for execution 4, so the messages sent for
            // exec below land on that socket.
            host.Controller.AllTestSockets.Add(host.Controller.GetExecution(4, 1));

            // Fields are separated by "|". A leading "#" makes a heading row, whose display text
            // is "Power" without the "#".
            host.Send(12100, exec, "#Power|||12:00|");
            host.Send(12100, exec, "Voltage|5.1 V|V1|12:01|Passed");
            // Empty text adds the placeholder row "- Nothing is here -".
            host.Send(12100, exec, "");

            var rows = vm.CurrentStepResults.ToList();
            Assert.Equal(new[] { "Power", "Voltage", "- Nothing is here -" }, rows.Select(r => r.DisplayText));
            Assert.Equal("Heading", rows[0].Format);
            Assert.True(rows[1].Valid);

            host.Controller.AllTestSockets.Clear();
            Assert.Empty(vm.CurrentStepResults);
        }
    }
}
