/*
 * Info, Warning and Error are 0 to 2 and Clear is -1, so the default value is Info.
 */
namespace RENDANOR.TUI.Models
{
    public enum SystemMessageType
    {
        Clear = -1,
        Info,
        Warning,
        Error
    }
}
