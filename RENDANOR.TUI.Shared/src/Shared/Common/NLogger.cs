/*
 * Maps Prism log categories onto NLog levels: Debug stays Debug, Exception becomes Error, Warn
 * stays Warn, and every other category, Info included, becomes Info. The priority argument plays
 * no part in where or how a message is written.
 */
using NLog;
using Prism.Logging;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// Prism logger facade that writes to the NLog logger of the given name.
    /// </summary>
    public class NLogger : ILoggerFacade
    {
        private readonly Logger logger;

        public NLogger(string loggerName)
        {
            // The named logger is looked up once per instance, so every Log call on this facade
            // writes to that same NLog logger.
            logger = LogManager.GetLogger(loggerName);
        }

        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Debug:
                    logger.Debug(message);
                    break;
                case Category.Exception:
                    logger.Error(message);
                    break;
                case Category.Warn:
                    logger.Warn(message);
                    break;
                default:
                    logger.Info(message);
                    break;
            }
        }
    }
}
