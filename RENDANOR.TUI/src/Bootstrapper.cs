/*
 * Starts the WPF application on Prism's MEF bootstrapper, whose Run calls the overrides below in
 * its own order. First one aggregate catalog is built from three assemblies plus the optional
 * components and plugins folders. Then shared objects go into the container, view-model lookup and
 * DevExpress docking region adapters are wired up, and finally the shell and modules are created,
 * shown and started. Progress goes to the splash callback given to the constructor and to NLog.
 * Before Run, the caller must set Settings (and StartupProject if wanted) and subscribe to
 * OnModuleInitialize, because catalog setup, container setup and module start read them.
 */
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using NLog;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Docking;

namespace RENDANOR.TUI
{
    public class Bootstrapper : Prism.Mef.MefBootstrapper
    {
        public Window MainWindow { get; set; }
        public string StartupProject { get; set; }
        public AppSettings Settings { get; set; }
        private NLog.Logger logger = LogManager.GetLogger("Application");
        /// <summary>
        /// Capacity 100 is passed to the queue, and this single instance is exported in
        /// ConfigureContainer, so every importer shares the same history.
        /// </summary>
        private FixedSizedQueue<ExecutionResult> resultHistory = new FixedSizedQueue<ExecutionResult>(100);
        /// <summary>
        /// Called with a status text at each startup stage; it is invoked without a null check, so
        /// it must be supplied.
        /// </summary>
        private Action<string> showSplashMessage;
        public event EventHandler OnModuleInitialize;

        public Bootstrapper(Action<string> showSplashMessage)
        {
            this.showSplashMessage = showSplashMessage;
        }

        public override void Run(bool runWithDefaultConfiguration)
        {
            base.Run(runWithDefaultConfiguration);
        }

        protected override ILoggerFacade CreateLogger()
        {
            return new RENDANOR.TUI.Shared.Common.NLogger("Application");
        }

        protected override void ConfigureAggregateCatalog()
        {
            var componentsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "components");

            // The base step creates AggregateCatalog, so it must run before the Catalogs.Add calls
            // below.
            base.ConfigureAggregateCatalog();

            AssemblyCatalog bootstrapperCatalog = new AssemblyCatalog(typeof(Bootstrapper).Assembly);
            AssemblyCatalog sharedCatalog = new AssemblyCatalog(typeof(Shared.Base.MefBase).Assembly);
            AssemblyCatalog modulesCatalog = new AssemblyCatalog(typeof(Modules.UIMessageParser).Assembly);
            DirectoryCatalog directoryCatalog = null;

            this.AggregateCatalog.Catalogs.Add(bootstrapperCatalog);
            LogContainerContents(bootstrapperCatalog, "Bootstrapper");

            this.AggregateCatalog.Catalogs.Add(sharedCatalog);
            LogContainerContents(sharedCatalog, "Shared");

            this.AggregateCatalog.Catalogs.Add(modulesCatalog);
            LogContainerContents(modulesCatalog, "Modules");

            // A missing components folder is only logged as a warning; a missing plugins folder
            // further down is skipped without a log entry.
            if (Directory.Exists(componentsPath))
            {
                showSplashMessage("Load components ...");
                directoryCatalog = new DirectoryCatalog(componentsPath);
                // Settings must already be assigned when the components folder exists, or this
                // line throws; the list holds the text form of each part found in that folder.
                Settings.DetectedComponents = directoryCatalog.Parts.Select(x => x.ToString()).ToList();
                this.AggregateCatalog.Catalogs.Add(directoryCatalog);
                LogContainerContents(directoryCatalog, "Components");
            }
            else
                logger.Warn("Directory '" + componentsPath + "' is missing!");

            var pluginpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            if (Directory.Exists(pluginpath))
            {
                showSplashMessage("Load plugins ...");
                var pluginDirectoryCatalog = new DirectoryCatalog(pluginpath);
                this.AggregateCatalog.Catalogs.Add(pluginDirectoryCatalog);
                LogContainerContents(pluginDirectoryCatalog, "Plugins");
            }

            logger.Info("All components added to catalog");
        }

        /// <summary>
        /// Logs a catalog's part count, and at debug level each part with its exports and imports.
        /// Count() enumerates the catalog each time, and string.Join with an empty separator runs
        /// the definitions together with no gap.
        /// </summary>
        void LogContainerContents(ComposablePartCatalog catalog, string catalogname)
        {
            if (catalog == null || catalog.Count() == 0)
            {
                logger.Debug("No composable parts found in " + catalogname);
                return;
            }

            logger.Info($"{catalog.Count()} Parts added from {catalog} ({catalogname})");
            foreach (var part in catalog)
            {
                logger.Debug($"[{part}]");
                if (part.ExportDefinitions.Count() > 0)
                    logger.Debug("Exports: " + string.Join("", part.ExportDefinitions));

                if (part.ImportDefinitions.Count() > 0)
                    logger.Debug("Imports: " + string.Join("", part.ImportDefinitions));
            }
        }

