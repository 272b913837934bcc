/*
 * Hosts four TestStand ActiveX UI controls (a sequence view, a variables view and two list boxes)
 * inside WPF host elements, and lets the shared test controller's sequence file view manager drive
 * them. The constructor parents each control to its host and names it between BeginInit/EndInit.
 * The Loaded handler then sets the step group mode and, once only, connects the controls to the
 * manager and attaches context-menu handlers. When a control requests its context menu, a
 * TestStand Commands collection is filled with command kinds bound to the manager and inserted
 * into the native Win32 menu handle the event supplies.
 */
using Prism.Events;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.Utility;

using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared;


namespace RENDANOR.TUI.SequenceFileView
{
    /// <summary>
    /// Interaction logic for SequenceFileView.xaml
    /// </summary>
    [Export("SequenceFileView")]
    [Export(typeof(IHasWindowsFormsHost))]
    public partial class SequenceFileView : UserControl, IHasWindowsFormsHost
    {
        #region Initialisation
        private const StepGroupModes EditingStepGroupMode = (StepGroupModes)2;
        private const CommandKinds SequenceListMenuKind = (CommandKinds)129;
        /// <summary>
        /// The three sequence view kinds are inserted into the sequence view's context menu in this
        /// order.
        /// </summary>
        private const CommandKinds SequenceViewMenuKind1 = (CommandKinds)126;
        private const CommandKinds SequenceViewMenuKind2 = (CommandKinds)2;
        private const CommandKinds SequenceViewMenuKind3 = (CommandKinds)212;

        /// <summary>
        /// The controls are fields so the same instances survive repeated Loaded calls, which the
        /// one-time connection relies on.
        /// </summary>
        AxSequenceView seqview = new AxSequenceView();
        AxVariablesView varview = new AxVariablesView();
        AxListBox seqlist = new AxListBox();
        AxListBox seqfilelist = new AxListBox();
        
        /// <summary>
        /// Set after the first successful connect; without it every later Loaded would reconnect
        /// and subscribe the menu handlers again, adding the commands to each menu more than once.
        /// </summary>
        bool tsControlsRegistered = false;

        /// <summary>
        /// MEF fills property imports after construction, so this is null inside the constructors
        /// and is first used in Loaded.
        /// </summary>
        [Import]
        private ITestController tsController { get; set; }

        public SequenceFileView()
        {
            InitializeComponent();

            // Each control is parented before its BeginInit/EndInit naming block.
            HostSeqFileView.Child = seqview;
            HostSeqList.Child = seqlist;
            HostSeqFileList.Child = seqfilelist;
            HostVariablesView.Child = varview;

            ((System.ComponentModel.ISupportInitialize)(seqview)).BeginInit();
            seqview.Name = "SequenceView";
            ((System.ComponentModel.ISupportInitialize)(seqview)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(seqlist)).BeginInit();
            seqlist.Name = "Sequences";
            ((System.ComponentModel.ISupportInitialize)(seqlist)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(seqfilelist)).BeginInit();
            seqfilelist.Name = "SequenceFiles";
            ((System.ComponentModel.ISupportInitialize)(seqfilelist)).EndInit();

            ((System.ComponentModel.ISupportInitialize)(varview)).BeginInit();
            varview.Name = "VariablesView";
            ((System.ComponentModel.ISupportInitialize)(varview)).EndInit();

            this.Loaded += SequenceFileView_Loaded;
        }

