/*
 * Tests the Ini defaults and lookups on a temp file, and ServiceHelper against a service that the
 * Stack's sc table does not hold.
 */
using System;
using System.IO;
using RENDANOR.PrisalinController;
using Xunit;

namespace PRISALIN.Tests
{
    /// <summary>The settings reader and the service calls that every job rests on.</summary>
    public class PartsTests
    {
        [Fact]
        public void IniGivesTheDefaultForAMissingFileSectionOrKey()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            // The file does not exist yet, so the given default comes back.
            Assert.Equal("8081", new Ini(file).GetValue("AP_PORT", "USER", "8081"));
            // PortChecker writes the section in lower case.
            File.WriteAllLines(file, new[] { "[user]", " ap_port = 8082 ", "[APP]" });
            try
            {
                var ini = new Ini(file);

                // The lookup ignores the case of section and key and trims the spaces around the
                // key and value. A key that is missing from its section, or a section that is
                // absent, falls back to the default.
                Assert.Equal("8082", ini.GetValue("AP_PORT", "USER", "8081"));
                Assert.Equal("1", ini.GetValue("AppNumber", "APP", "1"));
                Assert.Equal("us_mysql", ini.GetValue("MySQLServiceName", "SERVICE", "us_mysql"));
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void AMissingServiceIsNotRunningStopsAsANoOpAndDoesNotStart()
        {
            using (var stack = new Stack())
            {
                Assert.False(ServiceHelper.IsServiceInstalled("us_none_1"));
                Assert.False(ServiceHelper.IsServiceRunning("us_none_1"));
                ServiceHelper.StopService("us_none_1", 5);
                // Stopping is silent, but starting throws an Exception carrying 1060, sc's code
                // for a service that does not exist.
                Assert.Contains("1060", Assert.Throws<Exception>(() => ServiceHelper.StartService("us_none_1", 5)).Message);
            }
        }
    }
}
