using System.ComponentModel.Composition;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    /// <summary>
    /// Adds nothing to the base model. NonShared, so each import is fresh.
    /// </summary>
    [Export(typeof(ISaveFileDialog)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class SaveFileDialogViewModel : FileDialogViewModel, ISaveFileDialog
    {
    }
}
