using RENDANOR.TUI.Models;
using System.Collections.ObjectModel;
using System.IO;

namespace RENDANOR.TUI.Shared.Services.ProjectRegistry
{
  /// <summary> Defines an interface for a project registry. For loading TestProjects </summary>
  public interface IProjectRegistry
    {
    /// <summary>
    /// Gets or sets the current base path. Base paths are the root directory in which to start looking for the files.
    /// </summary>
    /// <value>
    /// The base path.
    /// </value>
    string BasePath { get; set; }

    /// <summary>
    /// Gets or sets the current search method. Search methods determine how the file is searched - first found or all files in directory
    /// </summary>
    /// <value>
    /// The search method.
    /// </value>
    SearchOption SearchMethod { get; set; }

    /// <summary>
    /// Gets or sets the filter object to use when searching.
    /// </summary>
    /// <value>
    /// The filter.
    /// </value>
    string FileFilter { get; set; }

    /// <summary> Gets all projects. </summary>
    /// <returns> A list of TestProjects in the current base path. </returns>
    ObservableCollection<TestProject> GetAllProjects();
    }
}
