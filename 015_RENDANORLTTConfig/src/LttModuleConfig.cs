/*
 * Keeps the list of hardware modules, each with a name, a path and name/value parameters, and
 * serializes it as repeated Module elements. Callers find modules and parameters by exact,
 * case-sensitive name with first match winning. The getters throw a plain Exception when the
 * module or parameter is missing. The setter adds a missing parameter but rejects an unknown
 * module. CreateDefaultConfiguration replaces the list with four built-in entries, and Update
 * migrates lists written by versions before 2.0.0. NumPS and NumTS count modules by name prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class LttModulesConfig
    {
        /// <summary>
        /// Counts names starting with "PS" that are not marked TsOnly; the default list gives 1
        /// (PS1).
        /// </summary>
        [XmlIgnore]
        public int NumPS => Modules.Where(x => x.Name.StartsWith("PS")).Where(x => !x.TsOnly).Count();
        /// <summary>
        /// Counts names starting with "TS" regardless of TsOnly. With the defaults this is 1, since
        /// "TCC" does not start with "TS".
        /// </summary>
        [XmlIgnore]
        public int NumTS => Modules.Where(x => x.Name.StartsWith("TS")).Count();

        /// <summary>
        /// With XmlElement and no XmlArray wrapper, each entry is written as a Module element
        /// directly under the root element.
        /// </summary>
        [XmlElement(ElementName = "Module")]
        public List<ModConfig> Modules { get; set; }

        public LttModulesConfig()
        {
            Modules = new List<ModConfig>();
        }

        /// <summary>
        /// Clear runs first, so any modules already loaded are discarded rather than merged with
        /// the defaults.
        /// </summary>
        public void CreateDefaultConfiguration()
        {
            Modules.Clear();
            Modules.Add(new ModConfig
            {
                Name = "PS1",
                Path = ".\\lib\\RENDANOR.LTT.Mod\\Internal\\Implementation\\RENDANOR.Mod.PS.Sim.llb",
                Parameters = { new ModParam { Name = "Resource", Value = "" },
                        new ModParam { Name = "NominalVoltage", Value = "12" },
                        new ModParam { Name = "MinVoltage", Value = "0" },
                        new ModParam { Name = "MaxVoltage", Value = "20" },
                        new ModParam { Name = "CurrentLimit", Value = "20" } }
            });
            Modules.Add(new ModConfig
            {
                Name = "TS1",
                Path = ".\\lib\\RENDANOR.LTT.Mod\\Internal\\Implementation\\RENDANOR.Mod.TS.Sim.llb",
                Parameters = { new ModParam { Name = "Resource", Value = "COM3" },
                        new ModParam { Name = "MinTemp", Value = "-40" },
                        new ModParam { Name = "MaxTemp", Value = "150" } }
            });
            Modules.Add(new ModConfig
            {
                Name = "TCC",
                Path = ".\\lib\\RENDANOR.LTT.Mod\\Internal\\Implementation\\RENDANOR.Mod.TCC.Sim.llb",
                Parameters = { new ModParam { Name = "Resource", Value = "cDAQ1Mod1/port0/line0:7" },
                        new ModParam { Name = "Inverted", Value = "True" },
                        new ModParam { Name = "LastSimValue", Value = "0" } }
            });
            // The path "none" does not end in ".llb", so Update leaves this entry alone.
            Modules.Add(new ModConfig
            {
                Name = "UPS",
                Path = "none",
                Parameters = { new ModParam { Name = "Resource", Value = "" },
                        new ModParam { Name = "TriggerValue", Value = "254" },
                        new ModParam { Name = "Interval", Value = "500" }}
            });
        }

        /// <summary>
        /// Returns true only if a Logger module was removed or at least one path was rewritten. A
        /// file that is older but has no matching entries returns false. The method records no
        /// version itself.
        /// </summary>
        public bool Update(Version fileVersion, Version currentVersion)
        {
            var ret = true;
            var result = false;
            if (fileVersion < currentVersion)
            {
                if (fileVersion < new Version("2.0.0"))
                {
                    // RemoveAll runs before the loop, so removed Logger entries are never
                    // rewritten; its count is turned into a changed flag.
                    result |= Modules.RemoveAll(x => x.Name.StartsWith("Logger")) > 0;
                    foreach (var mod in Modules)
                    {
                        // Only paths ending in ".llb" are migrated; others, such as "none" or
                        // paths already ending in ".lvlibp", are left untouched.
                        if (mod.Path.EndsWith(".llb"))
                        {
                            var index = mod.Path.LastIndexOf('\\');
                            if (index != -1)
                            {
                                // Example: "...\Implementation\RENDANOR.Mod.PS.Sim.llb" becomes
                                // ".\lib\RENDANOR.Mod\RENDANOR.Mod.PS.Sim.lvlibp". Replace removes
                                // every ".llb" in the file name, not just the one at the end. A
                                // path with no backslash is left as it is.
                                var moduleName = mod.Path.Substring(index + 1).Replace(".llb", "");
                                // The first part already ends in a backslash, so Path.Combine
                                // simply appends the file name.
                                mod.Path = Path.Combine(".\\lib\\RENDANOR.Mod\\", moduleName + ".lvlibp");
                                // ret is always true here, so any rewritten path marks the list as
                                // changed.
                                result |= ret;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public string[] GetModules()
        {
            return Modules.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Throws rather than returning null, so callers must check with GetModules first if the
        /// name may be absent.
        /// </summary>
        public string GetModulePath(string moduleName)
        {
            var module = Modules.Where(x => x.Name.Equals(moduleName)).FirstOrDefault();
            if (module != null)
            {
                return module.Path;
            }
            else
            {
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", moduleName));
            }
        }

        /// <summary>
        /// Acts as an upsert for parameters: an existing one is overwritten and a missing one is
        /// appended. A missing module is not created; an exception is thrown instead.
        /// </summary>
        public void SetModuleParamValue(string module, string parameter, string value)
        {
            var moduleConfig = Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (moduleConfig != null)
            {
                var param = moduleConfig.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault();
                if (param != null)
                {
                    param.Value = value;
                }
                else
                {
                    moduleConfig.Parameters.Add(new ModParam { Name = parameter, Value = value });
                }
            }
            else
            {
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
            }
        }

        /// <summary>
        /// Unlike SetModuleParamValue, a missing parameter throws; use ModuleParamValueExists to
        /// test first.
        /// </summary>
        public string GetModuleParamValue(string module, string parameter)
        {
            var moduleConfig = Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (moduleConfig != null)
            {
                var param = moduleConfig.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault();
                if (param != null)
                {
                    return param.Value;
                }
                else
                {
                    throw new Exception(string.Format("LTT module configuration: missing parameter {0} in module '{1}'", parameter, module));
                }
            }
            else
            {
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
            }
        }

        /// <summary>
        /// Returns false for an unknown module or a missing parameter and never throws for these
        /// cases.
        /// </summary>
        public bool ModuleParamValueExists(string module, string parameter)
        {
            var moduleConfig = Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if ((moduleConfig != null) && (moduleConfig.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault() != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Values come back in the same order as parameters. The method stops at the first missing
        /// name with an exception, so no partial result is returned. An empty request for an
        /// existing module yields an empty array.
        /// </summary>
        public string[] GetModuleParamValues(string module, string[] parameters)
        {
            var list = new List<string>();
            var moduleConfig = Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (moduleConfig != null)
            {
                foreach (var par in parameters)
                {
                    var param = moduleConfig.Parameters.Where(x => x.Name.Equals(par)).FirstOrDefault();
                    if (param != null)
                    {
                        list.Add(param.Value);
                    }
                    else
                    {
                        throw new Exception(string.Format("LTT module configuration: missing parameter {0} in module '{1}'", par, module));
                    }
                }
                return list.ToArray();
            }
            else
            {
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
            }
        }
    }

    public class ModConfig
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        /// <summary>
        /// With DefaultValue(false), XmlSerializer leaves out the tsonly attribute when the value
        /// is false, and a missing attribute reads back as false.
        /// </summary>
        [XmlAttribute("tsonly")]
        [System.ComponentModel.DefaultValue(false)]
        public bool TsOnly { get; set; }
        /// <summary>
        /// Without an attribute marker, the path is written as a child element rather than an
        /// attribute.
        /// </summary>
        public string Path { get; set; }
        [XmlElement(ElementName = "Parameter")]
        public List<ModParam> Parameters { get; set; }

        public ModConfig()
        {
            Parameters = new List<ModParam>();
        }
    }

    public class ModParam
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
