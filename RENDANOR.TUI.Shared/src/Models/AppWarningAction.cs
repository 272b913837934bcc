/*
 * Two-valued choice between setting and clearing an application warning.
 */
namespace RENDANOR.TUI.Models
{
    public enum AppWarningAction
    {
        Set,
        Clear
    }
}
