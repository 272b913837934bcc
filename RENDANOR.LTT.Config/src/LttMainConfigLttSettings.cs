/*
 * Holds the version text, project name, number and MessyVersion, defaulting to an empty version,
 * project "Dummy", number 1 and MessyVersion 2.
 */
namespace RENDANOR.LTT.Config
{
    public class LttMainConfigLttSettings
    {
        public string Version { get; set; }
        public string ProjectName { get; set; }
        public int LttNumber { get; set; }
        public double MessyVersion { get; set; }

        public LttMainConfigLttSettings()
        {
            Version = string.Empty;
            ProjectName = "Dummy";
            LttNumber = 1;
            MessyVersion = 2;
        }
    }
}
