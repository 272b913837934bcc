namespace RENDANOR.TUI.Modules
{
    using System;
    using NationalInstruments.TestStand.Interop.API;
    using RENDANOR.TUI.Models;

    /// <summary>
    /// Reads the result list of a finished UUT (Root.Locals.ResultList of the process model's
    /// context): the total time of the top-level results and the first failing step, searched
    /// depth-first through sequence calls so that the innermost failing step is reported.
    /// </summary>
    public class TSResultParser
    {
        /// <summary>
        /// Sum of TS.TotalTime of the top-level results in seconds; NaN when no result carries a
        /// time (or no context was given).
        /// </summary>
        public double TotalTime { get; private set; } = double.NaN;

        /// <summary>
        /// The first failing step. Never null: an empty StepInfo when nothing failed or nothing
        /// was searched.
        /// </summary>
        public StepInfo FailureStepInfo { get; private set; } = new StepInfo();

        /// <summary>
        /// Parses the result list of the context's root. With findFailure false only the total
        /// time is read.
        /// </summary>
        public void Parse(SequenceContext context, bool findFailure)
        {
            TotalTime = double.NaN;
            FailureStepInfo = new StepInfo();

            var locals = context?.Root?.Locals;
            if (locals == null)
                return;

            for (int i = 0; locals.Exists($"ResultList[{i}]", 0); i++)
            {
                var totalTimePath = $"ResultList[{i}].TS.TotalTime";
                if (locals.Exists(totalTimePath, 0))
                    TotalTime = (double.IsNaN(TotalTime) ? 0 : TotalTime) + locals.GetValNumber(totalTimePath, 0);
            }

            if (findFailure)
                FailureStepInfo = FindFailure(locals, "ResultList", string.Empty, string.Empty) ?? new StepInfo();
        }

        private static StepInfo FindFailure(PropertyObject obj, string listPath, string sequenceName, string sequenceFile)
        {
            for (int i = 0; obj.Exists($"{listPath}[{i}]", 0); i++)
            {
                var result = $"{listPath}[{i}].";
                if (!IsFailure(obj, result))
                    continue;

                // A failing sequence call is followed into its own results, so the step that
                // really failed is reported rather than the call.
                var subList = result + "TS.SequenceCall.ResultList";
                if (obj.Exists(subList + "[0]", 0))
                {
                    var inner = FindFailure(obj, subList,
                        GetString(obj, result + "TS.SequenceCall.Sequence"),
                        GetString(obj, result + "TS.SequenceCall.SequenceFile"));
                    if (inner != null)
                        return inner;
                }

                var reportText = GetString(obj, result + "ReportText");
                if (string.IsNullOrEmpty(reportText) && obj.Exists(result + "Error.Msg", 0))
                    reportText = GetString(obj, result + "Error.Msg");

                return new StepInfo
                {
                    StepNr = obj.Exists(result + "TS.Index", 0) ? (int)obj.GetValNumber(result + "TS.Index", 0) : i,
                    StepId = GetString(obj, result + "TS.StepId"),
                    StepGUID = GetString(obj, result + "TS.StepId"),
                    StepName = GetString(obj, result + "TS.StepName"),
                    StepType = GetString(obj, result + "TS.StepType"),
                    StepGroup = GetString(obj, result + "TS.StepGroup"),
                    ReportText = reportText,
                    SequenceName = sequenceName,
                    SequenceFile = sequenceFile,
                };
            }

            return null;
        }

        private static bool IsFailure(PropertyObject obj, string result)
        {
            var status = GetString(obj, result + "Status");
            if (string.Equals(status, "Failed", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(status, "Error", StringComparison.OrdinalIgnoreCase))
                return true;

            return obj.Exists(result + "Error.Occurred", 0) && obj.GetValBoolean(result + "Error.Occurred", 0);
        }

        private static string GetString(PropertyObject obj, string lookup)
        {
            return obj.Exists(lookup, 0) ? obj.GetValString(lookup, 0) ?? string.Empty : string.Empty;
        }
    }
}
