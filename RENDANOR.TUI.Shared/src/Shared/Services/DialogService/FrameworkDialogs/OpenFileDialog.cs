/*
 * Adapter that copies the model's settings, including Multiselect, into a WinForms OpenFileDialog
 * and, once it closes, writes the chosen FileName and FileNames back.
 */
using System.Windows.Forms;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    public class OpenFileDialog : BaseFileDialog
    {
        public OpenFileDialog(IOpenFileDialog openFileDialog)
        {
            this.fileDialog = openFileDialog;
            this.concreteFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                AddExtension = openFileDialog.AddExtension,
                CheckFileExists = openFileDialog.CheckFileExists,
                CheckPathExists = openFileDialog.CheckPathExists,
                DefaultExt = openFileDialog.DefaultExt,
                FileName = openFileDialog.FileName,
                Filter = openFileDialog.Filter,
                InitialDirectory = openFileDialog.InitialDirectory,
                Multiselect = openFileDialog.Multiselect,
                Title = openFileDialog.Title
            };
        }

        /// <summary>
        /// Both values are copied after every close; with Multiselect, FileName holds the first
        /// selection and FileNames holds all of them.
        /// </summary>
        protected override void UpdateModel()
        {
            ((IOpenFileDialog)this.fileDialog).FileName = ((System.Windows.Forms.OpenFileDialog)this.concreteFileDialog).FileName;
            ((IOpenFileDialog)this.fileDialog).FileNames = ((System.Windows.Forms.OpenFileDialog)this.concreteFileDialog).FileNames;
        }
    }
}
