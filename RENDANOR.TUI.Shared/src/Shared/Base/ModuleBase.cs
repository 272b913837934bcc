/*
 * Base for Prism modules built on the view model base. Initialize registers the instance as the
 * view model for a view named after its class. Then, once per instance, it adds the module's
 * Properties.Resources manager to the localization service and merges the module's
 * Resources/ModuleResources.xaml dictionary into the application resources when the assembly
 * contains it. The menu helpers register a UiCommand in the shared command registry and attach it
 * to a top-level menu. One helper wires the command to navigate into the docking region.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using Prism.Mvvm;
using Prism.Modularity;
using RENDANOR.TUI.Shared.Interfaces;
using RENDANOR.TUI.Shared.Services.CommandService;

namespace RENDANOR.TUI.Shared.Base
{
    public abstract class ModuleBase : ViewModelBase, IModule
    {
        /// <summary>
        /// Per-instance flag, so it prevents repeat work only when Initialize is called again on
        /// the same object.
        /// </summary>
        private bool resourcesAdded = false;

        public override void Initialize()
        {
            var className = this.GetType().Name;
            // Register ViewModels
            if (className.EndsWith("Model"))
            {
                // Replace removes every occurrence of "Model", e.g. OrdersViewModel registers as
                // OrdersView and ModelEditorViewModel as EditorView. The factory returns this
                // instance rather than a new one.
                ViewModelLocationProvider.Register(className.Replace("Model", ""), () => this);
            }

            if (!resourcesAdded)
            {
                var ci = Thread.CurrentThread.CurrentCulture;
                // The base name is the class's namespace plus ".Properties.Resources", looked up
                // in the module's own assembly, e.g. namespace A.B gives A.B.Properties.Resources.
                var manager = new ResourceManager(this.GetType().Namespace + ".Properties.Resources", this.GetType().Assembly);
                AppLog.Debug("Adding new resource manager for " + manager.BaseName + " (" + ci.DisplayName + ")");
                // With tryParents false, null means no resource set for exactly this culture. This
                // is only logged; the manager is added anyway.
                if (manager.GetResourceSet(ci, true, false) == null)
                {
                    AppLog.Debug("No ResultSet found for selected culture '" + ci.Name + "'");
                }

                this.ServiceLocator.GetInstance<Services.Localization.ILocalizationService>().Add(manager);
                // Without a running WPF application there is nothing to merge into, so the
                // dictionary step is skipped, but the flag below is still set.
                if (Application.Current != null)
                {
                    ResourceDictionary rd = this.GetAssemblyResourceDictionary(this.GetType().Assembly, "Resources/ModuleResources.xaml");
                    if (rd != null)
                    {
                        var mdl = Application.Current.Resources.MergedDictionaries;
                        // Comparing Source prevents the same dictionary URI from being merged
                        // twice, for example by two modules from one assembly.
                        if (!mdl.Any(x => x.Source == rd.Source))
                            mdl.Add(rd);
                    }
                }

                resourcesAdded = true;
            }
        }

        /// <summary>
        /// Throws ArgumentException for a null command or an ID already in the registry. Otherwise
        /// it registers the command and then adds its ID to the menu named by the enum value's
        /// ToString.
        /// </summary>
        protected void AddMainMenuEntry(IUiCommand command, TopLevelMenuItems menu, bool addToToolbar = false)
        {
            if (command == null)
                throw new ArgumentException("must not be null", nameof(command));

            var registry = this.CmdRegistry;
            if (registry.Exists(command.ID))
                throw new ArgumentException($"command '{command.ID}' already exists", nameof(command));

            registry.Add(command, addToToolbar);
            registry.AddCommandsToMenu(menu.ToString(), new[] { command.ID });
        }

        protected void AddMeToMainMenu(string cmdID, string displayName, string viewName, string iconName = null)
        {
            if (string.IsNullOrEmpty(cmdID))
                throw new ArgumentException("must not be null", nameof(cmdID));

            if (string.IsNullOrEmpty(viewName))
                throw new ArgumentException("must not be null", nameof(viewName));

            // Clicking navigates DockingMainRegion to viewName. The command always goes into the
            // View menu and the toolbar.
            var cmd = new UiCommand(cmdID,
                                    displayName,
                                    new Prism.Commands.DelegateCommand(() => this.RequestNavigate("DockingMainRegion", viewName)),
                                    null,
                                    iconName);

            AddMainMenuEntry(cmd, TopLevelMenuItems.VIEW_MENU, true);
        }

        private ResourceDictionary GetAssemblyResourceDictionary(Assembly assembly, string rdName)
        {
            Uri rdUri;
            if ((rdUri = this.FindResourceDictionaryUri(assembly, rdName)) != null)
            {
                return new ResourceDictionary() { Source = rdUri };
            }

            return null;
        }

        /// <summary>
        /// Searches the assembly's "&lt;name&gt;.g.resources" stream for a key containing rdName
        /// lowercased with "xaml" turned into "baml", e.g. Resources/ModuleResources.xaml is
        /// matched as resources/moduleresources.baml. If found, it returns the relative URI
        /// "/&lt;name&gt;;component/Resources/ModuleResources.xaml". It returns null when the key
        /// is missing or any exception occurs.
        /// </summary>
        private Uri FindResourceDictionaryUri(Assembly assembly, string rdName)
        {
            bool found = false;
            var assemblyName = assembly.GetName().Name;
            var uri = new Uri($"/{assemblyName};component/{rdName}", UriKind.Relative);
            var resNames = assembly.GetManifestResourceNames();
            try
            {
                var resName = resNames.FirstOrDefault(x => x == assemblyName + ".g.resources");
                if (resName != null)
                {
                    using (var rr = new ResourceReader(assembly.GetManifestResourceStream(resName)))
                    {
                        foreach (System.Collections.DictionaryEntry entry in rr)
                        {
                            if (entry.Key.ToString().ToLower().Contains(rdName.ToLower().Replace("xaml", "baml")))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception) { found = false; }

            return found ? uri : null;
        }
    }
}
