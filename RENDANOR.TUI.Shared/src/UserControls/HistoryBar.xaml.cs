using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.UserControls {
    /// <summary>
    /// Interaction logic for HistoryBar.xaml
    /// </summary>
    public partial class HistoryBar : UserControl {
        /// <summary>
        /// Starts true, so the first content added is scrolled into view at the right edge.
        /// </summary>
        private bool AutoScrollWidth = true;

        public HistoryBar() {
            InitializeComponent();

        }

        /// <summary>
        /// Keeps the view pinned to the newest item on the right. A scroll event with no extent
        /// change comes from the user or the viewport. It re-arms auto-scroll only if the view ends
        /// at the right edge, and turns it off otherwise. When the content widens and auto-scroll
        /// is armed, the view jumps to the end.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            ScrollViewer scrollviewer = sender as ScrollViewer;
            //test Panning
            if (e.ExtentWidthChange == 0) if (scrollviewer.HorizontalOffset == scrollviewer.ScrollableWidth) {
                    AutoScrollWidth = true;
                } else {
                    AutoScrollWidth = false;
                }

            if (AutoScrollWidth && (e.ExtentWidthChange != 0)) {
                //Scroll so that the right edge of the content is at the right edge of the viewport
                scrollviewer.ScrollToHorizontalOffset(scrollviewer.ExtentWidth);
            }
        }

    }
}
