/*
 * Keeps the list of hardware module configurations (name, library path, named parameters, TsOnly
 * flag), serialized as repeated Module elements, and offers lookups over it. Module kinds are
 * recognised only by the name prefixes "PS", "TS" and "TCC", and a module's index comes from the
 * trailing digits of its name. Lookups match names exactly and take the first match.
 * GetModulePath, GetModuleParamValue and GetModuleParamValues throw a plain Exception for an
 * unknown module or parameter, while ModuleParamValueExists and GetModuleParams answer without
 * throwing. CreateDefaultConfiguration seeds four entries, and Update migrates lists written
 * before 2.0.0.
 */
namespace RENDANOR.LTT.Config
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    public class LttModulesConfig
    {
        /// <summary>
        /// Counts PS modules not marked TsOnly, the same selection as ModuleType.PS_GUI_CONTROLLED;
        /// NumTS and NumTCC count by name prefix alone.
        /// </summary>
        [XmlIgnore] public int NumPS { get => this.Modules.Where(x => x.Name.StartsWith("PS")).Where(x => !x.TsOnly).Count(); }
        [XmlIgnore] public int NumTS { get => this.Modules.Where(x => x.Name.StartsWith("TS")).Count(); }
        [XmlIgnore] public int NumTCC { get => this.Modules.Where(x => x.Name.StartsWith("TCC")).Count(); }
        
        [XmlElement(ElementName = "Module")]
        public List<ModConfig> Modules { get; set; }

        public LttModulesConfig()
        {
            this.Modules = new List<ModConfig>();
        }

        /// <summary>
        /// Clearing first makes this replace any loaded modules rather than append to them. The
        /// Parameters blocks are collection initializers without new, so they Add to the list that
        /// ModConfig itself must already hold.
        /// </summary>
        public void CreateDefaultConfiguration()
        {
            this.Modules.Clear();

            this.Modules.Add(new ModConfig
            {
                Name = "PS1",
                Path = @".\lib\RENDANOR.LTT.Mod\Internal\Implementation\RENDANOR.Mod.PS.Sim.llb",
                Parameters =
                {
                    new ModParam {Name = "Resource", Value = ""},
                    new ModParam {Name = "NominalVoltage", Value = "12"},
                    new ModParam {Name = "MinVoltage", Value = "0"},
                    new ModParam {Name = "MaxVoltage", Value = "20"},
                    new ModParam {Name = "CurrentLimit", Value = "20"}
                }
            });

            this.Modules.Add(new ModConfig
            {
                Name = "TS1",
                Path = @".\lib\RENDANOR.LTT.Mod\Internal\Implementation\RENDANOR.Mod.TS.Sim.llb",
                Parameters =
                {
                    new ModParam {Name = "Resource", Value = "COM3"},
                    new ModParam {Name = "MinTemp", Value = "-40"},
                    new ModParam {Name = "MaxTemp", Value = "150"}
                }
            });

            this.Modules.Add(new ModConfig
            {
                Name = "TCC",
                Path = @".\lib\RENDANOR.LTT.Mod\Internal\Implementation\RENDANOR.Mod.TCC.Sim.llb",
                Parameters =
                {
                    new ModParam {Name = "Resource", Value = "cDAQ1Mod1/port0/line0:7"},
                    new ModParam {Name = "Inverted", Value = "True"},
                    new ModParam {Name = "LastSimValue", Value = "0"}
                }
            });

            // The path is the literal string "none", not an empty string.
            this.Modules.Add(new ModConfig
            {
                Name = "UPS",
                Path = "none",
                Parameters =
                {
                    new ModParam {Name = "Resource", Value = ""},
                    new ModParam {Name = "TriggerValue", Value = "254"},
                    new ModParam {Name = "Interval", Value = "500"}
                }
            });
        }

        /// <summary>
        /// Updates the LTT modules config.
        /// </summary>
        /// <param name="fileVersion">The file version.</param>
        /// <param name="currentVersion">The current version.</param>
        /// <returns>true if changes were made.</returns>
        public bool Update(Version fileVersion, Version currentVersion)
        {
            bool retVal = true;
            bool changed = false;

            // Both conditions must hold. A file at 1.9.0 with current 2.8.2 migrates. A file at
            // 2.1.0, or one not older than currentVersion, is returned unchanged with false.
            if (fileVersion < currentVersion && fileVersion < new Version("2.0.0"))
            {
                // Logger-Modul wird nicht mehr benoetigt
                changed |= this.Modules.RemoveAll(x => x.Name.StartsWith("Logger")) > 0;

                // Die alte Structure enthielt nur die llb-Dateien. Diese muessen nun durch
                // die lvlibp-Dateien ersetzt werden.
                foreach (ModConfig modConfig in this.Modules)
                {
                    // Example:
                    // @".\lib\RENDANOR.LTT.Mod\Internal\Implementation\RENDANOR.Mod.PS.Sim.llb"
                    // becomes @".\lib\RENDANOR.Mod\RENDANOR.Mod.PS.Sim.lvlibp". The match is
                    // case-sensitive, so ".LLB" stays unchanged.
                    if (modConfig.Path.EndsWith(".llb"))
                    {
                        // Only the part after the last backslash is kept. A path without a
                        // backslash (lastSlash -1) is left as it is and does not count as a
                        // change.
                        int lastSlash = modConfig.Path.LastIndexOf('\\');
                        if (lastSlash != -1)
                        {
                            // Replace removes every ".llb" in the file name, not just the trailing
                            // one.
                            string moduleName = modConfig.Path.Substring(lastSlash + 1).Replace(".llb", "");
                            // The base string ends with a backslash, so Path.Combine joins the
                            // file name without adding another one.
                            modConfig.Path = Path.Combine(@".\lib\RENDANOR.Mod\", moduleName + ".lvlibp");
                            // retVal is always true here, so this sets changed for each rewritten
                            // path.
                            changed |= retVal;
                        }
                    }
                }
            }

            return changed;
        }

        public string[] GetModules()
        {
            return this.Modules.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Returns the path of the first module whose name matches exactly (case-sensitive); an
        /// unknown name throws.
        /// </summary>
        public string GetModulePath(string moduleName)
        {
            var resultQuery = this.Modules.Where(x => x.Name.Equals(moduleName));
            var result = resultQuery.FirstOrDefault();

            if (result != null)
                return result.Path;
            else
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", moduleName));
        }

        /// <summary>
        /// An unknown module or an empty path is ignored without any error, unlike
        /// SetModuleParamValue. A null path is not "" and is assigned.
        /// </summary>
        public void SetModulePath(string moduleName, string path)
        {
            var resultQuery = this.Modules.Where(x => x.Name.Equals(moduleName));
            var result = resultQuery.FirstOrDefault();

            if (result != null && path != "")
                result.Path = path;
        }

        /// <summary>
        /// An existing parameter is overwritten and a missing one is appended at the end; only the
        /// module has to exist.
        /// </summary>
        public void SetModuleParamValue(string module, string parameter, string value)
        {
            var mod = this.Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (mod != null)
            {
                var param = mod.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault();
                if (param != null)
                    param.Value = value;
                else
                    mod.Parameters.Add(new ModParam
                    {
                        Name = parameter,
                        Value = value
                    });
            }
            else
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
        }

        public string GetModuleParamValue(string module, string parameter)
        {
            var mod = this.Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (mod != null)
            {
                var par = mod.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault();
                if (par != null)
                    return par.Value;
                else
                    throw new Exception(string.Format("LTT module configuration: missing parameter {0} in module '{1}'", parameter, module));
            }
            else
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
        }

        /// <summary>
        /// Returns false for a missing module or parameter, so it can be checked before
        /// GetModuleParamValue to avoid that method's exceptions.
        /// </summary>
        public bool ModuleParamValueExists(string module, string parameter)
        {
            var mod = this.Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (mod != null)
            {
                var par = mod.Parameters.Where(x => x.Name.Equals(parameter)).FirstOrDefault();
                if (par != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Values come back in the order of parameters. The first missing name throws, so no
        /// partial array is returned. For a known module, an empty parameters array yields an empty
        /// result, and a duplicated name yields its value twice.
        /// </summary>
        public string[] GetModuleParamValues(string module, string[] parameters)
        {
            List<string> vals = new List<string>();
            var mod = this.Modules.Where(x => x.Name.Equals(module)).FirstOrDefault();
            if (mod != null)
            {
                foreach (string par in parameters)
                {
                    var curpar = mod.Parameters.Where(x => x.Name.Equals(par)).FirstOrDefault();
                    if (curpar != null)
                        vals.Add(curpar.Value);
                    else
                        throw new Exception(string.Format("LTT module configuration: missing parameter {0} in module '{1}'", par, module));
                }
                return vals.ToArray();
            }
            else
                throw new Exception(string.Format("LTT module configuration: unknown module '{0}'", module));
        }

        /// <summary>
        /// PS_GUI_CONTROLLED and PS_TS_CONTROLLED split the PS modules by TsOnly, and PS returns
        /// both groups. A type without a case returns an empty array.
        /// </summary>
        public string[] GetModuleNames(ModuleType type)
        {
            switch (type)
            {
                case ModuleType.PS_GUI_CONTROLLED:
                    return this.Modules.Where(x => x.Name.StartsWith("PS")).Where(x => !x.TsOnly).Select(x => x.Name).ToArray();
                case ModuleType.PS_TS_CONTROLLED:
                    return this.Modules.Where(x => x.Name.StartsWith("PS")).Where(x => x.TsOnly).Select(x => x.Name).ToArray();
                case ModuleType.PS:
                    return this.Modules.Where(x => x.Name.StartsWith("PS")).Select(x => x.Name).ToArray();
                case ModuleType.TS:
                    return this.Modules.Where(x => x.Name.StartsWith("TS")).Select(x => x.Name).ToArray();
                case ModuleType.TCC:
                    return this.Modules.Where(x => x.Name.StartsWith("TCC")).Select(x => x.Name).ToArray();
            }
            return new string[] { };
        }

        /// <summary>
        /// Reads the trailing digits of the name: "PS12" gives 12, "PS007" gives 7, and "TCC" or
        /// "PS1a" give 0. A digit run too large for Int32 makes Convert.ToInt32 throw
        /// OverflowException.
        /// </summary>
        public static int GetModuleIndex(string moduleName)
        {
            var m = Regex.Match(moduleName, @"\d+$", RegexOptions.RightToLeft);
            if (m.Success)
                return Convert.ToInt32(m.Value);

            return 0;
        }

        /// <summary>
        /// An unknown module yields a fresh empty list that belongs to no module, so adding to it
        /// changes nothing in the config.
        /// </summary>
        public List<ModParam> GetModuleParams(string moduleName)
        {
            var module = this.Modules.Where(x => x.Name.Equals(moduleName)).FirstOrDefault();
            if (module == null) return new List<ModParam>();

            return module.Parameters;
        }
    }
}
