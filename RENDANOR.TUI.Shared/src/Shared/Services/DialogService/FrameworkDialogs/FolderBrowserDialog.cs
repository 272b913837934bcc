/*
 * Adapter that copies Description, SelectedPath and ShowNewFolderButton from the model into a
 * WinForms FolderBrowserDialog and, after the dialog closes, copies only SelectedPath back into
 * the model.
 */
using System.Windows.Forms;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    public class FolderBrowserDialog : BaseFileDialog
    {
        public FolderBrowserDialog(IFolderBrowserDialog folderBrowserDialog)
        {
            this.fileDialog = folderBrowserDialog;
            this.concreteFileDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                Description = folderBrowserDialog.Description,
                SelectedPath = folderBrowserDialog.SelectedPath,
                ShowNewFolderButton = folderBrowserDialog.ShowNewFolderButton
            };
        }

        /// <summary>
        /// Both casts rely on fileDialog and concreteFileDialog having been set by this class's
        /// constructor.
        /// </summary>
        protected override void UpdateModel()
        {
            ((IFolderBrowserDialog)this.fileDialog).SelectedPath = ((System.Windows.Forms.FolderBrowserDialog)this.concreteFileDialog).SelectedPath;
        }
    }
}
