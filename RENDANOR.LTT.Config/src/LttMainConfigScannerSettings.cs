/*
 * Scanner settings whose defaults are no scanner, "Station_" and "Cable_" prefixes, no DUT prefix,
 * and a limit of 10 characters; none of them is checked here.
 */
namespace RENDANOR.LTT.Config
{
    public class LttMainConfigScannerSettings
    {
        public LttMainConfigScannerSettings()
        {
            HasScanner = false;
            ScannerStationPrefix = "Station_";
            ScannerCablePrefix = "Cable_";
            ScannerDutPrefix = "";
            ScannerMaxChars = 10;
        }

        public bool HasScanner { get; set; }
        public string ScannerStationPrefix { get; set; }
        public string ScannerCablePrefix { get; set; }
        public string ScannerDutPrefix { get; set; }
        public int ScannerMaxChars { get; set; }
    }
}
