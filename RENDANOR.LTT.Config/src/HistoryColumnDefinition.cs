using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Describes one history table column. Its ID fixes the value Type and the default display
    /// format.
    /// </summary>
    public class HistoryColumnDefinition
    {
        /// <summary>
        /// Null means no format was set, so Format falls back to the default for the ID.
        /// </summary>
        private string customFormat = null;

        public HistoryColumnDefinition()
        {
            //Init optional attributes with their defaults.
            Alignment = HistoryColumnAlignment.CENTER;
            ShowInStationPanel = true;
        }

        /// <summary>
        /// Identifier for this column. This must be one of the pre-defined column IDs in HistoryColumnID.
        /// </summary>
        [XmlAttribute("ID")]
        public HistoryColumnID ID { get; set; }

        /// <summary>
        /// The header to show on the history file table or on the station panel.
        /// </summary>
        [XmlAttribute("name")]
        public string ColumnName { get; set; }

        /// <summary>
        /// The format to use when converting double values for display. Must follow .NET standards.
        /// Example: "F2"
        /// </summary>
        [XmlAttribute("format")]
        [DefaultValue(null)]
        public string Format
        {
            get
            {
                // An explicit format always wins over the per-ID default, including for columns
                // whose ID has no default.
                if(customFormat != null)
                {
                    return customFormat;
                }

                // Each default must suit the Type for the same ID. "D" fits Int32, "F2"/"F1" fit
                // double, and date/time patterns fit DateTime. Example: 12.345 shown with "F2"
                // reads "12.35".
                switch (ID)
                {
                    case HistoryColumnID.DATE:
                        return "dd.MM.yyyy";
                    case HistoryColumnID.TIME:
                        return "HH:mm:ss.fff";
                    case HistoryColumnID.ERROR_COUNTER:
                    case HistoryColumnID.TEST_STATION:
                    case HistoryColumnID.TEST_CYCLES:
                        return "D";
                    case HistoryColumnID.DUT_VOLTAGE:
                    case HistoryColumnID.CHAMBER_TEMPERATURE:
                        return "F2";
                    case HistoryColumnID.CHAMBER_HUMIDITY:
                        return "F1";
                    case HistoryColumnID.TCC:
                        return "D";
                    default:
                        // String columns and unknown IDs have no default format.
                        return null;
                }
            }
            // Because the getter substitutes defaults, writing null back restores the per-ID
            // default rather than clearing the format.
            set
            {
                customFormat = value;
            }
        }

        /// <summary>
        /// Derived from ID only and not serialized. Keep it in step with the cases in Format when
        /// adding IDs.
        /// </summary>
        [XmlIgnore]
        public Type Type
        {
            get
            {
                switch (ID)
                {
                    case HistoryColumnID.DATE:
                    case HistoryColumnID.TIME:
                        return typeof(DateTime);
                    case HistoryColumnID.ERROR_COUNTER:
                    case HistoryColumnID.TEST_STATION:
                    case HistoryColumnID.TEST_CYCLES:
                    case HistoryColumnID.TCC:
                        return typeof(Int32);
                    case HistoryColumnID.DUT_VOLTAGE:
                    case HistoryColumnID.CHAMBER_TEMPERATURE:
                    case HistoryColumnID.CHAMBER_HUMIDITY:
                        return typeof(double);
                    //Everything else for now are strings.
                    default:
                        return typeof(String);
                }
            }
        }

        /// <summary>
        /// Text alignment [LEFT; CENTER; RIGHT].
        /// Optional, default is [CENTER].
        /// </summary>
        [XmlAttribute("alignment")]
        [DefaultValue(HistoryColumnAlignment.CENTER)]
        public HistoryColumnAlignment Alignment { get; set; }

        
        /// <summary>
        /// Defines if the column should be shown in the results overview
        /// on the station panel.
        /// </summary>
        [XmlAttribute("shown_in_panel")]
        [DefaultValue(true)]
        public bool ShowInStationPanel { get; set; }
    }
}
