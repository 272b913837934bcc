/*
 * Exposes station information as an ICollectionView dependency property, so the owner keeps
 * control of the sorting, filtering and current item of that view. Its default colours are a
 * transparent background and the secondary operator-view foreground from resourceDictionary.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for StationInfo.xaml
    /// </summary>
    public partial class StationInfo : UserControlBase {
        public static readonly DependencyProperty InfoProperty =
            DependencyProperty.Register("Info", typeof(ICollectionView), typeof(StationInfo));

        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewSecondaryForeground"];
        internal override SolidColorBrush DefaultBackgroundBrush => new SolidColorBrush(Colors.Transparent);


        public ICollectionView Info {
            get { return (ICollectionView)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        public StationInfo() {
            InitializeComponent();
        }
    }
}
