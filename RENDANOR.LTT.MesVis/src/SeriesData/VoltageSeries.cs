/*
 * Plots each sample's Voltage against its timestamp as a dotted series on a right-hand axis, kept
 * out of the legend. A chart gets at most one: if a series named "Voltage" is already there, the
 * constructor builds nothing. DataPoints then stays null, so the base methods that check it return
 * early.
 */
using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.MesVis.SeriesData
{
    public class VoltageSeries : SeriesDataBase
    {        
        public VoltageSeries(ChartControl chart, DutContainer dut, Measurement measData, bool show) 
            : base(chart, dut, measData, MesVisColors.VOLTAGE_COLOR)
        {
            this.Name = "Voltage";
            // Runs the base build steps in their required order.
            if (!ChartAlreadyContainsVoltageSeries())
            {
                this.InitSeries();
                this.AddPoints(measData);
                this.SetupYAxis(ChartSeriesAxisLocation.RIGHT);
                this.AddSeriesToChart();
                this.SetVisibility(show);

                // Overrides the legend flag and the solid line that InitSeries set.
                DataPoints.ShowInLegend = false;
                if (IsFastPlot)
                {
                    (DataPoints.View as SwiftPlotSeriesView).LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dot;
                }
                else
                {
                    (DataPoints.View as LineSeriesView).LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dot;
                }
            }
        }

        /// <summary>
        /// Same as the base version but takes Voltage. It has no null check on DataPoints; the
        /// constructor only calls it after InitSeries.
        /// </summary>
        protected override void AddPoints(Measurement measData)
        {
            SeriesPoint[] points = new SeriesPoint[measData.Count];
            for (int i = 0; i < measData.Count; i++)
            {
                points[i] = new SeriesPoint(measData.Values[i].TimeStamp, new double[] { measData.Values[i].Voltage });
            }

            DataPoints.Points.AddRange(points);
        }

        private bool ChartAlreadyContainsVoltageSeries()
        {
            // Matches by name alone, so any series named "Voltage" blocks this one.
            return ParentChart.Series.Any(X => X.Name.Equals(Name));
        }
    }
}
