/*
 * Models a test configuration that is read from and written to XML through
 * System.Xml.Serialization attributes: test stations, operation modes with their test groups and
 * parameters, and power supply and temperature sensor mappings per group. LttTestConfig is the
 * root, and the other classes are its nested elements. Apart from LttTestStationConfig.ToString,
 * those nested classes hold no logic. Compare walks two configs side by side, matching stations by
 * display index and modes, groups and parameters by name, and returns a flat list of DiffSpec
 * entries. The lookup methods resolve a group name to mapped supply or sensor names and indexes,
 * and a group plus a TCC value to an operation mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class LttTestConfig
    {
        /// <summary>
        /// Prefixes stripped, in this order, by GetOpModeName; each is removed wherever it appears
        /// in the name, not only at the start.
        /// </summary>
        public static readonly string[] OPMODE_PREFIX_LIST = new string[] { "OPMODE", "OM" };


        /// <summary>
        /// Empty strings and collections keep the split, lookup and compare methods from meeting
        /// null when the XML leaves an element out, since the serializer only sets what it finds.
        /// </summary>
        public LttTestConfig()
        {
            this.DutTypes = string.Empty;
            this.TestGroups = string.Empty;
            this.TestStationConfig = new LttTestStationsConfig();
            this.OpModeConfig = new LttOpModeConfig();
            this.PsMappings = new List<LttPsMapping>();
            this.TsMappings = new List<LttTsMapping>();
        }

        public string DutTypes { get; set; }
        [XmlElement(ElementName = "OperationModes")]
        public LttOpModeConfig OpModeConfig { get; set; }
        /// <summary>
        /// Each mapping is its own PowerSupplyMapping element directly under the root, with no
        /// wrapping list element; TempSensorMapping below works the same way.
        /// </summary>
        [XmlElement(ElementName = "PowerSupplyMapping")]
        public List<LttPsMapping> PsMappings { get; set; }
        public string TestGroups { get; set; }
        [XmlElement(ElementName = "TestStations")]
        public LttTestStationsConfig TestStationConfig { get; set; }
        [XmlElement(ElementName = "TempSensorMapping")]
        public List<LttTsMapping> TsMappings { get; set; }

        /// <summary>
        /// Treats this instance as the newer side and otherConfig as the baseline. An entry found
        /// only in otherConfig is REMOVED, one found only here is ADDED, and one in both but
        /// different is CHANGED, with otherConfig's value passed before this one's. DutTypes,
        /// TestGroups and the PS and TS mappings never produce an entry. Stations come first, then
        /// modes, then each shared mode's groups, masks and parameters.
        /// </summary>
        public IList<DiffSpec> Compare(LttTestConfig otherConfig)
        {
            List<DiffSpec> retVal = new List<DiffSpec>();

            //Test Stations
            HashSet<int> thisTestStations = new HashSet<int>(this.TestStationConfig.TestStations.Select(x => x.DisplayIndex));
            foreach (LttTestStationConfig stationConfig in otherConfig.TestStationConfig.TestStations.Where(x => !thisTestStations.Contains(x.DisplayIndex)))
            {
                retVal.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Station " + stationConfig.DisplayIndex, stationConfig.ToString(), "-"));
            }

            HashSet<int> otherTestStations = new HashSet<int>(otherConfig.TestStationConfig.TestStations.Select(x => x.DisplayIndex));
            foreach (LttTestStationConfig stationConfig in this.TestStationConfig.TestStations.Where(x => !otherTestStations.Contains(x.DisplayIndex)))
            {
                retVal.Add(new DiffSpec(DiffSpec.Action.ADDED, "Station " + stationConfig.DisplayIndex, "-", stationConfig.ToString()));
            }

            // Only stations present on both sides reach this loop, so the lookup below finds a
            // match; with duplicate indexes it takes the first one in this config.
            foreach (LttTestStationConfig otherStationConfig in otherConfig.TestStationConfig.TestStations.Where(x => thisTestStations.Contains(x.DisplayIndex)))
            {
                LttTestStationConfig thisStationConfig = this.TestStationConfig.TestStations.Where(x => x.DisplayIndex == otherStationConfig.DisplayIndex).FirstOrDefault();
                // A station counts as changed when its pipe-joined ToString differs, so every
                // field in that string takes part: same index 3 with a different CableID gives one
                // CHANGED entry holding both full strings.
                string otherStationStr = otherStationConfig.ToString();
                string thisStationStr = thisStationConfig.ToString();
                if (!otherStationStr.Equals(thisStationStr))
                {
                    retVal.Add(new DiffSpec(DiffSpec.Action.CHANGED, "Station " + thisStationConfig.DisplayIndex, otherStationStr, thisStationStr));
                }
            }

            //OpModes
            HashSet<string> thisOpModes = new HashSet<string>(this.OpModeConfig.OperationModes.Select(x => x.Name));
            // Operation modes are matched only by name; REMOVED and ADDED entries carry just the
            // name, not the mode's groups or parameters.
            foreach (LttOpMode opMode in otherConfig.OpModeConfig.OperationModes.Where(x => !thisOpModes.Contains(x.Name)))
            {
                retVal.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Operation Mode", opMode.Name, "-"));
            }

            HashSet<string> otherOpModes = new HashSet<string>(otherConfig.OpModeConfig.OperationModes.Select(x => x.Name));
            foreach (LttOpMode opMode in this.OpModeConfig.OperationModes.Where(x => !otherOpModes.Contains(x.Name)))
            {
                retVal.Add(new DiffSpec(DiffSpec.Action.ADDED, "Operation Mode", "-", opMode.Name));
            }

            // For each mode on both sides, groups are diffed by name within that mode, and shared
            // groups then by mask and parameters.
            foreach (LttOpMode otherOpMode in otherConfig.OpModeConfig.OperationModes.Where(x => thisOpModes.Contains(x.Name)))
            {
                LttOpMode thisOpMode = this.OpModeConfig.OperationModes.Where(x => x.Name == otherOpMode.Name).FirstOrDefault();

                HashSet<string> thisGroups = new HashSet<string>(thisOpMode.TestGroups.Select(x => x.Name));
                foreach (LttOpModeTestGroup grp in otherOpMode.TestGroups.Where(x => !thisGroups.Contains(x.Name)))
                {
                    retVal.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Test Group", otherOpMode.Name + "/" + grp.Name, "-"));
                }

                HashSet<string> otherGroups = new HashSet<string>(otherOpMode.TestGroups.Select(x => x.Name));
                foreach (LttOpModeTestGroup grp in thisOpMode.TestGroups.Where(x => !otherGroups.Contains(x.Name)))
                {
                    // otherOpMode.Name equals thisOpMode.Name here because the modes were matched
                    // by name, so the label path is the same either way.
                    retVal.Add(new DiffSpec(DiffSpec.Action.ADDED, "Test Group", "-", otherOpMode.Name + "/" + grp.Name));
                }

                foreach (LttOpModeTestGroup otherGroup in otherOpMode.TestGroups.Where(x => thisGroups.Contains(x.Name)))
                {
                    LttOpModeTestGroup thisGroup = thisOpMode.TestGroups.Where(x => x.Name == otherGroup.Name).FirstOrDefault();

                    // Masks are compared as numbers, so a group whose Mask attribute is absent
                    // (left at -1) and one with an explicit -1 are not a change.
                    if (otherGroup.TccMask != thisGroup.TccMask)
                    {
                        retVal.Add(new DiffSpec(DiffSpec.Action.CHANGED, "TCC Mask for " + thisOpMode.Name + "/" + thisGroup.Name, otherGroup.TccMask.ToString(), thisGroup.TccMask.ToString()));
                    }

                    // Parameters are keyed by name within the group; REMOVED shows only the old
                    // name, while ADDED and CHANGED show name=value.
                    HashSet<string> thisParameters = new HashSet<string>(thisGroup.Parameters.Select(x => x.Name));
                    foreach (LttOpModeParameter param in otherGroup.Parameters.Where(x => !thisParameters.Contains(x.Name)))
                    {
                        retVal.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Parameter for " + thisOpMode.Name + "/" + thisGroup.Name, param.Name, "-"));
                    }

                    HashSet<string> otherParameters = new HashSet<string>(otherGroup.Parameters.Select(x => x.Name));
                    foreach (LttOpModeParameter param in thisGroup.Parameters.Where(x => !otherParameters.Contains(x.Name)))
                    {
                        retVal.Add(new DiffSpec(DiffSpec.Action.ADDED, "Parameter for " + thisOpMode.Name + "/" + thisGroup.Name, "-", param.Name + "=" + param.Value));
                    }

                    foreach (LttOpModeParameter otherParam in otherGroup.Parameters.Where(x => thisParameters.Contains(x.Name)))
                    {
                        LttOpModeParameter thisParam = thisGroup.Parameters.Where(x => x.Name == otherParam.Name).FirstOrDefault();

                        // String != compares contents, and values are not parsed, so "1.0" against
                        // "1" is reported as CHANGED.
                        if (otherParam.Value != thisParam.Value)
                        {
                            retVal.Add(new DiffSpec(DiffSpec.Action.CHANGED, "Parameter for " + thisOpMode.Name + "/" + thisGroup.Name, otherParam.Name + "=" + otherParam.Value, thisParam.Name + "=" + thisParam.Value));
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Splits on commas and drops empty pieces without trimming: "A,,B" gives [A, B], "A, B"
        /// gives [A, " B"], and an empty DutTypes gives an empty array.
        /// </summary>
        public string[] GetDutTypes()
        {
            return this.DutTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Same splitting rules as GetDutTypes, applied to TestGroups.
        /// </summary>
        public string[] GetGroups()
        {
            return this.TestGroups.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Uses the first mapping whose group matches exactly (case-sensitive) and returns its PS
        /// names in XML order; an unknown group gives an empty array, not null.
        /// </summary>
        public string[] GetMappedPS(string group)
        {
            LttPsMapping mapping = this.PsMappings.Where(x => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
            {
                return mapping.Mappings.Select(x => x.Name).ToArray();
            }
            return new string[] { };
        }
        /// <summary>
        /// Same lookup as GetMappedPS but returns the index attributes in the same order, so
        /// position i here lines up with position i there.
        /// </summary>
        public int[] GetMappedPSIndizes(string group)
        {
            LttPsMapping mapping = this.PsMappings.Where(x => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
            {
                return mapping.Mappings.Select(x => x.Index).ToArray();
            }
            return new int[] { };
        }
        /// <summary>
        /// Temperature sensor counterpart of GetMappedPS, with the same first-match and empty-array
        /// rules.
        /// </summary>
        public string[] GetMappedTS(string group)
        {
            LttTsMapping mapping = this.TsMappings.Where(x => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
            {
                return mapping.Mappings.Select(x => x.Name).ToArray();
            }
            return new string[] { };
        }
        public int[] GetMappedTSIndizes(string group)
        {
            LttTsMapping mapping = this.TsMappings.Where(x => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
            {
                return mapping.Mappings.Select(x => x.Index).ToArray();
            }
            return new int[] { };
        }
        /// <summary>
        /// Returns the full name of the first mode, in configuration order, that has a test group
        /// with this name and a mapping for it whose TCC equals tcc masked by that group's mask;
        /// omName gets the name without prefixes. When nothing matches, both are null.
        /// </summary>
        public string GetOpMode(string group, uint tcc, out string omName)
        {
            omName = null;
            foreach (LttOpMode opMode in this.OpModeConfig.OperationModes)
            {
                // A mode without this test group is skipped even if one of its mappings names the
                // group.
                LttOpModeTestGroup opModeGroup = opMode.TestGroups.Where(x => x.Name.Equals(group)).FirstOrDefault();
                if (opModeGroup != null)
                {
                    // tcc is widened to long before the AND. Example: tcc 0x1234 with mask 0xFF
                    // gives 0x34, so a Mapping with TCC 52 matches; the default mask -1 keeps
                    // every bit, so TCC must equal tcc exactly.
                    LttOpModeMapping map = opMode.Mappings.Where(x => x.Group.Equals(group)).Where(x => x.TccValue == (tcc & opModeGroup.TccMask)).FirstOrDefault();
                    if (map != null)
                    {
                        omName = LttTestConfig.GetOpModeName(opMode.Name);
                        return opMode.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes each prefix wherever it occurs, then trims. "OPMODE Standby" becomes "Standby"
        /// and "OM 3" becomes "3"; the replacement is case-sensitive and also hits inner text, so
        /// "ROOM" becomes "RO".
        /// </summary>
        public static string GetOpModeName(string opModeSeqName)
        {
            string name = opModeSeqName;
            foreach (string prefix in OPMODE_PREFIX_LIST)
            {
                name = name.Replace(prefix, string.Empty);
            }
            return name.Trim();
        }
    }

    public class LttOpModeConfig
    {
        public LttOpModeConfig()
        {
            this.OperationModes = new List<LttOpMode>();
        }

        [XmlElement(ElementName = "OperationMode")]
        public List<LttOpMode> OperationModes { get; set; }
    }

    public class LttOpMode
    {
        public LttOpMode()
        {
            this.Mappings = new List<LttOpModeMapping>();
            this.TestGroups = new List<LttOpModeTestGroup>();
        }

        /// <summary>
        /// Mapping elements tie a group name and a TCC value to this mode; GetOpMode reads them
        /// together with the mask of the same-named TestGroup.
        /// </summary>
        [XmlElement(ElementName = "Mapping")]
        public List<LttOpModeMapping> Mappings { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "TestGroup")]
        public List<LttOpModeTestGroup> TestGroups { get; set; }
    }

    public class LttOpModeTestGroup
    {
        public LttOpModeTestGroup()
        {
            this.Parameters = new List<LttOpModeParameter>();
            this.TccMask = -1;
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "Parameter")]
        public List<LttOpModeParameter> Parameters { get; set; }
        /// <summary>
        /// The constructor sets TccMask to -1, matching its default value.
        /// </summary>
        [XmlAttribute("Mask"), System.ComponentModel.DefaultValue(-1)]
        public long TccMask { get; set; }
    }

    public class LttOpModeMapping
    {
        [XmlAttribute("Group")]
        public string Group { get; set; }
        /// <summary>
        /// Matched only when equal to tcc &amp; mask, so a value with bits outside the group's mask
        /// can never be selected.
        /// </summary>
        [XmlAttribute("TCC")]
        public long TccValue { get; set; }
    }

    public class LttOpModeParameter
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Value")]
        public string Value { get; set; }
    }

    public class LttTestStationsConfig
    {
        public LttTestStationsConfig()
        {
            this.TestStations = new List<LttTestStationConfig>();
        }

        [XmlElement(ElementName = "TestStation")]
        public List<LttTestStationConfig> TestStations { get; set; }
    }

    /// <summary>
    /// Compare identifies stations by the Station attribute alone.
    /// </summary>
    public class LttTestStationConfig
    {
        [XmlAttribute("CableID")]
        public string CableId { get; set; }

        [XmlAttribute("Station")]
        public int DisplayIndex { get; set; }

        [XmlAttribute("DutName")]
        public string DutName { get; set; }

        [XmlAttribute("DutType")]
        public string DutType { get; set; }

        [XmlAttribute("Group")]
        public string Group { get; set; }

        /// <summary>
        /// ProjectID is stored in the QualificationName attribute.
        /// </summary>
        [XmlAttribute("QualificationName")]
        public string ProjectID { get; set; }

        [XmlAttribute("TempChamberID")]
        public string TempChamberId { get; set; }

        [XmlAttribute("TestOrderID")]
        public string TestOrderId { get; set; }

        [XmlAttribute("VibrationAxis")]
        public string VibrationAxis { get; set; }

        /// <summary>
        /// Serves as the change fingerprint in Compare, so a field left out of this string is never
        /// reported as changed; null strings print as empty, so null and empty compare equal.
        /// </summary>
        public override string ToString()
        {
            return $"{this.DisplayIndex}|{this.ProjectID}|{this.TestOrderId}|{this.DutName}|{this.DutType}|{this.Group}|{this.CableId}|{this.TempChamberId}|{this.VibrationAxis}";
        }
    }

    public class LttPsMapping
    {
        public LttPsMapping()
        {
            this.Mappings = new List<LttMappingItem>();
        }

        /// <summary>
        /// Lower-case attribute names here and in LttMappingItem differ from the capitalized names
        /// used elsewhere, and XML names are case-sensitive.
        /// </summary>
        [XmlAttribute("group")]
        public string Group { get; set; }
        [XmlElement(ElementName = "PS")]
        public List<LttMappingItem> Mappings { get; set; }
    }

    public class LttTsMapping
    {
        public LttTsMapping()
        {
            this.Mappings = new List<LttMappingItem>();
        }

        [XmlAttribute("group")]
        public string Group { get; set; }
        [XmlElement(ElementName = "TS")]
        public List<LttMappingItem> Mappings { get; set; }
    }

    /// <summary>
    /// Shared by the PS and TS mappings: the Indizes methods return Index and GetMappedPS and
    /// GetMappedTS return Name.
    /// </summary>
    public class LttMappingItem
    {
        [XmlAttribute("index")]
        public int Index { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
