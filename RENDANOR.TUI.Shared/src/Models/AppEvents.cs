/*
 * Event argument classes, each carrying its payload in public fields: status bar text with a panel
 * id, execution info, a new execution result, or a loaded test project.
 */
using System;

namespace RENDANOR.TUI.Models
{
    public class StatusBarUpdateEventArgs : EventArgs
    {
        public string Text;
        public int PanelId;
    }
    public class ExecutionInfoChangedEventArgs : EventArgs
    {
        public ExecutionInfo ExecInfo;
    }

    public class NewExecutionResultEventArgs : EventArgs
    {
        public ExecutionResult Result;
    }

    public class NewUutIdentifiedEventArgs : EventArgs
    {
        public ExecutionInfo ExecInfo;
    }
    
    public class TestProjectLoadedEventArgs : EventArgs
    {
        public TestProject Project;
    }
}
