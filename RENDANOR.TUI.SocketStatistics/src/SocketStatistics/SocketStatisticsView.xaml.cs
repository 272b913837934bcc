/*
 * Hosts the socket statistics screen as an exported view, receiving its view model by injection
 * and using it as the data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace RENDANOR.TUI.SocketStatistics
{
	[Export("SocketStatisticsView")]
	public partial class SocketStatisticsView : UserControl
	{
		public SocketStatisticsView()
		{
			this.InitializeComponent();
		}

		[ImportingConstructor]
		public SocketStatisticsView(SocketStatisticsViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}
	}
}
