/*
 * Base class for the operator view controls that gives each one bindable background and foreground
 * brushes. The constructor fills both from virtual default properties, so subclasses choose their
 * colours by overriding those getters. The overrides run from the base constructor, before any
 * subclass constructor body or InitializeComponent, so they must not rely on subclass state.
 */
namespace RENDANOR.TUI.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Media;

	public class UserControlBase : System.Windows.Controls.UserControl
	{
		public static readonly DependencyProperty BackgroundColourProperty =
			DependencyProperty.Register("BackgroundColour", typeof(SolidColorBrush), typeof(UserControlBase));
		public System.Windows.Media.SolidColorBrush BackgroundColour {
			get { return (SolidColorBrush)GetValue(BackgroundColourProperty); }
			set { SetValue(BackgroundColourProperty, value); }
		}

		public static readonly DependencyProperty ForegroundColourProperty =
			DependencyProperty.Register("ForegroundColour", typeof(SolidColorBrush), typeof(UserControlBase));
		public System.Windows.Media.SolidColorBrush ForegroundColour {
			get { return (SolidColorBrush)GetValue(ForegroundColourProperty); }
			set { SetValue(ForegroundColourProperty, value); }
		}

		internal virtual System.Windows.Media.SolidColorBrush DefaultBackgroundBrush {
			get { return (SolidColorBrush)resourceDictionary["VS2017LightBackgroundBrush"]; }
		}

		internal virtual System.Windows.Media.SolidColorBrush DefaultForegroundBrush {
			get { return (SolidColorBrush)resourceDictionary["IdealForegroundBrush"]; }
		}

		/// <summary>
		/// Creates and loads a new ResourceDictionary from the shared Colors.xaml resource on every
		/// access; nothing is cached.
		/// </summary>
		internal static System.Windows.ResourceDictionary resourceDictionary {
			get { return new ResourceDictionary() { Source = new Uri("/RENDANOR.TUI.Shared;component/Resources/Styles/Colors.xaml", UriKind.RelativeOrAbsolute) }; }
		}

		public UserControlBase() {
			BackgroundColour = DefaultBackgroundBrush;
			ForegroundColour = DefaultForegroundBrush;
		}
	}


}
