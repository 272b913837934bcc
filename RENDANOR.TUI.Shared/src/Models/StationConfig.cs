/*
 * An observable list of test stations that is read from and written to an XML file as a whole with
 * XmlSerializer, under the root element StationConfig.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace RENDANOR.TUI.Models
{

    [Serializable]
    [XmlRoot("StationConfig")]
    public class StationConfig : ObservableCollection<TestStation>
    {
        public StationConfig() { }

        public static StationConfig Load(string path)
        {
            XmlSerializer ser = new XmlSerializer(typeof(StationConfig));
            // Byte order mark detection is turned off, so the file is read with StreamReader's
            // default UTF-8 decoding.
            TextReader rd = new StreamReader(path, false);
            StationConfig obj = ser.Deserialize(rd) as StationConfig;
            rd.Close();

            return obj;
        }

        public void Save(string path)
        {

            XmlSerializer ser = new XmlSerializer(typeof(StationConfig));
            // The false argument overwrites any existing file rather than appending to it.
            TextWriter wr = new StreamWriter(path, false);
            ser.Serialize(wr, this);
            wr.Close();
        }
    }

}
