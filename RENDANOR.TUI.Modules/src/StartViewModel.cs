/*
 * Start screen view model that lists test projects and drives loading, creating and editing them.
 * Refresh copies path, filter and search settings from AppSettings into the project registry, then
 * reads, sorts and caches all projects. SetProjects then exposes either all of them or only the
 * visible ones as Projects. The commands built in the constructor call private helpers that open
 * dialogs or call TestController. Their enabled state is re-evaluated when the selection or the
 * current user changes. Login and logout commands are fetched from the command registry in
 * Initialize, which also runs the first Refresh.
 */
using Prism.Commands;
using Prism.Events;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Properties;
using RENDANOR.TUI.Shared.Services.CommandService;
using RENDANOR.TUI.Shared.Services.ProjectRegistry;
using Prism.Mef.Modularity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace RENDANOR.TUI.Modules
{
    [Export, ModuleExport(typeof(StartViewModel))]
    public class StartViewModel : ModuleBase
    {
        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private bool _showHiddenProjects;

        public bool ShowHiddenProjects
        {
            get { return _showHiddenProjects; }
            // The field is set first so that SetProjects reads the new value when it rebuilds the
            // visible list.
            set 
            { 
                SetProperty(ref _showHiddenProjects, value); 
                this.SetProjects(); 
            }
        }

        [Import]
        public SystemStatus Status { get; set; }

        /// <summary>
        /// Computed on every read from TestController, so it reflects whichever user is current at
        /// that moment.
        /// </summary>
        public bool HasConfigurePrivilege
        {
            get
            {
                return TestController.UserHasPrivilege("Configure");
            }
        }


        private ObservableCollection<TestProject> _projects;

        public ObservableCollection<TestProject> Projects
        {
            get { return _projects; }
            set { SetProperty(ref _projects, value); }
        }

        /// <summary>
        /// Cache of every non-null project from the last Refresh, sorted by label; Projects is
        /// either this same instance or a filtered copy of it.
        /// </summary>
        private ObservableCollection<TestProject> _allProjects = new ObservableCollection<TestProject>();

        private TestProject _selectedProject;

        public TestProject SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                SetProperty(ref _selectedProject, value);
                // All five commands are re-queried so that bound buttons update their enabled
                // state after the selection changes.
                CmdLoad.RaiseCommandCanExecuteChanged();
                CmdEdit.RaiseCommandCanExecuteChanged();
                CmdOpenFolder.RaiseCommandCanExecuteChanged();
                CmdSetFolder.RaiseCommandCanExecuteChanged();
                CmdCreate.RaiseCommandCanExecuteChanged();
            }
        }

        private TestProject loadedProject;

        public TestProject LoadedProject
        {
            get { return loadedProject; }
            // Raises the change notification on every assignment, even when the same project is
            // assigned again.
            set
            {
                loadedProject = value;
                OnPropertyChanged(nameof(this.LoadedProject));
            }
        }

        public string UserName
        {
            get
            {
                // Returns an empty string while nobody is logged in.
                return this.TestController.CurrentUser != null ? TestController.CurrentUser.UserName : string.Empty;
            }
        }

        [Import]
        public AppSettings AppSettings { get; set; }

        public IUiCommand CmdSearch { get; set; }

        public IUiCommand CmdLoad { get; set; }

        public IUiCommand CmdCreate { get; set; }

        public IUiCommand CmdEdit { get; set; }

        public IUiCommand CmdOpenFolder { get; set; }

        public IUiCommand CmdSetFolder { get; set; }

        public IUiCommand CmdRefresh { get; set; }


        public IUiCommand CmdLogin { get; set; }
        public IUiCommand CmdLogout { get; set; }

        


        [Import]
        private IProjectRegistry projectRegistry { get; set; }


        public StartViewModel()
        {
            CmdLoad = new UiCommand(
                "STARTVIEW_LOADPROJECT",
                Resources.TC_TXT_OpenProjectFile,
                new DelegateCommand(() => {
                    LoadProject();
                },
                () =>
                {
                    // Loading is enabled as soon as the visible list has at least one entry.
                    if (Projects == null || Projects.Count == 0)
                        return false;

                    return true;

                }));

            CmdEdit = new UiCommand(
                "STARTVIEW_EDITPROJECT",
                Resources.TC_TXT_EditProjectFile,
                new DelegateCommand(() => {
                    EditProject();
                },
                () =>
                {
                    if (TestController.UserHasPrivilege("Configure") == false)
                        return false;

                    if (Projects == null || Projects.Count == 0)
                        return false;

                    return true;

                }));

            CmdCreate = new UiCommand(
                "STARTVIEW_CREATEPROJECT",
                Resources.TC_TXT_CreateProjectFile,
                new DelegateCommand(() => {
                    CreateProject();
                },
                () =>
                {
                    return TestController.UserHasPrivilege("Configure");
                }));


            CmdOpenFolder = new UiCommand(
                "STARTVIEW_OPENFOLDER",
                Resources.CORE_TXT_OpenBasePath,
                new DelegateCommand(() => {
                    OpenFolder();
                },
                () =>
                {
                    return TestController.UserHasPrivilege("Configure");
                }));

            CmdSetFolder = new UiCommand(
                "STARTVIEW_SETFOLDER",
                Resources.Core_TXT_SetBasePat,
                new DelegateCommand(() => {
                    SetFolder();
                },
                () =>
                {
                    return TestController.UserHasPrivilege("Configure");
                }));

            CmdRefresh = new UiCommand(
                "STARTVIEW_REFRESH",
                Resources.CORE_TXT_Refresh,
                new DelegateCommand(() => { Refresh(); }));

            CmdSearch = new UiCommand(
                "STARVIEW_SEARCH",
                Resources.CORE_TXT_Search,
                new DelegateCommand(() => { SearchFile(); }));

            // Command and event wiring happens here, so TestController and SharedEvents must
            // already be usable when the object is constructed.
            TestController.TestProjectLoaded += TestController_TestProjectLoaded;
            // The handler is marshalled to the UI thread because it raises property and command
            // notifications for bound controls.
            SharedEvents.GetEvent<CurrentUserChangedEvent>().Subscribe((arg) => { SharedEvents_CurrentUserChanged(arg); }, ThreadOption.UIThread);
        }

        public override void Initialize()
        {
            // These commands are owned by the registry rather than created here, and they are
            // plain auto-properties.
            CmdLogin = this.CmdRegistry.Get("TC_LOGIN");
            CmdLogout = this.CmdRegistry.Get("TC_LOGOUT");

            // The notifications are needed because the auto-properties above never notify, so
            // bindings made before Initialize would otherwise stay empty.
            OnPropertyChanged(nameof(CmdLogout));
            OnPropertyChanged(nameof(CmdLogin));

            // Refresh uses the imported AppSettings and projectRegistry, which MEF assigns after
            // construction, so it runs here and not in the constructor.
            Refresh();
        }

        public void Refresh()
        {
            // The registry settings are assigned before GetAllProjects so that the search uses the
            // current base path, filter and search option.
            projectRegistry.BasePath = AppSettings.ProjectBasePath;
            projectRegistry.FileFilter = AppSettings.ProjectFileFilter;
            projectRegistry.SearchMethod = AppSettings.ProjectSearchOption;

            _allProjects = projectRegistry.GetAllProjects();
            // Projects without a label sort as "unknown"; for example, labels "Beta", null and
            // "Alpha" end up ordered as Alpha, Beta, then the unlabeled one.
            _allProjects = new ObservableCollection<TestProject>(_allProjects
                .Where(x => x != null)
                .OrderBy(x => x.Label ?? "unknown")
                .ToList());

            foreach (var proj in _allProjects)
            {
                if (proj != null)
                {
                    // These subscriptions let a project forward its own edit or load requests,
                    // which the handlers below act on only for the selected project.
                    proj.RequestEdit += CurrentProject_RequestEdit;
                    proj.RequestLoadProject += CurrentProject_RequestLoadProject;
                }
            }

            SetProjects();
        }

        public void LoadProject()
        {
            TestController.LoadTestProject(SelectedProject);
        }

        void SetProjects()
        {
            // With hidden projects shown, Projects shares the cache instance; otherwise it is a
            // new collection holding only the entries whose Hidden flag is false.
            if (ShowHiddenProjects == true)
                Projects = _allProjects;
            else
                Projects = new ObservableCollection<TestProject>(_allProjects.Where(x => x.Hidden == false).ToList());
        }

        private void SharedEvents_CurrentUserChanged(UserChangedEventArgs e)
        {
            OnPropertyChanged(nameof(this.UserName));
            CmdEdit.RaiseCommandCanExecuteChanged();
            CmdOpenFolder.RaiseCommandCanExecuteChanged();
            CmdSetFolder.RaiseCommandCanExecuteChanged();
            CmdCreate.RaiseCommandCanExecuteChanged();
        }

        private void TestController_TestProjectLoaded(object sender, TestProjectLoadedEventArgs e)
        {
            this.LoadedProject = e.Project;
        }

        void CurrentProject_RequestLoadProject(TestProject obj)
        {
            // Requests from any project other than the selected one are ignored; if A is selected
            // and B asks to load, nothing happens.
            if (obj == SelectedProject)
                LoadProject();
        }

        void CurrentProject_RequestEdit(TestProject obj)
        {
            if (obj == SelectedProject)
                EditProject();
        }

        void CreateProject()
        {
            TestProject newProj = new TestProject();

            // With a ProjectFileFilter of "*.tp", the dialog filter becomes "Test Project
            // (*.tp)|*.tp|All files (*.*)|*.*".
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                CheckFileExists = false,
                Filter = string.Format("Test Project ({0})|{0}|All files (*.*)|*.*", this.AppSettings.ProjectFileFilter),
                AddExtension = true,
                InitialDirectory = AppSettings.ProjectBasePath,
                Title = "Specify location for new test project file"
            };

            // Only Cancel aborts; any other dialog result goes on to save the new project.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            string s = saveFileDialog.FileName;

            newProj.SaveAs(s);

            if (s == null)
                return;

            // Order matters: Refresh rebuilds the list with the new file, then the in-memory
            // project is selected, and that selection decides what the editor opens.
            this.Refresh();
            this.SelectedProject = newProj;
            this.EditProject();
        }

        void OpenFolder()
        {
            // The folder path is handed to the shell only when it exists; otherwise the call does
            // nothing.
            if (Directory.Exists(this.AppSettings.ProjectBasePath))
                System.Diagnostics.Process.Start(this.AppSettings.ProjectBasePath);
        }

        void SetFolder()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // The current base path is preselected only when it still exists on disk.
                if (Directory.Exists(AppSettings.ProjectBasePath))
                    dialog.SelectedPath = AppSettings.ProjectBasePath;

                // The setting changes only on OK with an existing folder, and Refresh then
                // searches the new base path.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && Directory.Exists(dialog.SelectedPath))
                {
                    this.AppSettings.ProjectBasePath = dialog.SelectedPath;
                    this.Refresh();
                }
            }
        }

        void EditProject()
        {
            // Builds an EditProjectViewModel from the selected project and this view model; the
            // instance is not stored here.
            EditProjectViewModel vm = new EditProjectViewModel(this.SelectedProject, this);
        }

        void SearchFile()
        {
            // setze projektdatei auf (String.Empty) -> versuche nach vorhandenen zu suchen
            TestController.LoadTestProject(string.Empty);
        }
    }
}
