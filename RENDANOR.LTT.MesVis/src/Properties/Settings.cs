namespace RENDANOR.LTT.MesVis.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Saves the settings. Each one is set to its own value first: Mono writes a setting that was neither
        /// read from the file nor changed as an empty value, which the next start would read instead of its default.
        /// </summary>
        public override void Save()
        {
            foreach (System.Configuration.SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }
    }
}
