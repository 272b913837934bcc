/*
 * Records one difference for a named item: its Action status plus old and new values as strings,
 * all fixed by the constructor because the setters are private.
 */
using System;

namespace RENDANOR.LTT.Config
{
    public class DiffSpec
    {
        public enum Action { ADDED, REMOVED, CHANGED }

        public DiffSpec(Action status, string name, string oldVal, string newVal) 
        {
            Status = status;
            ItemName = name;
            OldValue = oldVal;
            NewValue = newVal;
        }

        public string ItemName { get; private set; }
        public string NewValue { get; private set; }
        public string OldValue { get; private set; }
        public Action Status { get; private set; }
    }
}
