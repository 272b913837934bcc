/*
 * Declares how view models show windows, message boxes and file dialogs. Most show methods return
 * bool?, matching the WPF dialog result of true, false or null.
 */
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs;
using System.Windows;

namespace RENDANOR.TUI.Shared.Services.DialogService
{
  public interface IDialogService
  {
    string PresetFileName { get; set; }
    void SetBusyState();
    bool? ShowDialog(DialogBase viewModel, bool isModal = true);
    /// <summary>
    /// T names the Window type to use for the view model and must derive from Window.
    /// </summary>
    bool? ShowDialog<T>(DialogBase viewModel, bool isModal = true) where T : Window;
    bool? ShowDialog(Window dialog);
    bool? ShowAskBox(string caption, string message, bool cancel = false);
    void ShowMessageBox(string caption, string message);
    void ShowErrorMessage(string message);
    void ShowWarning(string message);
    bool? ShowOpenFileDialog(IOpenFileDialog openFileDialog);
    bool? ShowSaveFileDialog(ISaveFileDialog saveFileDialog);
    bool? ShowFolderBrowserDialog(IFolderBrowserDialog folderBrowserDialog);
  }
}
