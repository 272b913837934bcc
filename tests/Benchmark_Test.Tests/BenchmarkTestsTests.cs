/*
 * Checks BenchmarkTests against the live machine, so the results depend on its hardware. Expected
 * values come straight from WMI queries on root\CIMV2 and from DiskDetector's fixed-drive
 * detection. One BenchmarkTests instance is built per test instance and read through its public
 * getters.
 */
using System;
using System.Linq;
using System.Management;
using DiskDetector;
using Xunit;

namespace Benchmark_Test.Tests
{
    /// <summary>
    /// The hardware header and usage figures of this machine, and the rules the library applies to what WMI answers.
    /// </summary>
    public class BenchmarkTestsTests
    {
        private readonly BenchmarkTests benchmark = new BenchmarkTests();

        /// <summary>
        /// Returns every instance of the WMI class. The rows are copied into an array before the
        /// searcher is disposed.
        /// </summary>
        private static ManagementObject[] Query(string wmiClass)
        {
            using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + wmiClass))
                return searcher.Get().Cast<ManagementObject>().ToArray();
        }

        [Fact]
        public void HeaderIsFilledFromThisMachine()
        {
            var header = benchmark.GetHeaderData();
            Assert.False(string.IsNullOrWhiteSpace(header.Processor.Name));
            Assert.NotEmpty(header.Drives);
            Assert.All(header.Drives, d => Assert.False(string.IsNullOrEmpty(d.Name)));
            Assert.Contains(header.Drives, d => d.Type == "Hdd" || d.Type == "Ssd");
            Assert.True(header.RAMSize > 0);
        }

        [Fact]
        public void ProcessorNameAndGhzAreSplitAtTheAt()
        {
            // Takes the last processor row, so on a machine with several processors GetProcessor
            // must match that row. Example: "X CPU @ 2.80GHz" gives Name "X CPU " and Ghz "
            // 2.80GHz", with the spaces kept because nothing is trimmed. A name without '@' is
            // expected in both fields.
            var name = Query("Win32_Processor").Last()["Name"].ToString();
            var processor = benchmark.GetProcessor();
            var at = name.IndexOf('@');
            Assert.Equal(at < 0 ? name : name.Substring(0, at), processor.Name);
            Assert.Equal(at < 0 ? name : name.Substring(at + 1), processor.Ghz);
        }

        [Fact]
        public void DriveTypeIsJoinedByIndex()
        {
            var fixedDrives = Detector.DetectFixedDrives(QueryType.SeekPenalty, true);
            var rows = Query("Win32_DiskDrive");
            var drives = benchmark.GetDrives();
            // Drives are paired with WMI rows by the Index text, so each drive must have exactly
            // one row with that index.
            Assert.Equal(rows.Length, drives.Count);
            foreach (var drive in drives)
            {
                var row = rows.Single(r => r["Index"].ToString() == drive.Index);
                Assert.Equal(row["Model"].ToString(), drive.Name);
                // Type is the HardwareType text of the fixed drive whose Id equals the index. It
                // is null when DiskDetector reports no such drive.
                Assert.Equal(fixedDrives.FirstOrDefault(f => f.Id.ToString() == drive.Index)?.HardwareType.ToString(), drive.Type);
            }
        }

        [Fact]
        public void UsedRamIsBelowTotal()
        {
            var meta = benchmark.GetMetaData();
            Assert.True(meta.TotalRAM > 0);
            Assert.True(meta.UsedRAM < meta.TotalRAM);
        }
    }
}
