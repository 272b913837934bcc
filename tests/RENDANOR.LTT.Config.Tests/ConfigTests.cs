/*
 * GlobalConfig keeps static state, so parallel runs are turned off for the assembly. Each test
 * points the config at its own temp folder. The constructor saves a main config with BasePath set
 * to that folder and ProjectName P1, so the tests can load, resolve and read limits from it.
 * Dispose deletes the folder.
 */
using System;
using System.IO;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.LTT.Config.Tests
{
    /// <summary>GlobalConfig is static: every test works on a config folder of its own.</summary>
    public class ConfigTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ltt-config-" + Guid.NewGuid().ToString("N"));

        public ConfigTests()
        {
            Directory.CreateDirectory(folder);
            // ConfigPath is set before SaveMainConfig, so the saved file lands in this test's
            // folder.
            GlobalConfig.ConfigPath = folder;
            GlobalConfig.MainConfig = new LttMainConfig();
            GlobalConfig.MainConfig.Paths.BasePath = folder;
            GlobalConfig.MainConfig.LttSettings.ProjectName = "P1";
            GlobalConfig.SaveMainConfig();
        }

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void MainConfigSavedAndLoadedAgainKeepsItsValues()
        {
            // Clearing MainConfig makes the checked values come from the file on disk.
            GlobalConfig.MainConfig = null;
            LttMainConfig loaded = GlobalConfig.LoadMainConfig();

            Assert.Equal("P1", loaded.LttSettings.ProjectName);
            Assert.Equal(folder, loaded.Paths.BasePath);
            // DbName is derived from the loaded project name, ending in "_P1".
            Assert.EndsWith("_P1", GlobalConfig.DbName);
            // TestConfigFile defaults to ltt_test_config.xml inside BasePath.
            Assert.Equal(Path.Combine(folder, "ltt_test_config.xml"), loaded.Paths.TestConfigFile);
        }

        [Fact]
        public void ResolverFillsThePatternAndCleansUnsetValues()
        {
            GlobalConfig.LoadMainConfig();
            var resolver = new VariableResolver.VariableResolver();
            var data = new VariableResolverData { ProjectID = "P1", TestOrderID = "O7", DutName = "DUT3" };

            // {SEP} expands to "__": "P1" + "__" + "O7".
            Assert.Equal("P1__O7", resolver.Resolve("{PID}{SEP}{OID}", data));
            // DUTTYPE is unset, so ResolveAndClean drops it together with the separator after it,
            // leaving "O7__DUT3".
            Assert.Equal("O7__DUT3", resolver.ResolveAndClean("{DUTTYPE}{SEP}{OID}{SEP}{DUT}", data));
        }

        [Fact]
        public void LimitManagerReadsTheLimitFileOfEachDutType()
        {
            string limitFolder = Path.Combine(folder, "limits");
            Directory.CreateDirectory(limitFolder);
            GlobalConfig.MainConfig.Paths.LimitFilesBasePath = limitFolder;
            // DutTypes lists one type per comma. The manager looks for a limits_for_<type>.xml
            // file for each type in LimitFilesBasePath.
            GlobalConfig.Save(GlobalConfig.MainConfig.Paths.TestConfigFile, new LttTestConfig { DutTypes = "A1,B2" });
            var limits = new LttLimitConfig();
            var signal = new LttLimitConfig.Signal { Name = "VBAT" };
            signal.Limits.Add(new LttLimitConfig.Limit { ID = 12, Name = "Range", NumVal1 = -1.5, NumVal2 = 5 });
            limits.Signals.Add(signal);
            // Only A1 gets a saved limit file, with signal VBAT and the limit Range.
            GlobalConfig.Save(Path.Combine(limitFolder, "limits_for_A1.xml"), limits);

            var manager = new LttLimitManager();
            manager.Load();

            LimitData range = manager.GetLimit("A1", "VBAT", "Range", out bool found);
            Assert.True(found);
            Assert.Equal(-1.5, range.NumVal1);
            Assert.Equal(5, range.NumVal2);
            // B2 has no saved limits, so the lookup reports not found. By this point, though, the
            // manager has created an empty limits_for_B2.xml.
            manager.GetLimit("B2", "VBAT", "Range", out found);
            Assert.False(found);
            Assert.True(File.Exists(Path.Combine(limitFolder, "limits_for_B2.xml")));
            // GetAllSignals(false) lists VBAT once, although it is read from the A1 file only.
            Assert.Equal(new[] { "VBAT" }, manager.GetAllSignals(false));
        }
    }
}
