/*
 * Scans a fixed list of ports in order, takes the first one that no active TCP listener holds, and
 * writes it as the AP_PORT value in an ini file found relative to the executable's parent folder.
 * The process exits with 1 only when no listed port is free, and with 0 otherwise, even if the ini
 * has no AP_PORT line.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace PRISALIN.PortChecker
{
    internal class Program
    {
        /// <summary>
        /// Order sets priority: the first free entry wins, so 80 is tried before the 808x ports.
        /// </summary>
        private static int[] _portsToCheck = { 80, 8080, 8081, 8082, 8083, 8084 };

        private static void Main(string[] args)
        {
            int exitCode = 0;

            // Zero means none found, since no listed port is zero.
            int freePort = 0;
            foreach (int port in _portsToCheck)
            {
                if (PortIsFree(port))
                {
                    Console.WriteLine($"Port {port} is free!");
                    freePort = port;
                    break;
                }
            }

            if (freePort != 0)
                ReplacePort(freePort);
            else
            {
                Console.WriteLine("No free port found!");
                exitCode = 1;
            }

            Environment.Exit(exitCode);
        }

        private static bool PortIsFree(int port)
        {
            Console.WriteLine($"Checking port {port}.");
            var listeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            // Only listening TCP sockets count as taken; connections and UDP use are not checked.
            return !listeners.Any(x => x.Port.Equals(port));
        }

        private static void ReplacePort(int port) => SavePort(GetConfigPath(), port);

        private static string GetConfigPath()
        {
            string relativeConfigPath = @"\home\us_config\us_user.ini";
            return Directory.GetParent(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)).FullName + relativeConfigPath;
        }

        private static void SavePort(string configPath, int Port)
        {
            var config = File.ReadAllLines(configPath);
            var oldPortLine = config.Where(x => x.StartsWith("AP_PORT=")).FirstOrDefault();
            if (oldPortLine == null)
            {
                Console.WriteLine("Invalid Apache configuration!");
                return;
            }
            var newPortLine = $"AP_PORT={Port}";
            // IndexOf returns the first equal line, so only the first AP_PORT= entry is rewritten.
            var index = Array.IndexOf(config, oldPortLine);
            config[index] = newPortLine;
            File.WriteAllLines(configPath, config);
        }
    }
}
