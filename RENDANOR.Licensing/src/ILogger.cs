using System;

namespace RENDANOR.Licensing
{
    /// <summary>
    /// Logging sink of the license manager and its view.
    /// </summary>
    public interface ILogger
    {
        void Log(string message);

        void LogError(Exception ex);

        void Close();
    }
}
