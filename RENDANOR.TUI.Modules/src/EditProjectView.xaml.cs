using System.Windows;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Test project editor. The project's file editors are property-grid type editors, so the
    /// grid is the Windows Forms one; its selected object is not bindable and is set here.
    /// </summary>
    public partial class EditProjectView : Window
    {
        public EditProjectView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => ProjectPropertyGrid.SelectedObject = (e.NewValue as EditProjectViewModel)?.Project;
        }
    }
}
