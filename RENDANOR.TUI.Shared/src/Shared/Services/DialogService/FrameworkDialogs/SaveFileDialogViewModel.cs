using System.ComponentModel.Composition;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    /// <summary>
    /// Adds the overwrite and create prompts (asked by default, as by the framework dialog). NonShared,
    /// so each import is fresh.
    /// </summary>
    [Export(typeof(ISaveFileDialog)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class SaveFileDialogViewModel : FileDialogViewModel, ISaveFileDialog
    {
        public bool OverwritePrompt { get; set; } = true;

        public bool CreatePrompt { get; set; }
    }
}
