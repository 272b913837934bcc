using RENDANOR.Licensing.KeyGeneration;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml.Serialization;

namespace RENDANOR.Licensing
{
    /// <summary>
    /// Reads and writes the license file. The current format is AES-encrypted XML in the
    /// machine-wide isolated store. The older line-based file under CommonApplicationData is only
    /// ever read, never written.
    /// </summary>
    public class LicenseFileManager
    {
        /// <summary>
        /// Stores objects that hold license specific data.
        /// </summary>
        public LicenseFile LicenseFile { get; private set; }

        /// <summary>
        /// Indicates whether the app has already been activated.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                // The long fingerprint is not required here because version1 files never stored
                // one.
                return !string.IsNullOrEmpty(LicenseFile.LicenseKey) && !string.IsNullOrEmpty(LicenseFile.ShortFingerprint);
            }
        }

        /// <summary>
        /// Indicates whether the loaded license file is valid and complete in the latest possible version.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Only three shapes are accepted, and each needs FirstStart: trial only (no key,
                // no fingerprints), version1 activation (key and short fingerprint, no long one)
                // and full activation (all four). Anything else, e.g. a key without a short
                // fingerprint, is invalid.
                if (!string.IsNullOrEmpty(LicenseFile.FirstStart) && string.IsNullOrEmpty(LicenseFile.LicenseKey) && string.IsNullOrEmpty(LicenseFile.ShortFingerprint) && string.IsNullOrEmpty(LicenseFile.LongFingerprint))
                    return true;
                if (!string.IsNullOrEmpty(LicenseFile.FirstStart) && !string.IsNullOrEmpty(LicenseFile.LicenseKey) && !string.IsNullOrEmpty(LicenseFile.ShortFingerprint) && string.IsNullOrEmpty(LicenseFile.LongFingerprint))
                    return true;
                return !string.IsNullOrEmpty(LicenseFile.FirstStart) && !string.IsNullOrEmpty(LicenseFile.LicenseKey) && !string.IsNullOrEmpty(LicenseFile.ShortFingerprint) && !string.IsNullOrEmpty(LicenseFile.LongFingerprint);
            }
        }

        /// <summary>
        /// The path to the former language-dependend root folder of the license file.
        /// The license file is expected to be located at:
        /// root/{productId}/License.lic
        /// </summary>
        private string OldLicenseFileBasePath { get; set; }

        /// <summary>
        /// The complete path to the license file
        /// </summary>
        private string OldLicenseFileFullPath { get; set; }

        /// <summary>
        /// Provides the machine-wide store for user independant applications (f.e. Windows services or LocalSystem accounts)
        /// </summary>
        public System.IO.IsolatedStorage.IsolatedStorageFile IsolatedStore { get; private set; }

        private CryptoHelper _crypt = new CryptoHelper();

        private Version _highestVersion = Version.version3;

        private string _fileName = "";

        private LicenseProperties _licenseProperties;

        /// <summary>
        /// Instantiates a new instance of the license file handler.
        /// Loads the license file.
        /// Updates the data to the latest format if neccessary.
        /// </summary>
        /// <param name="props">identification tags for the product that the license file needs to be checked against</param>
        public LicenseFileManager(LicenseProperties props)
        {
            LicenseFile = new LicenseFile();
            _licenseProperties = props;
            // Must run after _licenseProperties is set, and before GetLicenseFileFullPath, which
            // appends to this base path.
            OldLicenseFileBasePath = GetLicenseFileBasePath();
            OldLicenseFileFullPath = GetLicenseFileFullPath();
            IsolatedStore = IsolatedStorageFile.GetMachineStoreForAssembly();
            // A fixed prefix plus the product id, so each product gets its own file in the shared
            // machine store.
            _fileName = "113f264f-d0b7-4887-8a00-57c9c3fbc934-" + _licenseProperties.ProductId;
            Load();
            // A version1 file has no long fingerprint, so one is computed for that version. It is
            // only set in memory here; this constructor does not save it.
            if (LicenseFile.Version == Version.version1)
            {
                LicenseFile.LongFingerprint = KeyGenerator.GetFullFingerprint(LicenseFile.Version);
            }
        }

        /// <summary>
        /// Loads license file from disk. If file is missing, a new one is created.
        /// </summary>
        public void Load()
        {
            // Stays empty when a new file is created. Any line count other than 1, 3 or 4 leaves
            // LicenseFile with the values it already has.
            string[] lines = new string[0];

            // The isolated store is checked first. Once a file has been saved there, the legacy
            // file is no longer read.
            if (IsolatedStore.FileExists(_fileName))
            {
                // Wrapped as a one-element array so the stored text goes through the single-line
                // branch below.
                lines = new string[] { ReadFromIsolatedStorage() };
            }
            else if (File.Exists(OldLicenseFileFullPath))
            {
                lines = File.ReadAllLines(OldLicenseFileFullPath);
            }
            else
            {
                LicenseFile.FirstStart = GetTimeStamp();
                Save();
            }

            //decryption
            if (lines.Length == 1)
            {
                var encryptedData = string.Join("\n", lines);
                var decryptedData = _crypt.DecryptAes(encryptedData);
                // Single-line data is either the XML written by Save, or a legacy file holding
                // only the encrypted first-start date.
                if (decryptedData.StartsWith("<?xml"))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(LicenseFile));
                    StringReader stringReader = new StringReader(decryptedData);
                    // Replaces the whole LicenseFile object, including Version. Elements missing
                    // from the XML keep the constructor defaults: version3 for Version, null for
                    // the strings.
                    LicenseFile = (LicenseFile)xmlSerializer.Deserialize(stringReader);
                }
                else
                {
                    LicenseFile.FirstStart = _crypt.DecryptAes(lines[0]);
                }
            }
            else if (lines.Length == 4)
            {
                // Four-line legacy layout: encrypted first start, plain key, encrypted short
                // fingerprint, plain long fingerprint.
                LicenseFile.FirstStart = _crypt.DecryptAes(lines[0]);
                LicenseFile.LicenseKey = lines[1];
                LicenseFile.ShortFingerprint = _crypt.DecryptAes(lines[2]);
                LicenseFile.LongFingerprint = lines[3];
                LicenseFile.Version = Version.version2;
            }
            else if (lines.Length == 3)
            {
                // Three-line legacy layout has no long fingerprint and is treated as version1.
                LicenseFile.FirstStart = _crypt.DecryptAes(lines[0]);
                LicenseFile.LicenseKey = lines[1];
                LicenseFile.ShortFingerprint = _crypt.DecryptAes(lines[2]);
                LicenseFile.Version = Version.version1;
            }
        }

        /// <summary>
        /// Writes license file to disk. Overwrites existing file.
        /// </summary>
        public void Save()
        {
            // Always writes the current format: the serialized XML, encrypted as one string, to
            // the isolated store.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(LicenseFile));
            StringWriter stringWriter = new StringWriter();
            xmlSerializer.Serialize(stringWriter, LicenseFile);
            string xmlString = stringWriter.ToString();

            var encryptedData = _crypt.EncryptAes(xmlString);

            WriteToIsolatedStorage(encryptedData);
        }

        public void Update()
        {
            // Migrates older files by recomputing both fingerprints for the highest version and
            // saving. Only called after a fully valid check, so a file with mismatching
            // fingerprints is never rewritten.
            if (LicenseFile.Version != _highestVersion)
            {
                LicenseFile.Version = _highestVersion;
                LicenseFile.ShortFingerprint = KeyGenerator.GetShortFingerprint(LicenseFile.Version);
                LicenseFile.LongFingerprint = KeyGenerator.GetFullFingerprint(LicenseFile.Version);
                Save();
            }
        }

        /// <summary>
        /// Gives authenticated users full control of the directory. NoPropagateInherit limits the
        /// inherited rule to direct children of the directory.
        /// </summary>
        private void GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            //Authenticated users will be allowed full access

            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// Creates a time stamp for the first start.
        /// </summary>
        private string GetTimeStamp()
        {
            // FirstStart is later read back with DateTime.Parse, so this format and the stored
            // strings must stay in step.
            return DateTime.Now.ToString("yyyy-MM-dd");
        }
        
        /// <summary>
        /// Returns the former root folder of the license file for this product.
        /// </summary>
        private string GetLicenseFileBasePath()
        {
            // CommonApplicationData is machine-wide, matching the machine store used for the
            // current format.
            var parentPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).ToString();
            var rootName = @"RENDANOR\Products";
            var productName = _licenseProperties.ProductId;

            return Path.Combine(parentPath, rootName, productName);
        }

        /// <summary>
        /// Returns the full path without the culture token.
        /// </summary>
        private string GetLicenseFileFullPath()
        {
            // Joined with a backslash, e.g. <base path>\License.lic.
            return OldLicenseFileBasePath + @"\License.lic";
        }

        private void WriteToIsolatedStorage(string text)
        {
            var backupCulture = Thread.CurrentThread.CurrentCulture;
            var backupUICulture = Thread.CurrentThread.CurrentUICulture;

            // when isolated storage is created, CultureInfo.CurrentCulture is used to compute an identity. A change in CultureInfo.CurrentCulture will result in the different identities and exceptions.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            // FileMode.Create truncates an existing file, so each Save replaces the whole content.
            using (var stream = new IsolatedStorageFileStream(_fileName, FileMode.Create, IsolatedStore))
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(text);
                writer.Close();
                stream.Close();
            }

            Thread.CurrentThread.CurrentCulture = backupCulture;
            Thread.CurrentThread.CurrentUICulture = backupUICulture;
        }

        private string ReadFromIsolatedStorage()
        {
            var backupCulture = Thread.CurrentThread.CurrentCulture;
            var backupUICulture = Thread.CurrentThread.CurrentUICulture;

            // when isolated storage is created, CultureInfo.CurrentCulture is used to compute an identity. A change in CultureInfo.CurrentCulture will result in the different identities and exceptions.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

            string text;

            // FileMode.Open requires the file to exist. Load only calls this after FileExists.
            using (var stream = new IsolatedStorageFileStream(_fileName, FileMode.Open, IsolatedStore))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
                reader.Close();
                stream.Close();
            }

            Thread.CurrentThread.CurrentCulture = backupCulture;
            Thread.CurrentThread.CurrentUICulture = backupUICulture;

            return text;
        }
    }
}
