using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RENDANOR.Licensing.Logger;
using QRCoder;

namespace RENDANOR.Licensing
{
    /// <summary>
    /// Ties together the license file, the machine fingerprints and the dialog. Status is computed
    /// in the constructor and again after an activation.
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// The time of now.
        /// </summary>
        public virtual DateTime CurrentDate
        {
            // Date part only, so trial days count calendar days. Virtual, so a subclass can supply
            // a fixed date.
            get { return DateTime.Now.Date; }
        }

        /// <summary>
        /// productID + productName
        /// </summary>
        public string FullProductName
        {
            get { return ProductId + "-" + ProductName; }
        }

        /// <summary>
        /// Provides the user-friendly product name.
        /// </summary>
        public string ProductName
        {
            get { return _licenseProperties.ProductName; }
        }

        /// <summary>
        /// Provides the product id.
        /// </summary>
        public string ProductId
        {
            get { return _licenseProperties.ProductId; }
        }

        /// <summary>
        /// Encapsulates all license file handling.
        /// </summary>
        public LicenseFileManager LicFileHandler { get; private set; }

        /// <summary>
        /// Stores the license's current state.
        /// </summary>
        public LicenseStatus Status { get; private set; }

        /// <summary>
        /// Provides additional information about the current license status. It can also be found in the logfile.
        /// </summary>
        public string AdditionalStatusMessage { get; private set; }

        /// <summary>
        /// Stores the number of days left in a trial.
        /// </summary>
        public int DaysLeft { get; private set; }

        /// <summary>
        /// Stores the activation code.
        /// </summary>
        public string LicenseKey { get; private set; }

        /// <summary>
        /// Returns the encrypted short fingerprint. This is used to identify the computer / user.
        /// </summary>
        public string EncryptedFingerprint => _crypt.EncryptAes(ExpectedShortFingerprint);

        /// <summary>
        /// Provides the expected short machine finterprint.
        /// </summary>
        public string ExpectedShortFingerprint { get; private set; }

        /// <summary>
        /// Provides the expected long machine finterprint.
        /// </summary>
        public string ExpectedFullFingerprint { get; private set; }

        public string FullFingerprint => ExpectedFullFingerprint;

        public ILogger LicenseLogger { get; set; }

        private CryptoHelper _crypt = new CryptoHelper();

        /// <summary>
        /// Order matters: the file manager must load first, because both expected fingerprints are
        /// computed for the version found in the file, and the status check compares against them.
        /// </summary>
        public LicenseManager(LicenseProperties licProps, ILicenseManagerView view)
        {
            LicenseLogger = view.LicenseLogger;
            _licenseProperties = licProps ?? throw new ArgumentException("may not be null", nameof(licProps));
            _licView = view ?? throw new ArgumentException("may not be null", nameof(view));
            LicFileHandler = new LicenseFileManager(licProps);
            ExpectedShortFingerprint = KeyGeneration.KeyGenerator.GetShortFingerprint(LicFileHandler.LicenseFile.Version);
            ExpectedFullFingerprint = KeyGeneration.KeyGenerator.GetFullFingerprint(LicFileHandler.LicenseFile.Version);
            LicenseLogger.Log("Expected Shortfingerprint: " + ExpectedShortFingerprint);
            LicenseLogger.Log("Expected Fullfingerprint: " + ExpectedFullFingerprint);
            Status = CheckLicenseStatus();
            if (Status == LicenseStatus.Valid)
            {
                // LicenseKey stays null when the status is Trial or Invalid.
                LicenseKey = LicFileHandler.LicenseFile.LicenseKey;
            }

            // Setting LicMan fills the dialog from values the status check sets, such as DaysLeft,
            // so it must come last.
            _licView.LicMan = this;
        }

        /// <summary>
        /// Shows trial screen, initializes LicenseManager and performs a license check.
        /// </summary>
        public static bool DoLicenseCheck(string productID, string productName, int trialDays)
        {
            // True only when a manager was created and its status is Valid. A failed
            // initialisation yields null and therefore false.
            return DoLicenseCheck(new LicenseProperties() { ProductId = productID, ProductName = productName, TrialDays = trialDays })?.Status == LicenseStatus.Valid;
        }

