/*
 * Describes one history column in the earlier XML layout, keyed by its HistoryColumnID. Format and
 * Type each keep an explicitly set value in a backing field and otherwise derive a default from ID
 * through a switch. ID must therefore be set before either is read for the default to match the
 * column.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class OldHistoryColumnDefinition
    {
        /// <summary>
        /// These values match the DefaultValue attributes, so XmlSerializer omits them when
        /// unchanged and a file without them reads back as centred and shown.
        /// </summary>
        public OldHistoryColumnDefinition()
        {
            Alignment = HistoryColumnAlignment.CENTER;
            ShowInStationPanel = true;
        }

        [DefaultValue(HistoryColumnAlignment.CENTER)]
        public HistoryColumnAlignment Alignment { get; set; }

        [XmlElement("Name")]
        public string ColumnName { get; set; }

        /// <summary>
        /// Null means no custom format was set; any non-null value takes precedence over the ID
        /// default.
        /// </summary>
        private string customFormat;
        /// <summary>
        /// The getter's derived default is non-null for several IDs, so XmlSerializer writes it
        /// out, and on reading it is stored through the setter as a custom value.
        /// </summary>
        [DefaultValue(null)]
        public String Format {
            get {
                if (customFormat != null) return customFormat;

                // These are .NET format strings: "D" prints an integer plainly, "F2" gives two
                // decimals (12.5 becomes 12.50 in a culture using a dot), and the DATE and TIME
                // patterns give day.month.year and 24-hour time with milliseconds. IDs without a
                // case, such as STEP_TIME and CHAMBER_ID, fall to default and return null.
                switch (ID)
                {
                    case HistoryColumnID.DATE: return "dd.MM.yyyy";
                    case HistoryColumnID.TIME: return "HH:mm:ss.fff";

                    case HistoryColumnID.INFORMATION: return null;
                    case HistoryColumnID.INFO_CAT: return null;

                    case HistoryColumnID.TEST_STATION: return "D";
                    case HistoryColumnID.DUT_NAME: return null;
                    case HistoryColumnID.DUT_TYPE: return null;
                    case HistoryColumnID.TOTAL_TEST_TIME: return null;
                    case HistoryColumnID.TEST_CYCLES: return "D";
                    case HistoryColumnID.DUT_VOLTAGE: return "F2";
                    case HistoryColumnID.CHAMBER_TEMPERATURE: return "F2";

                    case HistoryColumnID.STATUS: return null;
                    case HistoryColumnID.OPERATION_MODE: return null;
                    case HistoryColumnID.ERROR_COUNTER: return "D";

                    case HistoryColumnID.MEASUREMENT_VALUE: return null;
                    case HistoryColumnID.MEASUREMENT_UNIT: return null;
                    case HistoryColumnID.LIMIT_MIN: return null;
                    case HistoryColumnID.LIMIT_MAX: return null;
                    case HistoryColumnID.MEAS_ID: return null;
                    case HistoryColumnID.TCC: return "D";
                    case HistoryColumnID.ELECTRICAL_TEST_TIME: return null;

                    case HistoryColumnID.CABLE_ID: return null;
                    case HistoryColumnID.VIBRATION_AXIS: return null;

                    case HistoryColumnID.COMMENT: return null;
                    default: return null;
                }
            } set {
                customFormat = value;
            }
        }

        [XmlElement("ID")]
        public HistoryColumnID ID { get; set; }

        [DefaultValue(true)]
        public bool ShowInStationPanel { get; set; }


        private string customType;
        /// <summary>
        /// XmlIgnore keeps Type out of files, so after loading it is the ID-derived default unless
        /// code sets it.
        /// </summary>
        [XmlIgnore]
        public String Type {
            get {
                if (customType != null) return customType;

                // Returns an assembly-qualified name that Type.GetType can resolve. Counters,
                // station and TCC map to int, voltage and temperature to double, DATE and TIME to
                // DateTime, and all other IDs, including any without a case, to string, so this
                // getter never returns null.
                switch (ID)
                {
                    case HistoryColumnID.DATE: return typeof(DateTime).AssemblyQualifiedName;
                    case HistoryColumnID.TIME: return typeof(DateTime).AssemblyQualifiedName;

                    case HistoryColumnID.INFORMATION: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.INFO_CAT: return typeof(string).AssemblyQualifiedName;

                    case HistoryColumnID.TEST_STATION: return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_NAME: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_TYPE: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TOTAL_TEST_TIME: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TEST_CYCLES: return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_VOLTAGE: return typeof(double).AssemblyQualifiedName;
                    case HistoryColumnID.CHAMBER_TEMPERATURE: return typeof(double).AssemblyQualifiedName;

                    case HistoryColumnID.STATUS: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.OPERATION_MODE: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.ERROR_COUNTER: return typeof(int).AssemblyQualifiedName;

                    case HistoryColumnID.MEASUREMENT_VALUE: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.MEASUREMENT_UNIT: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.LIMIT_MIN: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.LIMIT_MAX: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.MEAS_ID: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TCC: return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.ELECTRICAL_TEST_TIME: return typeof(string).AssemblyQualifiedName;

                    case HistoryColumnID.CABLE_ID: return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.VIBRATION_AXIS: return typeof(string).AssemblyQualifiedName;

                    case HistoryColumnID.COMMENT: return typeof(string).AssemblyQualifiedName;
                    default: return typeof(string).AssemblyQualifiedName;
                }
            } 
            set {
                customType = value;
            }

        }
    }
}
