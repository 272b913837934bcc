// Stand-in for Prism 6 Prism.Regions: region manager (with the RegionName / RegionManager attached
// properties), regions and their view collections, region adapters and their mappings, and navigation
// that resolves a view by its MEF contract name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        IRegionManager CreateRegionManager();

        IRegionManager AddToRegion(string regionName, object view);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    }

    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegion : INotifyPropertyChanged
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        object Context { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionBehaviorCollection Behaviors { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void RemoveAll();

        void Activate(object view);

        void Deactivate(object view);

        object GetView(string viewName);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);
    }

    /// <summary>Views or view models that take part in navigation.</summary>
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationParameters : Dictionary<string, object> { }

    public class NavigationContext
    {
        public NavigationContext(IRegion region, Uri uri)
        {
            Region = region;
            Uri = uri;
            var query = uri?.OriginalString;
            var index = query?.IndexOf('?') ?? -1;
            if (index >= 0)
            {
                foreach (var pair in query.Substring(index + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    Parameters[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
                }
            }
        }

        public IRegion Region { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; } = new NavigationParameters();
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public NavigationContext Context { get; }

        public bool? Result { get; }

        public Exception Error { get; }
    }

    /// <summary>Read-only, observable view of a list of views.</summary>
    public class ViewsCollection : ReadOnlyObservableCollection<object>, IViewsCollection
    {
        public ViewsCollection(ObservableCollection<object> list) : base(list) { }
    }

    /// <summary>A region: the views placed in it and the ones that are active. Adding a view that is
    /// already present throws; navigation adds the view resolved by its contract name and activates it.</summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly Dictionary<object, string> viewNames = new Dictionary<object, string>();
        private string name;
        private object context;

        public Region()
        {
            Views = new ViewsCollection(views);
            ActiveViews = new ViewsCollection(activeViews);
            Behaviors = new RegionBehaviorCollection(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => name;
            set
            {
                if (name != null && name != value)
                    throw new InvalidOperationException($"The region name '{name}' cannot be changed to '{value}'.");
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public IViewsCollection Views { get; }

        public IViewsCollection ActiveViews { get; }

        public IRegionBehaviorCollection Behaviors { get; }

        public object Context
        {
            get => context;
            set
            {
                context = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Context)));
            }
        }

        public IRegionManager RegionManager { get; set; }

        public IRegionManager Add(object view) => Add(view, null);

        public virtual IRegionManager Add(object view, string viewName)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (views.Contains(view))
                throw new InvalidOperationException("The view is already in the region.");
            if (!string.IsNullOrEmpty(viewName))
            {
                if (viewNames.ContainsValue(viewName))
                    throw new InvalidOperationException($"A view named '{viewName}' is already in the region '{Name}'.");
                viewNames[view] = viewName;
            }
            // Prism's Region.Add also sets the RegionManager attached property on a view that is a
            // DependencyObject. The stub does not, so region controls inside an added view depend
            // on FindRegionManager walking up the tree, or on the default manager.
            views.Add(view);
            return RegionManager;
        }

        public virtual void Remove(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));
            activeViews.Remove(view);
            viewNames.Remove(view);
            views.Remove(view);
        }

        public void RemoveAll()
        {
            foreach (var view in views.ToList())
                Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region.", nameof(view));
            if (!activeViews.Contains(view))
                activeViews.Add(view);
        }

        public virtual void Deactivate(object view)
        {
            activeViews.Remove(view);
        }

        public object GetView(string viewName) => viewNames.FirstOrDefault(kv => kv.Value == viewName).Key;

        /// <summary>The contract name is the target's text up to a '?'. A view already in the region that has
        /// this contract name (its registered name, its type name, or an INavigationAware that accepts it) is
        /// activated; otherwise the view is taken from the service locator by contract name, added and
        /// activated.</summary>
        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            navigationCallback = navigationCallback ?? (result =>
            {
                if (result.Error != null)
                    System.Diagnostics.Trace.TraceError($"Navigation to '{target}' in region '{Name}' failed: {result.Error}");
            });
            var navContext = new NavigationContext(this, target);
            try
            {
                if (target == null)
                    throw new ArgumentNullException(nameof(target));
                var contract = target.OriginalString;
                var q = contract.IndexOf('?');
                if (q >= 0)
                    contract = contract.Substring(0, q);
                contract = contract.Trim('/');

                foreach (var previous in ActiveViews.ToList())
                    CallNavigationAware(previous, n => n.OnNavigatedFrom(navContext));

                var view = views.FirstOrDefault(v => IsTarget(v, contract, navContext));
                if (view == null)
                {
                    view = ServiceLocator.Current.GetInstance(typeof(object), contract);
                    if (view == null)
                        throw new InvalidOperationException($"No view with the contract name '{contract}' was found.");
                    if (!views.Contains(view))
                        Add(view);
                }
                Activate(view);
                CallNavigationAware(view, n => n.OnNavigatedTo(navContext));
                navigationCallback(new NavigationResult(navContext, true));
            }
            catch (Exception ex)
            {
                navigationCallback(new NavigationResult(navContext, ex));
            }
        }

        /// <summary>
        /// Prism reuses an existing view only when its type name matches the contract, and it lets
        /// INavigationAware.IsNavigationTarget veto that match. Here any one check is enough. A
        /// view that declines is still reused when its name matches, and a view that accepts is
        /// reused whatever its name.
        /// </summary>
        private bool IsTarget(object view, string contract, NavigationContext navContext)
        {
            if (viewNames.TryGetValue(view, out var n) && n == contract)
                return true;
            if (view.GetType().Name == contract || view.GetType().FullName == contract)
                return true;
            var exportNames = view.GetType().GetCustomAttributes(typeof(ExportAttribute), true).OfType<ExportAttribute>().Select(a => a.ContractName);
            if (exportNames.Contains(contract))
                return true;
            var aware = view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;
            return aware != null && aware.IsNavigationTarget(navContext);
        }

        private static void CallNavigationAware(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware v)
                action(v);
            if ((view as FrameworkElement)?.DataContext is INavigationAware vm && !ReferenceEquals(vm, view))
                action(vm);
        }
    }

    /// <summary>Region whose views are all active (ItemsControl).</summary>
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view, string viewName)
        {
            var result = base.Add(view, viewName);
            base.Activate(view);
            return result;
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("A view of a region whose views are all active cannot be deactivated.");
        }
    }

    /// <summary>Region with at most one active view (ContentControl, Selector, docking groups).</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var other in ActiveViews.ToList())
                if (!ReferenceEquals(other, view))
                    base.Deactivate(other);
            base.Activate(view);
        }
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly List<IRegion> regions = new List<IRegion>();
        private readonly IRegionManager owner;

        public RegionCollection(IRegionManager owner)
        {
            this.owner = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
        {
            get
            {
                var region = regions.FirstOrDefault(r => r.Name == regionName);
                if (region == null)
                    throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
                return region;
            }
        }

        public void Add(IRegion region)
        {
            if (region == null)
                throw new ArgumentNullException(nameof(region));
            if (region.Name == null)
                throw new InvalidOperationException("A region needs a name to be added to a region manager.");
            if (ContainsRegionWithName(region.Name))
                throw new ArgumentException($"The region '{region.Name}' is already registered.");
            regions.Add(region);
            region.RegionManager = owner;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region));
        }

        public bool Remove(string regionName)
        {
            var region = regions.FirstOrDefault(r => r.Name == regionName);
            if (region == null)
                return false;
            var index = regions.IndexOf(region);
            regions.Remove(region);
            region.RegionManager = null;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, index));
            return true;
        }

        public bool ContainsRegionWithName(string regionName) => regions.Any(r => r.Name == regionName);

        public IEnumerator<IRegion> GetEnumerator() => regions.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The region manager, and the attached properties RegionName and RegionManager. A control with
    /// a RegionName becomes a region (through the adapter mapped to its type) as soon as a region manager is
    /// found on it or one of its parents (or, without one, the application's manager), at the latest on
    /// UpdateRegions() or when the control is loaded. A navigation to a region that does not exist yet is
    /// carried out when the region is created.</summary>
    [Export(typeof(IRegionManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionManager : IRegionManager
    {
        private static readonly List<WeakReference<DependencyObject>> pendingTargets = new List<WeakReference<DependencyObject>>();
        private static IRegionManager defaultRegionManager;
        private readonly Dictionary<string, List<Action<IRegion>>> pendingNavigations = new Dictionary<string, List<Action<IRegion>>>();
        private readonly Dictionary<string, List<Func<object>>> registeredContent = new Dictionary<string, List<Func<object>>>();

        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionManagerChanged));

        public static readonly DependencyProperty RegionContextProperty =
            DependencyProperty.RegisterAttached("RegionContext", typeof(object), typeof(RegionManager), new PropertyMetadata(null));

        private static readonly DependencyProperty CreatedRegionProperty =
            DependencyProperty.RegisterAttached("CreatedRegion", typeof(IRegion), typeof(RegionManager), new PropertyMetadata(null));

        public RegionManager()
        {
            Regions = new RegionCollection(this);
            Regions.CollectionChanged += Regions_CollectionChanged;
            // Prism has no fallback manager. It delays creating a region until a region manager is
            // found on the control or one of its parents. This stub keeps the first manager
            // constructed or attached, and TryCreateRegion uses it for controls that have none.
            if (defaultRegionManager == null)
                defaultRegionManager = this;
        }

        public IRegionCollection Regions { get; }

        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);

        public static object GetRegionContext(DependencyObject target) => target.GetValue(RegionContextProperty);

        public static void SetRegionContext(DependencyObject target, object value) => target.SetValue(RegionContextProperty, value);

        /// <summary>Creates the regions of every control whose RegionName is set and that has no region yet.</summary>
        public static void UpdateRegions()
        {
            List<DependencyObject> targets;
            lock (pendingTargets)
            {
                pendingTargets.RemoveAll(w => !w.TryGetTarget(out _));
                targets = pendingTargets.Select(w => { w.TryGetTarget(out var t); return t; }).Where(t => t != null).ToList();
            }
            foreach (var target in targets)
                TryCreateRegion(target);
        }

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d) || e.NewValue == null)
                return;
            lock (pendingTargets)
                pendingTargets.Add(new WeakReference<DependencyObject>(d));
            if (d is FrameworkElement fe)
                fe.Loaded += (s, a) => TryCreateRegion(fe);
            TryCreateRegion(d);
        }

        private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is IRegionManager manager && defaultRegionManager == null)
                defaultRegionManager = manager;
        }

        private static IRegionManager FindRegionManager(DependencyObject d)
        {
            var current = d;
            while (current != null)
            {
                var manager = GetRegionManager(current);
                if (manager != null)
                    return manager;
                var parent = LogicalTreeHelper.GetParent(current);
                if (parent == null && (current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                    parent = VisualTreeHelper.GetParent(current);
                if (parent == null && current is FrameworkElement fe)
                    parent = fe.TemplatedParent;
                current = parent;
            }
            return null;
        }

        private static void TryCreateRegion(DependencyObject target)
        {
            if (target.GetValue(CreatedRegionProperty) != null)
                return;
            var name = GetRegionName(target);
            if (string.IsNullOrEmpty(name))
                return;
            var manager = FindRegionManager(target) ?? defaultRegionManager;
            if (manager == null)
                return;
            if (manager.Regions.ContainsRegionWithName(name))
                throw new InvalidOperationException($"The region '{name}' is declared twice.");

            RegionAdapterMappings mappings;
            try
            {
                mappings = ServiceLocator.IsLocationProviderSet ? ServiceLocator.Current.GetInstance<RegionAdapterMappings>() : null;
            }
            catch (ActivationException)
            {
                mappings = null;
            }
            if (mappings == null)
                return;

            var region = mappings.GetMapping(target.GetType()).Initialize(target, name);
            target.SetValue(CreatedRegionProperty, region);
            lock (pendingTargets)
                pendingTargets.RemoveAll(w => !w.TryGetTarget(out var t) || ReferenceEquals(t, target));
            manager.Regions.Add(region);
        }

        private void Regions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;
            foreach (IRegion region in e.NewItems)
            {
                if (registeredContent.TryGetValue(region.Name, out var contents))
                    foreach (var content in contents)
                        region.Add(content());
                if (pendingNavigations.TryGetValue(region.Name, out var navigations))
                {
                    pendingNavigations.Remove(region.Name);
                    foreach (var navigate in navigations)
                        navigate(region);
                }
            }
        }

        public IRegionManager CreateRegionManager() => new RegionManager();

        public IRegionManager AddToRegion(string regionName, object view)
        {
            Regions[regionName].Add(view);
            return this;
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) =>
            RegisterViewWithRegion(regionName, () => ServiceLocator.Current.GetInstance(viewType));

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (!registeredContent.TryGetValue(regionName, out var list))
                registeredContent[regionName] = list = new List<Func<object>>();
            list.Add(getContentDelegate);
            if (Regions.ContainsRegionWithName(regionName))
                Regions[regionName].Add(getContentDelegate());
            return this;
        }

        public void RequestNavigate(string regionName, Uri source) => RequestNavigate(regionName, source, null);

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), null);

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback) =>
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback);

        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
        {
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].RequestNavigate(source, navigationCallback);
                return;
            }
            // When the region does not exist, Prism calls the callback with a false result. This
            // stub queues the navigation instead, and Regions_CollectionChanged runs it once a
            // region of that name is added.
            if (!pendingNavigations.TryGetValue(regionName, out var list))
                pendingNavigations[regionName] = list = new List<Action<IRegion>>();
            list.Add(region => region.RequestNavigate(source, navigationCallback));
        }
    }

    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Base of the adapters: creates the region, joins it to the control and attaches the
    /// behaviors of the behavior factory.</summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        protected IRegionBehaviorFactory RegionBehaviorFactory { get; }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null)
                throw new ArgumentNullException(nameof(regionTarget));
            var region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            AttachBehaviors(region, regionTarget);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName)
        {
            var target = regionTarget as T;
            if (target == null)
                throw new InvalidOperationException($"The adapter for {typeof(T).Name} cannot adapt {regionTarget?.GetType().Name}.");
            return Initialize(target, regionName);
        }

        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
            if (RegionBehaviorFactory == null)
                return;
            foreach (var key in RegionBehaviorFactory)
                if (!region.Behaviors.ContainsKey(key))
                    region.Behaviors.Add(key, RegionBehaviorFactory.CreateFromKey(key));
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }

    /// <summary>ContentControl: Content is the active view.</summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            // Prism also refuses a ContentControl whose Content property has a binding. This stub
            // checks only for existing content.
            if (regionTarget.Content != null)
                throw new InvalidOperationException("A ContentControl that already has content cannot be a region.");
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
        }

        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>ItemsControl: its items are the views of the region.</summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // Prism refuses only a control with an ItemsSource. It moves items already in Items
            // into the region as views and clears Items. This stub throws in both cases.
            if (regionTarget.ItemsSource != null || regionTarget.Items.Count > 0)
                throw new InvalidOperationException("An ItemsControl that already has items cannot be a region.");
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion() => new AllActiveRegion();
    }

    /// <summary>Selector: its items are the views; the selected item is the active view.</summary>
    public class SelectorRegionAdapter : RegionAdapterBase<Selector>
    {
        public SelectorRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory) { }

        protected override void Adapt(IRegion region, Selector regionTarget)
        {
            if (regionTarget.ItemsSource != null || regionTarget.Items.Count > 0)
                throw new InvalidOperationException("A Selector that already has items cannot be a region.");
            regionTarget.ItemsSource = region.Views;
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                var active = region.ActiveViews.FirstOrDefault();
                if (!ReferenceEquals(regionTarget.SelectedItem, active))
                    regionTarget.SelectedItem = active;
            };
            regionTarget.SelectionChanged += (s, e) =>
            {
                if (regionTarget.SelectedItem != null && region.Views.Contains(regionTarget.SelectedItem) && !region.ActiveViews.Contains(regionTarget.SelectedItem))
                    region.Activate(regionTarget.SelectedItem);
            };
        }

        /// <summary>
        /// Prism's SelectorRegionAdapter creates a plain Region, which can keep several views
        /// active. This stub's single-active region deactivates every other view when one is
        /// activated.
        /// </summary>
        protected override IRegion CreateRegion() => new SingleActiveRegion();
    }

    /// <summary>Adapter for each control type; a type without its own mapping uses the nearest base type's.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
                throw new ArgumentNullException(nameof(controlType));
            if (adapter == null)
                throw new ArgumentNullException(nameof(adapter));
            if (mappings.ContainsKey(controlType))
                throw new InvalidOperationException($"A region adapter for {controlType.Name} is already registered.");
            mappings[controlType] = adapter;
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
                if (mappings.TryGetValue(type, out var adapter))
                    return adapter;
            throw new KeyNotFoundException($"No region adapter is registered for {controlType.Name}.");
        }
    }

    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        bool ContainsKey(string key);

        void Add(string key, IRegionBehavior regionBehavior);

        IRegionBehavior this[string key] { get; }
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();
        private readonly IRegion region;

        public RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        public IRegionBehavior this[string key] => behaviors[key];

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (behaviors.ContainsKey(key))
                throw new ArgumentException($"A behavior with the key '{key}' is already attached.", nameof(key));
            behaviors[key] = regionBehavior;
            regionBehavior.Region = region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => behaviors.ContainsKey(key);

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator() => behaviors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>Behavior types by key; each region gets a new instance of each.</summary>
    [Export(typeof(IRegionBehaviorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> behaviors = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException($"{behaviorType} is not an IRegionBehavior.", nameof(behaviorType));
            if (!behaviors.ContainsKey(behaviorKey))
                behaviors[behaviorKey] = behaviorType;
        }

        public bool ContainsKey(string behaviorKey) => behaviors.ContainsKey(behaviorKey);

        public IRegionBehavior CreateFromKey(string key)
        {
            if (!behaviors.TryGetValue(key, out var type))
                throw new ArgumentException($"No behavior is registered under '{key}'.", nameof(key));
            // Prism resolves the behavior type through the ServiceLocator, so behaviors there can
            // receive imports. This stub uses Activator, so a behavior type needs a public
            // parameterless constructor and gets no imports.
            return (IRegionBehavior)Activator.CreateInstance(type);
        }

        public IEnumerator<string> GetEnumerator() => behaviors.Keys.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
