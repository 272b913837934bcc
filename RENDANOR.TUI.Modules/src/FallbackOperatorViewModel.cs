/*
 * Empty module view model: it is exported to MEF as a Prism module, and its Initialize only runs
 * the ModuleBase initialization.
 */
using Prism.Commands;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Mef.Modularity;
using System.ComponentModel.Composition;

namespace RENDANOR.TUI.Modules
{
    [Export, ModuleExport(typeof(FallbackOperatorViewModel))]
    public class FallbackOperatorViewModel : ModuleBase
    {

        public FallbackOperatorViewModel()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

 
    }
}
