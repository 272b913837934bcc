/*
 * Exposes one string dependency property, PicturePath, that a host sets or binds for the control's
 * markup to use. The property is registered without metadata, so it is null until it is assigned.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls  {
    /// <summary>
    /// Interaction logic for ProjectPicture.xaml
    /// </summary>
    public partial class ProjectPicture : UserControl {
        public ProjectPicture() {
            InitializeComponent();
        }

        public static readonly DependencyProperty PicturePathProperty =
            DependencyProperty.Register("PicturePath", typeof(string), typeof(ProjectPicture));

        public string PicturePath {
            get { return (string)GetValue(PicturePathProperty); }
            set { SetValue(PicturePathProperty, value); }
        }
    }
}
