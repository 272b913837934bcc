/*
 * Holds a title string in a dependency property for display. It overrides the brushes declared by
 * UserControlBase so the control draws on a transparent background with the primary operator-view
 * foreground taken from resourceDictionary. The title stays null until it is set.
 */
using System.Windows;
using System.Windows.Media;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for ProjectTitle.xaml
    /// </summary>
    public partial class ProjectTitle : UserControlBase {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ProjectTitle));

        public string Title {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewPrimaryForeground"];
        internal override SolidColorBrush DefaultBackgroundBrush => new SolidColorBrush(Colors.Transparent);

        public ProjectTitle() {
            InitializeComponent();
        }
    }
}
