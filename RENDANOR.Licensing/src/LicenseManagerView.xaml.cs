/*
 * A WPF window that serves as the view for a LicenseManager. It lets the user activate either by
 * pasting an activation code or by generating a QR code whose resulting code is pasted back. The
 * LicenseManager constructor assigns LicMan, and that assignment fills in the product text, the
 * machine id and the trial days. After that, ActivateLicense either shows the window modally or
 * closes it, depending on the status. The button handlers pass the entered codes to
 * LicMan.ActivateLicense and report the outcome in message boxes.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace RENDANOR.Licensing
{
    /// <summary>
    /// Interaction logic for LicenseManagerView.xaml
    /// </summary>
    public partial class LicenseManagerView : Window, ILicenseManagerView
    {
        public LicenseManagerView(ILogger logger)
        {
            InitializeComponent();
            // LicenseManager reads this logger in its constructor before it logs anything, so it
            // must be set here.
            this.LicenseLogger = logger;
        }

        private LicenseManager licMan;

        /// <summary>
        /// Property allows communication of LicenseManagerView with the LicenseManager
        /// </summary>
        public LicenseManager LicMan
        {
            get
            {
                return licMan;
            }

            set
            {
                licMan = value;

                // Assigning null only clears the field and leaves the controls as they were.
                if (licMan != null)
                {
                    WelcomeText.Content = "Thank you for purchasing " + LicMan.ProductName + ". Please choose your activation method.";
                    MachineIdTextBox.Text = LicMan.EncryptedFingerprint;
                    DaysLeft.Content = LicMan.DaysLeft;

                    // DaysLeft is set only by the trial check, so an activated but mismatching
                    // file keeps 0 and lands here. A 30-day trial started 30 days ago also gives
                    // 0, which disables skipping.
                    if (LicMan.DaysLeft <= 0)
                    {
                        DaysLeft.Content = "Trial ended!";
                        InfoText.Visibility = Visibility.Collapsed;
                        SkipButton.IsEnabled = false;
                    }
                }
            }
        }

        public ILogger LicenseLogger { get; set; }

        public LicenseStatus ActivateLicense()
        {
            // Without LicMan there is no status to check, so the dialog is never shown.
            if (licMan == null) return LicenseStatus.Invalid;
            if (LicMan.Status != LicenseStatus.Valid)
            {
                LicenseLogger.Log(LicMan.AdditionalStatusMessage);
                // Blocks until the window closes. A successful activation recomputes Status, so
                // the value returned below reflects it.
                ShowDialog();
            }
            else
            {
                Close();
            }

            return LicMan.Status;
        }

        private void OnlineActivateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Undecryptable, empty, wrong-length or mismatching codes throw
                // InvalidActivationCode, and the window stays open for another try.
                LicMan.ActivateLicense(OnlineLicenseKeyTextBox.Text);
                MessageBox.Show("Activation Successful!", this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            catch (LicenseManagerException ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                LicenseLogger.LogError(ex);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred during license activation.", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                LicenseLogger.LogError(ex);
            }
        }

        private void QRActivateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the same check as the online path, applied to the code the activation
                // server displayed.
                LicMan.ActivateLicense(QRActivationKeyTextBox.Text);
                MessageBox.Show("Activation Successful!", this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
            catch (LicenseManagerException ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                LicenseLogger.LogError(ex);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred during license activation.", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                LicenseLogger.LogError(ex);
            }
        }

        private void QRCodeGenerateButton_Click(object sender, RoutedEventArgs e)
        {
            // Only empty fields are rejected. Whitespace passes here and is trimmed inside
            // GenerateQrCode.
            if (string.IsNullOrEmpty(QRLicenseKeyTextbox.Text) ||
                string.IsNullOrEmpty(QRComputerNameTextBox.Text))
            {
                MessageBox.Show("Please enter a computer name and your license key.", this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // GenerateQrCode also stores the trimmed key in LicMan.LicenseKey.
            QRCodeImage.Source = LicMan.GenerateQrCode(QRLicenseKeyTextbox.Text, QRComputerNameTextBox.Text);
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            // Skipping leaves Status unchanged, so ActivateLicense returns Trial.
            Close();
        }

        private void OnlineRadioButton_Click(object sender, RoutedEventArgs e)
        {
            QRGrid.Visibility = Visibility.Collapsed;
            OnlineGrid.Visibility = Visibility.Visible;
        }

        private void QRCodeRadioButton_Click(object sender, RoutedEventArgs e)
        {
            OnlineGrid.Visibility = Visibility.Collapsed;
            QRGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// handles link clicks
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closes the logger shared with the LicenseManager once the window has closed.
            LicenseLogger.Close();
        }
    }
}
