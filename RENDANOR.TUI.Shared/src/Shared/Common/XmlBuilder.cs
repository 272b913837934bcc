/*
 * Reads and writes model objects as XML with an XmlSerializer built for the type argument.
 * LoadObject and SaveObject catch every exception, log it to the Application logger and return
 * false. SerializeToXML lets exceptions propagate and serializes by the object's runtime type.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NLog;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// XmlSerializer helpers for the persisted models. Load and save report failure by returning
    /// false; the error is logged.
    /// </summary>
    public static class XmlBuilder
    {
        private static readonly Logger AppLog = LogManager.GetLogger("Application");

        public static bool LoadObject<T>(string path, out T obj)
        {
            // obj is set to its default before any check, so callers get null or zero on every
            // false result.
            obj = default(T);
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    AppLog.Error("File not found: '{0}'", path);
                    return false;
                }

                // FileShare.ReadWrite allows the read while another handle still has the file open
                // for writing.
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
                }
                return true;
            }
            catch (Exception e)
            {
                AppLog.Error(e, "Error loading '{0}' from '{1}'", typeof(T).Name, path);
                return false;
            }
        }

        public static bool SaveObject<T>(T obj, string path)
        {
            try
            {
                // The false argument overwrites an existing file instead of appending. The using
                // block closes the writer even when Serialize throws, and the catch then returns
                // false.
                using (var writer = new StreamWriter(path, false))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, obj);
                }
                return true;
            }
            catch (Exception e)
            {
                AppLog.Error(e, "Error saving '{0}' to '{1}'", typeof(T).Name, path);
                return false;
            }
        }

        public static string SerializeToXML(object obj)
        {
            using (var writer = new StringWriter())
            {
                // GetType is used instead of a type argument, so a derived object is serialized as
                // its own type; a null obj throws here.
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
