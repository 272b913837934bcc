namespace RENDANOR.TUI.Properties
{
    /// <summary>
    /// Application settings of the TUI program (App.config, section applicationSettings).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default => defaultInstance;

        /// <summary>
        /// Version of the docking layout; a saved custom layout of an older version is discarded at start.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int LayoutVersion => ((int)(this["LayoutVersion"]));

        /// <summary>
        /// Language taken when the user settings name none (en, de or cs).
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string DefaultLanguage => ((string)(this["DefaultLanguage"]));
    }
}
