/*
 * Three ways to show an error: by code, by step name, or both. Display attributes supply the
 * labels.
 */
using System.ComponentModel.DataAnnotations;

namespace RENDANOR.TUI.Models
{
    public enum ErrorDisplayFormat
    {
        [Display(Name = "Error code")]
        ErrorCode,

        [Display(Name = "Name of step")]
        StepName,

        [Display(Name = "Code and name")]
        ErrorCodeAndStepName
    }
}
