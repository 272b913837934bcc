/*
 * Runs the options dialog. A menu command reloads the live settings and builds a separate
 * AppSettings copy for the window to edit. On Save, each writable property of the copy is set onto
 * the live settings, which are then saved; Cancel or closing the window drops the copy. Import and
 * export work on the per-user config file itself. An import keeps a .bak copy of that file before
 * overwriting it, and Save deletes this copy while Cancel or closing copies it back. Initialize
 * and every save check the project base path and raise or clear an application warning that offers
 * the options command.
 */
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Commands;
using Prism.Mef.Modularity;
using System.ComponentModel;
using System.ComponentModel.Composition;
using RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using RENDANOR.TUI.Shared.Services.DialogService;
using System.Windows.Input;

namespace RENDANOR.TUI.Modules
{
    [ModuleExport(typeof(OptionsViewModel))]
    [Export]
   public class OptionsViewModel : DialogBase
    {
        [Import]
        private SystemStatus status = null;
        /// <summary>
        /// Static, so all instances share it; the check clears the warning only after some earlier
        /// check has raised it.
        /// </summary>
        private static bool isProjectBaseWarningActive;
        private IUiCommand CmdShowOptions;

        private string backupFilePath;

        public IUiCommand CmdSave { get; set; }
        public IUiCommand CmdCancel { get; set; }
        public ICommand ClosingCommand { get; set; }
        public OptionsView View { get; set; }
        public AppSettings ClonedSettings { get; set; }

        public OptionsViewModel() : base()
        {
            ICommandRegistry r = CmdRegistry;
            Title = Properties.Resources.OPTIONS_TXT_Title;
            // AddCommandsToMenu below refers to this command id, and the same command is handed to
            // the project-path warning so the user can open the options from there.
            CmdShowOptions = new UiCommand("CONFIG_SHOW_OPTIONS", Properties.Resources.OPTIONS_TXT_Title, new DelegateCommand(() => { ShowDialog(); }), 0x7FFFFFF5);

            CmdSave = new UiCommand("SETTINGS_SAVE", Resources.CORE_TXT_Save, new DelegateCommand(() => { SaveSettings(true); }), CommandPosition.DEFAULT);
            CmdCancel = new UiCommand("SETTINGS_Cancel", Resources.CORE_TXT_Cancel, new DelegateCommand(() => { CancelCommand(); }), CommandPosition.DEFAULT);
            ClosingCommand = new DelegateCommand<CancelEventArgs>(OnClosing);

            r.Add(CmdShowOptions);
            r.AddCommandsToMenu("CONFIG_MENU", "CONFIG_SHOW_OPTIONS");

            // The per-user config path is fixed once here, and import, restore and the backup name
            // all use it; a config path ending in user.config gives a backup path ending in
            // user.config.bak.
            config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            backupFilePath = config.FilePath + ".bak";
        }
         
        public override void Initialize()
        {
            // The path is checked before the dialog first opens, so an empty or missing base
            // folder is reported at start-up.
            CheckProjectBasePath();

            // Id holds the culture name; de and de-DE are separate entries.
            Languages = new ObservableCollection<LanguageInfo>();
            Languages.Add(new LanguageInfo() { Id = "en", Description="English", Label="EN" });
            Languages.Add(new LanguageInfo() { Id = "de", Description = "Deutsch", Label = "DE" });
            Languages.Add(new LanguageInfo() { Id = "de-DE", Description = "Deutsch (Custom)", Label = "DE (custom)" });
            Languages.Add(new LanguageInfo() { Id = "cs", Description = "Czech", Label = "CZ" });
            Languages.Add(new LanguageInfo() { Id = "es", Description = "Español", Label = "ES" });
            Languages.Add(new LanguageInfo() { Id = "ro", Description = "Română ", Label = "RO" });
        }

        private const string APPWARN_PROJECTFOLDER = "invalidprojectbase";

        private IUiCommand exportSettingsCmd;
        public IUiCommand ExportSettingsCmd
        {
            get
            {
                // Created on the first read and reused afterwards, so every binding gets the same
                // command instance.
                if (exportSettingsCmd == null)
                {
                    exportSettingsCmd = new UiCommand("MAIN_EXPORT_SETTINGS", Resources.CORE_TXT_Export, new DelegateCommand(() =>
                    {
                        DialogService.ShowMessageBox("Auto save!", "In case you have unsaved changes, the settings will automatically be saved before starting the export!");


                        var dialog = new System.Windows.Forms.SaveFileDialog();
                        dialog.CheckFileExists = false;
                        dialog.Filter = string.Format("Config File (*.config)|*.config|All files (*.*)|*.*");
                        dialog.AddExtension = true;
                        dialog.FileName = "tui.config";
                        dialog.Title = "Specify location for the export file";

                        // Only a Cancel result stops the export; any other result goes on with the
                        // chosen file name.
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

                        // save in case we have changes
                        SaveSettings(false);

                        // SaveSettings has already copied the clone into the live settings and
                        // saved them, so the file copied here holds the edits made in the open
                        // dialog. The copy overwrites an existing file at the target.
                        var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

                        File.Copy(configFile.FilePath, dialog.FileName, true);

                        DialogService.ShowMessageBox("Settings exported!", "The configuration was saved to the directory you specified.");
                    }));
                }

                return exportSettingsCmd;
            }
        }

        private IUiCommand importSettingsCmd;
        private System.Configuration.Configuration config;

