using System.IO;
using IniParser;
using IniParser.Model;

namespace RENDANOR.PrisalinController
{
    /// <summary>
    /// Reads values from an ini file the way GetPrivateProfileString does: section and key names are
    /// case-insensitive, values are trimmed, and a missing file, section or key gives the default.
    /// </summary>
    public class Ini
    {
        private readonly IniData data;

        public Ini(string path)
        {
            if (!File.Exists(path))
                return;

            FileIniDataParser parser = new FileIniDataParser();
            parser.Parser.Configuration.CaseInsensitive = true;
            parser.Parser.Configuration.SkipInvalidLines = true;
            parser.Parser.Configuration.AllowDuplicateKeys = true;
            parser.Parser.Configuration.AllowDuplicateSections = true;
            data = parser.ReadFile(path);
        }

        /// <summary>
        /// Returns the value of key in section, or defaultValue.
        /// </summary>
        public string GetValue(string key, string section, string defaultValue)
        {
            if (data == null || !data.Sections.ContainsSection(section) || !data[section].ContainsKey(key))
                return defaultValue;

            return data[section][key].Trim();
        }
    }
}
