/*
 * Shared base for the statistics controls. It holds the statistics entries in an
 * ObservableRangeCollection dependency property and fits DevExpress pie series to their current
 * size. A derived control can attach a series' SizeChanged event to Series_SizeChanged, which
 * passes the series to UpdatePieChartLayout to choose where labels go and whether they show. The
 * default colours are the operator-view background and a gray foreground, both taken from
 * resourceDictionary.
 */
using RENDANOR.Common;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Models;
using System.Windows;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Common base for the statistics views
    /// </summary>
    public class StatisticsBase : UserControlBase {

        public static readonly DependencyProperty StatisticsSessionProperty =
            DependencyProperty.Register("StatisticsSession", typeof(ObservableRangeCollection<StatisticsVisualInfo>), typeof(StatisticsBase));


        public ObservableRangeCollection<StatisticsVisualInfo> StatisticsSession {
            get { return (ObservableRangeCollection<StatisticsVisualInfo>)GetValue(StatisticsSessionProperty); }
            set { SetValue(StatisticsSessionProperty, value); }
        }

        internal override SolidColorBrush DefaultBackgroundBrush => (SolidColorBrush)resourceDictionary["OperatorViewBackground"];
        internal override SolidColorBrush DefaultForegroundBrush => (SolidColorBrush)resourceDictionary["GrayBrush2"];

        /// <summary>
        /// The width limits are checked against the series' ActualWidth, but the height limits are
        /// checked against this control's ActualHeight. Example: a series 180 wide in a control 200
        /// high gets Inside labels that stay visible. Width 120 hides the labels. Width 250 with
        /// height 300 gives Outside labels.
        /// </summary>
        internal void UpdatePieChartLayout(DevExpress.Xpf.Charts.PieSeries series) {
            if (series == null) {
                return;
            }

            // Check if The Charts is too small and then Hide Labels
            var labelPosition = series.ActualWidth < 200
                || ActualHeight < 160
                ? DevExpress.Xpf.Charts.PieLabelPosition.Inside
                : DevExpress.Xpf.Charts.PieLabelPosition.Outside;

            bool labelsVisible = series.ActualWidth >= 130 && ActualHeight >= 130;

            series.LabelsVisibility = labelsVisible;
            DevExpress.Xpf.Charts.PieSeries.SetLabelPosition(series.Label, labelPosition);
        }

        /// <summary>
        /// The as cast gives null for any sender that is not a PieSeries2D, and the null check in
        /// UpdatePieChartLayout then skips the update.
        /// </summary>
        internal void Series_SizeChanged(object sender, SizeChangedEventArgs e) {
            UpdatePieChartLayout(sender as DevExpress.Xpf.Charts.PieSeries2D);
        }

    }
}
