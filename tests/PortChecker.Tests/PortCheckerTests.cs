/*
 * Each test copies PortChecker.exe into a new temp stack's tools folder and runs it there under
 * mono. It then reads back the us_user.ini that the program rewrote. xUnit builds a new instance
 * per test, so every test gets its own folder, and Dispose deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PortChecker.Tests
{
    /// <summary>Runs PortChecker.exe as its users do: one folder below a stack root that holds home/us_config/us_user.ini.</summary>
    public class PortCheckerTests : IDisposable
    {
        /// <summary>
        /// Candidate ports in the order the assertions assume PortChecker tries them, taking the
        /// first one it can bind.
        /// </summary>
        private static readonly int[] Ports = { 80, 8080, 8081, 8082, 8083, 8084 };
        private readonly string stack = Path.Combine(Path.GetTempPath(), "stack-" + Guid.NewGuid().ToString("N"));
        private string IniFile => Path.Combine(stack, "home", "us_config", "us_user.ini");

        public PortCheckerTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(IniFile));
            Directory.CreateDirectory(Path.Combine(stack, "tools"));
            // The executable is taken from the test output folder. The ini sits one folder above
            // its working folder, under home/us_config.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortChecker.exe"), Path.Combine(stack, "tools", "PortChecker.exe"));
        }

        public void Dispose() => Directory.Delete(stack, true);

        private (int exitCode, string output) Run()
        {
            var start = new ProcessStartInfo("mono", "PortChecker.exe")
            {
                WorkingDirectory = Path.Combine(stack, "tools"),
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // MONO_IOMAP=all lets mono resolve paths whose case or backslash separators do not
            // match the file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Standard output is read to the end before waiting, so a full pipe cannot stall
                // the child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static bool IsFree(int port)
        {
            // A failed bind on any address means something already holds the port. The finally
            // block releases the probe either way.
            var listener = new TcpListener(IPAddress.Any, port);
            try { listener.Start(); return true; }
            catch (SocketException) { return false; }
            finally { listener.Stop(); }
        }

        [Fact]
        public void WritesTheFirstFreePortIntoTheApacheSettings()
        {
            File.WriteAllLines(IniFile, new[] { "[user]", "AP_PORT=1", "MY_PORT=3306" });
            var busy = new TcpListener(IPAddress.Any, 8080);
            // 8080 is taken here only if it is free. If another process already holds it, it
            // counts as busy anyway.
            if (IsFree(8080)) busy.Start();
            try
            {
                var (exitCode, _) = Run();

                Assert.Equal(0, exitCode);
                string[] lines = File.ReadAllLines(IniFile);
                // AP_PORT must stay on the second line with a new value. Example: if 80 is busy
                // and 8080 is held here, a free 8081 gives AP_PORT=8081.
                int port = int.Parse(lines[1].Substring("AP_PORT=".Length));
                Assert.Contains(port, Ports);
                Assert.NotEqual(8080, port);
                // Every candidate before the chosen port must be busy, so skipping a free port
                // fails the test.
                Assert.All(Ports.TakeWhile(p => p != port), p => Assert.False(IsFree(p)));
                Assert.Equal("MY_PORT=3306", lines[2]);
            }
            finally { busy.Stop(); }
        }

        [Fact]
        public void LeavesTheFileAsItWasWithoutAnApachePortLine()
        {
            File.WriteAllLines(IniFile, new[] { "[user]", "MY_PORT=3306" });
            string before = File.ReadAllText(IniFile);

            var (exitCode, output) = Run();

            Assert.Equal(0, exitCode);
            Assert.Contains("Invalid Apache configuration!", output);
            // Without an AP_PORT line, the program prints the error and still exits 0, and the
            // file stays byte for byte the same.
            Assert.Equal(before, File.ReadAllText(IniFile));
        }
    }
}
