/*
 * Checks the main window through the Ui helper. A failed connection must be reported in exactly
 * one message box while both windows stay open. Opening a CSV folder or a database container must
 * fill the select window's lists, time range and measurement grid. An empty DUT table must be
 * listed in the read overview, both when the container is opened and on the next start from saved
 * settings. Each test creates its own data through TestData and removes it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RENDANOR.LTT.MesVis.Properties;
using Xunit;

namespace RENDANOR.LTT.MesVis.Tests
{
    /// <summary>
    /// Start, data-source browsing and the load overview, through FormMain and FormSelect.
    /// </summary>
    public class FormMainTests
    {
        [Fact]
        public void Start_WithWrongPassword_ShowsTheControllersMessageAndKeepsRunning()
        {
            Ui.Run(ui =>
            {
                // The password is changed inside Ui.Run, after Run has stored the correct one, so
                // the connection attempt made at start fails.
                Settings.Default.PW = "wrong-" + Ui.DbPassword;
                FormMain form = ui.StartMain();
                // Waits up to 10 seconds for the first recorded message; Ui closes each box with
                // OK as soon as it sees it.
                Ui.Pump(() => ui.Messages.Count > 0, 10000);

                Assert.True(ui.Messages.Count == 1, string.Join(" / ", ui.Messages));
                // The user and server in the expected text come from Ui, which takes them from the
                // RENDANOR_DB_* variables or the default settings.
                Assert.Equal(string.Format("unable to connect\ninvalid username '{0}' or password for database server '{1}'", Ui.DbUser, Ui.DbServer), ui.Messages.Single());
                Assert.True(form.Visible);
                Assert.Same(form, form.Controller.FormMain);
                Assert.True(form.Controller.FormSelect.Visible);
                // FormSelect is hosted inside the main window, so its parent's form is FormMain.
                Assert.Same(form, form.Controller.FormSelect.Parent.FindForm());
            });
        }

        [Theory]
        [InlineData(MesVisController.CSV_MODEL_TYPE)]
        [InlineData(MesVisController.DB_MODEL_TYPE)]
        public void OpenDataSource_FillsTestOrdersDutsAndMeasurements(string model)
        {
            bool csv = model == MesVisController.CSV_MODEL_TYPE;
            string container = csv ? TestData.CsvFolder() : TestData.DbContainer();
            try
            {
                Ui.Run(ui =>
                {
                    FormMain form = ui.StartMain();
                    if (csv)
                    {
                        ui.PickFolder(container);
                        Ui.Click(form, "openCsvMenuItem");
                    }
                    else
                    {
                        ui.PickContainer(container);
                        Ui.Click(form, "openDatabaseMenuItem");
                    }
                    Assert.Empty(ui.Messages);
                    Assert.Equal(container, form.Controller.CurrentContainer);
                    // Opening a source stores it as LastContainer, which the load test relies on
                    // for the next start.
                    Assert.Equal(container, Settings.Default.LastContainer);
                    Assert.Contains(container, form.Text);

                    MesVisController controller = form.Controller;
                    var orders = Ui.Find<ListBox>(controller.FormSelect, "testContainerListBox");
                    var duts = Ui.Find<ListBox>(controller.FormSelect, "dutsListBox");
                    var grid = Ui.Find<DataGridView>(controller.FormSelect, "measGrid");
                    Assert.Equal(1, orders.Items.Count);

                    orders.SelectedIndex = 0;
                    Assert.Equal(2, duts.Items.Count);
                    Assert.Equal(TestData.Start, controller.FromTime);
                    // With Records = 10, one record per minute, FromTime is Start and ToTime is
                    // Start plus 9 minutes.
                    Assert.Equal(TestData.Start.AddMinutes(TestData.Records - 1), controller.ToTime);
                    Assert.Equal(controller.FromTime, Ui.Find<DateTimePicker>(controller.FormSelect, "fromTimeText").Value);
                    Assert.Equal(controller.ToTime, Ui.Find<DateTimePicker>(controller.FormSelect, "toTimeText").Value);

                    duts.SetSelected(0, true);
                    duts.SetSelected(1, true);
                    Assert.Equal(2, controller.SelectedDUTs.Count);
                    // Two selected DUTs give two grid rows, one for Current and one for Leak.
                    Assert.Equal(2, grid.Rows.Count);

                    // The filter accepts a wildcard, and le*k matches Leak despite the different
                    // case, leaving a single row.
                    Ui.Find<TextBox>(controller.FormSelect, "filterText").Text = "le*k";
                    Assert.Equal(new[] { "Leak" }, grid.Rows.Cast<DataGridViewRow>().Select(x => (string)x.Cells["Name"].Value));

                    // as a click on the row does
                    grid.CurrentCell = grid.Rows[0].Cells["Name"];
                    // Moving the current cell selects that row's measurement, and Leak has ID 2 in
                    // the test data.
                    Assert.Equal(new uint[] { 2 }, controller.SelectedMeasurements.Select(x => x.ID));

                    // Deselect must clear both the grid and the DUT selection.
                    Ui.Find<Button>(controller.FormSelect, "deselectButton").PerformClick();
                    Assert.Equal(0, grid.Rows.Count);
                    Assert.Empty(duts.SelectedItems);
                });
            }
            finally
            {
                if (csv)
                    Directory.Delete(container, true);
                else
                    TestData.Drop(container);
            }
        }

        [Fact]
        public void Load_WithAnEmptyDutTable_ShowsTheOverview_AndTheNextStartReopensTheContainer()
        {
            // The one extra table without records is Dut3, which comes after Dut1 and Dut2 that
            // hold data.
            string container = TestData.DbContainer(emptyDuts: 1);
            try
            {
                Ui.Run(ui =>
                {
                    string[] reasons = null;
                    // Reads the DUT and Reason columns of the overview's summary table and then
                    // closes the window. The same handler is queued once for each start.
                    Action<FormReadOverview> readOverview = f =>
                    {
                        var rows = ((System.Data.DataTable)Ui.Find<DataGridView>(f, "summaryGrid").DataSource).Rows.Cast<System.Data.DataRow>();
                        reasons = rows.Select(x => x["DUT"] + ": " + x["Reason"]).ToArray();
                        f.Close();
                    };
                    // the first start opens the container, which saves the settings, and is closed
                    ui.On(readOverview);
                    ui.PickContainer(container);
                    FormMain first = ui.StartMain();
                    Ui.Click(first, "openDatabaseMenuItem");
                    Assert.Equal(new[] { "Dut3: Empty file!" }, reasons);
                    first.Close();

                    // the next start reads the saved settings
                    Settings.Default.Reload();
                    reasons = null;
                    ui.On(readOverview);
                    FormMain form = ui.StartMain();
                    // The second start opens the saved container by itself, without a menu click,
                    // so the test waits up to 10 seconds for the overview handler to run.
                    Ui.Pump(() => reasons != null, 10000);

                    Assert.Empty(ui.Messages);
                    Assert.Equal(new[] { "Dut3: Empty file!" }, reasons);
                    Assert.Equal(container, form.Controller.CurrentContainer);
                    // Of the three DUTs, only the two with records must have measurements.
                    Assert.Equal(2, form.Controller.DisplayedTestContainers.Single().Duts.Count(x => x.Measurements.Count > 0));
                });
            }
            finally
            {
                TestData.Drop(container);
            }
        }
    }
}
