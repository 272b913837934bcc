/*
 * Base for dialog modules. It offers an Apply command built lazily around DialogCloseCommand, and
 * an OnApply hook that returns true unless overridden.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.CommandService;

namespace RENDANOR.TUI.Shared.Base
{
    [Export]
    public abstract class DialogBase : ModuleBase
    {
        /// <summary>
        /// Built once on first read around the DialogCloseCommand held at that moment, so
        /// DialogCloseCommand must be assigned before this property is first read.
        /// </summary>
        public IUiCommand ApplyCommand => this.applyCommand ??= new UiCommand("APPLY", Resources.CORE_TXT_Apply, this.DialogCloseCommand);

        private IUiCommand applyCommand;

        public DelegateCommand DialogCloseCommand { get; set; }

        public virtual bool OnApply()
        {
            return true;
        }
    }
}
