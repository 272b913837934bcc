/*
 * Lists the physical disks through the WMI Win32_DiskDrive class, then adds each disk's hardware
 * type from DiskDetector by matching the WMI Index against the detector's Id. GetDrives runs the
 * read step first, because the typing step needs the indexes it fills in. The typing step builds a
 * new list of copied structs.
 */
using DiskDetector;
using DiskDetector.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Benchmark_Test
{
    public class DriveReader
    {
        public List<Drive> GetDrives()
        {
            var drives = ReadDrives();
            drives = SetDriveTypes(drives);
            return drives;
        }

        private List<Drive> ReadDrives()
        {
            List<Drive> drives = new List<Drive>();
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive");
            foreach(ManagementObject queryObj in searcher.Get())
            {
                drives.Add(new Drive { Index = queryObj["Index"].ToString(), Name = queryObj["Model"].ToString() });
            }
            return drives;
        }

        private List<Drive> SetDriveTypes(List<Drive> drives)
        {
            List<Drive> alteredDrives = new List<Drive>();
            var diskDrives = Detector.DetectFixedDrives(QueryType.SeekPenalty, true);

            foreach(Drive drive in drives)
            {
                // Drive is a struct, so the foreach variable can't be changed; this copy carries
                // the new Type.
                Drive newDrive = drive;
                var diskDrive = diskDrives.Where(x => x.Id == Convert.ToInt16(drive.Index)).FirstOrDefault();
                if (diskDrive != null)
                    newDrive.Type = diskDrive.HardwareType.ToString();
                alteredDrives.Add(newDrive);
            }
            return alteredDrives;
        }
    }
}
