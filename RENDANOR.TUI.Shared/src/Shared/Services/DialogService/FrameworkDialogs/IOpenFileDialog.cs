namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
  /// <summary>
  /// Extends the shared file dialog settings with a multiple-selection switch.
  /// </summary>
  public interface IOpenFileDialog : IFileDialog
  {
    bool Multiselect { get; set; }
  }
}
