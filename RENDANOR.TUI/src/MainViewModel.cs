/*
 * Main window view model: it registers the menu commands, tracks which page is shown in
 * "StandardRegion", and toggles between the operator view (dark theme) and the docking view (light
 * theme). Pages start as only "StartView". When all modules are ready, the operator views imported
 * through MEF are appended in order of Position, and the default window layout is saved. A custom
 * layout is restored only if the set of installed components is unchanged. The first login with a
 * non-null user loads the startup project or the last file, enables the window, and then swaps the
 * login handler for a plain user-change handler. Every command that changes the page or visibility
 * calls RefreshView, so the bound buttons re-query CanExecute.
 */
namespace RENDANOR.TUI
{
#pragma warning disable 1591

    using Prism.Commands;
    using Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RENDANOR.TUI.Shared.Services.CommandService;
    using RENDANOR.TUI.Shared.Interfaces;
    using Prism.Modularity;
    using RENDANOR.TUI.Models;
    using RENDANOR.TUI.Shared.Properties;
    using System.IO;
    using CommonServiceLocator;
    using DevExpress.Xpf.Docking;
    using NLog;
    using NLog.Layouts;
    using NationalInstruments.TestStand.Interop.API;
    using System.Diagnostics;
    using RENDANOR.TUI.Events;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using RENDANOR.TUI.Shared.Base;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using Settings = RENDANOR.TUI.Properties.Settings;


    /// <summary>
    /// RENDANOR main view model
    /// </summary>
    [Export]
    public class MainViewModel: ViewModelBase
    {
        /// <summary>
        /// Holds the token of whichever CurrentUserChangedEvent handler is subscribed at the
        /// moment. At first it is the first-login handler; after the first login it is the plain
        /// user-change handler, so that the first-login handler can be unsubscribed.
        /// </summary>
        private SubscriptionToken userChangedSubscriptionToken;

        /// <summary>
        /// List of Views, the first one is hardcoded
        /// </summary>
        private List<string> pages = new List<string> { "StartView" /*hardcoded*/ };

        
        /// <summary>
        /// The Index of the current View
        /// </summary>
        private int currentPageIndex = 0;

        /// <summary>
        /// Startup project path
        /// </summary>
        private string startupProject = null;

        /// <summary>
        /// The theme name for switch between LightVs and dark theme 
        /// </summary>
        private string themeName = "VS2017Dark";

        /// <summary>
        /// These two flags are usually written directly by the commands, which raise no
        /// notification. RefreshView raises the PropertyChanged for both afterwards.
        /// </summary>
        private bool operatorViewIsVisible = true;
        private bool dockingViewIsVisible = false;

        /// <summary>
        /// Created lazily by the matching command properties and cached here, so each command
        /// object is built once and reused by RefreshView.
        /// </summary>
        private IUiCommand switchToPreviousView;
        private IUiCommand switchToNextView;
        private IUiCommand switchToOperatorView;
        private IUiCommand switchToDockingUI;
        /// <summary>
        /// Starts false and becomes true only in SharedEvents_FirstLogin after a non-null user logs
        /// in.
        /// </summary>
        private bool _isMainWindowEnabled = false;
        /// <summary>
        /// Recomputed on every user change by SharedEvents_CurrentUserChanged and exposed read-only
        /// through IsStandardUser.
        /// </summary>
        private bool _isStandardUser = true;

        #region Imports

        /// <summary>
        /// Gets or sets the status of the PluginManager.
        /// </summary>
        [Import]
        public SystemStatus Status { get; set; }

        /// <summary>
        /// Gets the Operator Views loaded with MEF
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        protected IEnumerable<Lazy<IOperatorView>> OpViews { get; set; }

        /// <summary>
        /// Gets the modules loaded with MEF
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        protected IEnumerable<Lazy<IModule>> Modules { get; set; }

        #endregion

