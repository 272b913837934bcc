/*
 * Holds the main LTT configuration as a set of sub-objects (flags, LTT settings, GUI, paths,
 * database, scanner, network backup, miscellaneous and OPC settings), which XmlSerializer reads
 * and writes through their public properties. The parameterless constructor builds empty defaults.
 * The other constructor fills those defaults field by field from a flat LttMainConfigLegacy
 * object. After loading, Update compares LttSettings.Version with the running version, rewrites
 * path settings one older-version range at a time, stamps the current version, and reports through
 * its boolean result whether anything was rewritten.
 */
namespace RENDANOR.LTT.Config
{
    using System;
    using System.Xml.Serialization;

    public class LttMainConfig
    {
        public const string LANG_DE = "de";
        public const string LANG_EN = "en";

        /// <summary>
        /// Every sub-object is created here, so a property stays non-null both in the legacy
        /// constructor and when XML deserialization reads a file that lacks a section;
        /// XmlSerializer runs this constructor first and overwrites only the elements present.
        /// </summary>
        public LttMainConfig()
        {
            this.Flags = new LttMainConfigFlags();
            this.LttSettings = new LttMainConfigLttSettings();
            this.GuiSettings = new LttMainConfigGuiSettings();
            this.Paths = new LttMainConfigPaths();
            this.DbSettings = new LttMainConfigDatabaseSettings();
            this.ScannerSettings = new LttMainConfigScannerSettings();
            this.BackupSettings = new NetworkBackupSettings();
            this.MiscSettings = new LttMainConfigMiscSettings();
            this.OpcSettings = new LttMainConfigOpc();
        }

