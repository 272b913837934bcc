/*
 * Four reactions, each labelled by a Display name: set an error flag, act like the stop button,
 * terminate all, or take no action.
 */
using System.ComponentModel.DataAnnotations;

namespace RENDANOR.TUI.Models
{
    public enum MaxErrorBehavior
    {
        [Display(Name = "Set Error Flag")]
        SetErrorFlag,

        [Display(Name = "Stop button action")]
        StopButtonAction,

        [Display(Name = "Terminate all")]
        TerminateAll,

        [Display(Name = "No action")]
        None
    }
}
