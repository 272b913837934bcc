/*
 * Holds descriptive fields for one step and renders them as a multi-line summary, treating a step
 * number of -1 as an unset step.
 */
namespace RENDANOR.TUI.Models
{
  public class StepInfo
  {
    public int StepNr { get; set; }
    public string StepGUID { get; set; }
    public string StepId { get; set; }
    public string StepName { get; set; }
    public string ReportText { get; set; }

    public string StepGroup { get; set; }
    public string StepType { get; set; }
    public string SequenceName { get; set; }
    public string SequenceFile { get; set; }

    public StepInfo()
    {
      // The -1 sentinel makes ToString return an empty string until a real number is assigned, and
      // the empty strings keep the formatted output free of nulls.
      StepNr = -1;
      StepGUID = string.Empty;
      StepId = string.Empty;
      StepName = string.Empty;
      ReportText = string.Empty;
      StepGroup = string.Empty;
      StepType = string.Empty;
      SequenceName = string.Empty;
      SequenceFile = string.Empty;

    }

    public override string ToString()
    {
      if (StepNr != -1)
      {
        // Placeholders index into args by position rather than display order, so StepGUID appears
        // as TsStepId; StepNr 3 with StepGroup "Main" prints "StepNr: 3[Main]".
        var format = "StepName: {3}\nStepNr: {0}[{4}], StepID: {1}, TsStepId: {2}\nStepType: {5}\nSequence: {6} ('{7}')\nReportText: {8}";
        var args = new[]{StepNr.ToString(),
                            StepId,
                            StepGUID,
                            StepName,
                            StepGroup,
                            StepType,
                            SequenceName,
                            SequenceFile,
                            ReportText };

        return string.Format(format, args);
      }
      else
        return string.Empty;
    }
  }
}
