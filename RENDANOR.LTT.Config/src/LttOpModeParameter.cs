/*
 * One string name-value pair, stored as the Name and Value XML attributes.
 */
namespace RENDANOR.LTT.Config
{
    using System.Xml.Serialization;

    public class LttOpModeParameter
    {
        [XmlAttribute("Name")] public string Name { get; set; }
        [XmlAttribute("Value")] public string Value { get; set; }
    }
}