        /// <summary>
        /// Chaining to this() creates all sub-objects before the body copies values. OpcSettings
        /// gets nothing from the legacy object and keeps its defaults, as do sub-object fields not
        /// listed below. A null oldConfig throws on the first copy.
        /// </summary>
        public LttMainConfig(LttMainConfigLegacy oldConfig) : this()
        {
            // Flags
            this.Flags.AutoLoadTestplan = oldConfig.AutoLoadTestplan;
            this.Flags.TestSequenceFile = oldConfig.TestSequenceFile;
            this.Flags.AutoStartTestplan = oldConfig.AutoStartTestplan;
            this.Flags.ShowErrorStatusColors = oldConfig.ShowErrorStatusColors;
            this.Flags.AutoSaveOverview = oldConfig.AutoSaveOverview;
            this.Flags.AutoSaveOverviewCoolDownTime = oldConfig.AutoSaveOverviewCoolDownTime;
            this.Flags.UseBatchPerGroup = oldConfig.UseBatchPerGroup;
            this.Flags.SpecialMode = oldConfig.SpecialMode;
            this.Flags.StationRuntimeControlledByTestplan = oldConfig.StationRuntimeControlledByTestplan;
            this.Flags.DeleteUnusedDutErrors = oldConfig.DeleteUnusedDutErrors;
            this.Flags.AllowDuplicateExternalErrorNumbers = oldConfig.AllowDuplicateExternalErrorNumbers;

            // LttSettings
            this.LttSettings.Version = oldConfig.Version;
            this.LttSettings.ProjectName = oldConfig.ProjectName;
            this.LttSettings.LttNumber = oldConfig.LttNumber;
            this.LttSettings.MessyVersion = oldConfig.MessyVersion;
            
            // GuiSettings
            this.GuiSettings.TestStationDisplayWidth = oldConfig.TestStationDisplayWidth;
            this.GuiSettings.Language = oldConfig.Language;
            this.GuiSettings.Skin = oldConfig.Skin;

            // Paths
            this.Paths.BasePath = oldConfig.BasePath;
            this.Paths.HelpFile = oldConfig.HelpFile;
            this.Paths.MesSyConfigFile = oldConfig.MesSyConfigFile;
            this.Paths.ModuleConfigFile = oldConfig.ModuleConfigFile;
            this.Paths.TestConfigFile = oldConfig.TestConfigFile;
            this.Paths.DataRecordingConfigFile = oldConfig.DataRecordingConfigFile;
            this.Paths.HistoryConfigFile = oldConfig.HistoryConfigFile;
            this.Paths.SysLogsBasePath = oldConfig.SysLogsBasePath;
            this.Paths.ToolsPath = oldConfig.ToolsPath;
            this.Paths.DbErrorLogFile = oldConfig.DbErrorLogFile;
            this.Paths.RendanorReportingPath = oldConfig.RendanorReportingPath;
            this.Paths.PathItemSeparator = oldConfig.PathItemSeparator;
            this.Paths.DBItemSeparator = oldConfig.DBItemSeparator;
            this.Paths.HistoryBasePath = oldConfig.HistoryBasePath;
            this.Paths.HistoryFilesBasePath = oldConfig.HistoryFilesBasePath;
            this.Paths.HistoryFilePattern = oldConfig.HistoryFilePattern;
            this.Paths.ErrorOverviewBasePath = oldConfig.ErrorOverviewBasePath;
            this.Paths.LimitFilesBasePath = oldConfig.LimitFilesBasePath;
            this.Paths.LimitFilePattern = oldConfig.LimitFilePattern;
            this.Paths.DataLogsBasePath = oldConfig.DataLogsBasePath;
            this.Paths.DataLogFilePattern = oldConfig.DataLogFilePattern;
            this.Paths.DataLogDbPattern = oldConfig.DataLogDbPattern;
            this.Paths.CommLogsBasePath = oldConfig.CommLogsBasePath;
            this.Paths.CommLogFilePattern = oldConfig.CommLogFilePattern;
            this.Paths.ActionLogsBasePath = oldConfig.ActionLogsBasePath;
            this.Paths.ActionLogsFilesBasePath = oldConfig.ActionLogsFilesBasePath;
            this.Paths.ActionLogFilePattern = oldConfig.ActionLogFilePattern;
            this.Paths.LttReportingStatusFile = oldConfig.LttReportingStatusFile;
            this.Paths.LttReportingOverviewFile = oldConfig.LttReportingOverviewFile;

            // Database
            this.DbSettings.ConfigDbServer = oldConfig.ConfigDbServer;
            this.DbSettings.ConfigDbName = oldConfig.ConfigDbName;
            this.DbSettings.ConfigDbUser = oldConfig.ConfigDbUser;
            this.DbSettings.ConfigDbPass = oldConfig.ConfigDbPass;
            this.DbSettings.ConfigHostName = oldConfig.ConfigHostName;

            // Scanner
            this.ScannerSettings.HasScanner = oldConfig.HasScanner;
            this.ScannerSettings.ScannerStationPrefix = oldConfig.ScannerStationPrefix;
            this.ScannerSettings.ScannerCablePrefix = oldConfig.ScannerCablePrefix;
            this.ScannerSettings.ScannerDutPrefix = oldConfig.ScannerDutPrefix;
            this.ScannerSettings.ScannerMaxChars = oldConfig.ScannerMaxChars;

            // Ftp
            this.BackupSettings.FtpHostname = oldConfig.FtpSettingsHostname;
            this.BackupSettings.FtpUsername = oldConfig.FtpSettingsUsername;
            this.BackupSettings.FtpPassword = oldConfig.FtpSettingsPassword;
            this.BackupSettings.FtpRemoteDirectory = oldConfig.FtpSettingsPath;

            // MiscSettings
            this.MiscSettings.MemWatchInvervall = oldConfig.MemWatchInvervall;
        }