        /// <summary>
        /// Shows trial screen, initializes LicenseManager and performs a license check.
        /// </summary>
        public static LicenseManager DoLicenseCheck(LicenseProperties props)
        {
            Exception initException = null;
            LicenseManager licMan = null;

            // The WPF dialog needs an STA thread. From any other apartment, initialisation runs on
            // a new STA thread and the caller blocks until it ends. Exceptions are captured
            // because they would otherwise go unhandled on that thread.
            if (Thread.CurrentThread != null &&
                Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        licMan = InitLicenseManager(props);
                    }
                    catch (Exception ex)
                    {
                        initException = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join(); //wait until thread has finished
            }
            else
            {
                try
                {
                    licMan = InitLicenseManager(props);
                }
                catch (Exception ex)
                {
                    initException = ex;
                }
            }

            // Failures are shown to the user and null is returned instead of rethrowing.
            if (initException != null)
            {
                MessageBox.Show("Error getting license status for:\n" + props.ProductName + "\n" + props.ProductId + "\n\n" + initException.ToString(), "RENDANOR Licensing Manager", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return licMan;
        }

        /// <summary>
        /// Performs license checks and determines the license status.
        /// </summary>
        public LicenseStatus CheckLicenseStatus()
        {
            // Checked in order: file shape first, then the trial for files that are not activated,
            // then fingerprints and key.
            if (!LicFileHandler.IsValid)
            {
                AdditionalStatusMessage = "license file is invalid";
                LicenseLogger.Log(AdditionalStatusMessage);
                return LicenseStatus.Invalid;
            }

            if (!LicFileHandler.IsActivated)
            {
                var status = AreThereStillTrialDaysLeft();
                LicenseLogger.Log($"license file is {status.ToString()} (Trial days left: {DaysLeft}) ");
                return status;
            }

            //else: product is activated
            List<bool> statusList = new List<bool>();
            // All three checks always run, so the message lists each result, e.g. "True, False,
            // True" when only the full fingerprint differs.
            statusList.Add(CheckShortFingerprint());
            statusList.Add(CheckFullFingerprint());
            statusList.Add(CheckLicenceKey());

            var statusStatus = statusList.All(x => x) ? LicenseStatus.Valid : LicenseStatus.Invalid;
            if (statusStatus == LicenseStatus.Valid)
            {
                LicenseLogger.Log("license file is valid");
                LicFileHandler.Update();
            }

            if (statusStatus == LicenseStatus.Invalid)
            {
                AdditionalStatusMessage = "activation status is invalid: " + String.Join(", ", statusList.Select(b => b.ToString()));
                LicenseLogger.Log(AdditionalStatusMessage);
            }

            return statusStatus;
        }

        /// <summary>
        /// Let the user choose or activate the license. Users cannot skip the dialog while activating for the first time.
        /// </summary>
        public LicenseStatus ShowLicenseDialog()
        {
            return _licView.ActivateLicense();
        }

        /// <summary>
        /// Decrypt the given activation code and compare it to the local machine fingerprint.
        /// Error if fingerprints do not match.
        /// Write activation parameters into license file.
        /// </summary>
        /// <param name="activationCode">activation code provided to the customer</param>
        public void ActivateLicense(string activationCode)
        {
            // The decrypted code must be 16 characters: the first 8 are the short fingerprint, the
            // last 8 the license key. For example, "AAAAAAAAkkkkkXYZ" gives fingerprint
            // "AAAAAAAA", key "kkkkkXYZ" and product check "XYZ".
            string code = null;

            try
            {
                // Any decryption failure is wrapped in InvalidActivationCode, so the view shows
                // its message instead of the generic one.
                code = _crypt.DecryptAes(activationCode);
            }
            catch (Exception ex)
            {
                throw new InvalidActivationCode(FullProductName, activationCode, ex);
            }

            if (string.IsNullOrEmpty(code))
            {
                throw new InvalidActivationCode(FullProductName, activationCode, new Exception("Decrypted activation code is empty"));
            }

            if (code.Length != 16)
            {
                throw new InvalidActivationCode(FullProductName, activationCode, new Exception("Decrypted activation code has wrong length"));
            }

            var shortFingerprint = code.Remove(code.Length - 8);
            LicenseKey = code.Substring(code.Length - 8, 8);

            // Key characters 5 to 7 must equal ProductId, so a match is only possible for a
            // three-character ProductId.
            var check = LicenseKey.Substring(5, 3);

            if (shortFingerprint.Equals(ExpectedShortFingerprint) && check.Equals(ProductId))
            {
                // Nothing is written unless both the fingerprint and the product match.
                ActivateMachine(LicenseKey);
            }
            else
            {
                throw new InvalidActivationCode(FullProductName, activationCode, new Exception("Decrypted activation code does not match"));
            }
        }

        /// <summary>
        /// Returns an image displaying a QRCode that provides a link to the server where the activation is being processed. Server then displays a activation code to be pasted in the program.
        /// </summary>
        /// <param name="licenseKey">the customers license key</param>
        /// <param name="computerName">the customers computer name</param>
        public ImageSource GenerateQrCode(string licenseKey, string computerName)
        {
            // The trimmed key is kept in LicenseKey before any activation. The URL carries the
            // encrypted fingerprint, not the raw one.
            LicenseKey = licenseKey.Trim();
            var url = "https://activation-server.example/activation.php?key=" + LicenseKey + "&id=" + EncryptedFingerprint + "&com=" + computerName.Trim();
            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            // 20 pixels per QR module.
            var bitmap = qrCode.GetGraphic(20);
            var imageSource = BitmapToImageSource(bitmap);
            return imageSource;
        }

        /// <summary>
        /// Compares the expected short fingerprint with the one in the license file.
        /// </summary>
        protected virtual bool CheckShortFingerprint()
        {
            // Called on the expected value, so a null stored fingerprint simply gives false.
            return ExpectedShortFingerprint.Equals(LicFileHandler.LicenseFile.ShortFingerprint);
        }

        /// <summary>
        /// Compares the expected full fingerprint with the one in the license file.
        /// </summary>
        protected virtual bool CheckFullFingerprint()
        {
            return ExpectedFullFingerprint.Equals(LicFileHandler.LicenseFile.LongFingerprint);
        }

        /// <summary>
        /// Checks that the license key in the license file belongs to this product.
        /// </summary>
        protected virtual bool CheckLicenceKey()
        {
            if (LicFileHandler.LicenseFile.LicenseKey == null) return false;
            var key = LicFileHandler.LicenseFile.LicenseKey;
            // Same rule as activation: 8 characters, with the last three equal to ProductId.
            if (key.Length == 8 && key.Substring(5, 3).Equals(ProductId)) return true;
            return false;
        }

        /// <summary>
        /// Shows trial screen, initializes LicenseManager and performs a license check.
        /// </summary>
        private static LicenseManager InitLicenseManager(LicenseProperties licProps)
        {
            // A new view and logger are created for each check. The dialog call is made even when
            // the license is valid; the view then just closes.
            var licenseManagerView = new LicenseManagerView(new NLogLogger("licLog"));
            var licMan = new LicenseManager(licProps, licenseManagerView);
            licMan.ShowLicenseDialog();
            return licMan;
        }

        /// <summary>
        /// Stores the expected fingerprints and the key, saves, then reruns the full check so
        /// Status reflects what was written.
        /// </summary>
        private void ActivateMachine(string licenseKey)
        {

            LicFileHandler.LicenseFile.LicenseKey = licenseKey;
            LicFileHandler.LicenseFile.ShortFingerprint = ExpectedShortFingerprint;
            LicFileHandler.LicenseFile.LongFingerprint = ExpectedFullFingerprint;
            LicFileHandler.Save();
            Status = CheckLicenseStatus();
        }

        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                // With OnLoad caching the image is decoded during EndInit, so it stays usable
                // after the memory stream is disposed.
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Checks for remaining trial days.
        /// </summary>
        private LicenseStatus AreThereStillTrialDaysLeft()
        {
            if (string.IsNullOrEmpty(LicFileHandler.LicenseFile.FirstStart))
            {
                AdditionalStatusMessage = "license file is invalid";
                return LicenseStatus.Invalid;
            }

            try
            {
                var firstStartString = LicFileHandler.LicenseFile.FirstStart;
                var firstStartDate = DateTime.Parse(firstStartString).Date;
                // FirstStart today with 30 trial days gives 30. On the thirtieth day after it, the
                // result is 0, which already ends the trial.
                DaysLeft = (firstStartDate.AddDays(_licenseProperties.TrialDays) - CurrentDate).Days;
                if (DaysLeft > 0)
                {
                    return LicenseStatus.Trial;
                }
                else
                {
                    AdditionalStatusMessage = "trial period is over";
                }
            }
            catch (Exception ex)
            {
                // An unparsable date gives Invalid with the parse message. DaysLeft keeps its
                // previous value.
                AdditionalStatusMessage = "trial days check: " + ex.Message;
            }
            return LicenseStatus.Invalid;
        }

        private ILicenseManagerView _licView;
        private LicenseProperties _licenseProperties;
    }

    /// <summary>
    /// All three derive from LicenseManagerException, whose message the view shows to the user as
    /// is.
    /// </summary>
    public class MachineAlreadyActivatedException : LicenseManagerException
    {
        public MachineAlreadyActivatedException(string product, string machine, string license, Exception innerEx = null)
            : base("'" + product + "' already activated with license '" + license + "' on machine '" + machine + "'.", innerEx)
        {
        }
    }

    public class LicenseKeyNotFound : LicenseManagerException
    {
        public LicenseKeyNotFound(string product, string license, Exception innerEx = null)
            : base("Invalid license key '" + license + "' for product '" + product + "'.", innerEx)
        {
        }
    }

    public class InvalidActivationCode : LicenseManagerException
    {
        /// <summary>
        /// The message includes the activation code exactly as entered.
        /// </summary>
        public InvalidActivationCode(string product, string activationCode, Exception innerEx = null)
            : base("Invalid activation code '" + activationCode + "' for product '" + product + "'.", innerEx)
        {
        }
    }
}
