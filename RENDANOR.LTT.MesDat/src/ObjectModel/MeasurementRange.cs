using System;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// Time bounds used by Measurement.Range; records with StartTime &lt;= TimeStamp &lt;= EndTime
    /// are kept.
    /// </summary>
    public class MeasurementRange
    {
        /// <summary>
        /// Start time of measurements values to count for statistics
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// End time of measurements values to count for statistics
        /// </summary>
        public DateTime EndTime { get; set; }

        public MeasurementRange(DateTime From, DateTime To)
        {
            StartTime = From;
            EndTime = To;
        }
    }
}
