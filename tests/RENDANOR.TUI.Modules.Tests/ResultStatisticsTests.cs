/*
 * Drives the result statistics module through a ModuleHost. Each test raises execution results on
 * the host's controller and reads the counts the view model keeps per product and in total, both
 * long-term and for the session. The constructor sets the settings before Start: statistics on,
 * long-term counts never reset, session counts reset when a project loads. The tests also check
 * the .stat files written to the statistics folder, and the warning whose command turns disabled
 * statistics back on.
 */
using System.IO;
using System.Linq;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using Xunit;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// 004 ResultStatisticsViewModel: every result counts per product and in total, long-term and per session,
    /// kept in .stat files.
    /// </summary>
    public class ResultStatisticsTests : System.IDisposable
    {
        private readonly ModuleHost host = new ModuleHost(typeof(ResultStatisticsViewModel));
        private readonly ResultStatisticsViewModel vm;

        public ResultStatisticsTests()
        {
            // These settings must be in place before Start, because Start creates and initializes
            // the module.
            host.Settings.StatisticsDisabled = false;
            host.Settings.ResetLongTimeStatistics = StartupEvent.Never;
            host.Settings.ResetSessionStatistics = StartupEvent.ProjectLoaded;
            vm = host.Start<ResultStatisticsViewModel>();
        }

        public void Dispose() => host.Dispose();

        private void Result(string product, string result) =>
            host.Controller.RaiseNewExecutionResult(new ExecutionResult { ProductId = product, Result = result });

        /// <summary>
        /// The order is Passed, Failed, Error, Other, Total, matching the expected arrays below.
        /// </summary>
        private static int[] Counts(Statistics s) => new[] { s.Passed, s.Failed, s.Error, s.Other, s.Total };

        [Fact]
        public void Results_AreCountedPerProductAndInTotal_LongTermAndSession_AndSaved()
        {
            Result("P1", "Passed");
            // " p1" is counted under P1: the single P1 entry below holds both this Failed result
            // and the Passed one, so the product ID matches after trimming and regardless of case.
            Result(" p1", "Failed");
            Result("P2", "Error");

            var p1 = vm.StatisticsData.Single(s => s.Statistics.ProductId == "P1").Statistics;
            Assert.Equal(new[] { 1, 1, 0, 0, 2 }, Counts(p1));
            Assert.Equal(new[] { 1, 1, 0, 0, 2 }, Counts(vm.StatisticsDataSession.Single(s => s.Statistics.ProductId == "P1").Statistics));
            // The totals add P2's Error result, giving 3 results over two products.
            Assert.Equal(new[] { 1, 1, 1, 0, 3 }, Counts(vm.StatisticsTotalEternal.Statistics));
            Assert.Equal(new[] { 1, 1, 1, 0, 3 }, Counts(vm.StatisticsTotalSession.Statistics));

            var folder = host.Settings.StatisticsDataFolder;
            // Each product has a file named by the MD5 hash of its ID. Session totals go to
            // session/TOTAL.stat.
            Assert.True(File.Exists(Path.Combine(folder, Utils.GetMD5Hash("P1") + ".stat")));
            Assert.True(File.Exists(Path.Combine(folder, "session", "TOTAL.stat")));
            Assert.Equal("P1", Statistics.Load(Path.Combine(folder, Utils.GetMD5Hash("P1") + ".stat")).ProductId);
        }

        [Fact]
        public void ProjectLoad_ResetsTheSessionOnly_WhenSoConfigured()
        {
            Result("P1", "Passed");

            // ProjectLoaded is the configured session reset, so the session entries are cleared
            // while the long-term total keeps its 1.
            host.Controller.RaiseTestProjectLoaded(new TestProject());

            Assert.Empty(vm.StatisticsDataSession);
            Assert.Equal(0, vm.StatisticsTotalSession.Statistics.Total);
            Assert.Equal(1, vm.StatisticsTotalEternal.Statistics.Total);
        }

        [Fact]
        public void DisabledStatistics_CountNothing_AndTheWarningCommandEnablesThemAgain()
        {
            vm.IsStatisticsDisabled = true;
            Result("P1", "Passed");
            Assert.Equal(0, vm.StatisticsTotalEternal.Statistics.Total);

            // Disabling statistics posts an application warning keyed "statdisabled". Running its
            // resolver command turns statistics back on.
            var warning = host.Status.ApplicationWarnings.Single(w => w.Key == "statdisabled");
            warning.ResolverCommand.Command.Execute(null);

            Assert.False(vm.IsStatisticsDisabled);
            Result("P1", "Passed");
            Assert.Equal(1, vm.StatisticsTotalEternal.Statistics.Total);
        }
    }
}
