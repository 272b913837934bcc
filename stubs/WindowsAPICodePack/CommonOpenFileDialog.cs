// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog: the folder picker is handed on to WinForms' FolderBrowserDialog.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            // With IsFolderPicker false this stub throws NotSupportedException, whereas the
            // library class opens an ordinary file-picking dialog.
            if (!IsFolderPicker)
            {
                throw new NotSupportedException("only the folder picker is available");
            }

            using (var dlg = new FolderBrowserDialog())
            {
                dlg.Description = Title;
                if (!string.IsNullOrEmpty(InitialDirectory) && Directory.Exists(InitialDirectory))
                {
                    dlg.SelectedPath = InitialDirectory;
                }
                if (dlg.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(dlg.SelectedPath))
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dlg.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
