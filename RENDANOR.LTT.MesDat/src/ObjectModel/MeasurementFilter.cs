/*
 * Describes which measurement records to read: a time window, DUT display names, one or several
 * measurement IDs, operation modes and a per-measurement sample cap. The parameterless constructor
 * opens the window to the full DateTime range. The other constructors fill in subsets of the
 * fields. Equals compares two filters by value over most of these fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public class MeasurementFilter
    {
        /// <summary>
        /// Start of filter time span
        /// </summary>
        public DateTime FromTime { get; set; }

        /// <summary>
        /// End of filter time span
        /// </summary>
        public DateTime ToTime { get; set; }

        /// <summary>
        /// List of displayed Names for one DUT; used for easy filter functionality
        /// </summary>
        public IList<string> DisplayNames { get; set; }

        /// <summary>
        /// Single measurement ID
        /// </summary>
        public uint MeasID { get; set; }

        /// <summary>
        /// List of measurement IDs
        /// </summary>
        public IList<uint> MeasIDs { get; set; }

        /// <summary>
        /// List of OpModes to filter or NULL
        /// </summary>
        public IList<string> OpModes { get; set; }

        /// <summary>
        /// Maximum sample count per measurement.
        /// </summary>
        public int MaxSamplesPerMeasurement { get; set; }

        /// <summary>
        /// MinValue to MaxValue means no time limit. MeasID stays 0 and the list fields stay null
        /// until set.
        /// </summary>
        public MeasurementFilter()
        {
            FromTime = DateTime.MinValue;
            ToTime = DateTime.MaxValue;
        }

        public MeasurementFilter(uint measID) : this()
        {
            this.MeasID = measID;
        }

        public MeasurementFilter(string dutName) : this()
        {
            this.DisplayNames = new List<string>() { dutName };
        }

        /// <summary>
        /// This constructor and the two below do not chain to the parameterless one, so fields not
        /// passed keep their type defaults, such as MaxSamplesPerMeasurement 0 and DisplayNames
        /// null.
        /// </summary>
        public MeasurementFilter(DateTime FromTime, DateTime ToTime)
        {
            this.FromTime = FromTime;
            this.ToTime = ToTime;
        }

        public MeasurementFilter(DateTime fromTime, DateTime toTime, uint measID, string[] opModes = null)
        {
            this.FromTime = fromTime;
            this.ToTime = toTime;
            this.MeasID = measID;
            this.OpModes = opModes;
        }

        /// <summary>
        /// The arrays are stored in the IList properties by reference, so the lists are fixed-size
        /// and later changes to the caller's arrays show through.
        /// </summary>
        public MeasurementFilter(DateTime fromTime, DateTime toTime, string[] dutNames, uint[] measIDs, string[] opModes = null)
        {
            this.FromTime = fromTime;
            this.ToTime = toTime;
            this.DisplayNames = dutNames;
            this.MeasIDs = measIDs;
            this.OpModes = opModes;
        }

        public override bool Equals(object obj)
        {
            // DisplayNames is not compared.
            if (obj is MeasurementFilter compare)
            {
                bool equalsFromUntilTime = this.FromTime.Equals(compare.FromTime) && this.ToTime.Equals(compare.ToTime);

                bool equalMeasurementID = this.MeasID.Equals(compare.MeasID);

                // Lists compare element by element, in order. One null and one set list make the
                // filters unequal, while two nulls count as equal; MeasID must match as well.
                if (this.MeasIDs != null && compare.MeasIDs != null)
                {
                    equalMeasurementID &= this.MeasIDs.SequenceEqual(compare.MeasIDs);
                }
                else if (this.MeasIDs == null && compare.MeasIDs == null)
                {
                }
                else
                {
                    equalMeasurementID = false;
                }

                bool equalOpModes = true;

                // OpModes follows the same null and order rules as MeasIDs.
                if (this.OpModes != null && compare.OpModes != null)
                {
                    equalOpModes &= this.OpModes.SequenceEqual(compare.OpModes);
                }
                else if (this.OpModes == null && compare.OpModes == null)
                {
                }
                else
                {
                    equalOpModes = false;
                }

                bool equalMaxSamplesPerMeasurement = this.MaxSamplesPerMeasurement.Equals(compare.MaxSamplesPerMeasurement);

                return equalsFromUntilTime && equalMeasurementID && equalOpModes && equalMaxSamplesPerMeasurement;
            }

            // For any other type, or null, this falls back to reference equality and so returns
            // false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
