/*
 * Contract exposing a read/write integer Position for an operator view.
 */
namespace RENDANOR.TUI.Shared.Interfaces
{
    public interface IOperatorView
    {
        int Position { get; set; }

    }
}
