/*
 * Starts the desktop shell as a single instance and brings it up in a fixed order. It takes a
 * named mutex, shows a splash screen, loads and upgrades the user settings, sets the culture, and
 * picks an optional project file from the command line. It then hooks the unhandled-exception
 * handlers and runs the Bootstrapper, which calls back into the licence check while its modules
 * initialize. The settings, bootstrapper and licenseFailed fields carry state between these steps.
 * Shutdown has two stages: closing the main window runs a registered exit command that may cancel
 * the close until a ShutdownEvent arrives, and the Exit handler then disposes the mutex.
 */
namespace RENDANOR.TUI
{
    using System;
    using System.Windows;
    using Prism.Events;
    using CommonServiceLocator;
    using RENDANOR.TUI.Base;
    using RENDANOR.TUI.Shared.Services.CommandService;
    using RENDANOR.TUI.Shared.Services.ErrorService;
    using System.IO;
    using NLog;

    using System.Reflection;
    using DevExpress.Mvvm;
    using RENDANOR.Licensing;
    using DevExpress.Xpf.Core;
    using Logger = RENDANOR.Licensing.Logger.NLogLogger;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Globalization;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every startup, licensing and exit message goes to this one logger named "Application".
        /// </summary>
        private NLog.Logger logger = LogManager.GetLogger("Application");
        public static string Version => Assembly.GetExecutingAssembly().GetName().Version is var version ? $"{version.Major}.{version.Minor}.{version.Build}" : "";
        /// <summary>
        /// Static so it lives for the whole process; OnApplicationExit disposes it and sets it back
        /// to null.
        /// </summary>
        private static Mutex appLock;
        Bootstrapper bootstrapper;
        RENDANOR.TUI.Models.AppSettings settings;

        /// <summary>
        /// Liefert oder setzt den Zustand, 
        /// ob das TUI im Testbetrieb läuft.
        /// </summary>
        public bool Trial { get; set; }

        /// <summary>
        /// Liefert oder setzt den Lizenzschlüssel, 
        /// der aktuell geladen ist.
        /// </summary>
        public string LicenseKey { get; set; }

        /// <summary>
        /// Set when the licence check failed (the exit with code -2 is queued).
        /// </summary>
        private bool licenseFailed;

        /// <summary>
        /// Ereignismethode, die beim Öffnen der Anwendung ausgeführt wird.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // With initiallyOwned false the constructor takes no ownership; the WaitOne(0) below
            // tries to acquire the mutex without blocking.
            appLock = new Mutex(false, "83E8672D-3A6A-464F-AF4C-CC10A5A471E0");
            // WaitOne(0) returns false at once when another process holds the same named mutex, so
            // a second instance shows a message and ends with exit code -1.
            if( !appLock.WaitOne(0, false) )
            {
                MessageBox.Show("This application is already running and can only run once.");
                App.Current.Shutdown(-1);
                return;
            }
            // Keeps the mutex object reachable, because collecting it would give up the
            // single-instance lock while the application still runs.
            GC.KeepAlive(appLock);

            logger.Info("\n================================= STARTUP TUI {0} {1}-Bit =================================", Version, Environment.Is64BitProcess ? 64 : 32);
            logger.Debug("Starting from {0}", Assembly.GetExecutingAssembly().Location);

            //Starte und zeige SplashScreen:
            ShowSplashScreen();
            // Goes through ShowSplashScreenMessage, which sets the splash status and also writes a
            // "Startup:" log line.
            ShowSplashScreenMessage("Initializing ...");

            #region load and validate settings
            // Any failure while loading, upgrading or saving the settings ends the application
            // with -1 before the culture or the bootstrapper is touched.
            try
            {
                settings = new RENDANOR.TUI.Models.AppSettings();
                ValidateSettings(settings);
                int? settingsLayoutVersion = settings.LayoutVersion;
                int appLayoutVersion = RENDANOR.TUI.Properties.Settings.Default.LayoutVersion;
                // A missing or older stored layout version deletes the user's custom layout file
                // and stores the built-in version, so the reset happens only once. For example,
                // stored 3 and built-in 4 deletes the file and saves 4, while a stored 4 is left
                // alone.
                if (settingsLayoutVersion == null || settingsLayoutVersion < appLayoutVersion)
                { // if user layout is not defined or layout definition is outdated
                    if (File.Exists(settings.CustomLayoutFile))
                    {
                        File.Delete(settings.CustomLayoutFile);
                    }
                    settings.LayoutVersion = appLayoutVersion;
                    settings.Save();
                }

            }
            catch
            {
                this.HideSplashScreen();
                MessageBox.Show("Could not load/create application settings!");
                App.Current.Shutdown(-1);
                return;
            }

