/*
 * Reads the earlier layout of the history column settings: separator and size_limit attributes and
 * HistoryColumn elements, but no Category list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// The root name equals LttHistoryColumnConfig's default root element, so one XML document can
    /// be deserialised into either class.
    /// </summary>
    [XmlRoot("LttHistoryColumnConfig")]
    public class LttHistoryColumnConfigLegacy
    {
        public LttHistoryColumnConfigLegacy()
        {
            Separator = ";";
            FileSizeLimit = 1024 * 1024;
            ColumnDefinitions = new List<OldHistoryColumnDefinition>();
        }

       
        [XmlElement(ElementName = "HistoryColumn")]
        public List<OldHistoryColumnDefinition> ColumnDefinitions { get; set; }

        [XmlAttribute("size_limit")]
        [DefaultValue(1024 * 1024)]
        public int FileSizeLimit { get; set; }

        [XmlAttribute("separator")]
        [DefaultValue(";")]
        public string Separator { get; set; }
    }
}
