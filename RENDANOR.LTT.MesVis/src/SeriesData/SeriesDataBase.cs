/*
 * Wraps one DevExpress chart Series built from a Measurement's timestamped samples, each series
 * with its own colored secondary Y axis. Subclasses build a series by calling InitSeries,
 * AddPoints, SetupYAxis and AddSeriesToChart in that order: InitSeries opens a points update that
 * AddSeriesToChart closes, and SetupYAxis needs the view type that InitSeries chose. The static
 * FastPlotThreshold and ForceFastPlot are shared by every instance and choose between a SwiftPlot
 * view and a Line view. Once one series goes fast, ForceFastPlot stays set, so later series follow
 * it. Remove takes the series and its axis back off the chart.
 */
using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    public class SeriesDataBase
    {
        /// <summary>
        /// Point count above which InitSeries picks SwiftPlot; zero or less turns the count check
        /// off, leaving only ForceFastPlot.
        /// </summary>
        public static int FastPlotThreshold = 0;
        /// <summary>
        /// InitSeries sets this as soon as one series crosses the threshold, and nothing here
        /// clears it.
        /// </summary>
        public static bool ForceFastPlot = false;

        public string Name { get; protected set; }
        public DutContainer DUT { get; protected  set; }
        public Measurement MeasData { get; protected set; }
        public ChartControl ParentChart { get; protected set; }

        /// <summary>
        /// Set by InitSeries; decides which view and axis types SetupYAxis, SetPointMarkers and
        /// SetSeriesType use.
        /// </summary>
        public bool IsFastPlot { get; protected set; }

        protected Color SeriesColor = Color.Black;
        /// <summary>
        /// Null until InitSeries runs; most methods return early while it is null.
        /// </summary>
        protected Series DataPoints;
        /// <summary>
        /// A SwiftPlotDiagramSecondaryAxisY or a SecondaryAxisY, depending on IsFastPlot; stays
        /// null if SetupYAxis finds no matching diagram.
        /// </summary>
        protected Axis2D SecondaryAxis;

        protected SeriesDataBase(ChartControl chart, DutContainer dut, Measurement measData, Color color)
        {
            ParentChart = chart;
            DUT = dut;
            MeasData = measData;
            SeriesColor = color;
        }

        /// <summary>
        /// A PointSeriesView is kept as passed, and any other view is swapped for a SwiftPlot or
        /// Line view according to IsFastPlot. The chosen view is assigned only when its type
        /// differs from the current view's type.
        /// </summary>
        public virtual void SetSeriesType(SeriesViewBase series)
        {
            if (series.GetType() != typeof(PointSeriesView))
            {
                if (IsFastPlot)
                {
                    series = new SwiftPlotSeriesView();
                }
                else
                {
                    series = new LineSeriesView();
                }

            }
            series.Color = SeriesColor;
            if (DataPoints.View.GetType() != series.GetType())
            {
                DataPoints.View = series;
            }
        }

        /// <summary>
        /// Shows or hides the series together with its own axis, so a hidden series leaves no
        /// visible axis behind.
        /// </summary>
        public virtual void SetVisibility(bool flag)
        {
            if (DataPoints == null)
                return;

            DataPoints.Visible = flag;
            if (SecondaryAxis != null)
                SecondaryAxis.Visibility = (flag) ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }

        public virtual void SetPointMarkers(bool flag)
        {
            if (DataPoints == null)
                return;

            // Markers are only set on Line views; fast plots are left unchanged.
            if (IsFastPlot)
                return;

            if (DataPoints.View is LineSeriesView series)
            {
                series.MarkerVisibility = (flag) ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            }
        }

        /// <summary>
        /// Detaches the data first, then removes the series and its axis from whichever diagram
        /// type the chart has.
        /// </summary>
        public virtual void Remove()
        {
            if(DataPoints != null)
            {
                DataPoints.DataSource = null;
                DataPoints.Points.Clear();
                ParentChart.Series.Remove(DataPoints);
            }

            // The as-casts give null when SecondaryAxis belongs to the other diagram type.
            if(ParentChart.Diagram is XYDiagram xyDiagram)
            {
                xyDiagram.SecondaryAxesY.Remove(SecondaryAxis as SecondaryAxisY);
            }

            if (ParentChart.Diagram is SwiftPlotDiagram swiftDiagram)
            {
                swiftDiagram.SecondaryAxesY.Remove(SecondaryAxis as SwiftPlotDiagramSecondaryAxisY);
            }

        }

        /// <summary>
        /// Example: with a threshold of 10000, a 12000-sample measurement gets SwiftPlot and sets
        /// ForceFastPlot, so a later 50-sample series also gets SwiftPlot.
        /// </summary>
        protected virtual void InitSeries()
        {
            if ((FastPlotThreshold > 0 && MeasData.Count > FastPlotThreshold) || ForceFastPlot)
            {
                DataPoints = new Series(Name, ViewType.SwiftPlot);
                IsFastPlot = true;

                ForceFastPlot = true;
            }
            else
            {
                DataPoints = new Series(Name, ViewType.Line);
                IsFastPlot = false;
            }

            if (IsFastPlot)
            {
                // The series was created with ViewType.SwiftPlot, so its view is a
                // SwiftPlotSeriesView.
                SwiftPlotSeriesView series = DataPoints.View as SwiftPlotSeriesView;
                series.AggregateFunction = SeriesAggregateFunction.None;
                series.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Solid;
                series.LineStyle.Thickness = 1;
                series.LineStyle.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
                series.Color = this.SeriesColor;
                series.Antialiasing = false;
            }
            else
            {
                LineSeriesView series = DataPoints.View as LineSeriesView;
                series.AggregateFunction = SeriesAggregateFunction.None;
                series.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Solid;
                series.LineStyle.Thickness = 2;
                series.LineStyle.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
                series.Color = this.SeriesColor;
                series.EnableAntialiasing = DevExpress.Utils.DefaultBoolean.False;
                series.MarkerVisibility = DevExpress.Utils.DefaultBoolean.False;
            }

            // Arguments are sample timestamps and values are numbers, matching the points that
            // AddPoints builds.
            DataPoints.ArgumentScaleType = ScaleType.DateTime;
            DataPoints.ValueScaleType = ScaleType.Numerical;
            DataPoints.ShowInLegend = true;
            // Paired with EndUpdate in AddSeriesToChart, so points added in between are applied as
            // one batch.
            DataPoints.Points.BeginUpdate();
        }

        /// <summary>
        /// Builds one point per sample, with TimeStamp as the argument and MeasVal as the single
        /// value, then adds them all in one AddRange; an empty measurement adds nothing.
        /// </summary>
        protected virtual void AddPoints(Measurement measData)
        {
            if (DataPoints == null)
                return;

            SeriesPoint[] points = new SeriesPoint[measData.Count];
            for (int i = 0; i < measData.Count; i++)
            {
                points[i] = new SeriesPoint(measData.Values[i].TimeStamp, new double[] { measData.Values[i].MeasVal });
            }

            DataPoints.Points.AddRange(points);
        }

        /// <summary>
        /// Creates an axis named Name plus "-YAxis" in the series color, with RIGHT mapped to Far
        /// and LEFT to Near, adds it to the diagram and binds the view to it. If the diagram type
        /// does not match IsFastPlot, it returns with no axis.
        /// </summary>
        protected virtual void SetupYAxis(ChartSeriesAxisLocation location)
        {
            if (DataPoints == null)
                return;

            if(IsFastPlot)
            {
                if (!(ParentChart.Diagram is SwiftPlotDiagram swiftDiagram))
                    return;

                SecondaryAxis = new SwiftPlotDiagramSecondaryAxisY(Name + "-YAxis");
                SecondaryAxis.Label.TextColor = this.SeriesColor;
                SecondaryAxis.Color = this.SeriesColor;
                SecondaryAxis.Alignment = (location == ChartSeriesAxisLocation.RIGHT) ? AxisAlignment.Far : AxisAlignment.Near;
                SecondaryAxis.Visibility = DevExpress.Utils.DefaultBoolean.True;
                swiftDiagram.SecondaryAxesY.Add((SwiftPlotDiagramSecondaryAxisY)SecondaryAxis);
                ((SwiftPlotSeriesView)DataPoints.View).AxisY = (SwiftPlotDiagramSecondaryAxisY)SecondaryAxis;
            }
            else
            {
                if (!(ParentChart.Diagram is XYDiagram xyDiagram))
                    return;

                SecondaryAxis = new SecondaryAxisY(Name + "-YAxis");
                SecondaryAxis.Label.TextColor = this.SeriesColor;
                SecondaryAxis.Color = this.SeriesColor;
                SecondaryAxis.Alignment = (location == ChartSeriesAxisLocation.RIGHT) ? AxisAlignment.Far : AxisAlignment.Near;
                SecondaryAxis.Visibility = DevExpress.Utils.DefaultBoolean.True;
                xyDiagram.SecondaryAxesY.Add((SecondaryAxisY)SecondaryAxis);
                ((LineSeriesView)DataPoints.View).AxisY = (SecondaryAxisY)SecondaryAxis;
            }
        }
        /// <summary>
        /// Adds the series, then closes the update that InitSeries opened.
        /// </summary>
        protected virtual void AddSeriesToChart()
        {
            if (DataPoints == null)
                return;

            ParentChart.Series.Add(DataPoints);
            DataPoints.Points.EndUpdate();
        }
    }
}
