using System;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// The TUI's name for RENDANOR.Common.CustomException (same constructors and ShowUiMessage).
    /// </summary>
    public class CustomException : RENDANOR.Common.CustomException
    {
        public CustomException(string message, bool showUiMessage = true)
            : base(message, showUiMessage)
        {
        }

        public CustomException(string message, Exception innerException, bool showUiMessage = true)
            : base(message, innerException, showUiMessage)
        {
        }
    }

    /// <summary>
    /// An exception the error service shows as a warning instead of an error.
    /// </summary>
    public class CustomWarning : CustomException
    {
        public CustomWarning(string message)
            : base(message, true)
        {
        }
    }
}