            try
            {
                // An empty stored language is replaced and saved only when the built-in default
                // language is not empty.
                if (string.IsNullOrEmpty(settings.Language) && !string.IsNullOrEmpty(RENDANOR.TUI.Properties.Settings.Default.DefaultLanguage))
                {
                    settings.Language = RENDANOR.TUI.Properties.Settings.Default.DefaultLanguage;
                    settings.Save();
                }
                // An unknown culture name throws here and lands in the catch below.
                CultureInfo ci = new CultureInfo(settings.Language);
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
            catch (Exception ex)
            {
                this.HideSplashScreen();
                // The language is reset to "en" and saved before the process exits, so the next
                // start does not fail on the same culture name.
                settings.Language = "en";
                settings.Save();
                MessageBox.Show(ex.Message, "Application Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Environment.Exit ends the process at once, so startup does not continue with a
                // broken culture.
                Environment.Exit(-1);
            }
            #endregion

            #region check command line arguments
            // Check first argument for an existing file
            string startupProjectFile = null;
            // Only the first argument is looked at, and it becomes the startup project only when
            // it names an existing file; any other value is ignored without a message.
            if (e.Args.Length > 0)
            {
                string appArg1 = e.Args[0];
                if (File.Exists(appArg1))
                {
                    startupProjectFile = appArg1;
                }
            }
            #endregion

            // App-Wide apply the specified language
            FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(
                            XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));


            //add loggin for unhanded exceptions
            this.DispatcherUnhandledException += UnhandledExceptionDispatcher;
            // The dispatcher handler covers exceptions on the UI thread, and the AppDomain handler
            // covers exceptions from other threads.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //get bootstrap
            try
            {
                // The bootstrapper reports its progress through ShowSplashScreenMessage.
                // OnModuleInitialize is subscribed before Run, so the licence check happens during
                // module initialization.
                bootstrapper = new Bootstrapper(ShowSplashScreenMessage);
                bootstrapper.OnModuleInitialize += Bootstrapper_OnModuleInitialize;
                bootstrapper.Settings = settings;
                bootstrapper.StartupProject = startupProjectFile;
                bootstrapper.Run();
            }
            catch (Exception ex)
            {
                // Composition errors wrap their real cause, so the chain is unwrapped before
                // logging to show the actual failure.
                if (ex is CompositionException)
                {
                    ex = GetRootException(ex as CompositionException);
                }
                this.HideSplashScreen();
                // The message points at the test engine's installation and at matching 32/64-bit
                // builds, because a bitness mismatch breaks initialization.
                string errorMessage = $"Initialization error, see logfile for details!" + "\n\nPlease check if:" + "\n- TestStand is properly installed?" +
                    "\n- Bitness of TUI (installed: " + (Environment.Is64BitProcess ? "64" : "32") + "-Bit) and TestStand matching?" + "\n   Always use TUI with same bitness as TestStand" + "\n  (e.g. TUI 32-Bit for TestStand 32-Bit)!";
                logger.Fatal(ex, errorMessage);
                MessageBox.Show(errorMessage);
                App.Current.Shutdown(-1);
                // Shutdown only queues the exit, so Environment.Exit is what keeps the lines
                // below, which use bootstrapper.MainWindow, from running after a failed bootstrap.
                Environment.Exit(-1);
            }

            // Application lifecycle
            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Closing is intercepted so the exit command can hold the window open until the
            // controller has shut down.
            bootstrapper.MainWindow.Closing += OnMainWindowExit;
            Current.Exit += OnApplicationExit;

            var events = ServiceLocator.Current.GetInstance<IEventAggregator>();
            // ThreadOption.UIThread delivers the event on the dispatcher thread, so
            // ShutdownFinished can call Shutdown whichever thread published it.
            events.GetEvent<ShutdownEvent>().Subscribe(ShutdownFinished, ThreadOption.UIThread);
        }

