using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RENDANOR.DbService;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.MesDat;
using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.Properties;

// one GUI thread at a time: Mono's WinForms has a single driver
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.LTT.MesVis.Tests
{
    /// <summary>
    /// Runs a test on an STA thread with a WinForms synchronization context, with the main window
    /// created as the program creates it, and answers the modal dialogs the jobs open.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };
        private readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> handlers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();

        // host, user and password of this machine's server (tools/mariadb.sh): the program's default
        // settings, or the RENDANOR_DB_* variables
        public static readonly string DbServer = Setting("RENDANOR_DB_HOST", nameof(Settings.DbServer));
        public static readonly string DbUser = Setting("RENDANOR_DB_USER", nameof(Settings.User));
        public static readonly string DbPassword = Setting("RENDANOR_DB_PASSWORD", nameof(Settings.PW));

        private static string Setting(string variable, string name)
        {
            return Environment.GetEnvironmentVariable(variable) ?? (string)Settings.Default.Properties[name].DefaultValue;
        }

        private Ui()
        {
            timer.Tick += OnTick;
            timer.Start();
        }

        /// <summary>Texts of the message boxes shown (each is closed with OK).</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Runs the test with the main window's settings pointing at this machine's server (a setting
        /// that already does is left unchanged, as a user leaves it).
        /// </summary>
        public static void Run(Action<Ui> test)
        {
            OnUiThread(() =>
            {
                try
                {
                    // the runner may shadow-copy the assembly away from the files beside it
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                    GlobalConfig.ConfigPath = Path.Combine(baseDir, "config");
                    // cmd.exe (stand-in) is found in the working directory, as beside the program
                    Environment.CurrentDirectory = baseDir;
                    if (Settings.Default.DbServer != DbServer)
                        Settings.Default.DbServer = DbServer;
                    if (Settings.Default.User != DbUser)
                        Settings.Default.User = DbUser;
                    if (Settings.Default.PW != DbPassword)
                        Settings.Default.PW = DbPassword;
                    Settings.Default.LastContainer = "";
                    using (var ui = new Ui())
                    {
                        test(ui);
                    }
                }
                finally
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        f.Dispose();
                    }
                }
            });
        }

        private static readonly BlockingCollection<Action> uiQueue = new BlockingCollection<Action>();
        private static Thread uiThread;

        /// <summary>
        /// Runs the body on the one GUI thread of the test run: Mono's WindowsFormsSynchronizationContext
        /// posts through a control of the first thread that made one, so every window must live on that thread.
        /// </summary>
        public static void OnUiThread(Action body)
        {
            lock (uiQueue)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        foreach (Action action in uiQueue.GetConsumingEnumerable())
                        {
                            action();
                        }
                    });
                    uiThread.IsBackground = true;
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.Start();
                }
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                uiQueue.Add(() =>
                {
                    try
                    {
                        body();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("test failed", error);
        }

        /// <summary>Creates and shows the main window as Program.Main does.</summary>
        public FormMain StartMain()
        {
            var form = new FormMain();
            form.Show();
            Pump(() => form.Visible, 5000);
            Pump(() => false, 500);
            return form;
        }

        /// <summary>Answers the next modal window of type T.</summary>
        public void On<T>(Action<T> act) where T : Form
        {
            handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
        }

        /// <summary>Picks the folder in the next folder browser.</summary>
        public void PickFolder(string path)
        {
            handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(
                f => Owner(f) is FolderBrowserDialog,
                f =>
                {
                    ((FolderBrowserDialog)Owner(f)).SelectedPath = path;
                    f.DialogResult = DialogResult.OK;
                }));
        }

        /// <summary>Enters the name in the next container dialog of FormMain.</summary>
        public void PickContainer(string name)
        {
            handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(
                f => f.Name == "containerDialog",
                f =>
                {
                    var combo = Find<ComboBox>(f, "containerComboBox");
                    if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
                        combo.SelectedItem = name;
                    else
                        combo.Text = name;
                    f.DialogResult = DialogResult.OK;
                }));
        }

        public bool AllAnswered => handlers.Count == 0;

        public static void Pump(Func<bool> until, int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(FormMain form, string menuItem)
        {
            var items = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(x => x.DropDownItems.OfType<ToolStripMenuItem>()).ToList();
            var item = items.SingleOrDefault(x => x.Name == menuItem);
            if (item == null) throw new Exception(menuItem + " not in " + string.Join(",", items.Select(x => x.Name)));
            item.PerformClick();
        }

        private static object Owner(Form f)
        {
            return f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f);
        }

        private void OnTick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (seen.Contains(f) || !f.Visible || !f.Modal)
                    continue;
                var handler = handlers.FirstOrDefault(x => x.Key(f));
                if (handler.Key != null)
                {
                    seen.Add(f);
                    handlers.Remove(handler);
                    handler.Value(f);
                }
                else if (f.GetType().Name == "MessageBoxForm" || f is ThreadExceptionDialog)
                {
                    // a message nobody waits for is recorded and closed, so the test fails instead of hanging
                    seen.Add(f);
                    Messages.Add(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Text);
                    f.DialogResult = DialogResult.OK;
                }
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>
    /// Test data: a CSV folder and database containers of test order P1/O1 with two DUTs and two
    /// measurements ("Current" with limits, "Leak"), one record per minute.
    /// </summary>
    internal static class TestData
    {
        public const int Records = 10;
        public static readonly DateTime Start = new DateTime(2024, 3, 1, 10, 0, 0);

        static TestData()
        {
            // the models read the main configuration beside the test assembly
            GlobalConfig.ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
        }

        public static double Value(int dut, uint measId, int i) => measId == 1 ? 10 * dut + i : i * 0.5;

        public static string CsvFolder(int records = Records)
        {
            string folder = Path.Combine(Path.GetTempPath(), "mesvis-csv-" + Guid.NewGuid().ToString("N"));
            for (int dut = 1; dut <= 2; dut++)
            {
                string dir = Path.Combine(folder, "P1__O1 (Data logs)", "TypeA", "Dut" + dut);
                Directory.CreateDirectory(dir);
                var csv = new StringBuilder("TimeStamp;MeasID;MeasName;MeasVal;Status;LimitMin;LimitMax;Unit;Voltage;Temperature;Humidity;Runtime;ElectricRuntime;OpMode;Cycles;Station\n");
                for (int i = 0; i < records; i++)
                {
                    string time = Start.AddMinutes(i).ToString("dd.MM.yyyy HH:mm:ss,fff", CultureInfo.InvariantCulture);
                    csv.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0};1;Current;{1};P;5;50;mA;12;25;40;{2};{2};ON;1;1", time, Value(dut, 1, i), i * 60));
                    csv.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0};2;Leak;{1};P;0;0;uA;0;0;0;{2};{2};ON;1;1", time, Value(dut, 2, i), i * 60));
                }
                File.WriteAllText(Path.Combine(dir, "P1__O1__TypeA__Dut" + dut + "__Data.csv"), csv.ToString());
            }
            return folder;
        }

        public static IDbService Connect()
        {
            var db = new MySqlDbService();
            db.Connect(Ui.DbServer, Ui.DbUser, Ui.DbPassword);
            return db;
        }

        /// <summary>Creates a container with the two DUTs, plus <paramref name="emptyDuts"/> DUT tables without records.</summary>
        public static string DbContainer(int emptyDuts = 0)
        {
            string name = "LttMeas_T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var model = new MesDatDbModel(Connect()))
            {
                model.Initialize(name, ModelDirection.WRITE);
                for (int dut = 1; dut <= 2 + emptyDuts; dut++)
                {
                    var spec = new TestContainerSpec() { ProjectID = "P1", TestOrderID = "O1", DutType = "TypeA", DutName = "Dut" + dut };
                    model.CreateTestContainer(spec);
                    for (int i = 0; dut <= 2 && i < Records; i++)
                    {
                        model.WriteMeasurement(spec, new MeasurementRecordSet(Start.AddMinutes(i), 1, "Current", Value(dut, 1, i), true, 5, 50, "mA", 12, 25, 40, 0, 0, "ON", 1, 1));
                        model.WriteMeasurement(spec, new MeasurementRecordSet(Start.AddMinutes(i), 2, "Leak", Value(dut, 2, i), true, 0, 0, "uA", 0, 0, 0, 0, 0, "ON", 1, 1));
                    }
                }
            }
            return name;
        }

        public static void Drop(string container)
        {
            using (var db = Connect())
            {
                db.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + container + "`", 60);
            }
        }
    }
}
