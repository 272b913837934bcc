/*
 * Keeps one SocketStatisticsData per panel number and feeds it from test controller events:
 * identified units and socket state changes drive waiting and running time, and execution results
 * drive counts and times. GetSocketStatistics creates entries lazily the first time a panel
 * reports, so clearing the collection lets fresh entries appear on the next event. Initialize has
 * to run before any event arrives, since it creates the collection that every handler reads and
 * subscribes only afterwards. A move to Ready restarts the clocks of all existing entries.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Collections.Specialized;
using Prism.Commands;
using Prism.Events;
using Prism.Mef.Modularity;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.SocketStatistics.Properties;

namespace RENDANOR.TUI.SocketStatistics
{
	[Export]
	[ModuleExport(typeof(SocketStatisticsViewModel))]
	public class SocketStatisticsViewModel : ModuleBase
	{
		#region Constants

		private const string CMD_SHOW = @"SHOW_SOCKETSTATISTICS";
		private const string CMD_RESET = @"RESET_SOCKETSTATISTICS";

		#endregion

		#region Constructor

		public SocketStatisticsViewModel()
		{
			// Title is set first because AddMeToMainMenu receives it as the menu text.
			Title = Resources.SOCKETSTATISTICS_TXT_Title;

			AddMeToMainMenu(CMD_SHOW, Title, nameof(SocketStatisticsView), @"socketStatisticsIcon");
			var command = new UiCommand(
				CMD_RESET,
				Resources.SOCKETSTATISTICS_TXT_ResetData,
				new DelegateCommand(() => { ClearSocketStatistics(); }),
				string.Empty, "appbar_reset");
			AddMainMenuEntry(command, TopLevelMenuItems.DATA_MENU);
		}

		#endregion

		#region ModuleBase

		public override void Initialize()
		{
			base.Initialize();

			Statistics = new ObservableCollection<SocketStatisticsData>();

			TestController.NewUutIdentified += TestController_NewUutIdentified;
			TestController.NewExecutionResult += TestController_NewExecutionResult;

			// Subscribing here does not attach to sockets already in the collection; a socket's
			// state changes are followed only once it is added or a Reset notification arrives.
			TestController.AllTestSockets.CollectionChanged += AllTestSockets_CollectionChanged;

			// Runs the show command registered in the constructor, so the view opens when the
			// module initializes.
			CmdRegistry[CMD_SHOW].Command.Execute(null);

			// Delivered on the UI thread because the handler walks the bound Statistics
			// collection.
			SharedEvents.GetEvent<SystemStatusChangedEvent>().Subscribe((arg) => { SharedEvents_SystemStatusChanged(arg); }, ThreadOption.UIThread);
		}

		#endregion

		#region InteractionService Events

		private void TestController_NewUutIdentified(object sender, NewUutIdentifiedEventArgs e)
		{
			if (!e.ExecInfo.IsTestSocket) return;
			// A newly identified unit puts the socket into Running, which closes any open waiting
			// spell.
			GetSocketStatistics(e.ExecInfo.PanelNr).ChangeState(ExecutionState.Run);
		}

		SystemStatusValue lastSystemStatus = SystemStatusValue.Idle;
		private void SharedEvents_SystemStatusChanged(SystemStatusChangedEventArgs arg)
		{
			// Repeats of the last accepted status are ignored.
			if (arg.StatusValue == lastSystemStatus) return;

			// Shutdown and Error return without updating lastSystemStatus, so after Ready, Error,
			// Ready the second Ready equals the stored value and does not restart the clocks.
			if (arg.StatusValue == SystemStatusValue.Shutdown ||
				arg.StatusValue == SystemStatusValue.Error)
			{
				return;
			}

			if (arg.StatusValue == SystemStatusValue.Ready)
			{
				// Only entries that already exist are restarted; a panel first seen later starts
				// from its creation time.
				foreach (SocketStatisticsData ss in Statistics)
					ss.Start();
			}

			lastSystemStatus = arg.StatusValue;
		}
		#endregion

		#region AllTestSockets Collection Events

		/// <summary>
		/// Detaches handlers from removed sockets so they stop feeding statistics, and attaches to
		/// new ones; a Reset notification carries no OldItems, so every watched socket is detached
		/// and the sockets still listed are watched again.
		/// </summary>
		private void AllTestSockets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				foreach (ExecutionInfo execInfo in watchedSockets)
					execInfo.ExecutionStateChanged -= ExecInfo_ExecutionStateChanged;
				watchedSockets.Clear();
				foreach (ExecutionInfo execInfo in TestController.AllTestSockets)
				{
					execInfo.ExecutionStateChanged += ExecInfo_ExecutionStateChanged;
					watchedSockets.Add(execInfo);
				}
				return;
			}
			// unregister events from removed execInfo(s)
			if (e.OldItems != null)
			{
				foreach (ExecutionInfo execInfo in e.OldItems)
				{
					execInfo.ExecutionStateChanged -= ExecInfo_ExecutionStateChanged;
					watchedSockets.Remove(execInfo);
				}
			}
			// register events from new execInfo(s)
			if (e.NewItems != null)
			{
				foreach (ExecutionInfo execInfo in e.NewItems)
				{
					execInfo.ExecutionStateChanged += ExecInfo_ExecutionStateChanged;
					watchedSockets.Add(execInfo);
				}
			}
		}

		/// <summary>
		/// Sockets this view model is attached to, kept so a Reset notification can detach them;
		/// each add pairs with one subscription.
		/// </summary>
		private readonly System.Collections.Generic.List<ExecutionInfo> watchedSockets = new System.Collections.Generic.List<ExecutionInfo>();

		private void ClearSocketStatistics()
		{
			// check user privilege level
			if (!TestController.UserHasPrivilege(@"ConfigDatabase", showWarning: true)) return;
			// Entries are removed rather than reset; GetSocketStatistics recreates each one with
			// zeroed figures when its panel next reports.
			Statistics.Clear();
		}

		private void ExecInfo_ExecutionStateChanged(object sender, ExecutionStateChangedEventArgs e)
		{
			var stats = GetSocketStatistics((sender as ExecutionInfo).PanelNr);
			stats?.ChangeState(e.NewExecState);
		}

		#endregion

		#region Public Properties

		public ObservableCollection<SocketStatisticsData> Statistics { get; set; }

		#endregion

		#region Methods

		private void TestController_NewExecutionResult(object sender, NewExecutionResultEventArgs e)
		{
			// Results whose PanelId is not an integer are ignored.
			if (!int.TryParse(e.Result.PanelId, out int panelNr)) return;
			var stats = GetSocketStatistics(panelNr);
			if (stats == null) return;
			stats.AddResult(e.Result);
		}

		private SocketStatisticsData GetSocketStatistics(int panelNr)
		{
			// Negative panel numbers are not tracked; callers receive null and skip the update.
			if (panelNr < 0) return null;

			// get SocketStatistics from ObservableCollection
			var result = Statistics.Where(x => x.SocketNr == panelNr).ElementAtOrDefault(0);

			// The first entry with a matching SocketNr is used, and one is added when none exists,
			// so any non-negative panel number yields an entry.
			if (result == null)
			{
				result = new SocketStatisticsData(panelNr);
				Statistics.Add(result);
			}

			return result;
		}

		#endregion
	}
}
