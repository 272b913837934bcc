using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NLog;

namespace RENDANOR.TUI.Shared.Services.CommandService
{
    /// <summary>
    /// The application's command registry. Ids are unique (Add throws on a duplicate); Get and the
    /// indexer return null for an unknown id; Remove ignores unknown ids and also takes the command
    /// off the toolbar, the key bindings and every menu. A menu may list ids that are registered
    /// later (they show up then) and the pseudo id "MENU_SEPARATOR". Menus, menu entries and the
    /// toolbar are ordered by Position, equal positions in the order they were added; a separator
    /// takes the position of the entry before it.
    /// </summary>
    [Export(typeof(ICommandRegistry))]
    public class CommandRegistry : ICommandRegistry
    {
        private readonly Logger logger = LogManager.GetLogger("Application");

        private readonly Dictionary<string, IUiCommand> commandsById = new Dictionary<string, IUiCommand>();
        private readonly ObservableCollection<IUiCommand> commands = new ObservableCollection<IUiCommand>();
        private readonly ObservableCollection<IUiCommand> toolBarCommands = new ObservableCollection<IUiCommand>();
        private readonly ObservableCollection<MenuItem> menuCommands = new ObservableCollection<MenuItem>();
        private readonly ObservableCollection<InputBinding> inputBindings = new ObservableCollection<InputBinding>();
        private readonly Dictionary<string, InputBinding> inputBindingsById = new Dictionary<string, InputBinding>();

        /// <summary>
        /// Every menu and submenu by id, with its entries in the order they were added.
        /// </summary>
        private readonly Dictionary<string, MenuItem> menusById = new Dictionary<string, MenuItem>();
        private readonly Dictionary<string, List<MenuItem>> menuEntries = new Dictionary<string, List<MenuItem>>();

        public CommandRegistry()
        {
            Commands = new ReadOnlyObservableCollection<IUiCommand>(commands);
            ToolBarCommands = new ReadOnlyObservableCollection<IUiCommand>(toolBarCommands);
            MenuCommands = new ReadOnlyObservableCollection<MenuItem>(menuCommands);
            InputBindings = new ReadOnlyObservableCollection<InputBinding>(inputBindings);
        }

        public ReadOnlyObservableCollection<IUiCommand> Commands { get; }

        public ReadOnlyObservableCollection<IUiCommand> ToolBarCommands { get; }

        public ReadOnlyObservableCollection<MenuItem> MenuCommands { get; }

        public ReadOnlyObservableCollection<InputBinding> InputBindings { get; }

        public IUiCommand this[string commandID] => Get(commandID);

        public IUiCommand Get(string commandID)
        {
            if (commandID != null && commandsById.TryGetValue(commandID, out var cmd))
                return cmd;

            logger.Debug("Command '{0}' is not registered", commandID);
            return null;
        }

        public bool Exists(string commandID) => commandID != null && commandsById.ContainsKey(commandID);

        public void Add(IUiCommand command, bool addToToolbar = false)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            if (commandsById.ContainsKey(command.ID))
                throw new ArgumentException($"A command with id '{command.ID}' is already registered", nameof(command));

            commandsById.Add(command.ID, command);
            commands.Add(command);

            if (command.KeyGestureKey != Key.None && command.Command != null)
            {
                InputBinding binding = null;
                try
                {
                    binding = CreateInputBinding(command);
                }
                catch (Exception e)
                {
                    // e.g. a gesture WPF does not accept, or no WPF at all (logic tests under Mono)
                    logger.Warn(e, "No key binding for command '{0}' ({1})", command.ID, command.KeyGestureText);
                }

                if (binding != null)
                {
                    inputBindingsById[command.ID] = binding;
                    inputBindings.Add(binding);
                }
            }

            if (addToToolbar)
                AddToToolbar(command.ID);

            RefreshMenusListing(command.ID);
        }

        public void Add(IList<IUiCommand> commands)
        {
            foreach (var cmd in commands)
                Add(cmd);
        }

        public void Remove(string commandID)
        {
            if (!Exists(commandID))
                return;

            var cmd = commandsById[commandID];
            commandsById.Remove(commandID);
            commands.Remove(cmd);
            toolBarCommands.Remove(cmd);

            if (inputBindingsById.TryGetValue(commandID, out var binding))
            {
                inputBindingsById.Remove(commandID);
                inputBindings.Remove(binding);
            }

            foreach (var menu in menuEntries)
            {
                if (menu.Value.RemoveAll(e => e.ID == commandID) > 0)
                    RefreshMenu(menu.Key);
            }
        }

