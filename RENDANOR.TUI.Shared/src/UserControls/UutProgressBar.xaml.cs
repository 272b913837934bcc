/*
 * WPF control code-behind with no properties; its XAML supplies all content.
 */
namespace RENDANOR.TUI.UserControls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class UutProgressBar : UserControl
    {
        public UutProgressBar()
        {
            InitializeComponent();
        }
    }
}
