/*
 * One named operation mode, stored as a Name attribute with repeated Mapping and TestGroup
 * elements; both lists start empty, so an element without them still yields empty lists.
 */
namespace RENDANOR.LTT.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class LttOpMode
    {
        public LttOpMode()
        {
            this.Mappings = new List<LttOpModeMapping>();
            this.TestGroups = new List<LttOpModeTestGroup>();
        }

        [XmlElement(ElementName = "Mapping")]
        public List<LttOpModeMapping> Mappings { get; set; }

        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlElement(ElementName = "TestGroup")]
        public List<LttOpModeTestGroup> TestGroups { get; set; }
    }
}
