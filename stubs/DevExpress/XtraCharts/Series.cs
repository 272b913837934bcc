// Stand-in for the DevExpress XtraCharts Series, SeriesPoint and their collections as MesVis uses them; ChartControl draws them with ZedGraph.
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// One point: a time argument and its values (the first value is drawn).
    /// </summary>
    public class SeriesPoint
    {
        /// <summary>
        /// The values are a plain array here, while the DevExpress constructor takes them as params
        /// double[], so callers of this stub must pass an array.
        /// </summary>
        public SeriesPoint(DateTime argument, double[] values)
        {
            DateTimeArgument = argument;
            Values = values;
        }

        public DateTime DateTimeArgument { get; private set; }

        public double[] Values { get; private set; }
    }

    /// <summary>
    /// Points of a series. Between BeginUpdate and EndUpdate changes do not redraw the chart.
    /// </summary>
    public class SeriesPointCollection : IEnumerable<SeriesPoint>
    {
        private readonly List<SeriesPoint> points = new List<SeriesPoint>();
        private readonly Series owner;
        private int updateLevel;

        internal SeriesPointCollection(Series owner)
        {
            this.owner = owner;
        }

        public int Count => points.Count;

        public SeriesPoint this[int index] => points[index];

        public void Add(SeriesPoint point)
        {
            points.Add(point);
            Changed();
        }

        public void AddRange(SeriesPoint[] range)
        {
            points.AddRange(range);
            Changed();
        }

        public void Clear()
        {
            points.Clear();
            Changed();
        }

        public void BeginUpdate()
        {
            updateLevel++;
        }

        public void EndUpdate()
        {
            if (updateLevel > 0)
                updateLevel--;
            Changed();
        }

        private void Changed()
        {
            if (updateLevel == 0)
                owner.Changed();
        }

        public IEnumerator<SeriesPoint> GetEnumerator() => points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => points.GetEnumerator();
    }

    /// <summary>
    /// A named series of points drawn with its view.
    /// </summary>
    public class Series
    {
        private SeriesViewBase view;
        private bool visible = true;
        private bool showInLegend = true;

        public Series(string name, ViewType viewType)
        {
            Name = name;
            Points = new SeriesPointCollection(this);
            View = viewType == ViewType.SwiftPlot ? (SeriesViewBase)new SwiftPlotSeriesView() : new LineSeriesView();
        }

        public string Name { get; set; }

        public SeriesPointCollection Points { get; private set; }

        /// <summary>
        /// DataSource is only stored in this stub: no points are created from it and setting it
        /// does not mark the chart for redrawing, whereas DevExpress builds series points from a
        /// bound data source.
        /// </summary>
        public object DataSource { get; set; }

        public ScaleType ArgumentScaleType { get; set; }

        public ScaleType ValueScaleType { get; set; }

        public SeriesViewBase View
        {
            get { return view; }
            set
            {
                if (view != null)
                    view.Owner = null;
                view = value;
                if (view != null)
                    view.Owner = this;
                Changed();
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Changed(); }
        }

        public bool ShowInLegend
        {
            get { return showInLegend; }
            set { showInLegend = value; Changed(); }
        }

        internal ChartControl Chart { get; set; }

        internal void Changed()
        {
            Chart?.MarkDirty();
        }
    }

    /// <summary>
    /// The series of a chart, in drawing order.
    /// </summary>
    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly List<Series> items = new List<Series>();
        private readonly ChartControl chart;

        internal SeriesCollection(ChartControl chart)
        {
            this.chart = chart;
        }

        public int Count => items.Count;

        public Series this[int index] => items[index];

        public Series this[string name] => items.Find(x => x.Name == name);

        /// <summary>
        /// The first series added to a chart without a diagram gives it the diagram its view
        /// needs.
        /// </summary>
        public int Add(Series series)
        {
            items.Add(series);
            series.Chart = chart;
            if (chart.Diagram == null)
                chart.Diagram = series.View is SwiftPlotSeriesView ? (Diagram)new SwiftPlotDiagram() : new XYDiagram();
            chart.MarkDirty();
            return items.Count - 1;
        }

        public void Remove(Series series)
        {
            if (series != null && items.Remove(series))
            {
                series.Chart = null;
                chart.MarkDirty();
            }
        }

        public void Clear()
        {
            foreach (Series series in items)
                series.Chart = null;
            items.Clear();
            chart.MarkDirty();
        }

        public IEnumerator<Series> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
