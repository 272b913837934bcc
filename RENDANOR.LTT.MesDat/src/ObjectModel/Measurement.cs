/*
 * Holds the records of one measurement and keeps a second, derived list that a UI can bind to.
 * OriginalValues stores the full set. Assigning it, Range or AggregationOptions rebuilds the
 * derived list in two steps: it keeps only records whose time stamp lies in Range, then reduces
 * them as AggregationOptions says. Each rebuild raises PropertyChanged for Values and Count.
 * Reduction can write MeasValMin, MeasValMax and MeasValAverage into the record objects
 * themselves, which are the same objects held in OriginalValues.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public class Measurement: INotifyPropertyChanged
    {
        public uint ID { get; set; }

        public string Name { get; set; }

        public bool DataIsTrimmed { get; set; }

        /// <summary>
        /// Result of range selection and reduction. It can be the very same list object as
        /// originalValues when neither Range nor AggregationOptions is set.
        /// </summary>
        private IList<MeasurementRecordSet> selectedValues;     // private storage of filtered measurement values
        public IReadOnlyList<MeasurementRecordSet> Values
        {
            get
            {
                if (selectedValues == null)
                {
                    return (new List<MeasurementRecordSet>()).AsReadOnly(); // return empty list
                }
                else
                {
                    // The read-only wrapper is a view over the live list, so a later Clear also
                    // empties what a caller already holds.
                    return ((List<MeasurementRecordSet>)selectedValues).AsReadOnly();
                }
                
            }  
        }

        private IList<MeasurementRecordSet> originalValues;     // private storage of original measurements values
        public IList<MeasurementRecordSet> OriginalValues
        {
            get
            {
                return this.originalValues;
            }
            set
            {
                // Comparison is by reference. Assigning the same list again, even after changing
                // its contents, does nothing and raises no events.
                if (originalValues == value)
                {
                    return;
                }

                // The current Range and AggregationOptions apply to the new records at once.
                this.originalValues = value;
                selectedValues = this.ReduceMeasurementData(SelectMeasurementRange(value));
                this.OnPropertyChanged(nameof(Values));
                this.OnPropertyChanged(nameof(Count));
            }
        }

        /// <summary>
        ///  Gets the number of items in the filtered list.
        /// </summary>
        public int Count
        {
            get
            {
                return Values.Count;
            }
        }

        public string Unit { get; set; }

        public int OriginalCount
        {
            get
            {
                return OriginalValues.Count;
            }
        }

        public MeasurementFilter CurrentFilter { get; set; }

        private MeasurementRange range;
        public MeasurementRange Range
        {
            get
            {
                return range;
            }
            // No equality check here: every assignment, including the same range, rebuilds the
            // derived list and raises both events.
            set
            {
                range = value;
                selectedValues = this.ReduceMeasurementData(SelectMeasurementRange(this.OriginalValues));
                this.OnPropertyChanged(nameof(Values));
                this.OnPropertyChanged(nameof(Count));
            }
        }

        private DataAggregationOptions aggregationOptions;
        public DataAggregationOptions AggregationOptions
        {
            get
            {
                return aggregationOptions;
            }
            set
            {
                aggregationOptions = value;
                // Reduction starts from the records inside the current Range, as in the Range setter.
                selectedValues = this.ReduceMeasurementData(SelectMeasurementRange(this.OriginalValues));
                this.OnPropertyChanged(nameof(Values));
                this.OnPropertyChanged(nameof(Count));
            }
        }

        public bool IsReduced { get; private set; }

        /// <summary>
        /// The first assignment goes through the OriginalValues setter because originalValues
        /// starts null. With Range and AggregationOptions still null, selection and reduction
        /// return the input unchanged, so selectedValues is the same list object as originalValues.
        /// The two null assignments below rebuild it again the same way.
        /// </summary>
        public Measurement() 
        {
            this.OriginalValues = new List<MeasurementRecordSet>();
            selectedValues = OriginalValues;

            this.AggregationOptions = null;
            this.Range = null;
        }

        public void Clear()
        {
            // Does nothing for an empty list. Otherwise both lists are emptied in place (they may
            // be one object), and only Count is announced, asynchronously.
            if(this.OriginalValues != null && this.OriginalValues.Count > 0)
            {
                this.DataIsTrimmed = false;
                this.OriginalValues?.Clear();
                this.selectedValues?.Clear();
                this.OnPropertyChangedAsync(nameof(this.Count));
            }
        }

        /// <summary>
        /// Keeps records with StartTime &lt;= TimeStamp &lt;= EndTime, both ends inclusive, in a
        /// new list. With no Range the input list itself is returned.
        /// </summary>
        private IList<MeasurementRecordSet> SelectMeasurementRange(IList<MeasurementRecordSet> dataSet)
        {
            if (Range == null)
            {
                return dataSet;
            }

            return dataSet.Where(x => x.TimeStamp >= Range.StartTime && x.TimeStamp <= Range.EndTime).ToList();
        }

        private IList<MeasurementRecordSet> ReduceMeasurementData(IList<MeasurementRecordSet> dataSet)
        {
            // With no options the input comes back as is, and IsReduced keeps its previous value.
            if (AggregationOptions == null)
            {
                return dataSet;
            }

            IList<MeasurementRecordSet> aggregatedDataSet = new List<MeasurementRecordSet>();

            switch (this.aggregationOptions.Mode)
            {
                case AggregationMode.none:
                    aggregatedDataSet = dataSet;
                    this.IsReduced = false;
                    break;

                case AggregationMode.sample:
                    // Keeps every n-th record from index 0, where n = Count / Parameter in integer
                    // division. For example, 10 records and Parameter 3 give n = 3 and indices 0,
                    // 3, 6, 9: four records, one more than Parameter. With Count at or below
                    // Parameter nothing is dropped.
                    if (dataSet.Count > this.aggregationOptions.Parameter)
                    {
                        int sampleIntervall = dataSet.Count / this.aggregationOptions.Parameter;
                        aggregatedDataSet = dataSet.Where((m, index) => index % sampleIntervall == 0).ToList();
                        this.IsReduced = true;
                    }
                    else
                    {
                        aggregatedDataSet = dataSet;
                        this.IsReduced = false;
                    }
                    break;

                case AggregationMode.average:
                    // IsReduced is set before the empty check, so an empty input yields an empty
                    // new list with IsReduced true.
                    this.IsReduced = true;

                    // reduce data with block average
                    double average = 0;
                    double maxVal = 0;
                    double minVal = 0;
                    int numInBlock = 1;

                    // get first time stamp (start of first block) as reference
                    MeasurementRecordSet firstEntry = dataSet.FirstOrDefault();
                    if (firstEntry == null)
                    {
                        break;
                    }

                    long blockStartTimeStampTicks = firstEntry.TimeStamp.Ticks;

                    foreach (MeasurementRecordSet measurement in dataSet)
                    {
                        // Blocks are Parameter milliseconds long, counted from the time stamp that
                        // opened them. Records inside a block update the running max, min and
                        // mean. The first record at or past the limit closes the block with itself
                        // included, and only such closing records go into the result. Its time
                        // stamp starts the next block, whose statistics begin with the following
                        // record. Example with Parameter 100: values 2 at 0 ms, 4 at 50 ms and 6
                        // at 120 ms store averages 2 and 3 on the first two. The record at 120 ms
                        // gets max 6, min 2 and average (3*2+6)/3 = 4.
                        if (measurement.TimeStamp.Ticks - blockStartTimeStampTicks < this.aggregationOptions.Parameter * TimeSpan.TicksPerMillisecond)
                        {
                            // calculate block averge and max values
                            maxVal = (numInBlock == 1) ? measurement.MeasVal : Math.Max(maxVal, measurement.MeasVal);
                            minVal = (numInBlock == 1) ? measurement.MeasVal : Math.Min(minVal, measurement.MeasVal);
                            // numInBlock is incremented after use, so after k records it is k+1.
                            // The closing branch divides by it to count the closing record too.
                            average = (average * (numInBlock - 1) + measurement.MeasVal) / (numInBlock++);

                            // keep these statistic values in current record
                            measurement.MeasValAverage = average;
                        }
                        else
                        {
                            // finalize block average and max values and add measurement to result data
                            measurement.MeasValMax = Math.Max(maxVal, measurement.MeasVal);
                            measurement.MeasValMin = Math.Min(minVal, measurement.MeasVal);
                            measurement.MeasValAverage = (average * (numInBlock - 1) + measurement.MeasVal) / numInBlock;

                            // start new block
                            blockStartTimeStampTicks = measurement.TimeStamp.Ticks;
                            numInBlock = 1;
                            average = 0;
                            maxVal = 0;

                            aggregatedDataSet.Add(measurement);
                        }
                    }
                    break;
            }

            return aggregatedDataSet;
        }

        /// <summary>
        /// Defines the event for property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates the old value with a new one if they differ
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected virtual bool SetProperty<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so equal values raise no event and reference types compare
            // through their own Equals override.
            if (object.Equals(oldValue, newValue))
            {
                return false;
            }

            oldValue = newValue;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Signals that a property has been changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChangedAsync([CallerMemberName] string propertyName = null)
        {
            void DummyAsyncCallback(IAsyncResult result) { }

            // Each handler is started separately through BeginInvoke with a callback that does
            // nothing, so handlers run apart from the caller and Clear returns without waiting for
            // them.
            if (PropertyChanged != null)
            {
                AsyncCallback callback = new AsyncCallback(DummyAsyncCallback);
                foreach (PropertyChangedEventHandler handler in PropertyChanged.GetInvocationList())
                {
                    handler.BeginInvoke(this, new PropertyChangedEventArgs(propertyName), callback, null);
                }
            }
        }
    }
}
