// Stand-in for DiskDetector's Detector: finds this machine's fixed drives and their kind in /sys/block.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DiskDetector.Models;

namespace DiskDetector
{
    /// <summary>
    /// How the kind of a drive is found. On Linux the kernel's queue/rotational flag answers the seek penalty question.
    /// </summary>
    public enum QueryType
    {
        SeekPenalty
    }

    public static class Detector
    {
        private const string BlockPath = "/sys/block";

        /// <summary>
        /// The fixed (not removable) drives of this machine. The Id of a drive is its index among the physical
        /// disks of /sys/block in name order, the index the Win32_DiskDrive stand-in gives the same disk.
        /// </summary>
        /// <param name="queryType">how the kind of the drive is found</param>
        /// <param name="throwOnError">true: a drive that cannot be read throws; false: it is left out</param>
        public static List<DriveInfoExtended> DetectFixedDrives(QueryType queryType, bool throwOnError)
        {
            var drives = new List<DriveInfoExtended>();
            var disks = PhysicalDisks();
            for (int id = 0; id < disks.Count; id++)
            {
                try
                {
                    if (ReadFlag(disks[id], "removable") == true) continue;
                    var rotational = ReadFlag(disks[id], "queue/rotational");
                    drives.Add(new DriveInfoExtended
                    {
                        Id = id,
                        HardwareType = rotational == null ? HardwareType.Unknown : rotational.Value ? HardwareType.Hdd : HardwareType.Ssd
                    });
                }
                catch (Exception) when (!throwOnError)
                {
                }
            }
            return drives;
        }

        /// <summary>
        /// Block devices backed by a device (no loop, ram, zram or device-mapper disks) that are no optical drive, in name order.
        /// </summary>
        private static List<string> PhysicalDisks()
        {
            if (!Directory.Exists(BlockPath)) return new List<string>();
            return Directory.GetFileSystemEntries(BlockPath)
                .Where(d => Directory.Exists(Path.Combine(d, "device")) && !Path.GetFileName(d).StartsWith("sr"))
                .OrderBy(d => d, StringComparer.Ordinal)
                .ToList();
        }

        private static bool? ReadFlag(string disk, string file)
        {
            var path = Path.Combine(disk, file);
            if (!File.Exists(path)) return null;
            return File.ReadAllText(path).Trim() == "1";
        }
    }
}
