using System;
using System.IO;
using System.Threading;

namespace RENDANOR.Licensing
{
    public class SimpleFileLogger : ILogger
    {
        /// <summary>
        /// Just a name
        /// </summary>
        public string LogName { get; set; }

        /// <summary>
        /// Full path of the logfile
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// Sets whether log entries will be appended to a previous log file, or if it gets overwritten.
        /// </summary>
        private bool Append { get; set; }

        /// <summary>
        /// Instantiates a new instance of SimpleFileLogger.
        /// </summary>
        /// <param name="logName">name of the logfile. File name will then be [logName].log</param>
        public SimpleFileLogger(string logName)
        {
            this.LogName = logName;
            this.LogPath = logName + ".log";
            this.Append = true;
        }

        /// <summary>
        /// Instantiates a new instance of SimpleFileLogger.
        /// </summary>
        /// <param name="logName">name of the logfile. File name will then be [logName].log</param>
        /// <param name="append">whether file gets appended (true) or overwritten (false)</param>
        public SimpleFileLogger(string logName, bool append = false)
        {
            var licensingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"RENDANOR\Licensing\");
            if (!Directory.Exists(licensingDir))
            {
                Directory.CreateDirectory(licensingDir);
            }
            this.LogName = logName;
            this.LogPath = Path.Combine(licensingDir, logName+".log");
            this.Append = append;
        }

        /// <summary>
        /// Accepts string messages and relays them to a logging system.
        /// </summary>
        public void Log(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            try
            {
                WriteToLogFile(message);
            }
            catch (IOException)
            {
                Thread.Sleep(50);
                try
                {
                    WriteToLogFile(message);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        public void LogError(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            var message = ex.ToString();

            if (ex.InnerException != null)
            {
                message += ex.InnerException.ToString();
            }

            this.Log(message);
        }

        /// <summary>
        /// Closes the logger.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Appends a line to the logfile, beginning with a date and time.
        /// </summary>
        /// <param name="text">string that will be appended</param>
        private void WriteToLogFile(string text)
        {
            DateTime now = DateTime.Now;
            var message = now.ToShortDateString() + " " + now.ToLongTimeString() + ": " + text + Environment.NewLine;

            if (this.Append)
            {
                File.AppendAllText(this.LogPath, message);
            }
            else
            {
                File.WriteAllText(this.LogPath, message);
            }
        }
    }
}
