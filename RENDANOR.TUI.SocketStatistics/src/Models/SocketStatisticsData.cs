/*
 * Accumulates per-socket test statistics: result counts and percentages, plus minimum, maximum,
 * average and total execution and wait times, each exposed as a change-notifying property with
 * display metadata. ChangeState tracks the socket's coarse state and books elapsed Waiting time.
 * AddResult counts a result and then calls UpdateTimings and UpdateValues to refresh the derived
 * figures. LastAction is the shared timestamp that both paths move forward, so a wait spell is
 * measured from the previous state change or result to the next state change. Reset clears counts
 * and times, while Start only restarts the clock and the pending wait.
 */
using System;
using RENDANOR.TUI.Shared.Base;
using System.ComponentModel.DataAnnotations;
using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Models
{
	public class SocketStatisticsData : PropertyChangedBase
	{
		/// <summary>
		/// Coarse state used only to decide whether elapsed time counts as waiting; ChangeState
		/// folds every ExecutionState value into one of these three.
		/// </summary>
		private enum SocketState
		{
			Idle,
			Waiting,
			Running
		}

		/// <summary>
		/// State recorded by the previous ChangeState call; when it is Waiting, the time since
		/// LastAction is booked as wait time on the next call.
		/// </summary>
		private SocketState lastState;

		public SocketStatisticsData()
		{
			// Starts from a cleared state with StartTime and LastAction set to now.
			Reset();
		}

		public SocketStatisticsData(int panelNr, int execId = -1)
		{
			// This constructor does not call Reset, so LastAction stays at DateTime.MinValue until
			// the first state change or result; an execId below zero leaves ExecId at 0.
			SocketNr = panelNr;
			if (execId >= 0)
				ExecId = execId;
		}

		#region Wait Time

		[LocalizedDisplayName(PropName: nameof(WaitTimeMin))]
		[Display(GroupName = "Wait Time", Name = nameof(WaitTimeMin), ShortName = "Min")]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan WaitTimeMin
		{
			get => waitTimeMin;
			set
			{
				// Setters return early on an equal value, so bindings are notified only on real
				// changes; every property below follows the same pattern.
				if (waitTimeMin == value) return;
				waitTimeMin = value;
				OnPropertyChanged(nameof(WaitTimeMin));
			}
		}
		private TimeSpan waitTimeMin;

		[LocalizedDisplayName(PropName: nameof(WaitTimeMax))]
		[Display(GroupName = "Wait Time", Name = nameof(WaitTimeMax), ShortName = "Max")]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan WaitTimeMax
		{
			get => waitTimeMax;
			set
			{
				if (waitTimeMax == value) return;
				waitTimeMax = value;
				OnPropertyChanged(nameof(WaitTimeMax));
			}
		}
		private TimeSpan waitTimeMax;

		[LocalizedDisplayName(PropName: nameof(WaitTimeAvg))]
		[Display(GroupName = "Wait Time", Name = nameof(WaitTimeAvg), ShortName = "Average", Order = -1)]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan WaitTimeAvg
		{
			get => waitTimeAvg;
			set
			{
				if (waitTimeAvg == value) return;
				waitTimeAvg = value;
				OnPropertyChanged(nameof(WaitTimeAvg));
			}
		}
		private TimeSpan waitTimeAvg;

		[LocalizedDisplayName(PropName: nameof(WaitTimeTotal))]
		[Display(GroupName = "Wait Time", Name = nameof(WaitTimeTotal), ShortName = "Total")]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan WaitTimeTotal
		{
			get => waitTimeTotal;
			set
			{
				if (waitTimeTotal == value) return;
				waitTimeTotal = value;
				OnPropertyChanged(nameof(WaitTimeTotal));
			}
		}
		private TimeSpan waitTimeTotal;

		#endregion

		#region Exec Time

		[LocalizedDisplayName(PropName: nameof(ExecTimeMax))]
		[Display(GroupName = "Exec Time", Name = nameof(ExecTimeMax), ShortName = "Max", Order = -1)]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan ExecTimeMax
		{
			get => execTimeMax;
			set
			{
				if (execTimeMax == value) return;
				execTimeMax = value;
				OnPropertyChanged(nameof(ExecTimeMax));
			}
		}
		private TimeSpan execTimeMax;

		[LocalizedDisplayName(PropName: nameof(ExecTimeMin))]
		[Display(GroupName = "Exec Time", Name = nameof(ExecTimeMin), ShortName = "Min", Order = -1)]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan ExecTimeMin
		{
			get => execTimeMin;
			set
			{
				if (execTimeMin == value) return;
				execTimeMin = value;
				OnPropertyChanged(nameof(ExecTimeMin));
			}
		}
		private TimeSpan execTimeMin;

		[LocalizedDisplayName(PropName: nameof(ExecTimeAvg))]
		[Display(GroupName = "Exec Time", Name = nameof(ExecTimeAvg), ShortName = "Average")]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan ExecTimeAvg
		{
			get => execTimeAvg;
			set
			{
				if (execTimeAvg == value) return;
				execTimeAvg = value;
				OnPropertyChanged(nameof(ExecTimeAvg));
			}
		}
		private TimeSpan execTimeAvg;

		[LocalizedDisplayName(PropName: nameof(ExecTimeTotal))]
		[Display(GroupName = "Exec Time", Name = nameof(ExecTimeTotal), ShortName = "Total")]
		[DisplayFormat(DataFormatString = @"g")]
		public TimeSpan ExecTimeTotal
		{
			get => execTimeTotal;
			set
			{
				if (execTimeTotal == value) return;
				execTimeTotal = value;
				OnPropertyChanged(nameof(ExecTimeTotal));
				// Also raises a notification under the name ExecTimeSpanTotal, so bindings on that
				// name refresh whenever the total changes.
				OnPropertyChanged("ExecTimeSpanTotal");
			}
		}
		private TimeSpan execTimeTotal;

		#endregion

		#region Statistics

		[LocalizedDisplayName(PropName: nameof(TotalExecutions))]
		[Display(GroupName = "Statistics", Name = nameof(TotalExecutions), ShortName = "Total")]
		public int TotalExecutions
		{
			get => totalExecutions;
			set
			{
				if (totalExecutions == value) return;
				totalExecutions = value;
				OnPropertyChanged(nameof(TotalExecutions));
			}
		}
		private int totalExecutions;

		[LocalizedDisplayName(PropName: nameof(Passed))]
		[Display(GroupName = "Statistics", Name = nameof(Passed))]
		public int Passed
		{
			get => passed;
			set
			{
				if (passed == value) return;
				passed = value;
				OnPropertyChanged(nameof(Passed));
			}
		}
		private int passed;

		[LocalizedDisplayName(PropName: nameof(Failed))]
		[Display(GroupName = "Statistics", Name = nameof(Failed))]
		public int Failed
		{
			get => failed;
			set
			{
				if (failed == value) return;
				failed = value;
				OnPropertyChanged(nameof(Failed));
			}
		}
		private int failed;

		[LocalizedDisplayName(PropName: nameof(Errors))]
		[Display(GroupName = "Statistics", Name = nameof(Errors))]
		public int Errors
		{
			get => errors;
			set
			{
				if (errors == value) return;
				errors = value;
				OnPropertyChanged(nameof(Errors));
			}
		}
		private int errors;

		[LocalizedDisplayName(PropName: nameof(Other))]
		[Display(GroupName = "Statistics", Name = nameof(Other))]
		public int Other
		{
			get => other;
			set
			{
				if (other == value) return;
				other = value;
				OnPropertyChanged(nameof(Other));
			}
		}
		private int other;

		[LocalizedDisplayName(PropName: nameof(PassedPercent))]
		[Display(GroupName = "Statistics", Name = nameof(PassedPercent), ShortName = "Passed %")]
		[DisplayFormat(DataFormatString = @"F2")]
		public double PassedPercent
		{
			get => passedPercent;
			set
			{
				if (passedPercent == value) return;
				passedPercent = value;
				OnPropertyChanged(nameof(PassedPercent));
			}
		}
		private double passedPercent;

		[LocalizedDisplayName(PropName: nameof(FailedPercent))]
		[Display(GroupName = "Statistics", Name = nameof(FailedPercent), ShortName = "Failed %")]
		[DisplayFormat(DataFormatString = @"F2")]
		public double FailedPercent
		{
			get => failedPercent;
			set
			{
				if (failedPercent == value) return;
				failedPercent = value;
				OnPropertyChanged(nameof(FailedPercent));
			}
		}
		private double failedPercent;

		[LocalizedDisplayName(PropName: nameof(ErrorsPercent))]
		[Display(GroupName = "Statistics", Name = nameof(ErrorsPercent), ShortName = "Errors %")]
		[DisplayFormat(DataFormatString = @"F2")]
		public double ErrorsPercent
		{
			get => errorsPercent;
			set
			{
				if (errorsPercent == value) return;
				errorsPercent = value;
				OnPropertyChanged(nameof(ErrorsPercent));
			}
		}
		private double errorsPercent;

		[LocalizedDisplayName(PropName: nameof(OtherPercent))]
		[Display(GroupName = "Statistics", Name = nameof(OtherPercent), ShortName = "Other %")]
		[DisplayFormat(DataFormatString = @"F2")]
		public double OtherPercent
		{
			get => otherPercent;
			set
			{
				if (otherPercent == value) return;
				otherPercent = value;
				OnPropertyChanged(nameof(OtherPercent));
			}
		}
		private double otherPercent;

		[LocalizedDisplayName(PropName: nameof(StartTime))]
		[Display(GroupName = "Statistics", Name = nameof(StartTime))]
		[DisplayFormat(DataFormatString = @"g")]
		public DateTime StartTime
		{
			get => startTime;
			set
			{
				if (startTime == value) return;
				startTime = value;
				OnPropertyChanged(nameof(StartTime));
			}
		}
		/// <summary>
		/// Initialized to the creation time so the panel-number constructor, which skips Reset,
		/// still has a start time.
		/// </summary>
		private DateTime startTime = DateTime.Now;

		[LocalizedDisplayName(PropName: nameof(LastAction))]
		[Display(GroupName = "Statistics", Name = nameof(LastAction))]
		[DisplayFormat(DataFormatString = @"g")]
		public DateTime LastAction
		{
			get => lastAction;
			set
			{
				if (lastAction == value) return;
				lastAction = value;
				OnPropertyChanged(nameof(LastAction));
			}
		}
		private DateTime lastAction;

		#endregion

		#region Execution

		[LocalizedDisplayName(PropName: nameof(SocketNr))]
		[Display(GroupName = "Execution", Name = nameof(SocketNr), ShortName = "Socket Nr")]
		[DisplayFormat(DataFormatString = @"D")]
		public int SocketNr
		{
			get => socketNr;
			set
			{
				if (socketNr == value) return;
				socketNr = value;
				OnPropertyChanged(nameof(SocketNr));
			}
		}
		private int socketNr;

		[LocalizedDisplayName(PropName: nameof(ExecId))]
		[Display(GroupName = "Execution", Name = nameof(ExecId), ShortName = "ID", Order = -1)]
		[DisplayFormat(DataFormatString = @"D")]
		public int ExecId
		{
			get => execId;
			set
			{
				if (execId == value) return;
				execId = value;
				OnPropertyChanged(nameof(ExecId));
			}
		}
		private int execId;

		#endregion

		public void Reset()
		{
			// Percentages are not set here; they are recalculated only when the next result
			// arrives.
			LastAction = DateTime.Now;
			StartTime = DateTime.Now;

			WaitTimeMax = TimeSpan.Zero;
			WaitTimeMin = TimeSpan.Zero;
			WaitTimeAvg = TimeSpan.Zero;
			WaitTimeTotal = TimeSpan.Zero;

			ExecTimeMax = TimeSpan.Zero;
			ExecTimeMin = TimeSpan.Zero;
			ExecTimeAvg = TimeSpan.Zero;
			ExecTimeTotal = TimeSpan.Zero;

			Other = 0;
			Errors = 0;
			Failed = 0;
			Passed = 0;
			TotalExecutions = 0;

			// Back to Idle, so a wait that was open before the reset is not booked on the next
			// state change.
			lastState = SocketState.Idle;
		}

		/// <summary>
		/// Restarts the clock without clearing counts or times; the view model calls it for each
		/// existing socket when the system becomes Ready.
		/// </summary>
		public void Start()
		{
			LastAction = DateTime.Now;
			StartTime = DateTime.Now;

			lastState = SocketState.Idle;
			// Discards wait gathered before the start so it is not charged to the next result.
			currentWaitTime = 0;

			lastResult = DateTime.Now;
		}

		/// <summary>
		/// Wait seconds gathered since the previous result; ChangeState adds to it, and AddResult
		/// clears it after UpdateTimings has used it for the wait minimum and maximum.
		/// </summary>
		private double currentWaitTime;
		/// <summary>
		/// Execution seconds of the result being processed, handed from AddResult to UpdateTimings.
		/// </summary>
		private double currentExecTime;
		private DateTime lastResult;

		public void AddResult(ExecutionResult result)
		{
			lastResult = DateTime.Now;

			// A null result still moves lastResult but changes no statistics.
			if (result == null) return;
			// Counted before UpdateTimings so the averages divide by a count that includes this
			// result.
			TotalExecutions++;

			// Matching is case-insensitive through ToLower; any value other than the three listed
			// lands in Other, so each result raises exactly one of the four counters.
			switch (result.Result.ToLower())
			{
				case "passed":
					Passed++;
					break;

				case "failed":
					Failed++;
					break;

				case "error":
					Errors++;
					break;

				default:
					Other++;
					break;
			}

			// ExecTime is taken as seconds.
			currentExecTime = result.ExecTime;
			UpdateTimings();
			UpdateValues();
			// Cleared only after UpdateTimings so all waiting since the previous result is charged
			// to this one.
			currentWaitTime = 0;
		}

		private ExecutionState lastExecState;

		public void ChangeState(ExecutionState state)
		{
			// compress states for testing
			SocketState socketState = SocketState.Idle;
			// Run, RunFail and the final outcomes all count as Running, so only time spent in
			// Waiting accumulates as wait time.
			switch (state)
			{

				case ExecutionState.Run:
				case ExecutionState.RunFail:
				case ExecutionState.Passed:
				case ExecutionState.Failed:
				case ExecutionState.Error:
				case ExecutionState.Terminated:
					socketState = SocketState.Running;
					break;

				case ExecutionState.Waiting:
					socketState = SocketState.Waiting;
					break;

				case ExecutionState.Initializing:
				case ExecutionState.Idle:
				default:
					socketState = SocketState.Idle;
					break;
			}

			// add waiting time
			if (lastState == SocketState.Waiting)
			{
				// Example: if LastAction was set 3.5 s ago when the socket entered Waiting, 3.5 s
				// are added to both the pending wait and WaitTimeTotal; several Waiting spells
				// before one result add up.
				var ts = DateTime.Now.Subtract(LastAction);
				currentWaitTime += ts.TotalSeconds;
				WaitTimeTotal = WaitTimeTotal.Add(ts);
			}

			// Moved on every call so the next wait is measured from this transition.
			LastAction = DateTime.Now;
			lastState = socketState;
		}

		#region Private Methods
		private void UpdateTimings()
		{
			// Restamping here means a socket that goes from a result straight into Waiting
			// measures from the result until ChangeState restamps it.
			LastAction = DateTime.Now;

			// exec time
			var execTimeSpan = TimeSpan.FromSeconds(currentExecTime);
			ExecTimeTotal = ExecTimeTotal.Add(execTimeSpan);

			// Example: an ExecTimeTotal of 12 s after 3 executions gives an average of 4 s.
			if (totalExecutions > 0)
				ExecTimeAvg = TimeSpan.FromSeconds(execTimeTotal.TotalSeconds / totalExecutions);

			if (currentExecTime >= execTimeMax.TotalSeconds)
				ExecTimeMax = TimeSpan.FromSeconds(currentExecTime);

			// Zero means no minimum yet, so the first result always sets it; results of 2.5 s then
			// 1.8 s leave 1.8 s, while a 0 s result stores zero, which the next result replaces.
			if (execTimeMin.Equals(TimeSpan.Zero) || currentExecTime <= execTimeMin.TotalSeconds)
				ExecTimeMin = TimeSpan.FromSeconds(currentExecTime);

			// wait time

			if (totalExecutions > 0)
				WaitTimeAvg = TimeSpan.FromSeconds(waitTimeTotal.TotalSeconds / totalExecutions);

			// Wait minimum and maximum use only the wait gathered for this result, while the
			// average divides the running WaitTimeTotal by the result count.
			if (currentWaitTime >= waitTimeMax.TotalSeconds)
				WaitTimeMax = TimeSpan.FromSeconds(currentWaitTime);

			// A result with no waiting yields zero, which, as with the execution minimum, counts
			// as unset at the next comparison.
			if (waitTimeMin.Equals(TimeSpan.Zero) || currentWaitTime <= waitTimeMin.TotalSeconds)
				WaitTimeMin = TimeSpan.FromSeconds(currentWaitTime);
		}

		private void UpdateValues()
		{
			// Example: 3 passed and 1 failed of 4 give 75.00 and 25.00 percent; with no executions
			// the previous percentages remain.
			if (totalExecutions > 0)
			{
				PassedPercent = 100d * passed / totalExecutions;
				FailedPercent = 100d * failed / totalExecutions;
				ErrorsPercent = 100d * errors / totalExecutions;
				OtherPercent = 100d * other / totalExecutions;
			}
		}
		#endregion
	}
}
