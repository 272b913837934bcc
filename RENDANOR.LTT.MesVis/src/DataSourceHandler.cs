/*
 * Points a MySQL server at different data: CreateSymlink links a source folder into the current
 * storage directory, while SwitchDataDir stops the server, rewrites the datadir line of my.ini,
 * copies the mysql and performance_schema folders into the new directory when they are absent,
 * then restarts and reconnects. Both return a database name with "@002d" turned into "-", taken
 * either from the folder name or from the first subfolder containing "Meas". All logging goes
 * through one shared NLog logger.
 */
using RENDANOR.DbService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RENDANOR.LTT.MesVis
{
    public static class DataSourceHandler
    {
        /// <summary>
        /// Returns the cleaned folder name in every case, whether the link already exists, the
        /// folder is rejected or a new link is made; "Meas@002d01" yields "Meas-01".
        /// </summary>
        public static string CreateSymlink(string srcDir, IDbService dbService)
        {
            var sourceDirInfo = new DirectoryInfo(srcDir);
            var dbName = sourceDirInfo.Name;
            dbName = dbName.Replace("@002d", "-");

            var pathToStore = Path.Combine(dbService.GetStoragePath(), sourceDirInfo.Name);
            var storedDirInfo = new DirectoryInfo(pathToStore);

            // Any same-named entry under the storage path counts as already linked, and no file
            // check runs.
            if (storedDirInfo.Exists)
            {
                return dbName;
            }

            _appLog.Info("Create sym link to " + srcDir);

            var files = sourceDirInfo.GetFiles();

            // A folder counts as a database only if it holds at least one .frm, one .myi and one
            // .myd file, matched case-insensitively.
            if (!files.Any(x => x.Extension.Equals(".frm", StringComparison.InvariantCultureIgnoreCase))
                    || !files.Any(x => x.Extension.Equals(".myi", StringComparison.InvariantCultureIgnoreCase))
                    || !files.Any(x => x.Extension.Equals(".myd", StringComparison.InvariantCultureIgnoreCase)))
            {
                _appLog.Error(srcDir + " is not a valid database directory");
                return dbName;
            }

            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                info.UseShellExecute = true;
                // The runas verb works only with UseShellExecute set to true and asks Windows for
                // elevation, which mklink /d normally needs to create a directory symbolic link.
                info.Verb = "runas";
                info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                info.FileName = "cmd.exe";
                info.Arguments = "/C mklink /d \"" + pathToStore + "\" \"" + sourceDirInfo.FullName + "\"";
                process.StartInfo = info;
                process.Start();
                // Blocks until cmd ends, so the link is in place before the name is returned.
                process.WaitForExit();
            }
            return dbName;
        }

        public static string SwitchDataDir(string destinationDir, IDbService dbService)
        {
            var myIniPath = Path.Combine(dbService.GetBaseDir(), "my.ini");
            // The ini is read before the server stops, and these lines are written back later with
            // only the datadir line changed.
            var iniLines = ReadIni(myIniPath);

            var currentStoragePath = dbService.GetStoragePath();

            // Compared as plain strings, so the same folder written with another case or trailing
            // slash still triggers a full switch.
            if (destinationDir == currentStoragePath)
            {
                return GetFirstDbOfDataDir(destinationDir);
            }

            _appLog.Info("Switch data dir to " + destinationDir);

            _appLog.Info("Stop server ...");
            dbService.StopServer();
            var running = dbService.IsServerRunning();
            _appLog.Info("Server is " + (running ? "running" : "stopped"));

            // Both run while the server is stopped, so it restarts on the new directory with its
            // system folders already present.
            UpdateIni(destinationDir, myIniPath, iniLines);
            CopyRequiredMysqlDirectories(currentStoragePath, destinationDir);

            _appLog.Info("Start server ...");
            dbService.StartServerAsUser();
            running = dbService.IsServerRunning();
            _appLog.Info("Server is " + (running ? "running" : "stopped"));

            // Reconnects after the restart using the server, user and password from application
            // settings.
            dbService.Connect(Properties.Settings.Default.DbServer, Properties.Settings.Default.User, Properties.Settings.Default.PW);

            _appLog.Info("Switch to data dir finished");

            return GetFirstDbOfDataDir(destinationDir);
        }

        public static string ResetToDefaultLocation(IDbService dbService)
        {
            _appLog.Debug("Changing data source to default!");
            // Plain concatenation, so GetBaseDir must end in a separator: "C:\mysql\" gives
            // "C:\mysql\data\".
            var defaultStoragePath = dbService.GetBaseDir() + "data\\";

            SwitchDataDir(defaultStoragePath, dbService);

            return GetFirstDbOfDataDir(defaultStoragePath);
        }


        private static string GetFirstDbOfDataDir(string directory)
        {
            var directoryInfo = new DirectoryInfo(directory);
            // Takes the first case-sensitive "Meas" match in the order GetDirectories returns, or
            // null when none matches.
            var dbDir = directoryInfo.GetDirectories()
                .Where(x => x.Name.Contains("Meas"))
                .Select(x => x.Name)
                .FirstOrDefault();

            if (dbDir == null)
            {
                return null;
            }

            return dbDir.Replace("@002d", "-");
        }

        private static void CopyRequiredMysqlDirectories(string currentDir, string targetDir)
        {
            if (currentDir == targetDir)
            {
                return;
            }

            var requiredDirs = new[] { Path.Combine(currentDir, "mysql"), Path.Combine(currentDir, "performance_schema") };

            // Only top-level folder names are compared, so an existing mysql folder in the target
            // is left untouched even if incomplete.
            var targetDirs = new DirectoryInfo(targetDir).GetDirectories().Select(x => x.Name).ToList();

            foreach (var dir in requiredDirs)
            {
                var mysqlDir = new DirectoryInfo(dir);
                if (!targetDirs.Contains(mysqlDir.Name))
                {
                    _appLog.Info("Copy " + mysqlDir.Name + " to new location " + targetDir);

                    var directory = Directory.CreateDirectory(Path.Combine(targetDir, mysqlDir.Name));

                    // Copies only the files directly inside each folder, not subfolders, and
                    // overwrites existing target files.
                    foreach (FileInfo f in mysqlDir.GetFiles())
                    {
                        string targetFilePath = Path.Combine(directory.FullName, f.Name);
                        f.CopyTo(targetFilePath, true);
                    }
                }
            }
        }

        private static List<string> ReadIni(string iniFile)
        {
            List<string> lines;

            //read ini
            using (FileStream fs = new FileStream(iniFile, FileMode.Open))
            {
                StreamReader sr = new StreamReader(fs);
                // Splits on CRLF or LF and drops blank lines, so the rewritten file has none.
                lines = sr.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                sr.Close();
            }

            return lines;
        }

        private static void UpdateIni(string dataDir, string iniFile, List<string> iniLines)
        {

            _appLog.Info("Update INI ...");

            // FileMode.Create empties the ini at once, so its lines must already have been read by
            // ReadIni.
            using (FileStream fs = new FileStream(iniFile, FileMode.Create))
            {
                
                var dataDirStr = "datadir=";
                var dataDirIndex = 0;

                if (iniLines.Any(x => x.StartsWith(dataDirStr)))
                {
                    // StartsWith is exact and case-sensitive, so "DataDir=" or "datadir =" are not
                    // found and a new line is inserted; only the first match is replaced.
                    dataDirIndex = iniLines.IndexOf(iniLines.Where(x => x.StartsWith(dataDirStr)).FirstOrDefault());
                }
                else
                {
                    // Opens a slot right after the [mysqld] header; with no header, IndexOf gives
                    // -1 and the slot lands at index 0.
                    dataDirIndex = iniLines.IndexOf(iniLines.Where(x => x.StartsWith("[mysqld]")).FirstOrDefault()) + 1;
                    iniLines.Insert(dataDirIndex, "");
                }

                // Backslashes become forward slashes: "D:\db\data\" is written as
                // "datadir=D:/db/data/".
                iniLines[dataDirIndex] = dataDirStr + dataDir.Replace('\\', '/');

                var newIni = string.Join("\r\n", iniLines);
                var sw = new StreamWriter(fs);
                sw.Write(newIni);
                sw.Close();
            }
        }

        private static NLog.Logger _appLog = NLog.LogManager.GetLogger("mesvis.app");
    }
}
