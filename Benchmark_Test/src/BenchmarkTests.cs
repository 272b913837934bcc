using DiskDetector;
using DiskDetector.Models;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;

namespace Benchmark_Test
{
    public class BenchmarkTests
    {
        private PerformanceCounter cpuUsageCounter;

        public BenchmarkTests()
        {
            // Created once and reused, because GetUsedCPU needs the counter's earlier sample to
            // compute a rate.
            cpuUsageCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        }

        /// <summary>
        /// Calculate the GB's of the system RAM
        /// </summary>
        /// <returns></returns>
        public double GetRAM()
        {
            // Integer division truncates to whole megabytes before the GB step, e.g.
            // 17,179,869,184 bytes gives 16384 MB.
            ulong ramSize = new ComputerInfo().TotalPhysicalMemory / 1024 /*kb*/ / 1024 /*mb*/;
            // Rounds to whole GB, e.g. 16384 MB / 1024.0 gives 16; 15.6 GB would give 16.
            return Math.Round(ramSize / 1024.0, 0); //0 decimals
        }

        /// <summary>
        /// Return a Data object with the hardware information of the system
        /// </summary>
        /// <returns></returns>
        public BenchmarkHeaderData GetHeaderData()
        {
            return new BenchmarkHeaderData
            {
                Processor = GetProcessor(),
                Graphiccards = GetGraphiccards().ToArray(), //One ore more graphice cards
                Drives = GetDrives().ToArray(), //One ore more drives
                RAMSize = GetRAM(),
                SystemName = GetSystemName(),
                ProcessVersion = GetRunningProcessVersion(),
                DisplayResolution = GetDisplayResolution()
            };
        }

        /// <summary>
        /// Get the name of the system
        /// </summary>
        /// <returns>Name</returns>
        public string GetSystemName()
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name FROM Win32_ComputerSystem");
            string systemName = "";
            // If several rows come back, the last one wins; with no rows the empty string is
            // returned.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                systemName = queryObj["Name"].ToString();
            }

            //Free allocated memory
            searcher.Dispose();
            return systemName;
        }

        /// <summary>
        /// Get the procurrent processor name and speed
        /// </summary>
        /// <returns>The Processor</returns>
        public Processor GetProcessor()
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
            Processor cpu = new Processor();
            // Starts as two nulls, so with no processor rows both Ghz and Name stay null.
            string[] split = new string[2];
            // With several processors, only the last one's name and address width are kept.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                split = queryObj["Name"].ToString().Split(new string[] { "@" }, StringSplitOptions.None);
                cpu.AddressWidth = Convert.ToInt16(queryObj["AddressWidth"]);
            }

            // With no "@" in the name, the split has one element, so Ghz and Name both get the
            // whole name. Surrounding spaces are kept in both parts.
            cpu.Ghz = split.LastOrDefault(); //Split the speed from the brand and type
            cpu.Name = split.FirstOrDefault(); //Brand and type 
            //Free allocated memory
            searcher.Dispose();
            return cpu;
        }

        /// <summary>
        /// return every GPUname from the system
        /// </summary>
        /// <returns>Grpahic cards</returns>
        public List<string> GetGraphiccards()
        {
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");
            var cards = new List<string>();
            foreach (ManagementObject queryObj in searcher.Get())
            {
                cards.Add(queryObj["Caption"].ToString());
            }

            //Free allocated memory
            searcher.Dispose();
            return cards;
        }


        /// <summary>
        /// Returns every drive in the sytem with the type (SDD or HDD), Index in the system and the name
        /// </summary>
        /// <returns>Every drive</returns>
        public List<Drive> GetDrives()
        {
            return new DriveReader().GetDrives();
        }

        

        /// <summary>
        /// Returns the version of the process
        /// </summary>
        /// <returns></returns>
        public string GetRunningProcessVersion()
        {
            var proc = Process.GetCurrentProcess();
            return proc.MainModule.FileVersionInfo.FileVersion;
        }

        /// <summary>
        /// Returns the display resolution as an array of the registered screens
        /// </summary>
        /// <returns></returns>
        public string[] GetDisplayResolution()
        {
            var displays = new List<string>();
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");
            foreach (ManagementObject display in searcher.Get())
            {
                var item = display["VideoModeDescription"];
                // Controllers without a current mode report null and are skipped, so the array can
                // hold fewer entries than there are cards.
                if (item != null)
                    displays.Add(Regex.Match(item.ToString(), "^.*x?(?=x)").Value);
            }
            return displays.ToArray();
        }


        /// <summary>
        /// Returns the current RAM and CPU usage
        /// </summary>
        /// <returns></returns>
        public BenchmarkMetaData GetMetaData()
        {
            return new BenchmarkMetaData
            {
                TotalRAM = GetRAM(),
                UsedRAM = GetUsedRAM(),
                UsedCPU = GetUsedCPU()
            };
        }

        /// <summary>
        /// Get the used RAM
        /// </summary>
        /// <returns></returns>
        public double GetUsedRAM()
        {
            double ramSize = GetRAM();
            ulong freeRam = new ComputerInfo().AvailablePhysicalMemory / 1024 /*kb*/ / 1024 /*mb*/;
            // Total is rounded to whole GB but free memory is not, so the result carries that
            // rounding error. For example, 15.6 GB total rounds to 16, and with 4.0 GB free it
            // reports 12.0 GB used.
            return ramSize - (freeRam / 1024.0);
        }

        /// <summary>
        /// Get the used CPU usage (takes 0.1 sec to calculate)
        /// </summary>
        /// <returns></returns>
        public double GetUsedCPU()
        {
            // The first read only primes the counter. Its value is discarded because it has no
            // earlier sample to compare against.
            cpuUsageCounter.NextValue();
            // The interval between the two reads is the window the percentage is averaged over.
            Thread.Sleep(100);
            return cpuUsageCounter.NextValue();
        }

        /// <summary>
        /// Return the path to the desktop
        /// </summary>
        /// <returns></returns>
        public static string GetPathToDesktop()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }
    }
}
