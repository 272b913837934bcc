/*
 * Event arguments pairing one EnvVar with the EnvVarAction applied to it.
 */
namespace RENDANOR.TUI.Models
{
    using System;

    public class EnvVarUpdateEventArgs : EventArgs
    {
        public EnvVar Data;
        public EnvVarAction Action;
    }
}
