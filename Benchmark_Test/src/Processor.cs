/*
 * CPU description from GetProcessor, with the name and speed split at '@'.
 */
namespace Benchmark_Test
{
    public struct Processor
    {
        public string Name { get; set; }
        public string Ghz { get; set; }
        public int AddressWidth { get; set; }
    }
}
