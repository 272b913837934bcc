// Stand-in for the WMI provider: the rows of the Win32 classes, read from /proc, /sys and the host name.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static class MachineData
    {
        /// <summary>
        /// The rows of a Win32 class. A class this machine has no data for gives no rows.
        /// </summary>
        public static IEnumerable<Dictionary<string, object>> Rows(string wmiClass)
        {
            switch (wmiClass.ToLowerInvariant())
            {
                case "win32_computersystem": return new[] { new Dictionary<string, object> { { "Name", Environment.MachineName } } };
                case "win32_processor": return Processors();
                case "win32_videocontroller": return VideoControllers();
                case "win32_diskdrive": return DiskDrives();
                default: throw new NotSupportedException("Class not answered here: " + wmiClass);
            }
        }

        /// <summary>
        /// One row per physical processor (physical id) of /proc/cpuinfo.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> Processors()
        {
            var path = "/proc/cpuinfo";
            if (!File.Exists(path)) return Enumerable.Empty<Dictionary<string, object>>();
            var cores = File.ReadAllText(path).Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(block => block.Split('\n').Select(l => l.Split(new[] { ':' }, 2)).Where(kv => kv.Length == 2)
                    .GroupBy(kv => kv[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim()))
                .Where(core => core.Count > 0);
            return cores.GroupBy(core => Value(core, "physical id") ?? "0").Select(socket => new Dictionary<string, object>
            {
                { "Name", Value(socket.First(), "model name") },
                { "AddressWidth", (ushort)(Environment.Is64BitOperatingSystem ? 64 : 32) }
            }).ToList();
        }

        /// <summary>
        /// One row per DRM card of /sys/class/drm. Caption: driver and PCI vendor:device.
        /// VideoModeDescription: the first mode of a connected output with the colours of the frame buffer, else null.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> VideoControllers()
        {
            var drm = "/sys/class/drm";
            if (!Directory.Exists(drm)) return Enumerable.Empty<Dictionary<string, object>>();
            var bitsPerPixel = Read("/sys/class/graphics/fb0/bits_per_pixel");
            return Directory.GetFileSystemEntries(drm).Select(Path.GetFileName)
                .Where(n => n.StartsWith("card") && !n.Contains("-")).OrderBy(n => n, StringComparer.Ordinal)
                .Select(card =>
                {
                    var device = Path.Combine(drm, card, "device");
                    var ids = (Read(Path.Combine(device, "vendor")) + ":" + Read(Path.Combine(device, "device"))).Replace("0x", "");
                    var mode = Directory.GetFileSystemEntries(drm, card + "-*").OrderBy(o => o, StringComparer.Ordinal)
                        .Where(o => Read(Path.Combine(o, "status")) == "connected")
                        .Select(o => Read(Path.Combine(o, "modes"))?.Split('\n')[0]).FirstOrDefault(m => !string.IsNullOrEmpty(m));
                    var size = mode?.Split('x');
                    object description = null;
                    if (size != null && size.Length == 2 && int.TryParse(bitsPerPixel, out int bpp))
                        description = $"{size[0]} x {size[1]} x {(ulong)Math.Pow(2, bpp)} colors";
                    return new Dictionary<string, object>
                    {
                        { "Caption", $"{UeventValue(device, "DRIVER") ?? card} ({ids})" },
                        { "VideoModeDescription", description }
                    };
                }).ToList();
        }

        /// <summary>
        /// One row per physical disk of /sys/block in name order; the Index is the position, as the DiskDetector
        /// stand-in numbers the same disks. Model: the device's model, else its driver.
        /// </summary>
        private static IEnumerable<Dictionary<string, object>> DiskDrives()
        {
            var block = "/sys/block";
            if (!Directory.Exists(block)) return Enumerable.Empty<Dictionary<string, object>>();
            var disks = Directory.GetFileSystemEntries(block)
                .Where(d => Directory.Exists(Path.Combine(d, "device")) && !Path.GetFileName(d).StartsWith("sr"))
                .OrderBy(d => d, StringComparer.Ordinal).ToList();
            return disks.Select((d, i) => new Dictionary<string, object>
            {
                { "Index", (uint)i },
                { "Model", Read(Path.Combine(d, "device", "model")) ?? UeventValue(Path.Combine(d, "device"), "DRIVER") }
            }).ToList();
        }

        private static string Value(Dictionary<string, string> values, string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// A KEY=value line of the device's uevent file.
        /// </summary>
        private static string UeventValue(string device, string key)
        {
            return Read(Path.Combine(device, "uevent"))?.Split('\n').Where(l => l.StartsWith(key + "="))
                .Select(l => l.Substring(key.Length + 1)).FirstOrDefault();
        }

        /// <summary>
        /// The trimmed text of a file, or null where it does not exist or is empty.
        /// </summary>
        private static string Read(string path)
        {
            try
            {
                var text = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
                return text.Length > 0 ? text : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
