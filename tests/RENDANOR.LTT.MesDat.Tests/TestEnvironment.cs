/*
 * Shared fixture code for the MesDat tests. Setup writes a minimal main config and logging config
 * into a unique temp folder, points GlobalConfig and NLog at them, and does this only once per
 * process under a lock. NewFolder hands out unique folders under that root, which is deleted when
 * the process ends. ConnectDb prefers environment variables over app settings for the connection,
 * and it starts the server with tools/mariadb.sh after a failed first connect. WriteTestData and
 * CreateTestDatabase produce the fixed data set that the other test classes assert on.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using NLog.Config;
using RENDANOR.DbService;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    /// <summary>
    /// The library's statics (GlobalConfig, NLog) are shared, so all tests run in one collection.
    /// </summary>
    [CollectionDefinition("MesDat")]
    public class MesDatCollection
    {
    }

    internal static class TestEnvironment
    {
        /// <summary>
        /// Guards rootDir, so that parallel first calls write the configs only once.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// rootDir stays null until Setup has finished, so a failure part way through lets the next
        /// call retry.
        /// </summary>
        private static string rootDir;

        // The plainest main config: defaults, with a data log pattern that uses "/" so that it
        // also names sub-folders outside Windows.
        private const string MainConfigXml = @"<?xml version=""1.0""?>
<LttMainConfig>
  <LttSettings></LttSettings>
  <Paths>
    <DataLogFilePattern>{PID}{SEP}{OID} (Data logs)/{DUTTYPE}/{DUT}/{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv</DataLogFilePattern>
  </Paths>
</LttMainConfig>";

        /// <summary>
        /// The file target takes its folder and file name from the MeasDir and MeasFile event
        /// properties and its header from the Header variable. With keepFileOpen false, the files
        /// are not held open between writes, and final stops other rules from handling those
        /// events.
        /// </summary>
        private const string LogConfigXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<nlog xmlns=""http://www.nlog-project.org/schemas/NLog.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <targets>
    <target xsi:type=""File"" name=""mes.csv"" fileName=""${event-properties:MeasDir}/${event-properties:MeasFile}""
            layout=""${message}"" header=""${var:Header}"" keepFileOpen=""false"" />
  </targets>
  <rules>
    <logger name=""mes.csv"" minlevel=""Debug"" writeTo=""mes.csv"" final=""true"" />
  </rules>
</nlog>";

        /// <summary>
        /// Writes config/ltt_main_config.xml and config/log.config into a temp folder once and
        /// points GlobalConfig and NLog at them.
        /// </summary>
        public static void Setup()
        {
            lock (sync)
            {
                if (rootDir != null)
                {
                    return;
                }
                var dir = Path.Combine(Path.GetTempPath(), "mesdat-tests-" + Guid.NewGuid().ToString("N"));
                var configDir = Path.Combine(dir, "config");
                Directory.CreateDirectory(configDir);
                File.WriteAllText(Path.Combine(configDir, GlobalConfig.LTT_MAIN_CONFIG), MainConfigXml);
                File.WriteAllText(Path.Combine(configDir, "log.config"), LogConfigXml);
                GlobalConfig.ConfigPath = configDir;
                GlobalConfig.LoadMainConfig(false);
                LogManager.Configuration = new XmlLoggingConfiguration(GlobalConfig.LogConfigPath);
                rootDir = dir;
                // Both hooks are registered because DomainUnload is not raised for the default
                // domain. DeleteFolder swallows errors, so a second deletion is harmless.
                AppDomain.CurrentDomain.DomainUnload += (s, e) => DeleteFolder(dir);
                AppDomain.CurrentDomain.ProcessExit += (s, e) => DeleteFolder(dir);
            }
        }

        private static void DeleteFolder(string dir)
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception)
            {
                // already gone
            }
        }

        public static string NewFolder(string name)
        {
            Setup();
            // Eight hex characters of a GUID keep folders with the same name apart.
            var dir = Path.Combine(rootDir, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Setting(string key, string variable)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            // A non-empty environment variable wins. Otherwise the appSettings key is used, which
            // is null when missing.
            return string.IsNullOrEmpty(value) ? ConfigurationManager.AppSettings[key] : value;
        }

        public static string DbServer => Setting("DbHost", "RENDANOR_DB_HOST") + ":" + Setting("DbPort", "RENDANOR_DB_PORT");

        /// <summary>
        /// A connected service; starts the server with tools/mariadb.sh when it does not answer.
        /// </summary>
        public static IDbService ConnectDb()
        {
            Setup();
            var db = new MySqlDbService();
            // Any failure of the first connect runs the start script once and retries. A second
            // failure propagates to the test.
            try
            {
                db.Connect(DbServer, Setting("DbUser", "RENDANOR_DB_USER"), Setting("DbPassword", "RENDANOR_DB_PASSWORD"));
            }
            catch (Exception)
            {
                RunScript("start", null);
                db.Connect(DbServer, Setting("DbUser", "RENDANOR_DB_USER"), Setting("DbPassword", "RENDANOR_DB_PASSWORD"));
            }
            return db;
        }

        public static void RunScript(string command, IDictionary<string, string> environment)
        {
            // The script path is quoted so that a checkout path with spaces still reaches bash as
            // one argument.
            var info = new ProcessStartInfo("/bin/bash", "\"" + FindScript() + "\" " + command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (environment != null)
            {
                foreach (var item in environment)
                {
                    info.EnvironmentVariables[item.Key] = item.Value;
                }
            }
            using (var process = Process.Start(info))
            {
                // Standard output and standard error are collected so that a non-zero exit can
                // report them in the exception.
                var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("tools/mariadb.sh " + command + " failed: " + output);
                }
            }
        }

        private static string FindScript()
        {
            // First throws when the assembly lacks the "CheckoutDir" metadata. Backslashes are
            // turned into slashes for the path search.
            var checkout = typeof(TestEnvironment).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false)
                .Cast<AssemblyMetadataAttribute>().First(x => x.Key == "CheckoutDir").Value.Replace('\\', '/');
            // The search tries the base directory, the current directory and the checkout
            // directory in that order, walking up each one's parents to the root.
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory, checkout })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var script = Path.Combine(dir.FullName, "tools", "mariadb.sh");
                    if (File.Exists(script))
                    {
                        return script;
                    }
                }
            }
            throw new FileNotFoundException("tools/mariadb.sh not found above " + AppDomain.CurrentDomain.BaseDirectory + " or " + Environment.CurrentDirectory);
        }

        public static MeasurementRecordSet Record(DateTime time, uint id, string name, double value)
        {
            // Limits are value ± 5, the unit is "V", the voltage 12.5 and the temperature 25.5.
            // The MDF export test reads cycles 3, total test time 100, station 1 and mode "OM1"
            // back from these arguments.
            return new MeasurementRecordSet(time, id, name, value, true, value - 5, value + 5, "V", 12.5, 25.5, 40, 100, 90, "OM1", 3, 1);
        }

        /// <summary>
        /// T0 has 250 ms, so date comparisons in the tests also check milliseconds.
        /// </summary>
        public static readonly DateTime T0 = new DateTime(2024, 3, 5, 10, 0, 0, 250);

        /// <summary>
        /// Test order P1/O1 with DUTs D1 and D2 (type T1), measurements 1 "Volt" and 2 "Curr",
        /// ten records each one second apart with values 1..10 (Curr: negated).
        /// </summary>
        public static void WriteTestData(IMesDatModel model)
        {
            foreach (var dut in new[] { "D1", "D2" })
            {
                var spec = new TestContainerSpec { ProjectID = "P1", TestOrderID = "O1", DutType = "T1", DutName = dut };
                model.CreateTestContainer(spec);
                for (int i = 0; i < 10; i++)
                {
                    model.WriteMeasurement(spec, Record(T0.AddSeconds(i), 1, "Volt", i + 1));
                    model.WriteMeasurement(spec, Record(T0.AddSeconds(i), 2, "Curr", -(i + 1)));
                }
            }
            // Flush runs once after all writes, before any test reads the data through another
            // model.
            model.Flush();
        }

        /// <summary>
        /// A new database "LttMeas_…" holding the test data, written through MesDatDbModel.
        /// </summary>
        public static string CreateTestDatabase(IDbService db)
        {
            // Eight GUID characters keep databases from separate runs apart.
            var name = "LttMeas_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var writer = new MesDatDbModel(db);
            writer.Initialize(name, ModelDirection.Export);
            WriteTestData(writer);
            return name;
        }

        public static void DropDatabase(IDbService db, string name)
        {
            // IF EXISTS lets cleanup run even when the database was never created.
            db.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + name + "`", 60);
        }
    }
}
