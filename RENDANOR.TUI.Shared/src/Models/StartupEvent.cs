/*
 * Three startup triggers, each labelled by a different attribute kind: LocalizedDescription with
 * fallback text and key, plain Description, and Display's Description property.
 */
using System.ComponentModel;

namespace RENDANOR.TUI.Models
{
    using System.ComponentModel.DataAnnotations;
    using Shared.Common;

    public enum StartupEvent
    {
        [LocalizedDescription("Never ever", "StartupEvent_Never")]
        Never,

        [Description("On application start")]
        ApplicationStart,

        [Display(Description = "On project loaded")]
        ProjectLoaded
    }
}
