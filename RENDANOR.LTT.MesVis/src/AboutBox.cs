using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RENDANOR.LTT.MesVis
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            this.Text = "About " + AssemblyTitle;
            this.labelProductName.Text = AssemblyTitle;
            this.labelVersion.Text = "Version " + Program.AssemblyVersion;
            this.labelCopyright.Text = AssemblyCopyright;
        }

        /// <summary>
        /// Gets the program's title (also the caption of its message boxes).
        /// </summary>
        public static string AssemblyTitle
        {
            get
            {
                AssemblyTitleAttribute attribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>();
                // A missing or empty title attribute falls back to the assembly's file name
                // without extension.
                if (attribute != null && attribute.Title != "")
                {
                    return attribute.Title;
                }
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            }
        }

        public static string AssemblyCopyright
        {
            get
            {
                AssemblyCopyrightAttribute attribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
                return attribute != null ? attribute.Copyright : "";
            }
        }
    }
}
