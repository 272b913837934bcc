namespace RENDANOR.TUI
{
    using DevExpress.Xpf.Core;
    using RENDANOR.TUI.Models;
    using CommonServiceLocator;
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : DXWindow
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutView"/> class.
        /// </summary>
        public AboutView()
        {
            this.InitializeComponent();
            // Needs the service locator to hold an AppSettings instance before this window is
            // built, otherwise the constructor throws.
            this.ApplicationName.Content = ServiceLocator
                .Current
                .GetInstance<AppSettings>()
                .AppLongName;

            this.ApplicationVersion.Content = $"Version : {App.Version}";
            // Casts the current application to App, so the dialog only works inside this
            // application.
            this.LicenseKey.Content = $"License Key: {((App)Application.Current).LicenseKey}";
            // The year comes from the local clock at the time the dialog opens.
            Copyright.Text = $"Copyright © Northwind Testworks {DateTime.Today.Year.ToString()}";
        }

        /// <summary>
        /// Handles the Executed event of the CloseCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
