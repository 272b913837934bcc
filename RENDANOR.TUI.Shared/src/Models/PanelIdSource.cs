/*
 * Two sources for a panel identifier: socket number or station info message.
 */
using System.ComponentModel.DataAnnotations;

namespace RENDANOR.TUI.Models
{
    public enum PanelIdSource
    {
        SocketNumber,
        StationInfoMessage
    }
}
