namespace RENDANOR.Licensing
{
    /// <summary>
    /// AES helper of RENDANOR.Common with the passphrase of the license files and activation codes.
    /// </summary>
    internal class CryptoHelper : RENDANOR.Common.CryptoHelper
    {
        private const string Passphrase = "lic-014:trial+activation/2026";

        public CryptoHelper() : base(Passphrase)
        {
        }
    }
}
