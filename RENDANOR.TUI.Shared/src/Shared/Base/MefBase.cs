/*
 * Base for MEF-composed parts that resolves every shared service from the global
 * CommonServiceLocator on each access instead of holding imported references. When MEF reports
 * that imports are satisfied, Initialize runs for every part except ModuleBase subclasses, which
 * this hook skips.
 */
using System.ComponentModel.Composition;
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Models;
using NLog;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Services.DialogService;
using RENDANOR.TUI.Shared.Services.ErrorService;

namespace RENDANOR.TUI.Shared.Base
{
    public abstract class MefBase : PropertyChangedBase, IPartImportsSatisfiedNotification
    {
        private AppSettings settings;

        /// <summary>
        /// Reads ServiceLocator.Current on every access, so the locator provider must be set before
        /// any member here is used.
        /// </summary>
        public IServiceLocator ServiceLocator => CommonServiceLocator.ServiceLocator.Current;

        public ICommandRegistry CmdRegistry => ServiceLocator.GetInstance<ICommandRegistry>();

        public IEventAggregator SharedEvents => ServiceLocator.GetInstance<IEventAggregator>();

        public ITestController TestController => ServiceLocator.GetInstance<ITestController>();

        public AppSettings Settings
        {
            get
            {
                // Every read fetches AppSettings from the locator again and overwrites the field,
                // so a value given to the setter is replaced at the next read.
                this.settings = this.ServiceLocator.GetInstance<AppSettings>();
                return this.settings;
            }
            set => this.settings = value;
        }

        public Logger AppLog => this.ServiceLocator.GetInstance<Logger>();

        public IErrorService ErrorHandler => this.ServiceLocator.GetInstance<IErrorService>();

        public IDialogService DialogService => this.ServiceLocator.GetInstance<IDialogService>();

        public virtual void Initialize() { }

        public void OnImportsSatisfied()
        {
            if (!(this is ModuleBase))
                this.Initialize();
        }
    }
}
