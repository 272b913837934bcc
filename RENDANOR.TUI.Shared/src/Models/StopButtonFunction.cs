/*
 * Two stop button functions, set a stop flag or terminate, with Display labels.
 */
using System.ComponentModel.DataAnnotations;

namespace RENDANOR.TUI.Models
{
    public enum StopButtonFunction
    {
        [Display(Name = "Set Stop Flag")]
        SetStopFlag,

        [Display(Name = "Terminate")]
        Terminate
    }
}
