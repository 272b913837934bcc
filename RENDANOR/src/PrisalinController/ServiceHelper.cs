using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;

namespace RENDANOR.PrisalinController
{
    /// <summary>
    /// Drives Windows services through the Service Control Manager's command line "sc"
    /// (query, start, stop, config). Errors are told by sc's error numbers, its states by the
    /// numbers in the STATE line, so the output's language does not matter.
    /// </summary>
    public static class ServiceHelper
    {
        private const int SERVICE_DOES_NOT_EXIST = 1060;
        private const int STATE_STOPPED = 1;
        private const int STATE_RUNNING = 4;

        public static bool IsServiceInstalled(string name)
        {
            return QueryState(name) != 0;
        }

        public static bool IsServiceRunning(string name)
        {
            return QueryState(name) == STATE_RUNNING;
        }

        /// <summary>
        /// Starts the service and waits until it runs. A running service is left as it is.
        /// </summary>
        public static void StartService(string name, int timeoutSeconds)
        {
            if (IsServiceRunning(name))
                return;
            Sc("start " + name, true);
            WaitForState(name, STATE_RUNNING, timeoutSeconds);
        }

        /// <summary>
        /// Stops the service and waits until it has stopped. A missing or stopped service is left as it is.
        /// </summary>
        public static void StopService(string name, int timeoutSeconds)
        {
            int state = QueryState(name);
            if (state == 0 || state == STATE_STOPPED)
                return;
            Sc("stop " + name, true);
            WaitForState(name, STATE_STOPPED, timeoutSeconds);
        }

        /// <summary>
        /// Sets how the service starts; delayed makes an automatic start a delayed one.
        /// </summary>
        public static void SetStartType(string name, ServiceStartMode mode, bool delayed)
        {
            string start;
            switch (mode)
            {
                case ServiceStartMode.Automatic: start = delayed ? "delayed-auto" : "auto"; break;
                case ServiceStartMode.Manual: start = "demand"; break;
                case ServiceStartMode.Disabled: start = "disabled"; break;
                case ServiceStartMode.Boot: start = "boot"; break;
                default: start = "system"; break;
            }
            Sc("config " + name + " start= " + start, true);
        }

        /// <summary>
        /// Returns the service's state number (1 stopped ... 4 running), or 0 when it is not installed.
        /// </summary>
        private static int QueryState(string name)
        {
            string output = Sc("query " + name, false);
            if (Regex.IsMatch(output, @"FAILED\s+" + SERVICE_DOES_NOT_EXIST + @"\b"))
                return 0;
            Match state = Regex.Match(output, @"STATE\s*:\s*(\d+)");
            if (!state.Success)
                throw new Exception(string.Format("Querying service {0} failed.\n\n{1}", name, output));
            return int.Parse(state.Groups[1].Value);
        }

        private static void WaitForState(string name, int state, int timeoutSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (QueryState(name) != state)
            {
                if (DateTime.Now > end)
                    throw new System.ServiceProcess.TimeoutException(string.Format("Service {0} did not reach state {1} within {2} seconds.", name, state, timeoutSeconds));
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Runs sc and returns what it printed; with throwOnError a "FAILED" answer throws.
        /// </summary>
        private static string Sc(string args, bool throwOnError)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("sc", args);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (throwOnError && (process.ExitCode != 0 || output.Contains("FAILED")))
                    throw new Exception(string.Format("sc {0} failed.\n\n{1}", args, output.Trim()));
                return output;
            }
        }
    }
}
