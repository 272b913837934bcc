// Stand-in for DevExpress MVVM (DevExpress.Mvvm.UI and .Interactivity): attached behaviors and
// EventToCommand, which runs a command when an event of the element is raised.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>Behavior attached to one element.</summary>
    public abstract class Behavior : Freezable
    {
        public DependencyObject AssociatedObject { get; private set; }

        public bool IsAttached => AssociatedObject != null;

        public void Attach(DependencyObject obj)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            AssociatedObject = obj;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Behaviors of one element; each added behavior is attached to it.</summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject owner;

        public BehaviorCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (owner == null)
                    return;
                if (e.OldItems != null)
                    foreach (Behavior b in e.OldItems)
                        b.Detach();
                if (e.NewItems != null)
                    foreach (Behavior b in e.NewItems)
                        b.Attach(owner);
            };
        }

        internal void Attach(DependencyObject obj)
        {
            owner = obj;
            foreach (var b in this)
                b.Attach(obj);
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    /// <summary>The attached Interaction.Behaviors collection.</summary>
    public static class Interaction
    {
        // Registered under another name so XAML adds to the collection that GetBehaviors creates.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject d)
        {
            var behaviors = (BehaviorCollection)d.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                d.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(d);
            }
            return behaviors;
        }
    }
}

namespace DevExpress.Mvvm.UI
{
    using DevExpress.Mvvm.UI.Interactivity;

    /// <summary>Runs Command (with the event args as parameter when PassEventArgsToCommand, else
    /// CommandParameter) when the event EventName of the element is raised and the command can execute.</summary>
    public class EventToCommand : Behavior<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(EventToCommand), new PropertyMetadata(null));

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventToCommand), new PropertyMetadata("Loaded", (d, e) => ((EventToCommand)d).Resubscribe((string)e.OldValue)));

        public static readonly DependencyProperty PassEventArgsToCommandProperty =
            DependencyProperty.Register(nameof(PassEventArgsToCommand), typeof(bool), typeof(EventToCommand), new PropertyMetadata(false));

        private Delegate handler;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }

        public bool PassEventArgsToCommand { get => (bool)GetValue(PassEventArgsToCommandProperty); set => SetValue(PassEventArgsToCommandProperty, value); }

        protected override void OnAttached() => Subscribe(EventName);

        protected override void OnDetaching() => Unsubscribe(EventName);

        private void Resubscribe(string oldName)
        {
            if (!IsAttached)
                return;
            Unsubscribe(oldName);
            Subscribe(EventName);
        }

        private void Subscribe(string name)
        {
            var info = name == null ? null : AssociatedObject.GetType().GetEvent(name);
            if (info == null)
                return;
            var invoke = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            var parameters = info.EventHandlerType.GetMethod("Invoke").GetParameters();
            // Build a handler of the event's delegate type that forwards (sender, args) to OnEvent.
            var senderParam = System.Linq.Expressions.Expression.Parameter(parameters[0].ParameterType);
            var argsParam = System.Linq.Expressions.Expression.Parameter(parameters[1].ParameterType);
            var call = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(this), invoke,
                System.Linq.Expressions.Expression.Convert(senderParam, typeof(object)), System.Linq.Expressions.Expression.Convert(argsParam, typeof(object)));
            handler = System.Linq.Expressions.Expression.Lambda(info.EventHandlerType, call, senderParam, argsParam).Compile();
            info.AddEventHandler(AssociatedObject, handler);
        }

        private void Unsubscribe(string name)
        {
            if (handler == null || name == null)
                return;
            AssociatedObject.GetType().GetEvent(name)?.RemoveEventHandler(AssociatedObject, handler);
            handler = null;
        }

        private void OnEvent(object sender, object args)
        {
            var command = Command;
            // The event args reach the command as raised, unlike DevExpress, whose EventToCommand
            // can first pass them through an EventArgsConverter.
            var parameter = PassEventArgsToCommand ? args : CommandParameter;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
