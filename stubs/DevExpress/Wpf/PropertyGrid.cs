// Stand-in for DevExpress WPF PropertyGrid (DevExpress.Xpf.PropertyGrid): a property grid on plain WPF that
// lists the browsable properties of SelectedObject (by category) with an editor each.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.PropertyGrid
{
    /// <summary>Sets the editor of the property at Path.</summary>
    public class PropertyDefinition : DependencyObject
    {
        /// <summary>
        /// Path, Header, IsReadOnly and EditSettings are plain CLR properties in this stub, so XAML
        /// cannot bind them. In DevExpress they are dependency properties.
        /// </summary>
        public string Path { get; set; }

        public object Header { get; set; }

        public bool IsReadOnly { get; set; }

        public BaseEditSettings EditSettings { get; set; }
    }

    /// <summary>One row per browsable property of SelectedObject: its display name and an editor (check box
    /// for bool, combo box for enums, text box otherwise, a button edit where a PropertyDefinition gives
    /// ButtonEditSettings), grouped under the category headers when ShowCategories is set. Edits go to the
    /// object at once through two-way bindings.</summary>
    [ContentProperty(nameof(PropertyDefinitions))]
    public class PropertyGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl), new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).Rebuild()));

        public static readonly DependencyProperty ShowCategoriesProperty =
            DependencyProperty.Register(nameof(ShowCategories), typeof(bool), typeof(PropertyGridControl), new PropertyMetadata(true, (d, e) => ((PropertyGridControl)d).Rebuild()));

        public static readonly DependencyProperty SelectedPropertyPathProperty =
            DependencyProperty.Register(nameof(SelectedPropertyPath), typeof(string), typeof(PropertyGridControl), new PropertyMetadata(null, (d, e) => ((PropertyGridControl)d).FocusSelected()));

        private readonly ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();

        public PropertyGridControl()
        {
            PropertyDefinitions.CollectionChanged += (s, e) => Rebuild();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            scroll.Content = grid;
            Content = scroll;
        }

        public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }

        public bool ShowCategories { get => (bool)GetValue(ShowCategoriesProperty); set => SetValue(ShowCategoriesProperty, value); }

        /// <summary>Path of the selected row; setting it focuses that row's editor.</summary>
        public string SelectedPropertyPath { get => (string)GetValue(SelectedPropertyPathProperty); set => SetValue(SelectedPropertyPathProperty, value); }

        public ObservableCollection<PropertyDefinition> PropertyDefinitions { get; } = new ObservableCollection<PropertyDefinition>();

        private void Rebuild()
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            var target = SelectedObject;
            if (target == null)
                return;
            var properties = TypeDescriptor.GetProperties(target).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);
            var groups = ShowCategories
                ? properties.GroupBy(p => p.Category ?? CategoryAttribute.Default.Category).OrderBy(g => g.Key)
                : properties.GroupBy(p => string.Empty);
            foreach (var group in groups)
            {
                if (ShowCategories)
                {
                    var header = new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Background = SystemColors.ControlBrush, Padding = new Thickness(2) };
                    AddRow(header, null);
                }
                foreach (var property in group.OrderBy(p => p.DisplayName))
                {
                    var definition = PropertyDefinitions.FirstOrDefault(d => d.Path == property.Name);
                    var label = new TextBlock { Text = definition?.Header?.ToString() ?? property.DisplayName, ToolTip = property.Description, Margin = new Thickness(4, 2, 4, 2) };
                    AddRow(label, CreateEditor(target, property, definition));
                }
            }
            FocusSelected();
        }

        private void AddRow(FrameworkElement label, FrameworkElement editor)
        {
            var row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            System.Windows.Controls.Grid.SetRow(label, row);
            if (editor == null)
                System.Windows.Controls.Grid.SetColumnSpan(label, 2);
            grid.Children.Add(label);
            if (editor != null)
            {
                System.Windows.Controls.Grid.SetRow(editor, row);
                System.Windows.Controls.Grid.SetColumn(editor, 1);
                editor.Margin = new Thickness(2);
                grid.Children.Add(editor);
            }
        }

        private static FrameworkElement CreateEditor(object target, PropertyDescriptor property, PropertyDefinition definition)
        {
            var readOnly = property.IsReadOnly || (definition?.IsReadOnly ?? false);
            var binding = new Binding(property.Name)
            {
                Source = target,
                Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                ValidatesOnExceptions = true
            };
            FrameworkElement editor;
            DependencyProperty valueProperty;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (definition?.EditSettings is ButtonEditSettings settings)
            {
                var edit = new ButtonEdit { AllowDefaultButton = settings.AllowDefaultButton, IsTextEditable = settings.IsTextEditable && !readOnly };
                edit.DefaultButtonClick += (s, e) => settings.RaiseDefaultButtonClick(s, e);
                editor = edit;
                valueProperty = TextBox.TextProperty;
            }
            else if (type == typeof(bool))
            {
                editor = new CheckBox { IsEnabled = !readOnly, VerticalAlignment = VerticalAlignment.Center };
                valueProperty = CheckBox.IsCheckedProperty;
            }
            else if (type.IsEnum)
            {
                editor = new ComboBox { ItemsSource = Enum.GetValues(type), IsEnabled = !readOnly };
                valueProperty = ComboBox.SelectedItemProperty;
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }
            else
            {
                // Any other type gets a plain text box here, so objects whose type converter is
                // expandable show as one line of text. The DevExpress grid expands such objects
                // into rows of their own.
                editor = new TextBox { IsReadOnly = readOnly };
                valueProperty = TextBox.TextProperty;
                if (property.Converter != null && property.PropertyType != typeof(string))
                    binding.Converter = new DescriptorConverter(property);
            }
            editor.Tag = property.Name;
            editor.SetBinding(valueProperty, binding);
            return editor;
        }

        private void FocusSelected()
        {
            var path = SelectedPropertyPath;
            if (path == null)
                return;
            var editor = grid.Children.OfType<FrameworkElement>().FirstOrDefault(e => Equals(e.Tag, path));
            editor?.Focus();
            editor?.BringIntoView();
        }

        /// <summary>Converts between the property's value and its text with the property's TypeConverter.</summary>
        private sealed class DescriptorConverter : IValueConverter
        {
            private readonly PropertyDescriptor property;

            public DescriptorConverter(PropertyDescriptor property)
            {
                this.property = property;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value == null ? string.Empty : property.Converter.ConvertToString(null, culture, value);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                property.Converter.ConvertFromString(null, culture, value as string ?? string.Empty);
        }
    }
}
