/*
 * Registers the sequence file view as a module: the constructor adds a main menu entry that shows
 * the view and an open-sequence-file command placed in the file menu, and Initialize executes the
 * show entry so the view appears without user action. The open command only forwards to the
 * application manager's open dialog.
 */
using System;
using Prism.Commands;
using System.ComponentModel.Composition;
using NationalInstruments.TestStand.Interop.UI;
using Prism.Mef.Modularity;
using RENDANOR.TUI.Shared.Interfaces;
using SharedRes = RENDANOR.TUI.Shared.Properties.Resources;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Base;
using ModulesRes = RENDANOR.TUI.Modules.Properties.Resources;
namespace RENDANOR.TUI.SequenceFileView
{
    [Export]
    [ModuleExport(typeof(SequenceFileViewModel))]
    public class SequenceFileViewModel : ModuleBase
    {
        #region Initialisation

        public SequenceFileViewModel()
        {
            Title = ModulesRes.SEQFILEVIEW_TXT_Title;

            // This ID is the key Initialize looks up in CmdRegistry; renaming one without the
            // other would break that lookup.
            AddMeToMainMenu("SHOW_SEQUENCEFILE_VIEW", Title, "SequenceFileView", null);

            OpenSeqFileCmd = new UiCommand(
                "SEQFILEVIEW_OPEN_FILE",
                SharedRes.TC_TXT_OpenSequenceFile,
                new DelegateCommand(() =>
                            {
                                OpenSequenceFile();
                            }),
                CommandPosition.DEFAULT);
            // Registered like the view's own entry, so the open dialog is reachable from the file
            // menu.
            CmdRegistry.Add(OpenSeqFileCmd, false);
            CmdRegistry.AddCommandsToMenu("FILE_MENU", new[] { OpenSeqFileCmd.ID });
        }
        #endregion
        #region Activation and Deactivation

        public override void Initialize()
        {
            // Make this control visible automatically after initialization
            CmdRegistry["SHOW_SEQUENCEFILE_VIEW"].Command.Execute(null);
            base.Initialize();
        }
        #endregion

        #region COMMANDS
        public IUiCommand OpenSeqFileCmd { get; set; }
#endregion

        #region Handler
              
        private void OpenSequenceFile()
        {
            // TestController is only dereferenced when the command runs, not at construction.
            TestController.ApplicationManager.OpenSequenceFilesDialog();
        }
        #endregion
    }
}
