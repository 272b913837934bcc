/*
 * Lists the alignments a history column can take, each written in XML under its own upper-case
 * name.
 */
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public enum HistoryColumnAlignment
    {
        [XmlEnum(Name = "LEFT")]
        LEFT,

        [XmlEnum(Name = "CENTER")]
        CENTER,

        [XmlEnum(Name = "RIGHT")]
        RIGHT
    }
}
