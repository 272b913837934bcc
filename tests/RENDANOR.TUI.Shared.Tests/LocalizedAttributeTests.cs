/*
 * Checks that the display name, description and category that TypeDescriptor reports for
 * Statistics properties come from the localization service in the service locator. The test
 * installs a LocalizationService and reads the property descriptors once. While no module
 * resources are registered, it expects the literal texts. After a one-string ResourceManager is
 * added, it expects the module text from the same descriptor.
 */
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using CommonServiceLocator;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Services.Localization;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    /// <summary>
    /// Joins the ServiceLocator collection because SetLocatorProvider changes a process-wide
    /// setting.
    /// </summary>
    [Collection(ServiceLocatorCollection.Name)]
    public class LocalizedAttributeTests
    {
        /// <summary>
        /// A module's resources holding one string.
        /// </summary>
        private class ModuleResources : ResourceManager
        {
            private readonly string key;
            private readonly string text;

            public ModuleResources(string key, string text)
            {
                this.key = key;
                this.text = text;
            }

            /// <summary>
            /// Answers only for the one key it was built with and gives null for every other name.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) => name == key ? text : null;
        }

        [Fact]
        public void PropertyTexts_ComeFromTheLocalizationService_ModuleResourcesFirst_ElseTheLiteral()
        {
            var localization = new LocalizationService();
            var locator = new TestLocator().Add<ILocalizationService>(localization);
            ServiceLocator.SetLocatorProvider(() => locator);
            var props = TypeDescriptor.GetProperties(typeof(Statistics));

            Assert.Equal("Product Id", props["ProductId"].DisplayName);
            Assert.Equal("Total executions", props["Total"].DisplayName);
            Assert.Equal("Number of passed tests since last reset", props["Passed"].Description);
            Assert.Equal("Statistics", props["Passed"].Category);

            // Added after props was read, so the next assertion holds only if DisplayName is
            // looked up again on each read rather than fixed when the descriptors were built.
            localization.Add(new ModuleResources("PROPNAME_ProductId", "Produkt"));

            Assert.Equal("Produkt", props["ProductId"].DisplayName);
        }
    }
}
