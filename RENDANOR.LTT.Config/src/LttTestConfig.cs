/*
 * Holds a test setup loaded through XmlSerializer: stations, operation modes with their test
 * groups and parameters, and per-group power-supply and temperature-sensor mappings. Compare walks
 * two such setups level by level and lists what was added, removed or changed. The other methods
 * answer lookups by group name. GetOpMode and GetMaskedTCC translate between a raw TCC value and
 * an operation mode in both directions, sharing the prefix stripping of GetOpModeName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
    {
    public class LttTestConfig
        {
        /// <summary>
        ///  Compares this instance config to another one and returns a list of added, changed and removed properties
        /// </summary>
        public IList<DiffSpec> Compare(LttTestConfig otherConfig)
            {
            List<DiffSpec> diffList = new List<DiffSpec>();

            #region Compare TestStations

            // Stations are keyed by DisplayIndex, so two stations sharing an index collapse to one
            // key, and only the first of them is used for the CHANGED check.
            HashSet<int> thisTestStations = new HashSet<int>(TestStationConfig.TestStations.Select(x => x.DisplayIndex));
            var removedTestStations = otherConfig.TestStationConfig.TestStations.Where(x => !thisTestStations.Contains(x.DisplayIndex));
            foreach (var removedTestStation in removedTestStations)
                {
                diffList.Add(new DiffSpec(DiffSpec.Action.REMOVED, $"Station {removedTestStation.DisplayIndex}", removedTestStation.ToString(), "-"));
                }

            HashSet<int> otherTestStations = new HashSet<int>(otherConfig.TestStationConfig.TestStations.Select(x => x.DisplayIndex));
            var addedTestStations = TestStationConfig.TestStations.Where(x => !otherTestStations.Contains(x.DisplayIndex));
            foreach (var addedTestStation in addedTestStations)
                {
                diffList.Add(new DiffSpec(DiffSpec.Action.ADDED, $"Station {addedTestStation.DisplayIndex}", "-", addedTestStation.ToString()));
                }

            var matchingTestStations = otherConfig.TestStationConfig.TestStations.Where(x => thisTestStations.Contains(x.DisplayIndex));
            foreach (var otherStationConfig in matchingTestStations)
                {
                LttTestStationConfig thisTestStation = TestStationConfig.TestStations.Where(x => x.DisplayIndex == otherStationConfig.DisplayIndex).FirstOrDefault();
                string otherStr = otherStationConfig.ToString();
                string thisStr = thisTestStation.ToString();
                // Stations are compared only through their ToString text, so any field that
                // ToString leaves out never shows up as a change.
                if (!otherStr.Equals(thisStr))
                    {
                    diffList.Add(new DiffSpec(DiffSpec.Action.CHANGED, $"Station {thisTestStation.DisplayIndex}", otherStr, thisStr));
                    }

                #endregion Compare TestStations
                }
            #region Compare OpModes

            // Operation modes are keyed by Name. Test groups are matched only inside operation
            // modes present in both configs, and parameters only inside matching groups.
            HashSet<string> thisOpModes = new HashSet<string>(OpModeConfig.OperationModes.Select(x => x.Name));

            foreach (var removedOpMode in otherConfig.OpModeConfig.OperationModes.Where(x => !thisOpModes.Contains(x.Name)))
                {
                diffList.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Operation Mode", removedOpMode.Name, "-"));
                }

            HashSet<string> otherOpModes = new HashSet<string>(otherConfig.OpModeConfig.OperationModes.Select(x => x.Name));

            foreach (var addedOpMode in OpModeConfig.OperationModes.Where(x => !otherOpModes.Contains(x.Name)))
                {
                diffList.Add(new DiffSpec(DiffSpec.Action.ADDED, "Operation Mode", "-", addedOpMode.Name));
                }

            foreach (var otherOpMode in otherConfig.OpModeConfig.OperationModes.Where(x => thisOpModes.Contains(x.Name)))
                {
                LttOpMode thisOpMode = OpModeConfig.OperationModes.Where(x => x.Name == otherOpMode.Name).FirstOrDefault();

                HashSet<string> thisGroups = new HashSet<string>(thisOpMode.TestGroups.Select(x => x.Name));

                foreach (var removedGroup in otherOpMode.TestGroups.Where(x => !thisGroups.Contains(x.Name)))
                    {
                    diffList.Add(new DiffSpec(DiffSpec.Action.REMOVED, "Test Group", $"{otherOpMode.Name}/{removedGroup.Name}", "-"));
                    }

                HashSet<string> otherGroups = new HashSet<string>(otherOpMode.TestGroups.Select(x => x.Name));

                foreach (var addedGroup in thisOpMode.TestGroups.Where(x => !otherGroups.Contains(x.Name)))
                    {
                    // The added group's label can use otherOpMode.Name because the two op modes
                    // were matched on that name.
                    diffList.Add(new DiffSpec(DiffSpec.Action.ADDED, "Test Group", "-", $"{otherOpMode.Name}/{addedGroup.Name}"));
                    }

                foreach (LttOpModeTestGroup otherGroup in otherOpMode.TestGroups.Where(x => thisGroups.Contains(x.Name)))
                    {
                    LttOpModeTestGroup thisGroup = thisOpMode.TestGroups.Where(x => x.Name == otherGroup.Name).FirstOrDefault();
                    // A changed mask is reported but does not stop the parameter comparison for
                    // the same group.
                    if (otherGroup.TccMask != thisGroup.TccMask)
                        diffList.Add(new DiffSpec(DiffSpec.Action.CHANGED, $"TCC Mask for {thisOpMode.Name}/{thisGroup.Name}", otherGroup.TccMask.ToString(), thisGroup.TccMask.ToString()));

                    HashSet<string> thisParameters = new HashSet<string>(thisGroup.Parameters.Select(x => x.Name));

                    foreach (var removedParameter in otherGroup.Parameters.Where(x => !thisParameters.Contains(x.Name)))
                        {
                        diffList.Add(new DiffSpec(DiffSpec.Action.REMOVED, $"Parameter for {thisOpMode.Name}/{thisGroup.Name}", removedParameter.Name, "-"));
                        }

                    HashSet<string> otherParameters = new HashSet<string>(otherGroup.Parameters.Select(x => x.Name));

                    foreach (var addedParameter in thisGroup.Parameters.Where(x => !otherParameters.Contains(x.Name)))
                        {
                        diffList.Add(new DiffSpec(DiffSpec.Action.ADDED, $"Parameter for {thisOpMode.Name}/{thisGroup.Name}", "-", $"{addedParameter.Name}={addedParameter.Value}"));
                        }

                    foreach (LttOpModeParameter otherParameter in otherGroup.Parameters.Where(x => thisParameters.Contains(x.Name)))
                        {
                        LttOpModeParameter thisParameter = thisGroup.Parameters.Where(x => x.Name == otherParameter.Name).FirstOrDefault();
                        // Parameter values are compared with != on whatever type Value has; a
                        // changed value is reported as name=value on both sides.
                        if (otherParameter.Value != thisParameter.Value)
                            {
                            diffList.Add(new DiffSpec(DiffSpec.Action.CHANGED, $"Parameter for {thisOpMode.Name}/{thisGroup.Name}", $"{otherParameter.Name}={otherParameter.Value}", $"{thisParameter.Name}={thisParameter.Value}"));
                            }
                        }
                    }

                #endregion Compare OpModes
                }
            return diffList;
            }
        /// <summary>
        /// Splits the comma-separated list and drops empty entries, so "A,,B" gives ["A","B"];
        /// entries are not trimmed, so "A, B" gives "A" and " B". An empty string gives an empty
        /// array.
        /// </summary>
        public string[] GetDutTypes()
            {
            return DutTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
        public string[] GetGroups()
            {
            return TestGroups.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
        /// <summary>
        /// Group names are matched exactly and case-sensitively; the indices come back in station
        /// list order.
        /// </summary>
        public int[] GetStationsForGroup(string grpName)
            {
            return TestStationConfig.TestStations.Where((x) => x.Group.Equals(grpName)).Select(x => x.DisplayIndex).ToArray();
            }
        /// <summary>
        /// Only the first mapping for the group is used. The result lines up element by element
        /// with GetMappedPSIndizes, so the two can be read as parallel arrays.
        /// </summary>
        public string[] GetMappedPS(string group)
            {
            LttPsMapping mapping = PsMappings.Where((x) => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
                {
                return mapping.Mappings.Select(x => x.Name).ToArray();
                }
            else
                return new string[0];
            }
        public int[] GetMappedPSIndizes(string group)
            {
            LttPsMapping mapping = PsMappings.Where((x) => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
                {
                return mapping.Mappings.Select(x => x.Index).ToArray();
                }
            else
                return new int[0];
            }
        /// <summary>
        /// Same lookup as the power-supply pair, over TsMappings; it lines up with
        /// GetMappedTSIndizes.
        /// </summary>
        public string[] GetMappedTS(string group)
            {
            LttTsMapping mapping = TsMappings.Where((x) => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
                {
                return mapping.Mappings.Select(x => x.Name).ToArray();
                }
            else
                return new string[0];
            }
        public int[] GetMappedTSIndizes(string group)
            {
            LttTsMapping mapping = TsMappings.Where((x) => x.Group.Equals(group)).FirstOrDefault();
            if (mapping != null)
                {
                return mapping.Mappings.Select(x => x.Index).ToArray();
                }
            else
                return new int[0];
            }
        /// <summary>
        /// Searches op modes in list order and returns the raw name of the first one that has a
        /// test group named group and a mapping whose TccValue equals unmaskedTcc with that group's
        /// mask applied. For example, unmaskedTcc 0x2F with mask 0x0F gives 0x0F, which matches a
        /// mapping with TccValue 0x0F. omName receives the prefix-stripped name; both results are
        /// null when nothing matches.
        /// </summary>
        public string GetOpMode(string group, uint unmaskedTcc, out string omName)
            {
            
            omName = null;
            foreach (var om in OpModeConfig.OperationModes)
                {
                LttOpModeTestGroup omTestGroup = om.TestGroups.Where(x => x.Name.Equals(group)).FirstOrDefault();
                if(omTestGroup != null)
                    {
                    // The mapping must be for the same group as the test group whose mask is
                    // applied.
                    var omGroupMapping = om.Mappings.Where(x => x.Group.Equals(group))
                        .Where(x => x.TccValue == (unmaskedTcc & omTestGroup.TccMask))
                        .FirstOrDefault();
                    if (omGroupMapping != null)
                        {
                        omName = GetOpModeName(om.Name);
                        return om.Name;
                        }
                    }
                }
            return null;
            }
        /// <summary>
        /// Works in the opposite direction to GetOpMode. It accepts either the raw or the stripped
        /// op mode name and returns the first mapping's TccValue for the group, masked by the
        /// group's TccMask. For example, TccValue 0x1F with mask 0x0F gives 15. Returns -1 if no
        /// matching op mode has a mapping for the group.
        /// </summary>
        public int GetMaskedTCC(string group, string omName)
            {
            int ret = -1;
            foreach (var om in OpModeConfig.OperationModes)
                {   
                if (om.Name.Equals(omName) || GetOpModeName(om.Name).Equals(omName))
                    {
                    var mapping = om.Mappings.Where(x => x.Group.Equals(group)).FirstOrDefault();
                    // An op mode with the right name but no mapping for this group does not end
                    // the search; later op modes are still checked.
                    if (mapping != null)
                        {
                        LttOpModeTestGroup grp = om.TestGroups.Where(x => x.Name.Equals(group)).FirstOrDefault();
                        if (grp != null)
                            {
                            ret =(int)(grp.TccMask & mapping.TccValue);
                            break;
                            }
                        else
                            {
                            // With no test group to supply a mask, the raw mapping value is
                            // returned unmasked.
                            ret = (int)mapping.TccValue;
                            break;
                            }
                        }
                    }
                }
            return ret;
            }

        /// <summary>
        /// Removes each prefix token wherever it stands alone, meaning no letter, digit or
        /// underscore touches it on either side, and then trims whitespace. "OPMODE Normal" becomes
        /// "Normal", but "OM_Normal" and "om Normal" stay unchanged, because the underscore is a
        /// word character and the match is case-sensitive.
        /// </summary>
        public static string GetOpModeName(string opModeSeqName)
            {
            string res = opModeSeqName;
            foreach (var pre in OPMODE_PREFIX_LIST)
                {
                // Each prefix is inserted into the pattern as is; the listed prefixes contain only
                // letters, so none of them adds regex syntax.
                res = Regex.Replace(res, $@"(?<!\w){pre}(?!\w)", string.Empty);
                }
            return res.Trim();
            }

        /// <summary>
        /// Two op modes whose raw names strip to the same text both appear, so the result can hold
        /// duplicates.
        /// </summary>
        public string[] GetOpModes()
            {
            return OpModeConfig.OperationModes.Select(x => GetOpModeName(x.Name)).ToArray();
            }

        /// <summary>
        /// Lists only op modes that have at least one TCC mapping, which are the ones GetOpMode can
        /// return.
        /// </summary>
        public string[] GetMappedOpModes()
            {
            return OpModeConfig.OperationModes.Where(x => x.Mappings.Count > 0).Select(x => GetOpModeName(x.Name)).ToArray();
            }

        /// <summary>
        /// Starts every collection and list string empty, so the lookup and split methods work on a
        /// new instance without null checks. XmlSerializer calls this constructor and then
        /// overwrites only the elements found in the XML.
        /// </summary>
        public LttTestConfig()
            {
            DutTypes = string.Empty;
            TestGroups = string.Empty;
            TestStationConfig = new LttTestStationsConfig();
            OpModeConfig = new LttOpModeConfig();
            PsMappings = new List<LttPsMapping>();
            TsMappings = new List<LttTsMapping>();
            }

        public string DutTypes { get; set; }
        [XmlElement(ElementName = "OperationModes")]
        public LttOpModeConfig OpModeConfig { get; set; }
        /// <summary>
        /// XmlElement on a list writes each item as its own PowerSupplyMapping element with no
        /// wrapping element; TempSensorMapping works the same way.
        /// </summary>
        [XmlElement(ElementName = "PowerSupplyMapping")]
        public List<LttPsMapping> PsMappings { get; set; }
        public string TestGroups { get; set; }
        [XmlElement(ElementName = "TestStations")]
        public LttTestStationsConfig TestStationConfig { get; set; }
        [XmlElement(ElementName = "TempSensorMapping")]
        public List<LttTsMapping> TsMappings { get; set; }
        /// <summary>
        /// Tokens removed by GetOpModeName, applied in this order.
        /// </summary>
        public static readonly String[] OPMODE_PREFIX_LIST = new[] { "OPMODE", "OM" };
        }
    }
