/*
 * Unrelated static helpers for strings, files, paths, hashing, random numbers and launching report
 * files. They share no state beyond one static Random and one public Stopwatch, and need no call
 * order. Bad input mostly throws, but some methods return null, an empty string or a default value
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using RENDANOR.TUI.Shared.Properties;
using NLog;

namespace RENDANOR.TUI.Shared.Common
{
    public static class Utils
    {
        private static Random rgen = new Random(); // Random number Generator
        /// <summary>
        /// Public and not started here; callers start, stop and reset it.
        /// </summary>
        public static Stopwatch GlobalStopWatch = new Stopwatch();

        public static string List2String(IList<string> list, bool appendBullet = true)
        {
            string s = "";
            foreach (var i in list)
            {
                // Bullets appear only when the list has more than one item, and every item, the
                // last included, ends with a newline: ["a","b"] gives "● a\n● b\n", ["a"] gives
                // "a\n", and an empty list gives "".
                s += (appendBullet && (list.Count() > 1) ? "● " : "") + i + Environment.NewLine;
            }

            return s;
        }

        public static void Zip(IEnumerable<string> inputFiles, string zipFilePath, bool deleteAfter = false)
        {
            // FileMode.Create overwrites an existing zip. Entries use only file names, so inputs
            // with the same name from different folders collide. With deleteAfter, each source is
            // deleted right after it is added.
            using (var zipToCreate = new FileStream(zipFilePath, FileMode.Create))
            {
                using (var archive = new ZipArchive(zipToCreate, ZipArchiveMode.Create))
                {
                    foreach (string file in inputFiles)
                    {
                        archive.CreateEntryFromFile(file, Path.GetFileName(file));
                        if (deleteAfter)
                            File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// No arguments returns null, not an empty dictionary. An odd count throws, and a repeated
        /// key throws from Add. For example ("a","1","b","2") gives {a:1, b:2}.
        /// </summary>
        public static Dictionary<string, string> CreateDictionary(params string[] values)
        {
            if (values.Length == 0) return null;

            if ((values.Length % 2) != 0)
                throw new ArgumentException("Parameter count not equal.");

            var dict = new Dictionary<string, string>();
            for (var i = 0; i < values.Length; i += 2)
                dict.Add(values[i], values[i + 1]);

            return dict;
        }

        /// <summary>
        /// Replaces each "{key}" with its value and then throws if any '{' remains, whether from an
        /// unknown placeholder or a literal brace. For example "{x}/y" with x=1 gives "1/y".
        /// </summary>
        public static string ExpandVariables(string stringToExpand, Dictionary<string, string> variables)
        {
            foreach (string key in variables.Keys)
            {
                stringToExpand = stringToExpand.Replace("{" + key + "}", variables[key]);
            }
            if (stringToExpand.Contains('{'))
                throw new Exception(String.Format("Not all variables inside {0} where expanded.", stringToExpand));

            return stringToExpand;
        }

        public static double ExtractNumberFromString(string s, double @default = 0.0)
        {
            var d = 0.0;
            // Keeps only digit characters, so signs and decimal points vanish: "-3.5V" parses as
            // 35. A string without digits yields the default.
            if (double.TryParse(new string(s.ToCharArray().Where(char.IsDigit).ToArray()), out d)) return d;
            return @default;
        }

        public static double RandDouble(int a, int b)
        {
            // Return a random double in the range [a, b)
            return a + rgen.NextDouble() * (b - a);
        }

        /// <summary>
        /// Random.Next returns a when a equals b and throws when a is greater than b.
        /// </summary>
        public static int RandInt(int a, int b)
        {
            // Return a random integer in the range [a, b)
            return rgen.Next(a, b);
        }

        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            // Both paths must be absolute or Uri throws. A fromPath without a trailing separator
            // counts as a file: C:\a\b to C:\a\c\d.txt gives c\d.txt, while C:\a\b\ gives
            // ..\c\d.txt.
            var fromUri = new Uri(fromPath);
            var toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) return toPath; // path can't be made relative.

            string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());

            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// Null or empty input gives "". ASCII encoding turns non-ASCII characters into '?', so
        /// such strings can share a hash. Output is 32 uppercase hex characters.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(input));

                // Create a new Stringbuilder to collect the bytes and create a string.
                var sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data and format each one as a hexadecimal string.
                for (var i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("X2"));
                }

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }
        }

        public static void OpenReportFile(object parameter, string reportViewerPath, Logger logger)
        {
            // A parameter that is not a string becomes null, fails File.Exists, and is only
            // logged.
            var reportPath = parameter as string;
            if (!File.Exists(reportPath))
            {
                logger.Info($"OpenReportFile: File not found: '{reportPath}'");
                return;
            }

            if (string.IsNullOrEmpty(reportViewerPath))
            {
                try
                {
                    logger.Debug($"Opening report file '{reportPath}' using associated process (report viewer not defined)");
                    Process.Start(reportPath);
                }
                catch (Exception ex)
                {
                    // Only this message prefix is converted to a CustomException with the
                    // localized text; every other failure is rethrown unchanged.
                    if (ex.Message.StartsWith("No application is associated"))
                    {
                        throw new CustomException(Resources.ERROR_NO_DEFAULT_APP, ex, true);
                    }

                    throw;
                }
            }
            else
            {
                logger.Debug($"Opening report file '{reportPath}' using viewer '{reportViewerPath}'");
                // The path is wrapped in quotes so that spaces keep it a single argument for the
                // viewer.
                Process.Start(reportViewerPath, $"\"{reportPath}\"");
            }
        }
    }
}
