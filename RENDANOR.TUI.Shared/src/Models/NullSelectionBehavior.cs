/*
 * Whether a null selection applies to everything or is ignored.
 */
namespace RENDANOR.TUI.Models
{
    public enum NullSelectionBehavior
    {
        ApplyToAll,
        Ignore
    }
}
