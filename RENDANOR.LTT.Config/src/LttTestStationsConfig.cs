/*
 * Defines the XML shapes for the per-station assignment list and for a group's mapping of test
 * stations. Several properties are stored under attribute names that differ from the property:
 * DisplayIndex is written as Station and ProjectID as QualificationName.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class LttTestStationConfig
    {
        [XmlAttribute("Station")]
        public int DisplayIndex { get; set; }

        [XmlAttribute("QualificationName")]
        public string ProjectID { get; set; }

        [XmlAttribute("TestOrderID")]
        public string TestOrderId { get; set; }

        [XmlAttribute("DutName")]
        public string DutName { get; set; }

        [XmlAttribute("DutType")]
        public string DutType { get; set; }

        [XmlAttribute("Group")]
        public string Group { get; set; }

        [XmlAttribute("CableID")]
        public string CableId { get; set; }

        [XmlAttribute("TempChamberID")]
        public string TempChamberId { get; set; }

        [XmlAttribute("VibrationAxis")]
        public string VibrationAxis { get; set; }

        /// <summary>
        /// Joins all nine fields with pipes in declaration order and writes null values as empty
        /// text; with only the first three set to 3, P1 and O7 the result is 3|P1|O7||||||.
        /// </summary>
        public override string ToString()
        {
            return $"{DisplayIndex}|{ProjectID}|{TestOrderId}|{DutName}|{DutType}|{Group}|{CableId}|{TempChamberId}|{VibrationAxis}";
        }
    }

    public class LttTestStationsConfig
    {
        /// <summary>
        /// Because the list starts empty, a document with no TestStation elements gives an empty
        /// list, not null.
        /// </summary>
        public LttTestStationsConfig()
        {
            TestStations = new List<LttTestStationConfig>();
        }

        [XmlElement(ElementName = "TestStation")]
        public List<LttTestStationConfig> TestStations { get; set; }
    }

    public class LttTsMapping
    {
        /// <summary>
        /// Starts with an empty list, so a group with no TS elements has no mappings rather than
        /// null.
        /// </summary>
        public LttTsMapping()
        {
            Mappings = new List<LttMappingItem>();
        }

        [XmlAttribute("group")]
        public string Group { get; set; }

        [XmlElement(ElementName = "TS")]
        public List<LttMappingItem> Mappings { get; set; }
    }
}
