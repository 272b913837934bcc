using System;
using System.Collections.Generic;
using System.Threading;
using CommonServiceLocator;
using Prism.Events;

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
    /// Service locator holding the services the tested parts ask for (shared by the TUI test projects).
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
        public static TestLocator Install(out IEventAggregator events)
        {
            SynchronizationContext.SetSynchronizationContext(new InlineSynchronizationContext());
            events = new EventAggregator();
            var locator = new TestLocator().Add(events).Add(NLog.LogManager.GetLogger("Application"));
            ServiceLocator.SetLocatorProvider(() => locator);
            return locator;
        }
    }
}
