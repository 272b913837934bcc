using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using NationalInstruments.TestStand.Interop.API;
using NLog;
using NLog.Config;
using Prism.Events;
using Prism.Mef;
using Prism.Modularity;
using Prism.Regions;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Models;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Services.Localization;

using RENDANOR.TUI.Shared.Tests;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// Composes the modules under test as the app's bootstrapper does (MEF container, service locator over it,
    /// shared services) with the app's TestController on the TestStand stand-in, started by the module manager's
    /// Initialize and told that all modules are ready (the auto-login user logs in).
    /// </summary>
    internal sealed class ModuleHost : IDisposable
    {
        public ModuleHost(params Type[] modules)
        {
            Folder = Path.Combine(Path.GetTempPath(), "tuimodules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // the program ships an NLog.config (the controller reads the logging rules)
            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();

            Container = new CompositionContainer(new TypeCatalog(modules.Concat(new[] { typeof(TUI.TestController.TestController), typeof(TsUserManager), typeof(SystemStatus), typeof(CommandRegistry), typeof(LocalizationService) })));
            // UI-thread subscriptions run at once: the aggregator takes the context current at its creation
            // (before the WinForms application manager installs its own).
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            var events = new EventAggregator();
            Settings = new AppSettings { StatisticsDataFolder = Path.Combine(Folder, "statistics"), AutoLoginUsername = "administrator" };

            Container.ComposeExportedValue(Settings);
            Container.ComposeExportedValue<IEventAggregator>(events);
            Container.ComposeExportedValue(LogManager.GetLogger("Application"));
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
            Container.ComposeExportedValue(new FixedSizedQueue<ExecutionResult>(100));
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            // The program creates the main menus before the modules start.
            foreach (var menu in Enum.GetNames(typeof(TopLevelMenuItems)))
                Registry.AddMenu(menu, menu);

            Controller = Container.GetExportedValue<ITestController>();
            ((IModule)Controller).Initialize();
            events.GetEvent<AllModulesReadyEvent>().Publish(string.Empty);
            Controller.NewExecutionResult += (s, e) => Results.Add(e.Result);
        }

        public CompositionContainer Container { get; }

        public ITestController Controller { get; }

        public List<ExecutionResult> Results { get; } = new List<ExecutionResult>();

        public AppSettings Settings { get; }

        public string Folder { get; }

        public SystemStatus Status => Container.GetExportedValue<SystemStatus>();

        public ICommandRegistry Registry => Container.GetExportedValue<ICommandRegistry>();

        /// <summary>Creates the module and initializes it, as the module manager does.</summary>
        public T Start<T>()
        {
            var module = Container.GetExportedValue<T>();
            ((IModule)module).Initialize();
            return module;
        }

        /// <summary>Sends a UI message through the application manager, as the engine does.</summary>
        public void Send(UIMessageCodes code, Execution execution, string text = "", double number = 0, object activeX = null)
        {
            Controller.ApplicationManager.RaiseUIMessageEvent(new UIMessage
            {
                Event = code,
                Execution = execution,
                Thread = execution?.ForegroundThread,
                StringData = text,
                NumericData = number,
                ActiveXData = activeX
            });
        }

        public void Send(int userMessage, Execution execution, string text = "", double number = 0) =>
            Send((UIMessageCodes)userMessage, execution, text, number);

        public void Dispose()
        {
            ((IDisposable)Controller).Dispose();
            Container.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

}
