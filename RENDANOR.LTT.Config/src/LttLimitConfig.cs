using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Limits config class.
    /// </summary>
	public class LttLimitConfig
	{
        /// <summary>
        /// Constructor.
        /// </summary>
		public LttLimitConfig()
		{
			Signals = new List<Signal>();
        }

        /// <summary>
        /// Signal class.
        /// </summary>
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
            /// Check if limit with the given name exists in this signal.
            /// </summary>
            /// <param name="limit">Name of limit.</param>
            /// <returns>True if limit exists.</returns>
            public bool Contains(string limit)
            {
                // The comparison is ordinal and case-sensitive. A limit with a null Name throws
                // here.
                return Limits.Any(x => x.Name.Equals(limit));
            }
        }

        /// <summary>
        /// Limit class.
        /// </summary>
        public class Limit
        {
            /// <summary>
            /// Copy limit definition.
            /// </summary>
            /// <param name="limit">Other limit definition object to copy.</param>
            public void Copy(Limit limit)
            {
                // Every serialized field is copied, so the target keeps its own object identity in
                // the Limits list while taking over all values, including ID and Name.
                ID = limit.ID;
                Name = limit.Name;
                Unit = limit.Unit;
                Type = limit.Type;
                Format = limit.Format;
                NumVal1 = limit.NumVal1;
                NumVal2 = limit.NumVal2;
                StringVal = limit.StringVal;
            }

            /// <summary>
            /// A DefaultValue attribute makes XmlSerializer leave the attribute out on save when
            /// the value equals the default. On load, a missing attribute leaves the property at
            /// its C# default, which is null for strings, not the DefaultValue.
            /// </summary>
            [XmlAttribute("format")]
            [DefaultValue("")]
            public string Format { get; set; }
            
            [XmlAttribute("id")]
            public int ID { get; set; }
            
            [XmlAttribute("name")]
            public string Name { get; set; }

            /// <summary>
            /// NumVal1 is treated as the minimum and NumVal2 as the maximum throughout, for example
            /// in Compare and in the manager's min/max arrays.
            /// </summary>
            [XmlAttribute("val1")]
            public double NumVal1 { get; set; }
            
            [XmlAttribute("val2")]
            public double NumVal2 { get; set; }
            
            [XmlAttribute("string")]
            [DefaultValue("")]
            public string StringVal { get; set; }

            /// <summary>
            /// A missing "type" attribute deserializes to the enum's zero value, which is not
            /// necessarily NUMERIC.
            /// </summary>
            [XmlAttribute("type")]
            [DefaultValue(LimitDataType.NUMERIC)]
            public LimitDataType Type { get; set; }

            [XmlAttribute("unit")]
            [DefaultValue("")]
            public string Unit { get; set; }
        }

        /// <summary>
        /// Add signal definition.
        /// </summary>
        /// <param name="signal">Signal definiton to add.</param>
        public void AddSignal(Signal signal)
        {
            // Signals are matched by name, which is case-sensitive. An incoming signal with a new
            // name is added as the same object, so later changes to it also show up in this
            // config.
            Signal s = Signals.Where(x => x.Name.Equals(signal.Name)).FirstOrDefault();

            if (s == null)
            {
                Signals.Add(signal);
            }
            else
            {
                // For an existing signal, each incoming limit is merged. It is matched first by ID
                // and then by name. A match is overwritten field by field, and anything unmatched
                // is appended. Limits already present but missing from the incoming signal are
                // kept.
                foreach (Limit limit in signal.Limits)
                {
                    Limit l = s.Limits.Where(x => x.ID == limit.ID).FirstOrDefault();

                    if (l != null)
                    {
                        l.Copy(limit);
                    }
                    else
                    {
                        // The fallback by name lets a limit whose ID was renumbered replace its
                        // old entry instead of being added twice. The copy also takes over the new
                        // ID.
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
        }

        /// <summary>
        /// Compare this limit config to other limit config.
        /// </summary>
        /// <param name="otherConfig">Other limit config object.</param>
        /// <returns>List of differences. Removed, added or changed limits in otherConfig compared to this limit config.</returns>
        public IList<DiffSpec> Compare(LttLimitConfig otherConfig)
        {
            // "This" config is the new state and otherConfig is the baseline. REMOVED means
            // present only in otherConfig, and ADDED means present only here. Each limit produces
            // separate Min and Max entries, so one added limit gives two DiffSpecs.
            List<DiffSpec> diffSpecs = new List<DiffSpec>();

            HashSet<string> thisSignalNames = new HashSet<string>(Signals.Select(x => x.Name));
            
            // signals in otherConfig removed in this config:
            foreach (Signal signal in otherConfig.Signals.Where(x => !thisSignalNames.Contains(x.Name)))
            {
                foreach (Limit limit in signal.Limits)
                {
                    // The key text is "[ID]Signal@Limit", for example "[12]VBAT@Range". The old
                    // value goes in the third argument and the new value in the fourth, with "-"
                    // where a side does not exist.
                    diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "Min: " + limit.NumVal1, "-"));
                    diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "Max: " + limit.NumVal2, "-"));
                }
            }

            foreach (Signal signal in Signals)
            {
                // find same signal in other config:
                Signal otherSignal = otherConfig.Signals.Where(x => x.Name.Equals(signal.Name)).FirstOrDefault();

                if (otherSignal != null)
                {
                    // limits in otherSignal removed in this signal:
                    HashSet<int> thisLimitIds = new HashSet<int>(signal.Limits.Select(x => x.ID));

                    // Within a matched signal, limits are paired by ID only. A limit whose ID
                    // changed shows up as one REMOVED pair plus one ADDED pair, not as CHANGED.
                    foreach (Limit otherLimit in otherSignal.Limits.Where(x => !thisLimitIds.Contains(x.ID)))
                    {
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + otherLimit.ID + "]" + signal.Name + "@" + otherLimit.Name, "Min: " + otherLimit.NumVal1, "-"));
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.REMOVED, "[" + otherLimit.ID + "]" + signal.Name + "@" + otherLimit.Name, "Max: " + otherLimit.NumVal2, "-"));
                    }

                    foreach (Limit limit in signal.Limits)
                    {
                        // find same limit id in other signal:
                        Limit otherLimit = otherSignal.Limits.Where(x => x.ID == limit.ID).FirstOrDefault();

                        if(otherLimit != null)
                        {
                            // limit exists in both signals, compare limit values for changes:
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
                            // limit added in this signal (not contained in other signal):
                            diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Min: " + limit.NumVal1));
                            diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Max: " + limit.NumVal2));
                        }
                    }
                }
                else
                {
                    // signal not found in other config, means it was added to this signal definition:
                    foreach (Limit limit in signal.Limits)
                    {
                        // limit added in this signal (not contained in other signal):
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Min: " + limit.NumVal1));
                        diffSpecs.Add(new DiffSpec(DiffSpec.Action.ADDED, "[" + limit.ID + "]" + signal.Name + "@" + limit.Name, "-", "Max: " + limit.NumVal2));
                    }
                }
            }

            return diffSpecs;
        }

        /// <summary>
        /// Get limit data.
        /// </summary>
        /// <param name="signal">Name of signal.</param>
        /// <param name="limit">Name of limit.</param>
        /// <returns>Limit data object.</returns>
        public LimitData GetLimit(string signal, string limit)
        {
            // The first signal with that name is used, then the first limit with that name inside
            // it. A missing signal or limit both end in the exception below.
            Limit l = Signals.Where(x => x.Name.Equals(signal)).FirstOrDefault()?.Limits.Where(x => x.Name.Equals(limit)).FirstOrDefault();

            if (l == null)
            {
                // The message names the config's DutType, so callers can tell which limit file is
                // missing the entry.
                throw new Exception("Limit for " + DutType + "@" + signal + "@" + limit + " not found");
            }

            // The result is a new LimitData holding copied values. Later edits to this config do
            // not change LimitData objects already handed out.
            return new LimitData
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
        /// Get names of all limits for given signal.
        /// </summary>
        /// <param name="signal">Name of signal.</param>
        /// <returns>Array of limit names.</returns>
        public string[] GetLimitNames(string signal)
        {
            // The signal must exist. An unknown name makes FirstOrDefault return null and the
            // Limits access throws NullReferenceException.
            return Signals.Where(x => x.Name.Equals(signal)).FirstOrDefault().Limits.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Get names of all signals.
        /// </summary>
        /// <returns>Array of signal names.</returns>
        public string[] GetSignalNames()
        {
            return Signals.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Remove limit data object.
        /// </summary>
        /// <param name="limit">Limit data object (may not be completely filled, but must contain IDs).</param>
        public void RemoveLimit(LimitData limit)
        {
            Signal s = Signals.Where(x => x.Name.Equals(limit.SignalName)).FirstOrDefault();

            if(s != null)
            {
                // Only SignalName and ID of the argument are used; the limit name is ignored.
                Limit l = s.Limits.Where(x => x.ID == limit.ID).FirstOrDefault();

                if(l != null)
                {
                    s.Limits.Remove(l);

                    // A signal left with no limits is dropped, so a serialized config never holds
                    // an empty Signal element from this path.
                    if(s.Limits.Count == 0)
                    {
                        // remove signal if no more limits for it:
                        Signals.Remove(s);
                    }
                }
            }
        }

        /// <summary>
        /// Remove signal definition.
        /// </summary>
        /// <param name="name">Name of signal.</param>
        public void RemoveSignal(string name)
        {
            // Only the first signal with that name is removed; a duplicate name would stay.
            Signal s = Signals.Where(x => x.Name.Equals(name)).FirstOrDefault();

            if (s != null)
            {
                Signals.Remove(s);
            }
        }

        [XmlAttribute("DutType")]
		public string DutType
		{
			get;
			set;
		}

        /// <summary>
        /// Each Signal element is serialized directly under the root, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement(ElementName = "Signal")]
        public List<Signal> Signals
        {
            get;
            set;
        }
    }
}
