/*
 * Hardware description of the machine, filled in once by BenchmarkTests.GetHeaderData.
 */
namespace Benchmark_Test
{
    public struct BenchmarkHeaderData
    {
        public string SystemName { get; set; }
        public string ProcessVersion { get; set; }
        public Processor Processor { get; set; }
        public string[] Graphiccards { get; set; } //supports multiple cards
        public Drive[] Drives { get; set; } //supports multiple drives
        /// <summary>
        /// Whole gigabytes, rounded to no decimals by GetRAM.
        /// </summary>
        public double RAMSize { get; set; }
        public string[] DisplayResolution { get; set; }
    }
}
