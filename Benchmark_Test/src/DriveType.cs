/*
 * Disk kinds with fixed numeric values: unspecified, HDD, SSD and SCM.
 */
namespace Benchmark_Test
{
    public enum DriveType
    {
        Unspecified = 1,
        HDD = 3,
        SSD = 4,
        SCM = 5
    }
}
