/*
 * Flat configuration object read from and written to XML under the root element LttMainConfig,
 * holding its settings as top-level properties. The constructor supplies defaults. Update migrates
 * a file saved with an older Version by resetting path entries and stamping the new version. Path
 * properties return either the stored text or an absolute path built from BasePath, and
 * UseFullPaths decides which on every read, so callers set both before reading paths. Setters
 * always store text unchanged, and the values behind the *File properties sit in public *FileName
 * fields that are kept out of the XML.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    [XmlRoot("LttMainConfig")]
    public class LttMainConfigLegacy
    {
        //Language to use
        public const string LANG_DE = "de";
        /// <summary>
        /// Two-letter language codes for the Language property, which defaults to LANG_EN.
        /// </summary>
        public const string LANG_EN = "en";

        #region Paths
        private string helpFile = string.Empty;

        /// <summary>
        /// Public field that actually holds the MesSyConfigFile value. XmlIgnore keeps it out of
        /// the XML so the value is written once, through the property, and reading this field
        /// directly skips full-path resolution.
        /// </summary>
        [XmlIgnore]
        public string MesSyConfigFileName = string.Empty;

        [XmlIgnore]
        public string ModuleConfigFileName = string.Empty;

        private string testConfigFile = string.Empty;

        /// <summary>
        /// Same arrangement as MesSyConfigFileName: the raw value lives here and is serialized
        /// through DataRecordingConfigFile and HistoryConfigFile.
        /// </summary>
        [XmlIgnore]
        public string DataRecordingConfigFileName = string.Empty;
        [XmlIgnore]
        public string HistoryConfigFileName = string.Empty;

        /// <summary>
        /// Backing stores for the resolvable paths. They are private, so XmlSerializer ignores them
        /// and their values travel through the public properties instead.
        /// </summary>
        private string historyBasePath = string.Empty;
        private string historyFilesBasePath = string.Empty;
        private string errorOverviewBasePath = string.Empty;
        private string limitFilesBasePath = string.Empty;
        private string dataLogsBasePath = string.Empty;
        /// <summary>
        /// Backs CommLogsBasePath.
        /// </summary>
        private string canLogsBasePath = string.Empty;
        private string actionLogsBasePath = string.Empty;
        /// <summary>
        /// Backs ActionLogsFilesBasePath.
        /// </summary>
        private string actionLogsFileBasePath = string.Empty;
        private string sysLogsBasePath = string.Empty;
        private string toolsPath = string.Empty;
        private string rendanorReportingPath = string.Empty;
        private string lttReportingStatusFile = string.Empty;
        private string lttReportingOverviewFile = string.Empty;
        #endregion

        /// <summary>
        /// XmlSerializer runs this constructor before applying the file, so any element absent from
        /// the XML keeps the default assigned here.
        /// </summary>
        public LttMainConfigLegacy()
        {
            // Update parses Version with new Version(string), which throws on this empty default,
            // so Update needs a version loaded from the file or assigned first.
            Version = string.Empty;
            ProjectName = "Dummy";

            DeleteUnusedDutErrors = false;

            AutoLoadTestplan = false;

            AutoStartTestplan = false;

            MemWatchInvervall = 0;

            AllowDuplicateExternalErrorNumbers = false;

            SpecialMode = false;

            HasScanner = false;
            ScannerStationPrefix = "Station_";
            ScannerCablePrefix = "Cable_";
            ScannerDutPrefix = "";
            ScannerMaxChars = 10;

            StationRuntimeControlledByTestplan = false;

            UseBatchPerGroup = true;

            AutoSaveOverview = false;
            AutoSaveOverviewCoolDownTime = 10;

            TestStationDisplayWidth = "270";

            Language = LANG_EN;
            Skin = "Base";

            TestSequenceFile = string.Empty;

            ConfigDbServer = "127.0.0.1";
            ConfigDbName = "LttConfig";
            ConfigDbUser = "ltt";
            ConfigDbPass = "<DB_PASSWORD>";
            ConfigHostName = string.Empty;

            MessyVersion = 2;

            LttNumber = 1;

            ShowErrorStatusColors = false;

            FtpSettingsHostname = string.Empty;
            FtpSettingsUsername = string.Empty;
            FtpSettingsPassword = string.Empty;
            FtpSettingsPath = string.Empty;

            // An empty BasePath makes Path.Combine return the relative path as is, so
            // Path.GetFullPath then resolves it against the process's current directory.
            BasePath = string.Empty;
            // With UseFullPaths on and BasePath C:\A\B\C, this default reads back as
            // C:\A\70_LTT_Documentation\LTT User Manual.chm, because the two .. segments climb
            // from C up to A.
            HelpFile = @"..\..\70_LTT_Documentation\LTT User Manual.chm";
            // Bare file names: with full paths on, they resolve to files directly inside BasePath.
            MesSyConfigFile = "ltt_messy_config.xml";
            ModuleConfigFile = "ltt_module_config.xml";
            TestConfigFile = "ltt_test_config.xml";
            DataRecordingConfigFile = "ltt_recording_config.xml";
            HistoryConfigFile = "ltt_history_config.xml";
            SysLogsBasePath = @"..\..\40_LTT_Sys_Logs";
            ToolsPath = @"..\..\60_LTT_Tools\";

            DbErrorLogFile = string.Empty;
            RendanorReportingPath = string.Empty;

            // Separator strings are only stored here; nothing in this class inserts them into the
            // {SEP} placeholders of the patterns below.
            PathItemSeparator = "__";
            DBItemSeparator = "@";

            //Folder containing history files. 
            HistoryBasePath = @"..\..\10_LTT_Results\";
            // Placeholders such as {PID} and {DUT} stay literal in the stored value. They also
            // pass unchanged through GetFullPath, which only combines and normalizes the path.
            HistoryFilesBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\{DUTTYPE}\{DUT}\";
            HistoryFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
            ErrorOverviewBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\";
            ErrorOverviewFilePattern = "error-overview{SEP}{PID}{SEP}{OID}{SEP}{DATE}{SEP}{TIME}.csv";

            //Folders containing limit files
            LimitFilesBasePath = @"..\LTT Limit Files\";
            // Pattern properties are plain auto-properties, so unlike the base paths they are
            // never resolved against BasePath.
            LimitFilePattern = "limits_for_{DUTTYPE}.xml";

            //Folders containing data log files.
            DataLogsBasePath = @"..\..\20_LTT_Data_Logs\";
            // This pattern carries its own folder levels, and the class never joins it to
            // DataLogsBasePath.
            DataLogFilePattern = @"{PID}{SEP}{OID} (Data logs)\{DUTTYPE}\{DUT}\{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv";
            DataLogDbPattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";

            //Folders containing can log files.
            CommLogsBasePath = @"..\..\30_LTT_Comm_Logs\";
            CommLogFilePattern = @"{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}CAN_Data.asc";

            //Folders containing action log files
            ActionLogsBasePath = @"..\..\45_LTT_Action_Logs\";
            ActionLogsFilesBasePath = @"..\..\45_LTT_Action_Logs\{PID}{SEP}{OID} (Action logs)\";
            ActionLogFilePattern = "{PID}{SEP}{OID}{SEP}ActionLog.csv";

            LttReportingStatusFile = @"..\..\40_LTT_Sys_Logs\Reporting\reporting_Testplace-status.xml";
            LttReportingOverviewFile = @"..\..\40_LTT_Sys_Logs\Reporting\reporting_Testplace-error-overview.csv";

        }

        /// <summary>
        /// Applies changes to the configuration file if an updated version was detected.
        /// </summary>
        /// <param name="currentVersion">Current LTT software version.</param>
        /// <returns>true if the configuration has been modified</returns>
        public bool Update(Version currentVersion)
        {
            // Example: stored "1.5.2" with currentVersion 1.7.0 resets the paths, stores "1.7.0"
            // and returns true. Stored "1.6.0" only gets the new version stamp. Stored "1.7.0" or
            // newer leaves everything alone and returns false.
            bool isModified = false;
            // A stored two-part value such as "1.6" parses with an undefined build, which Version
            // ranks below 1.6.0, so it still takes the path reset. Malformed text throws here.
            Version oldConfigVersion = new Version(Version);

            if (oldConfigVersion < currentVersion)
            {
                // The reset overwrites these path entries with the constructor's defaults and
                // discards any customized values. Entries not listed, such as DataLogDbPattern,
                // SysLogsBasePath or DBItemSeparator, keep what the file held.
                if (oldConfigVersion < new Version(1, 6, 0))
                {
                    //Update path settings in xml config file
                    PathItemSeparator = "__";
                    HistoryBasePath = @"..\..\10_LTT_Results\";
                    HistoryFilesBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\{DUTTYPE}\{DUT}\";
                    HistoryFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
                    ErrorOverviewBasePath = @"..\..\10_LTT_Results\{PID}{SEP}{OID} (LTT results)\";
                    ErrorOverviewFilePattern = "error-overview{SEP}{PID}{SEP}{OID}{SEP}{DATE}{SEP}{TIME}.csv";
                    LimitFilesBasePath = @"..\LTT Limit Files\";
                    LimitFilePattern = "limits_for_{DUTTYPE}.xml";
                    DataLogsBasePath = @"..\..\20_LTT_Data_Logs\";
                    DataLogFilePattern = @"{PID}{SEP}{OID} (Data logs)\{DUTTYPE}\{DUT}\{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv";
                    CommLogsBasePath = @"..\..\30_LTT_Comm_Logs\";
                    CommLogFilePattern = @"{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}CAN_Data.asc";

                    ActionLogsFilesBasePath = @"..\..\45_LTT_Action_Logs\{PID}{SEP}{OID} (Action logs)\";
                    ActionLogFilePattern = "{PID}{SEP}{OID}{SEP}ActionLog.csv";
                    ActionLogsBasePath = @"..\..\45_LTT_Action_Logs\";
                }

                //Save new software version in config file
                Version = currentVersion.ToString(3);

                // Version now holds currentVersion.ToString(3), which keeps major, minor and build
                // and drops any revision. That call throws if currentVersion has no build part,
                // for example new Version(1, 7).
                isModified = true;
            }

            return isModified;
        }

        /// <summary>
        /// Kept as text so the XML holds a plain string; Update is where it gets parsed.
        /// </summary>
        public string Version { get; set; }
        public string ProjectName { get; set; }
        public int LttNumber { get; set; }
        public bool DeleteUnusedDutErrors { get; set; }
        public bool AutoLoadTestplan { get; set; }
        public bool AutoStartTestplan { get; set; }
        public int MemWatchInvervall { get; set; }
        public bool AllowDuplicateExternalErrorNumbers { get; set; }
        public bool SpecialMode { get; set; }
        public bool HasScanner { get; set; }
        public string ScannerStationPrefix { get; set; }
        public string ScannerCablePrefix { get; set; }
        public string ScannerDutPrefix { get; set; }
        public int ScannerMaxChars { get; set; }
        public bool StationRuntimeControlledByTestplan { get; set; }
        public bool UseBatchPerGroup { get; set; }
        public bool AutoSaveOverview { get; set; }
        public int AutoSaveOverviewCoolDownTime { get; set; }
        public string TestStationDisplayWidth { get; set; }
        public string Language { get; set; }
        public string Skin { get; set; }
        public string TestSequenceFile { get; set; }
        public string ConfigDbServer { get; set; }
        public string ConfigDbName { get; set; }
        public string ConfigDbUser { get; set; }
        public string ConfigDbPass { get; set; }
        public string ConfigHostName { get; set; }
        /// <summary>
        /// MessyVersion is an int here, whereas LttMainConfigLttSettings stores it as a double.
        /// </summary>
        public int MessyVersion { get; set; }
        public bool ShowErrorStatusColors { get; set; }

        #region Deprecated
        public string FtpSettingsHostname { get; set; }
        public string FtpSettingsUsername { get; set; }
        public string FtpSettingsPassword { get; set; }
        public string FtpSettingsPath { get; set; }
        #endregion

        #region File paths
        /// <summary>
        /// Root used to resolve relative paths when UseFullPaths is true; BasePath itself is
        /// returned as stored and never resolved. It must not be null when a relative path is read
        /// with full paths on, since Path.Combine throws on null.
        /// </summary>
        public string BasePath { get; set; }
        public string HelpFile
        {
            get
            {
                // Every path getter follows this shape: the raw text when UseFullPaths is false,
                // otherwise GetFullPath applied to the same text.
                return !UseFullPaths ? helpFile : GetFullPath(helpFile);
            }
            set
            {
                helpFile = value;
            }
        }
        public string MesSyConfigFile
        {
            get
            {
                // Reads the public field, so a value assigned straight to MesSyConfigFileName
                // shows up here as well.
                return !UseFullPaths ? MesSyConfigFileName : GetFullPath(MesSyConfigFileName);
            }
            set
            {
                MesSyConfigFileName = value;
            }
        }
        public string ModuleConfigFile
        {
            get
            {
                return !UseFullPaths ? ModuleConfigFileName : GetFullPath(ModuleConfigFileName);
            }
            set
            {
                ModuleConfigFileName = value;
            }
        }
        public string TestConfigFile
        {
            get
            {
                return !UseFullPaths ? testConfigFile : GetFullPath(testConfigFile);
            }
            set
            {
                testConfigFile = value;
            }
        }
        public string DataRecordingConfigFile
        {
            get
            {
                return !UseFullPaths ? DataRecordingConfigFileName : GetFullPath(DataRecordingConfigFileName);
            }
            set
            {
                DataRecordingConfigFileName = value;
            }
        }
        public string PathItemSeparator { get; set; }
        public string DBItemSeparator { get; set; }
        public string HistoryConfigFile
        {
            get
            {
                return !UseFullPaths ? HistoryConfigFileName : GetFullPath(HistoryConfigFileName);
            }
            set
            {
                HistoryConfigFileName = value;
            }
        }
        public string HistoryBasePath
        {
            get
            {
                return !UseFullPaths ? historyBasePath : GetFullPath(historyBasePath);
            }
            set
            {
                historyBasePath = value;
            }
        }
        public string HistoryFilesBasePath
        {
            get
            {
                return !UseFullPaths ? historyFilesBasePath : GetFullPath(historyFilesBasePath);
            }
            set
            {
                historyFilesBasePath = value;
            }
        }
        public string HistoryFilePattern { get; set; }
        public string ErrorOverviewBasePath
        {
            get
            {
                return !UseFullPaths ? errorOverviewBasePath : GetFullPath(errorOverviewBasePath);
            }
            set
            {
                errorOverviewBasePath = value;
            }
        }
        public string ErrorOverviewFilePattern { get; set; }

        public string LimitFilesBasePath
        {
            get
            {
                return !UseFullPaths ? limitFilesBasePath : GetFullPath(limitFilesBasePath);
            }
            set
            {
                limitFilesBasePath = value;
            }
        }
        public string LimitFilePattern { get; set; }

        public string DataLogsBasePath
        {
            get
            {
                return !UseFullPaths ? dataLogsBasePath : GetFullPath(dataLogsBasePath);
            }
            set
            {
                dataLogsBasePath = value;
            }
        }
        public string DataLogFilePattern { get; set; }
        public string DataLogDbPattern { get; set; }

        public string CommLogsBasePath
        {
            get
            {
                // Reads canLogsBasePath, while the XML element still takes the property name
                // CommLogsBasePath.
                return !UseFullPaths ? canLogsBasePath : GetFullPath(canLogsBasePath);
            }
            set
            {
                canLogsBasePath = value;
            }
        }
        public string CommLogFilePattern { get; set; }

        public string ActionLogsBasePath
        {
            get
            {
                return !UseFullPaths ? actionLogsBasePath : GetFullPath(actionLogsBasePath);
            }
            set
            {
                actionLogsBasePath = value;
            }
        }
        public string ActionLogsFilesBasePath
        {
            get
            {
                return !UseFullPaths ? actionLogsFileBasePath : GetFullPath(actionLogsFileBasePath);
            }
            set
            {
                actionLogsFileBasePath = value;
            }
        }

        public string ActionLogFilePattern { get; set; }

        public string SysLogsBasePath
        {
            get
            {
                return !UseFullPaths ? sysLogsBasePath : GetFullPath(sysLogsBasePath);
            }
            set
            {
                sysLogsBasePath = value;
            }
        }
        /// <summary>
        /// DbErrorLogFile is a plain property, returned as stored whatever UseFullPaths says.
        /// </summary>
        public string DbErrorLogFile { get; set; }
        public string ToolsPath
        {
            get
            {
                return !UseFullPaths ? toolsPath : GetFullPath(toolsPath);
            }
            set
            {
                toolsPath = value;
            }
        }
        public string RendanorReportingPath
        {
            get
            {
                // With the empty default, GetFullPath returns the empty string unchanged, so this
                // reads back empty even with full paths on.
                return !UseFullPaths ? rendanorReportingPath : GetFullPath(rendanorReportingPath);
            }
            set
            {
                rendanorReportingPath = value;
            }
        }

        public string LttReportingStatusFile
        {
            get
            {
                return !UseFullPaths ? lttReportingStatusFile : GetFullPath(lttReportingStatusFile);
            }
            set
            {
                lttReportingStatusFile = value;
            }
        }
        public string LttReportingOverviewFile
        {
            get
            {
                return !UseFullPaths ? lttReportingOverviewFile : GetFullPath(lttReportingOverviewFile);
            }
            set
            {
                lttReportingOverviewFile = value;
            }
        }

        /// <summary>
        /// Null and empty inputs come back unchanged, so an unset path does not turn into the base
        /// folder. Rooted inputs such as C:\Data or \Data also come back as given, and only
        /// relative ones are combined with BasePath.
        /// </summary>
        private string GetFullPath(string relPath)
        {
            if (string.IsNullOrEmpty(relPath))
            {
                return relPath;
            }
            if (Path.IsPathRooted(relPath))
            {
                return relPath;
            }

            // Path.GetFullPath normalizes the combined path: BasePath C:\LTT\bin with ..\Tools\
            // gives C:\LTT\Tools\, keeping the trailing separator.
            return Path.GetFullPath(Path.Combine(BasePath, relPath));
        }

        /// <summary>
        /// Not serialized and not set by the constructor, so it is false after loading until a
        /// caller turns it on. While false, every path getter returns the stored text.
        /// </summary>
        [XmlIgnore]
        public bool UseFullPaths { get; set; }
        #endregion
    }
}
