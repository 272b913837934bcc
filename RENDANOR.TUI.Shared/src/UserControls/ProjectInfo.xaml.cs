/*
 * Holds five values about the current test project and session in dependency properties, so a host
 * view can bind to them. None of the properties has metadata or a change callback, so each one
 * starts as null. The control reacts to a new value only through whatever its markup binds to that
 * property. Its colours come from overriding the default brushes declared by UserControlBase: a
 * transparent background and a foreground looked up by key in resourceDictionary.
 */
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Services.CommandService;
using System.Windows;
using System.Windows.Media;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for ProjectInfo.xaml
    /// </summary>
    public partial class ProjectInfo : UserControlBase {
        /// <summary>
        /// Registering with only a name, a type and an owner means the property has no default
        /// value other than null and no validation.
        /// </summary>
        public static readonly DependencyProperty ProjectProperty =
            DependencyProperty.Register("Project", typeof(TestProject), typeof(ProjectInfo));

        public static readonly DependencyProperty TestControllerProperty =
            DependencyProperty.Register("TestController", typeof(ITestController), typeof(ProjectInfo));

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(string), typeof(ProjectInfo));

        public static readonly DependencyProperty ShowTestProjectHelpCommandProperty =
            DependencyProperty.Register("ShowTestProjectHelpCommand", typeof(IUiCommand), typeof(ProjectInfo));

        public static readonly DependencyProperty TsSequenceFileNameProperty =
            DependencyProperty.Register("TsSequenceFileName", typeof(string), typeof(ProjectInfo));

        public TestProject Project {
            get { return (TestProject)GetValue(ProjectProperty); }
            set { SetValue(ProjectProperty, value); }
        }

        public ITestController TestController {
            get { return (ITestController)GetValue(TestControllerProperty); }
            set { SetValue(TestControllerProperty, value); }
        }

        public string UserName {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public IUiCommand ShowTestProjectHelpCommand {
            get { return (IUiCommand)GetValue(ShowTestProjectHelpCommandProperty); }
            set { SetValue(ShowTestProjectHelpCommandProperty, value); }
        }

        public string TsSequenceFileName {
            get { return (string)GetValue(TsSequenceFileNameProperty); }
            set { SetValue(TsSequenceFileNameProperty, value); }
        }

        /// <summary>
        /// Each read of this property creates a new transparent brush; one brush is not kept and
        /// shared.
        /// </summary>
        internal override SolidColorBrush DefaultBackgroundBrush => new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// The explicit cast throws an InvalidCastException if the resource stored under this key
        /// is some other kind of brush.
        /// </summary>
        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewPrimaryForeground"];

        public ProjectInfo() {
            InitializeComponent();
        }
    }
}
