/*
 * Runs the built PRISALIN.exe in a fresh Stack. The tests then check the result from outside: the
 * sc service table, the copied config files, the page Apache serves, a MySQL query, and the open
 * TCP ports. Each Stack is disposed at the end of its test, which deletes its services and
 * folders.
 */
using System;
using System.IO;
using RENDANOR.PrisalinController;
using Xunit;

namespace PRISALIN.Tests
{
    /// <summary>PRISALIN.exe's command line on a fresh copy of the stand-in stack.</summary>
    public class CommandLineTests
    {
        /// <summary>
        /// Service names the tests look up through sc after PRISALIN has registered them.
        /// </summary>
        private const string Apache = "us_apache_1", MySql = "us_mysql_1";

        [Fact]
        public void InstallFillsTheConfigAndRunsBothServices()
        {
            using (var stack = new Stack())
            {
                string conf = Path.Combine(stack.Root, "core", "apache2", "conf", "httpd.conf");
                // The template is read before installing because install rewrites httpd.conf, and
                // the untouched text is expected in core/backup.
                string template = File.ReadAllText(conf);

                var (exitCode, output) = stack.Prisalin("-install");

                Assert.True(exitCode == 0, output);
                Assert.Equal(template, File.ReadAllText(Path.Combine(stack.Root, "core", "backup", "httpd.conf")));
                // ApachePort is the free port Stack wrote into us_user.ini as AP_PORT, so this
                // checks that the value reaches the Listen directive.
                Assert.Contains("Listen " + stack.ApachePort, File.ReadAllText(conf));
                Assert.True(stack.IsRunning(Apache) && stack.IsRunning(MySql));
                Assert.Contains("PRISALIN stack", stack.Page());
                // MySqlPort replaced port=3316 in my.ini, so the server must report that port.
                Assert.Equal(stack.MySqlPort.ToString(), stack.Query("SELECT @@port"));
            }
        }

        [Fact]
        public void InstallMySqlOnlyLeavesApacheAlone()
        {
            using (var stack = new Stack())
            {
                var (exitCode, output) = stack.Prisalin("-install -mysqlonly");

                Assert.True(exitCode == 0, output);
                Assert.True(stack.IsRunning(MySql));
                // With -mysqlonly, sc query must report FAILED 1060 for the Apache service, which
                // means it was never registered.
                Assert.False(stack.IsInstalled(Apache));
                Assert.Equal("1", stack.Query("SELECT 1"));
            }
        }

        [Fact]
        public void UninstallRemovesBothServicesAndRestoresTheTemplates()
        {
            using (var stack = new Stack())
            {
                string conf = Path.Combine(stack.Root, "core", "apache2", "conf", "httpd.conf");
                string template = File.ReadAllText(conf);
                Assert.Equal(0, stack.Prisalin("-install").exitCode);
                Assert.Contains("PRISALIN stack", stack.Page());

                var (exitCode, output) = stack.Prisalin("-uninstall");

                Assert.True(exitCode == 0, output);
                Assert.False(stack.IsInstalled(Apache) || stack.IsInstalled(MySql));
                // Listens tries a TCP connect, so false for both ports means neither server still
                // accepts connections.
                Assert.False(Stack.Listens(stack.ApachePort) || Stack.Listens(stack.MySqlPort));
                Assert.Equal(template, File.ReadAllText(conf));
                // Uninstall copies the template back over httpd.conf and removes the backup folder
                // as well.
                Assert.False(Directory.Exists(Path.Combine(stack.Root, "core", "backup")));
                // Uninstalling what is not installed does nothing.
                Assert.Equal(0, stack.Prisalin("-uninstall").exitCode);
            }
        }

        [Fact]
        public void AWrongArgumentPrintsTheUsage()
        {
            using (var stack = new Stack())
            {
                var (exitCode, output) = stack.Prisalin("-start");

                // Any argument other than the two shown in the usage line gives exit code 1 and
                // registers no service.
                Assert.Equal(1, exitCode);
                Assert.Contains("usage: PRISALIN.exe -install | -uninstall", output);
                Assert.False(stack.IsInstalled(Apache) || stack.IsInstalled(MySql));
            }
        }

        [Fact]
        public void OutsideAStackFolderTheControllerRefusesToStart()
        {
            // The test's own folder has no core folder.
            var error = Assert.Throws<Exception>(() => new PrisalinController());

            // The constructor checks the working folder itself. The message must match exactly.
            Assert.Equal("PrisalinController needs to run in PRISALIN root folder.", error.Message);
        }
    }
}
