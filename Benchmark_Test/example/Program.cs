/*
 * Creates one BenchmarkTests, prints its hardware header fields, then reads its meta data and
 * prints total RAM, used RAM and CPU use.
 */
using System;
using System.Linq;

namespace Benchmark_Test.Example
{
    /// <summary>
    /// Prints the hardware header and the current usage of this machine.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var benchmark = new BenchmarkTests();
            var header = benchmark.GetHeaderData();
            Console.WriteLine("System name:     " + header.SystemName);
            Console.WriteLine("Process version: " + header.ProcessVersion);
            Console.WriteLine($"Processor:       {header.Processor.Name} | {header.Processor.Ghz} | {header.Processor.AddressWidth} bit");
            Console.WriteLine("Graphics cards:  " + string.Join("; ", header.Graphiccards));
            Console.WriteLine("Resolutions:     " + string.Join("; ", header.DisplayResolution));
            // Each drive prints as "[Index] Name (Type)", and drives are separated by "; "; an
            // empty drive list leaves only the label.
            Console.WriteLine("Drives:          " + string.Join("; ", header.Drives.Select(d => $"[{d.Index}] {d.Name} ({d.Type})")));
            Console.WriteLine($"RAM size:        {header.RAMSize} GB");

            var meta = benchmark.GetMetaData();
            Console.WriteLine($"Total RAM:       {meta.TotalRAM} GB");
            // The format "0.00" rounds to two decimals, so 3.456 prints as "3.46 GB".
            Console.WriteLine($"Used RAM:        {meta.UsedRAM:0.00} GB");
            // The format "0.0" keeps one decimal, so 12.34 prints as "12.3 %".
            Console.WriteLine($"Used CPU:        {meta.UsedCPU:0.0} %");
        }
    }
}
