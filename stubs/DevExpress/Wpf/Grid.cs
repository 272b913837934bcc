// Stand-in for DevExpress WPF Grid (DevExpress.Xpf.Grid): GridControl with columns, bands, a table view,
// current item, search and CSV / XLSX export, on a plain WPF DataGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    /// <summary>Row of a cell: Row is the data item.</summary>
    public class RowData
    {
        public RowData(object row)
        {
            Row = row;
        }

        public object Row { get; }
    }

    /// <summary>What a cell template is bound to: the row's data item, the cell value and the column.</summary>
    public class EditGridCellData
    {
        public EditGridCellData(object row, GridColumn column)
        {
            Row = row;
            RowData = new RowData(row);
            Column = column;
        }

        public object Row { get; }

        public RowData RowData { get; }

        public GridColumn Column { get; }

        public object Value => Column == null ? null : GridColumn.GetFieldValue(Row, Column.FieldName);

        public object Data => Row;
    }

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(object oldItem, object newItem)
        {
            OldItem = oldItem;
            NewItem = newItem;
        }

        public object OldItem { get; }

        public object NewItem { get; }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    /// <summary>Column that shows the row's FieldName (a property path; "RowData.Row." in front is the row
    /// itself).</summary>
    public class GridColumn : DependencyObject
    {
        public static readonly DependencyProperty HeaderProperty = Register(nameof(Header), typeof(object), null);
        public static readonly DependencyProperty FieldNameProperty = Register(nameof(FieldName), typeof(string), null);
        public static readonly DependencyProperty VisibleProperty = Register(nameof(Visible), typeof(bool), true);
        public static readonly DependencyProperty WidthProperty = Register(nameof(Width), typeof(double), double.NaN);
        public static readonly DependencyProperty AllowSortingProperty = Register(nameof(AllowSorting), typeof(bool?), null);
        /// <summary>
        /// AllowColumnFiltering and ShowInColumnChooser are stored but Refresh never reads them, so
        /// this stub has no column filter drop-down and no column chooser, unlike DevExpress, which
        /// offers both for each column.
        /// </summary>
        public static readonly DependencyProperty AllowColumnFilteringProperty = Register(nameof(AllowColumnFiltering), typeof(bool?), null);
        public static readonly DependencyProperty ShowInColumnChooserProperty = Register(nameof(ShowInColumnChooser), typeof(bool), true);
        public static readonly DependencyProperty CellTemplateProperty = Register(nameof(CellTemplate), typeof(DataTemplate), null);
        public static readonly DependencyProperty CellTemplateSelectorProperty = Register(nameof(CellTemplateSelector), typeof(DataTemplateSelector), null);

        internal event EventHandler Changed;

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }

        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }

        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }

        public bool? AllowSorting { get => (bool?)GetValue(AllowSortingProperty); set => SetValue(AllowSortingProperty, value); }

        public bool? AllowColumnFiltering { get => (bool?)GetValue(AllowColumnFilteringProperty); set => SetValue(AllowColumnFilteringProperty, value); }

        public bool ShowInColumnChooser { get => (bool)GetValue(ShowInColumnChooserProperty); set => SetValue(ShowInColumnChooserProperty, value); }

        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }

        public DataTemplateSelector CellTemplateSelector { get => (DataTemplateSelector)GetValue(CellTemplateSelectorProperty); set => SetValue(CellTemplateSelectorProperty, value); }

        public string Name { get; set; }

        public object HeaderText => Header ?? FieldName;

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(GridColumn), new PropertyMetadata(defaultValue, (d, e) => ((GridColumn)d).Changed?.Invoke(d, EventArgs.Empty)));

        internal static string RowPath(string fieldName)
        {
            const string prefix = "RowData.Row.";
            return fieldName != null && fieldName.StartsWith(prefix, StringComparison.Ordinal) ? fieldName.Substring(prefix.Length) : fieldName;
        }

        /// <summary>Reads a property path of a row (public properties, then fields).</summary>
        public static object GetFieldValue(object row, string fieldName)
        {
            var value = row;
            var path = RowPath(fieldName);
            if (string.IsNullOrEmpty(path))
                return null;
            foreach (var part in path.Split('.'))
            {
                if (value == null)
                    return null;
                var type = value.GetType();
                var prop = TypeDescriptor.GetProperties(value)[part];
                if (prop != null)
                    value = prop.GetValue(value);
                else
                {
                    var field = type.GetField(part);
                    if (field == null)
                        return null;
                    value = field.GetValue(value);
                }
            }
            return value;
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn> { }

    /// <summary>Group of columns under a common header.</summary>
    [ContentProperty(nameof(Columns))]
    public class GridControlBand : DependencyObject
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridControlBand), new PropertyMetadata(null));

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public string Name { get; set; }
    }

    public enum ShowSearchPanelMode
    {
        Default,
        Always,
        Never,
        HotKey
    }

    /// <summary>The grid's view: options and the operations on the shown rows.</summary>
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty AllowEditingProperty =
            DependencyProperty.Register(nameof(AllowEditing), typeof(bool), typeof(DataViewBase), new PropertyMetadata(true, (d, e) => ((DataViewBase)d).Grid?.Refresh()));

        public static readonly DependencyProperty SearchControlProperty =
            DependencyProperty.Register(nameof(SearchControl), typeof(SearchControl), typeof(DataViewBase), new PropertyMetadata(null, OnSearchControlChanged));

        public static readonly DependencyProperty SearchStringProperty =
            DependencyProperty.Register(nameof(SearchString), typeof(string), typeof(DataViewBase), new PropertyMetadata(null, (d, e) => ((DataViewBase)d).Grid?.ApplySearch()));

        public static readonly DependencyProperty ShowSearchPanelModeProperty =
            DependencyProperty.Register(nameof(ShowSearchPanelMode), typeof(ShowSearchPanelMode), typeof(DataViewBase), new PropertyMetadata(ShowSearchPanelMode.Default));

        public GridControl Grid { get; internal set; }

        public bool AllowEditing { get => (bool)GetValue(AllowEditingProperty); set => SetValue(AllowEditingProperty, value); }

        /// <summary>Rows are filtered by the text of this search control.</summary>
        public SearchControl SearchControl { get => (SearchControl)GetValue(SearchControlProperty); set => SetValue(SearchControlProperty, value); }

        public string SearchString { get => (string)GetValue(SearchStringProperty); set => SetValue(SearchStringProperty, value); }

        /// <summary>
        /// ShowSearchPanelMode is only stored in this stub and draws no panel, unlike DevExpress,
        /// where it decides when a search panel is shown; rows are filtered only through
        /// SearchString or an assigned SearchControl.
        /// </summary>
        public ShowSearchPanelMode ShowSearchPanelMode { get => (ShowSearchPanelMode)GetValue(ShowSearchPanelModeProperty); set => SetValue(ShowSearchPanelModeProperty, value); }

        /// <summary>Handle (index among the grid's rows) of the current item; -1 when there is none.</summary>
        public int FocusedRowHandle => Grid?.CurrentRowHandle ?? -1;

        /// <summary>Scrolls the grid to the row with this handle.</summary>
        public void ScrollIntoView(int rowHandle) => Grid?.ScrollToRow(rowHandle);

        public void ExportToCsv(string filePath)
        {
            var grid = Grid ?? throw new InvalidOperationException("The view belongs to no grid.");
            var sb = new StringBuilder();
            var columns = grid.VisibleColumns().ToList();
            sb.AppendLine(string.Join(",", columns.Select(c => Csv(Convert.ToString(c.HeaderText, CultureInfo.CurrentCulture)))));
            foreach (var row in grid.VisibleRows())
                sb.AppendLine(string.Join(",", columns.Select(c => Csv(GridControl.Text(GridColumn.GetFieldValue(row, c.FieldName))))));
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        public void ExportToXlsx(string filePath)
        {
            var grid = Grid ?? throw new InvalidOperationException("The view belongs to no grid.");
            var columns = grid.VisibleColumns().ToList();
            var rows = new List<IList<object>> { columns.Select(c => (object)Convert.ToString(c.HeaderText, CultureInfo.CurrentCulture)).ToList() };
            rows.AddRange(grid.VisibleRows().Select(r => (IList<object>)columns.Select(c => GridColumn.GetFieldValue(r, c.FieldName)).ToList()));
            XlsxWriter.Write(filePath, rows);
        }

        /// <summary>Header texts and cell texts of the visible columns and rows (for printing).</summary>
        public IList<string[]> GetTable()
        {
            var grid = Grid ?? throw new InvalidOperationException("The view belongs to no grid.");
            var columns = grid.VisibleColumns().ToList();
            var table = new List<string[]> { columns.Select(c => Convert.ToString(c.HeaderText, CultureInfo.CurrentCulture)).ToArray() };
            table.AddRange(grid.VisibleRows().Select(r => columns.Select(c => GridControl.Text(GridColumn.GetFieldValue(r, c.FieldName))).ToArray()));
            return table;
        }

        private static string Csv(string s)
        {
            s = s ?? string.Empty;
            return s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
        }

        private static void OnSearchControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (DataViewBase)d;
            if (e.OldValue is SearchControl oldControl)
                oldControl.TextChanged -= view.SearchControl_TextChanged;
            if (e.NewValue is SearchControl newControl)
            {
                newControl.TextChanged += view.SearchControl_TextChanged;
                view.SearchString = newControl.Text;
            }
        }

        private void SearchControl_TextChanged(object sender, TextChangedEventArgs e) => SearchString = ((SearchControl)sender).Text;
    }

    public abstract class GridViewBase : DataViewBase
    {
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));

        /// <summary>
        /// ShowGroupPanel is only stored in this stub: no group panel is drawn and rows cannot be
        /// grouped, unlike DevExpress, where a true value shows a panel that columns can be dragged
        /// into to group the rows.
        /// </summary>
        public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }
    }

    public class TableView : GridViewBase
    {
        public static readonly DependencyProperty AutoWidthProperty =
            DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(TableView), new PropertyMetadata(false, (d, e) => ((TableView)d).Grid?.Refresh()));

        /// <summary>Columns share the grid's width.</summary>
        public bool AutoWidth { get => (bool)GetValue(AutoWidthProperty); set => SetValue(AutoWidthProperty, value); }
    }

    /// <summary>Grid of rows (ItemsSource) and columns (Columns and the columns of the Bands), shown by a
    /// DataGrid. CurrentItem is the selected row; the view's search control filters the rows.</summary>
    public class GridControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(GridControl), new PropertyMetadata(null, (d, e) => ((GridControl)d).OnItemsSourceChanged()));

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(GridControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((GridControl)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, (d, e) => ((GridControl)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

        private readonly DataGrid dataGrid;

        public GridControl()
        {
            dataGrid = new DataGrid
            {
                AutoGenerateColumns = false,
                SelectionMode = DataGridSelectionMode.Single,
                SelectionUnit = DataGridSelectionUnit.FullRow,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                HeadersVisibility = DataGridHeadersVisibility.Column
            };
            dataGrid.SelectionChanged += (s, e) =>
            {
                if (ReferenceEquals(e.OriginalSource, dataGrid) && !ReferenceEquals(CurrentItem, dataGrid.SelectedItem))
                    CurrentItem = dataGrid.SelectedItem;
            };
            AddVisualChild(dataGrid);
            AddLogicalChild(dataGrid);
            Columns.CollectionChanged += (s, e) => OnColumnsChanged(e);
            Bands.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (GridControlBand band in e.NewItems)
                        band.Columns.CollectionChanged += (s2, e2) => OnColumnsChanged(e2);
                Refresh();
            };
            View = new TableView();
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }

        /// <summary>
        /// SelectedItem only forwards to CurrentItem, and the DataGrid is fixed to one selected
        /// full row, whereas the DevExpress grid has a selection mode that allows several selected
        /// rows.
        /// </summary>
        public object SelectedItem { get => CurrentItem; set => CurrentItem = value; }

        public DataViewBase View { get => (DataViewBase)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();

        public ObservableCollection<GridControlBand> Bands { get; } = new ObservableCollection<GridControlBand>();

        public int VisibleRowCount => dataGrid.Items.Count;

        /// <summary>The columns in their shown order: the bands' columns, then the grid's own.</summary>
        public IEnumerable<GridColumn> AllColumns() => Bands.SelectMany(b => b.Columns).Concat(Columns);

        internal IEnumerable<GridColumn> VisibleColumns() => AllColumns().Where(c => c.Visible);

        internal IEnumerable<object> VisibleRows() => dataGrid.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder);

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < dataGrid.Items.Count ? dataGrid.Items[rowHandle] : null;

        public object GetCellValue(int rowHandle, string fieldName) => GridColumn.GetFieldValue(GetRow(rowHandle), fieldName);

        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => dataGrid;

        protected override IEnumerator LogicalChildren => new object[] { dataGrid, View }.Where(o => o != null).GetEnumerator();

        protected override Size MeasureOverride(Size constraint)
        {
            dataGrid.Measure(constraint);
            return dataGrid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            dataGrid.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        internal static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;

        /// <summary>
        /// Row handles here are plain indices into the DataGrid's sorted and filtered items, and -1
        /// means no row, unlike DevExpress, which gives group rows negative handles and uses
        /// DataControlBase.InvalidRowHandle for no row.
        /// </summary>
        internal int CurrentRowHandle => CurrentItem == null ? -1 : dataGrid.Items.IndexOf(CurrentItem);

        internal void ScrollToRow(int rowHandle)
        {
            var row = GetRow(rowHandle);
            if (row != null)
                dataGrid.ScrollIntoView(row);
        }

        internal void ApplySearch()
        {
            var text = View?.SearchString;
            var view = dataGrid.Items;
            if (string.IsNullOrEmpty(text))
                view.Filter = null;
            else
                view.Filter = row => VisibleColumns().Any(c => Text(GridColumn.GetFieldValue(row, c.FieldName)).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        private void OnItemsSourceChanged()
        {
            dataGrid.ItemsSource = ItemsSource as IEnumerable;
            ApplySearch();
        }

        private void OnCurrentItemChanged(object oldItem, object newItem)
        {
            if (!ReferenceEquals(dataGrid.SelectedItem, newItem))
                dataGrid.SelectedItem = newItem;
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs(oldItem, newItem) { RoutedEvent = null, Source = this });
        }

        private void OnViewChanged(DataViewBase oldView, DataViewBase newView)
        {
            if (oldView != null)
            {
                oldView.Grid = null;
                RemoveLogicalChild(oldView);
            }
            if (newView != null)
            {
                if (newView.Grid != null && newView.Grid != this)
                    throw new InvalidOperationException("The view already belongs to another grid.");
                newView.Grid = this;
                AddLogicalChild(newView);
            }
            Refresh();
            ApplySearch();
        }

        private void OnColumnsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (GridColumn column in e.NewItems)
                    column.Changed += (s, a) => Refresh();
            Refresh();
        }

        /// <summary>Rebuilds the DataGrid's columns from the grid's columns and the view's options.</summary>
        internal void Refresh()
        {
            var view = View;
            var autoWidth = (view as TableView)?.AutoWidth ?? false;
            // Only IsReadOnly follows AllowEditing: the template columns get no editing template,
            // and a WPF DataGridTemplateColumn falls back to its CellTemplate in edit mode, so a
            // cell shows the same read-only content while being edited, unlike DevExpress, which
            // opens an in-place editor.
            dataGrid.IsReadOnly = !(view?.AllowEditing ?? true);
            dataGrid.Columns.Clear();
            // Bands only add their columns ahead of the grid's own Columns in one flat list, and
            // no band header is drawn, unlike DevExpress, which shows each band's header above its
            // columns.
            foreach (var column in AllColumns())
            {
                var template = new DataTemplate();
                var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
                if (column.CellTemplate != null || column.CellTemplateSelector != null)
                {
                    presenter.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellDataConverter(column) });
                    if (column.CellTemplate != null)
                        presenter.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate);
                    else
                        presenter.SetValue(ContentPresenter.ContentTemplateSelectorProperty, column.CellTemplateSelector);
                    template.VisualTree = presenter;
                }
                else
                {
                    var text = new FrameworkElementFactory(typeof(TextBlock));
                    text.SetBinding(TextBlock.TextProperty, new Binding(GridColumn.RowPath(column.FieldName)) { Mode = BindingMode.OneWay });
                    template.VisualTree = text;
                }
                var dgc = new DataGridTemplateColumn
                {
                    Header = column.HeaderText,
                    CellTemplate = template,
                    Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed,
                    CanUserSort = column.AllowSorting ?? true,
                    SortMemberPath = GridColumn.RowPath(column.FieldName)
                };
                if (!double.IsNaN(column.Width))
                    dgc.Width = new DataGridLength(column.Width);
                else if (autoWidth)
                    dgc.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                dataGrid.Columns.Add(dgc);
            }
        }

        private sealed class CellDataConverter : IValueConverter
        {
            private readonly GridColumn column;

            public CellDataConverter(GridColumn column)
            {
                this.column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new EditGridCellData(value, column);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }
}
