/*
 * Keeps the application-wide status shown by the UI: the status value, the latest message and its
 * type, a latched error flag, a buffer of recent messages, environment variables and the list of
 * application warnings. State changes travel through the Prism event aggregator. The Raise methods
 * only log and publish, and the handlers subscribed in the constructor apply the changes on the UI
 * thread. MEF injects AppSettings after construction, and its setter creates the message buffer,
 * so SetSystemMsg and MaxLogMessages need that import first. Once an error message arrives, the
 * displayed message stays frozen until a Clear message resets the flag.
 */
using RENDANOR.Common;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.CommandService;
using NLog;
using Prism.Commands;
using Prism.Events;
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonServiceLocator;

namespace RENDANOR.TUI.Models
{
    [Export]
    public class SystemStatus : PropertyChangedBase
    {
        #region Fields
        private SystemStatusValue _status;
        private SystemMessageType _msgType;
        private string _message;
        private Logger logger = LogManager.GetLogger("Application");
        private bool _errorPresentFlag;
        private EnvVars envvars = new EnvVars();
        private ObservableCollection<ApplicationWarning> _warnings = new ObservableCollection<ApplicationWarning>();
        /// <summary>
        /// Starts at 0 and changes only through MaxLogMessages; the initial buffer size comes from
        /// the settings instead.
        /// </summary>
        private int maxmsg;
        /// <summary>
        /// Resolved from the service locator as a field initializer, which runs before the
        /// constructor subscribes, so the locator must be configured before this class is created.
        /// </summary>
        private IEventAggregator SharedEvents = ServiceLocator.Current.GetInstance<IEventAggregator>();
        #endregion

        #region AutoProperties
        public ObservableRingBuffer<SystemStatusMessage> Messages { get; set; }

        #region Imports
        private AppSettings settings;

        /// <summary>
        /// Assigned by MEF after construction; each assignment resets Status to Startup and
        /// replaces Messages with an empty buffer sized from MessageLoggerSize, dropping any
        /// messages held so far.
        /// </summary>
        [Import]
        private AppSettings Settings
        {
            get => settings;
            set
            {
                settings = value;
                Status = SystemStatusValue.Startup;
                Messages = new ObservableRingBuffer<SystemStatusMessage>(settings.MessageLoggerSize);
            }
        }
        #endregion
        #endregion
        public SystemStatus()
        {
            // Every handler runs on the UI thread, so handler changes to the collections and
            // properties happen there even when events are published from worker threads.
            SharedEvents.GetEvent<SystemStatusChangedEvent>().Subscribe(arg => SharedEvents_SystemStatusChanged(arg), ThreadOption.UIThread);
            SharedEvents.GetEvent<SystemStatusMessageEvent>().Subscribe(arg => SharedEvents_SystemStatusMessage(arg), ThreadOption.UIThread);
            SharedEvents.GetEvent<SystemEnVarUpdateEvent>().Subscribe(arg => SharedEvents_SystemEnVarUpdate(arg), ThreadOption.UIThread);
            SharedEvents.GetEvent<ApplicationWarningEvent>().Subscribe(arg => SharedEvents_ApplicationWarning(arg), ThreadOption.UIThread);
            SharedEvents.GetEvent<ClearErrorsEvent>().Subscribe(arg => SharedEvents_ClearErrorsEvent(arg), ThreadOption.UIThread);

        }

        #region Properties
        public EnvVars EnvVars
        {
            get => envvars;
        }

        public ObservableCollection<ApplicationWarning> ApplicationWarnings { get => _warnings; }

        public SystemStatusValue Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
        public string Message
        {
            get => _message;
            set { ChangePropertyValue("Message", ref _message, ref value); }
        }

        public bool IsNewErrorPresent { get => _errorPresentFlag; set => SetProperty(ref _errorPresentFlag, value); }

        public SystemMessageType MessageType
        {
            get => _msgType;
            set => SetProperty(ref _msgType, value);
        }

        public int MaxLogMessages
        {
            get => maxmsg;
            set
            {
                // Messages must already exist, which means Settings has been imported; the buffer
                // capacity changes before the stored value and its notification.
                Messages.Capacity = value;
                SetProperty(ref maxmsg, value);
            }
        }
        #endregion

        private static object Locker = new object();

        #region private methods
        private void ClearApplicationWarning(string key)
        {
            // Removes only the first warning with this key; warnings added through the Set handler
            // replace any earlier one with the same key.
            var warn = _warnings.Where(x => x.Key == key).FirstOrDefault();
            if (warn != null)
            {
              _warnings.Remove(warn);
             logger.Debug("AppWarning '{0}' removed from list", key);
            }
        }

        private void SuppressAppWarning(string key)
        {
            // Creates the suppression list on first use and adds the key only once. It then
            // publishes a Clear so the warning already shown is removed, and later warnings with
            // this key are dropped by RaiseNewApplicationWarning.
            if (settings.SuppressedWarnings == null) settings.SuppressedWarnings = new AppWarnings();

            if (!settings.SuppressedWarnings.Contains(key))
            {
                settings.SuppressedWarnings.Add(key);
                logger.Info("Added '{0}' to list of suppressed application warnings!", key);
                RaiseClearApplicationWarning(key);
            }
        }

