/*
 * Keeps module parameter sets as an XML-serializable cache, grouped first by instance name and
 * then by a short module name derived from each module's Path. SetModuleParameters finds or
 * creates the ModuleInstance whose Name equals mod.Name and stores a deep copy of the module,
 * renamed to that short form. GetModuleParams reverses this: the instance id is matched against
 * the original mod.Name, and modPath against the short name. ModConfig also defines value equality
 * over name, the tsonly flag, path and parameter values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;

namespace RENDANOR.LTT.Config
{
    public class LttModConfigParamCache
    {
        [XmlElement(ElementName = "ModuleInstance")]
        public List<ModuleInstance> ModuleInstances { get; set; }

        public LttModConfigParamCache()
        { 
            ModuleInstances = new List<ModuleInstance>();
        }

        /// <summary>
        /// Each instance keeps at most one entry per short module name. Storing the same module
        /// again replaces its earlier parameters rather than adding a second copy.
        /// </summary>
        public void SetModuleParameters(ModConfig mod)
        {
            ModuleInstance moduleIstance = ModuleInstances.FirstOrDefault(x => x.Name == mod.Name);
            if (moduleIstance == null)
            {
                ModuleInstances.Add(new ModuleInstance(mod));
                return;
            }

            moduleIstance.AddParams(mod);
        }

        /// <summary>
        /// Returns null when either lookup misses. On a hit it returns the cached list object
        /// itself, so changes the caller makes to that list change the cache.
        /// </summary>
        public List<ModParam> GetModuleParams(string instanceId, string modPath)
        {
            ModuleInstance moduleIstance = ModuleInstances.FirstOrDefault(x => x.Name == instanceId);
            if (moduleIstance == null)
                return null;

            ModConfig mod = moduleIstance.Modules.FirstOrDefault(x => x.Name == modPath);
            if (mod == null)
                return null;

            return mod.Parameters;
        }
    }

    public class ModuleInstance
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Module")]
        public List<ModConfig> Modules { get; set; }

        public ModuleInstance()
        {
            Modules = new List<ModConfig>();
        }

        public ModuleInstance(ModConfig mod) : this()
        {
            this.Name = mod.Name;

            AddParams(mod);
        }

        /// <summary>
        /// Works on a deep copy so later edits to the caller's ModConfig do not reach the cache. An
        /// entry with the same short name is removed first, so the new one goes to the end of
        /// Modules.
        /// </summary>
        public void AddParams(ModConfig mod)
        {
            ModConfig modCopy = new ModConfig(mod);
            // The short name comes from Path, not from Name, so Path must be non-null or the
            // Replace call throws.
            modCopy.Name = ConvertToShortModDriverName(modCopy.Path);

            ModConfig foundMod = Modules.FirstOrDefault(x => x.Name == modCopy.Name);
            if (foundMod != null)
                Modules.Remove(foundMod);

            Modules.Add(modCopy);
        }

        /// <summary>
        /// Ordinal, case-sensitive removal anywhere in the string, e.g.
        /// ".\lib\RENDANOR.Mod\RENDANOR.Mod.Foo.lvlibp" becomes "Foo". A path without that prefix
        /// keeps its folders.
        /// </summary>
        private string ConvertToShortModDriverName(string pathToMod)
        {
            return pathToMod.Replace(@".\lib\RENDANOR.Mod\RENDANOR.Mod.", "").Replace(".lvlibp", "");
        }
    }

    public class ModConfig
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// With DefaultValue, XmlSerializer leaves the attribute out when it is false; a missing
        /// attribute reads back as false.
        /// </summary>
        [XmlAttribute("tsonly")]
        [DefaultValue(false)]
        public bool TsOnly { get; set; }

        /// <summary>
        /// Left out of the XML when null. Equals does not compare this value.
        /// </summary>
        [XmlAttribute("UseGlobalLock")]
        [DefaultValue(null)]
        public string UseGlobalLock { get; set; }

        public string Path { get; set; }

        [XmlElement(ElementName = "Parameter")]
        public List<ModParam> Parameters { get; set; }

        public ModConfig()
        {
            Parameters = new List<ModParam>();
        }
        /// <summary>
        /// Each ModParam is copied as well, so the new list shares no parameter objects with the
        /// source.
        /// </summary>
        public ModConfig(ModConfig mod)
        {
            Parameters = new List<ModParam>();

            Name = mod.Name;
            TsOnly = mod.TsOnly;
            UseGlobalLock = mod.UseGlobalLock;
            Path = mod.Path;
            foreach (ModParam param in mod.Parameters)
                Parameters.Add(new ModParam(param));
        }

        /// <summary>
        /// The comparison is by parameter name, so order does not matter: A=1,B=2 equals B=2,A=1.
        /// Counts must match, and each name must be found with an equal Value; with duplicate names
        /// only the first match is checked.
        /// </summary>
        public bool AreParametersEquals(ModConfig compareConfig)
        {
            if (compareConfig == null)
                return false;

            if (Parameters == null && compareConfig.Parameters != null)
                return false;

            if (Parameters.Count != compareConfig.Parameters.Count)
                return false;

            foreach (var param in Parameters)
            {
                var foundParams = compareConfig.Parameters.Where(x => x.Name.Equals(param.Name)).FirstOrDefault();
                if (foundParams != null)
                {
                    if (param.Value != foundParams.Value)
                        return false;
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares Name, TsOnly and Path first, then the parameter values. UseGlobalLock plays no
        /// part.
        /// </summary>
        public bool Equals(ModConfig modConfig)
        {
            if (modConfig == null)
                return false;

            if (Name != modConfig.Name)
                return false;

            if (TsOnly != modConfig.TsOnly)
                return false;

            if (Path != modConfig.Path)
                return false;

            return AreParametersEquals(modConfig);
        }

        public override bool Equals(object obj)
        {
            ModConfig modConfig = obj as ModConfig;

            if (modConfig == null)
                return false;
            else
                return Equals(modConfig);
        }

        public override int GetHashCode()
        {
            return -1807917087 + EqualityComparer<List<ModParam>>.Default.GetHashCode(Parameters);
        }

        /// <summary>
        /// The reference check comes first, so two nulls are equal and exactly one null is unequal
        /// before any Equals call is made.
        /// </summary>
        public static bool operator ==(ModConfig obj1, ModConfig obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null))
            {
                return false;
            }
            if (ReferenceEquals(obj2, null))
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(ModConfig obj1, ModConfig obj2)
        {
            return !(obj1 == obj2);
        }
    }

    public class ModParam
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        public ModParam() { }
        public ModParam(ModParam param)
        {
            Name = param.Name;
            Value = param.Value;
        }
    }
}