        /// <summary>
        /// Order matters here: the commands are registered before anything reads CmdRegistry
        /// (ExitApplicationCommand looks up "MAIN_EXIT_APPLICATION"), and the start page is shown
        /// before any operator view exists.
        /// </summary>
        public MainViewModel()
        {

            // The title ends in "(64 Bit)" or "(32 Bit)" depending on the process bitness, not the
            // OS.
            Title = $"{Resources.CORE_TXT_AppName} - {App.Version} ({(Environment.Is64BitProcess ? "64" : "32")} Bit)";
            AddMainCommands();

            // Index 0 is always "StartView", matching the initial currentPageIndex of 0.
            RequestNavigate("StandardRegion", pages[0]);

            // Each loaded project switches to the operator view or, if configured and permitted,
            // to the docking view.
            TestController.TestProjectLoaded += TestController_TestProjectLoaded;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Called before the subscriptions below, since SharedEvents is taken from the base
            // class.
            base.Initialize();

            // The token is kept so SharedEvents_FirstLogin can unsubscribe this handler once a
            // real user has logged in.
            userChangedSubscriptionToken = SharedEvents.GetEvent<CurrentUserChangedEvent>()
                .Subscribe( arg => SharedEvents_FirstLogin(arg) , ThreadOption.UIThread );
            
            // Both handlers run on the UI thread because they change bound properties and navigate
            // regions.
            SharedEvents.GetEvent<AllModulesReadyEvent>().Subscribe(arg => SharedEvents_AllModulesReady(arg), ThreadOption.UIThread);
		}

		/// <summary>
		/// Gets or sets the startup project.
		/// </summary>
		public string StartupProject
        {
            get => startupProject;

            set
            {
                // The new value is accepted only if it differs and names an existing file. Any
                // other value, including a missing path, leaves the old value in place.
                if( !string.Equals( value , this.startupProject ) && File.Exists( value ) )
                {
                    this.startupProject = value;
                }
            }
        }
        /// <summary>
        /// Command for Exit TUI
        /// </summary>
        public IUiCommand ExitApplicationCommand => CmdRegistry["MAIN_EXIT_APPLICATION"];

