/*
 * Declares a registry of UI commands keyed by string ID. It exposes read-only observable views of
 * all commands, toolbar commands, menu items and input bindings for views to bind to. The toolbar
 * and menu methods take command IDs rather than command objects.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
  public interface ICommandRegistry
  {

    ReadOnlyObservableCollection<IUiCommand> Commands { get; }
    ReadOnlyObservableCollection<IUiCommand> ToolBarCommands { get; }
    ReadOnlyObservableCollection<MenuItem> MenuCommands { get; }
    ReadOnlyObservableCollection<InputBinding> InputBindings { get; }
    /// <summary>
    /// The indexer and Get both look a command up by its ID; Exists tests for an ID.
    /// </summary>
    IUiCommand this[string commandID] { get; }
    IUiCommand Get(string commandID);
    bool Exists(string commandID);
    void Add(IUiCommand command, bool addToToolbar = false);
    void Add(System.Collections.Generic.IList<IUiCommand> commands);
    void Remove(string commandID);
    void AddToToolbar(string commandID);
    void AddToToolbar(System.Collections.Generic.IList<string> commandIDs);
    /// <summary>
    /// The default position is CommandPosition.DEFAULT (int.MaxValue / 2). It sits far above
    /// typical explicit positions and still leaves room for larger values.
    /// </summary>
    void AddMenu(string menuID, string displayText, int position = CommandPosition.DEFAULT);
    void AddSubMenu(string parentID, string menuID, string displayText, int position = CommandPosition.DEFAULT);
    /// <summary>
    /// The params array lets one call attach any number of command IDs to a menu.
    /// </summary>
    void AddCommandsToMenu(string menuID, params string[] commandIDs);
    void Clear();
    void UpdateCanExecute();
  }
}
