// Stand-in for NationalInstruments.TestStand.Interop.UI, .UI.Support and .Utility: entry points, the
// execution list, commands and their kinds, and the UI option enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.UI
{
    public enum AutomaticallyReloadModifiedFilesOptions
    {
        reloadModifiedFilesNever,
        reloadModifiedFilesAutomatically,
        reloadModifiedFilesAutomaticallyFirstExecutionOnly,
        reloadModifiedFilesPrompt
    }

    public enum QueryShutdownOptions
    {
        continueClosing,
        rejectClose,
        notifyWhenReady
    }

    public enum StepGroupModes
    {
        StepGroupMode_AllGroups,
        StepGroupMode_OneGroup,
        StepGroupMode_AllGroupsInOneView,
        StepGroupMode_MainSequenceCallInline
    }

    public enum CommandKinds
    {
        CommandKind_NotCommand,
        CommandKind_Separator,
        CommandKind_DefaultSequenceViewContextMenu_Set,
        CommandKind_DefaultExecutionViewContextMenu_Set,
        CommandKind_DefaultListBoxContextMenu_Set,
        CommandKind_OpenSequenceFile,
        CommandKind_CloseSequenceFile,
        CommandKind_Save,
        CommandKind_ExecutionEntryPoints_Set,
        CommandKind_ConfigurationEntryPoints_Set,
        CommandKind_RunCurrentSequence,
        CommandKind_RunSelectedSteps,
        CommandKind_Break,
        CommandKind_Resume,
        CommandKind_Terminate,
        CommandKind_Abort,
        CommandKind_StepInto,
        CommandKind_StepOver,
        CommandKind_StepOut,
        CommandKind_Attach,
        CommandKind_Detach,
        CommandKind_GotoReference,
        CommandKind_Reverse,
        CommandKind_ViewExpand,
        CommandKind_ConfigureAdapters,
        CommandKind_ConfigureStationOptions,
        CommandKind_ConfigureSearchDirectories,
        CommandKind_ConfigureReportOptions,
        CommandKind_ConfigureDatabaseOptions,
        CommandKind_ConfigureModelOptions,
        CommandKind_Login,
        CommandKind_Logout,
        CommandKind_Exit
    }

    /// <summary>An entry point of the shown sequence file (or its process model): Run starts it.</summary>
    public class EntryPoint
    {
        private readonly Func<object, Execution> run;

        public EntryPoint(Sequence sequence, Func<object, Execution> run)
        {
            Sequence = sequence;
            this.run = run;
        }

        public Sequence Sequence { get; }

        public string Name => Sequence?.Name;

        public bool Enabled { get; set; } = true;

        public Execution Run(object editArgsParam) => run?.Invoke(editArgsParam);
    }

    public class EntryPoints : IEnumerable
    {
        private readonly List<EntryPoint> items;

        public EntryPoints(IEnumerable<EntryPoint> items)
        {
            this.items = items.ToList();
        }

        public int Count => items.Count;

        public EntryPoint this[int index] => items[index];

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The executions of the application manager.</summary>
    public class Executions : IEnumerable
    {
        private readonly List<Execution> items = new List<Execution>();

        public int Count
        {
            get
            {
                lock (items)
                    return items.Count;
            }
        }

        public Execution this[int index]
        {
            get
            {
                lock (items)
                    return items[index];
            }
        }

        public void ResumeAll()
        {
            foreach (var e in Snapshot())
                e.Resume();
        }

        public void BreakAll()
        {
            foreach (var e in Snapshot())
                e.Break();
        }

        public void TerminateAll()
        {
            foreach (var e in Snapshot())
                e.Terminate();
        }

        public void AbortAll()
        {
            foreach (var e in Snapshot())
                e.Abort();
        }

        public IEnumerator GetEnumerator() => Snapshot().GetEnumerator();

        internal List<Execution> Snapshot()
        {
            lock (items)
                return items.ToList();
        }

        internal void Add(Execution execution)
        {
            lock (items)
                if (!items.Contains(execution))
                    items.Add(execution);
        }

        internal bool Remove(Execution execution)
        {
            lock (items)
                return items.Remove(execution);
        }
    }

    /// <summary>A command of the user interface; Execute runs what the manager bound to its kind.</summary>
    public class Command
    {
        private readonly Action<bool> execute;

        public Command(CommandKinds kind, string displayName, Action<bool> execute)
        {
            Kind = kind;
            DisplayName = displayName ?? kind.ToString().Replace("CommandKind_", string.Empty);
            this.execute = execute;
        }

        public CommandKinds Kind { get; }

        public string DisplayName { get; set; }

        public string ShortcutKey { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public bool Enabled { get; set; } = true;

        public int ExecuteCount { get; private set; }

        public void Execute(bool setFocus)
        {
            if (!Enabled)
                return;
            ExecuteCount++;
            execute?.Invoke(setFocus);
        }
    }

    /// <summary>A list of commands, e.g. for a context menu.</summary>
    public class Commands : IEnumerable
    {
        private readonly List<Command> items = new List<Command>();
        private readonly Func<CommandKinds, object, Command> factory;

        public Commands(Func<CommandKinds, object, Command> factory)
        {
            this.factory = factory;
        }

        public int Count => items.Count;

        public Command this[int index] => items[index];

        /// <summary>Menus the commands were put into, by handle.</summary>
        public List<int> InsertedIntoMenus { get; } = new List<int>();

        /// <summary>Inserts the command of that kind (for the given manager) before insertBefore (-1 = at the end).</summary>
        public void InsertKind(CommandKinds kind, object mgr, int insertBefore, string name, string description, out int numInserted)
        {
            // The command comes from the factory, else a kind-only command with no action, and
            // numInserted is 1 even for the _Set kinds, which in TestStand expand into one command
            // per entry or entry point.
            var command = factory?.Invoke(kind, mgr) ?? new Command(kind, null, null);
            if (!string.IsNullOrEmpty(name))
                command.DisplayName = name;
            if (!string.IsNullOrEmpty(description))
                command.Description = description;
            if (insertBefore < 0 || insertBefore >= items.Count)
                items.Add(command);
            else
                items.Insert(insertBefore, command);
            numInserted = 1;
        }

        public void Remove(int index) => items.RemoveAt(index);

        /// <summary>A Win32 menu exists only on Windows: the stand-in notes the handle.</summary>
        public void InsertIntoWin32Menu(int menuHandle, int insertBefore, bool atTopLevel, bool deleteMenuOnUnload)
        {
            // No menu is touched here and insertBefore, atTopLevel and deleteMenuOnUnload are
            // ignored, whereas TestStand adds the commands as items of the Win32 menu with that
            // handle.
            InsertedIntoMenus.Add(menuHandle);
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}

namespace NationalInstruments.TestStand.Interop.UI.Support
{
    using NationalInstruments.TestStand.Interop.UI;

    public static class Menus
    {
        /// <summary>Drops the shortcut keys and the '&amp;' accelerator marks of the commands.</summary>
        public static void RemoveInvalidShortcutKeys(Commands commands)
        {
            foreach (Command command in commands)
            {
                command.ShortcutKey = string.Empty;
                command.DisplayName = (command.DisplayName ?? string.Empty).Replace("&&", "\u0001").Replace("&", string.Empty).Replace("\u0001", "&");
            }
        }
    }
}

namespace NationalInstruments.TestStand.Utility
{
    /// <summary>Starts a TestStand application's entry point (here in the current application domain).</summary>
    public static class LaunchTestStandApplicationInNewDomain
    {
        public delegate void MainEntryPointDelegateWithArgs(string[] args);

        public static void LaunchProtected(MainEntryPointDelegateWithArgs entryPoint, string[] args, string applicationName, bool displayErrorIfInstallationIsInvalid, bool parseArgs)
        {
            // The stub ignores applicationName, displayErrorIfInstallationIsInvalid and parseArgs,
            // and calls entryPoint directly on this thread with no error handling, whereas the
            // TestStand helper runs it in a new application domain.
            entryPoint(args);
        }
    }
}
