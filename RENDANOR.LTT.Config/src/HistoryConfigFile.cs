/*
 * Declares the two enums that history settings use: one for the category of a history entry and
 * one for the ID of a history column. Every member carries an XmlEnum name equal to its own
 * identifier, so XmlSerializer reads and writes exactly these strings. Values are numbered
 * implicitly in declaration order.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    #region enums
    /// <summary>
    /// UNDEFINED is member 0, so an unassigned field of this type holds it; ERROR, declared last,
    /// is 9.
    /// </summary>
    public enum HistoryInfoCategory
    {
        /// <summary>
        /// The XML holds the XmlEnum Name, not the identifier, so renaming a member while keeping
        /// its Name leaves existing XML readable. XmlSerializer matches the text exactly, so a
        /// value not listed here makes deserialization fail.
        /// </summary>
        [XmlEnum(Name = "UNDEFINED")]
        UNDEFINED,
        [XmlEnum(Name = "TEST_RESULT")]
        TEST_RESULT,
        [XmlEnum(Name = "STATION_START")]
        STATION_START,
        [XmlEnum(Name = "STATION_STOP")]
        STATION_STOP,
        [XmlEnum(Name = "SYS_INFO")]
        SYS_INFO,
        [XmlEnum(Name = "TCC_INFO")]
        TCC_INFO,
        [XmlEnum(Name = "LTT_INFO")]
        LTT_INFO,
        [XmlEnum(Name = "DUT_INFO")]
        DUT_INFO,
        [XmlEnum(Name = "DEBUG_INFO")]
        DEBUG_INFO,
        [XmlEnum(Name = "ERROR")]
        ERROR
    }


    /// <summary>
    /// INVALID is member 0 and therefore the default for an unset field; because numbering follows
    /// declaration order, inserting a member shifts the numeric value of every member after it.
    /// </summary>
    public enum HistoryColumnID
    {
        [XmlEnum(Name = "INVALID")]
        INVALID,
        [XmlEnum(Name = "DATE")]
        DATE,
        [XmlEnum(Name = "TIME")]
        TIME,
        [XmlEnum(Name = "INFORMATION")]
        INFORMATION,
        [XmlEnum(Name = "INFO_CAT")]
        INFO_CAT,
        [XmlEnum(Name = "TEST_STATION")]
        TEST_STATION,
        [XmlEnum(Name = "DUT_NAME")]
        DUT_NAME,
        [XmlEnum(Name = "DUT_TYPE")]
        DUT_TYPE,
        [XmlEnum(Name = "TOTAL_TEST_TIME")]
        TOTAL_TEST_TIME,
        [XmlEnum(Name = "TEST_CYCLES")]
        TEST_CYCLES,
        [XmlEnum(Name = "DUT_VOLTAGE")]
        DUT_VOLTAGE,
        [XmlEnum(Name = "CHAMBER_TEMPERATURE")]
        CHAMBER_TEMPERATURE,
        [XmlEnum(Name = "CHAMBER_HUMIDITY")]
        CHAMBER_HUMIDITY,
        [XmlEnum(Name = "STATUS")]
        STATUS,
        [XmlEnum(Name = "OPERATION_MODE")]
        OPERATION_MODE,
        [XmlEnum(Name = "ERROR_COUNTER")]
        ERROR_COUNTER,
        [XmlEnum(Name = "MEASUREMENT_VALUE")]
        MEASUREMENT_VALUE,
        [XmlEnum(Name = "MEASUREMENT_UNIT")]
        MEASUREMENT_UNIT,
        [XmlEnum(Name = "LIMIT_MIN")]
        LIMIT_MIN,
        [XmlEnum(Name = "LIMIT_MAX")]
        LIMIT_MAX,
        [XmlEnum(Name = "MEAS_ID")]
        MEAS_ID,
        [XmlEnum(Name = "TCC")]
        TCC,
        [XmlEnum(Name = "STEP_TIME")]
        STEP_TIME,
        [XmlEnum(Name = "ELECTRICAL_TEST_TIME")]
        ELECTRICAL_TEST_TIME,
        [XmlEnum(Name = "COMMENT")]
        COMMENT,
        [XmlEnum(Name = "CABLE_ID")]
        CABLE_ID,
        [XmlEnum(Name = "CHAMBER_ID")]
        CHAMBER_ID,
        [XmlEnum(Name = "VIBRATION_AXIS")]
        VIBRATION_AXIS,
        /// <summary>
        /// Counting from INVALID at 0, CUSTOM is 28.
        /// </summary>
        [XmlEnum(Name = "CUSTOM")]
        CUSTOM
    }
    #endregion enums
}