        public void RaiseNewSystemStatusMessage(SystemStatusMessage msg)
        {
            logger.Debug("NewSystemStatusMessage (timestamp:'{0}', type:'{1}' , msg:{2}, source:{3}", msg.Timestamp, msg.MsgType, msg.Message, msg.Source);
            // Only logs and publishes; the message reaches SetSystemMsg through this instance's
            // subscription, on the UI thread.
            SharedEvents.GetEvent<SystemStatusMessageEvent>().Publish(new NewSystemStatusMessageEventArgs() { Msg = msg });
        }

        public void RaiseNewSystemStatusMessage(string message, SystemMessageType type, string ownerId)
        {
            this.RaiseNewSystemStatusMessage(new SystemStatusMessage() { Message = message, MsgType = type, Source = ownerId, Timestamp = DateTime.Now });
        }

        public void RaiseClearApplicationWarning(string key)
        {
            logger.Debug("Sending 'ClearApplicationWarning' event - Key:'{0}'", key);
            // The Clear event carries a new ApplicationWarning holding only the key, which is all
            // the handler matches on.
            SharedEvents.GetEvent<ApplicationWarningEvent>().Publish(new ApplicationWarningEventArgs() { Action = AppWarningAction.Clear, AppWarning = new ApplicationWarning() { Key = key } });
        }

        public void RaiseNewApplicationWarning(string key, string message, IUiCommand resolver = null, string hint = null)
        {
            // The key is what identifies a warning for replacing, clearing and suppressing it, so
            // keyless warnings are ignored.
            if (string.IsNullOrEmpty(key))
            {
                logger.Debug("Ignoring keyless ApplicationWarning: '{0}'", message);
                return;
            }

            if (settings.SuppressedWarnings != null && settings.SuppressedWarnings.Contains(key))
            {
                logger.Debug("Suppressed ApplicationWarning: ({0}) '{1}'", key, message);
                return;
            }

            logger.Warn("New ApplicationWarning! Key:'{0}', Message:{1}, ResolverCommandId:'{2}'", key, message, resolver != null ? resolver.ID : "(none)");

            // The command ids embed the key, so key Disk gives ClearAppwarning_Disk and
            // SuppressAppwarning_Disk; both commands capture the key and act on this warning
            // alone.
            string clearid = string.Format("ClearAppwarning_{0}", key);
            string suppressid = string.Format("SuppressAppwarning_{0}", key);

            var clearCmd = new UiCommand(clearid, Resources.SYSSTAT_TXT_ClearThisWarning, new DelegateCommand(() => this.RaiseClearApplicationWarning(key)), CommandPosition.DEFAULT);
            var suppCmd = new UiCommand(suppressid, Resources.SYSSTAT_TXT_SuppressThisWarning, new DelegateCommand(() => this.SuppressAppWarning(key)), CommandPosition.DEFAULT);

            SharedEvents.GetEvent<ApplicationWarningEvent>().Publish(new ApplicationWarningEventArgs()
            {
                Action = AppWarningAction.Set,
                AppWarning = new ApplicationWarning
                {
                    Message = message, Key = key, ResolverCommand = resolver, Hint = hint, ClearWarningCommand = clearCmd, SuppressWarningCommand = suppCmd,
                Timestamp = DateTime.Now
                }
            });
        }

        public void RaiseSystemStatusChanged(SystemStatusValue statusValue)
        {
            logger.Info("SystemStatusChanged ({0})", statusValue);
            SharedEvents.GetEvent<SystemStatusChangedEvent>().Publish(new SystemStatusChangedEventArgs() { StatusValue = statusValue });
        }

        public void RaiseSystemEnVarUpdate(EnvVar data, EnvVarAction action)
        {
            // Data must not be null, because its fields are read for logging before the event is
            // published.
            logger.Debug("SystemEnvVarUpdate (action:{0}, group:{1}, name:{2}, value:'{3}'", action, data.Group, data.Name, data.Value);
            SharedEvents.GetEvent<SystemEnVarUpdateEvent>().Publish(new EnvVarUpdateEventArgs() { Data = data, Action = action });
        }
        #endregion

        public void RestoreDefaultAppwarningSettings()
        {
            logger.Info("Restoring default application warning settings...");
            // Clears the suppression list so suppressed keys can be raised again; warnings already
            // cleared are not restored.
            settings.SuppressedWarnings?.Clear();
        }

        public void AcknowledgeError()
        {
            // Does nothing unless an error is latched; otherwise a Clear message from the source
            // User resets the flag and blanks the displayed message.
            if (!_errorPresentFlag) return;
            SetSystemMsg(new SystemStatusMessage()
            {
                Message = Resources.CORE_TXT_ErrorAcknowledgedByUser,
                MsgType = SystemMessageType.Clear,
                Source = "User",
                Timestamp = DateTime.Now
            });
        }

