namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
  /// <summary>
  /// Interface defining a Save File dialog.
  /// </summary>
  public interface ISaveFileDialog : IFileDialog
  {
    /// <summary>
    /// Asks before replacing an existing file.
    /// </summary>
    bool OverwritePrompt { get; set; }
    /// <summary>
    /// Asks before creating a file that does not exist.
    /// </summary>
    bool CreatePrompt { get; set; }
  }
}
