using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// Idle is pinned to 0 with an explicit key; the others follow as 1 to 6.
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
        Stopping
    }
}
