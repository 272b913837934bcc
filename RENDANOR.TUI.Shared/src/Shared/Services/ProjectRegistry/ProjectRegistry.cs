/*
 * Loads a TestProject from every file under BasePath that matches FileFilter, searching subfolders
 * by default. A null or missing BasePath logs an error and yields an empty collection; a failure
 * while listing or loading logs, raises an application warning through the imported SystemStatus,
 * and keeps the projects loaded before it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Properties;

namespace RENDANOR.TUI.Shared.Services.ProjectRegistry
{
    [Export(typeof(IProjectRegistry))]
    public class ProjectRegistry : MefBase, IProjectRegistry
    {
        #region Properties

        public string BasePath { get; set; }

        public SearchOption SearchMethod { get; set; }

        public string FileFilter { get; set; }

        [Import]
        private SystemStatus Status { get; set; }

        #endregion

        #region Constructor

        public ProjectRegistry()
        {
            SearchMethod = SearchOption.AllDirectories;
        }

        #endregion

        /* reads the base folder for all project files and returns the loaded projects */
        public ObservableCollection<TestProject> GetAllProjects()
        {
            /* enumerates all project files */
            var projects = new ObservableCollection<TestProject>();

            if ((this.BasePath == null) || (!Directory.Exists(this.BasePath)))
            {
                AppLog.Error($"Specified project basepath is no valid directory: '{this.BasePath}'");
                return projects;
            }

            var dirs = Directory.GetDirectories(this.BasePath);

            // The "*.tprj" default is written back into FileFilter, so it stays set for later
            // calls.
            if (string.IsNullOrEmpty(FileFilter))
                FileFilter = "*.tprj";

            try
            {
                // Files are loaded one by one as the loop runs, so if loading one file throws, the
                // remaining files are skipped and are missing from the result.
                foreach (var prj in new DirectoryInfo(this.BasePath).GetFiles(this.FileFilter, this.SearchMethod).Where(prjFile => prjFile != null).Select(prjFile => TestProject.Load(prjFile.FullName)))
                {
                    projects.Add(prj);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(ex, Resources.TC_TXT_InvalidProjectFolder);
                Status.RaiseNewApplicationWarning("projectpath", Resources.TC_TXT_InvalidProjectFolder);
            }

            return projects;
        }
    }
}
