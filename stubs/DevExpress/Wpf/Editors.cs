// Stand-in for DevExpress WPF Editors (DevExpress.Xpf.Editors and .Settings): check edit, text and button
// edits, search control, toggle switch, flyout and the button-edit settings, on plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    /// <summary>A check box.</summary>
    public class CheckEdit : CheckBox
    {
        public event EditValueChangedEventHandler EditValueChanged;

        public object EditValue { get => IsChecked; set => IsChecked = value as bool?; }

        /// <summary>
        /// The old and new values are fixed as false and true, and the indeterminate state has no
        /// override. A move to null therefore raises nothing, and a move from null reports false as
        /// the old value, whereas DevExpress CheckEdit reports the real values.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(false, true));
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(true, false));
        }
    }

    /// <summary>Text box whose text is its edit value.</summary>
    public class TextEdit : TextBox
    {
        public static readonly DependencyProperty IsTextEditableProperty =
            DependencyProperty.Register(nameof(IsTextEditable), typeof(bool), typeof(TextEdit), new PropertyMetadata(true, (d, e) => ((TextEdit)d).IsReadOnly = !(bool)e.NewValue));

        private string lastText = string.Empty;

        public event EditValueChangedEventHandler EditValueChanged;

        public bool IsTextEditable { get => (bool)GetValue(IsTextEditableProperty); set => SetValue(IsTextEditableProperty, value); }

        /// <summary>
        /// Here EditValue is always the text, so a number set into it comes back as a string. A
        /// DevExpress TextEdit keeps the value it was given.
        /// </summary>
        public object EditValue { get => Text; set => Text = value?.ToString(); }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            var old = lastText;
            lastText = Text;
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(old, Text));
        }
    }

    /// <summary>Text edit with a "..." button at its right (AllowDefaultButton) that raises DefaultButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty =
            DependencyProperty.Register(nameof(AllowDefaultButton), typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

        public static readonly RoutedEvent DefaultButtonClickEvent =
            EventManager.RegisterRoutedEvent(nameof(DefaultButtonClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonEdit));

        static ButtonEdit()
        {
            var root = new FrameworkElementFactory(typeof(Border));
            root.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            root.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            root.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, "...");
            button.SetValue(Control.PaddingProperty, new Thickness(4, 0, 4, 0));
            button.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding(nameof(AllowDefaultButton))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if ((s as FrameworkElement)?.TemplatedParent is ButtonEdit edit)
                    edit.RaiseEvent(new RoutedEventArgs(DefaultButtonClickEvent, edit));
                e.Handled = true;
            }));
            dock.AppendChild(button);
            var host = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            host.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            host.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            dock.AppendChild(host);
            root.AppendChild(dock);
            TemplateProperty.OverrideMetadata(typeof(ButtonEdit), new FrameworkPropertyMetadata(new ControlTemplate(typeof(ButtonEdit)) { VisualTree = root }));
        }

        public bool AllowDefaultButton { get => (bool)GetValue(AllowDefaultButtonProperty); set => SetValue(AllowDefaultButtonProperty, value); }

        public event RoutedEventHandler DefaultButtonClick
        {
            add => AddHandler(DefaultButtonClickEvent, value);
            remove => RemoveHandler(DefaultButtonClickEvent, value);
        }
    }

    /// <summary>Text box whose text filters the grid view that names it as its SearchControl.</summary>
    public class SearchControl : TextBox
    {
        public string SearchText { get => Text; set => Text = value; }
    }

    /// <summary>A two-state switch.</summary>
    public class ToggleSwitch : CheckBox
    {
        /// <summary>
        /// These contents are only stored: nothing in this stub shows them, while DevExpress
        /// displays them on the switch.
        /// </summary>
        public object CheckedStateContent { get; set; }

        public object UncheckedStateContent { get; set; }
    }

    /// <summary>A popup shown next to its placement target; its content is the popup's child.</summary>
    [ContentProperty("Child")]
    public class FlyoutControl : Popup
    {
        public FlyoutControl()
        {
            AllowsTransparency = true;
            Placement = PlacementMode.Top;
        }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>Describes the editor a property grid row uses.</summary>
    public abstract class BaseEditSettings : DependencyObject { }

    public class TextEditSettings : BaseEditSettings { }

    /// <summary>Settings of a button edit: its default button raises DefaultButtonClick (with the editor as
    /// sender).</summary>
    public class ButtonEditSettings : TextEditSettings
    {
        public bool AllowDefaultButton { get; set; } = true;

        public bool IsTextEditable { get; set; } = true;

        public event RoutedEventHandler DefaultButtonClick;

        internal void RaiseDefaultButtonClick(object editor, RoutedEventArgs e) => DefaultButtonClick?.Invoke(editor, e);
    }
}
