using System;
using System.Linq;
using System.Windows.Forms;

using RENDANOR.LTT.MesVis.SeriesData;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Lists the measurement series of the chart in their colours; unchecking one hides it with its
    /// axis and limits. The options switch the limit, voltage and temperature series (enabled only
    /// when the drawn data holds such values) and the point markers.
    /// </summary>
    public partial class FormChartLegend : DockableFormBase
    {
        private bool updating;

        public FormChartLegend(MesVisController controller)
            : base(controller)
        {
            InitializeComponent();

            FormChart chart = Controller.FormChart;
            updating = true;
            limitsCheckBox.Checked = chart.ShowLimits;
            voltageCheckBox.Checked = chart.ShowVoltage;
            temperatureCheckBox.Checked = chart.ShowTemperature;
            markersCheckBox.Checked = chart.ShowPointMarkers;
            updating = false;

            seriesListView.ItemChecked += new ItemCheckedEventHandler(OnSeriesChecked);
            chart.ChartChanged += new EventHandler(OnChartChanged);
            OnChartChanged(chart, EventArgs.Empty);
        }

        /// <summary>
        /// Fills the list with the measurement series, all shown, as the chart has just drawn them.
        /// </summary>
        private void OnChartChanged(object sender, EventArgs e)
        {
            FormChart chart = Controller.FormChart;
            updating = true;
            seriesListView.BeginUpdate();
            seriesListView.Items.Clear();
            foreach (MeasSeries series in chart.SeriesCollection.GetSeries(ChartSeriesType.MeasSeries))
            {
                ListViewItem item = new ListViewItem(series.Name) { Checked = true, ForeColor = series.Color, Tag = series };
                seriesListView.Items.Add(item);
            }
            seriesListView.EndUpdate();

            limitsCheckBox.Enabled = chart.HasLimitData;
            voltageCheckBox.Enabled = chart.HasVoltageData;
            temperatureCheckBox.Enabled = chart.HasTemperatureData;
            updating = false;
        }

        private void OnSeriesChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!updating)
                ApplyVisibility(e.Item);
        }

        private void OnOptionChanged(object sender, EventArgs e)
        {
            if (updating)
                return;

            FormChart chart = Controller.FormChart;
            chart.ShowLimits = limitsCheckBox.Checked;
            chart.ShowVoltage = voltageCheckBox.Checked;
            chart.ShowTemperature = temperatureCheckBox.Checked;
            chart.ShowPointMarkers = markersCheckBox.Checked;
            chart.UpdateOptionalSeries();

            // New limit series start shown; hidden measurement series hide theirs again.
            foreach (ListViewItem item in seriesListView.Items)
                ApplyVisibility(item);
        }

        /// <summary>
        /// Shows or hides the item's series and the limit series of the same DUT and measurement.
        /// </summary>
        private void ApplyVisibility(ListViewItem item)
        {
            SeriesDataBase series = (SeriesDataBase)item.Tag;
            series.SetVisibility(item.Checked);
            foreach (SeriesDataBase limit in Controller.FormChart.SeriesCollection.GetSeries(ChartSeriesType.LimitSeries)
                .Where(x => x.DUT == series.DUT && x.MeasData == series.MeasData))
            {
                limit.SetVisibility(item.Checked);
            }
        }
    }
}
