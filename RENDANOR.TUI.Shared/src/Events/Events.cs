using System;
using Prism.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Interfaces;

namespace RENDANOR.TUI.Events
{
    /// <summary>
    /// Published by the bootstrapper once every module is initialized; the payload is not used.
    /// </summary>
    public class AllModulesReadyEvent : PubSubEvent<string> { }

    /// <summary>
    /// Published by the user manager on login, logout and user change; User is null when logged out.
    /// </summary>
    public class CurrentUserChangedEvent : PubSubEvent<UserChangedEventArgs> { }

    public class UserChangedEventArgs : EventArgs
    {
        public IUser User { get; set; }
    }

    public class SystemStatusChangedEvent : PubSubEvent<SystemStatusChangedEventArgs> { }

    public class SystemStatusMessageEvent : PubSubEvent<NewSystemStatusMessageEventArgs> { }

    public class SystemEnVarUpdateEvent : PubSubEvent<EnvVarUpdateEventArgs> { }

    public class ApplicationWarningEvent : PubSubEvent<ApplicationWarningEventArgs> { }

    /// <summary>
    /// Asks every listener to reset its error state (status message flag, repeated error flags).
    /// </summary>
    public class ClearErrorsEvent : PubSubEvent<EventArgs> { }

    /// <summary>
    /// Repeated-error alert: Count errors were seen; a Count of 0 clears the alert.
    /// </summary>
    public class ErrorDetectionAlertEvent : PubSubEvent<ErrorDetectionAlertEventArgs> { }

    public class ErrorDetectionAlertEventArgs : EventArgs
    {
        public int Count { get; set; }
        public string Message { get; set; }
        public ExecutionResult Result { get; set; }
    }
}
