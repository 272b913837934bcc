/*
 * Runs PRISALIN's MainForm in a separate application domain whose base is a temporary stack
 * folder, clicks its buttons through a MarshalByRefObject proxy, and checks both the form's
 * indicator colours and the services' real state through Stack. Panel reaches the form's private
 * buttons and labels by reflection, so it depends on those field names. The test's steps must run
 * in order: each button toggles, so a second click on Install or Start undoes the first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RENDANOR.PrisalinController;
using Xunit;

namespace PRISALIN.Tests
{
    /// <summary>
    /// Opens MainForm and clicks its buttons. It lives in an application domain whose base is the
    /// stack folder, so the program finds its stack as PRISALIN.exe does when started there.
    /// </summary>
    public class Panel : MarshalByRefObject
    {
        private MainForm form;

        /// <summary>
        /// The returned path lets the caller confirm that the domain loaded the PRISALIN.exe copied
        /// into the stack folder, not the one in the build output.
        /// </summary>
        public string Open()
        {
            form = new MainForm();
            form.Show();
            Application.DoEvents();
            return typeof(MainForm).Assembly.Location;
        }

        /// <summary>
        /// DoEvents after the click runs the form's queued messages, so the labels have their new
        /// colours before Indicators reads them.
        /// </summary>
        public void Click(string button)
        {
            Field<Button>(button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Apache installed, Apache running, MySQL installed, MySQL running.</summary>
        public string Indicators() => string.Join(" ", new[] { "labelApacheInstallStatus", "labelApacheStatus", "labelMySqlInstallStatus", "labelMySqlStatus" }
            .Select(label => Field<Label>(label).BackColor.Name));

        public void Close() => form.Dispose();

        /// <summary>
        /// GetField gives null for an unknown name, and the GetValue call on it then throws
        /// NullReferenceException.
        /// </summary>
        private T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    public class PanelTests
    {
        /// <summary>
        /// Service names as sc knows them; the stack registers them under these names.
        /// </summary>
        private const string Apache = "us_apache_1", MySql = "us_mysql_1";

        [Fact]
        public void TogglesActOnTheServicesAndTheIndicatorsFollow()
        {
            // Stack.Dispose runs after the finally block below, so the domain is already unloaded
            // when the services and folders are removed.
            using (var stack = new Stack())
            {
                // Data Folder and Error Log hand their target to xdg-open; this one writes it down.
                string opened = Path.Combine(stack.Root, "opened.txt"), bin = Path.Combine(stack.Root, "opener");
                Directory.CreateDirectory(bin);
                // The fake xdg-open appends its first argument as one line to opened.txt.
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + opened + "'\n");
                stack.Run("chmod", "+x opener/xdg-open");
                Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
                AppDomain domain = AppDomain.CreateDomain("panel", null, new AppDomainSetup { ApplicationBase = stack.Root });
                Panel panel = null;
                try
                {
                    // The test assembly is loaded from its file path into the new domain, and
                    // calls on the returned proxy run there.
                    panel = (Panel)domain.CreateInstanceFromAndUnwrap(new Uri(typeof(Panel).Assembly.CodeBase).LocalPath, typeof(Panel).FullName);
                    Assert.Equal(Path.Combine(stack.Root, "PRISALIN.exe"), panel.Open());
                    // Before any click, all four indicators are Gray: nothing is installed or
                    // running.
                    Assert.Equal("Gray Gray Gray Gray", panel.Indicators());
                    // Nothing to open before MySQL has a data folder.
                    panel.Click("buttonMySqlDataFolder");
                    panel.Click("buttonMySqlErrorLog");

                    panel.Click("buttonInstallApache");
                    Assert.Equal("Green Gray Gray Gray", panel.Indicators());
                    panel.Click("buttonStartApache");
                    Assert.Equal("Green Green Gray Gray", panel.Indicators());
                    Assert.Contains("PRISALIN stack", stack.Page());
                    panel.Click("buttonInstallMySql");
                    panel.Click("buttonStartMySql");
                    Assert.Equal("Green Green Green Green", panel.Indicators());
                    Assert.Equal("1", stack.Query("SELECT 1"));

                    // The opener runs apart from the program: each click waits for its line.
                    panel.Click("buttonMySqlDataFolder");
                    WaitForLines(opened, 1);
                    panel.Click("buttonMySqlErrorLog");
                    WaitForLines(opened, 2);
                    string data = Path.Combine(stack.Root, "core", "mysql", "data");
                    // Backslashes are turned into slashes so the comparison holds whichever
                    // separator the program writes.
                    Assert.Equal(new[] { data, Path.Combine(data, "mysql.err") }, File.ReadAllLines(opened).Select(p => p.Replace('\\', '/')));

                    // A second click on each Start stops the service, while Install stays Green.
                    panel.Click("buttonStartApache");
                    panel.Click("buttonStartMySql");
                    Assert.Equal("Green Gray Green Gray", panel.Indicators());
                    Assert.False(stack.IsRunning(Apache) || stack.IsRunning(MySql));
                    panel.Click("buttonInstallApache");
                    panel.Click("buttonInstallMySql");
                    Assert.Equal("Gray Gray Gray Gray", panel.Indicators());
                    Assert.False(stack.IsInstalled(Apache) || stack.IsInstalled(MySql));
                }
                finally
                {
                    // A form left open keeps the domain from unloading. (No "?.": it calls the proxy non-virtually.)
                    if (panel != null) panel.Close();
                    AppDomain.Unload(domain);
                }
            }
        }

        /// <summary>
        /// Polls every 250 ms, at most 40 times (about 10 s). It returns quietly on timeout, so the
        /// file assertion that follows reports the failure.
        /// </summary>
        private static void WaitForLines(string file, int count)
        {
            for (int i = 0; i < 40 && (!File.Exists(file) || File.ReadAllLines(file).Length < count); i++)
                Thread.Sleep(250);
        }
    }
}
