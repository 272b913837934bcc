/*
 * Runs an export on a background worker that starts once the dialog is shown. For each selected
 * test container, the worker either copies database tables directly or reads filtered measurements
 * through Model and writes them through ExportModel. Both models report progress from the worker
 * thread; reports are throttled and passed to the UI thread. Cancel sets a flag and asks both
 * models to stop, and closing is blocked until the worker completes, which unsubscribes, resets
 * the stop requests and closes with OK or Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RENDANOR.LTT.MesDat;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Reads the selected data and writes it through the controller's export model in the background,
    /// showing the progress the models report; Cancel asks both models to stop.
    /// </summary>
    public partial class FormExportProgress : Form
    {
        private readonly MesVisController controller;
        private readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set on the UI thread; the worker checks it before each container and before writing data
        /// it has read.
        /// </summary>
        private bool cancelled;
        /// <summary>
        /// Time of the last count report forwarded to the UI thread; it starts at its minimum, so
        /// the first report always passes.
        /// </summary>
        private DateTime lastUpdate;

        public FormExportProgress(MesVisController controller)
        {
            InitializeComponent();
            this.controller = controller;
            worker.DoWork += OnDoWork;
            worker.RunWorkerCompleted += OnWorkCompleted;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Subscribing once the window is shown ensures its handle exists for BeginInvoke;
            // OnWorkCompleted unsubscribes.
            controller.Model.ExportProgress += OnExportProgress;
            controller.ExportModel.ExportProgress += OnExportProgress;
            worker.RunWorkerAsync();
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Copying the selection to a list keeps the loop stable if the selection changes
            // during the export.
            foreach (TestContainer container in controller.SelectedTestContainers.ToList())
            {
                if (cancelled)
                {
                    break;
                }

                // Only selected DUTs belonging to this container count; if none are selected, the
                // whole container is exported.
                List<DutContainer> duts = controller.SelectedDUTs.Where(x => container.Duts.Contains(x)).ToList();
                controller.AppLog.Info("Export {0} ({1} DUTs selected) to {2}", container.DisplayName, duts.Count, controller.ExportFolderPath);

                if (controller.Model is MesDatDbModel && controller.ExportModel is MesDatDbModel)
                {
                    // database to database: the table files are copied as they are
                    if (duts.Count > 0)
                    {
                        controller.ExportModel.ExportData(container.ProjectID, container.TestOrderID, duts.Select(x => x.Name).ToList(), controller.ExportFolderPath);
                    }
                    else
                    {
                        controller.ExportModel.ExportData(container.ProjectID, container.TestOrderID, controller.ExportFolderPath);
                    }
                }
                else
                {
                    MeasurementFilter filter = new MeasurementFilter();
                    if (duts.Count > 0)
                    {
                        // The filter matches on DisplayName, while the database copy passes Name.
                        filter.DisplayNames = duts.Select(x => x.DisplayName).ToList();
                    }
                    if (controller.SelectedMeasurements != null && controller.SelectedMeasurements.Count > 0)
                    {
                        filter.MeasIDs = controller.SelectedMeasurements.Select(x => x.ID).ToList();
                    }
                    if (!controller.IsDefaultTime)
                    {
                        filter.FromTime = controller.FromTime;
                        filter.ToTime = controller.ToTime;
                    }

                    IReadOnlyList<DutContainer> data = controller.Model.ReadMeasurements(container, filter);
                    // A cancel during the read skips writing the data already read.
                    if (!cancelled)
                    {
                        controller.ExportModel.ExportData(data, controller.ExportFolderPath);
                    }
                }
            }
        }

        private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            controller.Model.ExportProgress -= OnExportProgress;
            controller.ExportModel.ExportProgress -= OnExportProgress;
            // a stop request not taken up by the models must not cut their next read short
            controller.Model.RequestStop = false;
            controller.ExportModel.RequestStop = false;

            // An exception in OnDoWork ends the loop, so the remaining containers are not
            // exported.
            if (e.Error != null)
            {
                controller.HandleException(e.Error);
            }
            else
            {
                controller.AppLog.Info(cancelled ? "Export cancelled" : "Export finished");
            }

            // The worker is no longer busy at this point, so OnFormClosing lets the close through.
            this.DialogResult = cancelled ? DialogResult.Cancel : DialogResult.OK;
            this.Close();
        }

        private void OnExportProgress(object sender, ProgressEventArgs e)
        {
            if (this.InvokeRequired)
            {
                // the models report every single record: the window takes the count at most every 100 ms
                if (e.Description == null && (DateTime.Now - lastUpdate).TotalMilliseconds < 100)
                {
                    return;
                }
                lastUpdate = DateTime.Now;
                // BeginInvoke queues the call without blocking the worker, and the call re-enters
                // this method on the UI thread.
                this.BeginInvoke(new Action(() => OnExportProgress(sender, e)));
                return;
            }

            if (!string.IsNullOrEmpty(e.Description))
            {
                this.descriptionLabel.Text = e.Description;
            }

            // Without a positive total the count cannot fill a bar, so the bar shows activity
            // only.
            if (e.IsMarquee || e.TotalItems <= 0)
            {
                this.progressBar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                this.progressBar.Style = ProgressBarStyle.Continuous;
                this.progressBar.Maximum = e.TotalItems;
                // Value must not exceed Maximum, so Maximum is set first and the count is clamped.
                this.progressBar.Value = Math.Min(e.ProcessedItems, e.TotalItems);
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            cancelled = true;
            // The flag is only seen between steps, so the models are also asked to stop their
            // current read or write.
            controller.Model.RequestStop = true;
            controller.ExportModel.RequestStop = true;
            // Disabling the button is the only guard against repeated requests; closing the window
            // calls OnCancel again.
            this.cancelButton.Enabled = false;
            this.descriptionLabel.Text = "Cancelling ...";
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // the window stays until the export has stopped
            if (worker.IsBusy)
            {
                // The close is refused and turned into a cancel; the window closes later from
                // OnWorkCompleted.
                e.Cancel = true;
                OnCancel(this, EventArgs.Empty);
            }
            base.OnFormClosing(e);
        }
    }
}
