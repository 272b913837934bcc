namespace RENDANOR.TUI
{
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using DevExpress.Xpf.Core;
    using RENDANOR.TUI.Properties;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen: SplashScreenWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreen"/> class.
        /// </summary>
        public SplashScreen()
        {
            this.InitializeComponent();

            // The image is taken from a file beside the executing assembly; when it is absent the
            // splash keeps an empty image rather than failing.
            var path = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location) + @"\RENDANOR.TUI.Resources.dll";
            if( File.Exists( path ) )
            {
                // The file path is used as the image URI, so the file content must be a format
                // BitmapImage can decode.
                this.BackgroundImage.Source = new BitmapImage( new Uri( path ) );
            }
        }
    }
}
