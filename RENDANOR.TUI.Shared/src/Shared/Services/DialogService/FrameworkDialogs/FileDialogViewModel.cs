/*
 * Abstract holder of the common file-dialog settings as plain properties. Defaults: AddExtension
 * and both existence checks true, every string empty, and FileNames a one-element array holding an
 * empty string.
 */
namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    public abstract class FileDialogViewModel : IFileDialog
    {
        public FileDialogViewModel()
        {
            AddExtension = true;
            CheckFileExists = true;
            CheckPathExists = true;
            DefaultExt = string.Empty;
            FileName = string.Empty;
            // FileNames therefore has length 1, not 0, before a dialog fills it.
            FileNames = new string[] { string.Empty };
            Filter = string.Empty;
            InitialDirectory = string.Empty;
            Title = string.Empty;
        }

        public bool AddExtension { get; set; }

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; }

        public string DefaultExt { get; set; }

        public string FileName { get; set; }

        public string[] FileNames { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string Title { get; set; }
    }
}
