/*
 * UI tests for the viewer's chart, legend, data table and image export. RunOnCsv writes TestData's
 * CSV folder, starts the main window through Ui.Run, initializes its controller with the CSV model
 * and runs the test. It deletes the folder afterwards. Select repeats the selection steps of
 * FormSelect in their required order, and Show draws the chart and fills the data table. Drawn
 * finds a series by its display name, "DUT: [id] Name".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.SeriesData;
using Xunit;

namespace RENDANOR.LTT.MesVis.Tests
{
    /// <summary>
    /// Chart, legend, data table and chart image, run through the controller of the main
    /// window on the CSV folder of TestData (measurement 1 "Current" with limits, voltage and
    /// temperature; measurement 2 "Leak" without; one record per minute).
    /// </summary>
    public class ChartTests
    {
        private const int Records = TestData.Records;

        [Fact]
        public void Show_DrawsSeriesPerDutAndMeasurement_AndTableListsTheSameValues()
        {
            RunOnCsv(controller =>
            {
                Select(controller, 1, 2);
                controller.Show();

                // Two DUTs times the two selected measurements give four measurement series.
                Assert.Equal(4, controller.FormChart.SeriesCollection.GetSeries(ChartSeriesType.MeasSeries).Count);
                var table = controller.FormDataTable.TableData;
                // The data table has one row per drawn point, over all four series.
                Assert.Equal(4 * Records, table.Rows.Count);
                foreach (DutContainer dut in controller.SelectedDUTs)
                {
                    Series drawn = Drawn(controller, dut, 1);
                    Assert.Equal(Records, drawn.Points.Count);
                    Assert.Equal(TestData.Start, drawn.Points[0].DateTimeArgument);
                    Assert.Equal(TestData.Start.AddMinutes(Records - 1), drawn.Points[Records - 1].DateTimeArgument);
                    // Index 5 is the record of minute 5. DutNo supplies the DUT number that
                    // TestData.Value expects.
                    Assert.Equal(TestData.Value(DutNo(dut), 1, 5), drawn.Points[5].Values[0]);
                    // Rows are filtered by the DUT's display name and the "[id] Name" label, and
                    // their values must match the chart points in the same order.
                    var rows = table.Select("DUT = '" + dut.DisplayName + "' AND Measurement = '[1] Current'");
                    Assert.Equal(drawn.Points.Select(x => x.Values[0]), rows.Select(x => (double)x["Value"]));
                }

                // A time window other than the default reads only the records inside it.
                controller.FromTime = TestData.Start.AddMinutes(5);
                controller.Show();
                // Records sit at minutes 0..Records-1, so starting at minute 5 leaves Records - 5
                // points, and the start is inclusive.
                Assert.Equal(Records - 5, Drawn(controller, controller.SelectedDUTs[0], 1).Points.Count);
            });
        }

        [Fact]
        public void Show_WithAveragingInMinutes_DrawsFewerAveragedPoints()
        {
            RunOnCsv(controller =>
            {
                Select(controller, 1);
                // The options as the user sets them: Average, "2", then the unit minute(s).
                Ui.Find<CheckBox>(controller.FormSelect, "averageCheckBox").Checked = true;
                Ui.Find<TextBox>(controller.FormSelect, "timeSpanAverageText").Text = "2";
                Ui.Find<ComboBox>(controller.FormSelect, "timeUnitAverageCombo").SelectedIndex = 1;
                // 2 minutes × 60000 ms = 120000. Combo index 1 is the minute unit.
                Assert.Equal(120000, controller.GroupIntervalInMs);
                controller.Show();

                DutContainer dut = controller.SelectedDUTs[0];
                Series drawn = Drawn(controller, dut, 1);
                Assert.InRange(drawn.Points.Count, 1, Records / 2);
                // The block of minutes 3 and 4 ends at minute 4 with the mean of its two values.
                Assert.Equal(TestData.Start.AddMinutes(4), drawn.Points[1].DateTimeArgument);
                Assert.Equal((TestData.Value(DutNo(dut), 1, 3) + TestData.Value(DutNo(dut), 1, 4)) / 2, drawn.Points[1].Values[0]);
                // Only measurement 1 is shown for two DUTs, so there are two rows per averaged
                // point, assuming both DUTs average to the same count.
                Assert.Equal(drawn.Points.Count * 2, controller.FormDataTable.TableData.Rows.Count);
            });
        }

        [Fact]
        public void Show_WithResultLimit_DrawsOnlyTheLastN()
        {
            RunOnCsv(controller =>
            {
                Select(controller, 1);
                // With the limit at 3, only the last three records are drawn. The last of them
                // sits at the final minute.
                controller.LimitResults = true;
                controller.LimitResultValue = 3;
                controller.Show();

                Series drawn = Drawn(controller, controller.SelectedDUTs[0], 1);
                Assert.Equal(3, drawn.Points.Count);
                Assert.Equal(TestData.Start.AddMinutes(Records - 1), drawn.Points[2].DateTimeArgument);
            });
        }

        [Fact]
        public void Legend_HidesAndShowsSeries_AndExtraSeriesFollowTheData()
        {
            RunOnCsv(controller =>
            {
                Select(controller, 1);
                controller.Show();
                SeriesDataCollection collection = controller.FormChart.SeriesCollection;
                // Measurement 1 carries limits, voltage and temperature, so all three kinds of
                // extra series are added.
                Assert.True(collection.HasLimitSeries());
                Assert.True(collection.HasVoltageSeries());
                Assert.True(collection.HasTemperatureSeries());

                ListView list = Ui.Find<ListView>(controller.FormChartLegend, "seriesListView");
                // The legend lists only the measurement series, one per DUT, not the extra series.
                Assert.Equal(2, list.Items.Count);
                Series first = controller.FormChart.Chart.Series[list.Items[0].Text];
                list.Items[0].Checked = false;
                Assert.False(first.Visible);
                // Extra series are named after their measurement series plus a space, and they are
                // hidden along with it.
                Assert.All(controller.FormChart.Chart.Series.Where(x => x.Name.StartsWith(first.Name + " ")), x => Assert.False(x.Visible));
                list.Items[0].Checked = true;
                Assert.True(first.Visible);

                Ui.Find<CheckBox>(controller.FormChartLegend, "limitsCheckBox").Checked = false;
                // Unchecking the limits box removes the limit series from the collection, not just
                // from view.
                Assert.False(collection.HasLimitSeries());
                Ui.Find<CheckBox>(controller.FormChartLegend, "limitsCheckBox").Checked = true;

                // "Leak" holds no limits, voltage or temperature: none of those series are drawn.
                controller.SelectedMeasurements = controller.DisplayedMeasurements.Where(x => x.ID == 2).ToList();
                controller.Show();
                // Two measurement series, one per DUT, remain for "Leak".
                Assert.Equal(2, collection.GetSeries(ChartSeriesType.MeasSeries).Count);
                Assert.False(collection.HasLimitSeries() || collection.HasVoltageSeries() || collection.HasTemperatureSeries());
            });
        }

        [Fact]
        public void SaveImage_WritesPngThroughTheSaveDialog()
        {
            string file = Path.Combine(Path.GetTempPath(), "mesvis-chart-" + Guid.NewGuid().ToString("N") + ".png");
            RunOnCsv((ui, controller) =>
            {
                Select(controller, 1, 2);
                controller.Show();
                // The dialog handler is registered before the menu click that opens the save
                // dialog.
                ui.On<Form>(dialog =>
                {
                    // The name box is prefilled with "chart.png" and is replaced with the full
                    // temp path.
                    Controls(dialog).OfType<ComboBox>().Single(x => x.Text == "chart.png").Text = file;
                    Controls(dialog).OfType<Button>().Single(x => x.Text == "Save").PerformClick();
                });
                Ui.Click(controller.FormMain, "saveImageMenuItem");
            });
            try
            {
                byte[] head = File.ReadAllBytes(file).Take(8).ToArray();
                // The first eight bytes must match the standard PNG signature.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, head);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Opens the CSV folder in the controller of the main window, as its menu does.
        private static void RunOnCsv(Action<MesVisController> test)
        {
            // Adapts a test that does not need the Ui helper to the full overload.
            RunOnCsv((ui, controller) => test(controller));
        }

        private static void RunOnCsv(Action<Ui, MesVisController> test)
        {
            string folder = TestData.CsvFolder();
            try
            {
                Ui.Run(ui =>
                {
                    MesVisController controller = ui.StartMain().Controller;
                    controller.Initialize(MesVisController.CSV_MODEL_TYPE, folder, 60);
                    test(ui, controller);
                });
            }
            finally
            {
                // The CSV folder is deleted even when the test fails.
                Directory.Delete(folder, true);
            }
        }

        // Selects the test order, both DUTs and the given measurements as FormSelect does.
        private static void Select(MesVisController controller, params uint[] measIds)
        {
            // The steps must run in this order, because each Displayed… list is derived from the
            // selection made before it. The date query runs right after the test order is chosen.
            controller.SelectedTestContainers = controller.DisplayedTestContainers.ToList();
            controller.QueryFirstAndLastDateOfMeasurement();
            controller.SelectedDUTs = controller.DisplayedDUTs.ToList();
            controller.UpdateMeasurements();
            controller.SelectedMeasurements = controller.DisplayedMeasurements.Where(x => measIds.Contains(x.ID)).ToList();
        }

        private static Series Drawn(MesVisController controller, DutContainer dut, uint measId)
        {
            // The name format is "DUT display name: [ID] measurement name". Only IDs 1 ("Current")
            // and 2 ("Leak") are mapped.
            return controller.FormChart.Chart.Series[dut.DisplayName + ": [" + measId + "] " + (measId == 1 ? "Current" : "Leak")];
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // Flattens the control tree depth first, each parent before its children.
            return parent.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));
        }

        private static int DutNo(DutContainer dut)
        {
            // The DUT number is the part of the name after its first three characters. int.Parse
            // throws if that part is not numeric.
            return int.Parse(dut.Name.Substring(3));
        }
    }
}
