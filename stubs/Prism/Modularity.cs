// Stand-in for Prism 6 Prism.Modularity and Prism.Mef.Modularity: modules, the module catalog, the
// [ModuleExport] attribute and the MEF module manager that initializes every exported module.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Prism.Logging;
using Prism.Mef.Modularity;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public enum ModuleState
    {
        NotStarted,
        ReadyForInitialization,
        Initializing,
        Initialized
    }

    public class ModuleInfo
    {
        public ModuleInfo() { }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            if (dependsOn != null)
                foreach (var d in dependsOn)
                    DependsOn.Add(d);
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; } = new Collection<string>();

        public InitializationMode InitializationMode { get; set; }

        public ModuleState State { get; set; }

        public override string ToString() => ModuleName;
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    /// <summary>List of the known modules; the MEF module manager adds every exported module.</summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public virtual void AddModule(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException(nameof(moduleInfo));
            if (modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
                throw new DuplicateModuleException(moduleInfo.ModuleName);
            modules.Add(moduleInfo);
        }

        /// <summary>
        /// This is empty in the stub. Prism's ModuleCatalog.Initialize loads the catalog and
        /// validates it for duplicate names, missing dependencies and cycles.
        /// </summary>
        public virtual void Initialize() { }
    }

    public class DuplicateModuleException : Exception
    {
        public DuplicateModuleException(string moduleName)
            : base($"A module with the name '{moduleName}' was found more than once.") { }
    }

    public class ModuleInitializeException : Exception
    {
        public ModuleInitializeException(string moduleName, Exception innerException)
            : base($"An exception occurred while initializing module '{moduleName}': {innerException?.Message}", innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }

    public interface IModuleManager
    {
        /// <summary>Initializes every module that is available at start.</summary>
        void Run();

        /// <summary>Initializes the module of that name (also one marked OnDemand).</summary>
        void LoadModule(string moduleName);
    }
}

namespace Prism.Mef.Modularity
{
    using Prism.Modularity;

    /// <summary>Metadata of a [ModuleExport].</summary>
    public interface IModuleExport
    {
        string ModuleName { get; }

        Type ModuleType { get; }

        InitializationMode InitializationMode { get; }

        string[] DependsOnModuleNames { get; }
    }

    /// <summary>Exports the class as IModule; the module manager initializes it. The module name is the
    /// name of the given type unless named explicitly.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType) : base(typeof(IModule))
        {
            if (moduleType == null)
                throw new ArgumentNullException(nameof(moduleType));
            ModuleName = moduleType.Name;
            ModuleType = moduleType;
        }

        public ModuleExportAttribute(string moduleName, Type moduleType) : base(typeof(IModule))
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }

        public InitializationMode InitializationMode { get; set; }

        public string[] DependsOnModuleNames { get; set; }
    }

    /// <summary>Takes the modules from the MEF container: every [ModuleExport] part is added to the
    /// module catalog and initialized once, after the modules it depends on.</summary>
    [Export(typeof(IModuleManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager : IModuleManager
    {
        private readonly CompositionContainer container;
        private readonly IModuleCatalog moduleCatalog;
        private readonly ILoggerFacade logger;
        private readonly HashSet<string> initialized = new HashSet<string>();

        [ImportingConstructor]
        public MefModuleManager(CompositionContainer container,
            [Import(AllowDefault = true)] IModuleCatalog moduleCatalog,
            [Import(AllowDefault = true)] ILoggerFacade logger)
        {
            this.container = container;
            this.moduleCatalog = moduleCatalog;
            this.logger = logger ?? new EmptyLogger();
        }

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        private List<Lazy<IModule, IModuleExport>> Exports() => container.GetExports<IModule, IModuleExport>().ToList();

        public void Run()
        {
            // Unlike Prism's manager, this one never calls the catalog's Initialize, so the
            // catalog is not loaded or validated. Modules are taken only from the container's MEF
            // exports.
            var exports = Exports();
            foreach (var export in exports)
            {
                if (moduleCatalog != null && !moduleCatalog.Modules.Any(m => m.ModuleName == export.Metadata.ModuleName))
                {
                    moduleCatalog.AddModule(new ModuleInfo(export.Metadata.ModuleName, export.Metadata.ModuleType?.AssemblyQualifiedName, export.Metadata.DependsOnModuleNames)
                    {
                        InitializationMode = export.Metadata.InitializationMode,
                        State = ModuleState.ReadyForInitialization
                    });
                }
            }

            foreach (var export in exports.Where(e => e.Metadata.InitializationMode == InitializationMode.WhenAvailable))
                Initialize(export, exports, new HashSet<string>());
        }

        public void LoadModule(string moduleName)
        {
            var exports = Exports();
            var export = exports.FirstOrDefault(e => e.Metadata.ModuleName == moduleName);
            if (export == null)
                throw new InvalidOperationException($"Module '{moduleName}' was not found in the catalog.");
            Initialize(export, exports, new HashSet<string>());
        }

        private void Initialize(Lazy<IModule, IModuleExport> export, List<Lazy<IModule, IModuleExport>> all, HashSet<string> visiting)
        {
            var name = export.Metadata.ModuleName;
            if (initialized.Contains(name))
                return;
            if (!visiting.Add(name))
                throw new InvalidOperationException($"Module '{name}' has a cyclic dependency.");

            foreach (var dependency in export.Metadata.DependsOnModuleNames ?? new string[0])
            {
                var dep = all.FirstOrDefault(e => e.Metadata.ModuleName == dependency);
                if (dep == null)
                    throw new InvalidOperationException($"Module '{name}' depends on the missing module '{dependency}'.");
                Initialize(dep, all, visiting);
            }

            var info = moduleCatalog?.Modules.FirstOrDefault(m => m.ModuleName == name);
            try
            {
                if (info != null)
                    info.State = ModuleState.Initializing;
                logger.Log($"Initializing module '{name}'", Category.Debug, Priority.Low);
                export.Value.Initialize();
                initialized.Add(name);
                if (info != null)
                    info.State = ModuleState.Initialized;
                LoadModuleCompleted?.Invoke(this, new LoadModuleCompletedEventArgs(info, null));
            }
            catch (Exception ex)
            {
                logger.Log($"Module '{name}' failed to initialize: {ex}", Category.Exception, Priority.High);
                throw new ModuleInitializeException(name, ex);
            }
        }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public ModuleInfo ModuleInfo { get; }

        public Exception Error { get; }
    }
}
