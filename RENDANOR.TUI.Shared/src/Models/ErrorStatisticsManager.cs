/*
 * Keeps session error statistics as one ErrorStatisticsItem per product in the observable Data
 * collection, limited to the NumberOfProducts items with the newest Timestamp, each holding at
 * most HistorySize results. AddResult finds or creates the product's item, prunes old products,
 * hands the result to the item and then runs repeated-error detection, which may publish an
 * ErrorDetectionAlertEvent. History merges every item's results, newest first. SessionStatistics
 * writes itself to XML and reads it back, giving null when the file is missing or cannot be read.
 */
namespace RENDANOR.TUI.Models
{
    using RENDANOR.TUI.Shared;
    using RENDANOR.TUI.Shared.Base;
    using RENDANOR.TUI.Shared.Common;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    public class ErrorStatisticsManager : MefBase
    {
        /// <summary>
        /// Data is created before the two properties are set because both setters walk Data; with
        /// Data still null they would throw.
        /// </summary>
        public ErrorStatisticsManager(int historysize = 50 ,int numProducts = 20)
        {
            Data = new ObservableCollection<ErrorStatisticsItem>();
            HistorySize = historysize;
            NumberOfProducts = numProducts;
        }

        int historySize;
        int numProducts = 20;

        // Maximum number of executions kept per product/sub-product
        public int HistorySize
        {
            get
            {
                return historySize;
            }

            set
            {
                // Existing items get the new size here, and items created later get it through
                // their constructor.
                SetProperty(ref historySize, value);

                // set history size on all contained items
                foreach (var item in Data)
                {
                    item.History.Size = value;

                }
            }
        }



        /// <summary>
        /// Number of UUTs kept in statistics
        /// </summary>
        public int NumberOfProducts
        {
            get
            {
                return numProducts;
            }
            set
            {
                // Pruning runs before the new value is stored, so it still uses the previous
                // limit; a smaller limit removes items only at the next AddResult.
                ClearOldestProducts();
                SetProperty(ref numProducts, value);
            }
        }

        // Session statistics
        public ObservableCollection<ErrorStatisticsItem> Data { get; set; }

        // a new result is available
        public void AddResult(ExecutionResult execResult)
        {
            if (execResult == null) return;

            // check if item exist for product
            var item = Data.Where(e => e.ProductId == execResult.ProductId).FirstOrDefault();
            if (item == null) // add product first
            {
                // A new product starts with the current history size.
                item = new ErrorStatisticsItem(historySize);
                item.ProductId = execResult.ProductId;
                item.ProductInfo = execResult.ProductInfo;
                Data.Add(item);
            }

            // keep n unique products
            ClearOldestProducts();

            item.AddResult(execResult);
            DetectRepeatedErrors(item, execResult);
        }

        /// <summary>
        /// Repeated-error detection of the product's history with the limits of the settings, read at
        /// each result (0 turns a check off): MaxRepeatedErrors successive results with the same error
        /// code, or MaxErrorsInWindow errors among the last HistorySize results, publishes
        /// ErrorDetectionAlertEvent.
        /// </summary>
        private void DetectRepeatedErrors(ErrorStatisticsItem item, ExecutionResult result)
        {
            if (item.ResultCountingDisabled)
                return;

            // a result without an error code ends the repetition
            item.RepeatedErrorCount = string.IsNullOrEmpty(result.ErrorCode) ? 0
                : item.History.Reverse().TakeWhile(r => r.ErrorCode == result.ErrorCode).Count();
            // Counts backwards from the end of the history while the error code matches. For
            // example, codes [E1, E2, E2] with the current code E2 give 2. A result without an
            // error code gives 0 and never raises an alert, even when the window holds many
            // errors.
            if (item.RepeatedErrorCount == 0)
                return;
            // Counts the results with an error code among those the item's history keeps, so the
            // window is bounded by HistorySize.
            int errorsInWindow = item.History.Count(r => !string.IsNullOrEmpty(r.ErrorCode));

            int count = 0;
            // The repetition check comes first and the window check is tried only when it does not
            // fire. With MaxRepeatedErrors 3 and three equal codes in a row, count is 3, whatever
            // the window holds.
            if (Settings.MaxRepeatedErrors > 0 && item.RepeatedErrorCount >= Settings.MaxRepeatedErrors)
                count = item.RepeatedErrorCount;
            else if (Settings.MaxErrorsInWindow > 0 && errorsInWindow >= Settings.MaxErrorsInWindow)
                count = errorsInWindow;
            if (count == 0)
                return;

            // Any ErrorDisplay value other than ErrorCode or StepName shows the code followed by
            // the step name.
            string source = Settings.ErrorDisplay == ErrorDisplayFormat.ErrorCode ? result.ErrorCode
                : Settings.ErrorDisplay == ErrorDisplayFormat.StepName ? result.FailureStepInfo?.StepName
                : $"{result.ErrorCode} {result.FailureStepInfo?.StepName}";
            SharedEvents.GetEvent<Events.ErrorDetectionAlertEvent>().Publish(new Events.ErrorDetectionAlertEventArgs
            {
                Count = count,
                Message = $"{Shared.Properties.Resources.CORE_TXT_RepeatedErrorsDetected} ({count}x): {source}",
                Result = result
            });
        }

        /// <summary>
        /// OrderByDescending buffers Data when the loop starts, so removing items inside the loop
        /// does not disturb the enumeration.
        /// </summary>
        private void ClearOldestProducts() {
            // skip the first {numProducts} products and remove the items in the collection
            foreach (var toDelete in Data.OrderByDescending(esi => esi.Timestamp).Skip(numProducts))
            {
                AppLog.Debug("Removing outdated error statistics for product id '{0}' (max {1} products)", toDelete.ProductId, numProducts);
                Data.Remove(toDelete);
            }
        }

        public ErrorStatisticsItem FindStatisticsByProduct(string productId)
        {
            return Data.Where(x => x.ProductId == productId).FirstOrDefault();
        }

        // session history
        public IEnumerable<ExecutionResult> History
        {
            get
            {
                // The limit applies to the merged list across all products, not to each product,
                // so one busy product can fill it.
                return
                    Data
                    .SelectMany(x => x.History)
                    .OrderByDescending(x => x.ExecEnd)
                    .Take(historySize);
            }
        }

        // clear statistics for product id (not global)
        public void Clear(string productId = "")
        {
            // A null or empty id clears every product.
            if (string.IsNullOrEmpty(productId))
            {
                Data.Clear();
                return;
            }
        
            // Only one item is removed, which is enough because AddResult creates at most one item
            // per product id.
            var prod = Data.Where(x => x.ProductId == productId).FirstOrDefault();
            if (prod != null)
                Data.Remove(prod);
        }
    }

    public class LanguageInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }

        public string Description { get; set; }
    }


    
    public class SessionStatistics
    {
        private static Logger AppLog = LogManager.GetCurrentClassLogger();

        public SessionStatistics()
        {
        }

        public List<Statistics> Data { get; set; }

        public void Save(string filename)
        {
            try
            {
                // The file is overwritten. Errors are logged and swallowed, so the caller cannot
                // tell whether the save succeeded.
                using (TextWriter textWriter = new StreamWriter(filename, false))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SessionStatistics));
                    serializer.Serialize(textWriter, this);
                }
            }
            catch (Exception e)
            {
                AppLog.Error(e);
            }
        }

        public static SessionStatistics Load(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;

                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (TextReader textReader = new StreamReader(fs, false))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SessionStatistics));
                        return serializer.Deserialize(textReader) as SessionStatistics;
                    }
                }
            }
            catch (Exception e)
            {
                AppLog.Debug(e, "Failed to load session statistics file '{0}'", path);
                return null;
            }
        }
    }

}