        public void SetSystemMsg(SystemStatusMessage msg)
        {
            bool isError = false;
            LogLevel level;

            // Each type maps to a log level; only Clear resets the error flag and only Error can
            // set it, while an unknown type is logged at Info with a warning and still shown.
            switch (msg.MsgType)
            {
                case SystemMessageType.Clear:
                    level = LogLevel.Info;
                    logger.Debug("Errorflag was reset by messagetype '-1'");
                    IsNewErrorPresent = false;
                    break;
                case SystemMessageType.Info:
                    level = LogLevel.Info;
                    break;
                case SystemMessageType.Warning:
                    level = LogLevel.Warn;
                    break;
                case SystemMessageType.Error:
                    level = LogLevel.Error;
                    isError = true;
                    break;
                default:
                    level = LogLevel.Info;
                    logger.Warn("SysMsg has unknown type ({0})!", msg.MsgType);
                    break;
            }

            logger.Log(level, "New SystemMessage: '{0}', Source: {1}", msg.Message, msg.Source);

            // Every message is logged and buffered, but the displayed Message and MessageType
            // change only while no error is latched. For example, Error A followed by Info B
            // leaves A showing. A following Clear resets the flag first, so it passes this check
            // and blanks the text.
            Messages.Add(msg);
            if (!_errorPresentFlag)
            {
                // A Clear message shows empty text but still sets MessageType to Clear.
                Message = msg.MsgType != SystemMessageType.Clear ? msg.Message : string.Empty;
                MessageType = msg.MsgType;

                if (isError)
                {
                    IsNewErrorPresent = true;
                    logger.Debug("New execution error detected, setting global error flag (will suppress new status messages in UI!)");
                }
            }
        }

        #region Eventhandlers

        private void SharedEvents_ApplicationWarning(ApplicationWarningEventArgs e)
        {
            if (e.AppWarning == null) return;

            if (e.Action == AppWarningAction.Clear)
            {
                this.ClearApplicationWarning(e.AppWarning.Key);
            }
            else
            {
                // A Set removes any warning with the same key and inserts the new one at index 0,
                // so the list is newest first and a repeated key moves to the top with its new
                // text.
                var existingWarning = (from x in _warnings where x.Key == e.AppWarning.Key select x).FirstOrDefault();
                if (existingWarning != null)
                {
                    _warnings.Remove(existingWarning);
                    logger.Debug("Updated AppWarning '{0}'", e.AppWarning.Key);
                }


                _warnings.Insert(0, e.AppWarning);
            }
        }

        private void SharedEvents_SystemStatusChanged(SystemStatusChangedEventArgs e)
        {
            this.Status = e.StatusValue;

            // A return to Startup discards all environment variables.
            if (e.StatusValue == SystemStatusValue.Startup)
            {
                this.EnvVars.Clear();
            }
        }

        private void SharedEvents_SystemStatusMessage(NewSystemStatusMessageEventArgs e)
        {
            this.SetSystemMsg(e.Msg);
        }



        private void SharedEvents_SystemEnVarUpdate(EnvVarUpdateEventArgs e)
        {
            // Entries are matched on Group and Name together; e.Data must not be null.
            var x = (from entry in envvars where entry.Group == e.Data.Group && entry.Name == e.Data.Name select entry).FirstOrDefault();
            // An update adds the event's own instance when no entry matches; otherwise it copies
            // only Value into the existing entry. A delete naming an entry that does not exist
            // does nothing.
            if (e.Action == EnvVarAction.update)
            {
                if (x == null)
                {
                    envvars.Add(e.Data);
                }
                else
                {
                    x.Value = e.Data.Value;
                }
            }
            else if (e.Action == EnvVarAction.delete && (x != null || string.IsNullOrEmpty(e.Data.Name)))
            {
                // Deleting a variable with an empty group clears every variable. Otherwise the
                // whole group is cleared, not just the named entry (an empty name clears the group
                // whether or not it holds such an entry).
                if (string.IsNullOrEmpty(e.Data.Group))
                {
                    this.EnvVars.Clear();
                }
                else
                {
                    this.EnvVars.ClearGroup(e.Data.Group);
                }
            }
        }

        private void SharedEvents_ClearErrorsEvent(EventArgs e)
        {
            // Unlike AcknowledgeError, this adds a Clear message even when no error is latched.
            this.SetSystemMsg(new SystemStatusMessage()
            {
                Message = Resources.ERRSTAT_TXT_DataClearedByUser,
                MsgType = SystemMessageType.Clear,
                Source = "User",
                Timestamp = DateTime.Now
            });
        }

        #endregion
    }

    public class SystemStatusMessage
    {
        /// <summary>
        /// Defaults to an Info message with empty text and source, stamped with the construction
        /// time.
        /// </summary>
        public SystemStatusMessage()
        {
            this.Timestamp = DateTime.Now;
            this.Message = string.Empty;
            this.Source = string.Empty;
            this.MsgType = SystemMessageType.Info;
        }

        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public SystemMessageType MsgType { get; set; }
    }
}
