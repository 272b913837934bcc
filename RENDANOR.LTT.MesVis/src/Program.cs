using System;
using System.Reflection;
using System.Windows.Forms;

namespace RENDANOR.LTT.MesVis
{
    static class Program
    {
        /// <summary>
        /// Gets the version of the program (logged at start and shown in the about box).
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FormMain formMain = new FormMain();

            // errors passed on in the GUI thread (e.g. by a failed model load) end in the controller's error dialog
            Application.ThreadException += (sender, e) => formMain.Controller.HandleException(e.Exception);

            Application.Run(formMain);
        }
    }
}