        private Exception GetRootException(CompositionException ex)
        {
            // A composition exception with no root causes is returned unchanged.
            if (ex.RootCauses.Count == 0)
                return ex;

            // Follows the first root cause, going into nested composition exceptions and inner
            // exceptions until it reaches one with neither. For example, a CompositionException
            // whose cause is a TargetInvocationException wrapping a FileNotFoundException returns
            // the FileNotFoundException.
            Exception result = ex.RootCauses.First();
            while (result is CompositionException || result.InnerException != null && result.InnerException != null)
            {
                if (result is CompositionException)
                {
                    result = ((CompositionException)result).RootCauses.First();
                }
                else
                {
                    result = result.InnerException;
                }
            }

            return result;
        }

        private Assembly CurrentDomain_AssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // Only logs the failed name and the requesting assembly; returning null leaves the
            // runtime's normal load failure in place.
            logger.Warn("AssemblyResolve failed for: '" + args.Name + "'" + (args.RequestingAssembly == null ? "" : " requested by " + args.RequestingAssembly + "'"));
            return null;
        }

        private void Bootstrapper_OnModuleInitialize(object sender, EventArgs e)
        {
            // Runs the whole licence check every time the bootstrapper raises this event.
            StartLicensing();
            // Shutdown(-2) only queues the exit, so the bootstrapper is told to stop here: the
            // modules are not reported ready (no auto-login, no project load) without a licence.
            if (licenseFailed && e is System.ComponentModel.CancelEventArgs args)
                args.Cancel = true;
        }

        void StartLicensing()
        {
            var prop = new LicenseProperties()
            {
                ProductId = "002",
                ProductName = "RENDANOR TUI",
                TrialDays = 60
            };

            // The splash is closed first so the licence dialog and any error box are not covered
            // by it.
            this.HideSplashScreen();
            try
            {
                // When the status is not Valid, the dialog is shown and the status is read again:
                // Invalid shuts down, InTrial switches to trial mode, and any other result keeps
                // the key taken from the dialog.
                var manager = new LicenseManager(prop, new LicenseManagerView(new Logger("Licensing")));
                if (manager.Status != LicenseStatus.Valid)
                {
                    manager.ShowLicenseDialog();
                    // Read after the dialog, so a key entered there is kept unless the trial
                    // branch replaces it with "TRIAL".
                    LicenseKey = manager.LicenseKey;
                    if (manager.Status == LicenseStatus.Invalid)
                    {
                        logger.Info("Invalid license, shutting down ...");
                        licenseFailed = true;
                        // Exit code -2 tells a licence failure apart from the -1 used for startup
                        // errors.
                        App.Current.Shutdown(-2);
                        return;
                    }
                    else if (manager.Status == LicenseStatus.InTrial)
                    {
                        Trial = true;
                        LicenseKey = "TRIAL";
                        logger.Info($"Trial phase ends in {manager.DaysLeft} days ...");
                    }
                }
                else
                {
                    LicenseKey = manager.LicenseKey;
                    logger.Info($"license valid -> {LicenseKey}");
                }
            }
            catch (Exception ex)
            {
                // The product name, product id and full exception text are logged and also shown,
                // then the same -2 exit as an invalid licence follows.
                logger.Error("Error getting license status for:\n" + prop.ProductName + "\n" + prop.ProductId + "\n\n" + ex.ToString());
                MessageBox.Show("Error getting license status for:\n" + prop.ProductName + "\n" + prop.ProductId + "\n\n" + ex.ToString(), "RENDANOR Licensing",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                licenseFailed = true;
                App.Current.Shutdown(-2);   //licensing failed ...
            }
        }


        #region Helper ShowSplashscreen
        /// <summary>
        /// Created once and reused, so status messages set later still reach the splash view model.
        /// </summary>
        private DXSplashScreenViewModel splashScreenViewModel;
        private void ShowSplashScreen()
        {
            if (this.splashScreenViewModel == null)
            {
                this.splashScreenViewModel = new DXSplashScreenViewModel()
                {
                    Title = "RENDANOR TUI",
                    Subtitle = String.Format("Version {0} - ({1} Bit)", Version, Environment.Is64BitProcess ? "64" : "32"),
                    IsIndeterminate = true,
                };
            }

            SplashScreenManager splashScreenManager = SplashScreenManager.Create(() => { return new SplashScreen(); }, viewModel: splashScreenViewModel);
            splashScreenManager.Show(null, WindowStartupLocation.CenterOwner, true, InputBlockMode.None, 700);
        }

        private void HideSplashScreen()
        {
            // Called before every error box and before the licence check so no splash screen stays
            // on top of them.
            SplashScreenManager.CloseAll(false);
        }

        private void ShowSplashScreenMessage(string message)
        {
            // Before the splash view model exists, a message is only logged.
            if (splashScreenViewModel != null)
            {
                splashScreenViewModel.Status = message;
            }
            if (logger != null)
            {
                logger.Info("Startup: " + message);
            }
        }

        #endregion

        /// <summary>
        /// Methode zur Behandlung von unbehandelten Ausnahmen außerhalb von 
        /// WPF-Anwendungen
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event cannot mark the exception as handled; the splash is closed and the
            // exception goes to the error service. A thrown object that is not an Exception
            // reaches the service as null.
            this.HideSplashScreen();

            var errorService = ServiceLocator.Current.GetInstance<IErrorService>();
            errorService.ErrorHandler(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Methode zur Behandlung von unbehandelten Ausnahmen innerhalb von 
        /// WPF-Anwendungen
        /// </summary>
        private void UnhandledExceptionDispatcher(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // flag exception as handled
            e.Handled = true;

            this.HideSplashScreen();

            var errorService = ServiceLocator.Current.GetInstance<IErrorService>();
            errorService.ErrorHandler(e.Exception);
        }

        /// <summary>
        /// Methode, die beim Schließen des MainWindow ausgeführt wird
        /// </summary>
        private void OnMainWindowExit(object sender, System.ComponentModel.CancelEventArgs e)
        {
            logger.Info("EXIT: OnMainWindowExit >> request by window close");
            var registry = ServiceLocator.Current.GetInstance<ICommandRegistry>();
            // When no exit command is registered, the window simply closes and ShutdownMode ends
            // the application.
            if (registry.Exists("MAIN_EXIT_APPLICATION"))
            {
                // CommandParameter: CancelEventArgs = cancel main window closing operation
                registry["MAIN_EXIT_APPLICATION"].Command.Execute(e);
                if (!e.Cancel)
                {   // TUI shutdown confirmed from controller
                    logger.Info("EXIT: shutdown command confirmed");
                }
                else
                {   // TUI shutdown is pending as command was send to controller
                    logger.Info("EXIT: shutdown command issued, waiting for testcontroller shutdown");
                }
            }
            logger.Trace("EXIT: OnMainWindowExit << completed");
        }

        /// <summary>
        /// Methode, die aufgerufen wird, wenn der Ausführungscontroller
        /// beendet wird
        /// </summary>
        private void ShutdownFinished(object args)
        {
            // This is the second stage of the exit: the controller has finished, so the
            // application is shut down without going through the exit command again.
            logger.Debug("EXIT: ShutdownFinished >> TS shutdown finished, closing application");
            // close application
            App.Current.Shutdown();
        }
        /// <summary>
        /// Methode, die beim Beenden der Anwendung ausgeführt wird
        /// </summary>
        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            logger.Debug("EXIT: OnApplicationExit >>");
            // The null check and the reset mean that a second run of this handler does nothing.
            if (appLock != null)
            {
                logger.Debug("EXIT: destroy mutex");
                appLock.Dispose();
                appLock = null;
            }
            logger.Trace("EXIT: OnApplicationExit <<");
        }

        private void ValidateSettings(RENDANOR.TUI.Models.AppSettings settings)
        {
            logger.Debug("Loading application settings...");
            // When SettingsValid is false, Upgrade runs and the flag is set and saved, so the
            // upgrade happens only once per settings store.
            if (!settings.SettingsValid)
            {
                logger.Debug("Upgrading application settings...");
                settings.Upgrade();
                settings.SettingsValid = true;
                settings.Save();
                logger.Debug("Application settings upgraded and saved...");
            }
        }
    }
}
