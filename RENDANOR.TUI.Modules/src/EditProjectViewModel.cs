using Prism.Commands;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Modules.Properties;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Services.CommandService;
using SharedRes = RENDANOR.TUI.Shared.Properties.Resources;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Dialog that edits a copy of a test project in a property grid. Save writes the copy to the
    /// project file and rescans the start page; Cancel (or closing) leaves the file untouched.
    /// The dialog opens from the constructor, as the start page creates it and keeps no reference.
    /// </summary>
    public class EditProjectViewModel : PropertyChangedBase
    {
        private readonly StartViewModel startViewModel;
        private readonly EditProjectView view;

        public EditProjectViewModel(TestProject project, StartViewModel startViewModel)
        {
            this.startViewModel = startViewModel;
            // Nothing selected: nothing to edit.
            if (project == null) return;

            Project = project.Copy();
            Title = $"{Resources.EDITPROJECT_TXT_Title} - {project.Label}";
            CmdSave = new UiCommand("EDITPROJECT_SAVE", SharedRes.CORE_TXT_Save, new DelegateCommand(() => Save()));
            CmdCancel = new UiCommand("EDITPROJECT_CANCEL", SharedRes.CORE_TXT_Cancel, new DelegateCommand(() => view.Close()));

            view = new EditProjectView { DataContext = this };
            startViewModel.DialogService.ShowDialog(view);
        }

        public string Title { get; }

        /// <summary>
        /// The edited copy; the project in the start list changes only through the rescan after Save.
        /// </summary>
        public TestProject Project { get; }

        public IUiCommand CmdSave { get; }

        public IUiCommand CmdCancel { get; }

        public bool Save()
        {
            if (!Project.Save())
            {
                startViewModel.DialogService.ShowErrorMessage($"The project file '{Project.FileInfo?.FullName}' could not be saved.");
                return false;
            }

            startViewModel.AppLog.Info("Test project '{0}' saved", Project.FileInfo.FullName);
            startViewModel.Refresh();
            view?.Close();
            return true;
        }
    }
}
