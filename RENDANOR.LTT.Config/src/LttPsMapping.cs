/*
 * Ties a group, stored as the group attribute, to index-name items written as repeated PS
 * elements; the item list starts empty.
 */
namespace RENDANOR.LTT.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class LttPsMapping
    {
        public LttPsMapping()
        {
            this.Mappings = new List<LttMappingItem>();
        }

        [XmlAttribute("group")] public string Group { get; set; }

        [XmlElement(ElementName = "PS")]
        public List<LttMappingItem> Mappings { get; set; }
    }
}
