/*
 * Root list of operation modes, read and written as repeated OperationMode elements; the list
 * starts empty.
 */
namespace RENDANOR.LTT.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class LttOpModeConfig
    {
        public LttOpModeConfig()
        {
            this.OperationModes = new List<LttOpMode>();
        }

        [XmlElement(ElementName = "OperationMode")]
        public List<LttOpMode> OperationModes { get; set; }
    }
}
