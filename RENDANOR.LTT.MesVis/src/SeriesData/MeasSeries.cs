using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using System.Drawing;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    /// <summary>
    /// The values of one measurement of one DUT, drawn in its own colour on its own left-hand axis.
    /// </summary>
    public class MeasSeries : SeriesDataBase
    {
        public MeasSeries(ChartControl chart, DutContainer dut, Measurement measData, Color color, bool show)
            : base(chart, dut, measData, color)
        {
            this.Name = GetName(dut, measData);
            this.InitSeries();
            this.AddPoints(measData);
            this.SetupYAxis(ChartSeriesAxisLocation.LEFT);
            this.AddSeriesToChart();
            this.SetVisibility(show);
        }

        public Color Color
        {
            get { return SeriesColor; }
        }

        /// <summary>
        /// Unique per DUT and measurement, e.g. "Dut1 / TypeA: [12] Current".
        /// </summary>
        public static string GetName(DutContainer dut, Measurement measData)
        {
            return dut.DisplayName + ": [" + measData.ID + "] " + measData.Name;
        }

        /// <summary>
        /// The value drawn for a record: the block average when the measurement was averaged,
        /// otherwise the measured value.
        /// </summary>
        public static double GetValue(Measurement measData, MeasurementRecordSet record)
        {
            if (measData.IsReduced && measData.AggregationOptions != null && measData.AggregationOptions.Mode == AggregationMode.average)
                return record.MeasValAverage;

            return record.MeasVal;
        }

        protected override void AddPoints(Measurement measData)
        {
            SeriesPoint[] points = new SeriesPoint[measData.Count];
            for (int i = 0; i < measData.Count; i++)
            {
                points[i] = new SeriesPoint(measData.Values[i].TimeStamp, new double[] { GetValue(measData, measData.Values[i]) });
            }

            DataPoints.Points.AddRange(points);
        }
    }
}
