/*
 * Shows application dialogs, message boxes and file pickers, each call first closing any
 * DevExpress splash screens and, where an owner is set, using the main window. View-model dialogs
 * resolve a Window type, create it, give the view model a DialogCloseCommand that runs OnApply and
 * closes on success, then bind it and show it modal or modeless. File pickers wrap the model in a
 * WinForms-backed adapter whose results are copied back into the model. SetBusyState turns on an
 * application-wide wait cursor that a one-shot idle timer clears again.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs;

namespace RENDANOR.TUI.Shared.Services.DialogService
{
    [Export(typeof(IDialogService))]
    public class DialogService : IDialogService
    {
        public string PresetFileName { get; set; }

        public DialogService()
        {
        }

        /// <summary>
        /// Guard for the wait cursor: while true, further SetBusyState calls do nothing, so only
        /// one clearing timer exists per busy period.
        /// </summary>
        private bool IsBusy = false;

        public void SetBusyState()
        {
            // The public entry can only switch busy on; the idle timer is the only thing that
            // switches it off.
            this.SetBusyState(true);
        }

        private void SetBusyState(bool busy)
        {
            if (busy != this.IsBusy)
            {
                this.IsBusy = busy;
                Mouse.OverrideCursor = busy ? Cursors.Wait : null;

                if (this.IsBusy)
                {
                    // This constructor overload starts the timer at once. It ticks after about one
                    // second at ApplicationIdle priority, that is, once the dispatcher has no
                    // higher-priority work such as layout or rendering left.
                    new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.ApplicationIdle, this.OnIdleTimerTick, Application.Current.Dispatcher);
                }
            }
        }

        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            var t = sender as DispatcherTimer;
            // Stopping the timer makes the tick fire once; otherwise it would keep ticking every
            // second.
            if (t != null)
            {
                this.SetBusyState(false);
                t.Stop();
            }
        }

        /// <summary> Shows a dialog depends on ViewType and fill data from ViewModelType </summary>        
        public bool? ShowDialog<T>(DialogBase viewModel, bool isModal = true) where T : Window
        {
            SplashScreenManager.CloseAll();
            return ShowDialog(viewModel, typeof(T), isModal);
        }

        /// <summary>
        /// Shows the Window named after the view model by convention (XxxViewModel → XxxView, looked
        /// up in the view model's assembly).
        /// </summary>
        public bool? ShowDialog(DialogBase viewModel, bool isModal = true)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));

            var vmType = viewModel.GetType();
            // Derives a view name in the same namespace: "X.OptionsViewModel" drops its last five
            // characters ("Model") to give "X.OptionsView", while "X.Options" becomes
            // "X.OptionsView".
            var viewName = vmType.FullName.EndsWith("ViewModel") ? vmType.FullName.Substring(0, vmType.FullName.Length - "Model".Length) : vmType.FullName + "View";
            // Assembly.GetType returns null for an unknown name, and only types deriving from
            // Window pass the check below; either failure throws InvalidOperationException.
            var viewType = vmType.Assembly.GetType(viewName);
            if (viewType == null || !typeof(Window).IsAssignableFrom(viewType))
                throw new InvalidOperationException($"No dialog window '{viewName}' found for '{vmType.FullName}'");

            SplashScreenManager.CloseAll();
            return ShowDialog(viewModel, viewType, isModal);
        }

        public bool? ShowDialog(Window dialog)
        {
            SplashScreenManager.CloseAll();
            dialog.Owner = GetMainWindow();
            return dialog.ShowDialog();
        }

        /// <summary> Shows ask message box </summary>
        public bool? ShowAskBox(string caption, string message, bool cancel = false)
        {
            SplashScreenManager.CloseAll();
            MessageBoxResult result = MessageBoxResult.Cancel;
            if (cancel)
            {
                result = DXMessageBox.Show(GetMainWindow(), message, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            }
            else
            {
                result = DXMessageBox.Show(GetMainWindow(), message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }

            // Yes maps to true and No to false; Cancel, or any other result, gives null.
            switch (result)
            {
                case MessageBoxResult.No:
                    return false;
                case MessageBoxResult.Yes:
                    return true;
                default:
                    return null;
            }
        }

        public void ShowMessageBox(string caption, string message)
        {
            SplashScreenManager.CloseAll();
            DXMessageBox.Show(GetMainWindow(), message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowErrorMessage(string message)
        {
            // Any exception while closing splash screens or showing the box is discarded, so
            // reporting an error cannot itself throw to the caller.
            try
            {
                SplashScreenManager.CloseAll();
                DXMessageBox.Show(GetMainWindow(), message, Properties.Resources.CORE_ERR_AppError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch { }
        }

        public void ShowWarning(string message)
        {
            try
            {
                SplashScreenManager.CloseAll();
                DXMessageBox.Show(GetMainWindow(), message, Properties.Resources.CORE_TXT_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch { }
        }

        public bool? ShowOpenFileDialog(IOpenFileDialog openFileDialog)
        {
            SplashScreenManager.CloseAll();
            OpenFileDialog fileDialog = new OpenFileDialog(openFileDialog);
            // The result follows BaseFileDialog.ShowDialog: true for OK or Yes, false for Cancel
            // or No, null otherwise; the chosen path is read from the model afterwards.
            return fileDialog.ShowDialog(GetMainWindow());
        }

        public bool? ShowSaveFileDialog(ISaveFileDialog saveFileDialog)
        {
            SplashScreenManager.CloseAll();
            SaveFileDialog fileDialog = new SaveFileDialog(saveFileDialog);
            return fileDialog.ShowDialog(GetMainWindow());
        }

        public bool? ShowFolderBrowserDialog(IFolderBrowserDialog folderBrowserDialog)
        {
            SplashScreenManager.CloseAll();
            FolderBrowserDialog fileDialog = new FolderBrowserDialog(folderBrowserDialog);
            return fileDialog.ShowDialog(GetMainWindow());
        }

        private bool? ShowDialog(DialogBase viewModel, Type viewType, bool isModal = true)
        {
            this.SetBusyState();
            SplashScreenManager.CloseAll();

            Window dialog = (Window)Activator.CreateInstance(viewType);
            dialog.Owner = GetMainWindow();

            if (viewModel != null)
            {
                // Close command handed to the view model: it runs OnApply and closes only when
                // that returns true. Modeless windows are closed directly; modal ones by setting
                // DialogResult to true, which ends ShowDialog with true, unless a result is
                // already set.
                viewModel.DialogCloseCommand = new Prism.Commands.DelegateCommand(() =>
                {
                    this.SetBusyState();
                    if (viewModel.OnApply())
                    {
                        if (!isModal)
                        {
                            dialog.Close();
                        }
                        else if (!dialog.DialogResult.HasValue)
                        {
                            dialog.DialogResult = true;
                        }
                    }
                });
            }

            // Set after DialogCloseCommand, so a binding to ApplyCommand gets the close command.
            dialog.DataContext = viewModel;

            // Modal calls return the dialog's DialogResult; modeless calls return null at once
            // while the window stays open.
            bool? result = null;
            if (isModal)
            {
                result = dialog.ShowDialog();
            }
            else
            {
                dialog.Show();
                dialog.Activate();
            }

            return result;
        }

        private Window GetOwner(FrameworkElement view)
        {
            return view as Window ?? Window.GetWindow(view);
        }

        private Window GetMainWindow()
        {
            // Returns null when there is no application, no main window, or a main window with a
            // null or empty title; callers then pass a null owner.
            if (Application.Current == null || (Application.Current != null && Application.Current.MainWindow == null) || (Application.Current.MainWindow != null && string.IsNullOrEmpty(Application.Current.MainWindow.Title)))
            {
                return null;
            }

            return Application.Current.MainWindow;
        }
    }
}