        public IUiCommand ImportSettingsCmd
        {
            get
            {
                if (importSettingsCmd == null)
                {
                    importSettingsCmd = new UiCommand("MAIN_IMPORT_SETTINGS", Resources.CORE_TXT_Import, new DelegateCommand(() =>
                    {
                        // A backup left by an earlier unsaved import is dropped, so the backup
                        // taken below holds the config file as it is now.
                        if(File.Exists(backupFilePath))
                        {
                            File.Delete(backupFilePath);
                        }

                        var openDlg = new OpenFileDialogViewModel
                        {
                            CheckFileExists = false,
                            Filter = string.Format("config files (*.config)|*.config"),
                            AddExtension = true,
                            Title = Resources.CORE_TXT_OpenProject
                        };

                        bool? res = DialogService.ShowOpenFileDialog(openDlg);

                        if (!res.Value) return;

                        // This value is read from the live settings before the file is replaced
                        // and written back into the reloaded clone, so an import never changes
                        // this one setting.
                        var customSettingsFolder = Settings.CustomSettingsFolder;

                        try
                        {
                            // backup config.file
                            File.Copy(config.FilePath, backupFilePath, true);
                            File.Copy(openDlg.FileName, config.FilePath, true);

                            // Only the clone is reloaded from the imported file; the live settings
                            // keep their values until Save copies them across.
                            ClonedSettings.Reload();

                            ClonedSettings.CustomSettingsFolder = customSettingsFolder;

                            // An invalid file is undone at once: the backup goes back over the
                            // config file and is deleted, and the clone is reloaded from the
                            // restored file.
                            if (!ClonedSettings.SettingsValid)
                            {
                                File.Copy(backupFilePath, config.FilePath, true);
                                File.Delete(backupFilePath);

                                ClonedSettings.Reload();
                                DialogService.ShowErrorMessage("No settings were imported because the file you selected is not a valid configuration file.");
                                return;
                            }

                            // On success the backup stays in place: Save deletes it to keep the
                            // import, while Cancel or closing copies it back.
                            DialogService.ShowMessageBox("Settings imported!", "The settings were imported successfully.");
                        }
                        catch(System.Exception ex)
                        {
                            AppLog.Error(ex, "Could not import settings and tried to reset to previous settings file instead.");

                            // Also restores on exceptions, when the backup copy was made (there is
                            // none while the per-user config file does not exist yet).
                            if (File.Exists(backupFilePath))
                            {
                                File.Copy(backupFilePath, config.FilePath, true);
                                File.Delete(backupFilePath);
                            }

                            ClonedSettings.Reload();

                            DialogService.ShowErrorMessage("No settings were imported because the file you selected is not a valid configuration file.");
                        }


                    }));
                }

                return importSettingsCmd;
            }
        }

        public ObservableCollection<LanguageInfo> Languages { get; set; }

        private void ShowDialog()
        {
            // Without the ConfigApp privilege the dialog does not open.
            if (!TestController.UserHasPrivilege("ConfigApp", true, "Options Dialog")) return;

            Settings.Reload();
            // clone settings to allow for cancel: a second instance with storage of its own, read
            // from the file just reloaded, so edits reach the live settings only on Save
            ClonedSettings = new AppSettings();

            // A new window is made each time the dialog opens. DataContext and ViewModel both
            // point to this instance; the window's click handlers use ViewModel.
            View = new OptionsView();
            View.DataContext = this;
            View.ViewModel = this;
            DialogService.ShowDialog(View);
        }

        private void SaveSettings(bool closeView)
        {
            // The edited values go to the live settings through their setters, so the open modules
            // hear the changes, and are saved from there.
            foreach (var p in typeof(AppSettings).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanWrite))
                p.SetValue(Settings, p.GetValue(ClonedSettings));
            // Writes the live settings, which now hold the copied values, to the config file.
            Settings.Save();

            // A saved import is kept: closing must not restore the backup taken before it.
            if (File.Exists(backupFilePath))
                File.Delete(backupFilePath);

            // Runs after every save, so a base path that is now valid clears the warning and an
            // invalid one raises it.
            CheckProjectBasePath();

            // Export passes false, so the dialog stays open while it saves.
            if(closeView)
                View.Close();

            AppLog.Info("Settings saved");
        }

        private void CancelCommand()
        {
            // The import is restored and the clone discarded before Close. A second Cancel finds
            // no backup and only sets the clone to null again.
            Cancel();
            View.Close();
        }

        public void OnClosing(CancelEventArgs args)
        {
            // Any close runs Cancel; a backup from an unsaved import is restored at that point.
            Cancel();

            // let close proceed
            args.Cancel = false;
        }


        private void Cancel()
        {
            // restore config.file
            if(File.Exists(backupFilePath))
            {
                // The copy taken just before the import overwrites whatever the import left in the
                // config file. The backup is then removed, so a later Save or close finds none.
                File.Copy(backupFilePath, config.FilePath, true);
                File.Delete(backupFilePath);
            }
            

            // throw out cloned settings
            ClonedSettings = null;
        }

        private void CheckProjectBasePath()
        {
            // base path project validation
            if (string.IsNullOrEmpty(Settings.ProjectBasePath) || !Directory.Exists(Settings.ProjectBasePath))
            {
                // The warning carries CmdShowOptions so that it can open this dialog, and
                // APPWARN_PROJECTFOLDER identifies it for the later clear. An empty, null or
                // non-existent path each raise it.
                status.RaiseNewApplicationWarning(APPWARN_PROJECTFOLDER, Resources.START_TXT_InvalidProjectBasePath, CmdShowOptions, Resources.START_TXT_SpecifyBasePathInOptions);
                isProjectBaseWarningActive = true;
            }
            else if (isProjectBaseWarningActive)
                status.RaiseClearApplicationWarning(APPWARN_PROJECTFOLDER);
        }
    }
}
