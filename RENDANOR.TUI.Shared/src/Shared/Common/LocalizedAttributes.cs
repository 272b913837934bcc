using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using RENDANOR.TUI.Shared.Services.Localization;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// Resolves a resource key through the registered ILocalizationService (module resources first,
    /// then the shared ones); without a service locator the shared resources are asked directly.
    /// Returns null for an unknown key.
    /// </summary>
    internal static class LocalizedText
    {
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            try
            {
                if (ServiceLocator.IsLocationProviderSet)
                {
                    return ServiceLocator.Current.GetInstance<ILocalizationService>().GetString(key);
                }
            }
            catch (Exception)
            {
                // no localization service composed: fall back to the shared resources
            }

            try
            {
                return Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Display name looked up under the resource key (default "PROPNAME_&lt;property&gt;"); falls
    /// back to the given text, then to the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string text;
        private readonly string resourceKey;
        private readonly string propName;

        public LocalizedDisplayNameAttribute(string displayName = null, string resourceKey = null, [CallerMemberName] string PropName = null)
        {
            this.text = displayName;
            this.propName = PropName;
            this.resourceKey = resourceKey ?? (PropName != null ? "PROPNAME_" + PropName : null);
        }

        public override string DisplayName => LocalizedText.Get(resourceKey) ?? text ?? propName ?? string.Empty;
    }

    /// <summary>
    /// Description looked up under the resource key (default "PROPDESC_&lt;property&gt;", for enum
    /// members "&lt;EnumType&gt;_&lt;member&gt;"); falls back to the given text.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string text;
        private readonly string resourceKey;

        public LocalizedDescriptionAttribute(string description = null, string resourceKey = null, [CallerMemberName] string propName = null)
        {
            this.text = description;
            this.resourceKey = resourceKey ?? (propName != null ? "PROPDESC_" + propName : null);
        }

        public LocalizedDescriptionAttribute(Type enumType, [CallerMemberName] string key = null)
        {
            this.text = key;
            this.resourceKey = key != null ? enumType.Name + "_" + key : null;
        }

        public override string Description => LocalizedText.Get(resourceKey) ?? text ?? string.Empty;
    }

    /// <summary>
    /// Category looked up under the resource key (default "PROPCAT_&lt;category without spaces&gt;");
    /// falls back to the given text.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string resourceKey;

        public LocalizedCategoryAttribute(string category, string resourceKey = null)
            : base(category)
        {
            this.resourceKey = resourceKey ?? (category != null ? "PROPCAT_" + category.Replace(" ", string.Empty) : null);
        }

        protected override string GetLocalizedString(string value) => LocalizedText.Get(resourceKey) ?? value;
    }
}
