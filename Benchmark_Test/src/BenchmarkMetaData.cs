/*
 * Memory in gigabytes and CPU load, sampled by GetMetaData.
 */
namespace Benchmark_Test
{
    public struct BenchmarkMetaData
    {
        public double TotalRAM { get; set; }
        public double UsedRAM { get; set; }
        public double UsedCPU { get; set; }
    }
}
