/*
 * WPF control code-behind for a status panel. A parent view sets a test controller, a collection
 * view of execution information, a system status, a socket selector flag and a Prism command for
 * warning overlays, all as dependency properties. They are registered without metadata, so they
 * start as null, false or the default value of SystemStatus. The base class constructor sets the
 * colour defaults, which this class overrides to the secondary foreground brush and a transparent
 * background, before InitializeComponent runs.
 */
namespace RENDANOR.TUI.UserControls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    using Prism.Commands;

    using RENDANOR.TUI.Shared.Interfaces;
    using RENDANOR.TUI.Shared;

    using NLog;
    using RENDANOR.TUI.Models;
    using NationalInstruments.TestStand.Interop.API;
    using RENDANOR.TUI.Shared.Base;

    /// <summary>
    /// Interaction logic for UUTStatus.xaml
    /// </summary>
    public partial class UutStatus : UserControlBase
    {
        public static readonly DependencyProperty TestControllerProperty = DependencyProperty.Register("TestController", typeof(ITestController), typeof(UutStatus));
        public static readonly DependencyProperty ExecutionsInfoProperty = DependencyProperty.Register("ExecutionsInfo", typeof(ICollectionView), typeof(UutStatus));
        /// <summary>
        /// Registered as bool, so it reads false until a parent sets it.
        /// </summary>
        public static readonly DependencyProperty SocketSelectorIsVisibleProperty = DependencyProperty.Register("SocketSelectorIsVisible", typeof(bool), typeof(UutStatus));
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(SystemStatus), typeof(UutStatus));
        /// <summary>
        /// Typed as Prism's DelegateCommand rather than ICommand, so only that class or its
        /// subclasses can be assigned.
        /// </summary>
        public static readonly DependencyProperty ShowOverlayWarningsCommandProperty = DependencyProperty.Register("ShowOverlayWarningsCommand", typeof(DelegateCommand), typeof(UutStatus));


        public ITestController TestController
        {
            get { return (ITestController)GetValue(TestControllerProperty); }
            set { SetValue(TestControllerProperty, value); }
        }

        public ICollectionView ExecutionsInfo {

            get { return (ICollectionView)GetValue(ExecutionsInfoProperty); }
            set { SetValue(ExecutionsInfoProperty, value); }
        }

        public bool SocketSelectorIsVisible {
            get { return (bool)GetValue(SocketSelectorIsVisibleProperty); }
            set { SetValue(SocketSelectorIsVisibleProperty, value); }
        }

        public SystemStatus Status
        {
            get { return (SystemStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        
        public DelegateCommand ShowOverlayWarningsCommand {
            get { return (DelegateCommand)GetValue(ShowOverlayWarningsCommandProperty); }
            set { SetValue(ShowOverlayWarningsCommandProperty, value); }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultForegroundBrush {
            get { return (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"]; }
        }

        internal override System.Windows.Media.SolidColorBrush DefaultBackgroundBrush {
            get { return new SolidColorBrush(Colors.Transparent); }
        }




        public UutStatus()
        {
            InitializeComponent();
        }
    }
}
