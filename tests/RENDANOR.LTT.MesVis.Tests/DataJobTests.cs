/*
 * Drives the export, import, link-folder and switch-folder jobs from start to finish. Each test
 * builds its own data through TestData, which can be a CSV folder, a database container or copied
 * table files. It then starts the main window through Ui.Run, queues answers for the dialogs a
 * menu item will open, clicks the item and checks the files or containers the job left. Ui answers
 * each modal window with the first queued answer that matches it, so PickFolder, PickContainer and
 * On must be called before the click. Every test removes its temporary folders and containers in a
 * finally block, even after a failed assertion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using RENDANOR.DbService;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesVis.Tests
{
    /// <summary>
    /// Export, import, linking a database folder and switching the data folder, through
    /// the main window's menu as the user starts them.
    /// </summary>
    public class DataJobTests
    {
        /// <summary>
        /// Exports the same selection once per menu item, each into its own subfolder of target, so
        /// the checks after the run can tell the formats apart.
        /// </summary>
        [Fact]
        public void Export_AsCsvExcelMdfAndDatabase_WritesTheSelectedData()
        {
            string source = TestData.CsvFolder();
            string target = NewFolder("mesvis-export-");
            // A random eight-hex-digit suffix keeps the container name unique between runs, and
            // the finally block drops it whether or not the export created it.
            string container = "LttMeas_E" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                Ui.Run(ui =>
                {
                    FormMain form = Open(ui, MesVisController.CSV_MODEL_TYPE, source);
                    SelectAll(form.Controller);

                    foreach (string kind in new[] { "Csv", "Excel", "Mdf", "Database" })
                    {
                        // The Database export asks for a container name as well as a folder, so it
                        // gets a second answer queued.
                        ui.PickFolder(Directory.CreateDirectory(Path.Combine(target, kind)).FullName);
                        if (kind == "Database")
                            ui.PickContainer(container);
                        Ui.Click(form, "export" + kind + "MenuItem");
                        // AllAnswered shows that every queued answer was used, which proves the
                        // job really opened its dialogs; kind is the assertion message naming the
                        // failing format.
                        Assert.True(ui.AllAnswered, kind);
                    }
                    // Ui records and closes every message box, so an empty list means no job
                    // reported an error.
                    Assert.Empty(ui.Messages);
                });

                // The CSV files are joined into one text so that both measurement names are found,
                // whichever file holds them.
                string csv = string.Join("\n", Directory.GetFiles(Path.Combine(target, "Csv"), "*.csv", SearchOption.AllDirectories).Select(File.ReadAllText));
                Assert.Contains("Current", csv);
                Assert.Contains("Leak", csv);
                Assert.Equal(2, Directory.GetFiles(Path.Combine(target, "Excel"), "*.xlsx", SearchOption.AllDirectories).Length);
                // Only non-empty files count, so a job that created files but wrote nothing into
                // them fails here.
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(target, "Mdf"), "*", SearchOption.AllDirectories).Where(x => new FileInfo(x).Length > 0));
                // Single fails if the Database export left no zip or more than one zip directly in
                // its folder, since subfolders are not searched here.
                string zip = Directory.GetFiles(Path.Combine(target, "Database"), "*.zip").Single();
                using (var file = new ZipFile(zip))
                {
                    Assert.Equal(6, file.Cast<ZipEntry>().Count(x => x.Name.Contains("Dut")));
                }
            }
            finally
            {
                // Drop uses DROP DATABASE IF EXISTS, so cleanup does not throw for a container the
                // export never created.
                Directory.Delete(source, true);
                Directory.Delete(target, true);
                TestData.Drop(container);
            }
        }

        [Fact]
        public void Export_Cancel_StopsBeforeTheFilesAreWritten()
        {
            // With 20000 records per DUT instead of the default 10, the Excel export runs long
            // enough for its progress window to appear and be cancelled.
            string source = TestData.CsvFolder(records: 20000);
            string target = NewFolder("mesvis-cancel-");
            try
            {
                Ui.Run(ui =>
                {
                    FormMain form = Open(ui, MesVisController.CSV_MODEL_TYPE, source);
                    SelectAll(form.Controller);

                    ui.PickFolder(target);
                    // Ui answers the progress window like any other modal dialog: the first timer
                    // tick that sees it visible and modal presses its cancel button.
                    ui.On<FormExportProgress>(f => Ui.Find<Button>(f, "cancelButton").PerformClick());
                    Ui.Click(form, "exportExcelMenuItem");

                    // Both the folder answer and the progress answer must have been used, which
                    // shows the progress window actually opened.
                    Assert.True(ui.AllAnswered);
                    Assert.Empty(ui.Messages);
                    // Once the cancelled job has ended, RequestStop must be back to false, leaving
                    // no pending stop request behind.
                    Assert.False(form.Controller.Model.RequestStop);
                });
                // This check runs after Ui.Run has returned, when the job on the GUI thread has
                // finished.
                Assert.Empty(Directory.GetFiles(target, "*.xlsx", SearchOption.AllDirectories));
            }
            finally
            {
                Directory.Delete(source, true);
                Directory.Delete(target, true);
            }
        }

        [Fact]
        public void Import_ZipOfAnotherContainer_AppearsInImportsAndReadsBack()
        {
            // LttMeas_Imports is dropped first so the test starts without leftovers from an
            // earlier run.
            string container = TestData.DbContainer();
            string target = NewFolder("mesvis-import-");
            TestData.Drop("LttMeas_Imports");
            try
            {
                Ui.Run(ui =>
                {
                    FormMain form = Open(ui, MesVisController.DB_MODEL_TYPE, container);
                    SelectAll(form.Controller);
                    ui.PickFolder(target);
                    // Exporting the opened container produces the zip that is imported back below,
                    // and the zip is looked up right after the click.
                    Ui.Click(form, "exportDatabaseMenuItem");
                    string zip = Directory.GetFiles(target, "*.zip").Single();
                    Ui.Find<DataGridView>(form.Controller.FormSelect, "measGrid").SelectAll();
                    Assert.Equal(2, form.Controller.SelectedMeasurements.Count);

                    // DoImport is called with the path directly rather than through the menu, so
                    // no dialog answer is queued for it.
                    form.Controller.DoImport(zip);

                    MesVisController controller = form.Controller;
                    Assert.Empty(ui.Messages);
                    // The import lands in LttMeas_Imports rather than in the exported container,
                    // and the controller has switched to it.
                    Assert.Equal("LttMeas_Imports", controller.CurrentContainer);
                    TestContainer order = controller.DisplayedTestContainers.Single();
                    Assert.Equal("O1", order.TestOrderID);
                    var data = controller.Model.ReadMeasurements(order);
                    Assert.Equal(2, data.Count);
                    // Dut1's Current measurement (ID 1) must read back TestData.Value(1, 1, i) for
                    // i = 0..9, which is 10 * 1 + i, giving 10, 11, ..., 19 in record order.
                    Assert.Equal(Enumerable.Range(0, TestData.Records).Select(i => TestData.Value(1, 1, i)),
                        data.Single(x => x.Name == "Dut1").CurrentQuery.Single(x => x.ID == 1).Values.Select(x => x.MeasVal));
                });
            }
            finally
            {
                TestData.Drop(container);
                TestData.Drop("LttMeas_Imports");
                Directory.Delete(target, true);
            }
        }

        [Fact]
        public void LinkDatabaseFolder_ListsItsContainer()
        {
            string folder = NewFolder("mesvis-link-");
            string name = "LttMeas_L" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // link stays null until the link path is known, so the finally block only removes a
            // link once the test got that far.
            string link = null;
            try
            {
                // The table files of a freshly written container, copied into a folder named like
                // a container, serve as the database folder to link.
                string dbFolder = CopyOfContainer(Path.Combine(folder, name));
                Ui.Run(ui =>
                {
                    FormMain form = ui.StartMain();
                    ui.PickFolder(dbFolder);
                    Ui.Click(form, "linkFolderMenuItem");
                    // The link path is recorded before the assertions, so cleanup can remove the
                    // link even if they fail.
                    link = Path.Combine(form.Controller.DbService.GetStoragePath(), name);

                    Assert.Empty(ui.Messages);
                    Assert.Contains(name, form.Controller.DbService.GetAvailableDataBases(true));
                    Assert.Equal(name, form.Controller.CurrentContainer);
                    Assert.Equal(2, form.Controller.DisplayedTestContainers.Single().Duts.Count);
                });
            }
            finally
            {
                if (link != null)
                    Process.Start("rm", "-f \"" + link + "\"").WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SwitchDataFolder_AndReset_ServerRestartsOnIt()
        {
            // keep lives in the default data folder, and it lets the test check that the reset
            // brings back the server's original containers.
            string keep = TestData.DbContainer();
            string folder = NewFolder("mesvis-datadir-");
            string name = "LttMeas_S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string defaultDir = null;
            try
            {
                // The copy is the only container in the new folder, so after the switch the
                // available list must be exactly that one name.
                CopyOfContainer(Path.Combine(folder, name));
                Ui.Run(ui =>
                {
                    FormMain form = ui.StartMain();
                    IDbService db = form.Controller.DbService;
                    defaultDir = db.GetStoragePath();

                    ui.PickFolder(folder);
                    Ui.Click(form, "switchFolderMenuItem");
                    Assert.Empty(ui.Messages);
                    // The storage path reported after the switch ends with a slash added to the
                    // picked folder.
                    Assert.Equal(folder + "/", db.GetStoragePath());
                    Assert.Equal(new[] { name }, db.GetAvailableDataBases(true));
                    Assert.Equal(name, form.Controller.CurrentContainer);
                    Assert.Equal(2, form.Controller.DisplayedTestContainers.Single().Duts.Count);

                    Ui.Click(form, "resetFolderMenuItem");
                    Assert.Empty(ui.Messages);
                    Assert.Equal(defaultDir, db.GetStoragePath());
                    Assert.Contains(keep, db.GetAvailableDataBases(true));
                    Assert.DoesNotContain(name, db.GetAvailableDataBases(true));
                });
            }
            finally
            {
                // If a failure left the server on the temporary folder, the server is reset to its
                // default location before keep is dropped and the folder is deleted.
                using (IDbService db = TestData.Connect())
                {
                    if (defaultDir != null && db.GetStoragePath() != defaultDir)
                        DataSourceHandler.ResetToDefaultLocation(db);
                }
                TestData.Drop(keep);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Opens a data source the way a user does: a CSV model gets a picked folder, any other
        /// model gets an entered container name, and each answer is queued before its menu click.
        /// The final assertion makes every caller fail early if the source did not open.
        /// </summary>
        private static FormMain Open(Ui ui, string model, string container)
        {
            FormMain form = ui.StartMain();
            if (model == MesVisController.CSV_MODEL_TYPE)
            {
                ui.PickFolder(container);
                Ui.Click(form, "openCsvMenuItem");
            }
            else
            {
                ui.PickContainer(container);
                Ui.Click(form, "openDatabaseMenuItem");
            }
            Assert.Equal(container, form.Controller.CurrentContainer);
            return form;
        }

        // selects the test order and all its DUTs in the select window
        private static void SelectAll(MesVisController controller)
        {
            // Selecting the first test order fills the DUT list, so the DUTs can only be selected
            // afterwards; each SetSelected call adds one DUT to the selection.
            Ui.Find<ListBox>(controller.FormSelect, "testContainerListBox").SelectedIndex = 0;
            var duts = Ui.Find<ListBox>(controller.FormSelect, "dutsListBox");
            for (int i = 0; i < duts.Items.Count; i++)
                duts.SetSelected(i, true);
        }

        private static string NewFolder(string prefix)
        {
            // A full GUID in the name keeps repeated runs apart, and FullName gives the absolute
            // path that cleanup later deletes.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"))).FullName;
        }

        // a folder holding the table files of a new container (the container itself is dropped)
        private static string CopyOfContainer(string folder)
        {
            // The source container is written fresh and dropped in the finally block, leaving only
            // the copied files behind.
            string container = TestData.DbContainer();
            try
            {
                using (IDbService db = TestData.Connect())
                {
                    // FLUSH TABLES makes the server write pending table data to disk, so the
                    // copied files are complete.
                    db.ExecuteNonQuery("FLUSH TABLES", 60);
                    Directory.CreateDirectory(folder);
                    // Only the top-level files of the container's subfolder under the server's
                    // storage path are copied.
                    foreach (string file in Directory.GetFiles(Path.Combine(db.GetStoragePath(), container)))
                        File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
                }
            }
            finally
            {
                TestData.Drop(container);
            }
            return folder;
        }
    }
}
