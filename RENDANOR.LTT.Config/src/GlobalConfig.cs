/*
 * Finds the application's folders from the location of the running assembly, reads and writes the
 * XML configuration files that the main config points to, and runs mysqldump or mysql through
 * CMD.exe to export or import the configuration database. The static constructor sets ExePath,
 * ConfigPath (which also sets MainConfigFile) and ToolsPath. LoadMainConfig must run next, because
 * most loaders, the update step and the database commands read paths and names from MainConfig.
 * The XML files go through the generic Load and Save pair built on XmlSerializer, and Save
 * serializes writers through one lock. Database commands return null on success and the error
 * output text otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using RENDANOR.Common;

namespace RENDANOR.LTT.Config
{
    public static class GlobalConfig
    {
        /// <summary>
        /// These folder and file names are joined onto the paths set in the static constructor: the
        /// config folder sits beside the executable's folder, and the tools folder sits one level
        /// higher.
        /// </summary>
        public const string LTT_CONFIG_FOLDER_NAME = "LTT Config";
        public const string LTT_TOOLS_FOLDER_NAME = "66_LTT_Tools";
        public const string LTT_F11_ITEMS_FOLDER_NAME = "F11Items";
        public const string LTT_MAIN_CONFIG = "ltt_main_config.xml";

        /// <summary>
        /// Set from the executing assembly's version in the static constructor, and null if that
        /// step throws first. It is the target version passed to each Update call in
        /// DoConfigurationUpdate.
        /// </summary>
        public static Version AppVersion;
        /// <summary>
        /// This default is replaced in LoadMainConfig by ConfigDbName, the host and the project
        /// name joined with underscores. The export and import commands pass it to mysqldump and
        /// mysql.
        /// </summary>
        public static string DbName = "LttConfig";

        /// <summary>
        /// Shared by every Save call so that two threads never write XML at the same moment; Load
        /// takes no lock.
        /// </summary>
        private static object writeLock = new object();

        #region Initialize

        /// <summary>
        /// Runs once before the first use of GlobalConfig. For an assembly in C:\App\bin, ExePath
        /// is C:\App\bin, ConfigPath is C:\App\LTT Config and ToolsPath is C:\66_LTT_Tools.
        /// </summary>
        static GlobalConfig()
        {
            // Any exception here is absorbed, leaving the later values unset. ExePath must be
            // assigned first because both folder paths are derived from it.
            try
            {
                ExePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                ConfigPath = Path.Combine(Directory.GetParent(ExePath).FullName, LTT_CONFIG_FOLDER_NAME);
                // When there is no grandparent folder, the null-conditional chain passes null to
                // Path.Combine, which throws ArgumentNullException; the catch absorbs it, and
                // AppVersion then stays unset.
                ToolsPath = Path.Combine(new DirectoryInfo(ExePath)?.Parent?.Parent?.FullName, LTT_TOOLS_FOLDER_NAME);
                AppVersion = Assembly.GetExecutingAssembly().GetName().Version;
            }
            catch
            {
            }

            // The F11Items subfolder is created only when the config folder already exists, so a
            // missing config folder is not created here.
            if (Directory.Exists(ConfigPath) && !Directory.Exists(Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME))) Directory.CreateDirectory(Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME));
        }

        /// <summary>
        /// Brings the main, modules and history configs up to AppVersion, and saves each file only
        /// when its Update call reports a change. MainConfig must already be loaded.
        /// currentConfigVersion is the version that was stored in the main file before its own
        /// update. Loading the modules and history files can itself create and save default files.
        /// </summary>
        public static void DoConfigurationUpdate(Version currentConfigVersion)
        {
            if (MainConfig.Update(AppVersion))
            {
                SaveMainConfig();
            }

            var modulesConfig = LoadModulesConfig();
            if (modulesConfig.Update(currentConfigVersion, AppVersion))
            {
                Save(MainConfig.Paths.ModuleConfigFile, modulesConfig);
            }

            var historyConfig = LoadHistoryConfig();
            if (historyConfig.Update(currentConfigVersion, AppVersion))
            {
                Save(MainConfig.Paths.HistoryConfigFile, historyConfig);
            }
        }

        #endregion

        #region Config File Paths

        /// <summary>
        /// Path where LTT application is located
        /// </summary>
        public static string ExePath { get; set; }

        /// <summary>
        /// Path where tools for LTT are located
        /// </summary>
        public static string ToolsPath { get; set; }

        /// <summary>
        /// Path where configuration files are located
        /// </summary>
        private static string configPath = null;

        /// <summary>
        /// Assigning a folder also recomputes MainConfigFile, so the main file path moves with it.
        /// Path.Combine throws on a null value.
        /// </summary>
        public static string ConfigPath
        {
            get { return configPath; }
            set
            {
                configPath = value;
                MainConfigFile = Path.Combine(configPath, LTT_MAIN_CONFIG);
            }
        }

        /// <summary>
        /// Path where main configuration file is located
        /// <remarks>
        /// File name: XML format e.g. ltt_main_config.xml
        /// </remarks>
        /// </summary>
        public static string MainConfigFile { get; set; }

        /// <summary>
        /// The backup copy is kept in a backup subfolder under ExePath, apart from ConfigPath.
        /// </summary>
        public static string MainConfigBackupFile => Path.Combine(ExePath, "backup", MainConfigFileName);
        public static string MainConfigFileName => LTT_MAIN_CONFIG;

        public static string RestoreAfterPowerFailDataPath => Path.Combine(ConfigPath, "RestoreAfterPowerFailData.csv");

        /// <summary>
        /// The F11 list paths read the backing field directly, which holds the same value as
        /// ConfigPath.
        /// </summary>
        public static string F11ProjectIdsPath => Path.Combine(configPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_project_ids.csv");

        public static string F11TestOrderIdsPath => Path.Combine(configPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_test_order_ids.csv");

        public static string F11CableIdsPath => Path.Combine(configPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_cable_ids.csv");

        public static string F11TempChamberIdsPath => Path.Combine(configPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_temp_chamber_ids.csv");

        /// <summary>
        /// The test stand folder is a sibling of the config folder: C:\App\LTT Config gives
        /// C:\App\LTT TS.
        /// </summary>
        public static string TestStandBasePath => Path.Combine(Path.GetDirectoryName(ConfigPath), "LTT TS");

        public static string LogConfigPath => Path.Combine(ConfigPath, "log.config");

        #endregion

        /// <summary>
        /// Set by LoadMainConfig. The other loaders, DoConfigurationUpdate, SaveMainConfig and the
        /// database commands dereference it, so it has to be loaded before any of them runs.
        /// </summary>
        public static LttMainConfig MainConfig { get; set; }

        public static LttModulesConfig ModulesConfig { get; set; }

        #region Load configuration

        /// <summary>
        /// Reads the main XML file in either the current or the legacy schema, then sets BasePath
        /// to the real config folder, defaults a missing version to 1.0.0, runs the update chain if
        /// asked, and derives DbName. A plain text search for an LttSettings element picks the
        /// schema: a file without one is read as LttMainConfigLegacy and converted, and with
        /// doUpdate it is rewritten in the new form. A missing file throws from File.ReadAllText.
        /// </summary>
        public static LttMainConfig LoadMainConfig(bool doUpdate = false)
        {
            if(File.ReadAllText(MainConfigFile).Contains("<LttSettings>"))
                MainConfig = Load<LttMainConfig>(MainConfigFile);
            else
            {
                MainConfig = new LttMainConfig(Load<LttMainConfigLegacy>(MainConfigFile));
                //this is here to migrate pre 2.5.31 configuration files
                if (doUpdate) GlobalConfig.Save(MainConfigFile, MainConfig);
                
            }
           

            //backward compatible for MainConfig file
            if (MainConfig.Paths.BasePath != ConfigPath)
            {
                // The stored base path is overwritten with the folder the file was actually loaded
                // from.
                MainConfig.Paths.BasePath = ConfigPath;
            }

            if (string.IsNullOrEmpty(MainConfig.LttSettings.Version))
            {
                // ToString(3) gives "1.0.0", which the Version constructor in the update step
                // parses.
                MainConfig.LttSettings.Version = new Version(1, 0, 0).ToString(3);
            }

            if (doUpdate)
            {
                // The version passed is the one stored in the file, so each Update can migrate
                // from it up to AppVersion.
                DoConfigurationUpdate(new Version(MainConfig.LttSettings.Version));
            }
            // SaveMainConfig switches this flag off only for the duration of a write.
            MainConfig.UseFullPaths = true;
            // Example: ConfigDbName "LttConfig", an empty host on machine PC1 and project P give
            // "LttConfig_PC1_P". Only an empty host string falls back to the machine name.
            DbName = MainConfig.DbSettings.ConfigDbName + "_" + (MainConfig.DbSettings.ConfigHostName.Equals(string.Empty) ? Environment.MachineName : MainConfig.DbSettings.ConfigHostName) + "_" + MainConfig.LttSettings.ProjectName;
            return MainConfig;
        }

        /// <summary>
        /// The flag is cleared for the write, so the file is serialized in its non-full-path form,
        /// and it is set again afterwards for in-memory use.
        /// </summary>
        public static void SaveMainConfig()
        {
            MainConfig.UseFullPaths = false;
            GlobalConfig.Save(MainConfigFile, MainConfig);
            MainConfig.UseFullPaths = true;
        }

        /// <summary>
        /// Copies the main file to the backup location, creating the folder when needed and
        /// overwriting an older backup. Any failure is ignored and nothing is reported.
        /// </summary>
        public static void BackupMainConfig()
        {
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(MainConfigBackupFile))) Directory.CreateDirectory(Path.GetDirectoryName(MainConfigBackupFile));
                File.Copy(MainConfigFile, MainConfigBackupFile, true);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites the main file with the backup and returns whether the copy succeeded. It does
        /// not reload MainConfig, so LoadMainConfig has to be called afterwards to see the restored
        /// values.
        /// </summary>
        public static bool RestoreMainConfig()
        {
            if (!File.Exists(MainConfigBackupFile))
                return false;

            try
            {
                File.Copy(MainConfigBackupFile, MainConfigFile, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the history column file. It converts the file from the legacy column layout when
        /// any column loads with an INVALID ID, creates the defaults when the list is empty, and
        /// otherwise runs CheckValid. The converted and the default forms are both written back to
        /// the same file.
        /// </summary>
        public static LttHistoryColumnConfig LoadHistoryConfig()
        {
            LttHistoryColumnConfig historyConfig = null;

            historyConfig = Load<LttHistoryColumnConfig>(MainConfig.Paths.HistoryConfigFile);

            // INVALID IDs after a normal load are taken as the mark of the legacy layout, so the
            // same file is read again with the legacy types and copied column by column.
            if (historyConfig.ColumnDefinitions.Any(x => x.ID == HistoryColumnID.INVALID))
            {
                LttHistoryColumnConfigLegacy historyConfigLegacy = Load<LttHistoryColumnConfigLegacy>(MainConfig.Paths.HistoryConfigFile);
                historyConfig = new LttHistoryColumnConfig();
                foreach (OldHistoryColumnDefinition column in historyConfigLegacy.ColumnDefinitions)
                {
                    historyConfig.ColumnDefinitions.Add(new HistoryColumnDefinition()
                    {
                        ColumnName = column.ColumnName,
                        ID = column.ID,
                        Alignment = column.Alignment,
                        Format = column.Format,
                        ShowInStationPanel = column.ShowInStationPanel
                    });
                }
                Save(MainConfig.Paths.HistoryConfigFile, historyConfig);
            }

            // A legacy file that converts to no columns also reaches this default branch.
            if (historyConfig.ColumnDefinitions.Count == 0)
            {
                historyConfig.CreateDefaultConfiguration();
                Save(MainConfig.Paths.HistoryConfigFile, historyConfig);
            }
            else
            {
                historyConfig.CheckValid();
            }

            return historyConfig;
        }

        /// <summary>
        /// An empty module list, which also covers a file Load has just created, is replaced with
        /// the default modules and saved.
        /// </summary>
        public static LttModulesConfig LoadModulesConfig()
        {
            var modulesConfig = Load<LttModulesConfig>(MainConfig.Paths.ModuleConfigFile);

            // backward compatibility
            if (modulesConfig.Modules.Count == 0)
            {
                modulesConfig.CreateDefaultConfiguration();
                Save(MainConfig.Paths.ModuleConfigFile, modulesConfig);
            }

            return modulesConfig;
        }

        public static LttLimitConfig LoadLimitConfig(string path)
        {
            // A missing path yields a new empty LttLimitConfig, which Load also writes to disk.
            return Load<LttLimitConfig>(path);
        }

        public static LttDataRecordingConfig LoadDataRecordingConfig()
        {
            var dataRecordingConfig = Load<LttDataRecordingConfig>(MainConfig.Paths.DataRecordingConfigFile);
            // Update runs on every load, but the updated object is not saved here.
            dataRecordingConfig.Update();
            return dataRecordingConfig;
        }

        public static LttTestConfig LoadTestConfig()
        {
            return Load<LttTestConfig>(MainConfig.Paths.TestConfigFile);
        }

        /// <summary>
        /// Picks the V2 or V1 type with a text test on the file before deserializing; both are
        /// returned through the shared IMesSyConfig interface.
        /// </summary>
        public static IMesSyConfig LoadMesSyConfig(string path = null)
        {
            path = path ?? MainConfig.Paths.MesSyConfigFile;
            // When the configured file is missing, the path is reset to the bare default name and
            // the main config is saved with it. The default file may still be missing, and then the
            // method returns null; so does a missing file that the caller names.
            if (path == MainConfig.Paths.MesSyConfigFile && !File.Exists(path))
            {
                MainConfig.Paths.MesSyConfigFile = "ltt_messy_config.xml";
                path = MainConfig.Paths.MesSyConfigFile;
                SaveMainConfig();
            }

            if (File.Exists(path))
            {
                if (IsMesSy2(path)) return Load<LttMesSyConfigV2>(path);
                return Load<LttMesSyConfigV1>(path);
            }

            return null;
        }
        /// <summary>
        /// The second line of the file decides the format: it counts as V2 when it contains the
        /// lowercase text "messy" anywhere (Contains is case-sensitive). Files shorter than two
        /// lines are treated as V1.
        /// </summary>
        private static bool IsMesSy2(string path)
        {
            string[] file = File.ReadAllLines(path);
            if (file.Length < 2) return false;
            return file[1].Contains(@"messy");
        }
        public static HeaderConfig.DynamicMeasurementAttributeConfig LoadDynamicMeasurementAttributeConfig()
        {
            // createIfNotExist is false, so a missing file yields null rather than a new file.
            return Load<HeaderConfig.DynamicMeasurementAttributeConfig>(MainConfig.Paths.MeasurementAttributeConfigFile, false);
        }

        #endregion

        #region Load & Save


        /// <summary>
        /// Deserializes path as T with XmlSerializer. A missing file gives null, or, with
        /// createIfNotExist, a new T that is first written to disk and then returned. Any read or
        /// parse error is rethrown as CustomException with the file name and the inner exception's
        /// message when there is one, since XmlSerializer wraps the real cause in an
        /// InvalidOperationException.
        /// </summary>
        public static T Load<T>(string path, bool createIfNotExist = true) where T : class, new()
        {
            T config = null;
            if (!File.Exists(path))
            {
                if (createIfNotExist)
                {
                    config = new T();
                    Save(path, config);
                }
                return config;
            }

            try
            {
                var x = new XmlSerializer(typeof(T));
                // FileShare.ReadWrite lets the file be opened for reading while another handle has
                // it open for writing, such as a Save in progress.
                using (var reader =
                    new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    config = x.Deserialize(reader) as T;
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message;
                if (ex.InnerException != null) errMsg = ex.InnerException.Message;
                throw new CustomException("Error loading configuration file '" + path + "'"
                    + Environment.NewLine + errMsg, ex, true);
            }

            return config;
        }

        /// <summary>
        /// Writes the XML form of conf to path under writeLock, creating the file if needed. The
        /// empty namespace mapping keeps XmlSerializer from adding the xsi and xsd declarations to
        /// the root element. With useUtfEncoding the writer uses Encoding.GetEncoding("utf-8"),
        /// which writes a byte order mark; the default StreamWriter writes UTF-8 without one.
        /// </summary>
        public static void Save<T>(string path, T conf, bool useUtfEncoding = false) where T : class
        {
            lock (writeLock)
            {
                var emptyNamepsaces = new XmlSerializerNamespaces();
                emptyNamepsaces.Add("", "");
                var x = new XmlSerializer(typeof(T));
                if (useUtfEncoding)
                {
                    // FileMode.Create truncates an existing file before the new content is
                    // written.
                    using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    {
                        using (var writer = new StreamWriter(file, Encoding.GetEncoding("utf-8")))
                        {
                            x.Serialize(writer, conf, emptyNamepsaces);
                            writer.Flush();
                            writer.Close();
                        }
                    }
                    return;
                }

                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (var writer = new StreamWriter(file))
                    {
                        x.Serialize(writer, conf, emptyNamepsaces);
                        writer.Flush();
                        writer.Close();
                    }
                }
            }
        }

        #endregion

        #region Database Export
        /// <summary>
        /// Uses {path} as a target for the export
        /// </summary>
        /// <param name="path"></param>
        public static string ExportConfiguration(string path)
        {
            // tables is null, so the whole DbName database is dumped.
            var extraArgs = new List<string>()
            {
                "--skip-comments",
                "--single-transaction"
            };

            return ExecuteCommand(CreateMysqlDump(DbName, path, null, extraArgs));
        }

        public static string ExecuteSqlScript(string path)
        {
            // The file at path is fed into mysql through CMD input redirection, so its statements
            // run against DbName.
            return ExecuteCommand(CreateMysqlCommandLine(DbName, path));
        }

        public static string ExportCreateTableAndData(string path, string[] tables)
        {
            // Dumps table definitions and rows for the listed tables; with an empty or null list
            // mysqldump dumps every table of DbName.
            return ExecuteCommand(CreateMysqlDumpCreateTableAndData(DbName, path, tables));
        }

        public static string ExportCreateTableNoData(string path, string[] tables)
        {
            // --no-data leaves out the INSERT statements, so only the table definitions are
            // written.
            var extraArgs = new List<string>()
            {
                "--skip-comments",
                "--single-transaction",
                "--no-data"
            };

            return ExecuteCommand(CreateMysqlDump(DbName, path, tables, extraArgs));
        }

        /// <summary>
        /// Dumps the structure of tablesStructure and the data of tablesData into two temporary
        /// files named after path with "EmptyDb" and "Transaction" appended, then joins them into
        /// path in that order. Only the file name part of the path is changed. For
        /// example C:\x\cfg.sql gives C:\x\cfgEmptyDb.sql.
        /// </summary>
        public static string ExportTransferConfiguration(string path, string[] tablesStructure, string[] tablesData)
        {
            string filename = Path.GetFileNameWithoutExtension(path);
            string emptySchemaPath = Path.Combine(Path.GetDirectoryName(path), filename + "EmptyDb" + Path.GetExtension(path));
            string transactionDataPath = Path.Combine(Path.GetDirectoryName(path), filename + "Transaction" + Path.GetExtension(path));

            string cmdFirstCommand = CreateMySqlDumpNoData(DbName, emptySchemaPath, tablesStructure);
            // With an empty tablesData this command is null, which ExecuteCommand treats as
            // success without running anything.
            string cmdSecondCommand = CreateMysqlDumpTableData(DbName, transactionDataPath, tablesData);

            // Each step stops at the first failing command and returns its error text; the
            // temporary files are then left in place.
            string result = ExecuteCommand(cmdFirstCommand);
            if (result != null) return result;
            result = ExecuteCommand(cmdSecondCommand);
            if (result != null) return result;

            // WriteFileContentTo skips a source that does not exist, so when no data dump was
            // made, path holds only the schema.
            JoinFilesInNewFile(emptySchemaPath, transactionDataPath, path);
            if (File.Exists(emptySchemaPath)) File.Delete(emptySchemaPath);
            if (File.Exists(transactionDataPath)) File.Delete(transactionDataPath);
            return result;
        }

        /// <summary>
        /// Uses the same arguments as ExportCreateTableNoData, but returns the command line instead
        /// of running it.
        /// </summary>
        private static string CreateMySqlDumpNoData(string dbName, string path, string[] tables)
        {
            var extraArgs = new List<string>()
            {
                "--skip-comments",
                "--single-transaction",
                "--no-data"
            };

            return CreateMysqlDump(dbName, path, tables, extraArgs);
        }

        private static string CreateMysqlDumpTableData(string dbName, string path, params string[] tables)
        {
            // An empty list returns null rather than a command, because mysqldump with no tables
            // named would dump the rows of every table.
            if (tables.Count() == 0)
                return null;

            var extraArgs = new List<string>()
            {
                "--skip-comments",
                "--single-transaction",
                "--no-create-info",
            };
            return CreateMysqlDump(dbName, path, tables, extraArgs);
        }

        private static string CreateMysqlDumpCreateTableAndData(string dbName, string path, params string[] tables)
        {
            var extraArgs = new List<string>()
            {
                "--skip-comments",
                "--single-transaction",
            };
            return CreateMysqlDump(dbName, path, tables, extraArgs);
        }

        /// <summary>
        /// Create a certain dump from mysql and save it to a file
        /// </summary>
        /// <param name="dbName">The database we are dumping</param>
        /// <param name="outputPath"> Path to the saved dump</param>
        /// <param name="tables"> Tables we want to get dumped </param>
        /// <param name="parameters"> Mysql dump parameters </param>
        /// <returns> A formatted mysqldump cmd with given parameters</returns>
        private static string CreateMysqlDump(string dbName, string outputPath, IList<string> tables, IList<string> parameters)
        {
            if (tables == null) tables = new List<string>();
            if (parameters == null) parameters = new List<string>();
            // Each table name has its double quotes removed and is then wrapped in quotes, so
            // my"tab becomes "mytab".
            string tablesStr = string.Join(" ", tables.Select(QuoteArgument).ToArray());
            string parametersStr = string.Join(" ", parameters.ToArray());
            // CMD strips the first and last quote of the text after /C, which leaves the quoted
            // exe path and the quoted output path intact. ToolsPath is prefixed directly to MySql,
            // so it has to end with a path separator. Empty parameter or table slots leave double
            // spaces, which Replace collapses two at a time.
            return string.Format(@"/C """"{0}MySql\mysqldump.exe"" {1} -u ltt --password=DB_PASSWORD ""{2}"" {3} > ""{4}""""", MainConfig.Paths.ToolsPath, parametersStr, StripQuotes(dbName), tablesStr, StripQuotes(outputPath)).Replace("  ", " ");
        }

        private static string CreateMysqlCommandLine(string dbName, string outputPath)
        {
            // The second path is used as input: the < redirection sends that file into mysql.
            // Quoting and the ToolsPath rule are the same as in CreateMysqlDump.
            return string.Format(@"/C """"{0}MySql\mysql.exe"" -u ltt --password=DB_PASSWORD ""{1}"" < ""{2}""""", MainConfig.Paths.ToolsPath, StripQuotes(dbName), StripQuotes(outputPath));
        }

        private static string StripQuotes(string value)
        {
            // Null becomes an empty string, so a null name or path gives an empty quoted argument.
            return value == null ? string.Empty : value.Replace("\"", string.Empty);
        }

        private static string QuoteArgument(string value)
        {
            return "\"" + StripQuotes(value) + "\"";
        }

        /// <summary>
        /// Fills target with source1 followed by source2, which puts the schema ahead of the data
        /// in the transfer export.
        /// </summary>
        private static void JoinFilesInNewFile(string source1, string source2, string target)
        {
            // File.Create empties any existing target first, because File.OpenWrite alone writes
            // from the start without truncating and would leave old trailing bytes.
            FileStream newFile = File.Create(target);
            newFile.Close();
            newFile = File.OpenWrite(target);
            WriteFileContentTo(source1, newFile);
            WriteFileContentTo(source2, newFile);
            newFile.Close();
        }

        private static void WriteFileContentTo(string source, FileStream targetStream)
        {
            if (File.Exists(source))
            {
                FileStream sourceFile = File.OpenRead(source);
                sourceFile.CopyTo(targetStream);
                sourceFile.Close();
            }
        }

        /// <summary>
        /// Runs arg through CMD.exe without a window. It returns null when the exit code is 0, and
        /// the full standard error text otherwise. A null or blank arg returns null without
        /// starting a process, which callers read as success.
        /// </summary>
        private static string ExecuteCommand(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg)) return null;
            var processStartInfo = new ProcessStartInfo(@"CMD.exe", arg);
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardError = true;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.CreateNoWindow = true;
            var proc = new Process();
            proc.StartInfo = processStartInfo;
            proc.Start();
            // Both streams are drained while the process runs, so large output cannot fill a pipe
            // and block it.
            proc.BeginOutputReadLine();
            // ReadToEnd blocks until the process closes its error stream, and only then does
            // WaitForExit run.
            string errorText = proc.StandardError.ReadToEnd();
            proc.WaitForExit();
            if (proc.ExitCode == 0)
                return null;
            else
                return errorText;
        }

        /// <summary>
        /// Looks for filename in currentDir, then in each child folder except previousDir and two
        /// levels beneath it, then climbs to the parent while maxDirUp allows. previousDir is the
        /// folder just climbed out of, which has already been searched. Example: maxDirUp 1 from
        /// C:\A\B checks B and its subtree, then C:\A and its other children.
        /// </summary>
        private static string SearchFileBackwards(string currentDir, string previousDir, string filename, int maxDirUp)
        {
            // Check if file exist in current folder
            string fullFileName = Path.Combine(currentDir, filename);
            if (File.Exists(fullFileName)) return fullFileName;

            // Check if file exist in any son folder of current folder, but 1 level down
            foreach (string dir in Directory.GetDirectories(currentDir))
            {
                if (dir == previousDir) continue;
                string result = SearchFileForward(dir, filename, 2);
                if (result != null) return result;
            }

            // Continue searching up -> Recursion
            if (maxDirUp > 0)
            {
                maxDirUp--;
                previousDir = currentDir;
                currentDir = Directory.GetParent(currentDir).FullName;
                string result = SearchFileBackwards(currentDir, previousDir, filename, maxDirUp);
                if (result != null) return result;
            }

            // Not found, return null
            return null;
        }

        /// <summary>
        /// Searches depth first: it checks currentDir, then recurses into each subfolder with one
        /// level fewer and returns the first match. With maxDirDown 0 only currentDir is checked.
        /// </summary>
        private static string SearchFileForward(string currentDir, string filename, int maxDirDown)
        {
            // Check if file exist in current folder
            string fullFileName = Path.Combine(currentDir, filename);
            if (File.Exists(fullFileName)) return fullFileName;

            // Search in subfolders up to recursion level maxDirDown
            if (maxDirDown > 0)
            {
                maxDirDown--;
                foreach (string dir in Directory.GetDirectories(currentDir))
                {
                    string result = SearchFileForward(dir, filename, maxDirDown);
                    if (result != null) return result;
                }
            }

            // Not found, return null
            return null;
        }


        #endregion
    }
}
