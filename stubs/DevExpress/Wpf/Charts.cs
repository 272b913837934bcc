// Stand-in for DevExpress WPF Charts (DevExpress.Xpf.Charts): chart control, simple 2D diagram and pie
// series drawn with plain WPF drawing (slices from the points or the bound data source, with labels).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public enum PieLabelPosition
    {
        Outside,
        Inside,
        TwoColumns,
        Radial,
        Tangent
    }

    /// <summary>Labels of a series; the pie label position is attached to it.</summary>
    public class SeriesLabel : DependencyObject
    {
        public static readonly DependencyProperty TextPatternProperty =
            DependencyProperty.Register(nameof(TextPattern), typeof(string), typeof(SeriesLabel), new PropertyMetadata(null, (d, e) => ((SeriesLabel)d).Changed?.Invoke(d, EventArgs.Empty)));

        internal event EventHandler Changed;

        /// <summary>"{A}" is the argument, "{V}" the value, "{VP}" the share in percent.</summary>
        public string TextPattern { get => (string)GetValue(TextPatternProperty); set => SetValue(TextPatternProperty, value); }

        internal void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class SeriesPoint : DependencyObject
    {
        public SeriesPoint() { }

        public SeriesPoint(object argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        public static readonly DependencyProperty ArgumentProperty = DependencyProperty.Register(nameof(Argument), typeof(object), typeof(SeriesPoint));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double), typeof(SeriesPoint));
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(Brush), typeof(SeriesPoint));

        public object Argument { get => GetValue(ArgumentProperty); set => SetValue(ArgumentProperty, value); }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
    }

    /// <summary>Series: its points, or points made from DataSource items through ArgumentDataMember,
    /// ValueDataMember and ColorDataMember (a colour, brush or colour text).</summary>
    [ContentProperty(nameof(Points))]
    public abstract class Series : Control
    {
        public static readonly DependencyProperty DataSourceProperty = Register(nameof(DataSource), typeof(object), null);
        public static readonly DependencyProperty ArgumentDataMemberProperty = Register(nameof(ArgumentDataMember), typeof(string), null);
        public static readonly DependencyProperty ValueDataMemberProperty = Register(nameof(ValueDataMember), typeof(string), null);
        public static readonly DependencyProperty ColorDataMemberProperty = Register(nameof(ColorDataMember), typeof(string), null);
        public static readonly DependencyProperty LabelsVisibilityProperty = Register(nameof(LabelsVisibility), typeof(bool), false);
        public static readonly DependencyProperty LabelProperty = Register(nameof(Label), typeof(SeriesLabel), null);
        public static readonly DependencyProperty DisplayNameProperty = Register(nameof(DisplayName), typeof(string), null);
        public static readonly DependencyProperty BrushProperty = Register(nameof(Brush), typeof(Brush), null);

        private static readonly Brush[] Palette =
        {
            Brushes.SteelBlue, Brushes.DarkOrange, Brushes.ForestGreen, Brushes.Firebrick, Brushes.MediumPurple,
            Brushes.SaddleBrown, Brushes.HotPink, Brushes.Gray, Brushes.Olive, Brushes.DarkCyan
        };

        protected Series()
        {
            Points.CollectionChanged += (s, e) => InvalidateVisual();
            Label = new SeriesLabel();
        }

        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }

        public string ArgumentDataMember { get => (string)GetValue(ArgumentDataMemberProperty); set => SetValue(ArgumentDataMemberProperty, value); }

        public string ValueDataMember { get => (string)GetValue(ValueDataMemberProperty); set => SetValue(ValueDataMemberProperty, value); }

        public string ColorDataMember { get => (string)GetValue(ColorDataMemberProperty); set => SetValue(ColorDataMemberProperty, value); }

        public bool LabelsVisibility { get => (bool)GetValue(LabelsVisibilityProperty); set => SetValue(LabelsVisibilityProperty, value); }

        public SeriesLabel Label { get => (SeriesLabel)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

        public string DisplayName { get => (string)GetValue(DisplayNameProperty); set => SetValue(DisplayNameProperty, value); }

        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }

        public ObservableCollection<SeriesPoint> Points { get; } = new ObservableCollection<SeriesPoint>();

        /// <summary>The points to draw with their brushes.</summary>
        public IList<(object Argument, double Value, Brush Brush)> GetDrawnPoints()
        {
            var result = new List<(object, double, Brush)>();
            if (DataSource is IEnumerable items && !(DataSource is string))
            {
                foreach (var item in items)
                {
                    var value = Convert.ToDouble(Member(item, ValueDataMember) ?? 0, CultureInfo.InvariantCulture);
                    result.Add((Member(item, ArgumentDataMember), value, ToBrush(Member(item, ColorDataMember)) ?? Palette[result.Count % Palette.Length]));
                }
            }
            else
            {
                foreach (var p in Points)
                    result.Add((p.Argument, p.Value, p.Brush ?? Brush ?? Palette[result.Count % Palette.Length]));
            }
            return result;
        }

        internal string LabelText(object argument, double value, double total)
        {
            // Only {A}, {V}, {VP} and {VP:P0} are replaced, by plain text substitution. Other
            // placeholders and format specifiers such as {V:N2} stay in the label as written,
            // whereas DevExpress formats each placeholder with its specifier.
            var pattern = Label?.TextPattern ?? "{V}";
            var percent = total > 0 ? value / total * 100 : 0;
            return pattern.Replace("{A}", Convert.ToString(argument, CultureInfo.CurrentCulture))
                .Replace("{VP:P0}", (percent / 100).ToString("P0", CultureInfo.CurrentCulture))
                .Replace("{VP}", percent.ToString("0.#", CultureInfo.CurrentCulture) + "%")
                .Replace("{V}", value.ToString(CultureInfo.CurrentCulture));
        }

        private static object Member(object item, string member)
        {
            if (item == null)
                return null;
            if (string.IsNullOrEmpty(member))
                return item;
            return TypeDescriptor.GetProperties(item)[member]?.GetValue(item);
        }

        private static Brush ToBrush(object value)
        {
            switch (value)
            {
                case Brush b:
                    return b;
                case Color c:
                    return new SolidColorBrush(c);
                case System.Drawing.Color dc:
                    return new SolidColorBrush(Color.FromArgb(dc.A, dc.R, dc.G, dc.B));
                case string s when !string.IsNullOrWhiteSpace(s):
                    try
                    {
                        return (Brush)new BrushConverter().ConvertFromString(s);
                    }
                    catch (FormatException)
                    {
                        return null;
                    }
                default:
                    return null;
            }
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(Series), new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender, OnPropertyChanged));

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (Series)d;
            if (e.Property == DataSourceProperty)
            {
                if (e.OldValue is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= series.DataSource_CollectionChanged;
                if (e.NewValue is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += series.DataSource_CollectionChanged;
            }
            if (e.Property == LabelProperty)
            {
                if (e.OldValue is SeriesLabel oldLabel)
                    oldLabel.Changed -= series.Label_Changed;
                if (e.NewValue is SeriesLabel newLabel)
                    newLabel.Changed += series.Label_Changed;
            }
        }

        private void DataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => InvalidateVisual();

        private void Label_Changed(object sender, EventArgs e) => InvalidateVisual();
    }

    /// <summary>Pie series; the label position is attached to its SeriesLabel.</summary>
    public abstract class PieSeries : Series
    {
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.RegisterAttached("LabelPosition", typeof(PieLabelPosition), typeof(PieSeries), new PropertyMetadata(PieLabelPosition.Outside, (d, e) => (d as SeriesLabel)?.RaiseChanged()));

        public static readonly DependencyProperty HoleRadiusPercentProperty =
            DependencyProperty.Register(nameof(HoleRadiusPercent), typeof(double), typeof(PieSeries), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static PieLabelPosition GetLabelPosition(SeriesLabel label) => (PieLabelPosition)label.GetValue(LabelPositionProperty);

        public static void SetLabelPosition(SeriesLabel label, PieLabelPosition position) => label.SetValue(LabelPositionProperty, position);

        public double HoleRadiusPercent { get => (double)GetValue(HoleRadiusPercentProperty); set => SetValue(HoleRadiusPercentProperty, value); }
    }

    /// <summary>Pie drawn into the series' area; labels inside the slices or outside the pie.</summary>
    public class PieSeries2D : PieSeries
    {
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var points = GetDrawnPoints().Where(p => p.Value > 0).ToList();
            var total = points.Sum(p => p.Value);
            if (total <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            var position = Label == null ? PieLabelPosition.Outside : GetLabelPosition(Label);
            // Only Inside puts labels into the slices. Outside, TwoColumns, Radial and Tangent all
            // draw the same text centred at a fixed distance beyond the rim. DevExpress instead
            // arranges these in columns or turns them along the radius or tangent.
            var outside = LabelsVisibility && position != PieLabelPosition.Inside;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            var radius = Math.Min(ActualWidth, ActualHeight) / 2 * (outside ? 0.65 : 0.95);
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double start = -90;
            foreach (var p in points)
            {
                var sweep = p.Value / total * 360;
                dc.DrawGeometry(p.Brush, new Pen(Brushes.White, 1), Slice(center, radius, radius * HoleRadiusPercent / 100, start, sweep));
                if (LabelsVisibility)
                {
                    var mid = (start + sweep / 2) * Math.PI / 180;
                    var distance = outside ? radius * 1.2 : radius * 0.65;
                    var text = new FormattedText(LabelText(p.Argument, p.Value, total), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, FontSize,
                        outside ? Foreground ?? Brushes.Black : Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    var at = new Point(center.X + distance * Math.Cos(mid), center.Y + distance * Math.Sin(mid));
                    dc.DrawText(text, new Point(at.X - text.Width / 2, at.Y - text.Height / 2));
                }
                start += sweep;
            }
        }

        private static Geometry Slice(Point c, double r, double inner, double startDeg, double sweepDeg)
        {
            if (sweepDeg >= 359.999)
            {
                var full = new EllipseGeometry(c, r, r);
                return inner > 0 ? new CombinedGeometry(GeometryCombineMode.Exclude, full, new EllipseGeometry(c, inner, inner)) : (Geometry)full;
            }
            Point At(double radius, double deg) => new Point(c.X + radius * Math.Cos(deg * Math.PI / 180), c.Y + radius * Math.Sin(deg * Math.PI / 180));
            var figure = new PathFigure { StartPoint = At(inner, startDeg), IsClosed = true };
            figure.Segments.Add(new LineSegment(At(r, startDeg), true));
            figure.Segments.Add(new ArcSegment(At(r, startDeg + sweepDeg), new Size(r, r), 0, sweepDeg > 180, SweepDirection.Clockwise, true));
            figure.Segments.Add(new LineSegment(At(inner, startDeg + sweepDeg), true));
            if (inner > 0)
                figure.Segments.Add(new ArcSegment(At(inner, startDeg), new Size(inner, inner), 0, sweepDeg > 180, SweepDirection.Counterclockwise, true));
            return new PathGeometry(new[] { figure });
        }
    }

    /// <summary>Diagram that lays its series out side by side.</summary>
    [ContentProperty(nameof(Series))]
    public abstract class Diagram : ContentControl
    {
        private readonly UniformGrid panel = new UniformGrid { Rows = 1 };

        protected Diagram()
        {
            Content = panel;
            Series.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (Series old in e.OldItems)
                        panel.Children.Remove(old);
                if (e.NewItems != null)
                    foreach (Series added in e.NewItems)
                        panel.Children.Add(added);
            };
        }

        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();
    }

    public class SimpleDiagram2D : Diagram { }

    public class Legend : Control { }

    /// <summary>The chart: shows its diagram.</summary>
    [ContentProperty(nameof(Diagram))]
    public class ChartControl : ContentControl
    {
        public Diagram Diagram
        {
            get => Content as Diagram;
            set => Content = value;
        }

        /// <summary>
        /// Only stored; nothing draws it, while a DevExpress chart shows its legend beside the
        /// diagram.
        /// </summary>
        public Legend Legend { get; set; }

        /// <summary>
        /// Has no effect here; the pie is always drawn at once, without animation.
        /// </summary>
        public bool AnimationMode { get; set; }
    }
}
