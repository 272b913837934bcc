// Stand-in for the DevExpress XtraCharts ChartControl: holds the series and the diagram and draws them on a ZedGraph control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ZedGraph;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// A chart of time series. Series with their own secondary axis are drawn against it
    /// (Near: left, Far: right), the others against the primary value axis. The ZedGraph pane is
    /// rebuilt from the series and diagram before the next paint or image export after a change.
    /// </summary>
    public class ChartControl : Control
    {
        private readonly ChartSurface surface;
        private Diagram diagram;
        private bool dirty = true;

        public ChartControl()
        {
            Series = new SeriesCollection(this);
            surface = new ChartSurface(this) { Dock = DockStyle.Fill, IsShowPointValues = true };
            GraphPane pane = surface.GraphPane;
            pane.Title.IsVisible = false;
            pane.XAxis.Type = AxisType.Date;
            pane.XAxis.Title.IsVisible = false;
            pane.YAxis.Title.IsVisible = false;
            pane.Y2Axis.IsVisible = false;
            pane.Legend.Position = LegendPos.Bottom;
            pane.Border.IsVisible = false;
            Controls.Add(surface);
        }

        public SeriesCollection Series { get; private set; }

        public Diagram Diagram
        {
            get { return diagram; }
            set
            {
                if (diagram != null)
                    diagram.Chart = null;
                diagram = value;
                if (diagram != null)
                    diagram.Chart = this;
                MarkDirty();
            }
        }

        /// <summary>
        /// Writes the chart as drawn (at least 800 x 600 pixels when the control is smaller).
        /// </summary>
        public void ExportToImage(string filePath, ImageFormat format)
        {
            SyncPane();
            // The stub renders the image at no less than 800 x 600 pixels, whatever the control's
            // size. DevExpress exports at the chart's current size.
            using (Bitmap image = surface.GraphPane.GetImage(Math.Max(Width, 800), Math.Max(Height, 600), 96f))
            {
                image.Save(filePath, format);
            }
            MarkDirty();
        }

        internal void MarkDirty()
        {
            dirty = true;
            surface?.Invalidate();
        }

        private void SyncPane()
        {
            dirty = false;
            GraphPane pane = surface.GraphPane;
            pane.CurveList.Clear();
            while (pane.YAxisList.Count > 1)
                pane.YAxisList.RemoveAt(pane.YAxisList.Count - 1);
            while (pane.Y2AxisList.Count > 1)
                pane.Y2AxisList.RemoveAt(pane.Y2AxisList.Count - 1);

            var placed = new Dictionary<Axis2D, KeyValuePair<bool, int>>();
            if (diagram != null)
            {
                foreach (Axis2D axis in diagram.SecondaryAxes)
                {
                    bool far = axis.Alignment == AxisAlignment.Far;
                    Axis drawn;
                    if (far)
                    {
                        drawn = new Y2Axis(axis.Name);
                        pane.Y2AxisList.Add((Y2Axis)drawn);
                        placed[axis] = new KeyValuePair<bool, int>(true, pane.Y2AxisList.Count - 1);
                    }
                    else
                    {
                        drawn = new YAxis(axis.Name);
                        pane.YAxisList.Add((YAxis)drawn);
                        placed[axis] = new KeyValuePair<bool, int>(false, pane.YAxisList.Count - 1);
                    }
                    drawn.Title.IsVisible = false;
                    drawn.Color = axis.Color;
                    drawn.MajorTic.Color = axis.Color;
                    drawn.MinorTic.Color = axis.Color;
                    drawn.MajorTic.IsOpposite = false;
                    drawn.MinorTic.IsOpposite = false;
                    drawn.MajorGrid.IsZeroLine = false;
                    drawn.Scale.FontSpec.FontColor = axis.Label.TextColor;
                    drawn.IsVisible = axis.Visibility != Utils.DefaultBoolean.False;
                }
            }

            bool primaryUsed = false;
            foreach (Series series in Series)
            {
                if (!series.Visible)
                    continue;

                Color color = series.View.Color.IsEmpty ? Color.Black : series.View.Color;
                // Views that are not XY line views are drawn as markers with no line in this stub,
                // so bar or area views lose their shape. DevExpress draws each view type in its
                // own style.
                var view = series.View as XYDiagram2DSeriesViewBase;
                LineItem curve = new LineItem(series.Name, GetPoints(series), color, SymbolType.Circle);
                curve.Symbol.Fill = new Fill(color);
                curve.Symbol.Size = 5;
                curve.Symbol.IsVisible = view == null || view.Markers;
                curve.Line.IsVisible = view != null;
                curve.Label.IsVisible = series.ShowInLegend;
                if (view != null)
                {
                    curve.Line.Width = view.LineStyle.Thickness;
                    curve.Line.Style = ToDrawing(view.LineStyle.DashStyle);
                    curve.Line.IsAntiAlias = view.AntiAlias;
                }

                if (view?.ValueAxis != null && placed.TryGetValue(view.ValueAxis, out KeyValuePair<bool, int> place))
                {
                    curve.IsY2Axis = place.Key;
                    curve.YAxisIndex = place.Value;
                }
                else
                {
                    primaryUsed = true;
                }
                pane.CurveList.Add(curve);
            }

            pane.YAxis.IsVisible = primaryUsed || pane.CurveList.Count == 0;
            pane.Y2Axis.IsVisible = false;
            pane.AxisChange();
        }

        private static PointPairList GetPoints(Series series)
        {
            PointPairList list = new PointPairList();
            foreach (SeriesPoint point in series.Points)
            {
                // The stub uses only each point's DateTimeArgument and its first value. DevExpress
                // also plots numeric and qualitative arguments and views with several values per
                // point.
                list.Add(XDate.DateTimeToXLDate(point.DateTimeArgument), point.Values.Length > 0 ? point.Values[0] : double.NaN);
            }
            return list;
        }

        private static System.Drawing.Drawing2D.DashStyle ToDrawing(DashStyle style)
        {
            // DashDot, DashDotDot and any other style fall to Solid here. DevExpress draws these
            // styles as given.
            switch (style)
            {
                case DashStyle.Dot: return System.Drawing.Drawing2D.DashStyle.Dot;
                case DashStyle.Dash: return System.Drawing.Drawing2D.DashStyle.Dash;
                default: return System.Drawing.Drawing2D.DashStyle.Solid;
            }
        }

        /// <summary>
        /// The ZedGraph control inside the chart; brings the pane up to date before painting.
        /// </summary>
        private class ChartSurface : ZedGraphControl
        {
            private readonly ChartControl owner;

            public ChartSurface(ChartControl owner)
            {
                this.owner = owner;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                if (owner.dirty)
                    owner.SyncPane();
                base.OnPaint(e);
            }
        }
    }
}
