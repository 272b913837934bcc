using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RENDANOR.TUI.Shared.Interfaces;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Utility;

namespace RENDANOR.TUI.ExecutionView
{
    /// <summary>
    /// Execution View of all running Sequences in a TestSocket
    /// USES WINDOWS EDITOR OF TESTSTAND AX CONTROLS
    /// </summary>
    [Export("ExecutionView")]
    [Export(typeof(IHasWindowsFormsHost))]
    public partial class ExecutionView : UserControl, RENDANOR.TUI.Shared.Interfaces.IHasWindowsFormsHost
    {
        /// <summary>
        /// The TestStand ActiveX controls are created once per view instance and are kept for its
        /// whole lifetime; the hosts only carry them.
        /// </summary>
        AxSequenceView execview = new AxSequenceView();
        AxComboBox seqcombo = new AxComboBox();
        /// <summary>
        /// Guards the one-time connection in the Loaded handler, because WPF raises Loaded again
        /// each time the panel is re-attached to the visual tree, for example when a hidden panel
        /// is shown again.
        /// </summary>
        private bool tsControlsRegistered = false;
        AxVariablesView varview = new AxVariablesView();
        AxListBox threadview = new AxListBox();
        AxListBox execlist = new AxListBox();
        AxListBox callstackview = new AxListBox();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionView"/> class.
        /// </summary>
        public ExecutionView()
        {
            InitializeComponent();

            // Each control is placed in its WindowsFormsHost before the Name setup and before any
            // connection, so it sits inside its host by the time Loaded fires.
            HostExecView.Child = execview;
            HostComboBox.Child = seqcombo;
            HostThreadView.Child = threadview;
            HostVariablesView.Child = varview;
            HostCallstackView.Child = callstackview;
            HostExecList.Child = execlist;

            // The name is set between BeginInit and EndInit so the ActiveX control receives it as
            // part of its initialization.
            execview.BeginInit();
            execview.Name = "ExecView";
            execview.EndInit();

            execlist.BeginInit();
            execlist.Name = "ExecutionList";
            execlist.EndInit();

            seqcombo.BeginInit();
            seqcombo.Name = "CurrentSequence";
            seqcombo.EndInit();

            varview.BeginInit();
            varview.Name = "VariablesView";
            varview.EndInit();

            threadview.BeginInit();
            threadview.Name = "Threads";
            threadview.EndInit();

            callstackview.BeginInit();
            callstackview.Name = "Callstack";
            callstackview.EndInit();
            Loaded += this.ExecutionView_Loaded;
        }

        [ImportingConstructor]
        public ExecutionView(ExecutionViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }

        /// <summary>
        /// Gets or sets the ts controller.
        /// </summary>
        /// <value>
        /// The ts controller.
        /// </value>
        [Import]
        RENDANOR.TUI.Shared.Interfaces.ITestController tsController { get; set; }

        /// <summary>
        /// Show or hide the WindowsForms controls 
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        public void ShowWinFormsControls(bool flag)
        {
            // Hidden rather than Collapsed keeps the grid rows and splitter positions intact.
            // WinForms content in a host draws above WPF elements, so hiding the hosts lets WPF
            // content placed over this area show through.
            if (flag)
            {
                this.HostThreadView.Visibility = Visibility.Visible;
                this.HostCallstackView.Visibility = Visibility.Visible;
                this.HostExecList.Visibility = Visibility.Visible;
                this.HostComboBox.Visibility = Visibility.Visible;
                this.HostExecView.Visibility = Visibility.Visible;
                this.HostVariablesView.Visibility = Visibility.Visible;
            }
            else
            {
                this.HostThreadView.Visibility = Visibility.Hidden;
                this.HostCallstackView.Visibility = Visibility.Hidden;
                this.HostExecList.Visibility = Visibility.Hidden;
                this.HostComboBox.Visibility = Visibility.Hidden;
                this.HostExecView.Visibility = Visibility.Hidden;
                this.HostVariablesView.Visibility = Visibility.Hidden;
            }
        }

        void ExecutionView_Loaded(object sender, RoutedEventArgs e)
        {
            // Connecting again would register the controls with the manager a second time and
            // subscribe the context menu handlers twice, which would add every menu entry twice.
            if (!tsControlsRegistered)
            {               
                tsController.ExecutionViewManager.ConnectExecutionView(execview, 0);
                tsController.ExecutionViewManager.ConnectVariables(varview);
                tsController.ExecutionViewManager.ConnectThreadList(threadview);
                tsController.ExecutionViewManager.ConnectCallStack(callstackview);
                tsController.ExecutionViewManager.ConnectCallStack(seqcombo);
                tsController.ExecutionViewManager.ConnectExecutionList(execlist);

                execview.CreateContextMenu += Execview_CreateContextMenu;
                execlist.CreateContextMenu += Execlist_CreateContextMenu;
                tsControlsRegistered = true;
            }
            // This runs on every load, outside the guard, so the step group mode is applied again
            // each time the panel is shown.
            tsController.ExecutionViewManager.StepGroupMode = StepGroupModes.StepGroupMode_MainSequenceCallInline;
        }

        void Execlist_CreateContextMenu(object sender, _ListBoxEvents_CreateContextMenuEvent e)
        {
            // A new Commands object is built each time the menu opens, so its entries match the
            // selection at that moment. Index -1 appends each kind at the end, so the order of
            // these calls is the order of the menu.
            var commands = tsController.ApplicationManager.NewCommands();
            commands.InsertKind(CommandKinds.CommandKind_Attach, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_Detach, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_GotoReference, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_Separator, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_Reverse, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_Separator, tsController.ExecutionViewManager, -1, "", "", out _);
            commands.InsertKind(CommandKinds.CommandKind_ViewExpand, tsController.ExecutionViewManager, -1, "", "", out _);

            // Shortcut keys that cannot be used are removed before the entries are written into
            // the native menu handle that the control passes in.
            Menus.RemoveInvalidShortcutKeys(commands);
            commands.InsertIntoWin32Menu(e.menuHandle, -1, true, true);
        }

        void Execview_CreateContextMenu(object sender, _SequenceViewEvents_CreateContextMenuEvent e)
        {
            BuildCommandSetMenu(CommandKinds.CommandKind_DefaultExecutionViewContextMenu_Set, e.menuHandle);
        }

        /// <summary>
        /// Builds a menu from a whole predefined command set in one call, instead of inserting
        /// individual kinds.
        /// </summary>
        void BuildCommandSetMenu(CommandKinds commandSet, int menuHandle)
        {
            // Get the Commands and insert all commands from the specified command set to a Win32 menu.
            // To add custom commands to this Win32 menu, call Commands::Insert[Kind] functions on the
            // Commands object before or after calling Commands::InsertKindIntoWin32Menu.
            // To change the availability of a command, call Commands::Enable on that command of the
            // Commands object.  That command will be grayed out if it is not available.
            // To add custom commands in a cascading menu, call Commands::InsertCascadeKind on the
            // Commands object at the location where you want the cascading menu to appear in the Win32
            // menu.  This function will return the handle of the cascading menu.
            Commands commands = tsController.ApplicationManager.NewCommands();

            commands.InsertKind(commandSet, tsController.ExecutionViewManager, -1, "", "", out var _);
            Menus.RemoveInvalidShortcutKeys(commands);
            commands.InsertIntoWin32Menu(menuHandle, -1, true, true);
        }
    }
}
