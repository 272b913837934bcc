/*
 * Loads the limit configs of all DUT types and keeps flat lookup tables over them for queries by
 * DUT type, signal and limit name. Load must run before any query: it reads the names of the MesSy
 * ANALOG items, clears the tables, loads one LttLimitConfig per DUT type, then fills the tables.
 * Table keys are parts joined with '@' by BuildLookupKey. The onlyMesSy filters match signal names
 * against the list that Load read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENDANOR.Common;
using RENDANOR.Common.Common;
using RENDANOR.Common.Data;

namespace RENDANOR.LTT.Config
{
    public class LttLimitManager
    {
        /// <summary>
        /// Set by Load only when a MesSy config is returned; Clear does not reset it.
        /// </summary>
        private List<string> mesSySignals = new List<string>();
        /// <summary>
        /// Loaded config per DUT type; its keys form the DutTypes property.
        /// </summary>
        private Dictionary<string, LttLimitConfig> limitConfig = new Dictionary<string, LttLimitConfig>();
        /// <summary>
        /// Flattened limits, keyed 'dutType@signal@limit'.
        /// </summary>
        private Dictionary<string, LimitData> limits = new Dictionary<string, LimitData>();
        private Dictionary<string, IList<string>> signals4DutType = new Dictionary<string, IList<string>>();
        /// <summary>
        /// One dictionary holds two key forms: the bare signal name, holding the union of limit
        /// names over all DUT types, and 'signal@dutType', holding one DUT type's names.
        /// </summary>
        private Dictionary<string, IList<string>> limits4Signal = new Dictionary<string, IList<string>>();
        /// <summary>
        /// Distinct names over all DUT types, in first-seen order.
        /// </summary>
        private IList<string> allSignalNames = new List<string>();
        private IList<string> allLimitNames = new List<string>();

        /// <summary>
        /// Replaces any entry with the same key. Key order is dutType, signal, limit, the same
        /// order GetLimit uses.
        /// </summary>
        public void AddLimit(string dutType, string signal, string limit, LimitData data)
        {
            var key = BuildLookupKey(dutType, signal, limit);
            limits[key] = data;
        }

        public string[] DutTypes
        {
            get
            {
                return limitConfig.Keys.ToArray();
            }
        }

        public void Clear()
        {
            limitConfig.Clear();
            allSignalNames.Clear();
            allLimitNames.Clear();
            signals4DutType.Clear();
            limits4Signal.Clear();
            limits.Clear();
        }

        /// <summary>
        /// With onlyMesSy, the default, only names also in the MesSy ANALOG list are returned, in
        /// allSignalNames order.
        /// </summary>
        public string[] GetAllSignals(bool onlyMesSy = true)
        {
            if (onlyMesSy)
            {
                return allSignalNames.Where(x => mesSySignals.Contains(x)).ToArray();
            }
            return allSignalNames.ToArray();
        }

        /// <summary>
        /// Collects distinct limit IDs for the signal over every DUT type in first-seen order; an
        /// ID used under two DUT types appears once.
        /// </summary>
        public int[] GetErrorNumbers4Signal(string signal)
        {
            var errorNumbers = new List<int>();
            foreach (var dutType in DutTypes)
            {
                foreach (var limit in GetLimits4Signal(signal, dutType))
                {
                    bool found = false;
                    var limitData = GetLimit(dutType, signal, limit, out found);
                    if (found && !errorNumbers.Contains(limitData.ID))
                        errorNumbers.Add(limitData.ID);
                }
            }
            return errorNumbers.ToArray();
        }

        /// <summary>
        /// On a miss, found stays false and the result is null, because TryGetValue sets data to
        /// its default.
        /// </summary>
        public LimitData GetLimit(string dutType, string signal, string limit, out bool found)
        {
            found = false;
            LimitData data;
            var key = BuildLookupKey(dutType, signal, limit);
            if (limits.TryGetValue(key, out data))
            {
                found = true;
            }
            return data;
        }

        /// <summary>
        /// Returns null for an unknown DUT type instead of throwing.
        /// </summary>
        public LttLimitConfig GetLimitConfig(string dutType)
        {
            if (!limitConfig.ContainsKey(dutType))
            {
                return null;
            }
            return limitConfig[dutType];
        }

        /// <summary>
        /// Fills arrays parallel to signals with each signal's Min and Max for the named limit. If
        /// any signal lacks the limit it throws; e.g. with signals {A, B} where only A has it, the
        /// counts are 1 vs 2, and the outputs remain empty arrays.
        /// </summary>
        public void GetLimits(string dutType, string[] signals, string limit, out double[] minArray, out double[] maxArray)
        {
            minArray = new double[0];
            maxArray = new double[0];
            var minList = new List<double>();
            var maxList = new List<double>();
            foreach (var signal in signals)
            {
                bool found = false;
                var limitData = GetLimit(dutType, signal, limit, out found);
                if (found)
                {
                    minList.Add(limitData.NumVal1);
                    maxList.Add(limitData.NumVal2);
                }
            }
            if (minList.Count != signals.Length || maxList.Count != signals.Length)
            {
                throw new Exception(String.Format("Retrieved wrong number of limits {0} for the given signals {1}", minList.Count, signals.Length));
            }
            minArray = minList.ToArray();
            maxArray = maxList.ToArray();
        }

        /// <summary>
        /// Bare-signal entry: limit names merged over all DUT types.
        /// </summary>
        public string[] GetLimits4Signal(string signal)
        {
            if (limits4Signal.ContainsKey(signal))
            {
                return limits4Signal[signal].ToArray();
            }
            return new string[0];
        }

        public string[] GetLimits4Signal(string signal, string dutType)
        {
            // The key is signal first and DUT type second, the reverse of the order used for
            // limits.
            var key = BuildLookupKey(signal, dutType);
            if (limits4Signal.ContainsKey(key))
            {
                return limits4Signal[key].ToArray();
            }
            return new string[0];
        }

        public string[] GetSignals4DutType(string dutType, bool onlyMesSy = true)
        {
            if (signals4DutType.ContainsKey(dutType))
            {
                var signals = signals4DutType[dutType];
                if (onlyMesSy)
                {
                    return signals.Where(x => mesSySignals.Contains(x)).ToArray();
                }
                return signals.ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// Reads the loaded config directly, not the tables: the signals of the DUT type that have
        /// a limit with exactly this name.
        /// </summary>
        public string[] GetSignals4DutType(string dutType, string limit, bool onlyMesSy = true)
        {
            if (limitConfig.ContainsKey(dutType))
            {
                IList<string> signalList = limitConfig[dutType].Signals.Where(x => x.Contains(limit)).Select(x => x.Name).ToList();
                if (onlyMesSy)
                {
                    return signalList.Where(x => mesSySignals.Contains(x)).ToArray();
                }
                return signalList.ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// The MesSy list is set before Clear, which leaves it alone. Every DUT type's file is
        /// loaded before any table is built.
        /// </summary>
        public void Load()
        {
            if (GlobalConfig.MainConfig == null)
            {
                GlobalConfig.LoadMainConfig(false);
            }
            var mesSyConfig = GlobalConfig.LoadMesSyConfig();
            if (mesSyConfig != null)
            {
                mesSySignals = mesSyConfig.GetItemNames("ANALOG").ToList();
            }
            Clear();
            var testConfig = GlobalConfig.Load<LttTestConfig>(GlobalConfig.MainConfig.Paths.TestConfigFile);
            var dutTypes = testConfig.GetDutTypes();
            foreach (var dutType in dutTypes)
            {
                // Joins the base path and the pattern, then expands the DUTTYPE variable to the
                // current DUT type.
                var limitFile = RENDANOR.Common.Utils.ExpandVariables(Path.Combine(GlobalConfig.MainConfig.Paths.LimitFilesBasePath, GlobalConfig.MainConfig.Paths.LimitFilePattern), RENDANOR.Common.Utils.CreateDictionary(new string[] { "DUTTYPE", dutType }));
                // Dictionary.Add throws if the test config yields the same DUT type twice.
                limitConfig.Add(dutType, GlobalConfig.Load<LttLimitConfig>(limitFile));
            }

            foreach (var dutType in dutTypes)
            {
                if (limitConfig.ContainsKey(dutType))
                {
                    var dutTypeConfig = limitConfig[dutType];
                    AddSignals4DutType(dutType, dutTypeConfig.GetSignalNames());
                    foreach (var signal in dutTypeConfig.Signals)
                    {
                        if (!allSignalNames.Contains(signal.Name))
                        {
                            allSignalNames.Add(signal.Name);
                        }
                        // The names are registered twice: merged under the bare signal name and
                        // stored under 'signal@dutType'.
                        AddLimits4Signal(signal.Name, dutTypeConfig.GetLimitNames(signal.Name));
                        AddLimits4Signal(signal.Name, dutType, dutTypeConfig.GetLimitNames(signal.Name));
                        foreach (var limit in signal.Limits)
                        {
                            if (!allLimitNames.Contains(limit.Name))
                            {
                                allLimitNames.Add(limit.Name);
                            }
                            // GetLimit looks up by name, so limits sharing a name within a signal
                            // all store the first one's data under the same key.
                            AddLimit(dutType, signal.Name, limit.Name, dutTypeConfig.GetLimit(signal.Name, limit.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: ('T1', 'U1', 'Idle') gives 'T1@U1@Idle'.
        /// </summary>
        private string BuildLookupKey(params string[] keys)
        {
            return string.Join("@", keys);
        }

        /// <summary>
        /// Stores the given list as is and replaces any earlier entry.
        /// </summary>
        private void AddSignals4DutType(string dutType, IList<string> signals)
        {
            signals4DutType[dutType] = signals;
        }

        private void AddLimits4Signal(string signal, string dutType, IList<string> limits)
        {
            var key = BuildLookupKey(signal, dutType);
            AddLimits4Signal(key, limits);
        }

        /// <summary>
        /// The first call stores the passed list itself. Later calls replace it with a union that
        /// drops duplicates and keeps existing names first, e.g. {a, b} then {b, c} gives {a, b,
        /// c}.
        /// </summary>
        private void AddLimits4Signal(string signal, IList<string> limits)
        {
            IList<string> allLimits = limits;
            if (limits4Signal.ContainsKey(signal))
            {
                allLimits = limits4Signal[signal].Union(limits).ToList();
            }
            limits4Signal[signal] = allLimits;
        }
    }
}
