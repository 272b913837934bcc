using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using RENDANOR.PrisalinController;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRISALIN.Tests
{
    /// <summary>
    /// A temp copy of stubs/prisalin-stack with the built program at its root, free ports, and a
    /// service table of its own for stubs/sc (on PATH, as sc.exe is on Windows). Dispose removes every
    /// service the stack registered, which stops its processes, and deletes the folders.
    /// </summary>
    public sealed class Stack : IDisposable
    {
        public static readonly string RepoRoot = typeof(Stack).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "prisalin-" + Guid.NewGuid().ToString("N"));
        public string Services => Root + "-services";
        public readonly int ApachePort = FreePort(), MySqlPort = FreePort();

        public Stack()
        {
            string source = Path.Combine(RepoRoot, "stubs", "prisalin-stack");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = Root + file.Substring(source.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The build output folder (xunit runs shadow copies).
            string program = Path.GetDirectoryName(new Uri(typeof(Stack).Assembly.CodeBase).LocalPath);
            foreach (string file in Directory.GetFiles(program, "PRISALIN.exe*").Concat(Directory.GetFiles(program, "*.dll")).Where(f => !Path.GetFileName(f).StartsWith("xunit") && !Path.GetFileName(f).StartsWith("PRISALIN.Tests")))
                File.Copy(file, Path.Combine(Root, Path.GetFileName(file)));
            string userIni = Path.Combine(Root, "home", "us_config", "us_user.ini");
            File.WriteAllText(userIni, File.ReadAllText(userIni).Replace("AP_PORT=8081", "AP_PORT=" + ApachePort));
            string myIni = Path.Combine(Root, "core", "mysql", "my.ini");
            File.WriteAllText(myIni, File.ReadAllText(myIni).Replace("port=3316", "port=" + MySqlPort));

            Directory.CreateDirectory(Services);
            string sc = Path.Combine(RepoRoot, "stubs", "sc");
            string path = Environment.GetEnvironmentVariable("PATH");
            if (!path.StartsWith(sc + ":"))
                Environment.SetEnvironmentVariable("PATH", sc + ":" + path);
            Environment.SetEnvironmentVariable("SC_SERVICE_DIR", Services);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
        }

        public void Dispose()
        {
            foreach (string service in Directory.GetDirectories(Services))
                Run("sc", "delete " + Path.GetFileName(service));
            Directory.Delete(Services, true);
            Directory.Delete(Root, true);
        }

        /// <summary>Runs PRISALIN.exe in the stack folder as a user does.</summary>
        public (int exitCode, string output) Prisalin(string args) => Run("mono", "PRISALIN.exe " + args);

        public (int exitCode, string output) Run(string file, string args)
        {
            var start = new ProcessStartInfo(file, args) { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // A failure shows a message box that waits for a click.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException(file + " " + args + " did not end.");
                }
                return (process.ExitCode, output.Result + error.Result);
            }
        }

        public bool IsRunning(string service) => Run("sc", "query " + service).output.Contains("RUNNING");

        public bool IsInstalled(string service) => !Run("sc", "query " + service).output.Contains("FAILED 1060");

        /// <summary>The page Apache serves on AP_PORT.</summary>
        public string Page() => Retry(() => new WebClient().DownloadString("http://localhost:" + ApachePort + "/"));

        /// <summary>A query through the stack's client, as the root user the Console button logs in.</summary>
        public string Query(string sql) => Retry(() =>
        {
            var (exitCode, output) = Run(Path.Combine(Root, "core", "mysql", "bin", "mysql.exe"), "-uroot -pPASSWORD_PLACEHOLDER -N -e \"" + sql + "\"");
            if (exitCode != 0)
                throw new Exception(output);
            return output.Trim();
        });

        // A service counts as running once its process lives; it answers a moment later.
        private static string Retry(Func<string> action)
        {
            for (int i = 0; ; i++)
            {
                try { return action(); }
                catch (Exception) when (i < 40) { System.Threading.Thread.Sleep(250); }
            }
        }

        public static bool Listens(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
