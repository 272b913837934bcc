/*
 * WPF control code-behind that exposes a test controller and a collection view of information
 * items as dependency properties for binding. It uses the same secondary foreground and
 * transparent background defaults as the grid and status controls here.
 */
namespace RENDANOR.TUI.UserControls
{
    using RENDANOR.TUI.Shared.Interfaces;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for UUTInfo.xaml
    /// </summary>
    public partial class UutInfo : UserControlBase
    {
        public static readonly DependencyProperty TestControllerProperty = DependencyProperty.Register("TestController", typeof(ITestController), typeof(UutInfo));
        /// <summary>
        /// An ICollectionView lets the owner apply sorting, filtering and current-item tracking
        /// before the control sees the items; it starts as null until bound.
        /// </summary>
        public static readonly DependencyProperty InfoProperty = DependencyProperty.Register("Info", typeof(ICollectionView), typeof(UutInfo));

        public ITestController TestController
        {
            get { return (ITestController)GetValue(TestControllerProperty); }
            set { SetValue(TestControllerProperty, value); }
        }

        public ICollectionView Info {

            get { return (ICollectionView)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultForegroundBrush {
            get { return (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"]; }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultBackgroundBrush {
            get { return new SolidColorBrush(Colors.Transparent); }
        }

        public UutInfo()
        {
            InitializeComponent();
        }
    }
}
