/*
 * Holds the measurement attribute names read by GlobalConfig.LoadDynamicMeasurementAttributeConfig
 * and returns them as a list of strings in file order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config.HeaderConfig
{
    public class DynamicMeasurementAttributeConfig
    {
        [XmlElement(ElementName = "MeasurementAttribute")]
        public MeasurementAttribute[] DynamicMeasurementAttributes;

        public List<string> GetDynMeasurementAttributes()
        {
            List<string> Result = new List<string>();
            // A document without MeasurementAttribute elements can leave the array null, which
            // gives an empty list here.
            if (DynamicMeasurementAttributes == null) return Result;

            foreach (MeasurementAttribute dma in DynamicMeasurementAttributes)
            {
                Result.Add(dma.Name);
            }
            return Result;
        }
    }

    public class MeasurementAttribute
    {
        [XmlAttribute("name")]
        public string Name;
    }
}
