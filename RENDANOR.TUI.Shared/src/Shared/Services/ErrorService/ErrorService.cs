/*
 * Logs exceptions to the NLog logger named "Application" and, unless told not to, shows them
 * through the IDialogService taken from the service locator. ErrorHandler decides: a
 * RENDANOR.Common.CustomException with ShowUiMessage false is only logged, while every other
 * exception is logged and shown. The text logged and shown is the exception's own Message only for
 * CustomException; all others get the standard resource message. LogFile resolves the full path of
 * the NLog file target named "Error", or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.DialogService;
using RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs;
using CommonServiceLocator;
using NLog;
using NLog.Targets;

namespace RENDANOR.TUI.Shared.Services.ErrorService
{
    /// <summary>
    /// The error service for handling exceptions and errors
    /// </summary>
    [Export(typeof(IErrorService))]
    public class ErrorService : IErrorService
    {
        /// <summary>
        /// Name of the NLog target whose file LogFile reports; it must exist in the NLog
        /// configuration and be a file target, or LogFile is null.
        /// </summary>
        private const string ERROR_LOG_TARGET = "Error";

        /// <summary> Get the target log file name of NLog where error log are saved. Return null if the target was not found or it's not a [File] target type </summary>
        public string LogFile => this.GetNLogTarget(ERROR_LOG_TARGET);

        private Logger logger = LogManager.GetLogger("Application");

        public ErrorService()
        {
        }

        public void ErrorHandler(Exception ex)
        {
            var csException = ex as RENDANOR.Common.CustomException;
            if (csException != null)
            {
                if (csException.ShowUiMessage)
                {
                    this.LogAndShowException(csException);
                }
                else
                {
                    this.LogException(csException);
                }
            }
            else
            {
                this.LogAndShowException(ex);
            }
        }

        public void LogAndShowException(Exception ex)
        {
            // CustomWarning exceptions go to a warning box; all others go to an error box.
            var isWarning = ex is CustomWarning;
            var message = GetErrorMessage(ex);

            this.LogException(ex);

            // Off the UI thread the box is queued to the dispatcher with InvokeAsync, which does
            // not wait, so this method returns before the user sees it. Without an Application the
            // direct path below is used.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                if (isWarning)
                {
                    Application.Current.Dispatcher.InvokeAsync(() => { ServiceLocator.Current.GetInstance<IDialogService>().ShowWarning(message); });
                }
                else
                {
                    Application.Current.Dispatcher.InvokeAsync(() => { ServiceLocator.Current.GetInstance<IDialogService>().ShowErrorMessage(message); });
                }
            }
            else
            {
                if (isWarning)
                {
                    ServiceLocator.Current.GetInstance<IDialogService>().ShowWarning(message);
                }
                else
                {
                    ServiceLocator.Current.GetInstance<IDialogService>().ShowErrorMessage(message);
                }
            }
        }

        public void LogException(Exception ex)
        {
            var message = GetErrorMessage(ex);
            // The exception and the chosen message are both written at Error level.
            this.logger.Error(ex, message);
        }

        public void SaveData()
        {
            try
            {
                var lstTempFilePaths = new List<string>();
                if (lstTempFilePaths.Count > 0)
                {
                    ISaveFileDialog saveFileDialog = new SaveFileDialogViewModel
                    {
                        AddExtension = true,
                        CheckFileExists = false,
                        CheckPathExists = false,
                        DefaultExt = ".zip",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        FileName = string.Format(@"LTT_Error_Data_{0:yyMMddhhmm}.zip", DateTime.Now),
                        Title = "Select location to store the zipped error data.",
                        Filter = "Zip archive (*.zip)|*.zip"
                    };
                    if (ServiceLocator.Current.GetInstance<IDialogService>().ShowSaveFileDialog(saveFileDialog) == true)
                    {
                        Utils.Zip(lstTempFilePaths, saveFileDialog.FileName, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetErrorMessage(Exception ex)
        {
            var message = Resources.CORE_ERR_StandardMessage;
            // Only CustomException text reaches the user; for other exception types the detail
            // stays in the log.
            var cex = ex as CustomException;
            if (cex != null)
            {
                message = cex.Message;
            }
            return message;
        }

        /// <summary> Get the target log file name of NLog. Return null if the target was not found or it's not a [File] target type </summary>
        private string GetNLogTarget(string logTargetName)
        {
            var target = LogManager.Configuration.FindTargetByName(logTargetName);
            if (target != null)
            {
                var fileTarget = target as FileTarget;
                if (fileTarget != null)
                {
                    // Renders the target's FileName layout with an empty log event, so layout
                    // parts that depend on event data render with defaults; a relative result is
                    // resolved against the current directory.
                    return Path.GetFullPath(fileTarget.FileName.Render(new LogEventInfo()));
                }
            }
            return null;
        }
    }
}
