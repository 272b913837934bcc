/*
 * Holds the observable state of one test execution and the unit under test (UUT) it handles: its
 * identity, station and panel location, status, progress, result and error data, timing, and
 * collected environment variables. Almost every property setter passes its name constant and
 * backing field by reference to ChangePropertyValue. Status and PanelNr do extra work in their
 * setters: Status raises ExecutionStateChanged and can latch IsFailed, and PanelNr raises
 * PanelNrChanged. Reset clears the per-UUT result fields but keeps identity, location, status, the
 * boolean role flags and the timestamps. ExecResult is a plain auto-property outside both the
 * notification path and XML serialization.
 */
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace RENDANOR.TUI.Models
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show this object as an expandable node with
	/// its properties nested beneath it. The class-level ReadOnly(true) pairs with the per-property
	/// ReadOnly attributes below.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[ReadOnly(true)]
	public class ExecutionInfo : PropertyChangedBase
	{
		#region Property names (required for PropertyChanged event)
		/// <summary>
		/// Each constant must spell exactly the name of the property whose setter passes it, for
		/// example propEnvvars holds "EnvVars". A mismatch would report the change under a name no
		/// binding or grid property uses.
		/// </summary>
		const string propId = "Id";
		const string propBatchSerialNr = "BatchSerialNr";
		const string propDisplayName = "DisplayName";
		const string propEnvvars = "EnvVars";
		const string propErrorCode = "ErrorCode";
		const string propErrorMsg = "ErrorMsg";
		const string propExecEnd = "ExecEnd";
		const string propExecStart = "ExecStart";
		const string propExecMode = "ExecMode";
		const string propExecutionId = "ExecutionId";
		const string propIsController = "IsController";
		const string propIsEnabled = "IsEnabled";
		const string propIsExecuting = "IsExecuting";
		const string propIsDataFromLastUut = "IsDataFromLastUut";
		const string propIsFailed = "IsFailed";
		const string propIsTestSocket = "IsTestSocket";
		const string propInfoText = "InfoText";
		const string propPanelNr = "PanelNr";
		const string propUutPicture = "UutPicture";
		const string propProductId = "ProductId";
		const string propProductInfo = "ProductInfo";
		const string propPreBreakStatus = "PreBreakStatus";
		const string propProgressText = "ProgressText";
		const string propProgressValue = "ProgressValue";
		const string propResultData = "ResultData";
		const string propResultValue = "ResultValue";
		const string propSubProgressText = "SubProgressText";
		const string propSubProgressValue = "SubProgressValue";
		const string propSerialNr = "SerialNr";
		const string propStationId = "StationId";
		const string propStationName = "StationName";
		const string propStatus = "Status";
		const string propStatusMessage = "StatusMessage";
		const string propTestType = "TestType";
		#endregion

		#region Constants
		/// <summary>
		/// Used as the initial value of _productId and restored by Reset, so ProductId reads this
		/// marker rather than an empty string until a real id is assigned.
		/// </summary>
		const string DEFAULT_PRODUCT_ID = "unknown";
		#endregion

		#region Member fields
		/// <summary>
		/// Execution id and panel number start at -1 rather than 0 until a caller assigns them, and
		/// ToString prints that -1 as it stands.
		/// </summary>
		int _execId = -1;
		int _panel = -1;
		int _progressVal = 0;
		int _subprogressVal = 0;
		bool _isDataFromLastUut = false;
		bool _isFailed = false;
		bool _isController = false;
		bool _isExecuting = false;
		/// <summary>
		/// This is the only flag that starts true, so a new execution counts as enabled until a
		/// caller sets IsEnabled to false.
		/// </summary>
		bool _isEnabled = true;
		bool _isTestSocket = false;
		ImageSource _uutPicture = null;
		/// <summary>
		/// Both timestamps start at default(DateTime), which is DateTime.MinValue, and Reset leaves
		/// them unchanged.
		/// </summary>
		DateTime _execStart;
		DateTime _execEnd;
		ExecutionState _preBreakStatus;
		/// <summary>
		/// _status starts at the enum's zero value, and Reset does not assign Status at all, so the
		/// last status survives a Reset.
		/// </summary>
		ExecutionState _status;
		string _errorCode = string.Empty;
		string _errorMsg = string.Empty;
		string _execMode = string.Empty;
		string _id = string.Empty;
		string _displayName = string.Empty;
		string _batchSerialNr = string.Empty;
		string _serialNr = string.Empty;
		string _station = string.Empty;
		string _stationName = string.Empty;
		string _statusMsg = string.Empty;
		string _productId = DEFAULT_PRODUCT_ID;
		string _productInfo = string.Empty;
		string _progressText = string.Empty;
		string _subprogressText = string.Empty;
		string _resultData = string.Empty;
		string _resultValue = string.Empty;
		string _infoText = string.Empty;
		string _testType = string.Empty;
		/// <summary>
		/// Created once here. Reset empties this same instance in place, so any code holding the
		/// EnvVars reference sees it cleared.
		/// </summary>
		EnvVars _envvars = new EnvVars();
		#endregion

		#region Events
		/// <summary>
		/// ExecutionStateChanged carries the old and new state. PanelNrChanged carries only empty
		/// EventArgs, so its handlers must read PanelNr themselves.
		/// </summary>
		public event System.EventHandler<ExecutionStateChangedEventArgs> ExecutionStateChanged;
		public event System.EventHandler PanelNrChanged;
		#endregion

		#region Constructor
		/// <summary>
		/// Id is assigned through its property setter, so the new GUID string goes through
		/// ChangePropertyValue like any other change. ExecResult is never null after construction.
		/// </summary>
		public ExecutionInfo()
		{
			Id = Guid.NewGuid().ToString();
			ExecResult = new ExecutionResult();
		}
		#endregion

		#region Event raiser
		private void RaiseExecutionStateChanged(ExecutionState oldState, ExecutionState newState)
		{
			// Copying the delegate to a local first means a handler unsubscribing on another
			// thread between the null check and the call cannot turn the invocation into a null
			// call.
			var handler = ExecutionStateChanged;
			if (handler != null)
				handler(this, new ExecutionStateChangedEventArgs { OldExecState = oldState, NewExecState = newState });
		}
		#endregion

		#region Overrides
		public override string ToString()
		{
			// Reads the backing fields directly. An unassigned instance therefore prints
			// ProductId:unknown, ExecId:-1, Panel:-1 and DateTime.MinValue as ExecStart.
			return $"Serial:{_serialNr}, ProductId:{_productId}, ExecStart:{_execStart}, ExecId:{_execId}, Panel:{_panel}, Station:{_station}";
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Runs the parameterless constructor first, so the GUID and ExecResult exist before
		/// ExecutionId is set. IsFailed is already false by default, so assigning it here changes
		/// no value.
		/// </summary>
		public ExecutionInfo(int executionId)
			: this()
		{
			ExecutionId = executionId;
			IsFailed = false;
		}

		/// <summary>
		/// Clears only per-UUT data. Id, DisplayName, ExecutionId, Status, PanelNr, StationId,
		/// StationName, BatchSerialNr, IsController, IsExecuting, IsEnabled, IsTestSocket,
		/// ExecStart and ExecEnd keep their values. Each assignment goes through the property
		/// setter rather than the field.
		/// </summary>
		public void Reset()
		{
			// Calls Clear on whatever EnvVars instance is currently held, so EnvVars must not have
			// been set to null before Reset.
			this.EnvVars.Clear();
			ErrorCode = string.Empty;
			ErrorMsg = string.Empty;
			ExecResult = new ExecutionResult();
			ExecMode = string.Empty;
			InfoText = string.Empty;
			IsFailed = false;
			IsDataFromLastUut = false;
			UutPicture = null;
			// Only the pre-break status is returned to Idle. The live Status is left as it was, so
			// no ExecutionStateChanged event is raised by Reset.
			PreBreakStatus = ExecutionState.Idle;
			ProductId = DEFAULT_PRODUCT_ID;
			// ProductInfo and, below, ResultData become null here, although they start as
			// string.Empty. Code reading them after a Reset must handle null as well as empty.
			ProductInfo = null;
			ProgressText = string.Empty;
			SubProgressText = string.Empty;
			ProgressValue = 0;
			SubProgressValue = 0;
			ResultData = null;
			ResultValue = string.Empty;
			SerialNr = string.Empty;
			StatusMessage = string.Empty;
			TestType = string.Empty;
		}
		#endregion

		#region Exposed properties

		#region Standard / Basic information
		/// <summary>
		/// RefreshProperties.All tells a property grid to re-query every property when this one
		/// changes, not just repaint this row.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Execution Identifier (GUID)")]
		[LocalizedDisplayName(null, null, nameof(Id))]
		public string Id
		{
			get { return _id; }
			set { this.ChangePropertyValue(propId, ref _id, ref value); }
		}

		/// <summary>
		/// DisplayName is the one property marked ReadOnly(false), unlike the ReadOnly(true) used
		/// on the others and on the class.
		/// </summary>
		[LocalizedDisplayName("Display Name", null, nameof(DisplayName))]
		[LocalizedDescription("Display name of this execution", null, nameof(DisplayName))]
		[LocalizedCategory("Execution Info", null)]
		[ReadOnly(false)]
		public string DisplayName
		{
			get { return _displayName; }
			set { this.ChangePropertyValue(propDisplayName, ref _displayName, ref value); }
		}

		[RefreshProperties(RefreshProperties.All)]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("TestStand Execution ID")]
		public int ExecutionId
		{
			get { return _execId; }
			// Defaults to -1. The int constructor is the only place in this class that assigns it
			// besides a direct set.
			set { this.ChangePropertyValue(propExecutionId, ref _execId, ref value); }
		}

		[LocalizedDisplayName("Serial Number", null, nameof(SerialNr))]
		[Category("UUT Info")]
		[ReadOnly(true)]
		[Description("UUT Serial Number")]
		[RefreshProperties(RefreshProperties.All)]
		public string SerialNr
		{
			get { return _serialNr; }
			set { this.ChangePropertyValue(propSerialNr, ref _serialNr, ref value); }
		}

		[LocalizedDisplayName("Batch Serial Number", null, nameof(BatchSerialNr))]
		[Category("UUT Info")]
		[ReadOnly(true)]
		[Description("UUT Batch Serial Number")]
		[RefreshProperties(RefreshProperties.All)]
		public string BatchSerialNr
		{
			get { return _batchSerialNr; }
			set { this.ChangePropertyValue(propBatchSerialNr, ref _batchSerialNr, ref value); }
		}
		#endregion

		#region UUT location information
		[LocalizedDisplayName("Station ID", null, nameof(StationId))]
		[Category("UUT Location")]
		[ReadOnly(true)]
		[Description("ID of current station that handles this UUT")]
		public string StationId
		{
			get { return _station; }
			set { this.ChangePropertyValue(propStationId, ref _station, ref value); }
		}

		[LocalizedDisplayName("Station Name", null, nameof(StationName))]
		[Category("UUT Location")]
		[ReadOnly(true)]
		[Description("Name of current station that handles this UUT")]
		public string StationName
		{
			get { return _stationName; }
			set { this.ChangePropertyValue(propStationName, ref _stationName, ref value); }
		}

		[LocalizedDisplayName("Panel Id", null, nameof(PanelNr))]
		[Category("UUT Location")]
		[ReadOnly(true)]
		[Description("Number of panel that holds this UUT")]
		public int PanelNr
		{
			get { return _panel; }
			set
			{
				// The equality check comes first, so assigning the current panel number again does
				// nothing and, in particular, does not fire PanelNrChanged.
				if (value != _panel)
				{
					this.ChangePropertyValue(propPanelNr, ref _panel, ref value);
					// update everything once if the panel changed
					if (PanelNrChanged != null)
						PanelNrChanged(this, new System.EventArgs());
				}
			}
		}
		#endregion

		[LocalizedDisplayName("UUT Picture", null, nameof(UutPicture))]
		[Category("UUT Info")]
		[ReadOnly(true)]
		[Description("Cached UUT picture object")]
		public ImageSource UutPicture
		{
			get { return _uutPicture; }
			set { this.ChangePropertyValue(propUutPicture, ref _uutPicture, ref value); }
		}

		#region Result information
		[LocalizedDisplayName("Status", null, nameof(Status))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Status of this UUT")]
		[RefreshProperties(RefreshProperties.All)]
		public ExecutionState Status
		{
			get { return _status; }
			set
			{
				// The old value is captured before the call, because ChangePropertyValue receives
				// _status by reference and may overwrite it.
				var oldStatus = _status;
				// ExecutionStateChanged is raised only when ChangePropertyValue returns true, with
				// the captured old state and the new value.
				if (this.ChangePropertyValue(propStatus, ref _status, ref value))
					RaiseExecutionStateChanged(oldStatus, value);

				// This check runs whether or not the status changed, and it only ever sets
				// IsFailed to true. For example, Running to RunFail to another state leaves
				// IsFailed true until Reset or a direct assignment clears it.
				if (value == ExecutionState.RunFail)
				{
					IsFailed = true;
				}
			}
		}

		/// <summary>
		/// RefreshProperties.None means changing the pre-break status does not make a property grid
		/// re-query the other properties.
		/// </summary>
		[LocalizedDisplayName("Status before break", null, nameof(PreBreakStatus))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Status of this UUT before break occurred")]
		[RefreshProperties(RefreshProperties.None)]
		public ExecutionState PreBreakStatus
		{
			get { return _preBreakStatus; }
			set { this.ChangePropertyValue(propPreBreakStatus, ref _preBreakStatus, ref value); }
		}

		[LocalizedDisplayName("Result Value", null, nameof(ResultValue))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("")]
		public string ResultValue
		{
			get { return _resultValue; }
			set { this.ChangePropertyValue(propResultValue, ref _resultValue, ref value); }
		}

		/// <summary>
		/// Reset writes DEFAULT_PRODUCT_ID back here rather than an empty string.
		/// </summary>
		[LocalizedDisplayName("Product Id", null, nameof(ProductId))]
		[Category("UUT Info")]
		[ReadOnly(true)]
		[Description("Product Identifier for this UUT (part nr, mlfb, etc)")]
		public string ProductId
		{
			get { return _productId; }
			set { this.ChangePropertyValue(propProductId, ref _productId, ref value); }
		}

		[LocalizedDisplayName("Product Info", null, nameof(ProductInfo))]
		[Category("UUT Info")]
		[ReadOnly(true)]
		[Description("Product Information for this UUT (Product name, code, etc)")]
		public string ProductInfo
		{
			get { return _productInfo; }
			set { this.ChangePropertyValue(propProductInfo, ref _productInfo, ref value); }
		}

		[LocalizedDisplayName("Result Data", null, nameof(ResultData))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("")]
		public string ResultData
		{
			get { return _resultData; }
			set { this.ChangePropertyValue(propResultData, ref _resultData, ref value); }
		}
		#endregion

		#region Execution Information (Test results, status, progress)
		[LocalizedDisplayName("Status Message", null, nameof(StatusMessage))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Trace info of currently execution code section")]
		public string StatusMessage
		{
			get { return _statusMsg; }
			set { this.ChangePropertyValue(propStatusMessage, ref _statusMsg, ref value); }
		}

		[LocalizedDisplayName("Test Type", null, nameof(TestType))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Test Type (defined by RuntimeVariables in Sequence")]
		public string TestType
		{
			get { return _testType; }
			set { this.ChangePropertyValue(propTestType, ref _testType, ref value); }
		}

		[LocalizedDisplayName("Exec Mode", null, nameof(ExecMode))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Exec Mode (defined by RuntimeVariables in Sequence")]
		public string ExecMode
		{
			get { return _execMode; }
			set { this.ChangePropertyValue(propExecMode, ref _execMode, ref value); }
		}

		[LocalizedDisplayName("Progress Text", null, nameof(ProgressText))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Detailed information about currently executing test steps")]
		public string ProgressText
		{
			get { return _progressText; }
			set { this.ChangePropertyValue(propProgressText, ref _progressText, ref value); }
		}

		[LocalizedDisplayName("Subprogress Text", null, nameof(SubProgressText))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Detailed information about currently executing subprocess")]
		public string SubProgressText
		{
			get { return _subprogressText; }
			set { this.ChangePropertyValue(propSubProgressText, ref _subprogressText, ref value); }
		}

		/// <summary>
		/// No range check is made. Any int passed by the caller is stored, and Reset returns it to
		/// 0.
		/// </summary>
		[LocalizedDisplayName("Progress Value", null, nameof(ProgressValue))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Information about completeness of test / step (defined by test sequence)")]
		public int ProgressValue
		{
			get { return _progressVal; }
			set { this.ChangePropertyValue(propProgressValue, ref _progressVal, ref value); }
		}

		/// <summary>
		/// Like ProgressValue, this is stored without clamping. A value outside 0 to 100 is kept as
		/// given even though the description speaks of percent.
		/// </summary>
		[LocalizedDisplayName("Subprogress Value", null, nameof(SubProgressValue))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Information about completeness of subprogress (defined by test sequence) in percent")]
		public int SubProgressValue
		{
			get { return _subprogressVal; }
			set { this.ChangePropertyValue(propSubProgressValue, ref _subprogressVal, ref value); }
		}

		/// <summary>
		/// The code is kept as a string. Reset sets it to string.Empty rather than "0", so an empty
		/// code and "0" are distinct values here.
		/// </summary>
		[LocalizedDisplayName("Error Code", null, nameof(ErrorCode))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Code of last received error (0=no error)")]
		public string ErrorCode
		{
			get { return _errorCode; }
			set { this.ChangePropertyValue(propErrorCode, ref _errorCode, ref value); }
		}

		[LocalizedDisplayName("Error Message", null, nameof(ErrorMsg))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Detailed error information")]
		public string ErrorMsg
		{
			get { return _errorMsg; }
			set { this.ChangePropertyValue(propErrorMsg, ref _errorMsg, ref value); }
		}

		[LocalizedDisplayName("Is Failed (during run)", null, nameof(IsFailed))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Indicates if UUT failure was detected already before end of test")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsFailed
		{
			// Besides direct assignment, the Status setter sets this to true whenever Status is
			// set to RunFail. Reset and the int constructor set it back to false.
			get { return _isFailed; }
			set { this.ChangePropertyValue(propIsFailed, ref _isFailed, ref value); }
		}

		[LocalizedDisplayName("Is data from last UUT", null, nameof(IsDataFromLastUut))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Indicates if UUT data is displayed from last UUT")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsDataFromLastUut
		{
			get { return _isDataFromLastUut; }
			set { this.ChangePropertyValue(propIsDataFromLastUut, ref _isDataFromLastUut, ref value); }
		}

		[LocalizedDisplayName("Is Controller", null, nameof(IsController))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Indicates if execution represents a controller sequence")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsController
		{
			get { return _isController; }
			set { this.ChangePropertyValue(propIsController, ref _isController, ref value); }
		}

		[LocalizedDisplayName("Is Executing", null, nameof(IsExecuting))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Indicates if execution is started (doesn't mean that test is started)")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsExecuting
		{
			get { return _isExecuting; }
			set { this.ChangePropertyValue(propIsExecuting, ref _isExecuting, ref value); }
		}

		[LocalizedDisplayName("Is Enabled", null, nameof(IsEnabled))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Indicates if execution is enabled")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { this.ChangePropertyValue(propIsEnabled, ref _isEnabled, ref value); }
		}

		[LocalizedDisplayName("Is TestSocket", null, nameof(IsTestSocket))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Indicates if execution is a test socket")]
		[RefreshProperties(RefreshProperties.All)]
		public bool IsTestSocket
		{
			get { return _isTestSocket; }
			set { this.ChangePropertyValue(propIsTestSocket, ref _isTestSocket, ref value); }
		}

		[LocalizedDisplayName("Infotext", null, nameof(InfoText))]
		[Category("Result Info")]
		[ReadOnly(true)]
		[Description("Additional execution information (depends on test sequence)")]
		public string InfoText
		{
			get { return _infoText; }
			set { this.ChangePropertyValue(propInfoText, ref _infoText, ref value); }
		}
		#endregion

		/// <summary>
		/// Carries no property-level ReadOnly attribute, and Bindable(false) marks it as not meant
		/// for data binding.
		/// </summary>
		[LocalizedDisplayName("Environment Variables", null, nameof(EnvVars))]
		[Category("Execution Info")]
		[Bindable(false)]
		[Description("List of variables the UUT may collect during execution for monitoring and analysis")]
		[RefreshProperties(RefreshProperties.All)]
		public EnvVars EnvVars
		{
			get { return _envvars; }
			// Replacing the instance through this setter means Reset will clear the new instance,
			// not the one that was held before.
			set { this.ChangePropertyValue(propEnvvars, ref _envvars, ref value); }
		}

		#region Time information
		/// <summary>
		/// Neither timestamp is cleared by Reset, so after a Reset both still hold the previous
		/// run's times until a caller overwrites them.
		/// </summary>
		[LocalizedDisplayName("Exec Start", null, nameof(ExecStart))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("Start time of execution (time of identification / end of PreUUT)")]
		public DateTime ExecStart
		{
			get { return _execStart; }
			set { this.ChangePropertyValue(propExecStart, ref _execStart, ref value); }
		}

		[LocalizedDisplayName("Exec End", null, nameof(ExecEnd))]
		[Category("Execution Info")]
		[ReadOnly(true)]
		[Description("End time of execution (time of 'TestCompleted' callback)")]
		public DateTime ExecEnd
		{
			get { return _execEnd; }
			set { this.ChangePropertyValue(propExecEnd, ref _execEnd, ref value); }
		}
		#endregion

		/// <summary>
		/// Unlike the other properties, this auto-property bypasses ChangePropertyValue, so
		/// replacing it, including in Reset, produces no change notification. XmlIgnore keeps it
		/// out of XmlSerializer output and input.
		/// </summary>
		[LocalizedDisplayName("Execution Result Object", null, nameof(ExecResult))]
		[Category("Execution Result Object")]
		[ReadOnly(true)]
		[Bindable(false)]
		[Description("Data of bound execution result object")]
		[XmlIgnore]
		public ExecutionResult ExecResult { get; set; }
		#endregion
	}
}
