/*
 * Runs the program's SQL over one MySqlConnection, which every command method uses under the same
 * lock, and finds and controls the server process behind it. Connect parses "host:port", then
 * builds and keeps the connection string. IsServerRunning opens short-lived probe connections from
 * that string, so it still answers after Disconnect. StopServer and StartServerAsUser poll the
 * process or the probe until the server is gone or answers, and throw TimeoutException after
 * ServerWaitTimeoutSec. GetBaseDir caches the server folder once it is configured or found by its
 * my.ini, so a later start can locate my.ini without a connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MySql.Data.MySqlClient;

namespace RENDANOR.DbService
{
    /// <summary>
    /// IDbService on a MySQL/MariaDB server through MySql.Data. The server folder (BaseDir, holding
    /// my.ini) comes from the environment variable RENDANOR_DB_DIR or the appSettings key
    /// "RENDANOR.DbService.ServerDir"; without them the server's @@basedir is taken when it holds
    /// my.ini, else the parent folder of @@datadir when that holds my.ini, else @@basedir.
    /// </summary>
    public class MySqlDbService : IDbService
    {
        /// <summary>
        /// GetAvailableDataBases compares with this prefix ordinally, so case counts: "lttmeas1" is
        /// not listed with lttOnly.
        /// </summary>
        public const string DB_PREFIX = "LttMeas";
        /// <summary>
        /// Each environment variable is read before the matching appSettings key; an unset or empty
        /// variable falls back to the setting.
        /// </summary>
        public const string ServerDirVariable = "RENDANOR_DB_DIR";
        public const string PortVariable = "RENDANOR_DB_PORT";
        public const string ServerExeVariable = "RENDANOR_DB_SERVER_EXE";
        public const string ServerDirSetting = "RENDANOR.DbService.ServerDir";
        public const string PortSetting = "RENDANOR.DbService.Port";
        public const string ServerExeSetting = "RENDANOR.DbService.ServerExe";
        /// <summary>
        /// Used when the server text has no ":port" and neither the port variable nor the port
        /// setting parses as a uint.
        /// </summary>
        public const uint DefaultPort = 3306;

        /// <summary>
        /// Seconds StopServer and StartServerAsUser wait for the server.
        /// </summary>
        public static int ServerWaitTimeoutSec = 60;

        /// <summary>
        /// Taken around each use of the shared connection in Connect, Disconnect, UseDB and the
        /// Execute methods, so commands from several threads run one after another on the single
        /// connection.
        /// </summary>
        private readonly object sync = new object();
        private MySqlConnection connection;
        /// <summary>
        /// Kept after Disconnect, and even when Open fails, because IsServerRunning and the
        /// stop/start waits probe the server through it.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Filled by GetBaseDir; null until a folder has been configured or found by its my.ini.
        /// </summary>
        private string baseDir;

        /// <summary>
        /// Without a connection: the configured server folder, else empty.
        /// </summary>
        public string BaseDir
        {
            // WithSeparator returns null for a null path, and ?? turns that into the empty string;
            // with a connection the lookup may query the server.
            get { return connection != null ? GetBaseDir() : WithSeparator(GetConfiguredBaseDir()) ?? string.Empty; }
        }

        /// <summary>
        /// Without a connection: empty.
        /// </summary>
        public string DataDir
        {
            get { return connection != null ? GetStoragePath() : string.Empty; }
        }

        public void Connect(string server, string user, string password)
        {
            // Closes any earlier connection first, so a second Connect replaces it rather than
            // leaving it open.
            Disconnect();

            string host = server;
            uint port = GetDefaultPort();
            // "db1:3307" gives host "db1" and port 3307; "db1", ":3307" (colon at index 0) and
            // "db1:x" keep the whole text as host and use the default port.
            int colon = server == null ? -1 : server.LastIndexOf(':');
            if (colon > 0 && uint.TryParse(server.Substring(colon + 1), out uint p))
            {
                host = server.Substring(0, colon);
                port = p;
            }

            // With Pooling off each Open makes a new server connection, so the probe in
            // IsServerRunning is never answered by a pooled one; ConnectionTimeout limits Open to
            // 10 s.
            var builder = new MySqlConnectionStringBuilder
            {
                Server = host,
                Port = port,
                UserID = user,
                Password = password,
                Pooling = false,
                ConnectionTimeout = 10,
                CharacterSet = "utf8mb4",
            };
            builder["SslMode"] = "None";
            connectionString = builder.ConnectionString;

            var conn = new MySqlConnection(connectionString);
            // Opened outside the lock, so a slow or failing Open does not block other callers; if
            // Open throws, connection stays null from the Disconnect above.
            conn.Open();
            lock (sync)
            {
                connection = conn;
            }
        }

        public void Disconnect()
        {
            lock (sync)
            {
                if (connection != null)
                {
                    try
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                    catch (Exception)
                    {
                        // a connection of a stopped server may fail to close
                    }
                    // Cleared even when Close throws, so later calls see no connection and
                    // GetConnection throws InvalidOperationException.
                    connection = null;
                }
            }
        }

        public void UseDB(string db)
        {
            lock (sync)
            {
                // Throws InvalidOperationException without a connection; the chosen database is
                // the one SHOW TABLES in GetAllExistingTables reads.
                GetConnection().ChangeDatabase(db);
            }
        }

        public void ExecuteNonQuery(string sql, int timeoutSec)
        {
            ExecuteNonQuery(sql, null, timeoutSec);
        }

        public void ExecuteNonQuery(string sql, IDictionary<string, object> parameters, int timeoutSec)
        {
            lock (sync)
            {
                // The command is disposed inside the lock, before another caller can use the
                // connection.
                using (var cmd = CreateCommand(sql, parameters, timeoutSec))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public object ExecuteScalar(string sql, int timeoutSec)
        {
            return ExecuteScalar(sql, null, timeoutSec);
        }

        public object ExecuteScalar(string sql, IDictionary<string, object> parameters, int timeoutSec)
        {
            lock (sync)
            {
                using (var cmd = CreateCommand(sql, parameters, timeoutSec))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }

        public DataTable ExecuteQuery(string sql, int timeoutSec)
        {
            lock (sync)
            {
                using (var cmd = CreateCommand(sql, null, timeoutSec))
                using (var reader = cmd.ExecuteReader())
                {
                    var table = new DataTable();
                    // Load reads every row before the reader is disposed, so the returned table is
                    // complete.
                    table.Load(reader);
                    return table;
                }
            }
        }

        public List<T> ExecuteQuery<T>(string sql, Func<IDataRecord, T> map, int timeoutSec)
        {
            return ExecuteQuery(sql, null, map, timeoutSec);
        }

        public List<T> ExecuteQuery<T>(string sql, IDictionary<string, object> parameters, Func<IDataRecord, T> map, int timeoutSec)
        {
            var result = new List<T>();
            lock (sync)
            {
                using (var cmd = CreateCommand(sql, parameters, timeoutSec))
                using (var reader = cmd.ExecuteReader())
                {
                    // map is called once per row while the reader is open and the lock is held.
                    while (reader.Read())
                    {
                        result.Add(map(reader));
                    }
                }
            }
            return result;
        }

        public List<string> GetAllExistingTables()
        {
            // Lists the tables of the database chosen by UseDB; the first column of each row is
            // the table name.
            return ExecuteQuery("SHOW TABLES", r => r.GetString(0), 60);
        }

        public List<string> GetAvailableDataBases(bool lttOnly)
        {
            var dbs = ExecuteQuery("SHOW DATABASES", r => r.GetString(0), 60);
            return lttOnly ? dbs.Where(x => x.StartsWith(DB_PREFIX, StringComparison.Ordinal)).ToList() : dbs;
        }

        public string GetStoragePath()
        {
            // The trailing separator is added only when the server gives none.
            return WithSeparator(Convert.ToString(ExecuteScalar("SELECT @@global.datadir", 60)));
        }

        public string GetBaseDir()
        {
            // Only the configured and my.ini results are cached; the fallback at the end is not,
            // so that case queries the server on every call.
            if (baseDir != null)
            {
                return baseDir;
            }

            string configured = GetConfiguredBaseDir();
            if (!string.IsNullOrEmpty(configured))
            {
                baseDir = WithSeparator(configured);
                return baseDir;
            }

            // Found once and kept, so that a data folder switched elsewhere does not move it.
            string serverBaseDir = WithSeparator(Convert.ToString(ExecuteScalar("SELECT @@global.basedir", 60)));
            if (File.Exists(Path.Combine(serverBaseDir, "my.ini")))
            {
                baseDir = serverBaseDir;
                return baseDir;
            }
            // Example: datadir "/var/lib/mysql/" is trimmed to "/var/lib/mysql", whose parent
            // "/var/lib" is checked for my.ini; without the trim, GetParent would return the data
            // folder itself.
            var dataParent = Directory.GetParent(GetStoragePath().TrimEnd('/', '\\'));
            if (dataParent != null && File.Exists(Path.Combine(dataParent.FullName, "my.ini")))
            {
                baseDir = WithSeparator(dataParent.FullName);
                return baseDir;
            }
            // Neither folder holds my.ini: @@basedir is returned uncached, so a later call looks
            // again.
            return serverBaseDir;
        }

        public bool IsServerRunning()
        {
            if (connectionString == null)
            {
                return false;
            }
            try
            {
                // A fresh connection with a 2 s timeout leaves the shared connection and the lock
                // untouched; any failure, wrong credentials included, counts as not running.
                var builder = new MySqlConnectionStringBuilder(connectionString) { ConnectionTimeout = 2 };
                using (var conn = new MySqlConnection(builder.ConnectionString))
                {
                    conn.Open();
                    return conn.Ping();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void StopServer()
        {
            if (!IsServerRunning())
            {
                return;
            }

            // The server's pid is read first, so that the wait below lasts until its files are
            // closed, not only until it stops listening.
            int pid = 0;
            try
            {
                string pidFile = Convert.ToString(ExecuteScalar("SELECT @@global.pid_file", 60));
                if (File.Exists(pidFile))
                {
                    // A missing, unreadable or non-numeric pid file leaves pid 0, and the wait
                    // falls back to connection probes.
                    int.TryParse(File.ReadAllText(pidFile).Trim(), out pid);
                }
            }
            catch (Exception)
            {
                pid = 0;
            }

            // SHUTDOWN goes over the shared connection, which Disconnect then drops;
            // connectionString stays for the probes.
            ExecuteNonQuery("SHUTDOWN", 60);
            Disconnect();

            var watch = Stopwatch.StartNew();
            // Polls every 200 ms; with the default 60 s that is about 300 checks before the
            // TimeoutException.
            while (watch.Elapsed.TotalSeconds < ServerWaitTimeoutSec)
            {
                bool running = pid > 0 ? ProcessIsAlive(pid) : IsServerRunning();
                if (!running)
                {
                    return;
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("The database server did not stop within " + ServerWaitTimeoutSec + " s");
        }

        public void StartServerAsUser()
        {
            if (IsServerRunning())
            {
                return;
            }

            // Without a configured or cached folder, GetBaseDir queries the server, which throws
            // InvalidOperationException when no connection is open.
            string dir = GetBaseDir();
            string ini = Path.Combine(dir, "my.ini");
            string exe = GetServerExe(dir);

            var info = new ProcessStartInfo { UseShellExecute = false, CreateNoWindow = true };
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                info.FileName = exe;
                // The process is not waited for; disposing the Process object leaves the server
                // running.
                info.Arguments = "--defaults-file=\"" + ini + "\"";
            }
            else
            {
                // Started in the background through the shell, so that the server outlives the
                // program, as a server started on its own would.
                info.FileName = "/bin/sh";
                // For folder "/opt/db" and the default exe this runs: nohup '/usr/sbin/mariadbd'
                // --defaults-file='/opt/db/my.ini' </dev/null >>'/opt/db/mariadbd.out' 2>&1 &,
                // which detaches stdin and appends all output to the log.
                info.Arguments = "-c \"nohup " + ShellQuote(exe) + " --defaults-file=" + ShellQuote(ini)
                    + " </dev/null >>" + ShellQuote(Path.Combine(dir, "mariadbd.out")) + " 2>&1 &\"";
            }
            using (var process = Process.Start(info))
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    // sh exits as soon as the background job is launched, so this wait is short
                    // and only collects the shell.
                    process.WaitForExit();
                }
            }

            var watch = Stopwatch.StartNew();
            // The probe needs the connection string of an earlier Connect; without one it never
            // succeeds, and the wait ends in TimeoutException.
            while (watch.Elapsed.TotalSeconds < ServerWaitTimeoutSec)
            {
                if (IsServerRunning())
                {
                    return;
                }
                Thread.Sleep(250);
            }
            throw new TimeoutException("The database server did not start within " + ServerWaitTimeoutSec + " s (" + ini + ")");
        }

        public void Dispose()
        {
            Disconnect();
        }

        private MySqlConnection GetConnection()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("Not connected to a database server");
            }
            return connection;
        }

        private MySqlCommand CreateCommand(string sql, IDictionary<string, object> parameters, int timeoutSec)
        {
            var cmd = new MySqlCommand(sql, GetConnection()) { CommandTimeout = timeoutSec };
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    // Keys are used as given, so they must carry the "@" used in the SQL; a null
                    // value is sent as SQL NULL.
                    cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }

        private static string GetConfiguredBaseDir()
        {
            string configured = Environment.GetEnvironmentVariable(ServerDirVariable);
            return string.IsNullOrEmpty(configured) ? ConfigurationManager.AppSettings[ServerDirSetting] : configured;
        }

        private static uint GetDefaultPort()
        {
            string configured = Environment.GetEnvironmentVariable(PortVariable);
            if (string.IsNullOrEmpty(configured))
            {
                configured = ConfigurationManager.AppSettings[PortSetting];
            }
            // An unset, empty or non-numeric value such as "abc" or "-1" gives 3306.
            return uint.TryParse(configured, out uint port) ? port : DefaultPort;
        }

        private static string GetServerExe(string dir)
        {
            string exe = Environment.GetEnvironmentVariable(ServerExeVariable);
            if (string.IsNullOrEmpty(exe))
            {
                exe = ConfigurationManager.AppSettings[ServerExeSetting];
            }
            if (!string.IsNullOrEmpty(exe))
            {
                return exe;
            }
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Windows default: bin\mysqld.exe under the server folder.
                return Path.Combine(dir, "bin", "mysqld.exe");
            }
            // A bare "mariadbd" is looked up through PATH by the shell that starts it.
            return File.Exists("/usr/sbin/mariadbd") ? "/usr/sbin/mariadbd" : "mariadbd";
        }

        private static bool ProcessIsAlive(int pid)
        {
            if (Directory.Exists("/proc"))
            {
                // A zombie (state Z) has exited already; nobody may reap it in a container.
                string stat = "/proc/" + pid + "/stat";
                try
                {
                    string text = File.ReadAllText(stat);
                    // Example: "4711 (mariadbd) S 1 ..." has 'S' two characters after the last
                    // ')', so the process is alive; 'Z' counts as exited. The last ')' is used
                    // because the name itself may contain ')'. A missing stat file throws, which
                    // gives false.
                    return text.Substring(text.LastIndexOf(')') + 2, 1) != "Z";
                }
                catch (Exception)
                {
                    return false;
                }
            }
            try
            {
                // Used only without /proc; GetProcessById throws ArgumentException when no process
                // has that id.
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static string ShellQuote(string s)
        {
            // Each ' becomes '\'' inside single quotes: "it's" gives 'it'\''s'.
            return "'" + s.Replace("'", "'\\''") + "'";
        }

        private static string WithSeparator(string dir)
        {
            // Null and empty are returned unchanged; "/opt/db" becomes "/opt/db/" on Linux, and
            // "C:\db\" is kept as it is.
            if (string.IsNullOrEmpty(dir) || dir.EndsWith("/") || dir.EndsWith("\\"))
            {
                return dir;
            }
            return dir + Path.DirectorySeparatorChar;
        }
    }
}
