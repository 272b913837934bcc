/*
 * Three lowercase panel states: off, on and auto.
 */
using System.ComponentModel.DataAnnotations;

namespace RENDANOR.TUI.Models
{
    public enum PanelState
    {
        off,
        on,
        auto
    }
}
