/*
 * Handles exceptions either by logging them alone or by logging and showing them; LogFile exposes
 * the log path.
 */
namespace RENDANOR.TUI.Shared.Services.ErrorService
{
  public interface IErrorService
  {
    string LogFile { get; }

    void ErrorHandler(System.Exception ex);

    void LogAndShowException(System.Exception ex);
    void LogException(System.Exception ex);
    
    void SaveData();
  }
}