        /// <summary>
        /// Updates the main LTT config.
        /// </summary>
        /// <param name="currentVersion">The current version.</param>
        /// <returns>true if changes were made.</returns>
        public bool Update(Version currentVersion)
        {
            // Stays false when the stored version is equal to or newer than currentVersion, and
            // then nothing at all is touched.
            bool retVal = false;

            // A null or malformed LttSettings.Version makes the Version constructor throw, so
            // Update needs a loaded or migrated config. Components missing from the string count
            // as -1, so "1.6" compares lower than "1.6.0".
            Version configCreatedWithVersion = new Version(this.LttSettings.Version);

            // Example: stored 2.0.0 with current 2.8.2 skips the 1.6.0 block and runs the 2.4.0
            // and 2.8.2 blocks.
            if (configCreatedWithVersion < currentVersion)
            {
                // The ranges are tested oldest first, and every block whose range applies runs
                // in order.
                if (configCreatedWithVersion < new Version("1.6.0"))
                {
                    // The separator and the whole set of default path settings below are reset
                    // together, so whatever the older file held for these fields is discarded.
                    this.Paths.PathItemSeparator = "__";

                    // PathManager
                    // general paths
                    this.Paths.HistoryBasePath = @"..\..\10_LTT_Results\";
                    this.Paths.HistoryFilesBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\{DUTTYPE}\{DUT}\";
                    this.Paths.HistoryFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
                    this.Paths.ErrorOverviewBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\";
                    this.Paths.LimitFilesBasePath = @"..\LTT Limit Files\";
                    this.Paths.LimitFilePattern = "limits_for_{DUTTYPE}.xml";
                    this.Paths.DataLogsBasePath = @"..\..\20_LTT_Data_Logs\";
                    this.Paths.DataLogFilePattern = @"{PID}{SEP}{OID} (Data logs)\{DUTTYPE}\{DUT}\{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv";
                    this.Paths.CommLogsBasePath = @"..\..\30_LTT_Comm_Logs\";
                    this.Paths.CommLogFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}CAN_Data.asc";
                    this.Paths.ActionLogsFilesBasePath = @"..\..\45_LTT_Action_Logs\{PID}{SEP}{OID} (Action logs)\";
                    this.Paths.ActionLogFilePattern = "{PID}{SEP}{OID}{SEP}ActionLog.csv";
                    this.Paths.ActionLogsBasePath = @"..\..\45_LTT_Action_Logs\";
                }
                // For a file older than 1.6.0, the previous block has just written "45_"
                // action-log folders, and this block turns them into "60_". The two blocks must
                // therefore keep this order. Example: a 1.5.0 file ends with ActionLogsBasePath
                // ..\..\60_LTT_Action_Logs\.
                if (configCreatedWithVersion < new Version("2.4.0"))
                {
                    this.Paths.ActionLogsBasePath = this.Paths.ActionLogsBasePath.Replace("45_", "60_");
                    this.Paths.ActionLogsFilesBasePath = this.Paths.ActionLogsFilesBasePath.Replace("45_", "60_");

                    // No earlier block sets ToolsPath or HelpFile, so they keep their loaded
                    // values. Both must be non-null here or Replace throws. A value without "60_"
                    // or "70_" is left as it is.
                    this.Paths.ToolsPath = this.Paths.ToolsPath.Replace("60_", "66_");

                    // Update help file path
                    this.Paths.HelpFile = this.Paths.HelpFile.Replace("70_", "77_");
                }
                // Only adds the two new patterns; a file from 2.8.2 or later keeps whatever it
                // holds for them.
                if (configCreatedWithVersion < new Version("2.8.2"))
                {
                    this.Paths.GlobalErrorOverviewFinalFilePattern = @"global-error-overview{PID}{SEP}{OID}{SEP}final.csv";
                    this.Paths.TemporaryErrorOverviewFinalFilePattern = @"temporary-error-overview{PID}{SEP}{OID}{SEP}final.csv";
                }

                // ToString(3) writes major.minor.build, e.g. 2.8.2, and drops any revision.
                // currentVersion must have a build component, otherwise ToString(3) throws
                // ArgumentException.
                this.LttSettings.Version = currentVersion.ToString(3);

                // Set even when no range block ran; for example, stored 2.8.2 with current 2.9.0
                // only bumps the version.
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Being public settable properties, these are what XmlSerializer writes as child elements.
        /// UseFullPaths below is excluded with XmlIgnore and only forwards to Paths, so that flag
        /// is stored once, inside Paths.
        /// </summary>
        public LttMainConfigFlags Flags { get; set; }
        public LttMainConfigLttSettings LttSettings { get; set; }
        public LttMainConfigGuiSettings GuiSettings { get; set; }
        public LttMainConfigPaths Paths { get; set; }
        public LttMainConfigDatabaseSettings DbSettings { get; set; }
        public LttMainConfigScannerSettings ScannerSettings { get; set; }
        public NetworkBackupSettings BackupSettings { get; set; }
        public LttMainConfigMiscSettings MiscSettings { get; set; }
        public LttMainConfigOpc OpcSettings { get; set; }

        // Legacy property
        [XmlIgnore] public bool UseFullPaths { get => this.Paths.UseFullPaths; set => this.Paths.UseFullPaths = value; }
    }
}
