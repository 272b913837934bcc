/*
 * Runs the license manager against this machine's isolated license store, using a product ID kept
 * for the tests. The constructor and Dispose both delete that product's files, so each test starts
 * with no license file and leaves none behind. A headless view stands in for the dialog and hands
 * back the manager's current status. The tests check three things: a first start begins a trial
 * that a second manager reads from the file, a first start dated TrialDays back ends the trial,
 * and refused activation codes leave the trial in place and the file not activated.
 */
using System;
using RENDANOR.Licensing;
using RENDANOR.Licensing.Logger;
using Xunit;

namespace RENDANOR.Licensing.Tests
{
    /// <summary>
    /// The license check as the TUI runs it, against this machine's license store, for a product ID of the tests only.
    /// </summary>
    public class LicenseManagerTests : IDisposable
    {
        /// <summary>
        /// The product ID "T01" is part of every file name that DeleteLicenseFiles matches. The 30
        /// trial days are the DaysLeft the trial tests expect.
        /// </summary>
        private readonly LicenseProperties props = new LicenseProperties("Licensing tests", "T01", 30);

        /// <summary>
        /// The view without a window: the dialog leaves the status as it is.
        /// </summary>
        private class HeadlessView : ILicenseManagerView
        {
            public ILogger LicenseLogger { get; set; } = new NLogLogger("LicensingTests");
            public LicenseManager LicMan { get; set; }
            /// <summary>
            /// The status comes back unchanged, so ShowLicenseDialog in the first test yields
            /// InTrial.
            /// </summary>
            public LicenseStatus ActivateLicense() => LicMan.Status;
        }

        public LicenseManagerTests() => DeleteLicenseFiles();

        public void Dispose() => DeleteLicenseFiles();

        private void DeleteLicenseFiles()
        {
            var store = new LicenseFileManager(props).IsolatedStore;
            // The "*-" + ProductId pattern removes only this product's files and leaves files of
            // other products in the store.
            foreach (var name in store.GetFileNames("*-" + props.ProductId))
                store.DeleteFile(name);
            // The store itself is removed only when no file or directory is left in it, so other
            // entries keep their store.
            if (store.GetFileNames("*").Length == 0 && store.GetDirectoryNames("*").Length == 0)
                store.Remove();
        }

        private LicenseManager NewManager() => new LicenseManager(props, new HeadlessView());

        private void WriteFirstStart(int daysAgo)
        {
            var files = new LicenseFileManager(props);
            // Today's date minus daysAgo, written as yyyy-MM-dd. For example, daysAgo = 30 puts
            // the first start exactly TrialDays before today.
            files.LicenseFile.FirstStart = DateTime.Now.Date.AddDays(-daysAgo).ToString("yyyy-MM-dd");
            files.Save();
        }

        [Fact]
        public void FirstStartBeginsTrialThatANewManagerReadsAgain()
        {
            var first = NewManager();
            Assert.Equal(LicenseStatus.InTrial, first.Status);
            Assert.Equal(props.TrialDays, first.DaysLeft);
            Assert.Equal(LicenseStatus.InTrial, first.ShowLicenseDialog());
            // The short machine fingerprint is expected to be exactly 8 characters long.
            Assert.Equal(8, first.ExpectedShortFingerprint.Length);

            var again = NewManager();
            Assert.Equal(LicenseStatus.InTrial, again.Status);
            Assert.Equal(props.TrialDays, again.DaysLeft);
            // Both managers read the same stored first-start date, so the second one did not begin
            // a new trial.
            Assert.Equal(first.LicFileHandler.LicenseFile.FirstStart, again.LicFileHandler.LicenseFile.FirstStart);
        }

        [Fact]
        public void TrialEndsAfterTrialDays()
        {
            // With TrialDays = 30 the first start lies 30 days back, which is already past the
            // trial, as the Invalid status asserted next shows.
            WriteFirstStart(props.TrialDays);
            var expired = NewManager();
            Assert.Equal(LicenseStatus.Invalid, expired.Status);
            Assert.Equal("trial period is over", expired.AdditionalStatusMessage);
        }

        [Fact]
        public void RefusedActivationCodeKeepsTrial()
        {
            var manager = NewManager();
            // the machine ID is not an activation code, nor is text that is no AES hex
            Assert.Throws<InvalidActivationCode>(() => manager.ActivateLicense(manager.EncryptedFingerprint));
            Assert.Throws<InvalidActivationCode>(() => manager.ActivateLicense("not a code"));
            // After both refusals the status is still InTrial. A fresh manager then confirms that
            // nothing activated was written to the file.
            Assert.Equal(LicenseStatus.InTrial, manager.Status);

            var again = NewManager();
            Assert.Equal(LicenseStatus.InTrial, again.Status);
            Assert.False(again.LicFileHandler.IsActivated);
        }
    }
}
