using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.Common;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Limit manager class.
    /// </summary>
    public class LttLimitManager
    {
        /// <summary>
        /// Add limit to look-up dictionary.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="signal">Name of signal.</param>
        /// <param name="limit">Name of limit.</param>
        /// <param name="data">Limit data object.</param>
        public void AddLimit(string dutType, string signal, string limit, LimitData data)
        {
            // The key is "dutType@signal@limit", for example "A1@VBAT@Range". It must be built the
            // same way in GetLimit, or look-ups miss.
            string key = BuildLookupKey(dutType, signal, limit);

            // The indexer overwrites, so a second limit with the same dut type, signal and name
            // replaces the first instead of throwing.
            limits[key] = data;
        }

        /// <summary>
        /// Clear all internal data structures.
        /// </summary>
        public void Clear()
        {
            // mesSySignals is not cleared here. Load relies on this by filling it before calling
            // Clear.
            limitConfig.Clear();
            allSignalNames.Clear();
            allLimitNames.Clear();
            signals4DutType.Clear();
            limits4Signal.Clear();
            limits.Clear();
        }

        /// <summary>
        /// Get all signal names.
        /// </summary>
        /// <param name="onlyMesSy">True to only include signals contained in mesSySignals list.</param>
        /// <returns>Array of signal names.</returns>
        public string[] GetAllSignals(bool onlyMesSy = true)
        {
            if(onlyMesSy)
            {
                // With the default of true, signals are filtered against the MesSy "ANALOG" item
                // names. If Load found no MesSy config, the list stays as before, empty at first,
                // and then nothing is returned.
                return allSignalNames.Where(x => mesSySignals.Contains(x)).ToArray();
            }
            else
            {
                return allSignalNames.ToArray();
            }
        }

        /// <summary>
        /// Get error numbers for signal.
        /// </summary>
        /// <param name="signal">Signal name.</param>
        /// <returns>Array of error numbers associated with given signal.</returns>
        public int[] GetErrorNumbers4Signal(string signal)
        {
            List<int> errNrs = new List<int>();

            // Error numbers are limit IDs, gathered across all dut types. The first occurrence
            // order is kept and duplicates are skipped, so the same ID in two dut types appears
            // once.
            foreach (string dutType in DutTypes)
            {
                foreach (string limit in GetLimits4Signal(signal, dutType))
                {
                    bool found = false;
                    LimitData data = GetLimit(dutType, signal, limit, out found);

                    if (found && !errNrs.Contains(data.ID))
                    {
                        errNrs.Add(data.ID);
                    }
                }
            }

            return errNrs.ToArray();
        }

        /// <summary>
        /// Get limit data between single signal and limit.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="signal">Name of signal.</param>
        /// <param name="limit">Name of limit.</param>
        /// <param name="found">Indicator if limit was found.</param>
        /// <returns>Limit data object.</returns>
        public LimitData GetLimit(string dutType, string signal, string limit, out bool found)
        {
            // When not found, the returned data is the dictionary's default for LimitData, so
            // callers must check found before using it.
            found = false;
            LimitData data;

            string key = BuildLookupKey(dutType, signal, limit);
            if ((limits.TryGetValue(key, out data)))
            {
                found = true;
            }

            return data;
        }

        /// <summary>
        /// Get limit config object for given dut type name.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <returns>Limit config object.</returns>
        public LttLimitConfig GetLimitConfig(string dutType)
        {
            if(!limitConfig.ContainsKey(dutType))
            {
                return null;
            }
            else
            {
                return limitConfig[dutType];
            }            
        }

        /// <summary>
        /// Get multiple limits for multiple signals.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="signals">Array of signal names.</param>
        /// <param name="limit">Name of limit.</param>
        /// <param name="minArray">Out parameter. Array of minimum values.</param>
        /// <param name="maxArray">Out parameter. Array of maximum values.</param>
        public void GetLimits(string dutType, string[] signals, string limit, out double[] minArray, out double[] maxArray)
        {
            // The signal list is joined only for the error message below.
            string sigs = string.Join(",", signals);

            minArray = new double[0];
            maxArray = new double[0];

            List<double> minimums = new List<double>();
            List<double> maximums = new List<double>();

            foreach (string signal in signals)
            {
                bool found = false;
                LimitData data = GetLimit(dutType, signal, limit, out found);

                if (found)
                {
                    minimums.Add(data.NumVal1);
                    maximums.Add(data.NumVal2);
                }
            }

            // The call fails if any single signal lacks the limit, so the arrays always line up
            // index-for-index with signals. For 3 signals with one missing, this throws instead of
            // returning 2 values.
            if (minimums.Count != signals.Length || maximums.Count != signals.Length)
            {
                throw new Exception("Get limit '" + limit + "' for signals (" + sigs + "): limit not found for at least one of those signals");
            }

            minArray = minimums.ToArray();
            maxArray = maximums.ToArray();
        }

        /// <summary>
        /// Get all limits for given signal.
        /// </summary>
        /// <param name="signal">Name of signal.</param>
        /// <returns>Array of limit names.</returns>
        public string[] GetLimits4Signal(string signal)
        {
            // This overload uses the plain signal name as key. It holds the union of limit names
            // across all dut types for that signal.
            if (limits4Signal.ContainsKey(signal))
            {
                return limits4Signal[signal].ToArray();
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Get limits for combined dut type signal object.
        /// </summary>
        /// <param name="signal">Name of signal.</param>
        /// <param name="dutType">Name of dut type.</param>
        /// <returns>Array of limit names for given dut type and signal.</returns>
        public string[] GetLimits4Signal(string signal, string dutType)
        {
            // The key order here is "signal@dutType", the reverse of the order used for single
            // limits. It must match what AddLimits4Signal builds.
            string key = BuildLookupKey(signal, dutType);

            if (limits4Signal.ContainsKey(key))
            {
                return limits4Signal[key].ToArray();
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Get all signal names for given dut type. 
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="onlyMesSy">True to only include signals contained in mesSySignals list.</param>
        /// <returns>Array of signal names.</returns>
        public string[] GetSignals4DutType(string dutType, bool onlyMesSy = true)
        {
            if (signals4DutType.ContainsKey(dutType))
            {
                // This is the array stored during Load, not a copy. ToArray below keeps callers
                // from altering it.
                IList<string> signals = signals4DutType[dutType];

                if (onlyMesSy)
                {
                    return signals.Where(x => mesSySignals.Contains(x)).ToArray();
                }
                else
                {
                    return signals.ToArray();
                }
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Get signals for given dut type and limit combination.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="limit">Name of limit.</param>
        /// <param name="onlyMesSy">True to only include signals contained in mesSySignals list.</param>
        /// <returns>Array of signal names.</returns>
        public string[] GetSignals4DutType(string dutType, string limit, bool onlyMesSy = true)
        {
            if (limitConfig.ContainsKey(dutType))
            {
                // This reads the live config rather than the look-up tables, so edits made to the
                // LttLimitConfig after Load are visible here.
                IList<string> allSignals = limitConfig[dutType].Signals.Where(x => x.Contains(limit)).Select(x => x.Name).ToList();

                if (onlyMesSy)
                {
                    return allSignals.Where(x => mesSySignals.Contains(x)).ToArray();
                }
                else
                {
                    return allSignals.ToArray();
                }
            }
            else
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Load all limit configuration files.
        /// </summary>
        public void Load()
        {
            // The main config is loaded on demand, because its paths are needed below for the test
            // config and limit files.
            if(GlobalConfig.MainConfig == null)
            {
                GlobalConfig.LoadMainConfig(false);
            }

            IMesSyConfig mesSy = GlobalConfig.LoadMesSyConfig(null);

            if(mesSy != null)
            {
                // These names must be read before Clear. Clear keeps this list, so the MesSy
                // filter survives the reset.
                mesSySignals = mesSy.GetItemNames("ANALOG").ToList();
            }

            // make sure everything is clean:
            Clear();

            // load test config:
            LttTestConfig testConfig = GlobalConfig.Load<LttTestConfig>(GlobalConfig.MainConfig.Paths.TestConfigFile, true);

            // Only dut types listed in the test config get a limit file. Each file path is built
            // from the pattern by substituting the variable DUTTYPE.
            string[] dutTypes = testConfig.GetDutTypes();

            // load all limit files:
            foreach (string dutType in dutTypes)
            {
                string path = Utils.ExpandVariables(System.IO.Path.Combine(GlobalConfig.MainConfig.Paths.LimitFilesBasePath, GlobalConfig.MainConfig.Paths.LimitFilePattern), Utils.CreateDictionary("DUTTYPE", dutType));

                // Dictionary.Add throws if the test config lists the same dut type twice.
                limitConfig.Add(dutType, GlobalConfig.Load<LttLimitConfig>(path, true));
            }

            // build look-up structures:
            foreach (string dutType in dutTypes)
            {
                // The look-up tables are built only after every file has loaded, so a load failure
                // leaves the tables empty rather than half built.
                if (limitConfig.ContainsKey(dutType))
                {
                    LttLimitConfig limitConfigForDutType = limitConfig[dutType];

                    AddSignals4DutType(dutType, limitConfigForDutType.GetSignalNames());

                    foreach(var signal in limitConfigForDutType.Signals)
                    {
                        if(!allSignalNames.Contains(signal.Name))
                        {
                            allSignalNames.Add(signal.Name);
                        }

                        // Each signal's limit names are stored twice: once under the signal name
                        // merged across dut types, and once under "signal@dutType".
                        AddLimits4Signal(signal.Name, limitConfigForDutType.GetLimitNames(signal.Name));
                        AddLimits4Signal(signal.Name, dutType, limitConfigForDutType.GetLimitNames(signal.Name));

                        foreach (var limit in signal.Limits)
                        {
                            if (!allLimitNames.Contains(limit.Name))
                            {
                                allLimitNames.Add(limit.Name);
                            }

                            // Limits are fetched by name, so when one signal has two limits with
                            // the same name, both entries get the first one's data.
                            AddLimit(dutType, signal.Name, limit.Name, limitConfigForDutType.GetLimit(signal.Name, limit.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get list of all dut types with limit files.
        /// </summary>
        public string[] DutTypes
        {
            get
            {
                // The order follows the dictionary's internal ordering, not the test config's list
                // order.
                return limitConfig.Keys.ToArray();
            }
        }

        /// <summary>
        /// Build an unique string-key for look-up purposes.
        /// </summary>
        /// <param name="keys">Keys to use for dictionary key string build-up.</param>
        /// <returns>String key.</returns>
        private string BuildLookupKey(params string[] keys)
        {
            // Parts are joined with "@", for example ("A1","VBAT","Range") gives "A1@VBAT@Range".
            return string.Join("@", keys);
        }

        /// <summary>
        /// Add signal names for dut type name to look-up dictionary.
        /// </summary>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="signals">List of signal names.</param>
        private void AddSignals4DutType(string dutType, IList<string> signals)
        {
            signals4DutType[dutType] = signals;
        }

        /// <summary>
        /// Add limits for signal name to look-up dictionary.
        /// </summary>
        /// <param name="signal">Name of signal.</param>
        /// <param name="dutType">Name of dut type.</param>
        /// <param name="limits">List of limit names.</param>
        private void AddLimits4Signal(string signal, string dutType, IList<string> limits)
        {
            string key = BuildLookupKey(signal, dutType);

            AddLimits4Signal(key, limits);
        }

        private void AddLimits4Signal(string signal, IList<string> limits)
        {
            IList<string> v = limits;

            if (limits4Signal.ContainsKey(signal))
            {
                // Union removes duplicates and keeps the existing names first, then the new ones.
                // The first insert stores the caller's list as is, without a copy.
                v = limits4Signal[signal].Union(limits).ToList();
            }

            limits4Signal[signal] = v;
        }

        List<string> mesSySignals = new List<string>();
        Dictionary<string, LttLimitConfig> limitConfig = new Dictionary<string, LttLimitConfig>();
        Dictionary<string, LimitData> limits = new Dictionary<string, LimitData>();
        Dictionary<string, IList<string>> signals4DutType = new Dictionary<string, IList<string>>();
        Dictionary<string, IList<string>> limits4Signal = new Dictionary<string, IList<string>>();
        IList<string> allSignalNames = new List<string>();
        IList<string> allLimitNames = new List<string>();
    }
}
