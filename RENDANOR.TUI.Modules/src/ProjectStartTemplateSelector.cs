/*
 * Picks the grid cell template for a project row. A row whose TestProject has Autostart set gets
 * AutoStartTemplate; every other item, including one that is not grid cell data or has no
 * TestProject row, gets LoadProjectTemplate.
 */
using DevExpress.Xpf.Grid;
using RENDANOR.TUI.Models;
using System.Windows;
using System.Windows.Controls;

namespace RENDANOR.TUI.Modules
{
    public class ProjectStartTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LoadProjectTemplate { get; set; }
        public DataTemplate AutoStartTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var dataSource = (item as EditGridCellData)?.Row as TestProject;
            if (dataSource != null && dataSource.Autostart)
            {
                return AutoStartTemplate;
            }
            return LoadProjectTemplate;
        }
    }
}
