/*
 * Code-behind for the options window. Each of its three browse buttons opens a Windows Forms
 * folder or file picker and writes the chosen path into the view model's ClonedSettings copy, not
 * into the live settings. ViewModel must be set before any button is clicked, and
 * OptionsViewModel.ShowDialog does this when it creates the window.
 */
using RENDANOR.TUI.Shared.Services.CommandService;
using System.Windows;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Core;
using System.IO;
using System.Windows.Forms;

namespace RENDANOR.TUI.Modules
{
    [Export("OptionsView")]
    public partial class OptionsView : DXWindow
    {
        /// <summary>
        /// Set by OptionsViewModel after construction; every click handler reads ClonedSettings
        /// through it.
        /// </summary>
        public OptionsViewModel ViewModel { get; set; }

        public OptionsView()
        {
            InitializeComponent();
        }

        private void ProjectBasePath_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The current value becomes the dialog's start folder only while that folder still
                // exists on disk; otherwise the dialog opens at its default location.
                if (Directory.Exists(ViewModel.ClonedSettings.ProjectBasePath))
                {
                    dialog.SelectedPath = ViewModel.ClonedSettings.ProjectBasePath;
                }

                // The DialogResult is compared by its enum name, so only an OK result writes the
                // path, and Cancel leaves the setting unchanged.
                if (dialog.ShowDialog().ToString() == "OK")
                {
                    ViewModel.ClonedSettings.ProjectBasePath = dialog.SelectedPath;
                    // After the path is taken, the property grid's selection moves to the
                    // ProjectFileFilter property.
                    SettingsPropertyGridControl.SelectedPropertyPath = "ProjectFileFilter";
                }
            }
        }

        private void StatisticsDataFolder_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (Directory.Exists(ViewModel.ClonedSettings.StatisticsDataFolder))
                {
                    dialog.SelectedPath = ViewModel.ClonedSettings.StatisticsDataFolder;
                }

                if (dialog.ShowDialog().ToString() == "OK")
                {
                    ViewModel.ClonedSettings.StatisticsDataFolder = dialog.SelectedPath;
                    SettingsPropertyGridControl.SelectedPropertyPath = "Language";
                }
            }
        }

        private void ExternalReportViewer_Click(object sender, RoutedEventArgs e)
        {            
            // Unlike the folder pickers, this dialog is given no start location.
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                if (dialog.ShowDialog().ToString() == "OK")
                {
                    ViewModel.ClonedSettings.ExternalReportViewer = dialog.FileName;
                    SettingsPropertyGridControl.SelectedPropertyPath = "StatisticsDataFolder";
                }
            }
        }
    }
}
