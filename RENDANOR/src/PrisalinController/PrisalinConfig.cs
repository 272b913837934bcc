using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace RENDANOR.PrisalinController
{
    public class PrisalinConfig
    {
        /// <summary>
        /// Set in the constructor as the ini base name, then "_", then AppNumber.
        /// </summary>
        public string APACHE_SERVICE_NAME;
        public string MYSQL_SERVICE_NAME;

        /// <summary>
        /// Each path below is absolute, built from BASE_PATH with backslash separators; PHP_PATH
        /// stays null unless a PHP folder is selected and exists under core.
        /// </summary>
        public string BASE_PATH;
        public string BACKUP_PATH;
        public string CORE_PATH;
        public string HOME_PATH;
        public string TMP_PATH;
        public string APACHE_PATH;
        public string APACHE_EXE;
        public string PHP_PATH;
        public string MYSQL_PATH;
        public string MYSQL_EXE;
        public string MYSQL_CLIENT_EXE;
        public string MYSQL_INI;
        public string MYSQL_ERR_LOG;
        public string MYSQL_DATA;
        public string US_CONF_INI;
        public string US_USER_INI;

        /// <summary>
        /// Values read from us_user.ini; the two root folders are made absolute and switched to
        /// forward slashes before the constructor ends.
        /// </summary>
        public string ENV_AP_PORT;
        public string ENV_AP_SSL_PORT;
        public string ENV_US_SERVERNAME;
        public string ENV_US_ROOT_WWW;
        public string ENV_US_ROOT_SSL;
        public string ENV_PHP_SELECT;
        public string ENV_PHP_INI_SELECT;

        /// <summary>
        /// ConfigFiles and BackupConfigFiles are paired by index: BackupConfigFiles[i] holds the
        /// copy of ConfigFiles[i], and the controller copies between them by that index, so both
        /// lists must gain entries in the same order and number.
        /// </summary>
        public List<string> ConfigFiles = new List<string>();
        public List<string> BackupConfigFiles = new List<string>();

        public PrisalinConfig()
        {
            // Under a debugger the working directory is taken as the base, otherwise the folder
            // holding the running assembly, so a normal launch finds its files whatever the
            // current directory is.
            if (System.Diagnostics.Debugger.IsAttached)
                BASE_PATH = Directory.GetCurrentDirectory();
            else
                BASE_PATH = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;

            BACKUP_PATH = Path.Combine(BASE_PATH, "core\\backup");
            CORE_PATH = Path.Combine(BASE_PATH, "core");
            HOME_PATH = Path.Combine(BASE_PATH, "home");
            TMP_PATH = Path.Combine(BASE_PATH, "tmp");
            APACHE_PATH = Path.Combine(BASE_PATH, "core\\apache2");
            APACHE_EXE = Path.Combine(APACHE_PATH, "bin\\httpd_z.exe");

            MYSQL_PATH = Path.Combine(BASE_PATH, "core\\mysql");
            MYSQL_EXE = Path.Combine(MYSQL_PATH, "bin\\mysqld_z.exe");
            MYSQL_CLIENT_EXE = Path.Combine(MYSQL_PATH, "bin\\mysql.exe");
            MYSQL_INI = Path.Combine(MYSQL_PATH, "my.ini");
            MYSQL_DATA = Path.Combine(MYSQL_PATH, "data");
            MYSQL_ERR_LOG = Path.Combine(MYSQL_DATA, "mysql.err");

            // The check runs after the paths are built but before any ini file is opened, so a
            // wrong base folder stops construction here.
            if (!Directory.Exists(CORE_PATH))
                throw new System.Exception("PrisalinController needs to run in PRISALIN root folder.");

            US_CONF_INI = Path.Combine(HOME_PATH, "us_config\\us_config.ini");
            US_USER_INI = Path.Combine(HOME_PATH, "us_config\\us_user.ini");

            // MySQL and Apache services will have "_n" appended.
            Ini iniConf = new Ini(US_CONF_INI);
            // With AppNumber 2 in the ini, MySQLServiceName us_mysql gives us_mysql_2 and
            // ApacheServiceName us_apache gives us_apache_2.
            string appNumber = iniConf.GetValue("AppNumber", "APP", "1");
            MYSQL_SERVICE_NAME = iniConf.GetValue("MySQLServiceName", "SERVICE", "us_mysql") + "_" + appNumber;
            APACHE_SERVICE_NAME = iniConf.GetValue("ApacheServiceName", "SERVICE", "us_apache") + "_" + appNumber;

            // Get user configuration data.
            Ini iniUser = new Ini(US_USER_INI);
            ENV_PHP_SELECT = iniUser.GetValue("PHP_SELECT", "USER", "None");
            ENV_PHP_INI_SELECT = iniUser.GetValue("PHP_INI_SELECT", "USER", "php_production.ini");
            ENV_AP_PORT = iniUser.GetValue("AP_PORT", "USER", "8081");
            ENV_AP_SSL_PORT = iniUser.GetValue("AP_SSL_PORT", "USER", "443");
            ENV_US_SERVERNAME = iniUser.GetValue("US_SERVERNAME", "USER", "localhost");
            // Both root folders default to www and ssl under BASE_PATH, which are already
            // absolute.
            ENV_US_ROOT_WWW = iniUser.GetValue("US_ROOTF_WWW", "USER", Path.Combine(BASE_PATH, "www"));
            ENV_US_ROOT_SSL = iniUser.GetValue("US_ROOTF_SSL", "USER", Path.Combine(BASE_PATH, "ssl"));

            // Relative paths are relative to BASE_PATH.
            if (!Path.IsPathRooted(ENV_US_ROOT_WWW))
                ENV_US_ROOT_WWW = Path.GetFullPath( Path.Combine(BASE_PATH, ENV_US_ROOT_WWW) );
            // Same rule for the SSL root: with BASE_PATH C:\P, a value of ..\certs becomes
            // C:\certs through GetFullPath, while C:\certs given directly is kept unchanged.
            if (!Path.IsPathRooted(ENV_US_ROOT_SSL))
                ENV_US_ROOT_SSL = Path.GetFullPath( Path.Combine(BASE_PATH, ENV_US_ROOT_SSL) );

            // The config files refs paths w/ "/" for separators.
            ENV_US_ROOT_WWW = ENV_US_ROOT_WWW.Replace('\\', '/');
            // After this, C:\P\www is stored as C:/P/www, the form UpdateConfigFile writes into
            // the templates.
            ENV_US_ROOT_SSL = ENV_US_ROOT_SSL.Replace('\\', '/');

            // Config files that we'll need to update.
            if (ENV_PHP_SELECT != "None" && Directory.Exists(Path.Combine(CORE_PATH, ENV_PHP_SELECT)))
                PHP_PATH = Path.Combine(CORE_PATH, ENV_PHP_SELECT);

            // The nine Apache files are listed whether or not they exist; the controller skips
            // missing ones when filling or backing up.
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\httpd.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-autoindex.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-dav.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-manual.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-multilang-errordoc.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-sni.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-ssl.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-userdir.conf"));
            ConfigFiles.Add(Path.Combine(APACHE_PATH, "conf\\extra\\httpd-vhosts.conf"));
            if (ENV_PHP_SELECT != "None" && PHP_PATH != null)
            {
                // If PHP_SELECT names a folder that does not exist under core, PHP_PATH stays null
                // and the PHP config files are left out of both lists.
                ConfigFiles.Add(Path.Combine(PHP_PATH, ENV_PHP_INI_SELECT));
                // The PHP ini named by PHP_INI_SELECT, php_production.ini by default, and
                // php-cli.ini both come from the chosen PHP folder.
                ConfigFiles.Add(Path.Combine(PHP_PATH, "php-cli.ini"));
            }
            // Backups sit flat in core\backup, named by file name only, in the same order as
            // ConfigFiles above.
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-autoindex.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-dav.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-manual.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-multilang-errordoc.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-sni.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-ssl.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-userdir.conf"));
            BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "httpd-vhosts.conf"));
            if (ENV_PHP_SELECT != "None" && PHP_PATH != null)
            {
                // This condition matches the one above, keeping the PHP entries at the same
                // indexes in both lists.
                BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, ENV_PHP_INI_SELECT));
                BackupConfigFiles.Add(Path.Combine(BACKUP_PATH, "php-cli.ini"));
            }
        }
    }
}
