/*
 * Start screen view whose layout follows its own width. On every size change it decides where the
 * status block sits, whether the login and logout labels show, and how large the header texts are.
 * Label widths are measured from their text and font rather than taken from layout, so the
 * decision does not wait on arrangement. Double-clicking a row asks the view model to load the
 * selected project.
 */
using RENDANOR.TUI.Shared.Base;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RENDANOR.TUI.Models;
using System;
using NationalInstruments.TestStand.Interop.API;
using Prism.Commands;
using Prism.Events;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Shared.Services.CommandService;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Input;

namespace RENDANOR.TUI.Modules
{
    [Export("StartView")]
    public partial class StartView : UserControl
    {
        StartViewModel vm;
        public StartView()
        {
            InitializeComponent();

            // Holds whatever DataContext the XAML sets, possibly null; the importing constructor
            // replaces it, and the double-click handler checks it for null.
            vm = DataContext as StartViewModel;
        }

        /// <summary>
        /// MEF builds the view with the composed view model, whose imports are satisfied and whose
        /// Initialize fills the project list.
        /// </summary>
        [ImportingConstructor]
        public StartView(StartViewModel viewModel) : this()
        {
            DataContext = vm = viewModel;
        }

        /// <summary>
        /// Full-size font sizes for the welcome text and the select-project label;
        /// SetHeaderTextSize scales down from these, and SetLargeFontSize restores them.
        /// </summary>
        private double _startWelcome = 50;
        private double _startSelectProject = 32;

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetStatusInfoPosition();
            SetLoginLogoutInPosition();
            SetHeaderTextSize();
        }

        private void SetStatusInfoPosition()
        {
            double actualWidth = ActualWidth;
            double labelSelectProjectWidth = MeasureWidth(SelectProjectLabel);
            double projectNameLabelWidth = MeasureWidth(ProjectNameLabel);
            double selectedProjectNameLabelWidth = MeasureWidth(SelectedProjectNameLabel);

            // An empty project name measures 0, so the wider of the operator and status labels
            // stands in for the space the block needs.
            if (selectedProjectNameLabelWidth == 0)
            {
                double operatorLabelWidth = MeasureWidth(OperatorLabel);
                double statusLabelWidth = MeasureWidth(StatusLabel);
                if (operatorLabelWidth > selectedProjectNameLabelWidth)
                    selectedProjectNameLabelWidth = operatorLabelWidth;
                if (statusLabelWidth > selectedProjectNameLabelWidth)
                    selectedProjectNameLabelWidth = statusLabelWidth;
            }

            // Example: width 900, select-project label 300, project-name label 100 and selected
            // name 200 give 600 > 380, so the status block uses the large layout; 80 is extra room
            // kept between the texts.
            if (actualWidth - labelSelectProjectWidth > projectNameLabelWidth + selectedProjectNameLabelWidth + 80)
            {
                SetStatusInfoLarge();
            }
            else
            {
                SetStatusInfoSmall();
            }
        }

        private double MeasureWidth(Label label)
        {
            // Null content counts as zero width; FormattedText measures the text as it would be
            // drawn in the label's own font settings.
            if (label.Content == null) return 0;

            var text = new FormattedText(
                label.Content.ToString(),
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch),
                label.FontSize,
                Brushes.Black);
            return text.Width;
        }

        private double MeasureWidth(TextBlock textBlock)
        {
            if (textBlock.Text == null) return 0;

            var text = new FormattedText(
                textBlock.Text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                Brushes.Black);
            return text.Width;
        }

        private void SetStatusInfoLarge()
        {
            // Large layout: row 1, column 1, right-aligned.
            StatusInfoBlock.SetValue(Grid.RowProperty, 1);
            StatusInfoBlock.SetValue(Grid.ColumnProperty, 1);
            StatusInfoBlock.SetValue(Grid.ColumnSpanProperty, 1);
            StatusInfoBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
        }

        private void SetStatusInfoSmall()
        {
            // Small layout: row 2, spanning both columns and stretched to full width.
            StatusInfoBlock.SetValue(Grid.RowProperty, 2);
            StatusInfoBlock.SetValue(Grid.ColumnProperty, 0);
            StatusInfoBlock.SetValue(Grid.ColumnSpanProperty, 2);
            StatusInfoBlock.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
        }

        private void SetLoginLogoutInPosition()
        {
            // Below 650 pixels wide, the login and logout labels are hidden; at 650 or more they
            // show and the header fonts return to full size.
            if (ActualWidth < 650)
                SetLoginLogoutSmall();
            else
            {
                SetLoginLogoutLarge();
                SetLargeFontSize();
            }
        }

        private void SetLoginLogoutSmall()
        {
            LoginLabel.Visibility = Visibility.Collapsed;
            LogoutLabel.Visibility = Visibility.Collapsed;
        }

        private void SetLoginLogoutLarge()
        {
            LoginLabel.Visibility = Visibility.Visible;
            LogoutLabel.Visibility = Visibility.Visible;
        }

        private void SetLargeFontSize()
        {
            WelcomeTextBlock.FontSize = _startWelcome;
            SelectProjectLabel.FontSize = _startSelectProject;

            LoginLabel.FontSize = 20;
            LogoutLabel.FontSize = 20;
        }

        private void SetHeaderTextSize()
        {
            if (ActualWidth < 650)
            {
                // Calc percent
                int widthPercent = Convert.ToInt32(930 - ActualWidth) / 100;
                // Integer division truncates. Width 500 gives (930 − 500)/100 = 4, so the label
                // shrinks by 40% and the header by 20%: welcome 50 − 50·20/100 = 40 and
                // select-project 32 − 32·40/100 = 19.2. Width 0 gives 9, meaning 90% and 45%.
                int labelWidthPercent = widthPercent * 10;
                int headerWidthPercent = widthPercent * 5;

                // Set font size
                WelcomeTextBlock.FontSize = Decrease(headerWidthPercent, _startWelcome);
                SelectProjectLabel.FontSize = Decrease(labelWidthPercent, _startSelectProject);
            }
            else
            {
                SetLargeFontSize();
            }
        }

        private double Decrease(int percent, double value)
        {
            // Reduces value by the given percent of itself; a percent of 0 returns it unchanged,
            // and 100 gives 0.
            return value - ((value * percent) / 100);
        }

        private void SelectedProjectNameLabel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The name label can change width when its text changes, so the position is decided
            // again even when the control itself keeps its size.
            SetStatusInfoPosition();
        }

        // change project on table row double click
        private void ProjectsGridControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (vm != null)
            {
                // Loads whichever project the view model holds as selected; nothing happens while
                // no view model is set.
                vm.LoadProject();
            }
        }
    }
}
