using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using System.Linq;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    /// <summary>
    /// Upper (UL) or lower (LL) limit of a measurement, drawn dashed without a legend entry on the
    /// value axis of the measurement's series.
    /// </summary>
    public class LimitSeries : SeriesDataBase
    {
        public LimitType Limit { get; private set; }

        public LimitSeries(ChartControl chart, DutContainer dut, Measurement measData, LimitType limit, bool show)
            : base(chart, dut, measData, MesVisColors.LIMIT_COLOR)
        {
            this.Limit = limit;
            this.Name = MeasSeries.GetName(dut, measData) + " " + limit;
            this.InitSeries();
            this.AddPoints(measData);
            this.SetupYAxis(ChartSeriesAxisLocation.LEFT);
            this.AddSeriesToChart();
            this.SetVisibility(show);

            DataPoints.ShowInLegend = false;
            if (IsFastPlot)
            {
                (DataPoints.View as SwiftPlotSeriesView).LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dash;
            }
            else
            {
                (DataPoints.View as LineSeriesView).LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dash;
            }
        }

        protected override void AddPoints(Measurement measData)
        {
            SeriesPoint[] points = new SeriesPoint[measData.Count];
            for (int i = 0; i < measData.Count; i++)
            {
                MeasurementRecordSet record = measData.Values[i];
                points[i] = new SeriesPoint(record.TimeStamp, new double[] { Limit == LimitType.UL ? record.LimitMax : record.LimitMin });
            }

            DataPoints.Points.AddRange(points);
        }

        /// <summary>
        /// Uses the axis of the measurement's series, so values and limits share one scale; no axis
        /// of its own is created (SecondaryAxis stays null, so Remove and SetVisibility leave it).
        /// </summary>
        protected override void SetupYAxis(ChartSeriesAxisLocation location)
        {
            string axisName = MeasSeries.GetName(DUT, MeasData) + "-YAxis";
            if (ParentChart.Diagram is XYDiagram xyDiagram && DataPoints.View is LineSeriesView line)
            {
                line.AxisY = xyDiagram.SecondaryAxesY.FirstOrDefault(x => x.Name == axisName);
            }
            else if (ParentChart.Diagram is SwiftPlotDiagram swiftDiagram && DataPoints.View is SwiftPlotSeriesView swift)
            {
                swift.AxisY = swiftDiagram.SecondaryAxesY.FirstOrDefault(x => x.Name == axisName);
            }
        }
    }
}
