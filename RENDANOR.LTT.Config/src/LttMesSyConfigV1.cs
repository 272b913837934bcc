/*
 * Holds a version-1 MesSy file (root element "ldsa") with its modules and item groups, and answers
 * name queries over the modules; stations are not part of this format. GetTriggers and ItemExits
 * build on GetItemNames, which matches module names exactly and case-sensitively.
 */
namespace RENDANOR.LTT.Config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("ldsa")]
    public class LttMesSyConfigV1 : IMesSyConfig
    {
        /// <summary>
        /// Never read from the file; the constructor fixes it at "1".
        /// </summary>
        [XmlIgnore] public string Version { get; set; }

        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("count")] public string Count { get; set; }
        [XmlAttribute("common_ip")] public string CommonIP { get; set; }

        /// <summary>
        /// Neither serialized nor set by the constructor, so Stations stays null unless a caller
        /// assigns it.
        /// </summary>
        [XmlIgnore] public List<MesSyStation> Stations { get; set; }

        [XmlArray("modules")]
        [XmlArrayItem("module")]
        public List<MesSyModule> Modules { get; set; }

        [XmlArray("itemgroupslist")]
        [XmlArrayItem("itemgroups")]
        public List<MesSyItemGroups> ItemGroupsList { get; set; }

        public LttMesSyConfigV1()
        {
            this.Version = "1";
            this.Name = "";
            this.Count = "";
            this.CommonIP = "";

            this.Modules = new List<MesSyModule>();
            this.ItemGroupsList = new List<MesSyItemGroups>();
        }

        public string[] GetModuleNames()
        {
            return this.Modules.Select(x => x.Name).ToArray();
        }
        public string[] GetItemNames(string moduleName)
        {
            // For an unknown module name, FirstOrDefault yields null and an empty array is
            // returned.
            return this.Modules.FirstOrDefault(x => x.Name.Equals(moduleName))?.Items.Select(x => x.Name).ToArray() ?? new string[0];
        }

        /// <summary>
        /// Keeps the TRIGGER module's items that carry the "TRIG" prefix, e.g. "TRIG1" is kept and
        /// "OUT1" dropped.
        /// </summary>
        public string[] GetTriggers()
        {
            return this.GetItemNames("TRIGGER").Where(x => x.StartsWith("TRIG")).ToArray();
        }

        /// <summary>
        /// For an unknown module this returns false.
        /// </summary>
        public bool ItemExits(string moduleName, string itemName)
        {
            return this.GetItemNames(moduleName).Contains(itemName);
        }
    }
}
