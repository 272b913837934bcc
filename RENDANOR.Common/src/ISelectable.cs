/*
 * A selectable contract with a change event, plus a generic variant exposing a typed item.
 */
namespace RENDANOR.Common
{

    public interface ISelectable
    {
        event System.EventHandler SelectionChanged;

        bool IsSelected { get; set; }
    }

    public interface ISelectable<T> : ISelectable
    {
        T Item { get; }
    }
}
