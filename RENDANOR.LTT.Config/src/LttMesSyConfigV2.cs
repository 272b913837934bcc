namespace RENDANOR.LTT.Config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Root element "messy". The constructor sets Version to "2", and a version attribute in the
    /// file overrides it.
    /// </summary>
    [XmlRoot("messy")]
    public class LttMesSyConfigV2 : IMesSyConfig
    {
        [XmlAttribute("version")] public string Version { get; set; }
        [XmlArray("stations")]
        [XmlArrayItem("station")]
        public List<MesSyStation> Stations { get; set; }

        [XmlArray("modules")]
        [XmlArrayItem("module")]
        public List<MesSyModule> Modules { get; set; }

        [XmlArray("itemgroupslist")]
        [XmlArrayItem("itemgroups")]
        public List<MesSyItemGroups> ItemGroupsList { get; set; }

        public LttMesSyConfigV2()
        {
            this.Version = "2";
            this.Stations = new List<MesSyStation>();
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

        public string[] GetTriggers()
        {
            // Triggers are the items of module "TRIGGER" whose names start with "TRIG". If that
            // module is absent, there are none.
            return this.GetItemNames("TRIGGER").Where(x => x.StartsWith("TRIG")).ToArray();
        }
        public bool ItemExits(string moduleName, string itemName)
        {
            return this.GetItemNames(moduleName).Contains(itemName);
        }
    }
}
