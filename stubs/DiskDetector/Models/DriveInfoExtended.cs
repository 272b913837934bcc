// Stand-in for DiskDetector's drive model: a fixed drive and its kind.
namespace DiskDetector.Models
{
    public enum HardwareType
    {
        Unknown,
        Hdd,
        Ssd
    }

    public class DriveInfoExtended
    {
        /// <summary>
        /// Index of the physical drive (the Win32_DiskDrive Index).
        /// </summary>
        public int Id { get; set; }

        public HardwareType HardwareType { get; set; }
    }
}
