/*
 * Declares the shared configuration vocabulary. It holds XML-serializable enums for history table
 * columns, their alignment and history info categories. It also holds the interface through which
 * both MesSy configuration formats are read, and the limit record with its value kind. Every enum
 * member carries an XmlEnum name equal to its identifier, so the XML text is fixed by the
 * attribute rather than by the member name.
 */
namespace RENDANOR.LTT.Config
{
  public enum HistoryColumnAlignment
  {
    [System.Xml.Serialization.XmlEnum(Name = "LEFT")]
    LEFT,
    [System.Xml.Serialization.XmlEnum(Name = "CENTER")]
    CENTER,
    [System.Xml.Serialization.XmlEnum(Name = "RIGHT")]
    RIGHT
  }

  /// <summary>
  /// INVALID is member zero and so the default value. GlobalConfig.LoadHistoryConfig treats any
  /// column carrying it as a sign that the history file is in the legacy layout, and converts that
  /// file.
  /// </summary>
  public enum HistoryColumnID
  {
    [System.Xml.Serialization.XmlEnum(Name = "INVALID")]
    INVALID,
    [System.Xml.Serialization.XmlEnum(Name = "DATE")]
    DATE,
    [System.Xml.Serialization.XmlEnum(Name = "TIME")]
    TIME,
    [System.Xml.Serialization.XmlEnum(Name = "INFORMATION")]
    INFORMATION,
    [System.Xml.Serialization.XmlEnum(Name = "INFO_CAT")]
    INFO_CAT,
    [System.Xml.Serialization.XmlEnum(Name = "TEST_STATION")]
    TEST_STATION,
    [System.Xml.Serialization.XmlEnum(Name = "DUT_NAME")]
    DUT_NAME,
    [System.Xml.Serialization.XmlEnum(Name = "DUT_TYPE")]
    DUT_TYPE,
    [System.Xml.Serialization.XmlEnum(Name = "TOTAL_TEST_TIME")]
    TOTAL_TEST_TIME,
    [System.Xml.Serialization.XmlEnum(Name = "TEST_CYCLES")]
    TEST_CYCLES,
    [System.Xml.Serialization.XmlEnum(Name = "DUT_VOLTAGE")]
    DUT_VOLTAGE,
    [System.Xml.Serialization.XmlEnum(Name = "CHAMBER_TEMPERATURE")]
    CHAMBER_TEMPERATURE,
    [System.Xml.Serialization.XmlEnum(Name = "STATUS")]
    STATUS,
    [System.Xml.Serialization.XmlEnum(Name = "OPERATION_MODE")]
    OPERATION_MODE,
    [System.Xml.Serialization.XmlEnum(Name = "ERROR_COUNTER")]
    ERROR_COUNTER,
    [System.Xml.Serialization.XmlEnum(Name = "MEASUREMENT_VALUE")]
    MEASUREMENT_VALUE,
    [System.Xml.Serialization.XmlEnum(Name = "MEASUREMENT_UNIT")]
    MEASUREMENT_UNIT,
    [System.Xml.Serialization.XmlEnum(Name = "LIMIT_MIN")]
    LIMIT_MIN,
    [System.Xml.Serialization.XmlEnum(Name = "LIMIT_MAX")]
    LIMIT_MAX,
    [System.Xml.Serialization.XmlEnum(Name = "MEAS_ID")]
    MEAS_ID,
    [System.Xml.Serialization.XmlEnum(Name = "TCC")]
    TCC,
    [System.Xml.Serialization.XmlEnum(Name = "ELECTRICAL_TEST_TIME")]
    ELECTRICAL_TEST_TIME,
    [System.Xml.Serialization.XmlEnum(Name = "COMMENT")]
    COMMENT,
    [System.Xml.Serialization.XmlEnum(Name = "CABLE_ID")]
    CABLE_ID,
    [System.Xml.Serialization.XmlEnum(Name = "CHAMBER_ID")]
    CHAMBER_ID,
    [System.Xml.Serialization.XmlEnum(Name = "VIBRATION_AXIS")]
    VIBRATION_AXIS,
    [System.Xml.Serialization.XmlEnum(Name = "CUSTOM")]
    CUSTOM
  }

  /// <summary>
  /// UNDEFINED is member zero, so a category left unset reads as UNDEFINED.
  /// </summary>
  public enum HistoryInfoCategory
  {
    [System.Xml.Serialization.XmlEnum(Name = "UNDEFINED")]
    UNDEFINED,
    [System.Xml.Serialization.XmlEnum(Name = "TEST_RESULT")]
    TEST_RESULT,
    [System.Xml.Serialization.XmlEnum(Name = "STATION_START")]
    STATION_START,
    [System.Xml.Serialization.XmlEnum(Name = "STATION_STOP")]
    STATION_STOP,
    [System.Xml.Serialization.XmlEnum(Name = "SYS_INFO")]
    SYS_INFO,
    [System.Xml.Serialization.XmlEnum(Name = "TCC_INFO")]
    TCC_INFO,
    [System.Xml.Serialization.XmlEnum(Name = "LTT_INFO")]
    LTT_INFO,
    [System.Xml.Serialization.XmlEnum(Name = "DUT_INFO")]
    DUT_INFO,
    [System.Xml.Serialization.XmlEnum(Name = "DEBUG_INFO")]
    DEBUG_INFO,
    [System.Xml.Serialization.XmlEnum(Name = "ERROR")]
    ERROR
  }

  /// <summary>
  /// GlobalConfig.LoadMesSyConfig returns either the V2 or the V1 configuration class through this
  /// interface, so callers use the same lists and lookups whichever file format was found.
  /// </summary>
  public interface IMesSyConfig
  {
    string Version { get; set; }
    System.Collections.Generic.List<MesSyItemGroups> ItemGroupsList { get; set; }
    System.Collections.Generic.List<MesSyModule> Modules { get; set; }
    System.Collections.Generic.List<MesSyStation> Stations { get; set; }

    string[] GetItemNames(string moduleName);
    string[] GetModuleNames();
    string[] GetTriggers();
    bool ItemExits(string moduleName, string itemName);
  }

  /// <summary>
  /// Being a struct, a LimitData is copied on assignment and when passed by value. An unset
  /// instance has null strings, zero for the numbers and ID, and NUMERIC for DataType.
  /// </summary>
  public struct LimitData
  {
    public string DutType;
    public string SignalName;
    public string LimitName;
    public int ID;
    
    public double NumVal1;
    public double NumVal2;
    public string StringVal;

    public string Unit;
    public string Format;

    public LimitDataType DataType;
  }

  /// <summary>
  /// NUMERIC is member zero and therefore the default DataType of a new LimitData.
  /// </summary>
  public enum LimitDataType
  {
    [System.Xml.Serialization.XmlEnum("NUMERIC")]
    NUMERIC,
    [System.Xml.Serialization.XmlEnum("STRING")]
    STRING,
    [System.Xml.Serialization.XmlEnum("BOOL")]
    BOOL
  }
}
