/*
 * Keeps per-product error statistics. AddResult counts failed and error results, keeps one
 * ErrorCount per error code, and records the time of the last counted event. Every result, counted
 * or not, goes into a History queue sized at construction. Clear removes per-code counters but
 * leaves the totals and History unchanged. The display attributes give each property a short
 * column name and a localized name key.
 */
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RENDANOR.TUI.Models
{



    public class ErrorStatisticsItem : PropertyChangedBase
    {

        [Display(Order = -1, ShortName = "Product ID")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("ProductId")]
        public string ProductId {get;set;}


        [Display(Order = -1, ShortName = "Product Info")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("ProductInfo")]
        public string ProductInfo {get;set;}

        /// <summary>
        /// A plain auto-property, so incrementing it in AddResult goes through no
        /// ChangePropertyValue call, unlike TotalFailures.
        /// </summary>
        [Display(Order = -1, ShortName = "Errors")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("TotalErrors")]
        public int TotalErrors {get;set;}


        private int totalFailures;
        [Display(Order = -1, ShortName = "Failures")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("TotalFailures")]
        public int TotalFailures
        {
            get { return totalFailures; }
            // After ChangePropertyValue, OnPropertyChanged is called explicitly for the same name.
            set { 
                ChangePropertyValue("TotalFailures", ref totalFailures, ref value);
                OnPropertyChanged("TotalFailures");
            }
        }

        private int _repeatedErrorCount;
        [Display(Order = -1, ShortName = "Repeated Errors")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("RepeatedErrorCount")]
        public int RepeatedErrorCount
        {
            get { return _repeatedErrorCount; }
            set { ChangePropertyValue("RepeatedErrorCount", ref _repeatedErrorCount, ref value); }
        }

        private bool _resultCountingDisabled;
        [Display(Order = -1, ShortName = "Counting Disabled")]
        [DisplayFormat(DataFormatString = "D")]
        [LocalizedDisplayName("ResultCountingDisabled")]
        public bool ResultCountingDisabled
        {
            get { return _resultCountingDisabled; }
            set { ChangePropertyValue("ResultCountingDisabled", ref _resultCountingDisabled, ref value); }
        }





        /// <summary>
        /// Starts at construction time. AddResult moves it to the ExecEnd of the latest result that
        /// has an error code.
        /// </summary>
        private DateTime timestamp = DateTime.Now;
        [Display(Order = -1, ShortName = "Last Event")]
        [LocalizedDisplayName("Timestamp")]
        public DateTime Timestamp 
        {
            get { return timestamp; }
            set {
                SetProperty<DateTime>(ref timestamp, value, "Timestamp");
                }
            }


        public FixedSizedQueue<ExecutionResult> History { get; set; }

        public ObservableCollection<ErrorCount> Errors { get; set; }

        /// <summary>
        /// historysize is handed to FixedSizedQueue as the capacity of History.
        /// </summary>
        public ErrorStatisticsItem(int historysize)
        {
            History = new FixedSizedQueue<ExecutionResult>(historysize);
            Errors = new ObservableCollection<ErrorCount>();
        }


        public void AddResult(ExecutionResult result)
        {
            // Results without an error code change no counters and only reach History.
            if (!string.IsNullOrEmpty(result.ErrorCode))
            {
                // ToUpper makes the match case-insensitive, so "Failed" counts as a failure. A
                // result with an error code but another Result text adds to its per-code count and
                // no total. Result must be non-null here.
                if(result.Result.ToUpper()=="FAILED")
                    TotalFailures++;
                else if(result.Result.ToUpper() == "ERROR")
                    TotalErrors++;

                var item = (from x in Errors where x.ErrorCode == result.ErrorCode select x).FirstOrDefault();
                if (item == null)
                {
                    // A new counter starts at 0 and is raised just below, so the first occurrence
                    // of a code ends with Count 1.
                    item = new ErrorCount { ErrorCode = result.ErrorCode, Count = 0 };
                    Errors.Add(item);
                }
                item.Count++;
                item.LastMessage = result.ErrorMsg;
                item.TimeStamp = result.ExecEnd;
                item.FailureStepInfo = result.FailureStepInfo;

                Timestamp = item.TimeStamp;
            }
            History.Enqueue(result);
        }

        public ErrorCount FindCounterByErrorCode(string errorCode)
        {
            // Returns null when no counter exists for the code.
            return Errors.Where(x => x.ErrorCode == errorCode).FirstOrDefault();
        }



        public void Clear(string errorCode)
        {
            // A null or empty code clears all per-code counters at once.
            if (string.IsNullOrEmpty(errorCode))
            {
                Errors.Clear();
                return;
            }
            var item = (from x in Errors where x.ErrorCode == errorCode select x).FirstOrDefault();
            if(item!=null)
                Errors.Remove(item);
        }


    }

    /// <summary>
    /// Carries the previous and the new ExecutionState of a state change.
    /// </summary>
    public class ExecutionStateChangedEventArgs : EventArgs
    {
        public ExecutionState OldExecState;

        public ExecutionState NewExecState;

        public ExecutionStateChangedEventArgs() : base()
        {

        }
    }
}
