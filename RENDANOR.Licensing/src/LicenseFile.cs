namespace RENDANOR.Licensing
{
    /// <summary>
    /// Serialized and deserialized with XmlSerializer by LicenseFileManager, so it needs the public
    /// parameterless constructor and public settable properties. Renaming a property changes the
    /// stored XML.
    /// </summary>
    public class LicenseFile
    {
        /// <summary>
        /// Provides a version number to be able to update the fingerprint structure without losing customers.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// The date when the program has been run for the first time. In this form: 'yyyy-MM-dd'
        /// </summary>
        public string FirstStart { get; set; }

        /// <summary>
        /// The short, anonymized machine fingerprint. It is used to identify a machine in situations where space is an issue, e.g. on a website.
        /// </summary>
        public string ShortFingerprint { get; set; }

        /// <summary>
        /// The long and more explicit machine fingerprint which contains combined anonymized hardware information.
        /// </summary>
        public string LongFingerprint { get; set; }

        /// <summary>
        /// The license key to identify the precise license this file pertains to.
        /// It is also used to generate system-specific license keys.
        /// </summary>
        public string LicenseKey { get; set; }

        public LicenseFile()
        {
            // New files start at version3, the highest version LicenseFileManager knows. Load
            // overwrites this when it reads a legacy line-based file.
            Version = Version.version3;
        }

    }
}
