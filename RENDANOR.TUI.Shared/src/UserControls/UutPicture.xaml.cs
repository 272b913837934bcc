/*
 * WPF control code-behind that exposes one ImageSource as a Picture dependency property for
 * binding. It derives directly from UserControl, so it gets no colour defaults.
 */
namespace RENDANOR.TUI.UserControls
{
    using RENDANOR.TUI.Shared.Base;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class UutPicture : UserControl
    {
        public static readonly DependencyProperty PictureProperty =
            DependencyProperty.Register("Picture", typeof(ImageSource), typeof(UutPicture));

        public ImageSource Picture
        {
            get { return (ImageSource)GetValue(PictureProperty); }
            set { SetValue(PictureProperty, value); }
        }

        public UutPicture() {
            InitializeComponent();
        }
    }
}
