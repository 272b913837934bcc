using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// Idle is pinned to 0 with an explicit key; the others follow as 1 to 8.
    /// </summary>
    public enum SystemStatusValue
    {
        [LocalizedDescription(typeof(SystemStatusValue), "Idle")]
        Idle = 0,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Running,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Warning,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Error,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Startup,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Shutdown,

        [LocalizedDescription(typeof(SystemStatusValue))]
        Stopping,

        /// <summary>
        /// The engine or a test (model state) is being initialized.
        /// </summary>
        [LocalizedDescription(typeof(SystemStatusValue))]
        Initializing,

        /// <summary>
        /// Prepared and ready to test: the engine has started or a project was loaded.
        /// </summary>
        [LocalizedDescription(typeof(SystemStatusValue))]
        Ready
    }
}
