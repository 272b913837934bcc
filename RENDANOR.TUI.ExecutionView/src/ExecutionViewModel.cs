using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Commands;
using Prism.Mef.Modularity;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;

namespace RENDANOR.TUI.ExecutionView
{
    /// <summary>
    /// ExecutionViewModule for TUI
    /// </summary>
    [Export]
    [ModuleExport(typeof(ExecutionViewModel))]
    public class ExecutionViewModel : ModuleBase
    {
        /// <summary>
        /// Is Tracing for TestStand Sequences enabled?
        /// </summary>
        public bool IsTracingEnabled
        {
            // Reads and writes straight through to the test controller without a local copy, so
            // every reader sees the same setting.
            get => TestController.IsTracingEnabled;
            set => TestController.IsTracingEnabled = value;
        }

        /// <summary>
        /// Command to step over TestStand Sequences
        /// </summary>
        public IUiCommand CmdStepOver { get; set; }

        /// <summary>
        /// Command to step into TestStand Sequences
        /// </summary>
        public IUiCommand CmdStepInto { get; set; }

        /// <summary>
        /// Command to step out of TestStand Sequences
        /// </summary>
        public IUiCommand CmdStepOut { get; set; }

        /// <summary>
        /// Command to resume a TestStand Sequence
        /// </summary>
        public IUiCommand CmdResume { get; set; }

        /// <summary>
        /// Command to pause a TestStand Sequence. Can be resumed.
        /// </summary>
        public IUiCommand CmdPause { get; set; }

        /// <summary>
        /// Initializes a new instance of Execution Module
        /// </summary>
        public ExecutionViewModel()
        {
            Title = Modules.Properties.Resources.EXECVIEW_TXT_Title;
            var reg = CmdRegistry;
            // Registers the entry under the key that Initialize executes, so the panel opens when
            // the module starts; the two keys must stay identical.
            AddMeToMainMenu("SHOW_EXECUTION_VIEW", Title, "ExecutionView", null);

            // Each command gets a registry key, a localized label, a delegate and a shortcut
            // string.
            CmdStepInto = new UiCommand("EXECVIEW_STEPINTO", Shared.Properties.Resources.TC_TXT_StepInto, new DelegateCommand((() => StepInto())), "F8");

            CmdStepOver = new UiCommand("EXECVIEW_STEPOVER", Shared.Properties.Resources.TC_TXT_StepOver, new DelegateCommand(() => StepOver()), "F10");

            CmdStepOut = new UiCommand("EXECVIEW_STEPOUT", Shared.Properties.Resources.TC_TXT_StepOut, new DelegateCommand(() => StepOut()), "Shift+F8");

            CmdPause = new UiCommand("EXECVIEW_PAUSE", Shared.Properties.Resources.TC_TXT_PauseSelected, new DelegateCommand(() => Pause()), "CTRL+F9");

            CmdResume = new UiCommand("EXECVIEW_RESUME", Shared.Properties.Resources.TC_TXT_ResumeSelected, new DelegateCommand(() => Resume()), "F5");

            // Registered so that their shortcuts and the execution menu reach them.
            reg.Add(new[] { CmdStepInto, CmdStepOver, CmdStepOut, CmdPause, CmdResume });
            reg.AddCommandsToMenu("EXEC_MENU", new[] { CmdStepInto.ID, CmdStepOver.ID, CmdStepOut.ID, CmdPause.ID, CmdResume.ID });
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Opens the panel at startup before the base initialization runs. This relies on the
            // entry registered in the constructor, or the registry lookup fails.
            CmdRegistry["SHOW_EXECUTION_VIEW"].Command.Execute(null);
            base.Initialize();
        }

        /// <summary>
        /// StepInto items in TestStand Sequences for the current execution
        /// </summary>
        private void StepInto()
        {
            // With no current execution the command does nothing instead of throwing; the other
            // step, pause and resume handlers use the same guard.
            if (TestController.CurrentExecution == null) return;
            TestController.StepInto(TestController.CurrentExecution.Id);
        }

        /// <summary>
        /// StepOver Items in TestStand Sequences for the current execution
        /// </summary>
        private void StepOver()
        {
            if (TestController.CurrentExecution == null) return;
            TestController.StepOver(TestController.CurrentExecution.Id);
        }

        /// <summary>
        /// StepOut Items in TestStand Sequences for the current execution
        /// </summary>
        private void StepOut()
        {
            if (TestController.CurrentExecution == null) return;
            TestController.StepOut(TestController.CurrentExecution.Id);
        }

        /// <summary>
        /// Pause the current execution
        /// </summary>
        private void Pause()
        {
            if (TestController.CurrentExecution == null) return;
            TestController.PauseExecution(TestController.CurrentExecution.Id);
        }

        /// <summary>
        /// Resume the current execution
        /// </summary>
        private void Resume()
        {
            if (TestController.CurrentExecution == null) return;
            TestController.ResumeExecution(TestController.CurrentExecution.Id);
        }

        /// <summary>
        /// Get a list of all executions
        /// </summary>
        public ObservableCollection<ExecutionInfo> Executions => TestController.AllExecutions;
    }
}
