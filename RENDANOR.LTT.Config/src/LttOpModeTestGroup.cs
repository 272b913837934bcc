namespace RENDANOR.LTT.Config
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    public class LttOpModeTestGroup
    {
        public LttOpModeTestGroup()
        {
            this.Parameters = new List<LttOpModeParameter>();
            this.TccMask = -1;
        }

        [XmlAttribute("Name")] public string Name { get; set; }

        [XmlElement(ElementName = "Parameter")]
        public List<LttOpModeParameter> Parameters { get; set; }

        /// <summary>
        /// DefaultValue(-1) only makes the serializer omit Mask when it equals -1. The constructor
        /// initialises the property, so a new group or a missing attribute yields -1.
        /// </summary>
        [XmlAttribute("Mask")]
        [DefaultValue(-1)]
        public long TccMask { get; set; }
    }
}
