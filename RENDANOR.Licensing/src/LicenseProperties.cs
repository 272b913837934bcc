namespace RENDANOR.Licensing
{
    /// <summary>
    /// Contains all necessary information to check an instance of RENDANOR.Licensing against a license file.
    /// </summary>
    public class LicenseProperties
    {
        /// <summary>
        /// A user friendly name for your product. This name appears in trial and registration dialogs.
        /// Example: 'My Product', 'A Perfect Tool'.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// This is a unique string ID that will be used to identify the license.
        /// It will appear in generated system-specific license keys so your customers can match them with your application. It is also used to lock the software
        /// to the machine.
        /// Example: 'imagetool1234', 'unlimitedvideo'.
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// The count of days your customers can evaluate your product without an actual license. Starting with the first usage of their copy.
        /// </summary>
        public int TrialDays { get; set; }

        /// <summary>
        /// Creates a new instance of license properties.
        /// </summary>
        public LicenseProperties()
        {
        }

        /// <summary>
        /// Creates a new instance of license properties.
        /// </summary>
        /// <param name="productName">The user friendly name of the product to be licensed. Will appear in documents and messages.</param>
        /// <param name="productId">A unique string ID that will be used to identify your product.</param>
        /// <param name="trialDays">Amount of days for an evaluation trial.</param>
        public LicenseProperties(string productName, string productId, int trialDays)
        {
            this.ProductName = productName;
            // Also part of the store file name and the legacy folder path, so changing it orphans
            // an existing license file.
            this.ProductId = productId;
            this.TrialDays = trialDays;
        }

        /// <summary>
        /// A combination of productName and productId
        /// </summary>
        public override string ToString()
        {
            // Uses " - " with spaces, unlike FullProductName in LicenseManager, which joins with
            // "-".
            return ProductId + " - " + ProductName;
        }
    }
}
