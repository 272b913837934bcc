using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CommonServiceLocator;
using Prism.Events;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    /// <summary>
    /// Runs posted callbacks at once, so UI-thread event subscriptions are delivered synchronously.
    /// </summary>
    internal class InlineSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => d(state);

        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    /// <summary>
    /// Service locator holding the few services the shared models ask for.
    /// </summary>
    internal class TestLocator : ServiceLocatorImplBase
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public TestLocator Add<T>(T service)
        {
            services[typeof(T)] = service;
            return this;
        }

        protected override object DoGetInstance(Type serviceType, string key) =>
            services.TryGetValue(serviceType, out var s) ? s : throw new ActivationException(serviceType.Name);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) =>
            services.TryGetValue(serviceType, out var s) ? new[] { s } : new object[0];

        /// <summary>
        /// Installs a locator with a fresh event aggregator that delivers UI-thread events inline.
        /// </summary>
        public static IEventAggregator InstallWithEventAggregator()
        {
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            var events = new EventAggregator();
            var locator = new TestLocator().Add<IEventAggregator>(events);
            ServiceLocator.SetLocatorProvider(() => locator);
            return events;
        }
    }

    /// <summary>
    /// Tests that install a service locator (a process-wide setting) run one after the other.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceLocatorCollection
    {
        public const string Name = "ServiceLocator";
    }

    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tuishared-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
