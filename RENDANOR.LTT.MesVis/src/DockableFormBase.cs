using System.Windows.Forms;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Base of the windows that FormMain hosts (selection, chart, legend, data table).
    /// </summary>
    public class DockableFormBase : Form
    {
        public DockableFormBase(MesVisController controller)
        {
            this.Controller = controller;
        }

        /// <summary>
        /// Gets the controller the window works on.
        /// </summary>
        public MesVisController Controller { get; private set; }

        /// <summary>
        /// Embeds the window without its border into the given host control and fills it.
        /// </summary>
        public void ShowDocked(Control host)
        {
            this.TopLevel = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Dock = DockStyle.Fill;
            host.Controls.Add(this);
            this.Show();
        }
    }
}
