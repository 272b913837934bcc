/*
 * Contract for views hosting WinForms controls, letting callers show or hide them.
 */
namespace RENDANOR.TUI.Shared.Interfaces
{
    public interface IHasWindowsFormsHost
    {
        void ShowWinFormsControls(bool flag);
    }
}
