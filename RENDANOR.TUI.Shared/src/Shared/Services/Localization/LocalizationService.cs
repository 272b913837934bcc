/*
 * Looks up localized strings across a list of resource managers, searching the most recently added
 * manager first. GetString returns the first non-empty value for the current UI culture, and null
 * if no manager has one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Resources;
using System.Threading;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Properties;
using NLog;

namespace RENDANOR.TUI.Shared.Services.Localization
{
    [Export(typeof(ILocalizationService))]
    public class LocalizationService : MefBase, ILocalizationService
    {
        #region Private Fields

        private List<ResourceManager> managers = new List<ResourceManager>();

        private Logger logger = LogManager.GetLogger("Application");

        #endregion

        #region Constructor

        public LocalizationService()
        {
            // Registered first, so the shared resources end up last and act as the fallback behind
            // later additions.
            this.Add(Resources.ResourceManager);
        }

        #endregion

        public void Add(ResourceManager resourceManager)
        {
            // Duplicates are judged by BaseName, not by instance: a second manager with an
            // existing BaseName is ignored, while Remove matches by reference.
            bool nameExist = this.managers.Any(x => x.BaseName == resourceManager.BaseName);
            if (!nameExist)
            {
                this.logger.Debug("add " + resourceManager.BaseName + " to ILocalizationService");
                this.managers.Insert(0, resourceManager);
            }
        }

        public string GetString(string name)
        {
            foreach (var m in this.managers)
            {
                var result = m.GetString(name, Thread.CurrentThread.CurrentUICulture);
                // Empty strings count as missing, so a later manager can supply a value that an
                // earlier one left blank.
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return null;
        }

        public void Remove(ResourceManager resourceManager)
        {
            if (this.managers.Contains(resourceManager))
            {
                this.managers.Remove(resourceManager);
            }
        }

        public void Clear()
        {
            this.managers.Clear();
        }
    }
}
