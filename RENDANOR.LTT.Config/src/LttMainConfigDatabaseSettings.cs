/*
 * Holds the connection settings for the configuration database: server, database name, user,
 * password and host name. The constructor sets defaults, with a loopback server address and an
 * empty host name.
 */
namespace RENDANOR.LTT.Config
{
    public class LttMainConfigDatabaseSettings
    {
        public string ConfigDbServer { get; set; }
        public string ConfigDbName { get; set; }
        public string ConfigDbUser { get; set; }
        public string ConfigDbPass { get; set; }
        public string ConfigHostName { get; set; }

        public LttMainConfigDatabaseSettings()
        {
            ConfigDbServer = "127.0.0.1";
            ConfigDbName = "LttConfig";
            ConfigDbUser = "ltt";
            ConfigDbPass = "<DB_PASSWORD>";
            ConfigHostName = string.Empty;
        }
    }
}
