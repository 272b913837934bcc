/*
 * Holds process-wide configuration state: the config folder located beside the executable's
 * folder, the loaded main configuration, and the database name derived from it. It also provides
 * generic XML load and save helpers used for every configuration file. The static constructor
 * fixes ConfigPath, and LoadMainConfig must run before any loader that reads MainConfig.Paths.
 * Loaders create a missing file from a new default object, upgrade legacy layouts and write the
 * result back. The class also builds mysqldump and mysql command lines for DbName and runs them
 * through CMD.exe, reporting failure as standard error text.
 */
using System.Linq;

namespace RENDANOR.LTT.Config
{
  public static class GlobalConfig
  {
    #region Constants
    public const string LTT_CONFIG_FOLDER_NAME = "LTT Config";
    public const string LTT_F11_ITEMS_FOLDER_NAME = "F11Items";
    public const string LTT_MAIN_CONFIG = "ltt_main_config.xml";
    public static System.Version AppVersion;
    #endregion

    #region Constructor
    /// <summary>
    /// Runs once before first use of the class. The assembly file's folder is the first parent and
    /// its parent the second, so an executable at C:\LTT\bin\app.exe gives C:\LTT\LTT Config.
    /// Exceptions are swallowed; if the path step fails, ConfigPath stays null, and
    /// Directory.Exists then returns false so nothing is created.
    /// </summary>
    static GlobalConfig()
    {
      GlobalConfig.DbName = "LttConfig";
      try
      {
        GlobalConfig.ConfigPath = System.IO.Path.Combine(System.IO.Directory.GetParent(System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName).FullName, GlobalConfig.LTT_CONFIG_FOLDER_NAME);
        GlobalConfig.AppVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
      }
      catch { }

      #region Create F11Items Folder in LTT Config Folder if it is missing
      // The F11Items subfolder is only added inside a config folder that already exists; the
      // config folder itself is never created here.
      if (System.IO.Directory.Exists(GlobalConfig.ConfigPath) && !System.IO.Directory.Exists(System.IO.Path.Combine(GlobalConfig.ConfigPath, GlobalConfig.LTT_F11_ITEMS_FOLDER_NAME)))
      {
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(GlobalConfig.ConfigPath, GlobalConfig.LTT_F11_ITEMS_FOLDER_NAME));
      }
      #endregion
    }
    #endregion

    #region Update Main and Module Configs after LTT Update
    /// <summary>
    /// Brings each configuration file up to AppVersion in a fixed order: main, then modules, then
    /// history. currentConfigVersion is the version read from the main config before its own
    /// update, so the module and history updates still see the old version. Each file is written
    /// back only when its Update returns true.
    /// </summary>
    public static void DoConfigurationUpdate(System.Version currentConfigVersion)
    {
      // Main config
      if(MainConfig.Update(AppVersion))
      {
        GlobalConfig.SaveMainConfig();
      }
      // Module Config
      var modulesConfig = LoadModulesConfig();
      if (modulesConfig.Update(currentConfigVersion, AppVersion))
      {
        GlobalConfig.Save<LttModulesConfig>(MainConfig.Paths.ModuleConfigFile, modulesConfig);
      }
      // History Config
      var historyConfig = LoadHistoryConfig();
      if (historyConfig.Update(currentConfigVersion, AppVersion))
      {
        GlobalConfig.Save<LttHistoryColumnConfig>(MainConfig.Paths.HistoryConfigFile, historyConfig);
      }
    }
    #endregion

    #region Properties
    #region Paths
    /// <summary>
    /// Writing ConfigPath also recomputes MainConfigFile, so the two stay in step; Path.Combine
    /// throws if the new value is null.
    /// </summary>
    private static string configPath = null;
    public static string ConfigPath
    {
      get { return GlobalConfig.configPath; }
      set
      {
        GlobalConfig.configPath = value;
        GlobalConfig.MainConfigFile = System.IO.Path.Combine(configPath, LTT_MAIN_CONFIG);
      }
    }
    
