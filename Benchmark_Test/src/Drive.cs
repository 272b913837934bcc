/*
 * One physical disk; Type stays null when DiskDetector reports no matching disk.
 */
namespace Benchmark_Test
{
    public struct Drive
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Index { get; set; }
    }
}
