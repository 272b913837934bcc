/*
 * Two repeated-error rules: consecutive identical errors, or a count within a window.
 */
namespace RENDANOR.TUI.Models
{
    public enum RepeatedErrorType
    {
        ConsecutiveSameError,
        CountErrorsInWindow
    }
}
