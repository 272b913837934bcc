using System;
using System.Collections.Generic;
using System.IO;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Named plain-text log files shared by the whole process. Logging to a name that has no file
    /// does nothing.
    /// </summary>
    public class SimpleFileLogger
    {
        private static readonly SimpleFileLogger instance = new SimpleFileLogger();
        private readonly Dictionary<string, string> files = new Dictionary<string, string>();
        private readonly object sync = new object();

        public static SimpleFileLogger Instance
        {
            get { return instance; }
        }

        private SimpleFileLogger()
        {
        }

        /// <summary>
        /// Registers a log file under name; without append an existing file is emptied.
        /// </summary>
        public void CreateLogger(string name, string path, bool append)
        {
            lock (sync)
            {
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!append)
                {
                    File.WriteAllText(path, string.Empty);
                }
                files[name] = path;
            }
        }

        public void Log(string name, string message)
        {
            lock (sync)
            {
                if (name == null || !files.TryGetValue(name, out var path))
                {
                    return;
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }

        public void RemoveLogger(string name)
        {
            lock (sync)
            {
                if (name != null)
                {
                    files.Remove(name);
                }
            }
        }
    }
}
