/*
 * Pairs a group name with a TCC value, both stored as XML attributes.
 */
namespace RENDANOR.LTT.Config
{
    using System.Xml.Serialization;

    public class LttOpModeMapping
    {
        [XmlAttribute("Group")] public string Group { get; set; }
        [XmlAttribute("TCC")] public long TccValue { get; set; }
    }
}