        public void AddToToolbar(string commandID)
        {
            var cmd = Get(commandID);
            if (cmd == null)
            {
                logger.Warn("Cannot add unknown command '{0}' to the toolbar", commandID);
                return;
            }

            if (toolBarCommands.Contains(cmd))
                return;

            // after every command with the same or a lower position
            int index = toolBarCommands.TakeWhile(c => c.Position <= cmd.Position).Count();
            toolBarCommands.Insert(index, cmd);
        }

        public void AddToToolbar(IList<string> commandIDs)
        {
            foreach (var id in commandIDs)
                AddToToolbar(id);
        }

        public void AddMenu(string menuID, string displayText, int position = CommandPosition.DEFAULT)
        {
            var menu = NewMenu(menuID, displayText, position);
            if (menu == null)
                return;

            int index = menuCommands.TakeWhile(m => m.Position <= position).Count();
            menuCommands.Insert(index, menu);
        }

        public void AddSubMenu(string parentID, string menuID, string displayText, int position = CommandPosition.DEFAULT)
        {
            if (!menusById.ContainsKey(parentID))
                throw new ArgumentException($"Menu '{parentID}' does not exist", nameof(parentID));

            var menu = NewMenu(menuID, displayText, position);
            if (menu == null)
                return;

            menuEntries[parentID].Add(menu);
            RefreshMenu(parentID);
        }

        /// <summary>
        /// Registers a new menu with no entries; null when a menu of that id already exists.
        /// </summary>
        private MenuItem NewMenu(string menuID, string displayText, int position)
        {
            if (menusById.ContainsKey(menuID))
            {
                logger.Debug("Menu '{0}' already exists", menuID);
                return null;
            }

            var menu = new MenuItem(menuID, displayText, position);
            menusById.Add(menuID, menu);
            menuEntries.Add(menuID, new List<MenuItem>());
            return menu;
        }

        public void AddCommandsToMenu(string menuID, params string[] commandIDs)
        {
            if (menuID == null || !menusById.ContainsKey(menuID))
                throw new ArgumentException($"Menu '{menuID}' does not exist", nameof(menuID));

            var entries = menuEntries[menuID];
            foreach (var id in commandIDs ?? new string[0])
            {
                if (id == MenuItem.SEPARATOR_ID)
                {
                    entries.Add(new MenuItem(id, string.Empty, CommandPosition.DEFAULT, true));
                }
                else if (!string.IsNullOrEmpty(id) && !entries.Any(e => e.ID == id))
                {
                    entries.Add(new MenuItem(id, id));
                }
            }

            RefreshMenu(menuID);
        }

        public void Clear()
        {
            commandsById.Clear();
            commands.Clear();
            toolBarCommands.Clear();
            inputBindingsById.Clear();
            inputBindings.Clear();
            menusById.Clear();
            menuEntries.Clear();
            menuCommands.Clear();
        }

        public void UpdateCanExecute()
        {
            foreach (var cmd in commands)
                cmd.RaiseCommandCanExecuteChanged();
        }

        /// <summary>
        /// Rebuilds the menus that list the given command id.
        /// </summary>
        private void RefreshMenusListing(string commandID)
        {
            foreach (var menu in menuEntries.Where(m => m.Value.Any(e => e.ID == commandID)).Select(m => m.Key).ToList())
                RefreshMenu(menu);
        }

        private void RefreshMenu(string menuID)
        {
            var visible = new List<KeyValuePair<int, MenuItem>>();
            int lastPosition = CommandPosition.DEFAULT;
            foreach (var entry in menuEntries[menuID])
            {
                if (entry.IsSeparator)
                {
                    visible.Add(new KeyValuePair<int, MenuItem>(lastPosition, entry));
                    continue;
                }

                if (menusById.ContainsKey(entry.ID))
                {
                    lastPosition = entry.Position;
                    visible.Add(new KeyValuePair<int, MenuItem>(lastPosition, entry));
                    continue;
                }

                var cmd = Get(entry.ID);
                entry.Command = cmd;
                lastPosition = cmd?.Position ?? CommandPosition.DEFAULT;
                if (cmd != null)
                    visible.Add(new KeyValuePair<int, MenuItem>(lastPosition, entry));
            }

            var items = menusById[menuID].Items;
            items.Clear();
            // OrderBy is stable: equal positions keep the order they were added in
            foreach (var item in visible.OrderBy(v => v.Key).Select(v => v.Value))
                items.Add(item);
        }

        /// <summary>
        /// The WPF key binding of a command (only called for commands with a key gesture; kept out of
        /// Add so that only this method needs WPF).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static InputBinding CreateInputBinding(IUiCommand command)
        {
            return new KeyBinding(command.Command, command.KeyGestureKey, command.KeyGestureModifier);
        }
    }
}
