/*
 * Describes one history table column as an XML-serializable record whose display format and .NET
 * type fall back to defaults chosen by the column ID. A value assigned to Format or Type is kept
 * in a private field and takes precedence; while that field is null, the getter switches on ID.
 * Type is excluded from XML, so a deserialized column always gets its type from ID.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using RENDANOR.Common.Data;

namespace RENDANOR.LTT.Config
{
    public class OldHistoryColumnDefinition
    {
        /// <summary>
        /// The XML element names are Name and ID, not the property names.
        /// </summary>
        [XmlElement("Name")]
        public string ColumnName { get; set; }
        [XmlElement("ID")]
        public HistoryColumnID ID { get; set; }
        /// <summary>
        /// The constructor also sets CENTER, because XmlSerializer uses DefaultValue only to omit
        /// the element on write, never to fill it on read.
        /// </summary>
        [DefaultValue(HistoryColumnAlignment.CENTER)]
        public HistoryColumnAlignment Alignment { get; set; }
        /// <summary>
        /// The getter returns the ID-derived default, so a DATE column writes 'dd.MM.yyyy' to XML
        /// because it differs from the null default. Reading that back stores the string as the
        /// custom format, which gives the same value.
        /// </summary>
        [DefaultValue(null)]
        public string Format
        {
            get
            {
                if (customFormat != null)
                {
                    return customFormat;
                }
                // Defaults are .NET format strings: 'dd.MM.yyyy' for the date and 'HH:mm:ss.fff'
                // for the time with milliseconds. 'D' is used for integer counts, and 'F2' for the
                // two double columns (3.14159 shows as 3.14). Null means no format.
                switch (ID)
                {
                    case HistoryColumnID.DATE:
                        return "dd.MM.yyyy";
                    case HistoryColumnID.TIME:
                        return "HH:mm:ss.fff";
                    case HistoryColumnID.INFORMATION:
                        return null;
                    case HistoryColumnID.INFO_CAT:
                        return null;
                    case HistoryColumnID.TEST_STATION:
                        return "D";
                    case HistoryColumnID.DUT_NAME:
                        return null;
                    case HistoryColumnID.DUT_TYPE:
                        return null;
                    case HistoryColumnID.TOTAL_TEST_TIME:
                        return null;
                    case HistoryColumnID.TEST_CYCLES:
                        return "D";
                    case HistoryColumnID.DUT_VOLTAGE:
                        return "F2";
                    case HistoryColumnID.CHAMBER_TEMPERATURE:
                        return "F2";
                    case HistoryColumnID.STATUS:
                        return null;
                    case HistoryColumnID.OPERATION_MODE:
                        return null;
                    case HistoryColumnID.ERROR_COUNTER:
                        return "D";
                    case HistoryColumnID.MEASUREMENT_VALUE:
                        return null;
                    case HistoryColumnID.MEASUREMENT_UNIT:
                        return null;
                    case HistoryColumnID.LIMIT_MIN:
                        return null;
                    case HistoryColumnID.LIMIT_MAX:
                        return null;
                    case HistoryColumnID.MEAS_ID:
                        return null;
                    case HistoryColumnID.TCC:
                        return "D";
                    case HistoryColumnID.ELECTRICAL_TEST_TIME:
                        return null;
                    case HistoryColumnID.CABLE_ID:
                        return null;
                    case HistoryColumnID.VIBRATION_AXIS:
                        return null;
                    case HistoryColumnID.COMMENT:
                        return null;
                    // IDs without a case get no format.
                    default:
                        return null;
                }
            }
            set
            {
                customFormat = value;
            }
        }
        /// <summary>
        /// Not serialized, so a value set in code lasts only for this instance.
        /// </summary>
        [XmlIgnore]
        public string Type
        {
            get
            {
                if (customType != null)
                {
                    return customType;
                }
                // Returns assembly-qualified names, usable with Type.GetType. DATE and TIME map to
                // DateTime, and every column formatted with 'D' maps to int. DUT_VOLTAGE and
                // CHAMBER_TEMPERATURE map to double, and the rest to string.
                switch (ID)
                {
                    case HistoryColumnID.DATE:
                        return typeof(DateTime).AssemblyQualifiedName;
                    case HistoryColumnID.TIME:
                        return typeof(DateTime).AssemblyQualifiedName;
                    case HistoryColumnID.INFORMATION:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.INFO_CAT:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TEST_STATION:
                        return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_NAME:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_TYPE:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TOTAL_TEST_TIME:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TEST_CYCLES:
                        return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.DUT_VOLTAGE:
                        return typeof(double).AssemblyQualifiedName;
                    case HistoryColumnID.CHAMBER_TEMPERATURE:
                        return typeof(double).AssemblyQualifiedName;
                    case HistoryColumnID.STATUS:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.OPERATION_MODE:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.ERROR_COUNTER:
                        return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.MEASUREMENT_VALUE:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.MEASUREMENT_UNIT:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.LIMIT_MIN:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.LIMIT_MAX:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.MEAS_ID:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.TCC:
                        return typeof(int).AssemblyQualifiedName;
                    case HistoryColumnID.ELECTRICAL_TEST_TIME:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.CABLE_ID:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.VIBRATION_AXIS:
                        return typeof(string).AssemblyQualifiedName;
                    case HistoryColumnID.COMMENT:
                        return typeof(string).AssemblyQualifiedName;
                    // Unlisted IDs fall back to string.
                    default:
                        return typeof(string).AssemblyQualifiedName;
                }
            }
            set
            {
                customType = value;
            }
        }
        /// <summary>
        /// The constructor sets true because DefaultValue is not applied when reading.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowInStationPanel { get; set; }
        public OldHistoryColumnDefinition()
        {
            Alignment = HistoryColumnAlignment.CENTER;
            ShowInStationPanel = true;
        }

        /// <summary>
        /// Null until the property is set; while null, the getters derive the value from ID.
        /// </summary>
        private string customFormat;
        private string customType;
    }
}
