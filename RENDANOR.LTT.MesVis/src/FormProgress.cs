using System.Windows.Forms;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// Modal "busy" window shown while a model loads; the controller closes it when loading is done.
    /// </summary>
    public partial class FormProgress : Form
    {
        public FormProgress(string text)
        {
            InitializeComponent();
            this.textLabel.Text = text;
        }
    }
}
