/*
 * Holds the main program settings as eight grouped objects (flags, program, GUI, paths, database,
 * scanner, FTP, misc), and the default constructor creates all of them so none is null afterwards.
 * The second constructor builds this grouped layout from a flat legacy object: it runs the default
 * constructor first, then assigns each legacy value to the matching group property. Update
 * compares the stored version string with the running version. When the stored one is older, it
 * resets a fixed set of path templates for configs from before 1.6.0, stamps the current version
 * and returns true so the caller knows to save. UseFullPaths forwards to Paths and is kept out of
 * the XML.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using RENDANOR.Common.Utility;

namespace RENDANOR.LTT.Config
{
    public class LttMainConfig
    {
        /// <summary>
        /// Two-letter language codes exposed as constants; nothing in this class compares
        /// GuiSettings.Language against them.
        /// </summary>
        public const string LANG_DE = "de";
        public const string LANG_EN = "en";

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. Because every group is
        /// created here, a group missing from a loaded XML file keeps these freshly built defaults
        /// instead of being null.
        /// </summary>
        public LttMainConfig()
        {
            Flags = new LttMainConfigFlags();
            LttSettings = new LttMainConfigLttSettings();
            GuiSettings = new LttMainConfigGuiSettings();
            Paths = new LttMainConfigPaths();
            DbSettings = new LttMainConfigDatabaseSettings();
            ScannerSettings = new LttMainConfigScannerSettings();
            FtpSettings = new LttMainConfigFtpSettings();
            MiscSettings = new LttMainConfigMiscSettings();
        }

        /// <summary>
        /// The chained this() must run first: without it every group property below would still be
        /// null and the first assignment would throw a NullReferenceException. A null oldConfig
        /// throws at the first read.
        /// </summary>
        public LttMainConfig(LttMainConfigLegacy oldConfig) : this()
        {
            Flags.AutoLoadTestplan = oldConfig.AutoLoadTestplan;
            Flags.TestSequenceFile = oldConfig.TestSequenceFile;
            Flags.AutoStartTestplan = oldConfig.AutoStartTestplan;
            Flags.ShowErrorStatusColors = oldConfig.ShowErrorStatusColors;
            Flags.AutoSaveOverview = oldConfig.AutoSaveOverview;
            Flags.AutoSaveOverviewCoolDownTime = oldConfig.AutoSaveOverviewCoolDownTime;
            Flags.UseBatchPerGroup = oldConfig.UseBatchPerGroup;
            Flags.SpecialMode = oldConfig.SpecialMode;
            Flags.StationRuntimeControlledByTestplan = oldConfig.StationRuntimeControlledByTestplan;
            Flags.DeleteUnusedDutErrors = oldConfig.DeleteUnusedDutErrors;
            Flags.AllowDuplicateExternalErrorNumbers = oldConfig.AllowDuplicateExternalErrorNumbers;

            // This string is parsed later by Update with new Version, so a migrated value that is
            // not a valid version (for example empty or "abc") makes Update throw.
            LttSettings.Version = oldConfig.Version;
            LttSettings.ProjectName = oldConfig.ProjectName;
            LttSettings.LttNumber = oldConfig.LttNumber;
            LttSettings.MessyVersion = oldConfig.MessyVersion;

            GuiSettings.TestStationDisplayWidth = oldConfig.TestStationDisplayWidth;
            GuiSettings.Language = oldConfig.Language;
            GuiSettings.Skin = oldConfig.Skin;

            // Only the fields listed here are carried over. Any Paths property not assigned keeps
            // whatever the group's own constructor set.
            Paths.BasePath= oldConfig.BasePath;
            Paths.HelpFile = oldConfig.HelpFile;
            Paths.MesSyConfigFile = oldConfig.MesSyConfigFile;
            Paths.ModuleConfigFile = oldConfig.ModuleConfigFile;
            Paths.TestConfigFile = oldConfig.TestConfigFile;
            Paths.DataRecordingConfigFile = oldConfig.DataRecordingConfigFile;
            Paths.HistoryConfigFile = oldConfig.HistoryConfigFile;
            Paths.SysLogsBasePath = oldConfig.SysLogsBasePath;
            Paths.ToolsPath = oldConfig.ToolsPath;
            Paths.DbErrorLogFile = oldConfig.DbErrorLogFile;
            Paths.RendanorReportingPath = oldConfig.RendanorReportingPath;
            Paths.PathItemSeparator = oldConfig.PathItemSeparator;
            Paths.DBItemSeparator = oldConfig.DBItemSeparator;
            Paths.HistoryBasePath = oldConfig.HistoryBasePath;
            Paths.HistoryFilesBasePath = oldConfig.HistoryFilesBasePath;
            Paths.HistoryFilePattern= oldConfig.HistoryFilePattern;
            Paths.ErrorOverviewBasePath= oldConfig.ErrorOverviewBasePath;
            Paths.LimitFilesBasePath= oldConfig.LimitFilesBasePath;
            Paths.LimitFilePattern= oldConfig.LimitFilePattern;
            Paths.DataLogsBasePath= oldConfig.DataLogsBasePath;
            Paths.DataLogFilePattern= oldConfig.DataLogFilePattern;
            Paths.DataLogDbPattern = oldConfig.DataLogDbPattern;
            Paths.CommLogsBasePath= oldConfig.CommLogsBasePath;
            Paths.CommLogFilePattern= oldConfig.CommLogFilePattern;
            Paths.ActionLogsBasePath= oldConfig.ActionLogsBasePath;
            Paths.ActionLogsFilesBasePath= oldConfig.ActionLogsFilesBasePath;
            Paths.ActionLogFilePattern= oldConfig.ActionLogFilePattern;
            Paths.LttReportingStatusFile = oldConfig.LttReportingStatusFile;
            Paths.LttReportingOverviewFile = oldConfig.LttReportingOverviewFile;

            // Connection values for the configuration database move into DbSettings unchanged,
            // including the password field.
            DbSettings.ConfigDbServer = oldConfig.ConfigDbServer;
            DbSettings.ConfigDbName = oldConfig.ConfigDbName;
            DbSettings.ConfigDbUser = oldConfig.ConfigDbUser;
            DbSettings.ConfigDbPass = oldConfig.ConfigDbPass;
            DbSettings.ConfigHostName = oldConfig.ConfigHostName;

            ScannerSettings.HasScanner = oldConfig.HasScanner;
            ScannerSettings.ScannerStationPrefix = oldConfig.ScannerStationPrefix;
            ScannerSettings.ScannerCablePrefix = oldConfig.ScannerCablePrefix;
            ScannerSettings.ScannerDutPrefix = oldConfig.ScannerDutPrefix;
            ScannerSettings.ScannerMaxChars = oldConfig.ScannerMaxChars;

            FtpSettings.FtpSettingsHostname = oldConfig.FtpSettingsHostname;
            FtpSettings.FtpSettingsUsername = oldConfig.FtpSettingsUsername;
            FtpSettings.FtpSettingsPassword = oldConfig.FtpSettingsPassword;
            FtpSettings.FtpSettingsPath = oldConfig.FtpSettingsPath;

            // The misc group receives only this one legacy value.
            MiscSettings.MemWatchInvervall = oldConfig.MemWatchInvervall;
        }

        /// <summary>
        /// Returns true only when the stored version is older than currentVersion, meaning the
        /// object was changed and should be written back. Example: stored "1.5.3" with current
        /// 1.7.0 runs the 1.6.0 reset, stores "1.7.0" and returns true. Stored "1.7.0" with current
        /// 1.7.0 returns false and changes nothing.
        /// </summary>
        public bool Update(Version currentVersion)
        {
            var doSave = false;
            // new Version throws if LttSettings.Version is null or not in
            // major.minor[.build[.revision]] form, so a damaged version string stops the whole
            // update.
            var configVersion = new Version(LttSettings.Version);
            if (configVersion < currentVersion)
            {
                // For configs older than 1.6.0, these path fields are overwritten unconditionally,
                // and any custom values are lost. The separator is set to "__" in the same step as
                // the templates that use the {SEP} placeholder, so the two stay consistent.
                if (configVersion < new Version("1.6.0"))
                {
                    Paths.PathItemSeparator = "__";
                    Paths.HistoryBasePath = "..\\..\\10_LTT_Results\\";
                    Paths.HistoryFilesBasePath = "..\\..\\10_LTT_Results\\{PID}{SEP}{OID} (LTT results)\\{DUTTYPE}\\{DUT}\\";
                    Paths.HistoryFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
                    Paths.ErrorOverviewBasePath = "..\\..\\10_LTT_Results\\{PID}{SEP}{OID} (LTT results)\\";
                    Paths.LimitFilesBasePath = "..\\LTT Limit Files\\";
                    Paths.LimitFilePattern = "limits_for_{DUTTYPE}.xml";
                    Paths.DataLogsBasePath = "..\\..\\20_LTT_Data_Logs\\";
                    Paths.DataLogFilePattern = "{PID}{SEP}{OID} (Data logs)\\{DUTTYPE}\\{DUT}\\{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv";
                    Paths.CommLogsBasePath = "..\\..\\30_LTT_Comm_Logs\\";
                    Paths.CommLogFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}CAN_Data.asc";
                    Paths.ActionLogsFilesBasePath = "..\\..\\45_LTT_Action_Logs\\{PID}{SEP}{OID} (Action logs)\\";
                    Paths.ActionLogFilePattern = "{PID}{SEP}{OID}{SEP}ActionLog.csv";
                    Paths.ActionLogsBasePath = "..\\..\\45_LTT_Action_Logs\\";
                }

                LttSettings.Version = currentVersion.ToString(3);
                doSave = true;
            }
            return doSave;
        }

        public LttMainConfigFlags Flags { get; set; }
        public LttMainConfigLttSettings LttSettings { get; set; }
        public LttMainConfigGuiSettings GuiSettings { get; set; }
        public LttMainConfigPaths Paths { get; set; }
        public LttMainConfigDatabaseSettings DbSettings { get; set; }
        public LttMainConfigScannerSettings ScannerSettings { get; set; }
        public LttMainConfigFtpSettings FtpSettings { get; set; }
        public LttMainConfigMiscSettings MiscSettings { get; set; }

        /// <summary>
        /// XmlIgnore keeps the value from being written twice: it is stored only through Paths.
        /// Reading or setting it throws if Paths has been set to null.
        /// </summary>
        [XmlIgnore] public bool UseFullPaths { get => Paths.UseFullPaths; set => Paths.UseFullPaths = value; }
    }    
}