        /// <summary>
        /// Puts ready-made objects into the container so parts can import them: the Prism logger
        /// facade and the NLog logger (told apart by type), the module catalog, a service locator
        /// over this container, the catalog and container themselves, the settings and the shared
        /// result history. Any failure is logged and rethrown, which stops the start.
        /// </summary>
        protected override void ConfigureContainer()
        {
            try
            {
                showSplashMessage("Load modules ...");
                Container.ComposeExportedValue(this.Logger);
                Container.ComposeExportedValue(this.ModuleCatalog);
                Container.ComposeExportedValue<CommonServiceLocator.IServiceLocator>(new Prism.Mef.MefServiceLocatorAdapter(this.Container));
                Container.ComposeExportedValue<AggregateCatalog>(this.AggregateCatalog);
                Container.ComposeExportedValue<CompositionContainer>(this.Container);
                Container.ComposeExportedValue(this.logger);
                Container.ComposeExportedValue(this.Settings);
                Container.ComposeExportedValue(this.resultHistory);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in ConfigureContainer()");
                throw ex;
            }
        }

        /// <summary>
        /// Finds a view model in the view's own assembly by name. For example, 'A.Views.MainView'
        /// becomes 'A.ViewModels.MainView', which ends in 'View' and so gains 'Model', giving
        /// 'A.ViewModels.MainViewModel'; 'A.Views.Settings' gains 'ViewModel' instead.
        /// Assembly.GetType returns null when no such type exists.
        /// </summary>
        private static Func<Type, Type> _customViewTypeToViewModelTypeResolver =
        viewType =>
        {
            var viewName = viewType.FullName;
            viewName = viewName.Replace(".Views.", ".ViewModels.");
            string suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            var viewModelName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", viewName, suffix);

            return viewType.GetTypeInfo().Assembly.GetType(viewModelName);
        };

        protected override void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(_customViewTypeToViewModelTypeResolver);
            // View models are built through the MEF-backed service locator, so their imports are
            // filled like those of any other part.
            ViewModelLocationProvider.SetDefaultViewModelFactory((type) =>
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance(type);
            });
        }

        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            RegionAdapterMappings mappings = base.ConfigureRegionAdapterMappings();
            // The behaviour factory is taken from the container, so this step relies on
            // ConfigureContainer having run. The three mappings let DevExpress document groups,
            // layout panels and layout groups serve as Prism regions.
            IRegionBehaviorFactory factory = Container.GetExportedValue<IRegionBehaviorFactory>();
            mappings.RegisterMapping(typeof(DocumentGroup), DevExpress.Xpf.Prism.AdapterFactory.Make<RegionAdapterBase<DocumentGroup>>(factory));
            mappings.RegisterMapping(typeof(LayoutPanel), DevExpress.Xpf.Prism.AdapterFactory.Make<RegionAdapterBase<LayoutPanel>>(factory));
            mappings.RegisterMapping(typeof(LayoutGroup), DevExpress.Xpf.Prism.AdapterFactory.Make<RegionAdapterBase<LayoutGroup>>(factory));
            return mappings;
        }

        protected override DependencyObject CreateShell()
        {
            // Resolving through the locator makes MEF compose the window, so its imports are set
            // before it is returned.
            MainWindow = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainWindow>();
            MainWindow.Loaded += MainWindow_Loaded;
            return MainWindow;
        }

        protected override void InitializeShell()
        {
            showSplashMessage("Init main window ...");
            base.InitializeShell();
            // StartupProject is handed to the view model after it becomes the DataContext; the
            // window is then registered as the application's main window, shown and activated.
            MainWindow.DataContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>();
            CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>().StartupProject = this.StartupProject;

            Application.Current.MainWindow = MainWindow;
            Application.Current.MainWindow.Show();
            Application.Current.MainWindow.Activate();
        }

        protected override void InitializeModules()
        {
            // Modules run first, and only afterwards can a subscriber stop the rest. If none
            // cancels, AllModulesReadyEvent is published with an empty string.
            Container.GetExportedValue<Prism.Modularity.IModuleManager>().Run();
            // This throws if no handler is subscribed, so a subscriber is required before Run.
            // A handler cancels when the start must end here (failed licence check).
            var moduleInitializeArgs = new System.ComponentModel.CancelEventArgs();
            OnModuleInitialize.Invoke(this, moduleInitializeArgs);
            if (moduleInitializeArgs.Cancel)
                return;

            var eventAgr = CommonServiceLocator.ServiceLocator.Current.GetInstance<Prism.Events.IEventAggregator>();
            eventAgr.GetEvent<AllModulesReadyEvent>().Publish(string.Empty);
        }

        /// <summary>
        /// Runs when the shell is loaded and only updates the splash text.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            showSplashMessage("Start TestStand engine ...");
        }
    }
}
