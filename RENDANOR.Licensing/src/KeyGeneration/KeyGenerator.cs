using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace RENDANOR.Licensing.KeyGeneration
{
    /// <summary>
    /// Computes the fingerprint of this machine from its own data, with one rule per license file version.
    /// </summary>
    public static class KeyGenerator
    {
        /// <summary>
        /// Length of the short fingerprint; an activation code holds it before the 8-character license key.
        /// </summary>
        private const int ShortFingerprintLength = 8;

        /// <summary>
        /// The short, anonymized fingerprint: 8 hex characters.
        /// </summary>
        public static string GetShortFingerprint(Version version)
        {
            return Hash(version + "|" + GetFullFingerprint(version)).Substring(0, ShortFingerprintLength);
        }

        /// <summary>
        /// The full fingerprint: one anonymized hash per piece of machine data, joined by '-'.
        /// </summary>
        public static string GetFullFingerprint(Version version)
        {
            return string.Join("-", GetMachineData(version).Select(d => Hash(version + "|" + d).Substring(0, 8)));
        }

        /// <summary>
        /// The machine data each version uses.
        /// version1: computer name; version2: plus the machine ID of the OS; version3: plus processor count and OS width.
        /// </summary>
        private static IEnumerable<string> GetMachineData(Version version)
        {
            yield return Environment.MachineName.ToUpperInvariant();
            if (version == Version.version1) yield break;
            yield return GetMachineId();
            if (version == Version.version2) yield break;
            yield return Environment.ProcessorCount + "/" + (Environment.Is64BitOperatingSystem ? 64 : 32);
        }

        /// <summary>
        /// The ID the OS gives this installation: MachineGuid on Windows, /etc/machine-id elsewhere; empty if none.
        /// </summary>
        private static string GetMachineId()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
                {
                    foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                        if (File.Exists(path)) return File.ReadAllText(path).Trim();
                    return "";
                }
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    return key?.GetValue("MachineGuid")?.ToString() ?? "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string Hash(string text)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));
            }
        }
    }
}
