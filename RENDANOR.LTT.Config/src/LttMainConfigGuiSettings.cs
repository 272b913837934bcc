namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Display defaults. The width is kept as a string and holds a number.
    /// </summary>
    public class LttMainConfigGuiSettings
    {
        /// <summary>
        /// Default width of test station panels
        /// </summary>
        public string TestStationDisplayWidth { get; set; }

        /// <summary>
        /// Default number of columns to distribute runtimevalues across
        /// </summary>
        public int NumColumnsForRuntimeValues { get; set; }

        /// <summary>
        /// Name of the language file to use for UI
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Name of the Skin to use
        /// </summary>
        public string Skin { get; set; }

        public LttMainConfigGuiSettings()
        {
            TestStationDisplayWidth = "300";
            NumColumnsForRuntimeValues = 1;
            Language = LttMainConfig.LANG_EN;
            Skin = "Base";
        }
    }
}
