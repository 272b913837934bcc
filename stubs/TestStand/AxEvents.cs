// Stand-in for NationalInstruments.TestStand.Interop.UI.Ax: the event argument classes (public fields,
// as the ActiveX interop has them) and their handler delegates.
using System;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    public class _ApplicationMgrEvents_UIMessageEventEvent
    {
        public UIMessage uiMsg;

        public bool cancel;

        public _ApplicationMgrEvents_UIMessageEventEvent(UIMessage uiMsg, bool cancel)
        {
            this.uiMsg = uiMsg;
            this.cancel = cancel;
        }
    }

    public delegate void _ApplicationMgrEvents_UIMessageEventEventHandler(object sender, _ApplicationMgrEvents_UIMessageEventEvent e);

    public class _ApplicationMgrEvents_ReportErrorEvent
    {
        public int errorCode;

        public string errorMessage;

        public _ApplicationMgrEvents_ReportErrorEvent(int errorCode, string errorMessage)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }
    }

    public delegate void _ApplicationMgrEvents_ReportErrorEventHandler(object sender, _ApplicationMgrEvents_ReportErrorEvent e);

    public class _ApplicationMgrEvents_QueryShutdownEvent
    {
        public QueryShutdownOptions opt;

        public _ApplicationMgrEvents_QueryShutdownEvent(QueryShutdownOptions opt)
        {
            this.opt = opt;
        }
    }

    public delegate void _ApplicationMgrEvents_QueryShutdownEventHandler(object sender, _ApplicationMgrEvents_QueryShutdownEvent e);

    public class _ApplicationMgrEvents_UserChangedEvent
    {
        public User user;

        public _ApplicationMgrEvents_UserChangedEvent(User user)
        {
            this.user = user;
        }
    }

    public delegate void _ApplicationMgrEvents_UserChangedEventHandler(object sender, _ApplicationMgrEvents_UserChangedEvent e);

    public class _ApplicationMgrEvents_StartExecutionEvent
    {
        public Execution exec;

        public ExecutionThread thrd;

        public bool initiallyHidden;

        public _ApplicationMgrEvents_StartExecutionEvent(Execution exec, ExecutionThread thrd, bool initiallyHidden)
        {
            this.exec = exec;
            this.thrd = thrd;
            this.initiallyHidden = initiallyHidden;
        }
    }

    public delegate void _ApplicationMgrEvents_StartExecutionEventHandler(object sender, _ApplicationMgrEvents_StartExecutionEvent e);

    public class _ApplicationMgrEvents_EndExecutionEvent
    {
        public Execution exec;

        public _ApplicationMgrEvents_EndExecutionEvent(Execution exec)
        {
            this.exec = exec;
        }
    }

    public delegate void _ApplicationMgrEvents_EndExecutionEventHandler(object sender, _ApplicationMgrEvents_EndExecutionEvent e);

    public class _ApplicationMgrEvents_ExecutionClosedEvent
    {
        public Execution exec;

        public _ApplicationMgrEvents_ExecutionClosedEvent(Execution exec)
        {
            this.exec = exec;
        }
    }

    public delegate void _ApplicationMgrEvents_ExecutionClosedEventHandler(object sender, _ApplicationMgrEvents_ExecutionClosedEvent e);

    public class _ExecutionViewMgrEvents_ExecutionChangedEvent
    {
        public Execution exec;

        public _ExecutionViewMgrEvents_ExecutionChangedEvent(Execution exec)
        {
            this.exec = exec;
        }
    }

    public delegate void _ExecutionViewMgrEvents_ExecutionChangedEventHandler(object sender, _ExecutionViewMgrEvents_ExecutionChangedEvent e);

    public class _ExecutionViewMgrEvents_EndExecutionEvent
    {
        public Execution exec;

        public _ExecutionViewMgrEvents_EndExecutionEvent(Execution exec)
        {
            this.exec = exec;
        }
    }

    public delegate void _ExecutionViewMgrEvents_EndExecutionEventHandler(object sender, _ExecutionViewMgrEvents_EndExecutionEvent e);

    public class _SequenceFileViewMgrEvents_SequenceFileChangedEvent
    {
        public SequenceFile sequenceFile;

        public _SequenceFileViewMgrEvents_SequenceFileChangedEvent(SequenceFile sequenceFile)
        {
            this.sequenceFile = sequenceFile;
        }
    }

    public delegate void _SequenceFileViewMgrEvents_SequenceFileChangedEventHandler(object sender, _SequenceFileViewMgrEvents_SequenceFileChangedEvent e);

    public class _SequenceViewEvents_CreateContextMenuEvent
    {
        public int menuHandle;

        public int x;

        public int y;

        public _SequenceViewEvents_CreateContextMenuEvent(int menuHandle, int x, int y)
        {
            this.menuHandle = menuHandle;
            this.x = x;
            this.y = y;
        }
    }

    public delegate void _SequenceViewEvents_CreateContextMenuEventHandler(object sender, _SequenceViewEvents_CreateContextMenuEvent e);

    public class _ListBoxEvents_CreateContextMenuEvent
    {
        public int menuHandle;

        public int itemIndex;

        public _ListBoxEvents_CreateContextMenuEvent(int menuHandle, int itemIndex)
        {
            this.menuHandle = menuHandle;
            this.itemIndex = itemIndex;
        }
    }

    public delegate void _ListBoxEvents_CreateContextMenuEventHandler(object sender, _ListBoxEvents_CreateContextMenuEvent e);

    public class _ComboBoxEvents_CreateContextMenuEvent
    {
        public int menuHandle;

        public _ComboBoxEvents_CreateContextMenuEvent(int menuHandle)
        {
            this.menuHandle = menuHandle;
        }
    }

    public delegate void _ComboBoxEvents_CreateContextMenuEventHandler(object sender, _ComboBoxEvents_CreateContextMenuEvent e);

}
