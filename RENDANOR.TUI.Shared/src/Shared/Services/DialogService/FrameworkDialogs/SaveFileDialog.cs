/*
 * Adapter that copies the model's save settings, including OverwritePrompt and CreatePrompt, into
 * a WinForms SaveFileDialog and writes FileName and FileNames back after it closes.
 */
using System.Windows.Forms;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    public class SaveFileDialog : BaseFileDialog
    {
        public SaveFileDialog(ISaveFileDialog saveFileDialog)
        {
            this.fileDialog = saveFileDialog;
            this.concreteFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                AddExtension = saveFileDialog.AddExtension,
                OverwritePrompt = saveFileDialog.OverwritePrompt,
                CreatePrompt = saveFileDialog.CreatePrompt,
                CheckFileExists = saveFileDialog.CheckFileExists,
                CheckPathExists = saveFileDialog.CheckPathExists,
                DefaultExt = saveFileDialog.DefaultExt,
                FileName = saveFileDialog.FileName,
                Filter = saveFileDialog.Filter,
                InitialDirectory = saveFileDialog.InitialDirectory,
                Title = saveFileDialog.Title
            };
        }

        /// <summary>
        /// FileNames is copied as well, although the save dialog offers no multi-select; after a
        /// confirmed save it holds the one chosen path.
        /// </summary>
        protected override void UpdateModel()
        {
            ((ISaveFileDialog)this.fileDialog).FileName = ((System.Windows.Forms.SaveFileDialog)this.concreteFileDialog).FileName;
            ((ISaveFileDialog)this.fileDialog).FileNames = ((System.Windows.Forms.SaveFileDialog)this.concreteFileDialog).FileNames;
        }
    }
}
