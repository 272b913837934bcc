/*
 * Raises results with panel IDs, result texts and execution times, then checks the per-socket
 * statistics the view model builds from them.
 */
using System.Linq;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.SocketStatistics;
using Xunit;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// 005 SocketStatistics: results counted per socket (panel), with percentages and execution times.
    /// </summary>
    public class SocketStatisticsTests : System.IDisposable
    {
        private readonly ModuleHost host = new ModuleHost(typeof(SocketStatisticsViewModel));
        private readonly SocketStatisticsViewModel vm;

        public SocketStatisticsTests()
        {
            vm = host.Start<SocketStatisticsViewModel>();
        }

        public void Dispose() => host.Dispose();

        private void Result(string panel, string result, double seconds) =>
            host.Controller.RaiseNewExecutionResult(new ExecutionResult { PanelId = panel, Result = result, ExecTime = seconds });

        [Fact]
        public void Results_AreCountedPerSocket()
        {
            Result("1", "Passed", 30);
            // "FAILED" counts as a failure even though it is upper case.
            Result("1", "FAILED", 50);
            // "Terminated" is counted as Other for socket 2.
            Result("2", "Terminated", 10);
            // Panel "x" is not a number and produces no socket entry, so only sockets 1 and 2
            // exist.
            Result("x", "Passed", 10);

            var socket1 = vm.Statistics.Single(s => s.SocketNr == 1);
            Assert.Equal(new[] { 2, 1, 1, 0, 0 }, new[] { socket1.TotalExecutions, socket1.Passed, socket1.Failed, socket1.Errors, socket1.Other });
            // One pass out of two executions gives 50.0 percent.
            Assert.Equal(50.0, socket1.PassedPercent);
            // For times of 30 s and 50 s: min 30, max 50, average (30+50)/2 = 40, total 80.
            Assert.Equal(new[] { 30.0, 50.0, 40.0, 80.0 }, new[] { socket1.ExecTimeMin, socket1.ExecTimeMax, socket1.ExecTimeAvg, socket1.ExecTimeTotal }.Select(t => t.TotalSeconds));
            Assert.Equal(1, vm.Statistics.Single(s => s.SocketNr == 2).Other);
            Assert.Equal(2, vm.Statistics.Count);
        }
    }
}
