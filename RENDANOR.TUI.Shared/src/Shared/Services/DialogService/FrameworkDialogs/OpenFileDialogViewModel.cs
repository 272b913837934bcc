/*
 * NonShared MEF export of the open-file settings; Multiselect adds to the common ones and defaults
 * to false.
 */
using System.ComponentModel.Composition;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    [Export(typeof(IOpenFileDialog)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class OpenFileDialogViewModel : FileDialogViewModel, IOpenFileDialog
    {
        public bool Multiselect { get; set; }
    }
}
