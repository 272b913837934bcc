/*
 * Maps the XML layout of the MesSy configuration: stations with devices (IP address and slot),
 * modules with items and their connectors, and named item groups listed per module. The attributes
 * fix the lowercase element and attribute names used in the file. Each constructor creates an
 * empty list, so objects built in code can be added to without a null check.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class MesSyStation
    {
        [XmlAttribute("index")]
        public string Index { get; set; }

        [XmlElement(ElementName = "device")]
        public List<MesSyDevice> Devices { get; set; }

        public MesSyStation()
        {
            Devices = new List<MesSyDevice>();
        }
    }

    public class MesSyDevice
    {
        [XmlAttribute("ipAddress")]
        public string IP { get; set; }

        /// <summary>
        /// Slot is kept as text and is never parsed here.
        /// </summary>
        [XmlAttribute("slot")]
        public string Slot { get; set; }
    }

    public class MesSyModule
    {
        [XmlElement(ElementName = "item")]
        public List<MesSyItem> Items { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public MesSyModule()
        {
            Items = new List<MesSyItem>();
        }
    }

    public class MesSyItem
    {
        [XmlElement(ElementName = "connector")]
        public List<MesSyConnector> Connectors { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public MesSyItem()
        {
            Connectors = new List<MesSyConnector>();
        }
    }

    public class MesSyConnector
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("slot")]
        public string Slot { get; set; }
    }

    public class MesSyItemGroups
    {
        [XmlElement(ElementName = "itemgroup")]
        public List<MesSyItemGroup> ItemGroupList { get; set; }

        /// <summary>
        /// Holds the module name as plain text; this code does not link it to any MesSyModule
        /// object.
        /// </summary>
        [XmlAttribute("module")]
        public string Module { get; set; }

        public MesSyItemGroups()
        {
            ItemGroupList = new List<MesSyItemGroup>();
        }
    }

    /// <summary>
    /// Reuses MesSyItem, so items inside a group carry their connectors the same way module items
    /// do.
    /// </summary>
    public class MesSyItemGroup
    {
        [XmlElement(ElementName = "item")]
        public List<MesSyItem> Items { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public MesSyItemGroup()
        {
            Items = new List<MesSyItem>();
        }
    }
}
