using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    /// <summary>
    /// Maps a predefined history category to the value that is written for it in the history data
    /// file.
    /// </summary>
    public class HistoryCategoryDefinition
    {
        public HistoryCategoryDefinition()
        {
            
        }

        /// <summary>
        /// Identifier to use for this category in the history data file. 
        /// Must be one of the predefined categories in HistoryInfoCategory.
        /// </summary>
        [XmlAttribute("ID")]
        public HistoryInfoCategory ID { get; set; }        

        /// <summary>
        /// Value to use for this category in the history data file.
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
