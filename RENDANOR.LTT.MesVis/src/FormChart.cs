using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.SeriesData;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// The chart window: reads the selected measurements through the controller's model and draws
    /// one series per DUT and measurement, with the limit, voltage and temperature series the
    /// legend options ask for.
    /// </summary>
    public partial class FormChart : DockableFormBase
    {
        /// <summary>
        /// Raised after the series were drawn or cleared, so the legend can list them again.
        /// </summary>
        public event EventHandler ChartChanged;

        /// <summary>
        /// The series on the chart.
        /// </summary>
        public SeriesDataCollection SeriesCollection { get; private set; }

        /// <summary>
        /// The DUTs (with their CurrentQuery) last read for the chart, or null after Clear(false).
        /// </summary>
        public IReadOnlyList<DutContainer> CurrentData { get; private set; }

        public ChartControl Chart
        {
            get { return chartControl; }
        }

        // Legend options; the legend sets them and calls UpdateOptionalSeries.
        public bool ShowLimits { get; set; } = true;

        public bool ShowVoltage { get; set; } = true;

        public bool ShowTemperature { get; set; } = true;

        public bool ShowPointMarkers { get; set; }

        public bool HasLimitData
        {
            get { return DataHas(x => IsSet(x.LimitMin) || IsSet(x.LimitMax)); }
        }

        public bool HasVoltageData
        {
            get { return DataHas(x => IsSet(x.Voltage)); }
        }

        public bool HasTemperatureData
        {
            get { return DataHas(x => IsSet(x.Temperature)); }
        }

        public FormChart(MesVisController controller)
            : base(controller)
        {
            InitializeComponent();
            this.SeriesCollection = new SeriesDataCollection();
            this.Clear(false);
        }

        /// <summary>
        /// Reads the measurements of the given DUTs (only inside from..to when useTimeWindow) and
        /// draws them. Returns true when there was data to draw.
        /// </summary>
        public bool DrawChart(TestContainer testContainer, IList<DutContainer> duts, IList<Measurement> measurements, DateTime from, DateTime to, DataAggregationOptions options, bool useTimeWindow)
        {
            if (testContainer == null || duts == null || duts.Count == 0 || measurements == null || measurements.Count == 0)
                return false;

            MeasurementFilter filter = new MeasurementFilter();
            if (useTimeWindow)
            {
                filter.FromTime = from;
                filter.ToTime = to;
            }
            filter.MeasIDs = measurements.Select(x => x.ID).Distinct().ToList();
            filter.DisplayNames = duts.Select(x => x.DisplayName).ToList();

            Controller.SetWaitCursor("DrawChart", true);
            try
            {
                IReadOnlyList<DutContainer> data = Controller.Model.ReadMeasurements(testContainer, filter, options);

                this.Clear(false);
                this.CurrentData = data;

                int colorIndex = 0;
                foreach (DutContainer dut in data)
                {
                    foreach (Measurement meas in dut.CurrentQuery.Where(x => x.Count > 0))
                    {
                        this.SeriesCollection.Add(new MeasSeries(chartControl, dut, meas, MesVisColors.GetSeriesColor(colorIndex++), true));
                    }
                }

                this.UpdateOptionalSeries();
            }
            finally
            {
                Controller.SetWaitCursor("DrawChart", false);
            }

            ChartChanged?.Invoke(this, EventArgs.Empty);
            return this.SeriesCollection.Count > 0;
        }

        /// <summary>
        /// Removes all series and axes and resets fast plotting; keepData keeps CurrentData.
        /// </summary>
        public void Clear(bool keepData)
        {
            this.SeriesCollection.RemoveSeries(ChartSeriesType.All);
            chartControl.Series.Clear();
            SeriesDataBase.ForceFastPlot = false;
            chartControl.Diagram = new XYDiagram();

            if (!keepData)
                this.CurrentData = null;

            ChartChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the limit, voltage and temperature series as the options ask, each only when the
        /// data holds such values, and sets the point markers.
        /// </summary>
        public void UpdateOptionalSeries()
        {
            this.SeriesCollection.RemoveSeries(ChartSeriesType.LimitSeries);
            this.SeriesCollection.RemoveSeries(ChartSeriesType.VoltageSeries);
            this.SeriesCollection.RemoveSeries(ChartSeriesType.TemperatureSeries);

            if (ShowLimits && HasLimitData)
                this.SeriesCollection.AddLimitSeries();
            if (ShowVoltage && HasVoltageData)
                this.SeriesCollection.AddVoltageSeries();
            if (ShowTemperature && HasTemperatureData)
                this.SeriesCollection.AddTemperatureSeries();

            foreach (SeriesDataBase series in this.SeriesCollection)
                series.SetPointMarkers(ShowPointMarkers);
        }

        /// <summary>
        /// Asks for a file name and saves the chart there as PNG.
        /// </summary>
        public void SaveImage()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "PNG image (*.png)|*.png";
                dlg.DefaultExt = "png";
                dlg.FileName = "chart.png";
                if (dlg.ShowDialog(Controller.FormMain) == DialogResult.OK)
                {
                    chartControl.ExportToImage(dlg.FileName, ImageFormat.Png);
                }
            }
        }

        // A NULL column reads as NaN: no value.
        private static bool IsSet(double value)
        {
            return value != 0 && !double.IsNaN(value);
        }

        private bool DataHas(Func<MeasurementRecordSet, bool> predicate)
        {
            return this.SeriesCollection.GetSeries(ChartSeriesType.MeasSeries).Any(x => x.MeasData.Values.Any(predicate));
        }
    }
}
