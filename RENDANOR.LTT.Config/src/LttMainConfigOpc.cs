/*
 * A switch for OPC automation plus the name of its configuration file; automation starts off and
 * the file name empty.
 */
namespace RENDANOR.LTT.Config
{
    public class LttMainConfigOpc
    {
        public bool EnableOpcAutomation { get; set; }
        public string OpcConfigFile { get; set; }

        public LttMainConfigOpc()
        {
            EnableOpcAutomation = false;
            OpcConfigFile = "";
        }
    }
}
