/*
 * One index-to-name pair, read and written as the XML attributes index and name.
 */
namespace RENDANOR.LTT.Config
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    public class LttMappingItem
    {
        [XmlAttribute("index")] public int Index { get; set; }
        [XmlAttribute("name")] public string Name { get; set; }
    }
}
