/*
 * Execution states numbered explicitly from 0 to 11. Unknown is 0, so it is the default value of
 * an unassigned field. The explicit numbers keep each member's integer value fixed if members are
 * reordered. Every member carries a LocalizedDescription attribute that is given the enum type.
 */
using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Models
{
    public enum ExecutionState
    {
        [LocalizedDescription(typeof(ExecutionState))]
        Unknown = 0,

        [LocalizedDescription(typeof(ExecutionState))]
        Passed = 1,

        [LocalizedDescription(typeof(ExecutionState))]
        Failed = 2,

        [LocalizedDescription(typeof(ExecutionState))]
        Error = 3,

        [LocalizedDescription(typeof(ExecutionState))]
        Terminated = 4,

        [LocalizedDescription(typeof(ExecutionState))]
        Waiting = 5,

        [LocalizedDescription(typeof(ExecutionState))]
        Run = 6,

        [LocalizedDescription(typeof(ExecutionState))]
        RunFail = 7,

        [LocalizedDescription(typeof(ExecutionState))]
        Paused = 8,

        [LocalizedDescription(typeof(ExecutionState))]
        Initializing = 9,

        [LocalizedDescription(typeof(ExecutionState))]
        Idle = 10,

        [LocalizedDescription(typeof(ExecutionState))]
        Disabled = 11
    }
}
