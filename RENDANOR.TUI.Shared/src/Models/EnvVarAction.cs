/*
 * Two lowercase actions, update and delete, for an environment variable entry.
 */
namespace RENDANOR.TUI.Models
{
    public enum EnvVarAction
    {
        update,
        delete
    }
}
