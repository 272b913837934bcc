/*
 * Turns the four counters of a Statistics object into pie slices for a chart. StatisticsInfo
 * listens to the object's change notifications. When any property changes or a Show flag toggles,
 * it rebuilds Collection from scratch in the fixed order passed, failed, error, other, leaving out
 * the hidden ones. Labels come from the localized PROPNAME_ resources, with the English word as
 * fallback, and each category has a fixed colour name.
 */
using System.Collections.Generic;
using RENDANOR.Common;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Shared.Models
{
    /// <summary>
    /// Which statistics a counter belongs to: kept across restarts, or for this session only.
    /// </summary>
    public enum StatisticsType
    {
        eternal,
        session
    }

    /// <summary>
    /// One pie slice: label, count and colour name.
    /// </summary>
    public class StatisticsVisualInfo
    {
        public StatisticsVisualInfo(string label, int value, string color)
        {
            Label = label;
            Value = value;
            Color = color;
        }

        public string Label { get; }
        public int Value { get; }
        public string Color { get; }
    }

    /// <summary>
    /// Wraps one Statistics object for display: the slices of the counters selected by the Show
    /// flags, rebuilt whenever a counter or a flag changes.
    /// </summary>
    public class StatisticsInfo : PropertyChangedBase
    {
        private bool showPassed = true;
        private bool showFailed = true;
        private bool showError = true;
        private bool showOther = true;

        public StatisticsInfo(Statistics statistics)
        {
            Statistics = statistics;
            if (statistics != null)
            {
                // The handler ignores which property changed, so every notification triggers a
                // full rebuild. The Statistics object holds this handler, and through it this
                // wrapper, for as long as it lives.
                statistics.PropertyChanged += (s, e) => RefreshCollection();
            }
            // The first build fills Collection at once; with a null Statistics it stays empty.
            RefreshCollection();
        }

        public Statistics Statistics { get; }

        public ObservableRangeCollection<StatisticsVisualInfo> Collection { get; } = new ObservableRangeCollection<StatisticsVisualInfo>();

        public bool ShowPassed
        {
            get => showPassed;
            // The rebuild is gated on SetProperty's result, so assigning the current value causes
            // no refresh.
            set { if (SetProperty(ref showPassed, value)) RefreshCollection(); }
        }

        public bool ShowFailed
        {
            get => showFailed;
            set { if (SetProperty(ref showFailed, value)) RefreshCollection(); }
        }

        public bool ShowError
        {
            get => showError;
            set { if (SetProperty(ref showError, value)) RefreshCollection(); }
        }

        public bool ShowOther
        {
            get => showOther;
            set { if (SetProperty(ref showOther, value)) RefreshCollection(); }
        }

        public void RefreshCollection()
        {
            var items = new List<StatisticsVisualInfo>();
            if (Statistics != null)
            {
                if (showPassed) items.Add(new StatisticsVisualInfo(Label("Passed"), Statistics.Passed, "LimeGreen"));
                if (showFailed) items.Add(new StatisticsVisualInfo(Label("Failed"), Statistics.Failed, "Red"));
                if (showError) items.Add(new StatisticsVisualInfo(Label("Error"), Statistics.Error, "Orange"));
                if (showOther) items.Add(new StatisticsVisualInfo(Label("Other"), Statistics.Other, "Gray"));
            }
            // ReplaceRange swaps the whole contents in one step. Zero counts still get a slice;
            // e.g. with ShowError off and counts 7, 2, 1, 0 the chart gets Passed 7, Failed 2 and
            // Other 0.
            Collection.ReplaceRange(items);
        }

        /// <summary>
        /// LocalizedText returns null for an unknown key, so the English property name becomes the
        /// label.
        /// </summary>
        private static string Label(string property) => LocalizedText.Get("PROPNAME_" + property) ?? property;
    }
}
