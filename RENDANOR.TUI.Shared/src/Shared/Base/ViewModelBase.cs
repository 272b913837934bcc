/*
 * View model base that adds a title, the locator-resolved region manager and a guarded navigation
 * helper. RequestNavigate takes the view name given, or else the class name without "Model", and
 * asks the region manager to navigate there. Two static fields shared by every view model gate
 * this navigation once loading is flagged complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Regions;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Interfaces;

namespace RENDANOR.TUI.Shared.Base
{
    /// <summary>
    /// Base class for all ViewModels
    /// </summary>
    public abstract class ViewModelBase : MefBase
    {
        protected static bool AllModulesLoaded = false;
        protected static List<string> ModuleViewList = new List<string>();

        public string Title { get; protected set; }

        public IRegionManager RegionManager => this.ServiceLocator.GetInstance<IRegionManager>();


        protected void RequestNavigate(string regionName, string viewName = null)
        {
            var cn = this.GetType().Name;
            // The exception names the parameter "view", not viewName.
            if (!cn.EndsWith("Model") && viewName == null)
                throw new ArgumentException("A view name must be provided if the view model class name does not end with 'Model'", "view");

            if (cn.EndsWith("Model"))
            {
                cn = cn.Replace("Model", "");
            }

            if (viewName != null)
                cn = viewName;

            try
            {
                // Check if config user may be allowed to load this view module (but only after initial module loading)
                if (AllModulesLoaded && ModuleViewList.Contains(cn) && Settings.ProtectLayout &&
                    !TestController.UserHasPrivilege("ConfigApp", true, $"RequestNavigate({regionName}, {viewName})"))
                {
                    return;
                }

                this.RegionManager.RequestNavigate(regionName,
                    new Uri(cn, UriKind.Relative));
            }
            catch (Exception ex)
            {
                this.AppLog.Error(ex, $"Error navigating to '{regionName}'");
                // Every failure, including one from the privilege check, is logged and rethrown as
                // a CustomException that wraps the original.
                throw new CustomException($"Error navigating to page '{regionName}'. \nPlease check your plugin folder for outdated or incompatible plugins!", ex, true);
            }
        }
    }
}
