// Stand-in for DevExpress WPF Docking (DevExpress.Xpf.Docking and .Base): dock layout manager, layout and
// document groups and panels, their close / dock-operation events, on plain WPF (Grid with splitters for
// layout groups, TabControl for document groups).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    /// <summary>Base of panels and groups.</summary>
    public abstract class BaseLayoutItem : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(object), typeof(BaseLayoutItem), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowCloseProperty =
            DependencyProperty.Register(nameof(AllowClose), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowCaptionProperty =
            DependencyProperty.Register(nameof(ShowCaption), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(nameof(ItemWidth), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star), OnSizeChanged));

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(nameof(ItemHeight), typeof(GridLength), typeof(BaseLayoutItem), new PropertyMetadata(new GridLength(1, GridUnitType.Star), OnSizeChanged));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(false));

        internal static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(BaseLayoutItem), new PropertyMetadata(Visibility.Visible));

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }

        public bool AllowClose { get => (bool)GetValue(AllowCloseProperty); set => SetValue(AllowCloseProperty, value); }

        public bool ShowCaption { get => (bool)GetValue(ShowCaptionProperty); set => SetValue(ShowCaptionProperty, value); }

        public GridLength ItemWidth { get => (GridLength)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }

        public GridLength ItemHeight { get => (GridLength)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }

        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

        /// <summary>True after the item was closed (it then stands in the manager's ClosedPanels).</summary>
        public bool IsClosed { get; internal set; }

        /// <summary>The group that holds the item.</summary>
        public new LayoutGroup Parent { get; internal set; }

        /// <summary>The manager above the item.</summary>
        public DockLayoutManager GetManager()
        {
            DependencyObject current = this;
            while (current != null)
            {
                if (current is DockLayoutManager m)
                    return m;
                current = current is BaseLayoutItem b && b.Parent != null ? b.Parent : LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }
            return null;
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((BaseLayoutItem)d).Parent?.Rebuild();
    }

    /// <summary>Panel with a caption bar (caption and close button) above its content.</summary>
    public class LayoutPanel : BaseLayoutItem
    {
        static LayoutPanel()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var header = new FrameworkElementFactory(typeof(DockPanel));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(Panel.BackgroundProperty, SystemColors.ControlBrush);
            header.SetBinding(UIElement.VisibilityProperty, new Binding { Path = new PropertyPath(HeaderVisibilityProperty), RelativeSource = RelativeSource.TemplatedParent });
            var close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(ContentControl.ContentProperty, "×");
            close.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(AllowClose)) { RelativeSource = RelativeSource.TemplatedParent });
            // Closing goes through DockController, so DockItemClosing and DockItemClosed are
            // raised. Unlike DevExpress, this caption bar cannot be dragged, so in this stub a
            // panel never floats, docks elsewhere or moves to another group.
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                var panel = (s as FrameworkElement)?.TemplatedParent as BaseLayoutItem;
                panel?.GetManager()?.DockController.Close(panel);
            }));
            header.AppendChild(close);
            var caption = new FrameworkElementFactory(typeof(ContentPresenter));
            caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { RelativeSource = RelativeSource.TemplatedParent });
            caption.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 2, 4, 2));
            header.AppendChild(caption);
            root.AppendChild(header);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            root.AppendChild(content);
            TemplateProperty.OverrideMetadata(typeof(LayoutPanel), new FrameworkPropertyMetadata(new ControlTemplate(typeof(LayoutPanel)) { VisualTree = root }));
        }
    }

    /// <summary>Panel shown as a tab of a document group.</summary>
    public class DocumentPanel : LayoutPanel { }

    /// <summary>Group of items laid out side by side (Orientation) with splitters between them; the items'
    /// ItemWidth / ItemHeight size them. Dragging a splitter is a dock operation (Resize).</summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(LayoutGroup), new PropertyMetadata(Orientation.Horizontal, (d, e) => ((LayoutGroup)d).Rebuild()));

        public static readonly DependencyProperty SelectedTabIndexProperty =
            DependencyProperty.Register(nameof(SelectedTabIndex), typeof(int), typeof(LayoutGroup), new PropertyMetadata(0, (d, e) => ((LayoutGroup)d).OnSelectedTabIndexChanged()));

        public LayoutGroup()
        {
            Items = new ObservableCollection<BaseLayoutItem>();
            Items.CollectionChanged += Items_CollectionChanged;
            SetValue(HeaderVisibilityProperty, Visibility.Collapsed);
            Rebuild();
        }

        public ObservableCollection<BaseLayoutItem> Items { get; }

        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        public int SelectedTabIndex { get => (int)GetValue(SelectedTabIndexProperty); set => SetValue(SelectedTabIndexProperty, value); }

        public BaseLayoutItem SelectedItem => SelectedTabIndex >= 0 && SelectedTabIndex < Items.Count ? Items[SelectedTabIndex] : null;

        /// <summary>Adds an item at the end.</summary>
        public void Add(BaseLayoutItem item) => Items.Add(item);

        public bool Remove(BaseLayoutItem item) => Items.Remove(item);

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (BaseLayoutItem item in e.OldItems)
                    if (item.Parent == this)
                        item.Parent = null;
            if (e.NewItems != null)
                foreach (BaseLayoutItem item in e.NewItems)
                {
                    item.Parent?.Items.Remove(item);
                    item.Parent = this;
                    item.IsClosed = false;
                }
            Rebuild();
        }

        protected virtual void OnSelectedTabIndexChanged()
        {
            for (var i = 0; i < Items.Count; i++)
                Items[i].IsActive = i == SelectedTabIndex;
        }

        internal virtual void Rebuild()
        {
            if (Items == null)
                return;
            if (Content is System.Windows.Controls.Grid old)
                old.Children.Clear();
            var grid = new System.Windows.Controls.Grid();
            var horizontal = Orientation == Orientation.Horizontal;
            for (var i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                if (i > 0)
                {
                    if (horizontal)
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    else
                        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    var splitter = new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Width = horizontal ? 4 : double.NaN,
                        Height = horizontal ? double.NaN : 4
                    };
                    // Splitter drags are the only dock operation this stub reports. DevExpress
                    // also raises DockOperationStarting and DockOperationCompleted for closing,
                    // docking, floating and the other operations; here those either never happen
                    // or, like closing, raise no dock-operation events.
                    splitter.DragStarted += (s, e) =>
                    {
                        if (!GetManager()?.RaiseDockOperationStarting(item, DockOperation.Resize) ?? false)
                            splitter.CancelDrag();
                    };
                    splitter.DragCompleted += (s, e) => GetManager()?.RaiseDockOperationCompleted(item, DockOperation.Resize);
                    Place(grid, splitter, horizontal, grid.Children.Count);
                }
                if (horizontal)
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = item.ItemWidth });
                else
                    grid.RowDefinitions.Add(new RowDefinition { Height = item.ItemHeight });
                Detach(item);
                item.SetValue(HeaderVisibilityProperty, item is LayoutGroup || !item.ShowCaption ? Visibility.Collapsed : Visibility.Visible);
                Place(grid, item, horizontal, grid.Children.Count);
            }
            Content = grid;
        }

        internal static void Detach(BaseLayoutItem item)
        {
            switch (LogicalTreeHelper.GetParent(item))
            {
                case Panel p:
                    p.Children.Remove(item);
                    break;
                case ContentControl c:
                    c.Content = null;
                    break;
            }
        }

        private static void Place(System.Windows.Controls.Grid grid, UIElement element, bool horizontal, int index)
        {
            if (horizontal)
                System.Windows.Controls.Grid.SetColumn(element, index);
            else
                System.Windows.Controls.Grid.SetRow(element, index);
            grid.Children.Add(element);
        }
    }

    /// <summary>Group whose items are tabs; the selected tab is SelectedTabIndex.</summary>
    public class DocumentGroup : LayoutGroup
    {
        private TabControl tabs;

        internal override void Rebuild()
        {
            if (Items == null)
                return;
            if (tabs == null)
            {
                tabs = new TabControl();
                tabs.SelectionChanged += (s, e) =>
                {
                    if (ReferenceEquals(e.OriginalSource, tabs) && tabs.SelectedIndex >= 0)
                        SelectedTabIndex = tabs.SelectedIndex;
                };
            }
            var selected = SelectedItem;
            foreach (TabItem tab in tabs.Items)
                tab.Content = null;
            tabs.Items.Clear();
            foreach (var item in Items)
            {
                Detach(item);
                item.SetValue(HeaderVisibilityProperty, Visibility.Collapsed);
                var header = new DockPanel();
                var close = new Button { Content = "×", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
                DockPanel.SetDock(close, Dock.Right);
                close.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(AllowClose)) { Source = item });
                close.Click += (s, e) => GetManager()?.DockController.Close(item);
                header.Children.Add(close);
                var caption = new ContentPresenter();
                caption.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Caption)) { Source = item });
                header.Children.Add(caption);
                tabs.Items.Add(new TabItem { Header = header, Content = item });
            }
            Content = tabs;
            var index = selected != null ? Items.IndexOf(selected) : -1;
            SelectedTabIndex = index >= 0 ? index : Math.Min(SelectedTabIndex, Items.Count - 1);
            OnSelectedTabIndexChanged();
        }

        protected override void OnSelectedTabIndexChanged()
        {
            base.OnSelectedTabIndexChanged();
            if (tabs != null && tabs.SelectedIndex != SelectedTabIndex)
                tabs.SelectedIndex = SelectedTabIndex;
        }
    }

    /// <summary>Tabbed group of panels.</summary>
    public class TabbedGroup : DocumentGroup { }

    public enum DockOperation
    {
        Dock,
        Float,
        Close,
        Restore,
        Reorder,
        Resize,
        Move
    }

    /// <summary>Closes, restores and activates layout items.</summary>
    public class DockController
    {
        private readonly DockLayoutManager manager;

        internal DockController(DockLayoutManager manager)
        {
            this.manager = manager;
        }

        /// <summary>Raises DockItemClosing (which may cancel), takes the item out of its group into
        /// ClosedPanels and raises DockItemClosed.</summary>
        public bool Close(BaseLayoutItem item)
        {
            if (item == null || item.IsClosed)
                return false;
            var closing = new ItemCancelEventArgs(item);
            manager.OnDockItemClosing(closing);
            if (closing.Cancel)
                return false;
            item.Parent?.Items.Remove(item);
            item.IsClosed = true;
            manager.ClosedPanels.Add(item);
            manager.OnDockItemClosed(new DockItemClosedEventArgs(item));
            return true;
        }

        /// <summary>Puts a closed item back at the end of the given group (or the root group).</summary>
        public bool Restore(BaseLayoutItem item, LayoutGroup target = null)
        {
            if (item == null || !manager.ClosedPanels.Contains(item))
                return false;
            manager.ClosedPanels.Remove(item);
            (target ?? manager.LayoutRoot)?.Items.Add(item);
            return true;
        }

        /// <summary>
        /// Unlike DevExpress, this stub raises no activation events. Only the item's own group
        /// resets IsActive, through SelectedTabIndex, so items in other groups keep IsActive true
        /// and several items can be active at once.
        /// </summary>
        public void Activate(BaseLayoutItem item)
        {
            var group = item?.Parent;
            if (group == null)
                return;
            group.SelectedTabIndex = group.Items.IndexOf(item);
            item.IsActive = true;
            manager.ActiveLayoutItem = item;
        }
    }

    /// <summary>Root of a docking layout; its content is the root layout group.</summary>
    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : ContentControl
    {
        public DockLayoutManager()
        {
            DockController = new DockController(this);
        }

        public event DockItemCancelEventHandler DockItemClosing;

        public event DockItemClosedEventHandler DockItemClosed;

        public event DockOperationStartingEventHandler DockOperationStarting;

        public event DockOperationCompletedEventHandler DockOperationCompleted;

        public LayoutGroup LayoutRoot
        {
            get => Content as LayoutGroup;
            set => Content = value;
        }

        public ObservableCollection<BaseLayoutItem> ClosedPanels { get; } = new ObservableCollection<BaseLayoutItem>();

        public DockController DockController { get; }

        public BaseLayoutItem ActiveLayoutItem { get; set; }

        /// <summary>Every item below the root group, groups included, and the closed panels.</summary>
        public IEnumerable<BaseLayoutItem> GetItems()
        {
            var result = new List<BaseLayoutItem>();
            void Walk(BaseLayoutItem item)
            {
                result.Add(item);
                if (item is LayoutGroup g)
                    foreach (var child in g.Items)
                        Walk(child);
            }
            if (LayoutRoot != null)
                Walk(LayoutRoot);
            result.AddRange(ClosedPanels);
            return result;
        }

        protected internal virtual void OnDockItemClosing(ItemCancelEventArgs e) => DockItemClosing?.Invoke(this, e);

        protected internal virtual void OnDockItemClosed(DockItemClosedEventArgs e) => DockItemClosed?.Invoke(this, e);

        /// <summary>Returns false when a handler cancelled the operation.</summary>
        internal bool RaiseDockOperationStarting(BaseLayoutItem item, DockOperation operation)
        {
            var args = new DockOperationStartingEventArgs(item, operation);
            DockOperationStarting?.Invoke(this, args);
            return !args.Cancel;
        }

        internal void RaiseDockOperationCompleted(BaseLayoutItem item, DockOperation operation) =>
            DockOperationCompleted?.Invoke(this, new DockOperationCompletedEventArgs(item, operation));
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    using DevExpress.Xpf.Docking;

    public class ItemEventArgs : RoutedEventArgs
    {
        public ItemEventArgs(BaseLayoutItem item)
        {
            Item = item;
        }

        public BaseLayoutItem Item { get; }
    }

    public class ItemCancelEventArgs : ItemEventArgs
    {
        public ItemCancelEventArgs(BaseLayoutItem item) : base(item) { }

        public bool Cancel { get; set; }
    }

    public class DockItemClosedEventArgs : ItemEventArgs
    {
        public DockItemClosedEventArgs(BaseLayoutItem item) : base(item) { }

        public IEnumerable<BaseLayoutItem> AffectedItems => new[] { Item };
    }

    public class DockOperationStartingEventArgs : ItemCancelEventArgs
    {
        public DockOperationStartingEventArgs(BaseLayoutItem item, DockOperation operation) : base(item)
        {
            DockOperation = operation;
        }

        public DockOperation DockOperation { get; }
    }

    public class DockOperationCompletedEventArgs : ItemEventArgs
    {
        public DockOperationCompletedEventArgs(BaseLayoutItem item, DockOperation operation) : base(item)
        {
            DockOperation = operation;
        }

        public DockOperation DockOperation { get; }
    }

    public delegate void DockItemCancelEventHandler(object sender, ItemCancelEventArgs e);

    public delegate void DockItemClosedEventHandler(object sender, DockItemClosedEventArgs e);

    public delegate void DockOperationStartingEventHandler(object sender, DockOperationStartingEventArgs e);

    public delegate void DockOperationCompletedEventHandler(object sender, DockOperationCompletedEventArgs e);
}
