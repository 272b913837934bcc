namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
  /// <summary>
  /// Settings inherited by the open, save and folder-browser dialog interfaces and passed to the
  /// IDialogService show methods.
  /// </summary>
  public interface IFileDialog
  {
    bool AddExtension { get; set; }
    bool CheckFileExists { get; set; }
    bool CheckPathExists { get; set; }
    string DefaultExt { get; set; }
    string FileName { get; set; }
    string[] FileNames { get; set; }
    string Filter { get; set; }
    string InitialDirectory { get; set; }
    string Title { get; set; }
  }
}
