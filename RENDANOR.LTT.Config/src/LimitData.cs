/*
 * Describes one limit entry as a mutable value struct with public fields, plus the enum for its
 * data type; a copy of a LimitData is independent of the original.
 */
namespace RENDANOR.LTT.Config
{
    public enum LimitDataType
    {
        [System.Xml.Serialization.XmlEnum("NUMERIC")]
        NUMERIC,
        [System.Xml.Serialization.XmlEnum("STRING")]
        STRING,
        [System.Xml.Serialization.XmlEnum("BOOL")]
        BOOL
    }

    public struct LimitData
    {
        public string                   DutType;
        public string                   SignalName;
        public string                   LimitName;
        public int                      ID;
        public double                   NumVal1;
        public double                   NumVal2;
        public string                   StringVal;
        public string                   Unit;
        public string                   Format;
        /// <summary>
        /// In a default LimitData, DataType is NUMERIC (value 0), the strings are null and the
        /// numbers are zero.
        /// </summary>
        public LimitDataType            DataType;
    }
}
