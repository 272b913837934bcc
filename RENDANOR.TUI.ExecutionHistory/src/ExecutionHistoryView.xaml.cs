#region using

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Printing;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using Microsoft.Win32;
using Prism.Events;
using Prism.Mef.Modularity;
using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace RENDANOR.TUI.ExecutionHistory
{
    /// <summary>
    /// Interaction logic for ExecutionHistory.xaml
    /// </summary>
    [Export("ExecutionHistoryView")]
    public partial class ExecutionHistoryView : UserControl
    {
        /// <summary>
        /// Not used.
        /// </summary>
        private bool isLoaded = false;

        [Import(typeof(AppSettings))]
        private AppSettings Settings { get; set; }  

        public ExecutionHistoryView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ExecutionHistoryView(ExecutionHistoryViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }

        private void HistoryGrid_Initialized(object sender, EventArgs e)
        {
            foreach (var column in ((GridControl)sender).Columns)
            {
                if (column.FieldName == "RowData.Row.ReportFile")
                {
                    column.ShowInColumnChooser = false;
                }
            }
        }

        /// <summary>
        /// Exports the history data to the specified file format (CSV, XLSX, PDF) and displays an export status flyout.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <exception cref="CustomException"></exception>
        private void ExportData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both settings must be valid before any format is written. Otherwise the inner
                // exception is caught below and rethrown with the more general file message.
                if (Directory.Exists(Settings.ExecutionHistoryExportDirectory) && !string.IsNullOrEmpty(Settings.ExecutionHistoryExportFilename))
                {
                    // IsChecked is a nullable bool, and Value throws if a box is ever in the
                    // indeterminate state.
                    if (ExportCsv.IsChecked.Value)
                    {
                        // Each checked format overwrites the file of the same base name. With none
                        // checked, only the flyout opens and the empty choice is saved.
                        HistoryGrid.View.ExportToCsv($"{Settings.ExecutionHistoryExportDirectory}//{Settings.ExecutionHistoryExportFilename}.csv");
                    }

                    if (ExportXlsx.IsChecked.Value)
                    {
                        HistoryGrid.View.ExportToXlsx($"{Settings.ExecutionHistoryExportDirectory}//{Settings.ExecutionHistoryExportFilename}.xlsx");
                    }

                    if (ExportPdf.IsChecked.Value)
                    {
                        // The PDF is printed from the grid view, so only visible columns appear,
                        // laid out landscape with 25 unit margins.
                        PrintableControlLink link = new(HistoryGrid.View)
                        {
                            Landscape = true,
                            Margins = new Margins(25, 25, 25, 25)
                        };
                        link.ExportToPdf($"{Settings.ExecutionHistoryExportDirectory}//{Settings.ExecutionHistoryExportFilename}.pdf");
                    }
                    ExportStatus.IsOpen = true;

                    // The format choices are stored only after a successful export, so a failing
                    // export leaves the previous choices in the settings.
                    Settings.ExecutionHistoryExportCsv = ExportCsv.IsChecked.Value;
                    Settings.ExecutionHistoryExportXlsx = ExportXlsx.IsChecked.Value;
                    Settings.ExecutionHistoryExportPdf = ExportPdf.IsChecked.Value;
                }
                else
                {
                    throw new CustomException("Invalid export directory or file name.", true);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the invalid settings case above, ends up wrapped in
                // this message.
                throw new CustomException("The file could not be created. Please ensure that the directory exists and the file is not used by another process.", ex, true);
            }
        }

        /// <summary>
        /// Handles the DefaultButtonClick event of the ExportDir control, 
        /// and shows a FolderBrowserDialog to select the export directory and stores it in the settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportDir_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            using System.Windows.Forms.FolderBrowserDialog folderDialog = new();
            if (!string.IsNullOrEmpty(Settings.ExecutionHistoryExportDirectory))
            {
                folderDialog.SelectedPath = Settings.ExecutionHistoryExportDirectory;
            }
            // The directory is only stored if the dialog was confirmed and the folder still
            // exists. Cancel keeps the old value.
            if (folderDialog.ShowDialog().ToString() == "OK" && Directory.Exists(folderDialog.SelectedPath))
            {
                Settings.ExecutionHistoryExportDirectory = folderDialog.SelectedPath;
                ExportDir.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Handles the EditValueChanged event of the ExportFileName control to save the changed file name in the settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportFileName_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            Settings.ExecutionHistoryExportFilename = ExportFileName.Text;
        }

        /// <summary>
        /// Handles the Loaded event of the ExportButton control to Initialize the ExportFileName, 
        /// ExportDir, ExportXlsx, ExportPdf, and ExportCsv controls with values from the settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportButton_Loaded(object sender, RoutedEventArgs e)
        {
            // MEF imports are set after construction, so Settings can still be null when the
            // button loads. In that case the controls keep their defaults.
            if (Settings == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(Settings.ExecutionHistoryExportFilename))
            {
                ExportFileName.Text = Settings.ExecutionHistoryExportFilename;
            }
            else
            {
                // An empty stored name falls back to a default. Assigning Text raises
                // EditValueChanged, which writes this default back into the settings.
                ExportFileName.Text = "TUI_History_Data";
            }

            if (!string.IsNullOrEmpty(Settings.ExecutionHistoryExportDirectory))
            {
                ExportDir.Text = Settings.ExecutionHistoryExportDirectory;
            }

            ExportXlsx.IsChecked = Settings.ExecutionHistoryExportXlsx;
            ExportPdf.IsChecked = Settings.ExecutionHistoryExportPdf;
            ExportCsv.IsChecked = Settings.ExecutionHistoryExportCsv;
        }

        /// <summary>
        /// Handles the auto-scroll behavior of the HistoryGrid control when the current item changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryGrid_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // This only scrolls while auto scroll is checked.
            if (chkAutoScroll.IsChecked.Value)
            {
                HistoryGrid.View.ScrollIntoView(HistoryGrid.View.FocusedRowHandle);
            }
        }
    }
}
