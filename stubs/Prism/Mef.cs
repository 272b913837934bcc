// Stand-in for Prism 6 Prism.Mef: the MEF bootstrapper (aggregate catalog, container, service locator,
// view-model locator, region adapters, shell, modules) and the MEF service locator adapter.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;

namespace Prism
{
    /// <summary>Base of the bootstrappers: the steps that Run goes through.</summary>
    public abstract class Bootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        protected virtual ILoggerFacade CreateLogger() => new TextLogger();

        public void Run() => Run(true);

        public abstract void Run(bool runWithDefaultConfiguration);

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog() { }

        /// <summary>
        /// This method is empty in the stub, so view models come from the Mvvm stub's default
        /// factory, which uses Activator. Prism's bootstrapper instead sets the default view-model
        /// factory to resolve types through the ServiceLocator, so view models there can receive
        /// imports.
        /// </summary>
        protected virtual void ConfigureViewModelLocator() { }

        protected abstract void ConfigureServiceLocator();

        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            var factory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            mappings.RegisterMapping(typeof(Selector), new SelectorRegionAdapter(factory));
            mappings.RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter(factory));
            mappings.RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter(factory));
            return mappings;
        }

        /// <summary>
        /// The stub only returns the factory. Prism's version first registers its default region
        /// behaviors with the factory, so here regions get no behaviors unless other code adds
        /// them.
        /// </summary>
        protected virtual IRegionBehaviorFactory ConfigureDefaultRegionBehaviors() => ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();

        protected virtual void RegisterFrameworkExceptionTypes() { }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell() { }

        protected virtual void InitializeModules()
        {
            ServiceLocator.Current.GetInstance<IModuleManager>().Run();
        }
    }

    namespace Mef
    {
        /// <summary>Bootstrapper that composes the application with MEF. Run: logger, module catalog,
        /// aggregate catalog (with this assembly's parts: event aggregator, region manager, module manager,
        /// region adapter mappings, behavior factory), container, service locator, view-model locator, region
        /// adapters, shell (gets the region manager; its regions are created), modules.</summary>
        public abstract class MefBootstrapper : Bootstrapper
        {
            protected AggregateCatalog AggregateCatalog { get; set; }

            protected CompositionContainer Container { get; set; }

            public override void Run(bool runWithDefaultConfiguration)
            {
                Logger = CreateLogger() ?? throw new InvalidOperationException("CreateLogger returned no logger.");
                Logger.Log("Logger was created successfully.", Category.Debug, Priority.Low);

                ModuleCatalog = CreateModuleCatalog() ?? throw new InvalidOperationException("CreateModuleCatalog returned no module catalog.");
                ConfigureModuleCatalog();

                AggregateCatalog = CreateAggregateCatalog();
                ConfigureAggregateCatalog();
                if (runWithDefaultConfiguration)
                    RegisterDefaultTypesIfMissing();

                Container = CreateContainer() ?? throw new InvalidOperationException("CreateContainer returned no container.");
                ConfigureContainer();
                RegisterBootstrapperProvidedTypesIfMissing();

                ConfigureServiceLocator();
                ConfigureViewModelLocator();

                ConfigureRegionAdapterMappings();
                ConfigureDefaultRegionBehaviors();
                RegisterFrameworkExceptionTypes();

                Logger.Log("Creating the shell.", Category.Debug, Priority.Low);
                Shell = CreateShell();
                if (Shell != null)
                {
                    RegionManager.SetRegionManager(Shell, ServiceLocator.Current.GetInstance<IRegionManager>());
                    RegionManager.UpdateRegions();
                    InitializeShell();
                }

                if (Container.GetExports<IModuleManager>().Any())
                {
                    Logger.Log("Initializing modules.", Category.Debug, Priority.Low);
                    InitializeModules();
                }
                Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
            }

            protected virtual AggregateCatalog CreateAggregateCatalog() => new AggregateCatalog();

            /// <summary>Adds this assembly's parts; overrides add their own catalogs after calling it.</summary>
            protected virtual void ConfigureAggregateCatalog()
            {
                // Prism's ConfigureAggregateCatalog is empty, and the default parts are added only
                // when Run is called with the default configuration. This stub also adds them
                // here, so Run(false) still gets them unless an override skips the base call.
                RegisterDefaultTypesIfMissing();
            }

            protected virtual CompositionContainer CreateContainer() => new CompositionContainer(AggregateCatalog);

            /// <summary>Puts the logger, the module catalog, the service locator, the aggregate catalog and the
            /// container into the container.</summary>
            protected virtual void ConfigureContainer()
            {
                Container.ComposeExportedValue<ILoggerFacade>(Logger);
                Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
                Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
                Container.ComposeExportedValue<AggregateCatalog>(AggregateCatalog);
                Container.ComposeExportedValue<CompositionContainer>(Container);
            }

            protected override void ConfigureServiceLocator()
            {
                var locator = Container.GetExportedValueOrDefault<IServiceLocator>() ?? new MefServiceLocatorAdapter(Container);
                ServiceLocator.SetLocatorProvider(() => locator);
            }

            protected override void InitializeModules()
            {
                Container.GetExportedValue<IModuleManager>().Run();
            }

            private TypeCatalog defaultParts;

            private void RegisterDefaultTypesIfMissing()
            {
                if (defaultParts != null && AggregateCatalog.Catalogs.Contains(defaultParts))
                    return;
                defaultParts = new TypeCatalog(typeof(EventAggregator), typeof(RegionManager), typeof(Modularity.MefModuleManager),
                    typeof(RegionAdapterMappings), typeof(RegionBehaviorFactory));
                AggregateCatalog.Catalogs.Add(defaultParts);
            }

            /// <summary>What an override of ConfigureContainer left out (the container itself, the catalogs,
            /// the logger and the service locator) is added, so the default parts can import them.</summary>
            private void RegisterBootstrapperProvidedTypesIfMissing()
            {
                if (!Container.GetExports<CompositionContainer>().Any())
                    Container.ComposeExportedValue<CompositionContainer>(Container);
                if (!Container.GetExports<ILoggerFacade>().Any())
                    Container.ComposeExportedValue<ILoggerFacade>(Logger);
                if (!Container.GetExports<IModuleCatalog>().Any())
                    Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
                if (!Container.GetExports<AggregateCatalog>().Any())
                    Container.ComposeExportedValue<AggregateCatalog>(AggregateCatalog);
                if (!Container.GetExports<IServiceLocator>().Any())
                    Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
            }
        }

        /// <summary>IServiceLocator over a MEF container. A request for type object with a key returns the
        /// export of that contract name whatever its type (how views are found by name).</summary>
        public class MefServiceLocatorAdapter : ServiceLocatorImplBase
        {
            private readonly CompositionContainer compositionContainer;

            public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
            {
                this.compositionContainer = compositionContainer ?? throw new ArgumentNullException(nameof(compositionContainer));
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                var exports = GetExports(serviceType, key).ToList();
                if (exports.Count == 0)
                    throw new ActivationException($"No export of {serviceType} with the contract name '{key ?? AttributedModelServices.GetContractName(serviceType)}' was found.");
                // When several exports fit, this returns the first one. Prism's adapter takes the
                // single match, so it fails when more than one export matches.
                return exports[0].Value;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return GetExports(serviceType, null).Select(e => e.Value).ToList();
            }

            private IEnumerable<Export> GetExports(Type serviceType, string key)
            {
                if (serviceType == typeof(object) && key != null)
                {
                    var definition = new ContractBasedImportDefinition(key, null, Enumerable.Empty<KeyValuePair<string, Type>>(),
                        ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any);
                    return compositionContainer.GetExports(definition);
                }
                return compositionContainer.GetExports(serviceType, null, key).Select(l => new Export(key ?? AttributedModelServices.GetContractName(serviceType), () => l.Value));
            }
        }
    }
}
