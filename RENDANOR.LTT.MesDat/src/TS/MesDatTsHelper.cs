using System;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat.TS
{
    /// <summary>
    /// Value-type mirror of the basic MeasurementRecordSet fields; the reduction, legacy and
    /// dynamic attribute fields are absent.
    /// </summary>
    public struct MeasurementRecordSetStruct
    {
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Measurement ID
        /// </summary>
        public uint MeasID { get; set; }

        /// <summary>
        /// Measurement name
        /// </summary>
        public string MeasName { get; set; }

        /// <summary>
        /// Measurement value
        /// </summary>
        public double MeasVal { get; set; }

        /// <summary>
        /// Measurement status: true = PASSED, false = FAILED
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Lower measurement limit
        /// </summary>
        public double LimitMin { get; set; }

        /// <summary>
        /// Upper measurement limit
        /// </summary>
        public double LimitMax { get; set; }

        /// <summary>
        /// Unit of measurement
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Current DUT input voltage in mV during measurement.
        /// </summary>
        public double Voltage { get; set; }

        /// <summary>
        /// Current chamber temperature in degree C.
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Current chamber humidity
        /// </summary>
        public double Humidity { get; set; }

        /// <summary>
        /// Total runtime of DUT in seconds at the time of the measurement.
        /// </summary>
        public uint Runtime { get; set; }

        /// <summary>
        /// Total electric runtime of DUT in seconds at the time of the measurement.
        /// </summary>
        public uint ElectricRuntime { get; set; }

        /// <summary>
        /// Describes operation state of DUT during measuring the value.
        /// </summary>
        public string OpMode { get; set; }

        /// <summary>
        /// Count of DUT power cycles at the time of the measurement.
        /// </summary>
        public uint Cycles { get; set; }

        /// <summary>
        /// ID of the test station at the time of the measurement.
        /// </summary>
        public uint Station { get; set; }
    }

    public static class MesDatTsHelper
    {
        public static TestContainerSpec GetContainerSpec(string projectID, string testOrderId, string dutType, string dutName)
        {
            // Prefix, StationID and OriginalContainerName keep their constructor defaults, and
            // IsFallback is false.
            return new TestContainerSpec() { ProjectID = projectID, TestOrderID = testOrderId, DutType = dutType, DutName = dutName };
        }

        public static MeasurementRecordSet GetRecordSet(MeasurementRecordSetStruct measStruct)
        {
            // No dynamic attributes are passed, so DynMeasurementAttributeValues is null, and
            // MeasValMin, MeasValMax and MeasValAverage stay 0.
            return new MeasurementRecordSet(
                measStruct.TimeStamp,
                measStruct.MeasID,
                measStruct.MeasName,
                measStruct.MeasVal,
                measStruct.Status,
                measStruct.LimitMin,
                measStruct.LimitMax,
                measStruct.Unit,
                measStruct.Voltage,
                measStruct.Temperature,
                measStruct.Humidity,
                measStruct.Runtime,
                measStruct.ElectricRuntime,
                measStruct.OpMode,
                measStruct.Cycles,
                measStruct.Station);
        }
    }
}
