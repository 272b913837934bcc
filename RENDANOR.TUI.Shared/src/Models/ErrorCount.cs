/*
 * Bindable record for one error code: how often it occurred, the latest message and time, and step
 * information for the failure. Every setter passes the field and the new value to
 * ChangePropertyValue with the property's own name, so the base class handles storing and change
 * notification. Each property also carries a localized display name key.
 */
using RENDANOR.TUI.Shared;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using System;


namespace RENDANOR.TUI.Models
{
    public class ErrorCount : PropertyChangedBase
    {
        private string lastmsg = string.Empty;
        private string code = string.Empty;
        private int count = 0;
        /// <summary>
        /// Starts at DateTime's default value, not the current time, until a caller sets TimeStamp.
        /// </summary>
        private DateTime ts = new DateTime();
        private StepInfo fsi;

        [LocalizedDisplayName(null, null, "ErrorCode")]
        public string ErrorCode {
            get { return code; }
            set { ChangePropertyValue(nameof(ErrorCode), ref code, ref value); } 
        }

        [LocalizedDisplayName(null, null, "Count")]
        public int Count {
            get { return count; }
            set { ChangePropertyValue(nameof(Count), ref count, ref value); }
        }

        [LocalizedDisplayName(null, null, "LastMessage")]
        public string LastMessage {
            get { return lastmsg; }
            set { ChangePropertyValue(nameof(LastMessage), ref lastmsg, ref value); }
        }

        [LocalizedDisplayName(null, null, "TimeStamp")]
        public DateTime TimeStamp {
            get { return ts;  }
            set { ChangePropertyValue(nameof(TimeStamp), ref ts, ref value); }
        }

        [LocalizedDisplayName(null, null, "FailureStepInfo")]
        public StepInfo FailureStepInfo {
            get { return fsi; }
            set { ChangePropertyValue(nameof(FailureStepInfo), ref fsi, ref value); }
        }


    }

}