        /// <summary>
        /// Gets or sets the name of the theme.
        /// </summary>
        /// <value>
        /// The name of the theme.
        /// </value>
        public string ThemeName
        {
            get => this.themeName;

            // SetProperty raises PropertyChanged only when the name actually changes.
            set => SetProperty( ref this.themeName , value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether [operator view is visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [operator view is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool OperatorViewIsVisible
        {
            get => this.operatorViewIsVisible;

            set => SetProperty( ref this.operatorViewIsVisible , value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether [docking view is visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [docking view is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool DockingViewIsVisible
        {
            get => this.dockingViewIsVisible;

            set => SetProperty( ref this.dockingViewIsVisible , value );
        }

        /// <summary>
        /// Switches to the previous view.
        /// </summary>
        public IUiCommand SwitchToPreviousView => 
            switchToPreviousView ?? (switchToPreviousView = 
                new UiCommand(
                    "MAIN_NAV_PREV",
                    Resources.CORE_TXT_SWITCH_PREV,
                    new DelegateCommand(

                        () =>
                        {
                            // Stops at index 0 (the start page), so the index never goes negative.
                            if (this.currentPageIndex > 0)
                            {
                                this.currentPageIndex--;
                                RequestNavigate("StandardRegion", this.pages[this.currentPageIndex]);
                                RefreshView();
                            }
                        },
                        () =>
                        {
                            // Matches the execute guard, so Previous is disabled on the start
                            // page.
                            if (this.currentPageIndex > 0)
                            {
                                return true;
                            }

                            return false;
                        })));
        /// <summary>
        /// Switches to the next view.
        /// </summary>
        public IUiCommand SwitchToNextView =>
            switchToNextView ?? (switchToNextView =
                new UiCommand(
                    "MAIN_NAV_NEXT",
                    Resources.CORE_TXT_SWITCH_NEXT,
                    new DelegateCommand(

                        () =>
                        {
                            // Moves forward only while a later page exists. For example, with
                            // pages [StartView, A, B] at index 1 it moves to 2, and at index 2 it
                            // does nothing.
                            if (this.pages.Count > (this.currentPageIndex + 1))
                            {
                                this.currentPageIndex++;
                                RequestNavigate("StandardRegion", this.pages[this.currentPageIndex]);
                                RefreshView();
                            }
                        },
                        () =>
                        {
                            // Unlike the execute guard, this also requires index > 0, so Next
                            // stays disabled on the start page. Operator views are entered through
                            // SwitchToOperatorView instead. For [StartView, A, B], Next is enabled
                            // only at index 1.
                            if (this.currentPageIndex > 0 && this.currentPageIndex < (pages.Count - 1))
                            {
                                return true;
                            }

                            return false;
                        })));

        /// <summary>
        /// Switches to operator view.
        /// </summary>
        public IUiCommand SwitchToOperatorView => switchToOperatorView ?? (switchToOperatorView =
                new UiCommand(
                        "MAIN_SWITCH_TO_STD_UI",
                        Resources.CORE_TXT_SWITCH_OPERATOR,
                        new DelegateCommand(
                            () =>
                            {
                                // Needs at least one operator view after StartView; otherwise
                                // pages[1] would not exist.
                                if (pages.Count > 1)
                                {
                                    this.dockingViewIsVisible = false;
                                    this.operatorViewIsVisible = true;
                                    this.ThemeName = "VS2017Dark";
                                    // Always lands on the first operator view (index 1), whatever
                                    // page was shown before.
                                    this.currentPageIndex = 1;
                                    RequestNavigate("StandardRegion", this.pages[this.currentPageIndex]);
                                    RefreshView();
                                }
                            },
                            () =>
                            {
                                // Offered only from the start page and only once operator views
                                // have been added.
                                if (currentPageIndex == 0 && pages.Count > 1)
                                {
                                    return true;
                                }

                                return false;
                            })));


        /// <summary>
        /// Switches to docking view.
        /// </summary>
        public IUiCommand SwitchToDockingUI => switchToDockingUI ?? (switchToDockingUI =
                        new UiCommand(
                        "MAIN_SWITCH_TO_DCK_UI",
                        Resources.CORE_TXT_SWITCH_DCK_GUI,
                        new DelegateCommand(
                            () =>
                            {                        
                                // The page index is kept, so switching back to the operator view
                                // through the registered command returns to the same page.
                                this.operatorViewIsVisible = false;
                                this.dockingViewIsVisible = true;
                                this.ThemeName = "VS2017Light";
                                RefreshView();
                            },
                            () =>
                            {
                                // The docking UI is not offered from the start page (index 0).
                                if (this.currentPageIndex != 0)
                                {
                                    // When ProtectExpertView is set, the current user must hold
                                    // the "ConfigApp" privilege. The last argument passes this
                                    // property's name to the privilege check.
                                    if (this.Settings.ProtectExpertView && !this.TestController.UserHasPrivilege($"ConfigApp", false, nameof(SwitchToDockingUI)))
                                    {
                                        return false;
                                    }

                                    return true;
                                }

                                return false;
                            })));

        public bool IsMainWindowEnabled
        {
            get => _isMainWindowEnabled;
            set
            {
                // Notifies only on a real change.
                if (_isMainWindowEnabled != value)
                {
                    _isMainWindowEnabled = value;
                    OnPropertyChanged("IsMainWindowEnabled");
                }
            }
        }

        /// <summary>
        /// True when no auto-login user is configured, when highlighting is off, or when the
        /// current user is the auto-login user.
        /// </summary>
        public bool IsStandardUser => _isStandardUser;

        /// <summary>
        /// Builds a new brush from the configured color on every read. Callers get it again when
        /// PropertyChanged for this name is raised.
        /// </summary>
        public SolidColorBrush NonStandardUserBrush
        {
            get
            {
                return new SolidColorBrush(
                    this.Settings.NonStandardUserColor);
            }
        }

        #region Eventhandling

        private void SharedEvents_CurrentUserChanged(UserChangedEventArgs e)
        {
            // Comparison is case-insensitive, and a null user never matches a configured name. For
            // example, auto-login "operator" with highlighting on makes user "OPERATOR" standard
            // and user "admin" non-standard.
            _isStandardUser = 
                string.IsNullOrEmpty(this.Settings.AutoLoginUsername) || 
                !this.Settings.HighlightNonStandardUser  ||
                this.Settings.AutoLoginUsername.Equals(e.User?.UserName, StringComparison.InvariantCultureIgnoreCase);
            OnPropertyChanged(nameof(this.NonStandardUserBrush));
            OnPropertyChanged(nameof(this.IsStandardUser));
        }

        /// <summary>
        ///     Handles the FirstLogin event of the SharedEvents control.
        /// </summary>
        /// <param name="e">The <see cref="UserChangedEventArgs" /> instance containing the event data.</param>
        private void SharedEvents_FirstLogin(UserChangedEventArgs e)
        {
            // A null user skips all of the first-login work. The handler stays subscribed and the
            // window stays disabled until a non-null user arrives.
            if (e.User != null)
            {
                // A startup project takes priority over the auto-loaded last file. At most one of
                // the two is loaded.
                if (this.StartupProject != null)
                {
                    AppLog.Info($"Loading startup project (command line argument) '{this.StartupProject}'");
                    this.TestController.LoadTestProject(this.StartupProject);
                    this.SwitchToOperatorView.Command.Execute(null);
                }
                else if (this.Settings.AutoloadLastFile && this.Settings.LastFile != null && File.Exists(this.Settings.LastFile))
                {
                    // Reached only when autoload is on and the remembered file still exists on
                    // disk.
                    AppLog.Info($"Autoload activated, loading last project file '{this.Settings.LastFile}'");
                    this.TestController.LoadTestProject(this.Settings.LastFile);
                    this.SwitchToOperatorView.Command.Execute(null);
                }

                // Swaps handlers: the first-login handler is removed and the plain user-change
                // handler is subscribed, so later user changes do not reload projects.
                SharedEvents.GetEvent<CurrentUserChangedEvent>().Unsubscribe(this.userChangedSubscriptionToken);
                this.StartupProject = null;
                // The main window becomes usable only from here on.
                this.IsMainWindowEnabled = true;
                userChangedSubscriptionToken = SharedEvents.GetEvent<CurrentUserChangedEvent>()
                    .Subscribe(arg => SharedEvents_CurrentUserChanged(arg), ThreadOption.UIThread);
            }
            // Runs for null users too, so the standard-user flag and brush are updated even before
            // a real login.
            this.SharedEvents_CurrentUserChanged(e);
        }

        /// <summary>
        /// Handles the TestProjectLoaded event of the TestController control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TestProjectLoadedEventArgs"/> instance containing the event data.</param>
        void TestController_TestProjectLoaded(object sender, TestProjectLoadedEventArgs e)
        {
            // When the docking view is showing, the current view is left as it is. Otherwise the
            // operator view is requested.
            if (!dockingViewIsVisible)
                SwitchToOperatorView.Command.Execute(null);

            // The CanExecute check applies the start-page and privilege rules. It is evaluated
            // after the operator switch above, which may already have moved the index off 0.
            if (Settings.ShowDockingView && SwitchToDockingUI.Command.CanExecute(null))
                SwitchToDockingUI.Command.Execute(null);
        }

        /// <summary>
        /// Handles the moduleinit complete event of the main view model by adding the acutal loaded operator views
        /// </summary>
        /// <param name="arg"></param>
        private void SharedEvents_AllModulesReady(string arg)
        {
            AppLog.Debug("All modules ready (event)");
            // Turns module type names into view names by replacing "ViewModel" with "View",
            // keeping only names ending in "View". For example, "LogViewModel" becomes "LogView".
            ModuleViewList =
                Modules.Where(x => x.Value != null)
                .Select(x => x.Value)
                .Select(x => x.GetType().Name.Replace("ViewModel", "View"))
                .Where(x => x.EndsWith("View"))
                .ToList();
            AllModulesLoaded = true; 
            // The OperatorViews already loaded by MEF are copied to the local variable pages
            // which is referenced in the view to switch between the operator views
            foreach (var view in OpViews.Where(x => x.Value != null).Select(x => x.Value).OrderBy(x => x.Position))
            {
                // The view's type name is the page name passed to RequestNavigate.
                var name = view.GetType().Name;
                AppLog.Debug($"adding operator view {name} ...");
                pages.Add(name);
            }

            // unload fallback view (if some custom operator view present)
            if( pages.Count > 2 )
            {
                // More than two pages means at least two operator views were added besides
                // StartView. The fallback view is then dropped; if no page has that name, nothing
                // changes.
                AppLog.Debug( $"Custom operator view detected, removing fallback view ..." );
                pages.Remove( "FallbackOperatorView" );
            }

            foreach (var page in pages)
            {
                // Pages that are navigated by index are taken out of the module view list, so one
                // view is not listed in both places.
                ViewModelBase.ModuleViewList.Remove(page);
            }

            // save default layout for possible user resets
            var sw = new Stopwatch(); 
            sw.Start();
            // The default layout is captured before any custom layout is applied, so "restore
            // default layout" returns to this state.
            SaveLayout(Settings.DefaultLayoutFile);
            AppLog.Debug($"Layout saved to '{Settings.DefaultLayoutFile}' in {sw.ElapsedMilliseconds}ms"); 

            // if user had a custom layout before, check for installed components: when different reset and save custom layout      
            var prevInstalled = Settings.InstalledComponents;
            // SequenceEqual compares in order, so the same components in a different order count
            // as a change.
            var detectedComponents = Settings.DetectedComponents;
            sw.Restart();

            RefreshView();

            // A null previous list is always treated as changed.
            if ( prevInstalled != null && prevInstalled.SequenceEqual(detectedComponents))
            {
                AppLog.Info( "restoring custom layout ..." );
                // Restored without the permission check, since this is startup and not a user
                // action.
                RestoreLayout(Settings.CustomLayoutFile, false );
            }
            else // invalidate custom layout settings
            {
                AppLog.Info( "Installed components changed, need to reset layout (custom layout will be skipped)" );
                // Records the detected components so the next start can restore the custom layout
                // again.
                Settings.InstalledComponents = new List<string>( detectedComponents );
                Settings.Save();
            }
            AppLog.Debug($"Layout handling took {sw.ElapsedMilliseconds}ms");

            sw.Restart();
            // A second refresh after the layout handling updates command states and visibility for
            // the final state.
            RefreshView();
            AppLog.Debug( $"RefreshView took {sw.ElapsedMilliseconds}ms" );
        }

        #endregion


        #region Commands

        /// <summary>
        /// Initializes the command service by providing commands of the main view model at the menu bar.
        /// </summary>
        private void AddMainCommands()
        {
            // Set before any UiCommand is created below, so the icon lookup applies to all of
            // them.
            UiCommand.CommandIconAutoMap = CommandIDs.IconLookupTable;

            var registry = CmdRegistry;

            // define main menu items (not accessible via GUI)
            registry.AddMenu("FILE_MENU", Resources.CORE_TXT_File);
            registry.AddMenu("VIEW_MENU", Resources.CORE_TXT_View);
            registry.AddMenu("CONFIG_MENU", Resources.CORE_TXT_Configure);
            registry.AddMenu("EXEC_MENU", Resources.CORE_TXT_Execution);
            registry.AddMenu("DATA_MENU", Resources.CORE_TXT_Data);
            registry.AddMenu("TOOLS_MENU", Resources.CORE_TXT_Tools);
            registry.AddMenu("WINDOW_MENU", Resources.CORE_TXT_Window);
            registry.AddMenu("HELP_MENU", Resources.CORE_TXT_Help);

            // This registered command only toggles visibility and the theme. Unlike
            // SwitchToOperatorView, it does not change the page or navigate.
            registry.Add(new UiCommand(
                "MAIN_SWITCH_TO_STD_UI", 
                Resources.CORE_TXT_SWITCH_STD_GUI,
                (new DelegateCommand(() =>
                {
                    this.dockingViewIsVisible = false;
                    this.operatorViewIsVisible = true;
                    this.RefreshView();    
                    this.ThemeName = "VS2017Dark";
                }))), true);

            registry.Add(new UiCommand("MAIN_EMPTY", ""), true);

            // Passes an empty path rather than a file name to LoadTestProject.
            registry.Add(new UiCommand("MAIN_OPEN_PROJECT", Resources.CORE_TXT_OpenProject, new DelegateCommand(() => { this.TestController.LoadTestProject(string.Empty); }), "Ctrl+O"), false);
            
            registry.Add(new UiCommand(
                "MAIN_CLOSE_PROJECT", 
                Resources.CORE_TXT_CloseProject, 
                new DelegateCommand(() => { this.TestController.CloseTestProject(); })), false);

            // The command takes CancelEventArgs: null when invoked from the menu, or the
            // window-close args, so closing can be cancelled.
            registry.Add(new UiCommand(
                "MAIN_EXIT_APPLICATION", 
                Resources.CORE_TXT_Exit, 
                (new DelegateCommand<CancelEventArgs>((CancelEventArgs args) => { this.ExitApplication(args); })), 
                "Alt+F4", null, CommandPosition.BOTTOM), false);

            registry.Add( new UiCommand(
                    "MAIN_HELP",
                    Resources.CORE_TXT_Help,
                    new DelegateCommand(() => this.OpenHelpFile()),
                    "F1"), false );

            registry.Add(new UiCommand(
                "MAIN_RESTORE_DEFAULT_LAYOUT",
                Resources.CORE_TXT_RestoreWindowLayout,
                new DelegateCommand(() => this.RestoreLayout(this.Settings.DefaultLayoutFile, true))), false);

            registry.Add(new UiCommand(
                "MAIN_EXPORT_LAYOUT",
                Resources.CORE_TXT_ExportWindowLayout,
                new DelegateCommand(() => this.SaveLayout())), false);

            registry.Add(new UiCommand(
                "MAIN_IMPORT_LAYOUT",
                Resources.CORE_TXT_ImportWindowLayout,
                new DelegateCommand(() => this.RestoreLayout(null, true))), false);

            registry.Add(new UiCommand(
                "MAIN_ABOUT",
                Resources.CORE_TXT_About,
                new DelegateCommand(() => this.OpenAboutView())), false);

            registry.Add(new UiCommand(
                "MAIN_OPEN_PRJ_MAN",
                Resources.CORE_TXT_OpenProjectManager,
                new DelegateCommand(() => this.OpenProjectManager())), false);

            // Each ID listed here must already be registered above, apart from "MENU_SEPARATOR",
            // which is not added in this method.
            registry.AddCommandsToMenu("FILE_MENU", "MAIN_OPEN_PROJECT", "MAIN_CLOSE_PROJECT", "MAIN_OPEN_PRJ_MAN", "MENU_SEPARATOR", "MAIN_EXIT_APPLICATION");
            registry.AddCommandsToMenu("HELP_MENU", "MAIN_HELP", "MAIN_ABOUT");
            registry.AddCommandsToMenu("WINDOW_MENU", "MAIN_RESTORE_DEFAULT_LAYOUT", "MAIN_EXPORT_LAYOUT", "MAIN_IMPORT_LAYOUT");
        }

        /// <summary>
        /// Shows the start page, the project list of the project base path.
        /// </summary>
        private void OpenProjectManager()
        {
            // Visibility is written without notification; RefreshView below raises it.
            this.dockingViewIsVisible = false;
            this.operatorViewIsVisible = true;
            this.ThemeName = "VS2017Dark";
            // Going back to index 0 disables Previous, Next and Docking, and re-enables
            // SwitchToOperatorView.
            this.currentPageIndex = 0;
            RequestNavigate("StandardRegion", this.pages[this.currentPageIndex]);
            RefreshView();
        }

        /// <summary>
        /// Open Help.chm from helps subfolder
        /// </summary>
        private void OpenHelpFile()
        {
            // Resolved next to the application binaries, independent of the current working
            // directory.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", "Help.chm");
            if(!File.Exists(path))
            {
                // A missing file is logged and nothing is opened.
                this.AppLog.Error("Help file is not found at specified path {0}", path);
                return;
            }

            // Shell execution lets Windows open the .chm file with its associated viewer.
            Process pProcess = new Process();
            pProcess.StartInfo = new ProcessStartInfo
            { UseShellExecute = true, FileName = path };
            this.AppLog.Debug("Opening help file from {0}", path);
            pProcess.Start();
        }


        /// <summary>
        /// Opens the about view.
        /// </summary>
        private void OpenAboutView()
        {
            this.DialogService.ShowDialog( new AboutView() );
        }
        /// <summary>
        ///     Saves the layout of all Windows Panels.
        /// </summary>
        private void SaveLayout(string path = null)
        {
            // A null path asks the user for a file. Cancel returns without saving.
            if(path == null)
            {
                var dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = "XML-File | *.xml";
                dialog.Title = "Custom Layout File" ;
                dialog.FileName = "TUI Window Layout.xml";
                if( dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel )
                {
                    return;
                }
                path = dialog.FileName;
            }

            try
            {
                // Creates the target folder if it is missing. Path.GetFullPath also resolves
                // relative settings paths.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                // The main window is serialized under the "RENDANOR_TUI" application name, which
                // RestoreLayout must also use. Any error is logged and not rethrown.
                DevExpress.Xpf.Core.Serialization.DXSerializer.Serialize(Application.Current.MainWindow, path, "RENDANOR_TUI");
            }
            catch (Exception e)
            {
                AppLog.Error(e, "Failed to save custom layout");
            }
        }

        /// <summary>
        ///     Restore a custom layout from a XML File
        /// </summary>
        /// <param name="path">optional path to xml file</param>
        /// <param name="checkPermissions">if true also check layout modification permissions</param>
        private void RestoreLayout(string path = null, bool checkPermissions = true)
        {
            // The privilege check applies only when both checkPermissions and ProtectLayout are
            // true. Startup restore passes false and skips it.
            if( checkPermissions && this.Settings.ProtectLayout && !this.TestController.UserHasPrivilege("ConfigApp", true, "DockItemClosing") )
            {
                AppLog.Info("RestoreLayout was inhibited due to insufficient user permissions");
                return;
            }
            // A null path asks the user for a file. Cancel leaves the current layout unchanged.
            if (path == null)
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "XML-File | *.xml";
                dialog.Title = "Custom Layout File";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
                path = dialog.FileName;
            }

            try
            {
                // Failures, such as a missing file or a mismatched layout, are logged and the
                // current layout stays in place.
                DevExpress.Xpf.Core.Serialization.DXSerializer.Deserialize(Application.Current.MainWindow, path, "RENDANOR_TUI");
            }
            catch (Exception e)
            {
                AppLog.Error(e, "Failed to restore custom layout");
            }
        }

        /// <summary>
        /// Triggered by Exit command.
        /// Before closing the View there will be a SaveLayout
        /// </summary>
        private void ExitApplication(CancelEventArgs args)
        {
            // The custom layout is saved first, even if the shutdown below is refused.
            this.SaveLayout(this.Settings.CustomLayoutFile);

            AppLog.Debug("EXIT: command invoked from " + (args == null ? "menu" : "window close"));

            // The boolean result decides whether a window close goes ahead.
            var result = TestController.Shutdown();

            AppLog.Debug("EXIT: shutting down TestStand: status = {0}", result);
            // From the menu (null args) there is nothing to cancel. From a window close, a false
            // result cancels the close.
            if (args != null)
            {
                args.Cancel = !result;
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        private void RefreshView()
        {
            // Prompts the bound controls to re-query CanExecute, which depends on
            // currentPageIndex, pages and the user's privileges.
            this.SwitchToPreviousView.RaiseCommandCanExecuteChanged();
            this.SwitchToNextView.RaiseCommandCanExecuteChanged();
            this.SwitchToOperatorView.RaiseCommandCanExecuteChanged();
            this.SwitchToDockingUI.RaiseCommandCanExecuteChanged();
            // Needed because the commands write the backing fields directly instead of using the
            // property setters.
            OnPropertyChanged(nameof(OperatorViewIsVisible));
            OnPropertyChanged(nameof(DockingViewIsVisible));
        }
        #endregion

#pragma warning restore 1591
    }
}
