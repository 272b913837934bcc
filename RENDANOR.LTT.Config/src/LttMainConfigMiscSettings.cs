/*
 * Holds the MemWatchInvervall setting, which defaults to 0.
 */
namespace RENDANOR.LTT.Config
{
    public class LttMainConfigMiscSettings
    {
        public int MemWatchInvervall { get; set; }

        public LttMainConfigMiscSettings()
        {
            MemWatchInvervall = 0;
        }
    }
}
