using System;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// EventArgs for system status events
    /// </summary>
    public class SystemStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the new status value to handlers of system status events.
        /// </summary>
        public SystemStatusValue StatusValue;
    }

    /// <summary>
    /// EventArgs for structured message
    /// </summary>
    public class NewSystemStatusMessageEventArgs : EventArgs
    {
        public SystemStatusMessage Msg;
    }

    public class ApplicationWarningEventArgs : EventArgs
    {
        public ApplicationWarning AppWarning;
        /// <summary>
        /// The warning travels together with the action to take for it.
        /// </summary>
        public AppWarningAction Action;
    }

}
