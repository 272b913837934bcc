/*
 * Holds one row of the step results grid. The five string columns carry localized display names.
 * Valid and Format are hidden from property browsing and only describe the row: the view model
 * sets Valid true when a message had exactly five fields, and sets Format to "Heading" when the
 * text began with '#'.
 */
using System.ComponentModel;
using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.StepResults {
    public class StepResult {
        private bool valid;
        private string verdict;
        private string timeStamp;
        private string tag;
        private string measurement;
        private string displayText;
        private string format;

        [LocalizedDisplayName(null, null, "DisplayText")]
        public string DisplayText {
            get { return displayText; }
            set { displayText = value; }
        }

        [LocalizedDisplayName(null, null, "Measurement")]
        public string Measurement {
            get { return measurement; }
            set { measurement = value; }
        }

        [LocalizedDisplayName(null, null, "Tag")]
        public string Tag {
            get { return tag; }
            set { tag = value; }
        }

        [LocalizedDisplayName(null, null, "Timestamp")]
        public string Timestamp {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        [LocalizedDisplayName(null, null, "Verdict")]
        public string Verdict {
            get { return verdict; }
            set { verdict = value; }
        }

        /// <summary>
        /// True only for a message split into exactly five fields. Rows built from any other count,
        /// and rows for empty messages, stay false.
        /// </summary>
        [Browsable(false)]
        public bool Valid {
            get { return valid; }
            set { valid = value; }
        }

        /// <summary>
        /// Null for ordinary rows. It is "Heading" for rows whose text began with '#'.
        /// </summary>
        [Browsable(false)]
        public string Format {
            get { return format; }
            set { format = value; }
        }

    }
}
