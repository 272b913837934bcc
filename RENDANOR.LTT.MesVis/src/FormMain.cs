/*
 * The main window creates the controller, docks the controller's selection, chart, legend and data
 * table windows into its split panels, and sends every menu job, the F5 key and the startup work
 * through Run, so any failure reaches the controller's error handler. When the window is first
 * shown, it connects with the stored server settings and reopens the last container. A rooted path
 * is opened as a CSV folder, and any other name as a database container. A container is stored for
 * the next start only when the controller ends up with a model loaded and reports that container
 * as the current one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RENDANOR.LTT.MesDat;
using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.Properties;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// The main window: creates the controller, hosts its windows and offers its jobs in the menu.
    /// </summary>
    public partial class FormMain : Form
    {
        /// <summary>
        /// Backing field of ContainerName; the window title is rebuilt from it on every set.
        /// </summary>
        private string containerName;

        public FormMain()
        {
            InitializeComponent();

            // The controller must exist before the docking below, because the docked windows are
            // the controller's own forms.
            this.Controller = new MesVisController();
            this.Controller.FormMain = this;

            // Layout: selection on the left, chart and legend sharing the chart split, and the
            // data table in the second panel of the right split.
            this.Controller.FormSelect.ShowDocked(this.mainSplitContainer.Panel1);
            this.Controller.FormChart.ShowDocked(this.chartSplitContainer.Panel1);
            this.Controller.FormChartLegend.ShowDocked(this.chartSplitContainer.Panel2);
            this.Controller.FormDataTable.ShowDocked(this.rightSplitContainer.Panel2);
        }

        /// <summary>
        /// Gets the controller of this window.
        /// </summary>
        public MesVisController Controller { get; private set; }

        /// <summary>
        /// Sets the name of the open container (shown in the title).
        /// </summary>
        public string ContainerName
        {
            get
            {
                return containerName;
            }
            set
            {
                containerName = value;
                // For example, null or "" gives just the assembly title, and "lab1" gives the
                // title followed by " - lab1".
                this.Text = string.IsNullOrEmpty(value) ? AboutBox.AssemblyTitle : AboutBox.AssemblyTitle + " - " + value;
            }
        }

        /// <summary>
        /// Flips the enabled state of the menu entries that start a job, so a second call restores it.
        /// </summary>
        public void LockButtons()
        {
            // Each item is inverted rather than set, so a menu entry that was already disabled
            // becomes enabled. Calls must come in pairs, or the menu stays flipped.
            foreach (ToolStripMenuItem item in new[] { fileMenu, exportMenu, dataFolderMenu, showMenuItem })
            {
                item.Enabled = !item.Enabled;
            }
        }

        /// <summary>
        /// Lets the user pick one of the server's measurement containers.
        /// </summary>
        /// <param name="existingOnly"><c>false</c> also allows typing the name of a new container (export target).</param>
        /// <returns>The container name, or null when cancelled.</returns>
        public string GetDatabaseContainer(bool existingOnly)
        {
            return SelectContainer(Controller.DbService.GetAvailableDataBases(true), existingOnly);
        }

        private string SelectContainer(IEnumerable<string> names, bool existingOnly)
        {
            using (Form dialog = new Form())
            {
                ComboBox combo = new ComboBox() { Name = "containerComboBox", Dock = DockStyle.Top };
                // DropDownList allows only the listed names. DropDown also accepts typed text,
                // which is how a new export target can be named.
                combo.DropDownStyle = existingOnly ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                combo.Items.AddRange(names.Cast<object>().ToArray());
                // Selection is set only for a non-empty list, because index 0 does not exist in an
                // empty one.
                if (combo.Items.Count > 0)
                {
                    combo.SelectedIndex = 0;
                }

                Button ok = new Button() { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                Button cancel = new Button() { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 28 };
                buttons.Controls.Add(ok);
                buttons.Controls.Add(cancel);

                dialog.Name = "containerDialog";
                dialog.Text = "Select database container";
                dialog.ClientSize = new System.Drawing.Size(320, 60);
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowInTaskbar = false;
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                dialog.Controls.Add(combo);
                dialog.Controls.Add(buttons);

                // Cancel and a blank or whitespace-only entry both give null. Otherwise the text
                // is trimmed, so "  run7 " becomes "run7".
                if (dialog.ShowDialog(this) != DialogResult.OK || string.IsNullOrWhiteSpace(combo.Text))
                {
                    return null;
                }
                return combo.Text.Trim();
            }
        }

        /// <summary>
        /// Connects with the server of the settings and opens the container used last.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            // The base call comes first so the Shown event is raised before the possibly slow
            // connect and load.
            base.OnShown(e);
            // Connect and reopen share one Run, so a failed connect skips the reopen and is
            // reported once.
            this.Run(() =>
            {
                ConnectToServer();

                string last = Settings.Default.LastContainer;
                if (!string.IsNullOrEmpty(last))
                {
                    // CSV containers are stored as folder paths, which are rooted, while database
                    // containers are stored as bare names.
                    OpenContainer(Path.IsPathRooted(last) ? MesVisController.CSV_MODEL_TYPE : MesVisController.DB_MODEL_TYPE, last);
                }
            });
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F5)
            {
                // Marks the key as handled before the reload so it is not processed further.
                e.Handled = true;
                this.Run(() => Controller.Show());
            }
        }

        private void ConnectToServer()
        {
            Controller.ConnectToDatabaseServer(Settings.Default.DbServer, Settings.Default.User, Settings.Default.PW);
        }

        /// <summary>
        /// Opens a container and remembers it for the next start.
        /// </summary>
        private void OpenContainer(string model, string container)
        {
            // The model is loaded with MesDatBase.QueryTimeout as the query limit.
            Controller.Initialize(model, container, MesDatBase.QueryTimeout);
            // a legacy database would reopen with the database model: it is not remembered
            if (model != MesVisController.LEGACY_DB_MODEL_TYPE && Controller.Model != null && Controller.CurrentContainer == container)
            {
                Settings.Default.LastContainer = container;
                // Saved at once, so the choice survives even if the program does not exit
                // normally.
                Settings.Default.Save();
            }
        }

        private string SelectFolder(string description)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = description;
                dialog.ShowNewFolderButton = false;
                // Returns null on cancel. Creating new folders is disabled, so only existing
                // folders can be picked.
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        // runs a menu job; errors end in the controller's error dialog
        private void Run(Action job)
        {
            // Exceptions never leave a menu handler. MesDatException is caught separately so the
            // call binds to the HandleException overload matching its static type.
            try
            {
                job();
            }
            catch (MesDatException ex)
            {
                Controller.HandleException(ex);
            }
            catch (Exception ex)
            {
                Controller.HandleException(ex);
            }
        }

        #region Menu

        private void OnConnect(object sender, EventArgs e)
        {
            this.Run(ConnectToServer);
        }

        private void OnOpenDatabase(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                // Only existing containers may be chosen for opening.
                string container = GetDatabaseContainer(true);
                if (container != null)
                {
                    OpenContainer(MesVisController.DB_MODEL_TYPE, container);
                }
            });
        }

        private void OnOpenLegacyDatabase(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                // Uses the same container list as the normal open; only the model type passed to
                // OpenContainer differs.
                string container = SelectContainer(Controller.DbService.GetAvailableDataBases(true), true);
                if (container != null)
                {
                    OpenContainer(MesVisController.LEGACY_DB_MODEL_TYPE, container);
                }
            });
        }

        private void OnOpenCsvFolder(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                // The chosen folder path becomes the container name. Because it is rooted, the
                // next start reopens it as CSV.
                string folder = SelectFolder("Select a CSV data folder ...");
                if (folder != null)
                {
                    OpenContainer(MesVisController.CSV_MODEL_TYPE, folder);
                }
            });
        }

        private void OnImport(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = "ZIP files (*.zip)|*.zip";
                    // Only a confirmed file choice reaches the controller; cancel does nothing.
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Controller.DoImport(dialog.FileName);
                    }
                }
            });
        }

        private void OnExit(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OnExportDatabase(object sender, EventArgs e)
        {
            // Each export entry differs only in the model type constant handed to DoExport.
            this.Run(() => Controller.DoExport(MesVisController.DB_MODEL_TYPE));
        }

        private void OnExportExcel(object sender, EventArgs e)
        {
            this.Run(() => Controller.DoExport(MesVisController.EXCEL_MODEL_TYPE));
        }

        private void OnExportMdf(object sender, EventArgs e)
        {
            this.Run(() => Controller.DoExport(MesVisController.MDF_MODEL_TYPE));
        }

        private void OnExportCsv(object sender, EventArgs e)
        {
            this.Run(() => Controller.DoExport(MesVisController.CSV_MODEL_TYPE));
        }

        private void OnLinkDatabaseFolder(object sender, EventArgs e)
        {
            this.Run(() => Controller.LinkDatabaseFolder());
        }

        private void OnSwitchDataFolder(object sender, EventArgs e)
        {
            this.Run(() => Controller.SwitchDbDataDir());
        }

        private void OnResetDataFolder(object sender, EventArgs e)
        {
            this.Run(() => Controller.ResetDbDataDir());
        }

        private void OnShow(object sender, EventArgs e)
        {
            this.Run(() => Controller.Show());
        }

        private void OnSaveImage(object sender, EventArgs e)
        {
            this.Run(() => Controller.SaveImage());
        }

        private void OnToggleLegend(object sender, EventArgs e)
        {
            // The legend panel is collapsed whenever the menu item is unchecked and shown when it
            // is checked.
            chartSplitContainer.Panel2Collapsed = !legendMenuItem.Checked;
        }

        private void OnToggleDataTable(object sender, EventArgs e)
        {
            // Same rule for the data table panel of the right split.
            rightSplitContainer.Panel2Collapsed = !dataTableMenuItem.Checked;
        }

        private void OnAbout(object sender, EventArgs e)
        {
            // The about box is disposed as soon as the modal dialog closes.
            using (AboutBox about = new AboutBox())
            {
                about.ShowDialog(this);
            }
        }

        #endregion
    }
}
