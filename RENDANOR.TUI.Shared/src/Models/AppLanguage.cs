/*
 * Three language codes, with lowercase member names matching the codes themselves.
 */
namespace RENDANOR.TUI.Models
{
    public enum AppLanguage
    {
        en, de, cs
    }
}
