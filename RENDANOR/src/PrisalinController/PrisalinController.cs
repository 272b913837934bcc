/*
 * Installs, removes, starts and stops the Apache and MySQL Windows services named in
 * PrisalinConfig, and opens related tools, folders and logs. Installing Apache first saves the
 * config templates to core\backup if no backup exists, then fills their ${...} placeholders in
 * place. It then registers the service with httpd's -k install and sets it to start automatically.
 * Uninstalling stops it, unregisters it, copies the templates back and deletes the backup folder.
 * MySQL is registered with mysqld --install against my.ini and needs no config rewriting; each
 * install and uninstall checks the live service state first, so repeated calls do nothing once
 * that state is reached.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace RENDANOR.PrisalinController
{
    public class PrisalinController
    {
        /// <summary>
        /// Built once per controller; every path and service name used here comes from it, so later
        /// edits to the ini files need a new controller.
        /// </summary>
        private PrisalinConfig config;

        /// <summary>
        /// Get the current State.
        /// </summary>
        public PrisalinState State
        {
            // Each read queries the services anew through GetCurrentState, so two reads in a row
            // can differ, and each read costs four service lookups.
            get { return GetCurrentState(); }
        }

        public PrisalinController()
        {
            config = new PrisalinConfig();
        }

        /// <summary>
        /// Install the Apache service.
        /// </summary>
        public void InstallApacheService()
        {
            // Nothing happens while Apache is installed, so the filled-in config files never
            // overwrite the template backups and the service is not registered twice.
            if (!State.ApacheIsInstalled)
            {
                // The backup is taken only when core\backup is missing, so it keeps holding the
                // unfilled templates even if a later step fails and install is tried again.
                if (!Directory.Exists(config.BACKUP_PATH))
                    BackupConfigFiles();
                // Filling must follow the backup; reversed, the backup would hold already filled
                // files and uninstall could not bring back the placeholders.
                UpdateConfigFile();
                string stderr;
                // With the default name this runs httpd_z.exe -k install -n us_apache_1; a
                // non-zero exit code throws before the start type is set, leaving the config files
                // filled.
                int retv = Start(config.APACHE_EXE, "-k install -n " + config.APACHE_SERVICE_NAME, out stderr);
                if (retv != 0)
                    throw new System.Exception(string.Format("Installing Apache service failed.\nReturn code {0}.\n\n{1}", retv, stderr));

                ServiceHelper.SetStartType(config.APACHE_SERVICE_NAME, ServiceStartMode.Automatic, true);
            }
        }

        /// <summary>
        /// Uninstall the Apache service.
        /// </summary>
        public void UninstallApacheService()
        {
            if (!State.ApacheIsInstalled)
                return;

            // A running service is stopped before httpd is asked to remove it.
            if (State.ApacheIsRunning)
                StopApacheService();

            string stderr;
            int retv = Start(config.APACHE_EXE, "-k uninstall -n " + config.APACHE_SERVICE_NAME, out stderr);
            if (retv != 0)
                throw new System.Exception(string.Format("Uninstalling Apache service failed.\nReturn code {0}.\n\n{1}", retv, stderr));

            // Templates come back only after a successful uninstall; if httpd returns non-zero,
            // the exception leaves the filled files and the backup folder in place.
            RestoreConfigFiles();
        }

        /// <summary>
        /// Start the Apache service.
        /// </summary>
        public void StartApacheService()
        {
            ServiceHelper.StartService(config.APACHE_SERVICE_NAME, 30);
        }

        /// <summary>
        /// Stop the Apache service.
        /// </summary>
        public void StopApacheService()
        {
           ServiceHelper.StopService(config.APACHE_SERVICE_NAME, 30);
        }

        /// <summary>
        /// Open phpMyAdmin in the default browser.
        /// </summary>
        public void OpenPhpMyAdmin()
        {
            OpenWithShell("http://localhost:" + config.ENV_AP_PORT + "/phpmyadmin");
        }

        /// <summary>
        /// Install the MySQL service.
        /// </summary>
        public void InstallMySqlService()
        {
            if (!State.MySqlIsInstalled)
            {
                string stderr;
                // The defaults-file path is quoted so a base folder containing spaces stays one
                // argument; with defaults this registers us_mysql_1.
                int retv = Start(config.MYSQL_EXE, "--install " + config.MYSQL_SERVICE_NAME + " --defaults-file=\"" + config.MYSQL_INI + "\"", out stderr);
                if (retv != 0)
                    throw new System.Exception(string.Format("Installing MySQL service failed.\nReturn code {0}.\n\n{1}", retv, stderr));
            }
        }

        /// <summary>
        /// Uninstall the MySQL service.
        /// </summary>
        public void UninstallMySqlService()
        {
            if (!State.MySqlIsInstalled)
                return;

            // Same order as Apache, stop first and then remove, but no config files are restored
            // for MySQL.
            if (State.MySqlIsRunning)
                StopMySqlService();

            string stderr;
            int retv = Start(config.MYSQL_EXE, "--remove " + config.MYSQL_SERVICE_NAME, out stderr);
            if (retv != 0)
                throw new System.Exception(string.Format("Uninstalling MySQL service failed.\nReturn code {0}.\n\n{1}", retv, stderr));
        }

        /// <summary>
        /// Start the MySQL service.
        /// </summary>
        public void StartMySqlService()
        {
            ServiceHelper.StartService(config.MYSQL_SERVICE_NAME, 30);
        }

        /// <summary>
        /// Stop the MySQL service.
        /// </summary>
        public void StopMySqlService()
        {
            ServiceHelper.StopService(config.MYSQL_SERVICE_NAME, 30);
        }

        /// <summary>
        /// Open a MySQL console.
        /// </summary>
        public void OpenMySqlConsole()
        {
            // Launches the MySQL command-line client as user root and returns without waiting for
            // it.
            Process.Start(config.MYSQL_CLIENT_EXE, "-uroot -pPASSWORD_PLACEHOLDER");
        }

        /// <summary>
        /// Open the MySQL data folder in Explorer.
        /// </summary>
        public void OpenMySqlDataFolder()
        {
            // Does nothing when the folder is absent, and the error log below is handled the same
            // way.
            if (Directory.Exists(config.MYSQL_DATA))
                OpenWithShell(config.MYSQL_DATA);
        }

        /// <summary>
        /// Open the MySQL error log.
        /// </summary>
        public void OpenMySqlErrorLog()
        {
            if (File.Exists(config.MYSQL_ERR_LOG))
                OpenWithShell(config.MYSQL_ERR_LOG);
        }

        /// <summary>
        /// Opens a file, folder or address with its default program. Mono on Linux opens none of
        /// them itself, so there they go to xdg-open, with the paths' separators made "/".
        /// </summary>
        private static void OpenWithShell(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + target.Replace('\\', '/') + "\"");
            else
                Process.Start(target);
        }

        private int Start(string cmd, string args, out string stderr)
        {
            stderr = "";

            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(cmd, args);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // UseShellExecute must be false for stderr to be redirected; the hidden window style
            // keeps a console from appearing.
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            process.StartInfo = startInfo;
            process.Start();

            // ReadToEnd blocks until the child closes its error stream, so the whole error text is
            // captured; reading before waiting also keeps a full stderr pipe from stalling the
            // child.
            stderr = process.StandardError.ReadToEnd();

            // If the process is still alive after its stream closed, it gets 10 000 ms more and is
            // then killed.
            if (!process.HasExited)
            {
                const int waitTime = 10 * 1000;
                if (!process.WaitForExit(waitTime))
                    process.Kill();
            }

            // Callers treat any value other than 0 as failure and put the captured stderr text
            // into their exception message.
            return process.ExitCode;
        }

        /// <summary>
        /// Rewrites each listed file in place, skipping those that do not exist. Each placeholder
        /// is replaced wherever it occurs, so after one pass no placeholders remain, and a second
        /// call changes nothing; the templates survive only in the backup.
        /// </summary>
        private void UpdateConfigFile()
        {
            for (int i = 0; i < config.ConfigFiles.Count; i++)
            {
                if (File.Exists(config.ConfigFiles[i]))
                {
                    string text = File.ReadAllText(config.ConfigFiles[i]);
                    // Only US_ROOTF is switched to forward slashes here. HOME and SRVROOT are put
                    // in with backslashes. WWW and SSL were already converted in PrisalinConfig.
                    text = text.Replace("${US_ROOTF}", config.BASE_PATH.Replace('\\', '/'));
                    text = text.Replace("${HOME}", config.HOME_PATH);
                    text = text.Replace("${SRVROOT}", config.APACHE_PATH);
                    text = text.Replace("${AP_PORT}", config.ENV_AP_PORT);
                    text = text.Replace("${AP_SSL_PORT}", config.ENV_AP_SSL_PORT);
                    // PHP_SELECT is inserted as read, so when no PHP is chosen the text None lands
                    // in the files.
                    text = text.Replace("${PHP_SELECT}", config.ENV_PHP_SELECT);
                    text = text.Replace("${PHP_INI_SELECT}", config.ENV_PHP_INI_SELECT);
                    text = text.Replace("${US_SERVERNAME}", config.ENV_US_SERVERNAME);
                    text = text.Replace("${US_ROOTF_WWW}", config.ENV_US_ROOT_WWW);
                    text = text.Replace("${US_ROOTF_SSL}", config.ENV_US_ROOT_SSL);
                    File.WriteAllText(config.ConfigFiles[i], text);
                }
            }
        }

        /// <summary>
        /// Copies ConfigFiles[i] to BackupConfigFiles[i], overwriting, and skips any source that is
        /// missing, so a later restore finds no backup for that file either.
        /// </summary>
        private void BackupConfigFiles()
        {
            if (!Directory.Exists(config.BACKUP_PATH))
                Directory.CreateDirectory(config.BACKUP_PATH);

            for (int i = 0; i < config.ConfigFiles.Count; i++)
            {
                if (File.Exists(config.ConfigFiles[i]))
                    File.Copy(config.ConfigFiles[i], config.BackupConfigFiles[i], true);
            }
        }

        /// <summary>
        /// Copies each existing backup over its live file by the shared index, then deletes the
        /// whole backup folder so the next install takes a fresh copy. Nothing happens when the
        /// folder is missing.
        /// </summary>
        private void RestoreConfigFiles()
        {
            if (Directory.Exists(config.BACKUP_PATH))
            {
                for (int i = 0; i < config.BackupConfigFiles.Count; i++)
                {
                    if (File.Exists(config.BackupConfigFiles[i]))
                        File.Copy(config.BackupConfigFiles[i], config.ConfigFiles[i], true);
                }

                Directory.Delete(config.BACKUP_PATH, true);
            }
        }

        /// <summary>
        /// Get the current state.
        /// </summary>
        private PrisalinState GetCurrentState()
        {
            // Takes all four readings at once; the returned object is not updated afterwards.
            return new PrisalinState { 
                ApacheIsInstalled = ServiceHelper.IsServiceInstalled(config.APACHE_SERVICE_NAME),
                ApacheIsRunning = ServiceHelper.IsServiceRunning(config.APACHE_SERVICE_NAME),
                MySqlIsInstalled = ServiceHelper.IsServiceInstalled(config.MYSQL_SERVICE_NAME),
                MySqlIsRunning = ServiceHelper.IsServiceRunning(config.MYSQL_SERVICE_NAME),
            };
        }

        /// <summary>
        /// Snapshot of the four service flags returned by State.
        /// </summary>
        public class PrisalinState
        {
            public bool ApacheIsInstalled { get; set; }
            public bool ApacheIsRunning { get; set; }
            public bool MySqlIsInstalled { get; set; }
            public bool MySqlIsRunning { get; set; }
        }
    }
}
