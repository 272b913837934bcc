/*
 * Loads OPC settings from the [OPC] section of an INI file: server URL, container name, slave name
 * and an optional comma-separated container list. ReadConfig creates the instance, reads the file
 * with FileIniDataParser and copies the keys straight into the properties.
 */
using IniParser;
using IniParser.Model;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.Config
{
    public class OpcConfig
    {
        public string OpcServerUrl { get; set; }
        public string ContainerName { get; set; }
        public IList<string> ContainerList { get; set; }
        public string SlaveName { get; set; }

        public static OpcConfig ReadConfig(string fileName)
        {
            OpcConfig ret = new OpcConfig();
            FileIniDataParser iniParser = new FileIniDataParser();
            IniData data = iniParser.ReadFile(fileName);

            ret.OpcServerUrl = data["OPC"]["ServerURL"];

            ret.ContainerName = data["OPC"]["ContainerName"];

            ret.SlaveName = data["OPC"]["SlaveName"];

            string containerStr = data["OPC"]["ContainerList"];

            // ContainerList stays null when the value is null or empty. Otherwise "A, B,,C "
            // becomes A, B, C, but "A, ,B" keeps an empty middle entry, because empty pieces are
            // removed before trimming.
            if (!string.IsNullOrEmpty(containerStr))
            {
                ret.ContainerList = containerStr.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();

                for (int i = 0; i < ret.ContainerList.Count; i++)
                {
                    ret.ContainerList[i] = ret.ContainerList[i].Trim();
                }
            }

            return ret;
        }
    }
}
