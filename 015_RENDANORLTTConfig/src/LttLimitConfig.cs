/*
 * Holds the limits of one DUT type as an XML-serializable tree: a DutType attribute and Signal
 * elements, each with Limit elements carrying an ID, a name, two numeric values, a string value, a
 * type, a unit and a format. AddSignal merges an incoming signal into the tree and Compare turns
 * the differences from another config into a flat list of DiffSpec entries. GetLimit flattens one
 * limit into a LimitData record. Lookups find signals by Name and limits by ID or Name, and they
 * take the first match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using RENDANOR.Common.Data;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Deserialized from one limit file per DUT type by LttLimitManager.Load.
    /// </summary>
    public class LttLimitConfig
    {
        [XmlAttribute("DutType")]
        public string DutType { get; set; }

        /// <summary>
        /// XmlElement on the list puts each Signal element directly inside the config element,
        /// without a wrapper element; the constructor's empty list means a file without signals
        /// still yields an empty, non-null list.
        /// </summary>
        [XmlElement(ElementName = "Signal")]
        public List<Signal> Signals { get; set; }

        public LttLimitConfig(){
            Signals = new List<Signal>();
        }

        /// <summary>
        /// Merges by signal name. A new name appends the incoming object itself. An existing name
        /// updates its limits one by one, matching on ID first and then on Name. Example: stored
        /// {ID 3 'Idle', ID 5 'Peak'}, incoming {ID 3 'Idle2', ID 9 'Peak', ID 11 'Low'}. ID 3 is
        /// overwritten and renamed Idle2. 'Peak' is found by name and takes ID 9. 'Low' is
        /// appended. The incoming Description is not copied.
        /// </summary>
        public void AddSignal(Signal signal)
        {
            var s = Signals.Where(x => x.Name.Equals(signal.Name)).FirstOrDefault();
            if (s == null)
            {
                Signals.Add(signal);
                return;
            }
            foreach (var limit in signal.Limits)
            {
                var l = s.Limits.Where(x => x.ID == limit.ID).FirstOrDefault();
                if (l != null)
                {
                    // Copy overwrites Name as well, so a match by ID can rename the stored limit.
                    l.Copy(limit);
                }
                else
                {
                    l = s.Limits.Where(x => x.Name.Equals(limit.Name)).FirstOrDefault();
                    if (l != null)
                    {
                        l.Copy(limit);
                    }
                    else
                    {
                        s.Limits.Add(limit);
                    }
                }
            }
        }

        /// <summary>
        /// Reports the changes from otherConfig, the baseline, to this config. In each DiffSpec the
        /// third argument holds the baseline value and the fourth this config's value, with '-'
        /// when the limit is absent on that side. Signals are paired by Name and limits by ID. Each
        /// limit gives one Min (NumVal1) and one Max (NumVal2) entry, except CHANGED, which emits
        /// only the side that differs. Labels read '[ID]Signal@Limit', e.g. ID 7, signal U1, limit
        /// Idle gives '[7]U1@Idle'.
        /// </summary>
        public IList<DiffSpec> Compare(LttLimitConfig otherConfig)
        {
            List<DiffSpec> diffSpecs = new List<DiffSpec>();
            var thisSignalNames = new HashSet<string>(Signals.Select(x => x.Name));
            // Signals found only in otherConfig are reported first, all as REMOVED.
            foreach (var extraSignal in otherConfig.Signals.Where(x => !thisSignalNames.Contains(x.Name)))
            {
                foreach (var limit in extraSignal.Limits)
                {
                    diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + limit.ID + "]" + extraSignal.Name + "@" + limit.Name, "Min: " + limit.NumVal1, "-"));
                    diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + limit.ID + "]" + extraSignal.Name + "@" + limit.Name, "Max: " + limit.NumVal2, "-"));
                }
            }
            foreach(var signal in Signals)
            {
                var otherSignal = otherConfig.Signals.FirstOrDefault(x => x.Name.Equals(signal.Name));
                if (otherSignal != null)
                {
                    // Only IDs matter here, so a limit that kept its ID but changed its name is
                    // not treated as removed.
                    var thisLimitIds = new HashSet<int>(signal.Limits.Select(x => x.ID));
                    foreach (var extraLimit in otherSignal.Limits.Where(x => !thisLimitIds.Contains(x.ID)))
                    {
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + extraLimit.ID + "]" + signal.Name + "@" + extraLimit.Name, "Min: "+extraLimit.NumVal1, "-"));
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + extraLimit.ID + "]" + signal.Name + "@" + extraLimit.Name, "Max: "+extraLimit.NumVal2, "-"));
                    }
                    foreach (var limit in signal.Limits)
                    {
                        var otherLimit = otherSignal.Limits.FirstOrDefault(x => x.ID == limit.ID);
                        if (otherLimit != null)
                        {
                            // Only NumVal1 and NumVal2 are compared; changes to Name, Unit,
                            // Format, Type or StringVal produce no entry.
                            if (limit.NumVal1 != otherLimit.NumVal1)
                            {
                                diffSpecs.Add(new DiffSpec(DiffSpec.Action.CHANGED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "Min: " + otherLimit.NumVal1, "Min: " + limit.NumVal1));
                            }
                            if (limit.NumVal2 != otherLimit.NumVal2)
                            {
                                diffSpecs.Add(new DiffSpec(DiffSpec.Action.CHANGED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "Max: " + otherLimit.NumVal2, "Max: " + limit.NumVal2));
                            }
                        }
                        else
                        {
                            diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Min: " + limit.NumVal1));
                            diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Max: " + limit.NumVal2));
                        }
                    }
                }
                else
                {
                    // The whole signal is missing from otherConfig, so every one of its limits
                    // counts as ADDED.
                    foreach (var limit in signal.Limits)
                    {
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Min: " + limit.NumVal1));
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Max: " + limit.NumVal2));
                    }
                }
            }
            return diffSpecs;
        }

        /// <summary>
        /// Finds the signal by Name and then the limit by Name, not by ID, and returns a new
        /// LimitData filled with the limit's values and this config's DutType. The signal is
        /// expected to exist. A missing limit name raises an exception whose text names
        /// DutType@signal@limit.
        /// </summary>
        public LimitData GetLimit(string signal, string limit)
        {
            var l = Signals.Where(x => x.Name.Equals(signal)).FirstOrDefault().Limits.Where(x => x.Name.Equals(limit)).FirstOrDefault();
            if (l == null) throw new Exception("Limit for " + DutType + "@" + signal + "@" + limit + " not found");
            return new LimitData()
            {
                DutType = DutType,
                SignalName = signal,
                LimitName = l.Name,
                ID = l.ID,
                NumVal1 = l.NumVal1,
                NumVal2 = l.NumVal2,
                StringVal = l.StringVal,
                Unit = l.Unit,
                Format = l.Format,
                DataType = l.Type
            };
        }

        /// <summary>
        /// Returns the limit names in stored order, with duplicates kept. The signal is expected to
        /// exist.
        /// </summary>
        public string[] GetLimitNames(string signal)
        {
            return Signals.Where(x => x.Name.Equals(signal)).FirstOrDefault().Limits.Select(x => x.Name).ToArray();
        }

        public string[] GetSignalNames()
        {
            return Signals.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Finds the signal by limit.SignalName and the limit by limit.ID; nothing happens if
        /// either lookup misses.
        /// </summary>
        public void RemoveLimit(LimitData limit)
        {
            var s = Signals.Where(x => x.Name.Equals(limit.SignalName)).FirstOrDefault();
            if (s != null)
            {
                var l = s.Limits.Where(x => x.ID == limit.ID).FirstOrDefault();
                if (l != null)
                {
                    s.Limits.Remove(l);
                    // Removing a signal's last limit removes the signal too, so this path never
                    // leaves an empty Signal behind.
                    if (s.Limits.Count == 0)
                    {
                        Signals.Remove(s);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first signal with that name; an unknown name is ignored.
        /// </summary>
        public void RemoveSignal(string name)
        {
            var s = Signals.Where(x => x.Name.Equals(name)).FirstOrDefault();
            if (s != null)
            {
                Signals.Remove(s);
            }
        }

        public class Signal
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlAttribute("description")]
            public string Description { get; set; }

            [XmlElement(ElementName = "Limit")]
            public List<Limit> Limits { get; set; }

            public Signal()
            {
                Limits = new List<Limit>();
            }

            /// <summary>
            /// True when any limit has exactly this name; string.Equals is ordinal and
            /// case-sensitive.
            /// </summary>
            public bool Contains(string limit)
            {
                return Limits.Any(x => x.Name.Equals(limit));
            }
        }

        /// <summary>
        /// Compare and LttLimitManager read val1 as Min and val2 as Max.
        /// </summary>
        public class Limit
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            [XmlAttribute("id")]
            public int ID { get; set; }

            [XmlAttribute("val1")]
            public double NumVal1 { get; set; }

            [XmlAttribute("val2")]
            public double NumVal2 { get; set; }

            /// <summary>
            /// DefaultValue only affects writing: XmlSerializer leaves out the attribute when the
            /// value equals the default, and a missing attribute on read leaves the property
            /// unassigned.
            /// </summary>
            [XmlAttribute("string"), DefaultValue("")]
            public string StringVal { get; set; }

            [XmlAttribute("type"), DefaultValue(typeof(LimitDataType), "NUMERIC")]
            public LimitDataType Type { get; set; }

            [XmlAttribute("unit"), DefaultValue("")]
            public string Unit { get; set; }

            [XmlAttribute("format"), DefaultValue("")]
            public string Format { get; set; }

            /// <summary>
            /// Overwrites every serialized field in place, ID and Name included, so references
            /// already holding this object see the new values.
            /// </summary>
            public void Copy(Limit limit)
            {
                ID = limit.ID;
                Name = limit.Name;
                Unit = limit.Unit;
                Type = limit.Type;
                Format = limit.Format;
                NumVal1 = limit.NumVal1;
                NumVal2 = limit.NumVal2;
                StringVal = limit.StringVal;
            }
        }
    }
}
