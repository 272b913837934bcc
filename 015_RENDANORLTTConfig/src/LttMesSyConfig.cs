/*
 * Gives two XML shapes for the same module and item catalogue behind IMesSyConfig: V2 uses the
 * root "messy" with a version attribute and a stations list, and V1 uses the root "ldsa" with
 * name, count and common_ip attributes and no stations in the XML. Both classes answer lookups the
 * same way. They take the first module whose Name matches exactly, list its item names, and filter
 * those for trigger items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System;

namespace RENDANOR.LTT.Config
{
    [XmlRoot("messy")]
    public class LttMesSyConfigV2 : IMesSyConfig
    {
        [XmlAttribute("version")] public string Version { get; set; }
        [XmlArray("stations"), XmlArrayItem("station")]
        public List<MesSyStation> Stations { get; set; }
        [XmlArray("modules"), XmlArrayItem("module")]
        public List<MesSyModule> Modules { get; set; }
        [XmlArray("itemgroupslist"), XmlArrayItem("itemgroups")]
        public List<MesSyItemGroups> ItemGroupsList { get; set; }

        public LttMesSyConfigV2()
        {
            // Default for new objects; when the file is read, a version attribute in the XML
            // overwrites it.
            Version = "2";
            Stations = new List<MesSyStation>();
            Modules = new List<MesSyModule>();
            ItemGroupsList = new List<MesSyItemGroups>();
        }

        public string[] GetModuleNames()
        {
            return Modules.Select(x => x.Name).ToArray();
        }

        public string[] GetItemNames(string moduleName)
        {
            // Uses an exact, case-sensitive match on the first module with that name. An unknown
            // name gives an empty array, not null. A module whose Name is null makes the Equals
            // call throw.
            return Modules.FirstOrDefault(x => x.Name.Equals(moduleName))?.Items.Select(x => x.Name).ToArray() ?? new string[0];
        }

        public string[] GetTriggers()
        {
            // Triggers are items of the module named exactly "TRIGGER" whose names begin with
            // "TRIG". Without that module the result is empty.
            return GetItemNames("TRIGGER").Where(x => x.StartsWith("TRIG")).ToArray();
        }

        public bool ItemExits(string moduleName, string itemName)
        {
            // Exact, case-sensitive comparison of the item name within the first matching module;
            // false for an unknown module.
            return GetItemNames(moduleName).Contains(itemName);
        }
    }

    [XmlRoot("ldsa")]
    public class LttMesSyConfigV1 : IMesSyConfig
    {
        /// <summary>
        /// XmlIgnore means the XML never sets Version, so after loading it keeps the "1" set by the
        /// constructor.
        /// </summary>
        [XmlIgnore] public string Version { get; set; }
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("count")] public string Count { get; set; }
        [XmlAttribute("common_ip")] public string CommonIP { get; set; }
        [XmlIgnore] public List<MesSyStation> Stations { get; set; }
        [XmlArray("modules"), XmlArrayItem("module")]
        public List<MesSyModule> Modules { get; set; }
        [XmlArray("itemgroupslist"), XmlArrayItem("itemgroups")]
        public List<MesSyItemGroups> ItemGroupsList { get; set; }

        public LttMesSyConfigV1()
        {
            Version = "1";
            Name = "";
            Count = "";
            CommonIP = "";
            Modules = new List<MesSyModule>();
            ItemGroupsList = new List<MesSyItemGroups>();
        }

        public string[] GetModuleNames()
        {
            return Modules.Select(x => x.Name).ToArray();
        }

        public string[] GetItemNames(string moduleName)
        {
            return Modules.FirstOrDefault(x => x.Name.Equals(moduleName))?.Items.Select(x => x.Name).ToArray() ?? new string[0];
        }

        public string[] GetTriggers()
        {
            return GetItemNames("TRIGGER").Where(x => x.StartsWith("TRIG")).ToArray();
        }

        public bool ItemExits(string moduleName, string itemName)
        {
            return GetItemNames(moduleName).Contains(itemName);
        }
    }
}
