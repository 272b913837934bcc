using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// One stored measurement value with its limits and chamber conditions; MeasValMin, MeasValMax
    /// and MeasValAverage are written by the average reduction in Measurement.
    /// </summary>
    public class MeasurementRecordSet
    {
        /// <summary>
        /// timestamp of measurement
        /// </summary>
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
        /// Example: MeasID 12 and MeasName "Temp" give "[12] Temp".
        /// </summary>
        public string MeasFullName { get { return "[" + MeasID.ToString() + "] " + MeasName; } }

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

        /// <summary>
        /// value when available after data reduction
        /// </summary>
        public double MeasValMin { get; set; }

        /// <summary>
        /// value when available after data reduction
        /// </summary>
        public double MeasValMax { get; set; }

        /// <summary>
        /// value when available after data reduction
        /// </summary>
        public double MeasValAverage { get; set; }

        /// <summary>
        /// value when available only for legacy Data
        /// </summary>
        public string LegacyLimit { get; set; }

        /// <summary>
        /// value when available only for legacy Data
        /// </summary>
        public string LegacyValue { get; set; }

        public uint ID { get; set; }

        /// <summary>
        /// Dynamic measurement attribute values at the time of the measurement, e.g. "Uloss"
        /// </summary>
        public Dictionary<string, string> DynMeasurementAttributeValues { get; set; }


        public MeasurementRecordSet()
        {

        }

        /// <summary>
        /// dynAttributes defaults to null, so DynMeasurementAttributeValues may be null.
        /// </summary>
        public MeasurementRecordSet(DateTime time, uint measID, string measName, double measVal, bool status, double limitMin, double limitMax, string unit, double voltage, double temperature, double humidity, uint runtime, uint electricRuntime, string opMode, uint cycles, uint station, Dictionary<string,string> dynAttributes = null)
        {
            this.TimeStamp = time;
            this.MeasID = measID;
            this.MeasName = measName;
            this.MeasVal = measVal;
            this.Status = status;
            this.LimitMin = limitMin;
            this.LimitMax = limitMax;
            this.Unit = unit;
            this.Voltage = voltage;
            this.Temperature = temperature;
            this.Humidity = humidity;
            this.Runtime = runtime;
            this.ElectricRuntime = electricRuntime;
            this.OpMode = opMode;
            this.Cycles = cycles;
            this.Station = station;
            this.DynMeasurementAttributeValues = dynAttributes;
        }

        /// <summary>
        /// Builds a record from text fields keyed by property name. Missing required keys throw
        /// KeyNotFoundException; Humidity and ElectricRuntime are optional and stay 0.
        /// </summary>
        public MeasurementRecordSet(Dictionary<string,string> data, Dictionary<string,string>dynAttributes = null, IFormatProvider numberFormat = null)
        {
            numberFormat = numberFormat ?? System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
            // Accepts day-first 24-hour stamps with comma or dot before exactly three fractional
            // digits, or month-first 12-hour stamps with AM/PM; any other shape throws
            // FormatException.
            this.TimeStamp = DateTime.ParseExact(data["TimeStamp"], new string[] { "dd.MM.yyyy HH:mm:ss,fff", "dd.MM.yyyy HH:mm:ss.fff", "MM/dd/yyyy hh:mm:ss.fff tt", "MM/dd/yyyy hh:mm:ss,fff tt" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            // Integer fields parse with the current culture; double fields below use numberFormat
            // (invariant by default), so "3.5" reads as 3.5 on every machine.
            this.MeasID = Convert.ToUInt32(data["MeasID"]);
            this.MeasName = data["MeasName"];
            this.MeasVal = Convert.ToDouble(data["MeasVal"], numberFormat);
            // Case-sensitive: only "P" yields true; "F" and any other text yield false.
            this.Status = data["Status"].Equals("P"); // test result state (possible values: "P" and "F")
            this.LimitMin = Convert.ToDouble(data["LimitMin"], numberFormat);
            this.LimitMax = Convert.ToDouble(data["LimitMax"], numberFormat);
            this.Unit = data["Unit"];
            this.Voltage = Convert.ToDouble(data["Voltage"], numberFormat);
            this.Temperature = Convert.ToDouble(data["Temperature"], numberFormat);
            if (data.ContainsKey("Humidity")) this.Humidity = Convert.ToDouble(data["Humidity"], numberFormat);
            this.Runtime = Convert.ToUInt32(data["Runtime"]);
            if (data.ContainsKey("ElectricRuntime")) this.ElectricRuntime = Convert.ToUInt32(data["ElectricRuntime"]);
            this.OpMode = data["OpMode"];
            this.Cycles = Convert.ToUInt32(data["Cycles"]);
            this.Station = Convert.ToUInt32(data["Station"]);
            this.DynMeasurementAttributeValues = dynAttributes;
        }

        public override string ToString()
        {
            // Two-digit year and value rounded to two decimals, e.g. 3.14159 shows as 3.14.
            return string.Format("{0} | [{1}] {2} | {3}", this.TimeStamp.ToString("dd.MM.yy HH:mm:ss.fff"), this.MeasID, this.MeasName, this.MeasVal.ToString("F2"));
        }
    }
}
