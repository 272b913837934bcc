using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading;
using CommonServiceLocator;
using NationalInstruments.TestStand.Interop.API;
using NLog;
using NLog.Config;
using Prism.Events;
using Prism.Mef;
using Prism.Modularity;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Models;
using RENDANOR.TUI.Shared.Services.CommandService;

using RENDANOR.TUI.Shared.Tests;

namespace RENDANOR.TUI.Tests
{
    /// <summary>
    /// The program's TestController composed as the bootstrapper does (MEF container over the controller, the
    /// user manager, the system status and the command registry, the service locator over it), started by the
    /// module manager's Initialize on the TestStand stand-in and told that all modules are ready.
    /// </summary>
    internal sealed class ControllerHost : IDisposable
    {
        public ControllerHost(AppSettings settings)
        {
            // the program ships an NLog.config (the controller reads the logging rules)
            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();

            // UI-thread subscriptions run at once: the aggregator takes the context current at its creation
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            var events = new EventAggregator();
            Container = new CompositionContainer(new TypeCatalog(typeof(TUI.TestController.TestController), typeof(TsUserManager), typeof(SystemStatus), typeof(CommandRegistry)));
            Container.ComposeExportedValue<IEventAggregator>(events);
            Container.ComposeExportedValue(LogManager.GetLogger("Application"));
            Container.ComposeExportedValue(settings);
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            // the main view model creates the menus before the modules start
            var registry = Container.GetExportedValue<ICommandRegistry>();
            foreach (var menu in Enum.GetNames(typeof(TopLevelMenuItems)))
                registry.AddMenu(menu, menu);

            Controller = Container.GetExportedValue<ITestController>();
            ((IModule)Controller).Initialize();
            events.GetEvent<AllModulesReadyEvent>().Publish(string.Empty);
        }

        public CompositionContainer Container { get; }

        public ITestController Controller { get; }

        public Engine Engine => Controller.ApplicationManager.GetEngine();

        public void Dispose()
        {
            ((IDisposable)Controller).Dispose();
            Container.Dispose();
        }
    }
}