    public static string MainConfigFile { get; set; }
    public static string MainConfigFileName
    {
      get
      {
        return LTT_MAIN_CONFIG;
      }
    }
    /// <summary>
    /// These paths are recomputed on every read from the current ConfigPath, so they follow any
    /// later change to it.
    /// </summary>
    public static string RestoreAfterPowerFailDataPath
    {
      get
      {
        return System.IO.Path.Combine(GlobalConfig.ConfigPath, "RestoreAfterPowerFailData.csv");
      }
    }
    public static string F11ProjectIdsPath
    {
      get
      {
        return System.IO.Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_project_ids.csv");
      }
    }
    public static string F11TestOrderIdsPath
    {
      get
      {
        return System.IO.Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_test_order_ids.csv");
      }
    }
    public static string F11CableIdsPath
    {
      get
      {
        return System.IO.Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_cable_ids.csv");
      }
    }
    public static string F11TempChamberIdsPath
    {
      get
      {
        return System.IO.Path.Combine(ConfigPath, LTT_F11_ITEMS_FOLDER_NAME, "F11_temp_chamber_ids.csv");
      }
    }
    public static string TestStandBasePath
    {
      get
      {
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ConfigPath), "LTT TS");
      }
    }

    public static string LogConfigPath
    {
      get
      {
        return System.IO.Path.Combine(ConfigPath, "log.config");
      }
    }
    #endregion

    #region DB
    /// <summary>
    /// Starts as LttConfig and is replaced by LoadMainConfig; the export and import commands below
    /// all target this name.
    /// </summary>
    public static string DbName;
    #endregion

    #region Configurations
    /// <summary>
    /// Set by LoadMainConfig. Most loaders and the command builders read MainConfig.Paths, so they
    /// fail with a null reference before it is loaded.
    /// </summary>
    public static LttMainConfig MainConfig { get; set; }
    public static LttModulesConfig ModulesConfig { get; set; }
    #endregion
    #endregion

    #region Serialize Configurations
    #region Main Config
    /// <summary>
    /// Reads the whole file first to pick its format. Text containing an &lt;LttSettings&gt;
    /// element is the current layout; anything else is the legacy layout, converted through the
    /// LttMainConfig constructor. Unlike Load, this throws when the file is missing, because
    /// File.ReadAllText is used.
    /// </summary>
    public static LttMainConfig LoadMainConfig(bool doUpdate = false)
    {
      string text = System.IO.File.ReadAllText(MainConfigFile);

      if (text.Contains("<LttSettings>"))
      {
        MainConfig = GlobalConfig.Load<LttMainConfig>(MainConfigFile);
      }
      else
      {
        MainConfig = new LttMainConfig(GlobalConfig.Load<LttMainConfigLegacy>(MainConfigFile));
        // The converted legacy file is written back in the new layout only when an update was
        // requested.
        if (doUpdate)
        {
          GlobalConfig.Save<LttMainConfig>(MainConfigFile, MainConfig);
        }
      }

      // In case the config path was changed, the base directory of the paths is reset to ConfigPath
      if (MainConfig.Paths.BasePath != ConfigPath)
      {
        MainConfig.Paths.BasePath = ConfigPath;
      }

      // A file without a version is treated as 1.0.0, so the update step below always gets a
      // parseable version.
      if (string.IsNullOrEmpty(MainConfig.LttSettings.Version))
      {
        MainConfig.LttSettings.Version = (new System.Version(1, 0, 0)).ToString(3);
      }

      if (doUpdate)
      {
        // May rewrite the main, modules and history files on disk before this method returns.
        DoConfigurationUpdate(new System.Version(MainConfig.LttSettings.Version));
      }

      MainConfig.UseFullPaths = true;
      // Example: ConfigDbName ltt, an empty ConfigHostName on machine PC1 and ProjectName P give
      // ltt_PC1_P. A non-empty host name replaces the machine name.
      DbName = MainConfig.DbSettings.ConfigDbName + "_" + (MainConfig.DbSettings.ConfigHostName.Equals(string.Empty) ? System.Environment.MachineName : MainConfig.DbSettings.ConfigHostName) + "_" + MainConfig.LttSettings.ProjectName;

      return MainConfig;
    }

    /// <summary>
    /// UseFullPaths is false only while serializing and is then set back to true, the state
    /// LoadMainConfig leaves it in.
    /// </summary>
    public static void SaveMainConfig()
    {
      MainConfig.UseFullPaths = false;
      GlobalConfig.Save<LttMainConfig>(MainConfigFile, MainConfig);
      MainConfig.UseFullPaths = true;
    }
    #endregion

    #region History Config
    /// <summary>
    /// Shared by every Save call, so two threads never write configuration files at the same time;
    /// Load does not take it.
    /// </summary>
    static object writeLock = new object();
    public static LttHistoryColumnConfig LoadHistoryConfig()
    {
      LttHistoryColumnConfig loadedConfig = null;
      loadedConfig = GlobalConfig.Load<LttHistoryColumnConfig>(MainConfig.Paths.HistoryConfigFile);
      // A definition whose ID is INVALID, the enum default, marks a file in the legacy layout.
      // That file is reread with the legacy type, its five fields are copied into new definitions,
      // and it is saved in the current layout.
      if (loadedConfig.ColumnDefinitions.Any(x => x.ID == HistoryColumnID.INVALID))
      {
        var oldConfig = GlobalConfig.Load<LttHistoryColumnConfigLegacy>(MainConfig.Paths.HistoryConfigFile);
        loadedConfig = new LttHistoryColumnConfig();
        foreach (var oldDef in oldConfig.ColumnDefinitions)
        {
          loadedConfig.ColumnDefinitions.Add(new HistoryColumnDefinition()
          {
            ColumnName = oldDef.ColumnName,
            ID = oldDef.ID,
            Alignment = oldDef.Alignment,
            Format = oldDef.Format,
            ShowInStationPanel = oldDef.ShowInStationPanel
          });
        }
        GlobalConfig.Save<LttHistoryColumnConfig>(MainConfig.Paths.HistoryConfigFile, loadedConfig);
      }
      // An empty list, including the one from a file that Load just created, is filled with
      // defaults and saved; otherwise CheckValid runs on the loaded definitions.
      if (loadedConfig.ColumnDefinitions.Count == 0)
      {
        loadedConfig.CreateDefaultConfiguration();
        GlobalConfig.Save<LttHistoryColumnConfig>(MainConfig.Paths.HistoryConfigFile, loadedConfig);
      }
      else
      {
        loadedConfig.CheckValid();
      }
      return loadedConfig;
    }
    #endregion

    #region Modules Config
    public static LttModulesConfig LoadModulesConfig()
    {
      var modules = GlobalConfig.Load<LttModulesConfig>(MainConfig.Paths.ModuleConfigFile);
      // Same pattern as the history config: no modules means defaults are created and written to
      // the module file.
      if (modules.Modules.Count == 0)
      {
        modules.CreateDefaultConfiguration();
        GlobalConfig.Save<LttModulesConfig>(MainConfig.Paths.ModuleConfigFile, modules);
      }
      return modules;
    }
    #endregion

    #region Limit Config
    public static LttLimitConfig LoadLimitConfig(string path)
    {
      return GlobalConfig.Load<LttLimitConfig>(path);
    }
    #endregion

    #region Data Recording Config
    public static LttDataRecordingConfig LoadDataRecordingConfig()
    {
      return GlobalConfig.Load<LttDataRecordingConfig>(MainConfig.Paths.DataRecordingConfigFile);
    }
    #endregion

    #region Test Config
    public static LttTestConfig LoadTestConfig()
    {
      return GlobalConfig.Load<LttTestConfig>(MainConfig.Paths.TestConfigFile);
    }
    #endregion

    #region MesSy Config
    /// <summary>
    /// A null path means the configured MesSy file, and an explicit path equal to it is handled the
    /// same way. If that file is missing, the setting is switched to ltt_messy_config.xml and the
    /// main config is saved, so the change persists. Returns null when no file exists at the final
    /// path rather than creating one.
    /// </summary>
    public static IMesSyConfig LoadMesSyConfig(string path = null)
    {
      if (path == null) path = MainConfig.Paths.MesSyConfigFile;
      // If default MesSy configuration file, it should be check that is configuration file for actual version, if not it should be switched to actual version file
      if (path == MainConfig.Paths.MesSyConfigFile && !System.IO.File.Exists(path))
      {
        MainConfig.Paths.MesSyConfigFile = "ltt_messy_config.xml";
        path = MainConfig.Paths.MesSyConfigFile;
        SaveMainConfig();
      }
      if (System.IO.File.Exists(path))
      {
        return IsMesSy2(path) ? (IMesSyConfig)Load<LttMesSyConfigV2>(path) : Load<LttMesSyConfigV1>(path);
      }
      return null;
    }

    /// <summary>
    /// Looks only at the second line of the file, with a case-sensitive match on lowercase messy. A
    /// file with fewer than two lines counts as version 1.
    /// </summary>
    private static bool IsMesSy2(string path)
    {
      string[] lines = System.IO.File.ReadAllLines(path);
      return lines.Length >= 2 && lines[1].Contains("messy");
    }
    #endregion

    #region Utils          
    /// <summary>
    /// A missing file is not an error: a new T is saved at path and returned, so the call creates
    /// the file. A file that fails to deserialize raises a CustomException naming the path. The
    /// inner exception's message is preferred because XmlSerializer wraps the specific parse error
    /// there.
    /// </summary>
    public static T Load<T>(string path) where T : class, new()
    {
      T conf = null;

      if (!System.IO.File.Exists(path))
      {
        conf = new T();
        GlobalConfig.Save<T>(path, conf);
      }
      else
      {
        try
        {
          var x = new System.Xml.Serialization.XmlSerializer(typeof(T));
          using (var reader = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
          {
            conf = x.Deserialize(reader) as T;
            reader.Close();
          }
        }
        catch (System.Exception exc)
        {
          string excMsg = exc.Message;
          if (exc.InnerException != null) excMsg = exc.InnerException.Message;
          throw new RENDANOR.Common.CustomException("Error loading configuration file '" + path + "'" + System.Environment.NewLine + excMsg, exc, true);
        }
      }

      return conf;
    }

    /// <summary>
    /// Both branches run under writeLock. Only the default branch passes the empty namespace set,
    /// so files written with useUtfEncoding get xmlns:xsi and xmlns:xsd attributes.
    /// </summary>
    public static void Save<T>(string path, T conf, bool useUtfEncoding = false) where T : class
    {
      lock (writeLock)
      {
        // don't create the xmlns:xsi and xmlns:xsd attributes
        var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
        ns.Add(string.Empty, string.Empty);
        var x = new System.Xml.Serialization.XmlSerializer(typeof(T));

        if (useUtfEncoding)
        {
          using (var writer = new System.IO.StreamWriter(path, false, System.Text.Encoding.GetEncoding("utf-8")))
          {
            x.Serialize(writer, conf);
            writer.Flush();
            writer.Close();
          }
        }
        else
        {
          // FileMode.Create truncates an existing file, and FileShare.None keeps other readers out
          // until the write finishes.
          using (var writer = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
          {
            x.Serialize(writer, conf, ns);
            writer.Flush();
            writer.Close();
          }
        }
      }
    }
    #endregion
    #endregion

    #region Import and Export Configuration
    //Database
    public static string ExportConfiguration(string path)
    {
      // No table list is given, so mysqldump writes the whole database, schema and data. Like the
      // other export methods, this returns null on success or the tool's standard error text.
      System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>() { "--skip-comments", "--single-transaction" };
      return ExecuteCommand(CreateMysqlDump(DbName, path, null, parameters));
    }

    //Database
    public static string ExecuteSqlScript(string path)
    {
      // The file at path is an input here: mysql reads it through the shell's < redirection and
      // runs it against DbName.
      return ExecuteCommand(CreateMysqlCommandLine(DbName, path));
    }

    //Server
    public static string ExportCreateTableAndData(string path, string[] tables)
    {
      return ExecuteCommand(CreateMysqlDumpCreateTableAndData(DbName, path, tables));
    }

    //Server
    public static string ExportCreateTableNoData(string path, string[] tables)
    {
      System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>() { "--skip-comments", "--single-transaction", "--no-data" };
      return ExecuteCommand(CreateMysqlDump(DbName, path, tables, parameters));
    }

    //Server
    public static string ExportTransferConfiguration(string path, string[] tablesStructure, string[] tablesData)
    {
      // Builds the transfer file from two dumps written to temporary files beside path: the
      // structure of tablesStructure first, and the rows of tablesData second.
      string outputFilename = System.IO.Path.GetFileNameWithoutExtension(path);
      // Temporary names insert a suffix into the file name, e.g. conf.sql gives confEmptyDb.sql
      // and confTransaction.sql; only the file name part of the path is changed.
      string path1 = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), outputFilename + "EmptyDb" + System.IO.Path.GetExtension(path));
      string path2 = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), outputFilename + "Transaction" + System.IO.Path.GetExtension(path));

      //First: Create Structure Files
      string cmd1 = CreateMySqlDumpNoData(DbName, path1, tablesStructure);
      //Second: Create Data File
      string cmd2 = CreateMysqlDumpTableData(DbName, path2, tablesData);
      //Third: Join Structure and Data Files
      //Execute Commands
      string errorMsg = ExecuteCommand(cmd1);
      // On a failed step the method returns at once, before the join and before the temporary
      // files are removed.
      if (errorMsg != null)
      {
        return errorMsg;
      }

      // When tablesData is empty, cmd2 is null and ExecuteCommand returns null, so the result
      // holds the structure only.
      errorMsg = ExecuteCommand(cmd2);
      if (errorMsg != null)
      {
        return errorMsg;
      }

      // Structure comes before data in the joined file, so the tables exist before their rows are
      // inserted when the script is run.
      JoinFilesInNewFile(path1, path2, path);
      //Delete temp files
      if (System.IO.File.Exists(path1))
        System.IO.File.Delete(path1);
      if (System.IO.File.Exists(path2))
        System.IO.File.Delete(path2);

      return errorMsg;
    }

    #region Help Methodes
    private static string CreateMySqlDumpNoData(string dbName, string path, string[] tables)
    {
      System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>() { "--skip-comments", "--single-transaction", "--no-data" };
      return CreateMysqlDump(dbName, path, tables, parameters);
    }

    private static string CreateMysqlDumpTableData(string dbName, string path, params string[] tables)
    {
      // An empty table list yields no command, instead of a dump of the whole database, which an
      // empty list would mean to mysqldump.
      if (tables.Count() == 0) return null;
      System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>() { "--skip-comments", "--single-transaction", "--no-create-info" };
      return CreateMysqlDump(dbName, path, tables, parameters);
    }

    private static string CreateMysqlDumpCreateTableAndData(string dbName, string path, params string[] tables)
    {
      System.Collections.Generic.List<string> parameters = new System.Collections.Generic.List<string>() { "--skip-comments", "--single-transaction" };
      return CreateMysqlDump(dbName, path, tables, parameters);
    }

    /// <summary>
    /// Each input has its double quotes stripped before being wrapped in quotes again, so a value
    /// cannot end the quoting early. ToolsPath is joined directly to MySql\mysqldump.exe, so it
    /// must end with a path separator. The extra outer quote pair after /C is there because cmd
    /// strips the first and last quote of the command text.
    /// </summary>
    private static string CreateMysqlDump(string dbName,
     string outputPath,
     System.Collections.Generic.IList<string> tables,
     System.Collections.Generic.IList<string> parameters)
    {
      if (tables == null) tables = new System.Collections.Generic.List<string>();
      if (parameters == null) parameters = new System.Collections.Generic.List<string>();

      string tablesStr = string.Join(" ", tables.Select(table => "\"" + RemoveQuotes(table) + "\"").ToArray());
      string paramStr = string.Join(" ", parameters.ToArray());

      string cmd = string.Format(@"/C """"{0}MySql\mysqldump.exe"" {1} -u ltt --password=DB_PASSWORD ""{2}"" {3} > ""{4}""""", RemoveQuotes(MainConfig.Paths.ToolsPath), paramStr, RemoveQuotes(dbName), tablesStr, RemoveQuotes(outputPath));
      // Removes the doubled space left by an empty parameter or table list, e.g. "db"  > "out"
      // becomes "db" > "out". This is a single pass, so three spaces shrink to two.
      return  cmd.Replace("  ", " ");
    }

    /// <summary>
    /// Although the parameter is named outputPath, the file is the script that mysql reads through
    /// &lt; redirection.
    /// </summary>
    private static string CreateMysqlCommandLine(string dbName, string outputPath)
    {
      return string.Format(@"/C """"{0}MySql\mysql.exe"" -u ltt --password=DB_PASSWORD ""{1}"" < ""{2}""""", RemoveQuotes(MainConfig.Paths.ToolsPath), RemoveQuotes(dbName), RemoveQuotes(outputPath));
    }

    private static string RemoveQuotes(string value)
    {
      return value == null ? null : value.Replace("\"", string.Empty);
    }

    /// <summary>
    /// File.Create followed by Close leaves an empty target, replacing any earlier content.
    /// OpenWrite then writes source1 and source2 in that order from the start.
    /// </summary>
    private static void JoinFilesInNewFile(string source1, string source2, string target)
    {
      var targetStream = System.IO.File.Create(target);
      targetStream.Close();

      targetStream = System.IO.File.OpenWrite(target);

      WriteFileContentTo(source1, targetStream);
      WriteFileContentTo(source2, targetStream);

      targetStream.Close();
    }

    private static void WriteFileContentTo(string source, System.IO.FileStream targetStream)
    {
      // A missing source is skipped without error, so the target then holds only the other file.
      if (System.IO.File.Exists(source))
      {
        var sourceStream = System.IO.File.OpenRead(source);
        sourceStream.CopyTo(targetStream);
        sourceStream.Close();
      }
    }

    /// <summary>
    /// An empty or whitespace command counts as success and returns null. Otherwise CMD.exe runs
    /// without a window. Exit code 0 gives null; any other code gives the standard error text,
    /// which can be empty.
    /// </summary>
    private static string ExecuteCommand(string arg)
    {
      if (string.IsNullOrWhiteSpace(arg)) return null;

      System.Diagnostics.Process process;

      var processInfo = new System.Diagnostics.ProcessStartInfo("CMD.exe", arg);
      processInfo.UseShellExecute = false;
      processInfo.RedirectStandardError = true;
      processInfo.RedirectStandardOutput = true;
      processInfo.CreateNoWindow = true;

      process = new System.Diagnostics.Process();
      process.StartInfo = processInfo;
      process.Start();
      // Output streams are redirected and drained while the process runs, so large output cannot
      // fill the pipe and block the process.
      process.BeginOutputReadLine();
      string errorText = process.StandardError.ReadToEnd();
      process.WaitForExit();

      if (process.ExitCode == 0) return null;
      return errorText;
    }
    #endregion
    #endregion

    #region Search Files
    /// <summary>
    /// Looks for filename in currentDir, then searches each subdirectory except previousDir down to
    /// two levels. It then repeats one level up while maxDirUp allows. With maxDirUp 1, this covers
    /// currentDir, its parent and their subtrees to depth two, skipping the branch already
    /// searched.
    /// </summary>
    private static string SearchFileBackwards(string currentDir, string previousDir, string filename, int maxDirUp)
    {
      string fileName = System.IO.Path.Combine(currentDir, filename);
      if (System.IO.File.Exists(fileName))
      {
        // File found, return the path
        return fileName;
      }
      foreach (var dir in System.IO.Directory.GetDirectories(currentDir))
      {
        // Search for every directory, that is not the previous looked-in directory
        if (dir != previousDir)
        {
          var result = SearchFileForward(dir, filename, 2);
          if (result != null)
          {
            // File found
            return result;
          }
        }
      }

      if (maxDirUp > 0)
      {
        maxDirUp--;
        // File not found, search in the upper direactoy recursively
        previousDir = currentDir;
        currentDir = System.IO.Directory.GetParent(currentDir).FullName;
        string result2 = SearchFileBackwards(currentDir, previousDir, filename, maxDirUp);
        if (result2 != null)
        {
          return result2;
        }
      }
      return null;
    }

    /// <summary>
    /// Depth-first: checks currentDir, then recurses into each subdirectory with one level less.
    /// maxDirDown 2 covers currentDir, its children and its grandchildren; the first match in
    /// GetDirectories order wins.
    /// </summary>
    private static string SearchFileForward(string currentDir, string filename, int maxDirDown)
    {
      string fileName = System.IO.Path.Combine(currentDir, filename);
      if (System.IO.File.Exists(fileName))
      {
        // File found, return the path
        return fileName;
      }
      if (maxDirDown > 0)
      {
        maxDirDown--;
        // File not found int current directory, search in the subdirectories
        foreach (var dir in System.IO.Directory.GetDirectories(currentDir))
        {
          string result = SearchFileForward(dir, filename, maxDirDown);
          if (result != null)
          {
            // File found
            return result;
          }
        }
      }
      return null;
    }
    #endregion
  }
}
