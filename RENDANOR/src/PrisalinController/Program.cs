/*
 * Starts the application either as a command-line installer or as the MainForm window. With
 * arguments, it attaches to the launching console, runs the requested install or uninstall through
 * PrisalinController and exits. The exit code is 0 on success, 2 on any exception after showing it
 * in a message box, and 1 on an unknown option. Without arguments it runs the window, and
 * exceptions on the UI thread are shown in a message box instead of ending the application.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RENDANOR.PrisalinController
{
    static class Program
    {
        /// <summary>
        /// AttachConsole lets this windowed program write to the console of the process that
        /// started it; ATTACH_PARENT_PROCESS, -1, selects that parent.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);
        private const int ATTACH_PARENT_PROCESS = -1;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //
            // Run as command line.
            //
            if (args.Length > 0)
            {
                AttachConsole(ATTACH_PARENT_PROCESS);
                Console.WriteLine("");
                if (args[0] == "-install")
                {
                    try
                    {
                        Console.WriteLine("Installing PRISALIN ...");
                        PrisalinController controller = new PrisalinController();
                        // -mysqlonly counts only as the second argument of -install; it installs
                        // and starts MySQL and leaves Apache alone.
                        if (args.Length > 1 && args[1] == "-mysqlonly")
                        {
                            controller.InstallMySqlService();
                            controller.StartMySqlService();
                        }
                        else
                        {
                            // Apache is installed and started before MySQL; an exception in any
                            // step skips the rest and goes to the message box.
                            controller.InstallApacheService();
                            controller.StartApacheService();
                            controller.InstallMySqlService();
                            controller.StartMySqlService();
                        }
                        Console.WriteLine("Done.");
                        // Sends an Enter keystroke to the window with focus before exiting.
                        SendKeys.SendWait("{ENTER}");
                        Environment.Exit(0);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, "PRISALIN Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(2);
                    }
                }
                else if (args[0] == "-uninstall")
                {
                    try
                    {
                        Console.WriteLine("Uninstalling PRISALIN ...");
                        PrisalinController controller = new PrisalinController();
                        // Each service is stopped here, and its uninstall method checks again and
                        // stops it only if it still runs.
                        controller.StopApacheService();
                        controller.UninstallApacheService();
                        controller.StopMySqlService();
                        controller.UninstallMySqlService();
                        Console.WriteLine("Done.");
                        SendKeys.SendWait("{ENTER}");
                        Environment.Exit(0);
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, "PRISALIN Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Environment.Exit(2);
                    }
                }
                else
                {
                    // Any first argument other than the two options prints usage and exits with
                    // code 1.
                    Console.WriteLine("usage: PRISALIN.exe -install | -uninstall");
                    SendKeys.SendWait("{ENTER}");
                    Environment.Exit(1);
                }
            }
            //
            // Else run MainForm.
            //
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                Application.Run(new MainForm());
            }
        }

        /// <summary>
        /// Handles exceptions thrown on the UI thread while MainForm runs; after the message box
        /// the application keeps running.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.Message, "PRISALIN Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
