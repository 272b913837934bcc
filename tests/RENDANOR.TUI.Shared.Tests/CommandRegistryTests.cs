/*
 * Exercises CommandRegistry on its own, with a fresh registry for each test from the field
 * initializer. The tests cover menu order by position, commands placed into menus by ID before
 * they are registered, separators, the toolbar, rejected duplicates, removal and registering
 * again, key gesture parsing, unknown IDs and submenus.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using RENDANOR.TUI.Shared.Services.CommandService;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    /// <summary>
    /// The registry as the main view model, the test controller and the modules fill it (commands
    /// added here have no key gesture: a key binding is a WPF object).
    /// </summary>
    public class CommandRegistryTests
    {
        private readonly CommandRegistry registry = new CommandRegistry();

        /// <summary>
        /// Builds a command whose label is the lowercased ID and whose action does nothing. The
        /// position defaults to CommandPosition.DEFAULT.
        /// </summary>
        private static UiCommand Cmd(string id, int position = CommandPosition.DEFAULT) =>
            new UiCommand(id, id.ToLowerInvariant(), new DelegateCommand(() => { }), null, null, position);

        /// <summary>
        /// Lists a menu's item IDs, with "--" for each separator.
        /// </summary>
        private string[] Menu(string menuId) =>
            registry.MenuCommands.Single(m => m.ID == menuId).Items.Select(i => i.IsSeparator ? "--" : i.ID).ToArray();

        [Fact]
        public void FileMenu_ListsCommandsByPosition_WithSeparatorsAndLateRegistrations()
        {
            registry.AddMenu("VIEW_MENU", "View");
            // Position 0 puts FILE_MENU before VIEW_MENU even though it is added second, as
            // asserted below.
            registry.AddMenu("FILE_MENU", "File", 0);
            registry.Add(Cmd("MAIN_OPEN_PROJECT"));
            registry.Add(Cmd("MAIN_CLOSE_PROJECT"));
            registry.Add(Cmd("MAIN_EXIT_APPLICATION", CommandPosition.BOTTOM));
            // MAIN_OPEN_PRJ_MAN is named here but not registered, so it does not appear in the
            // menu until it is added.
            registry.AddCommandsToMenu("FILE_MENU", "MAIN_OPEN_PROJECT", "MAIN_CLOSE_PROJECT", "MAIN_OPEN_PRJ_MAN", "MENU_SEPARATOR", "MAIN_EXIT_APPLICATION");

            // the test controller adds its commands later
            registry.AddCommandsToMenu("FILE_MENU", "TC_LOGIN", "TC_LOGOUT");
            registry.Add(Cmd("TC_LOGIN"));
            registry.Add(Cmd("TC_LOGOUT"));

            Assert.Equal(new[] { "FILE_MENU", "VIEW_MENU" }, registry.MenuCommands.Select(m => m.ID).ToArray());
            // The BOTTOM position keeps MAIN_EXIT_APPLICATION last, after the login commands added
            // later.
            Assert.Equal(new[] { "MAIN_OPEN_PROJECT", "MAIN_CLOSE_PROJECT", "--", "TC_LOGIN", "TC_LOGOUT", "MAIN_EXIT_APPLICATION" }, Menu("FILE_MENU"));

            // an id registered later (never registered here: MAIN_OPEN_PRJ_MAN) shows up in its place
            registry.Add(Cmd("MAIN_OPEN_PRJ_MAN"));
            // Index 2 is its place in the original ID list, between MAIN_CLOSE_PROJECT and the
            // separator.
            Assert.Equal("MAIN_OPEN_PRJ_MAN", Menu("FILE_MENU")[2]);
            // The menu item holds the same command instance the registry's indexer returns.
            Assert.Same(registry["TC_LOGIN"], registry.MenuCommands[0].Items.Single(i => i.ID == "TC_LOGIN").Command);
        }

        [Fact]
        public void DuplicateId_IsRejected_AndTheFirstCommandStays()
        {
            var first = Cmd("SHOW_EXECHISTORY");
            // The true argument also puts the command on the toolbar, as the single
            // ToolBarCommands entry below shows.
            registry.Add(first, true);

            // A duplicate ID throws ArgumentException. The first command stays, and neither the
            // registry nor the toolbar gains an entry.
            Assert.Throws<ArgumentException>(() => registry.Add(Cmd("SHOW_EXECHISTORY"), true));

            Assert.Same(first, registry.Get("SHOW_EXECHISTORY"));
            Assert.Single(registry.Commands);
            Assert.Single(registry.ToolBarCommands);
        }

        [Fact]
        public void Remove_TakesTheCommandOffMenusAndToolbar_SoItCanBeRegisteredAgain()
        {
            registry.AddMenu("EXEC_MENU", "Execution");
            registry.Add(Cmd("TC_START"), true);
            registry.Add(Cmd("TC_EEP_Test UUTs", 42), true);
            registry.AddCommandsToMenu("EXEC_MENU", "TC_START", "TC_EEP_Test UUTs");

            // Position 42 puts the entry point before TC_START on the toolbar, although it was
            // added second.
            Assert.Equal(new[] { "TC_EEP_Test UUTs", "TC_START" }, registry.ToolBarCommands.Select(c => c.ID).ToArray());

            registry.Remove("TC_EEP_Test UUTs");
            // Removing an ID that was never registered does not throw.
            registry.Remove("NEVER_REGISTERED");

            Assert.Null(registry["TC_EEP_Test UUTs"]);
            Assert.False(registry.Exists("TC_EEP_Test UUTs"));
            Assert.Equal(new[] { "TC_START" }, Menu("EXEC_MENU"));
            Assert.Equal(new[] { "TC_START" }, registry.ToolBarCommands.Select(c => c.ID).ToArray());

            // the next sequence file registers its entry point again
            registry.Add(Cmd("TC_EEP_Test UUTs", 42));
            registry.AddCommandsToMenu("EXEC_MENU", "TC_EEP_Test UUTs");
            Assert.Equal(new[] { "TC_EEP_Test UUTs", "TC_START" }, Menu("EXEC_MENU"));
        }

        [Fact]
        public void KeyGesture_IsParsedWhateverTheCase_AnUnknownKeyGivesNoGesture()
        {
            // The modifier names are matched regardless of case. The gesture text is rebuilt as
            // Ctrl, Alt, Shift in that order, whatever the input order, so "ALT+SHIFT+CTRL+G"
            // reads "Ctrl+Alt+Shift+G".
            var close = new UiCommand("TC_CLOSE_ALL_EXECUTIONS", "Close", new DelegateCommand(() => { }), "CTRL+D");
            var editMode = new UiCommand("TC_TOGGLE_EDIT_MODE", "Edit mode", null, "ALT+SHIFT+CTRL+G");
            // The unknown key "Foo" gives Key.None and an empty gesture text.
            var unknown = new UiCommand("TC_UNKNOWN", "Unknown", null, "Ctrl+Foo");

            Assert.Equal(Key.D, close.KeyGestureKey);
            Assert.Equal(ModifierKeys.Control, close.KeyGestureModifier);
            Assert.Equal("Ctrl+D", close.KeyGestureText);
            Assert.Equal(ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift, editMode.KeyGestureModifier);
            Assert.Equal("Ctrl+Alt+Shift+G", editMode.KeyGestureText);
            Assert.Equal(Key.None, unknown.KeyGestureKey);
            Assert.Equal(string.Empty, unknown.KeyGestureText);
        }

        [Fact]
        public void UnknownIds_GetNullAndAreIgnoredOnTheToolbar_UnknownMenuThrows()
        {
            Assert.Null(registry.Get("SYSSTAT_ACK_ERROR"));
            Assert.Null(registry["SYSSTAT_ACK_ERROR"]);

            // Unknown IDs are skipped on the toolbar, but an unknown menu ID in AddCommandsToMenu
            // throws ArgumentException.
            registry.AddToToolbar("SYSSTAT_ACK_ERROR");
            Assert.Empty(registry.ToolBarCommands);

            Assert.Throws<ArgumentException>(() => registry.AddCommandsToMenu("Home", "RESET_SOCKETSTATISTICS"));
        }

        [Fact]
        public void SubMenu_IsAnEntryOfItsParent()
        {
            registry.AddMenu("TOOLS_MENU", "Tools");
            // The submenu becomes the parent's only item, and its ID takes commands like any
            // menu's.
            registry.AddSubMenu("TOOLS_MENU", "TOOLS_TS", "TestStand", 1);
            registry.Add(Cmd("ToolMenu_Reports"));
            registry.AddCommandsToMenu("TOOLS_TS", "ToolMenu_Reports");

            var sub = Assert.Single(registry.MenuCommands.Single().Items);
            Assert.Equal("TOOLS_TS", sub.ID);
            Assert.Equal(new[] { "ToolMenu_Reports" }, sub.Items.Select(i => i.ID).ToArray());
        }
    }
}
