// Stand-in for the DevExpress XtraCharts series views (line, swift plot, point) that MesVis sets up; ChartControl draws them with ZedGraph.
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// Look of a series. Every change marks the owning chart for redrawing.
    /// </summary>
    public abstract class SeriesViewBase
    {
        private Color color = Color.Empty;

        internal Series Owner { get; set; }

        public Color Color
        {
            get { return color; }
            set { color = value; Changed(); }
        }

        internal void Changed()
        {
            Owner?.Changed();
        }
    }

    /// <summary>
    /// Points without lines.
    /// </summary>
    public class PointSeriesView : SeriesViewBase
    {
    }

    /// <summary>
    /// Pattern, width and joins of a drawn line.
    /// </summary>
    public class LineStyle
    {
        private readonly SeriesViewBase view;
        private DashStyle dashStyle = DashStyle.Solid;
        private int thickness = 2;

        internal LineStyle(SeriesViewBase view)
        {
            this.view = view;
        }

        public DashStyle DashStyle
        {
            get { return dashStyle; }
            set { dashStyle = value; view.Changed(); }
        }

        public int Thickness
        {
            get { return thickness; }
            set { thickness = value; view.Changed(); }
        }

        public LineJoin LineJoin { get; set; }
    }

    /// <summary>
    /// Common part of the 2D line views: the line style and the value axis (null: the diagram's
    /// primary axis).
    /// </summary>
    public abstract class XYDiagram2DSeriesViewBase : SeriesViewBase
    {
        private Axis2D axisY;

        protected XYDiagram2DSeriesViewBase()
        {
            LineStyle = new LineStyle(this);
        }

        public LineStyle LineStyle { get; private set; }

        public SeriesAggregateFunction AggregateFunction { get; set; }

        internal Axis2D ValueAxis
        {
            get { return axisY; }
            set { axisY = value; Changed(); }
        }

        internal abstract bool AntiAlias { get; }

        internal abstract bool Markers { get; }
    }

    public class LineSeriesView : XYDiagram2DSeriesViewBase
    {
        private DefaultBoolean markerVisibility = DefaultBoolean.Default;
        private DefaultBoolean enableAntialiasing = DefaultBoolean.Default;

        public SecondaryAxisY AxisY
        {
            get { return ValueAxis as SecondaryAxisY; }
            set { ValueAxis = value; }
        }

        public DefaultBoolean EnableAntialiasing
        {
            get { return enableAntialiasing; }
            set { enableAntialiasing = value; Changed(); }
        }

        public DefaultBoolean MarkerVisibility
        {
            get { return markerVisibility; }
            set { markerVisibility = value; Changed(); }
        }

        internal override bool AntiAlias => EnableAntialiasing != DefaultBoolean.False;

        internal override bool Markers => MarkerVisibility == DefaultBoolean.True;
    }

    /// <summary>
    /// Fast line view: no markers.
    /// </summary>
    public class SwiftPlotSeriesView : XYDiagram2DSeriesViewBase
    {
        private bool antialiasing;

        public SwiftPlotDiagramSecondaryAxisY AxisY
        {
            get { return ValueAxis as SwiftPlotDiagramSecondaryAxisY; }
            set { ValueAxis = value; }
        }

        public bool Antialiasing
        {
            get { return antialiasing; }
            set { antialiasing = value; Changed(); }
        }

        internal override bool AntiAlias => Antialiasing;

        internal override bool Markers => false;
    }
}
