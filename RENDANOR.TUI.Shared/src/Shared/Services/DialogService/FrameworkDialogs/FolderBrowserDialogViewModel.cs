/*
 * MEF exports it with NonShared policy, so each import gets a new instance; it adds the
 * folder-browser fields to the common settings.
 */
using System.ComponentModel.Composition;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    [Export(typeof(IFolderBrowserDialog)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class FolderBrowserDialogViewModel : FileDialogViewModel, IFolderBrowserDialog
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
        public bool ShowNewFolderButton { get; set; }
    }
}
