// Stand-in for DevExpress.Xpf.Prism: region adapters for the docking groups and panels.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Docking;
using Prism.Regions;

namespace DevExpress.Xpf.Prism
{
    /// <summary>Makes the region adapter for a docking control type: a LayoutGroup or DocumentGroup region
    /// puts each view in a panel of its own (a view that is already a layout item goes in as it is; the
    /// panel's caption is the view model's Title or Caption), selects the active view's panel and drops the
    /// panel when the view leaves the region; a LayoutPanel region shows the active view as its content.</summary>
    public static class AdapterFactory
    {
        public static T Make<T>(IRegionBehaviorFactory factory) where T : class
        {
            var targetType = typeof(T).IsGenericType ? typeof(T).GetGenericArguments()[0] : null;
            object adapter;
            // This stub adapts only LayoutGroup, DocumentGroup, TabbedGroup, LayoutPanel and
            // DocumentPanel, and throws NotSupportedException for any other control type.
            // DevExpress also supplies an adapter for DXTabControl.
            if (targetType == typeof(DocumentGroup) || targetType == typeof(TabbedGroup))
                adapter = Activator.CreateInstance(typeof(LayoutGroupAdapter<>).MakeGenericType(targetType), factory);
            else if (targetType == typeof(LayoutGroup))
                adapter = new LayoutGroupAdapter<LayoutGroup>(factory);
            else if (targetType == typeof(LayoutPanel) || targetType == typeof(DocumentPanel))
                adapter = Activator.CreateInstance(typeof(LayoutPanelAdapter<>).MakeGenericType(targetType), factory);
            else
                throw new NotSupportedException($"No DevExpress region adapter for {typeof(T)}.");
            return (T)adapter;
        }
    }

    public class LayoutGroupAdapter<TGroup> : RegionAdapterBase<TGroup> where TGroup : LayoutGroup
    {
        public LayoutGroupAdapter(IRegionBehaviorFactory factory) : base(factory) { }

        protected override IRegion CreateRegion() => new SingleActiveRegion();

        protected override void Adapt(IRegion region, TGroup group)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var view in e.NewItems)
                        group.Items.Add(Wrap(view, group));
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (var view in e.OldItems)
                    {
                        var item = group.Items.FirstOrDefault(i => ReferenceEquals(i, view) || ReferenceEquals(i.Content, view))
                            ?? group.GetManager()?.ClosedPanels.FirstOrDefault(i => ReferenceEquals(i, view) || ReferenceEquals(i.Content, view));
                        if (item != null)
                        {
                            group.Items.Remove(item);
                            group.GetManager()?.ClosedPanels.Remove(item);
                            if (!ReferenceEquals(item, view))
                                item.Content = null;
                        }
                    }
                }
            };
            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                var active = region.ActiveViews.FirstOrDefault();
                var item = group.Items.FirstOrDefault(i => ReferenceEquals(i, active) || ReferenceEquals(i.Content, active));
                if (item != null)
                    item.GetManager()?.DockController.Activate(item);
                if (item != null && group.Items.IndexOf(item) != group.SelectedTabIndex)
                    group.SelectedTabIndex = group.Items.IndexOf(item);
            };
        }

        private static BaseLayoutItem Wrap(object view, LayoutGroup group)
        {
            if (view is BaseLayoutItem item)
                return item;
            var panel = group is DocumentGroup ? new DocumentPanel() : new LayoutPanel();
            panel.Content = view;
            if (view is FrameworkElement element)
            {
                var binding = new PriorityBinding();
                binding.Bindings.Add(new Binding("DataContext.Title") { Source = element });
                binding.Bindings.Add(new Binding("DataContext.Caption") { Source = element });
                binding.Bindings.Add(new Binding("Name") { Source = element });
                panel.SetBinding(BaseLayoutItem.CaptionProperty, binding);
            }
            return panel;
        }
    }

    public class LayoutPanelAdapter<TPanel> : RegionAdapterBase<TPanel> where TPanel : LayoutPanel
    {
        public LayoutPanelAdapter(IRegionBehaviorFactory factory) : base(factory) { }

        protected override IRegion CreateRegion() => new SingleActiveRegion();

        protected override void Adapt(IRegion region, TPanel panel)
        {
            region.ActiveViews.CollectionChanged += (s, e) => panel.Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
        }
    }
}
