/*
 * Stores the locations of configuration files, result, log and tool folders, and the name patterns
 * for generated files, with relative defaults. Each path property keeps the raw value in a backing
 * field, and its getter resolves it against BasePath through GetFullPath only while UseFullPaths
 * is true. Both BasePath and UseFullPaths are read on every get, so changing either changes all
 * later results without setting the paths again. Pattern and separator properties are returned
 * exactly as stored, with placeholders such as {PID}, {SEP} and {DUT} left for other code to fill
 * in.
 */
using System.IO;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class LttMainConfigPaths
    {
        /// <summary>
        /// Defaults go through the property setters, so the backing fields hold these relative
        /// strings until XML or code overwrites them.
        /// </summary>
        public LttMainConfigPaths()
        {
            BasePath = string.Empty;
            HelpFile = "..\\..\\77_LTT_Documentation\\LTT User Manual.chm";
            MesSyConfigFile = "ltt_messy_config.xml";
            ModuleConfigFile = "ltt_module_config.xml";
            TestConfigFile = "ltt_test_config.xml";
            DataRecordingConfigFile = "ltt_recording_config.xml";
            HistoryConfigFile = "ltt_history_config.xml";
            MeasurementAttributeConfigFile = "ltt_dynamic_measurement_attribute_config.xml";
            SysLogsBasePath = "..\\..\\40_LTT_Sys_Logs";

            ToolsPath = "..\\..\\66_LTT_Tools\\";
            DbErrorLogFile = string.Empty;
            RendanorReportingPath = string.Empty;

            PathItemSeparator = "__";
            DBItemSeparator = "@";
            HistoryBasePath = "..\\..\\10_LTT_Results\\";
            // This base path contains placeholders of its own. GetFullPath resolves it with the
            // braces still in place, so the result is absolute but still needs the placeholders
            // substituted.
            HistoryFilesBasePath = "..\\..\\10_LTT_Results\\{PID}{SEP}{OID} (LTT results)\\{DUTTYPE}\\{DUT}\\";
            HistoryFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
            ErrorOverviewBasePath = "..\\..\\10_LTT_Results\\{PID}{SEP}{OID} (LTT results)\\";
            GlobalErrorOverviewFilePattern = "global-error-overview{SEP}{PID}{SEP}{OID}{SEP}{DATE}{SEP}{TIME}.csv";
            TemporaryErrorOverviewFilePattern = "temporary-error-overview{SEP}{PID}{SEP}{OID}{SEP}{DATE}{SEP}{TIME}.csv";
            GlobalErrorOverviewFinalFilePattern = "global-error-overview{PID}{SEP}{OID}{SEP}final.csv";
            TemporaryErrorOverviewFinalFilePattern = "temporary-error-overview{PID}{SEP}{OID}{SEP}final.csv";
            LimitFilesBasePath = "..\\LTT Limit Files\\";
            LimitFilePattern = "limits_for_{DUTTYPE}.xml";
            DataLogsBasePath = "..\\..\\20_LTT_Data_Logs\\";
            DataLogFilePattern = "{PID}{SEP}{OID} (Data logs)\\{DUTTYPE}\\{DUT}\\{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}Data.csv";
            DataLogDbPattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}";
            CommLogsBasePath = "..\\..\\30_LTT_Comm_Logs\\";
            CommLogFilePattern = "{PID}{SEP}{OID}{SEP}{DUTTYPE}{SEP}{DUT}{SEP}CAN_Data.asc";
            ActionLogsBasePath = "..\\..\\60_LTT_Action_Logs\\";
            ActionLogsFilesBasePath = "..\\..\\60_LTT_Action_Logs\\{PID}{SEP}{OID} (Action logs)\\";
            ActionLogFilePattern = "{PID}{SEP}{OID}{SEP}ActionLog.csv";

            LttReportingStatusFile = "..\\..\\40_LTT_Sys_Logs\\Reporting\\reporting_Testplace-status.xml";
            LttReportingOverviewFile = "..\\..\\40_LTT_Sys_Logs\\Reporting\\reporting_Testplace-error-overview.csv";

            // The property is XmlIgnore, so this default is never replaced from XML and stays in
            // force unless code sets it.
            LttStationGlobalsIniFile = "..\\..\\50_LTT_SW\\LTT TS\\config\\StationGlobals.ini";
        }

        private string helpFile = string.Empty;

        /// <summary>
        /// Public fields backing properties are marked XmlIgnore so XmlSerializer writes each value
        /// once, under the property name, and not a second time under the field name.
        /// </summary>
        [XmlIgnore]
        public string MesSyConfigFileName = string.Empty;

        [XmlIgnore]
        public string ModuleConfigFileName = string.Empty;

        private string testConfigFile = string.Empty;

        [XmlIgnore]
        public string DataRecordingConfigFileName = string.Empty;

        private string headerConfigFile = string.Empty;

        [XmlIgnore]
        public string HistoryConfigFileName = string.Empty;

        private string historyBasePath = string.Empty;
        private string historyFilesBasePath = string.Empty;

        private string errorOverviewBasePath = string.Empty;

        private string limitFilesBasePath = string.Empty;

        private string dataLogsBasePath = string.Empty;

        private string canLogsBasePath = string.Empty;

        private string actionLogsBasePath = string.Empty;
        private string actionLogsFileBasePath = string.Empty;

        private string sysLogsBasePath = string.Empty;

        private string toolsPath = string.Empty;

        private string rendanorReportingPath = string.Empty;

        private string lttReportingStatusFile = string.Empty;
        private string lttReportingOverviewFile = string.Empty;

        private string lttStationGlobalsIniFile;

        /// <summary>
        /// A bare file name kept apart from the LttStationGlobalsIniFile property; that property's
        /// getter never reads it.
        /// </summary>
        [XmlIgnore]
        public string LttStationGlobalsIniFileName = "StationGlobals.ini";


        /// <summary>
        /// Null or empty input comes back unchanged, as does a rooted path. Anything else is
        /// combined with BasePath and normalized. Example: with BasePath "C:\LTT\bin\app",
        /// "..\..\30_LTT_Comm_Logs\" becomes "C:\LTT\30_LTT_Comm_Logs\". With an empty BasePath the
        /// result is relative to the process working directory, and a null BasePath makes
        /// Path.Combine throw.
        /// </summary>
        private string GetFullPath(string relPath)
        {
            if (string.IsNullOrEmpty(relPath))
                return relPath;

            if (Path.IsPathRooted(relPath))
                return relPath;

            return Path.GetFullPath(Path.Combine(BasePath, relPath));
        }

        /// <summary>
        /// Serialized to XML, unlike UseFullPaths, so a loaded configuration carries its base but
        /// still returns raw values until UseFullPaths is turned on.
        /// </summary>
        public string BasePath { get; set; }

        public string HelpFile
        {
            get { return  UseFullPaths ? GetFullPath(helpFile) : helpFile; }
            set { helpFile = value; }
        }

        public string MesSyConfigFile
        {
            get { return UseFullPaths ? GetFullPath(MesSyConfigFileName) : MesSyConfigFileName; }
            set { MesSyConfigFileName = value; }
        }

        public string ModuleConfigFile
        {
            get { return UseFullPaths ? GetFullPath(ModuleConfigFileName) : ModuleConfigFileName; }
            set { ModuleConfigFileName = value; }
        }

        public string TestConfigFile
        {
            get { return UseFullPaths ? GetFullPath(testConfigFile) : testConfigFile; }
            set { testConfigFile = value; }
        }

        public string DataRecordingConfigFile
        {
            get { return UseFullPaths ? GetFullPath(DataRecordingConfigFileName) : DataRecordingConfigFileName; }
            set { DataRecordingConfigFileName = value; }
        }

        /// <summary>
        /// The inequality check gives the same result as a plain assignment; either way the field
        /// ends up equal to value.
        /// </summary>
        public string MeasurementAttributeConfigFile
        {
            get { return UseFullPaths ? GetFullPath(headerConfigFile) : headerConfigFile; }
            
            set
            {
                if (headerConfigFile != value)
                    headerConfigFile = value;
            }
        }

        /// <summary>
        /// Separators are plain text and are never path-resolved.
        /// </summary>
        public string PathItemSeparator { get; set; }
        public string DBItemSeparator { get; set; }

        public string HistoryConfigFile
        {
            get { return UseFullPaths ? GetFullPath(HistoryConfigFileName) : HistoryConfigFileName; }
            set { HistoryConfigFileName = value; }
        }

        public string HistoryBasePath
        {
            get { return UseFullPaths ? GetFullPath(historyBasePath) : historyBasePath; }
            set { historyBasePath = value; }
        }
        public string HistoryFilesBasePath
        {
            get { return UseFullPaths ? GetFullPath(historyFilesBasePath) : historyFilesBasePath; }
            set { historyFilesBasePath = value; }
        }
        /// <summary>
        /// Patterns are returned verbatim in both modes, because they are file names or sub-paths
        /// to be appended to a base path after substitution.
        /// </summary>
        public string HistoryFilePattern { get; set; }

        public string ErrorOverviewBasePath
        {
            get { return UseFullPaths ? GetFullPath(errorOverviewBasePath) : errorOverviewBasePath; }
            set { errorOverviewBasePath = value; }
        }
        public string GlobalErrorOverviewFilePattern { get; set; }
        public string TemporaryErrorOverviewFilePattern { get; set; }
        public string GlobalErrorOverviewFinalFilePattern { get; set; }
        public string TemporaryErrorOverviewFinalFilePattern { get; set; }

        public string LimitFilesBasePath
        {
            get { return UseFullPaths ? GetFullPath(limitFilesBasePath) : limitFilesBasePath; }
            set { limitFilesBasePath = value; }
        }
        public string LimitFilePattern { get; set; }

        public string DataLogsBasePath
        {
            get { return UseFullPaths ? GetFullPath(dataLogsBasePath) : dataLogsBasePath; }
            set { dataLogsBasePath = value; }
        }
        public string DataLogFilePattern { get; set; }
        public string DataLogDbPattern { get; set; }

        public string CommLogsBasePath
        {
            get { return UseFullPaths ? GetFullPath(canLogsBasePath) : canLogsBasePath; }
            set { canLogsBasePath = value; }
        }
        public string CommLogFilePattern { get; set; }

        public string ActionLogsBasePath
        {
            get { return UseFullPaths ? GetFullPath(actionLogsBasePath) : actionLogsBasePath; }
            set { actionLogsBasePath = value; }
        }
        public string ActionLogsFilesBasePath
        {
            get { return UseFullPaths ? GetFullPath(actionLogsFileBasePath) : actionLogsFileBasePath; }
            set { actionLogsFileBasePath = value; }
        }
        public string ActionLogFilePattern { get; set; }

        public string SysLogsBasePath
        {
            get { return UseFullPaths ? GetFullPath(sysLogsBasePath) : sysLogsBasePath; }
            set { sysLogsBasePath = value; }
        }
        public string DbErrorLogFile { get; set; }

        public string ToolsPath
        {
            get { return UseFullPaths ? GetFullPath(toolsPath) : toolsPath; }
            set { toolsPath = value; }
        }

        public string RendanorReportingPath
        {
            get { return UseFullPaths ? GetFullPath(rendanorReportingPath) : rendanorReportingPath; }
            set { rendanorReportingPath = value; }
        }

        public string LttReportingStatusFile
        {
            get { return UseFullPaths ? GetFullPath(lttReportingStatusFile) : lttReportingStatusFile; }
            set { lttReportingStatusFile = value; }
        }
        public string LttReportingOverviewFile
        {
            get { return UseFullPaths ? GetFullPath(lttReportingOverviewFile) : lttReportingOverviewFile; }
            set { lttReportingOverviewFile = value; }
        }

        /// <summary>
        /// Neither read from nor written to XML, so the constructor default is what the getter
        /// resolves.
        /// </summary>
        [XmlIgnore]
        public string LttStationGlobalsIniFile
        {
            get { return UseFullPaths ? GetFullPath(lttStationGlobalsIniFile) : lttStationGlobalsIniFile; }
            set { lttStationGlobalsIniFile = value; }
        }

        /// <summary>
        /// Not serialized, so it is false after construction or deserialization, and every path
        /// getter returns the raw stored value until a caller sets it.
        /// </summary>
        [XmlIgnore]
        public bool UseFullPaths { get; set; }
    }
}