        /// <summary>
        /// MEF builds the view through this constructor; chaining to this() creates and hosts the
        /// controls before DataContext is set.
        /// </summary>
        [ImportingConstructor]
        public SequenceFileView(SequenceFileViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
        #endregion
        #region ADDED METHOD TO IMPLEMENT IHasWindowsFormsHost INTERFACE
        /// <summary>
        /// All four hosts switch together; Hidden rather than Collapsed keeps their layout space
        /// reserved.
        /// </summary>
        public void ShowWinFormsControls(bool flag)
        {
            if (flag)
            {
                this.HostSeqList.Visibility = Visibility.Visible;
                this.HostSeqFileList.Visibility = Visibility.Visible;
                this.HostSeqFileView.Visibility = Visibility.Visible;
                this.HostVariablesView.Visibility = Visibility.Visible;

            }
            else
            {
                this.HostSeqList.Visibility = Visibility.Hidden;
                this.HostSeqFileList.Visibility = Visibility.Hidden;
                this.HostSeqFileView.Visibility = Visibility.Hidden;
                this.HostVariablesView.Visibility = Visibility.Hidden;

            }
        }
        #endregion
        #region Events and Handling
        void SequenceFileView_Loaded(object sender, RoutedEventArgs e)
        {
            // for sequence editing
            tsController.SequenceFileViewManager.StepGroupMode = EditingStepGroupMode;

            if (!tsControlsRegistered)
            {
                tsController.SequenceFileViewManager.ConnectSequenceView(seqview);
                tsController.SequenceFileViewManager.ConnectVariables(varview);
                tsController.SequenceFileViewManager.ConnectSequenceList(seqlist);
                tsController.SequenceFileViewManager.ConnectSequenceFileList(seqfilelist, false);

                seqview.CreateContextMenu += Seqview_CreateContextMenu;
                seqlist.CreateContextMenu += Seqlist_CreateContextMenu;
                tsControlsRegistered = true;
            }
        }

        // ADD CONTEXT MENU FOR SEQUENCE LIST PANEL
        void Seqlist_CreateContextMenu(object sender, _ListBoxEvents_CreateContextMenuEvent e)
        {
            // The sequence list menu gets a single command kind through the shared helper.
            BuildCommandSetMenu(SequenceListMenuKind,
                e.menuHandle);
        }

        // ADD CONTEXT MENU FOR SEQUENCE VIEW PANEL
        void Seqview_CreateContextMenu(object sender, _SequenceViewEvents_CreateContextMenuEvent e)
        {
            // A fresh Commands collection is built on every menu request; each InsertKind uses -1
            // to append, so call order is menu order, and the returned index is not used.
            Commands mi = tsController.ApplicationManager.NewCommands();

            int index = 0;
            // object item, int beforeIndex, string name, string description
            mi.InsertKind(SequenceViewMenuKind1,
                tsController.SequenceFileViewManager, -1, "RunAllCmd",
                "Runs the selected sequence", out index);
            mi.InsertKind(SequenceViewMenuKind2, //this tells TestStand what commands to insert here
                tsController.SequenceFileViewManager, -1, "ContextMenu1",
                "To test context menu", out index);
            mi.InsertKind(SequenceViewMenuKind3,
                tsController.SequenceFileViewManager, -1, "StepGroupModeCmd", 
                "Step group mode", out index);
            Menus.RemoveInvalidShortcutKeys(mi);      // remove shortcuts and underlines in names to avoid possible conflicts with the ones of the application.
            //add menu to item
            mi.InsertIntoWin32Menu(e.menuHandle, -1, true, true);
        }

        /// <summary>
        /// Appends one command kind bound to the sequence file view manager to the native menu,
        /// stripping shortcut keys first, the same steps the sequence view handler uses for its
        /// three kinds.
        /// </summary>
        void BuildCommandSetMenu(CommandKinds commandSet, int menuHandle)
        {
            Commands mi = tsController.ApplicationManager.NewCommands();
            int index = 0;
            mi.InsertKind(commandSet, tsController.SequenceFileViewManager, -1, "MyCustomCmdName", "MyCustomCmdDesc", out index);

            Menus.RemoveInvalidShortcutKeys(mi);      // remove shortcuts and underlines in names to avoid possible conflicts with the ones of the application.
            mi.InsertIntoWin32Menu(menuHandle, -1, true, true);
        }


        #endregion
    }
}
