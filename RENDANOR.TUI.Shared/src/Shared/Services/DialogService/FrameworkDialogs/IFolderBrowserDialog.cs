namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
  /// <summary>
  /// Adds folder-picking options on top of the shared file dialog settings.
  /// </summary>
  public interface IFolderBrowserDialog : IFileDialog
  {
    string Description { get; set; }
    string SelectedPath { get; set; }
    bool ShowNewFolderButton { get; set; }
  }
}
