/*
 * Turns TestStand UI messages into updates of the operator interface. When Prism loads this
 * MEF-exported module, Initialize registers one handler per message code with TestController, and
 * each handler reads the message's StringData and NumericData. System-scoped handlers publish
 * through the imported SystemStatus or act on all test sockets. UUT-scoped handlers look up the
 * ExecutionInfo of the sending execution and clear it if it still holds data from the previous
 * UUT. They then write values, status, station info or a picture into it. Value messages share an
 * optional "[group]" prefix syntax parsed by two regexes, and a helper steps through the project's
 * station list for rotation.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared;
using RENDANOR.TUI.Shared.Base;
using NationalInstruments.TestStand.Interop.API;
using Prism.Events;
using Prism.Mef.Modularity;
using Prism.Modularity;
using System.Text.RegularExpressions;
using NLog;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Exported both as a plain MEF part and as a Prism module, so the module catalog can create it
    /// and call Initialize.
    /// </summary>
    [Export]
    [ModuleExport(typeof(UIUserMessageParser))]
    public class UIUserMessageParser : ModuleBase
    {
        /// <summary>
        /// Supplied by MEF composition; the system-level handlers raise their updates and status
        /// messages through this shared object.
        /// </summary>
        [Import]
        private SystemStatus status;

        /// <summary>
        /// Without a leading bracket group 2 is empty, so the value lands in an unnamed group. Text
        /// after the bracket is not trimmed: "[Limits] Vcc" gives the name " Vcc" with its space.
        /// </summary>
        private static Regex regexSetValNum = new Regex("^(\\[(.*?)\\])?(.*)$"); // Match [NisStandardMappings] Test to [NisStandardMappings] and Test
        /// <summary>
        /// The lazy name capture stops at the first pipe, so "A|B|C" yields name "A" and value
        /// "B|C". Text with no pipe does not match this pattern.
        /// </summary>
        private static Regex regexSetValStr = new Regex("^(\\[(.*?)\\])?(.*?)\\|(.*)$"); // Match [NisStandardMappings] Test|Test1 to [NisStandardMappings], Test and Test1
        /// <summary>
        /// Separate NLog logger named "result", written only by LogUutResult, so configuration can
        /// route result records apart from AppLog.
        /// </summary>
        private static Logger resultlog = LogManager.GetLogger("result");

        /// <summary>
        /// Entry point Prism calls once the module is loaded; handlers exist only after this runs.
        /// </summary>
        public override void Initialize()
        {
            RegisterMessageHandlers();
        }

        /// <summary>
        /// Each call binds a numeric message code and its enum name to a lambda. TestController
        /// dispatches incoming UI messages to the matching handler.
        /// </summary>
        public void RegisterMessageHandlers()
        {
            // System msgs
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysClearValues, UserMsg.UserMsg_SysClearValues.ToString(), x => UserMsg_SysClearValues(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysGuiCmd, UserMsg.UserMsg_SysGuiCmd.ToString(), x => UserMsg_SysGuiCmd(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysLog, UserMsg.UserMsg_SysLog.ToString(), x => UserMsg_SysLog(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysSetNumValue, UserMsg.UserMsg_SysSetNumValue.ToString(), x => UserMsg_SysSetNumValue(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysSetStrValue, UserMsg.UserMsg_SysSetStrValue.ToString(), x => UserMsg_SysSetStrValue(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysStatusBar, UserMsg.UserMsg_SysStatusBar.ToString(), x => UserMsg_SysStatusBar(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysStatusMsg, UserMsg.UserMsg_SysStatusMsg.ToString(), x => UserMsg_SysStatusMsg(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysSocketDisabled, UserMsg.UserMsg_SysSocketDisabled.ToString(), x => UserMsg_SysSocketDisabled(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_SysRotateStations, UserMsg.UserMsg_SysRotateStations.ToString(), x => UserMsg_SysRotateStations(x));

            // UUT msgs
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutClearValues, UserMsg.UserMsg_UutClearValues.ToString(), x => UserMsg_UutClearValues(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutResultData, UserMsg.UserMsg_UutResultData.ToString(), x => UserMsg_UutResultData(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutResultStatus, UserMsg.UserMsg_UutResultStatus.ToString(), x => UserMsg_UutResultStatus(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutSetNumValue, UserMsg.UserMsg_UutSetNumValue.ToString(), x => UserMsg_UutSetNumValue(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutSetSerialNr, UserMsg.UserMsg_UutSetSerialNr.ToString(), x => UserMsg_UutSetSerialNr(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutSetPicture, UserMsg.UserMsg_UutSetPicture.ToString(), x => UserMsg_UutSetPicture(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutSetStrValue, UserMsg.UserMsg_UutSetStrValue.ToString(), x => UserMsg_UutSetStrValue(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutStationInfo, UserMsg.UserMsg_UutStationInfo.ToString(), x => UserMsg_UutStationInfo(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutStatusMsg, UserMsg.UserMsg_UutStatusMsg.ToString(), x => UserMsg_UutStatusMsg(x));
            TestController.RegisterUIMessageHandler((int)UserMsg.UserMsg_UutSubProgress, UserMsg.UserMsg_UutSubProgress.ToString(), x => UserMsg_UutSubProgress(x));
        }

        /// <summary>
        /// Codes carried in the UIMessage event number; the Sys range starts at 10100 and the Uut
        /// range at 11000.
        /// </summary>
        private enum UserMsg
        {
            UserMsg_SysStatusValue = 10100,
            UserMsg_SysStatusMsg = 10110,
            UserMsg_SysStatusBar = 10120,
            UserMsg_SysLog = 10200,
            UserMsg_SysClearValues = 10300,
            UserMsg_SysSetStrValue = 10310,
            UserMsg_SysSetNumValue = 10320,
            UserMsg_SysStatistics = 10400,
            UserMsg_SysGuiCmd = 10500,
            UserMsg_SysSocketDisabled = 10600,
            UserMsg_SysRotateStations = 10610,
            UserMsg_UutStatus = 11000,
            UserMsg_UutStationInfo = 11010,
            UserMsg_UutReportHeader = 11020,
            UserMsg_UutResultStatus = 11100,
            UserMsg_UutStatusMsg = 11110,
            UserMsg_UutResultData = 11120,
            UserMsg_UutClearValues = 11300,
            UserMsg_UutSetStrValue = 11310,
            UserMsg_UutSetNumValue = 11320,
            UserMsg_UutSetSerialNr = 11330,
            UserMsg_UutSetPicture = 11340,
            UserMsg_UutSubProgress = 11400
        }
        /// <summary>
        /// Meaning of NumericData for UutResultData messages: 0 means StringData is inline content,
        /// 1 means it is a report path.
        /// </summary>
        enum MessageContentType
        {
            Content = 0,
            URL = 1
        }

        /// <summary>
        /// Resets stale UUT data like the other UUT handlers, then only logs a warning.
        /// </summary>
        private void UserMsg_ShowCustomReport(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            AppLog.Warn("ShowCustomReport message is currently not implemented");
        }
        /// <summary>
        /// "_all_" (any case) is turned into an empty group name before the delete is raised. Any
        /// other text is used as the group to delete.
        /// </summary>
        private void UserMsg_SysClearValues(UIMessage msg)
        {
            var groupName = string.Empty;
            if (msg.StringData.ToLower() != "_all_") { groupName = msg.StringData; }
            status.RaiseSystemEnVarUpdate(new EnvVar(groupName, string.Empty, null), EnvVarAction.delete);
        }
        /// <summary>
        /// Ignored unless sent by the root execution. StringData is "command|args…" and only the
        /// lowercased first part is switched on. Unrecognised commands fall through after the debug
        /// log.
        /// </summary>
        private void UserMsg_SysGuiCmd(UIMessage msg)
        {
            if (msg.Execution != TestController.RootExecution) { return; }
            AppLog.Debug("GuiCmd: {0}", msg.StringData);
            // Trimmed before splitting so surrounding whitespace does not become part of the
            // command name.
            var parts = msg.StringData.Trim().Split('|');
            switch (parts[0].ToLower())
            {
                case "reset_errors":
                    TestController.ClearErrorData();
                    AppLog.Info("Cleared all error data by GUI command");
                    break;
            }
        }
        /// <summary>
        /// NumericData carries the id of the socket execution to disable, not the sender's id.
        /// </summary>
        private void UserMsg_SysSocketDisabled(UIMessage msg)
        {
            // only applying this message for the RootExecution
            if (msg.Execution != TestController.RootExecution) { return; }

            var statusText = msg.StringData.Trim();
            AppLog.Debug("UserMsg_SysSocketDisabled! execId:{0}, statustext: '{1}'", (int)msg.NumericData, statusText);
            var execInfo = TestController.FindExecution((int)msg.NumericData);
            if (execInfo == null) { return; } // execution not found or error
            ResetExecInfoIfRequired(execInfo);
            execInfo.Status = ExecutionState.Disabled;
            // An empty or whitespace-only text falls back to the localized "disabled" resource
            // string.
            execInfo.StatusMessage = string.IsNullOrEmpty(statusText) ? Shared.Properties.Resources.CORE_TXT_disabled : statusText;
        }
        /// <summary>
        /// NumericData is the step offset. Every socket with a non-empty StationId moves to the
        /// station that many places away in the project's station list. Any exception is caught and
        /// only logged at debug level.
        /// </summary>
        private void UserMsg_SysRotateStations(UIMessage msg)
        {
            try
            {
                var offset = (int)msg.NumericData;
                foreach (var execInfo in TestController.AllTestSockets.Where(x => !string.IsNullOrEmpty(x.StationId)))
                {
                    var next = getNextStation(execInfo.StationId, offset);
                    if (next == null)
                    {
                        AppLog.Debug($"UserMsg_SysRotateStations: could not find next station relative to {execInfo.StationId} (offset:{offset}). Check your project's station configuration!");
                    }
                    // When no next station is found, the socket's StationId is set to an empty
                    // string. Later rotations then skip that socket because of the filter above.
                    execInfo.StationId = next?.Id ?? "";
                }
            }
            catch (Exception ex)
            {
                AppLog.Debug(ex, "Error in UserMsg_SysRotateStations");
            }
        }
        private void UserMsg_SysLog(UIMessage msg)
        {
            AppLog.Info("SysLog: {0}", msg.StringData);
        }
        /// <summary>
        /// Group and name come from StringData, and the number comes from NumericData. The message
        /// is dropped when no value name results.
        /// </summary>
        private void UserMsg_SysSetNumValue(UIMessage msg)
        {
            string groupname, valuename;
            double value;
            ParseValueMessage(msg, out groupname, out valuename, out value);
            if (string.IsNullOrEmpty(valuename)) { return; }
            status.RaiseSystemEnVarUpdate(new EnvVar(groupname, valuename, value), EnvVarAction.update);
        }
        /// <summary>
        /// Like the numeric variant, but group, name and value all come from a "[group]name|value"
        /// string.
        /// </summary>
        private void UserMsg_SysSetStrValue(UIMessage msg)
        {
            string groupname, valuename, value;
            ParseValueMessage(msg, out groupname, out valuename, out value);
            if (string.IsNullOrEmpty(valuename)) { return; }
            status.RaiseSystemEnVarUpdate(new EnvVar(groupname, valuename, value), EnvVarAction.update);
        }
        /// <summary>
        /// NumericData selects the status bar field and StringData is its text; TestController
        /// interprets both.
        /// </summary>
        private void UserMsg_SysStatusBar(UIMessage msg)
        {
            TestController.RaiseStatusBarUpdate((int)msg.NumericData, msg.StringData);
        }
        /// <summary>
        /// NumericData is cast to SystemMessageType, and the sending execution's id becomes the
        /// message source.
        /// </summary>
        private void UserMsg_SysStatusMsg(UIMessage msg)
        {
            try
            {
                status.RaiseNewSystemStatusMessage(new SystemStatusMessage
                {
                    Message = msg.StringData,
                    MsgType = (SystemMessageType)(int)msg.NumericData,
                    Source = msg.Execution.Id.ToString(),
                    Timestamp = DateTime.Now
                });
            }
            catch
            {
                AppLog.Warn("Invalid SysStatusMsg (UIMessage) received. [ExecId]:{0}, [numeric]:{1}, [string]:{2}", msg.Execution.Id, msg.NumericData, msg.StringData);
            }
        }
        /// <summary>
        /// The UUT-scoped handlers share a pattern. They find the ExecutionInfo for the sending
        /// execution, return quietly if none exists, and reset it if it still holds the last UUT's
        /// data before writing.
        /// </summary>
        private void UserMsg_UutClearValues(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            // "_all_" (any case) empties all of the UUT's values; any other text clears only that
            // group.
            if (msg.StringData.ToLower() == "_all_")
            {
                execInfo.EnvVars.Clear();
                AppLog.Trace("UUT data cleared (thread:{0})", msg.Thread.Id);
            }
            else
            {
                AppLog.Trace("UUT data group cleared (group:{0}, thread:{1})", msg.StringData, msg.Thread.Id);
                execInfo.EnvVars.ClearGroup(msg.StringData);
            }
        }
        /// <summary>
        /// Only the URL type (NumericData 1) does anything, adding StringData as a report path.
        /// Content type just logs, and any other number is ignored.
        /// </summary>
        private void UserMsg_UutResultData(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            // content data
            if ((MessageContentType)(int)msg.NumericData == MessageContentType.Content)
            {
                AppLog.Debug("UutResultData message with 'content' type is not (yet) implemented!");
                return;
            }
            else if ((MessageContentType)(int)msg.NumericData == MessageContentType.URL)
            {
                execInfo.ExecResult.AddReport(msg.StringData);
                AppLog.Trace("UserMsg_UutResultData: Adding UUT report path '{0}'", msg.StringData);
                return;
            }
        }
        /// <summary>
        /// StringData is parsed into ExecutionState by name, ignoring case. Enum.Parse also accepts
        /// a numeric string such as "2". Text that fails to parse sets the state to Unknown.
        /// </summary>
        private void UserMsg_UutResultStatus(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);
            ExecutionState state;
            try
            {
                state = (ExecutionState)Enum.Parse(typeof(ExecutionState), msg.StringData, true);
            }
            catch
            {
                state = ExecutionState.Unknown;
                AppLog.Debug("unknown resultstatus '{0}' for UserMsg_UutResultStatus for uut {1}", msg.StringData, execInfo.Id);
            }
            execInfo.Status = state;
        }
        /// <summary>
        /// Uses the numeric overload of ParseValueMessage. Values are stored on this UUT only,
        /// unlike the Sys variant.
        /// </summary>
        private void UserMsg_UutSetNumValue(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            string groupname, valuename;
            double value;
            ParseValueMessage(msg, out groupname, out valuename, out value);
            if (string.IsNullOrEmpty(valuename)) { return; }

            execInfo.EnvVars.SetValue(groupname, valuename, value);
        }
        /// <summary>
        /// Besides the serial number, TestType, ProductCode and ExecMode are copied from the
        /// execution's runtime variables when present. Each is also mirrored into the "_info_"
        /// value group so it shows alongside other UUT values.
        /// </summary>
        private void UserMsg_UutSetSerialNr(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            var serialnr = msg.StringData.Trim();
            execInfo.SerialNr = serialnr;
            AppLog.Debug("Updating UUT serialnr to '{0}' in execution {1}", serialnr, msg.Execution.Id);
            if (msg.Execution.RunTimeVariables.Exists("TestType", 0))
            {
                execInfo.TestType = msg.Execution.RunTimeVariables.GetValString("TestType", 0);
                execInfo.EnvVars.SetValue("_info_", "TestType", execInfo.TestType);
            }
            if (msg.Execution.RunTimeVariables.Exists("ProductCode", 0))
            {
                execInfo.ProductInfo = msg.Execution.RunTimeVariables.GetValString("ProductCode", 0);
                execInfo.EnvVars.SetValue("_info_", "ProductCode", execInfo.ProductInfo);
            }
            if (msg.Execution.RunTimeVariables.Exists("ExecMode", 0))
            {
                execInfo.ExecMode = msg.Execution.RunTimeVariables.GetValString("ExecMode", 0);
                execInfo.EnvVars.SetValue("_info_", "ExecMode", execInfo.ExecMode);
            }
        }
        /// <summary>
        /// StringData is a picture path or URI; an empty string clears the picture.
        /// </summary>
        private void UserMsg_UutSetPicture(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            var picturePath = msg.StringData.Trim();
            AppLog.Trace("UUT picture URL: '{0}' in execution {1}", picturePath, msg.Execution.Id);
            try
            {
                if (!string.IsNullOrEmpty(picturePath))
                {
                    // OnLoad reads the whole image now, so the source is not held open.
                    // IgnoreImageCache makes a changed file at the same path load fresh instead of
                    // coming from the WPF image cache.
                    execInfo.UutPicture = BitmapFrame.Create(new Uri(picturePath),
                        BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
                }
                else
                {
                    execInfo.UutPicture = null;
                }
            }
            catch (Exception ex)
            {
                AppLog.Trace(ex, "Error while setting UUT picture URL: '{0}' in execution {1}", picturePath, msg.Execution.Id);
                execInfo.UutPicture = null;
            }
        }
        private void UserMsg_UutSetStrValue(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);

            string groupname, valuename, value;
            ParseValueMessage(msg, out groupname, out valuename, out value);
            if (string.IsNullOrEmpty(valuename)) { return; }
            execInfo.EnvVars.SetValue(groupname, valuename, value);

        }
        private void UserMsg_UutStatusMsg(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);
            execInfo.StatusMessage = msg.StringData.Trim();
        }
        /// <summary>
        /// Progress is taken only when NumericData is in 0..100; out-of-range numbers keep the
        /// previous value while the text is still replaced.
        /// </summary>
        private void UserMsg_UutSubProgress(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);
            if (msg.NumericData >= 0 && msg.NumericData <= 100) { execInfo.SubProgressValue = (int)msg.NumericData; }
            // Carriage returns are stripped first and line feeds then become Environment.NewLine.
            // For example, "a\r\nb" and "a\nb" both end as "a" + NewLine + "b" with no doubled
            // breaks.
            execInfo.SubProgressText = msg.StringData.Replace("\r", "").Replace("\n", Environment.NewLine);
        }
        /// <summary>
        /// StringData is the station id, and NumericData is the panel number, used only when
        /// PanelIdSource says panels come from this message.
        /// </summary>
        private void UserMsg_UutStationInfo(UIMessage msg)
        {
            var execInfo = TestController.FindExecution(msg.Execution.Id);
            if (execInfo == null) { return; }
            ResetExecInfoIfRequired(execInfo);
            execInfo.StationId = msg.StringData.Trim();
            if (TestController.PanelIdSource == PanelIdSource.StationInfoMessage) { execInfo.PanelNr = (int)msg.NumericData; }

            // The display name is the Label of the first configured station whose Id matches
            // exactly, case-sensitive. With no station config the name is not looked up here.
            if (TestController.Project.StationConfig != null && TestController.Project.StationConfig.Count > 0)
            {
                execInfo.StationName = TestController.Project.StationConfig.Where(x => x.Id.Equals(execInfo.StationId)).FirstOrDefault()?.Label;
            }

            // A missing match or an empty label falls back to showing the raw station id.
            if (string.IsNullOrEmpty(execInfo.StationName))
            {
                execInfo.StationName = execInfo.StationId;
            }
        }

        /// <summary>
        /// Must run before a UUT handler writes. Otherwise the first message for a new UUT would
        /// mix with, or later be wiped together with, data left from the previous UUT.
        /// </summary>
        private void ResetExecInfoIfRequired(ExecutionInfo execInfo)
        {
            if (execInfo.IsDataFromLastUut) { execInfo.Reset(); }
        }

        /// <summary>
        /// Returns null when fewer than two stations are configured or the current id is not found.
        /// An offset of 0 or one whose size reaches the count becomes 1. Overflow wraps to the
        /// first station, not modulo, and underflow wraps to the last. With 4 stations at index 2
        /// and offset 3, index 5 becomes 0; at index 0 with offset -1, index -1 becomes 3; offset 5
        /// is reset to 1.
        /// </summary>
        private TestStation getNextStation(string currentStationId, int offset)
        {
            var count = TestController.Project?.StationConfig?.Count ?? 0;
            if (count < 2) { return null; }
            if (offset == 0 || Math.Abs(offset) >= count) { offset = 1; }

            var currentStation = TestController.Project.StationConfig.Where(x => x.Id.Equals(currentStationId)).FirstOrDefault();
            if (currentStation == null) { return null; }
            var index = TestController.Project.StationConfig.IndexOf(currentStation) + offset;
            if (index >= count) { index = 0; }
            if (index < 0) { index = count - 1; }

            return TestController.Project.StationConfig[index];
        }

        /// <summary>
        /// Builds one NLog event whose message summarises serial, station_panel and result. Each
        /// UUT field is also attached as a named property so layouts and targets can write them as
        /// separate columns.
        /// </summary>
        private void LogUutResult(ExecutionInfo uut, LogLevel loglevel)
        {
            LogEventInfo le = new LogEventInfo(loglevel, "resultlog", $"UUT '{uut.SerialNr}' ({uut.StationId}_{uut.PanelNr}) completed with status '{uut.ResultValue}'");



            le.Properties["ErrorCode"] = uut.ErrorCode;
            le.Properties["ErrorMsg"] = uut.ErrorMsg;
            le.Properties["ExecEnd"] = uut.ExecEnd;
            le.Properties["ExecMode"] = uut.ExecMode;
            le.Properties["ExecStart"] = uut.ExecStart;
            le.Properties["ExecutionId"] = uut.ExecutionId;
            le.Properties["Id"] = uut.Id;
            le.Properties["InfoText"] = uut.InfoText;
            le.Properties["PanelNr"] = uut.PanelNr;
            le.Properties["ProductInfo"] = uut.ProductInfo;
            le.Properties["ResultValue"] = uut.ResultValue;
            le.Properties["SerialNr"] = uut.SerialNr;
            le.Properties["StationId"] = uut.StationId;
            le.Properties["TestType"] = uut.TestType;

            resultlog.Log(le);
        }


        /// <summary>
        /// String overload, used by the SetStrValue handlers. On a match group 2 is the bracketless
        /// group, group 3 the name and group 4 the value. Otherwise all three come back empty, so
        /// callers drop the message.
        /// </summary>
        private void ParseValueMessage(UIMessage msg, out string groupname, out string valuename, out string value)
        {
            // Example: "[Limits] Vcc|3.3" gives group "Limits", name " Vcc" and value "3.3", none
            // of them trimmed.
            var match = regexSetValStr.Match(msg.StringData);
            if (match != null && match.Groups.Count == 5)
            {
                groupname = match.Groups[2].Value;
                valuename = match.Groups[3].Value;
                value = match.Groups[4].Value;
            }
            else
            {
                AppLog.Debug("invalid message structure for string value. MsgId:{0}, Msg='{1}', thread:{2}", msg.Event, msg.StringData, msg.Thread.Id);
                groupname = string.Empty;
                valuename = string.Empty;
                value = string.Empty;
            }
        }

        /// <summary>
        /// Numeric overload: the regex only splits group and name. The number always comes from
        /// NumericData, whatever the parse outcome.
        /// </summary>
        private void ParseValueMessage(UIMessage msg, out string groupname, out string valuename, out double value)
        {
            var match = regexSetValNum.Match(msg.StringData);
            if (match != null && match.Groups.Count == 4)
            {
                groupname = match.Groups[2].Value;
                valuename = match.Groups[3].Value;
            }
            else
            {
                AppLog.Debug("invalid message structure for numeric value. MsgId:{0}, Msg='{1}', thread:{2}", msg.Event, msg.StringData, msg.Thread.Id);
                valuename = msg.StringData;
                groupname = string.Empty;
            }

            value = msg.NumericData;
        }

    }
}
