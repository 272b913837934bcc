namespace RENDANOR.Licensing
{
    /// <summary>
    /// The dialog that lets the user activate a license (LicenseManagerView).
    /// </summary>
    public interface ILicenseManagerView
    {
        ILogger LicenseLogger { get; set; }

        LicenseManager LicMan { get; set; }

        /// <summary>
        /// Lets the user activate the license and returns the resulting status.
        /// </summary>
        LicenseStatus ActivateLicense();
    }
}
