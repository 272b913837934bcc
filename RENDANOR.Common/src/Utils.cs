/*
 * Static helpers for exact date and time parsing, single-bit manipulation, key/value dictionary
 * building, placeholder expansion, digit extraction, dispatching to the WPF UI thread, bulleted
 * list text, relative paths, random numbers and zipping files. Both random helpers draw from one
 * shared Random instance. A public Stopwatch is exposed for process-wide timing. The helpers do
 * not call each other, apart from the BitTest overloads, and need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using RENDANOR.Common;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Diagnostics;

namespace RENDANOR.Common
{
    public static class Utils
    {
        private static Random rgen = new Random();
        public static Stopwatch GlobalStopWatch = new Stopwatch();

        public static void DebugPrint(string message, [CallerFilePath] string className = "unknown")
        {
            var className_ = Path.GetFileNameWithoutExtension(className);
        }


        /// <summary>
        /// Accepts a date alone or a time alone, trying each listed format in invariant culture; a
        /// string of any other shape throws FormatException.
        /// </summary>
        public static DateTime ParseDateOrTime(string dateTimeString)
        {
            return DateTime.ParseExact(dateTimeString, new[] { "dd.MM.yyyy", "dd.MM.yy", "HH:mm:ss", "HH:mm:ss.fff", "MM/dd/yyyy", "MM/dd/yy", "hh:mm:ss tt", "hh:mm:ss.fff tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Needs date and time together: a day-first date with a 24-hour time, or a month-first
        /// date with a 12-hour AM/PM time.
        /// </summary>
        public static DateTime ParseDateAndTime(string dateTimeString)
        {
            return DateTime.ParseExact(dateTimeString, new[] { "dd.MM.yyyy HH:mm:ss", "dd.MM.yy HH:mm:ss", "dd.MM.yyyy HH:mm:ss.fff", "dd.MM.yy HH:mm:ss.fff", "MM/dd/yyyy hh:mm:ss tt", "MM/dd/yy hh:mm:ss tt", "MM/dd/yyyy hh:mm:ss.fff tt", "MM/dd/yy hh:mm:ss.fff tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }


        /// <summary>
        /// Example: with pos 3 and set true, the value is ORed with 8; with set false, that bit is
        /// cleared and the other bits are left unchanged.
        /// </summary>
        public static void BitClearOrSet(ref ulong value, ushort pos, bool set)
        {
            if (set) value |= 1UL << pos;
            else value &= ~(1UL << pos);
        }

        /// <summary>
        /// Turns a mask into a bit position through a truncated log2, so 8 gives 3. A mask with
        /// several bits, such as 12, also gives 3, so only that bit is tested. Zero returns early
        /// because its log would be negative infinity.
        /// </summary>
        public static bool BitTest(ulong value, ulong bitval)
        {
            if (bitval == 0) return false;
            var pos = (ushort)Math.Log((double)bitval, 2);
            return BitTest(value, pos);
        }

        public static bool BitTest(ulong value, ushort pos)
        {
            return (value & (1UL << pos)) != 0;
        }


        /// <summary>
        /// Consecutive arguments are paired, so ("a","1","b","2") gives a→1 and b→2. No arguments
        /// returns null, an odd count throws, and a repeated key makes Add throw.
        /// </summary>
        public static Dictionary<string, string> CreateDictionary(params string[] values)
        {
            if (values.Length == 0) return null;
            if (values.Length % 2 != 0) throw new ArgumentException("Parameter count not equal.");
            Dictionary<string, string> ret = new Dictionary<string, string>();
            for (int i = 0; i < values.Length; i += 2)
            {
                ret.Add(values[i], values[i + 1]);
            }
            return ret;
        }

        public static void DebugFinalize(object o, bool dispose)
        {
        }

        /// <summary>
        /// Every {key} is replaced by its value. Any "{" that is left afterwards throws, including
        /// a literal brace that was never a placeholder.
        /// </summary>
        public static string ExpandVariables(
        string stringToExpand,
        Dictionary<string, string> variables)
        {
            foreach (var key in variables.Keys)
                stringToExpand = stringToExpand.Replace("{" + key + "}", variables[key]);

            if (stringToExpand.Contains("{"))
                throw new Exception("Not all variables inside " + stringToExpand + " where expanded.");

            return stringToExpand;
        }

        /// <summary>
        /// Only the digits are kept, so the sign and the decimal point are lost: "-1.5 kg" becomes
        /// "15", which gives 15. With no digits the empty string fails to parse and the default is
        /// returned.
        /// </summary>
        public static double ExtractNumberFromString(string s, double @default = default(double))
        {
            double ret = 0;
            if (double.TryParse(new string(s.ToCharArray().Where(c => char.IsDigit(c)).ToArray()), out ret))
            {
                return ret;
            }
            else
            {
                return @default;
            }
        }



        /// <summary>
        /// Off the UI thread, the action is queued on the dispatcher and the call returns without
        /// waiting. On the UI thread, or when no Application exists, it runs inline.
        /// </summary>
        public static void InvokeHelper(Action action)
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.InvokeAsync(action);
            }
            else
            {
                action();
            }
        }

        public static string List2String(IList<string> list, bool appendBullet = true)
        {
            string ret = String.Empty;
            foreach (var item in list)
            {
                // The bullet is added only when there are at least two items, so a single item
                // stays plain; every item ends with a newline.
                ret += ((appendBullet && list.Count() > 1) ? "● " : String.Empty) + item + Environment.NewLine;
            }
            return ret;
        }

        public static string MakeRelativePath(string fromPath, string toPath)
        {
            // The trailing separator makes Uri treat fromPath as a directory; without it,
            // MakeRelativeUri would resolve against the parent folder.
            if (!fromPath.EndsWith("\\"))
            {
                fromPath += "\\";
            }
            if (String.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (String.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) return toPath; // path can't be made relative.

            // The relative URI escapes characters such as spaces as %20; unescaping turns them
            // back into plain text.
            string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                // Uri paths use forward slashes, so file paths are converted back to the platform
                // separator.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        public static double RandDouble(int a, int b)
        {
            // NextDouble lies in [0,1), so the result lies in [a,b): with a=2, b=5 and a draw of
            // 0.5, the result is 3.5.
            return a + rgen.NextDouble() * (b - a);
        }

        public static int RandInt(int a, int b)
        {
            // The upper bound is exclusive, so RandInt(1,6) gives 1 through 5.
            return rgen.Next(a, b);
        }

        public static void Zip(IEnumerable<string> inputFiles, string zipFile, bool deleteAfter = false)
        {
            using (FileStream fsOut = File.Create(zipFile))
            using (ZipOutputStream zipStream = new ZipOutputStream(fsOut))
            {
                zipStream.SetLevel(9); // max compression
                byte[] buffer = new byte[4096];

                foreach (string file in inputFiles)
                {
                    if (File.Exists(file))
                    {
                        // Each entry is stored under its bare file name, so folder structure is
                        // not kept; input paths that don't exist are skipped.
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        // The entry is stamped with the time of zipping, not with the file's own
                        // modification time.
                        entry.DateTime = DateTime.Now;
                        zipStream.PutNextEntry(entry);
                        // FileShare.ReadWrite allows files that another process still holds open
                        // for writing to be read.
                        using (FileStream fs = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                        // A file is deleted only after its whole content has been copied and its
                        // stream has been closed.
                        if (deleteAfter)
                            File.Delete(file);
                    }
                }
                // Finish writes the archive's central directory, without which the zip cannot be
                // read.
                zipStream.Finish();
                zipStream.Close();
            }
        }
    }
}
