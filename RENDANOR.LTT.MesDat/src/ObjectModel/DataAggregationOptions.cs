namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// Data reduction of a read: Mode and Parameter drive Measurement's reduction (average: block
    /// length in ms; sample: target record count), MaxSamples keeps only the newest N records of
    /// each measurement (0: all).
    /// </summary>
    public class DataAggregationOptions
    {
        public AggregationMode Mode { get; set; } = AggregationMode.none;

        public int Parameter { get; set; }

        public int MaxSamples { get; set; }

        /// <summary>
        /// Whether the min/max of each averaged block is to be shown.
        /// </summary>
        public bool ShowErrorBars { get; set; }

        public void EnableAveraging(int intervalMs, bool showErrorBars)
        {
            Mode = AggregationMode.average;
            Parameter = intervalMs;
            ShowErrorBars = showErrorBars;
        }
    }
}
