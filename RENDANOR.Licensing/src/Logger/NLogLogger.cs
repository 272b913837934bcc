using System;

namespace RENDANOR.Licensing.Logger
{
    /// <summary>
    /// Relays the license log to the NLog logger of the given name.
    /// </summary>
    public class NLogLogger : ILogger
    {
        private readonly NLog.Logger _logger;

        public NLogLogger(string name)
        {
            _logger = NLog.LogManager.GetLogger(name);
        }

        public void Log(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            _logger.Info(message);
        }

        public void LogError(Exception ex)
        {
            if (ex == null) return;
            _logger.Error(ex, ex.Message);
        }

        public void Close()
        {
            NLog.LogManager.Flush();
        }
    }
}
