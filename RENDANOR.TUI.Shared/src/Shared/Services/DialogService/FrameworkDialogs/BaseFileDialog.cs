/*
 * Base for adapters between the application's file-dialog models and WinForms common dialogs: a
 * subclass constructor fills concreteFileDialog from the model in fileDialog, ShowDialog runs it
 * with the WPF parent wrapped as an IWin32Window, and UpdateModel copies the results back.
 */
using System;
using System.Windows;

namespace RENDANOR.TUI.Shared.Services.DialogService.FrameworkDialogs
{
    public abstract class BaseFileDialog : IDisposable
    {
        protected IFileDialog fileDialog;

        protected System.Windows.Forms.CommonDialog concreteFileDialog;

        protected abstract void UpdateModel();

        public bool? ShowDialog(Window parent)
        {
            System.Windows.Forms.DialogResult result = concreteFileDialog.ShowDialog((parent == null) ? null : new WindowWrapper(parent));
            // UpdateModel runs whatever button was pressed, so after a cancel the model still
            // receives the WinForms dialog's current values.
            UpdateModel();

            if (result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.Yes)
            {
                return true;
            }
            if (result == System.Windows.Forms.DialogResult.Cancel || result == System.Windows.Forms.DialogResult.No)
            {
                return false;
            }

            return null;
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BaseFileDialog()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the WinForms dialog; the finalizer path does
            // nothing.
            if (disposing)
            {
                if (concreteFileDialog != null)
                {
                    concreteFileDialog.Dispose();
                    concreteFileDialog = null;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps a WPF Window so that it can be passed as an Win32 Window.
    /// </summary>
    class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(Window window)
        {
            // The handle is read once here; for a window whose native handle has not been created
            // yet it is IntPtr.Zero.
            this.Handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
