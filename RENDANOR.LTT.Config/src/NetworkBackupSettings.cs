/*
 * Holds network backup data: FTP host, credentials and remote directory, a network directory, and
 * a UseFTP switch that defaults to true. All text settings start empty.
 */
namespace RENDANOR.LTT.Config
{
    public class NetworkBackupSettings
    {
        public bool UseFTP { get; set; }
        public string FtpRemoteDirectory { get; set; }
        public string NetworkDirectory { get; set; }
        public string FtpHostname { get; set; }
        public string FtpUsername { get; set; }
        public string FtpPassword { get; set; }

        public NetworkBackupSettings()
        {
            UseFTP = true;
            FtpHostname = string.Empty;
            FtpUsername = string.Empty;
            FtpPassword = string.Empty;
            FtpRemoteDirectory = string.Empty;
            NetworkDirectory = string.Empty;
        }
    }
}
