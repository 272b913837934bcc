/*
 * Lets a property grid edit a file path through an open file dialog. Two optional attributes on
 * the edited property steer it: one gives the dialog filter, the other names a property of the
 * same object whose folder serves as the base. EditValue finds that base folder and opens the
 * dialog at the current file or at the base. On OK it returns the chosen path, relative to the
 * base when the file lies inside it; on cancel the old value is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace RENDANOR.TUI.Shared.Common
{
    /// <summary>
    /// File filter ("Text|*.txt|All files (*.*)|*.*") for the file dialog of UIFilenameEditor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FileDialogFilterAttribute : Attribute
    {
        public FileDialogFilterAttribute(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; }
    }

    /// <summary>
    /// Names the property (a FileInfo, a DirectoryInfo or a path string) whose folder a picked file
    /// is stored relative to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FileDialogPathRelativeToPropertyAttribute : Attribute
    {
        public FileDialogPathRelativeToPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    /// <summary>
    /// Property grid editor that picks a file with an open file dialog, using the property's
    /// FileDialogFilter and storing the path relative to the folder named by
    /// FileDialogPathRelativeToProperty when the file lies below it.
    /// </summary>
    public class UIFilenameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Both attributes may be absent, and with no context or descriptor they are null, so
            // the editor falls back to the generic filter and absolute paths.
            var filter = context?.PropertyDescriptor?.Attributes[typeof(FileDialogFilterAttribute)] as FileDialogFilterAttribute;
            var relative = context?.PropertyDescriptor?.Attributes[typeof(FileDialogPathRelativeToPropertyAttribute)] as FileDialogPathRelativeToPropertyAttribute;
            string baseFolder = GetBaseFolder(context?.Instance, relative?.PropertyName);
            string current = value as string;

            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = filter?.Filter ?? "All files (*.*)|*.*";
                dlg.CheckFileExists = true;
                if (!string.IsNullOrEmpty(current))
                {
                    // A stored relative value is resolved against the base folder so the dialog
                    // opens where the file is; e.g. base C:\Proj and value data\a.txt start in
                    // C:\Proj\data with a.txt preselected.
                    var full = baseFolder != null && !Path.IsPathRooted(current) ? Path.Combine(baseFolder, current) : current;
                    dlg.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(full));
                    dlg.FileName = Path.GetFileName(full);
                }
                else if (baseFolder != null)
                {
                    dlg.InitialDirectory = baseFolder;
                }

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling hands back the original object rather than the string cast, so a
                    // value that was not a string stays as it was.
                    return value;
                }

                return MakeRelative(dlg.FileName, baseFolder);
            }
        }

        private static string GetBaseFolder(object instance, string propertyName)
        {
            if (instance == null || string.IsNullOrEmpty(propertyName)) return null;
            var prop = TypeDescriptor.GetProperties(instance)[propertyName];
            // A FileInfo gives its containing folder and a DirectoryInfo gives itself. A string
            // gives itself when it names an existing folder, or otherwise its parent. Anything
            // else, a null value or an unknown property name gives no base.
            switch (prop?.GetValue(instance))
            {
                case FileInfo fi:
                    return fi.DirectoryName;
                case DirectoryInfo di:
                    return di.FullName;
                case string s when !string.IsNullOrEmpty(s):
                    return Directory.Exists(s) ? s : Path.GetDirectoryName(s);
                default:
                    return null;
            }
        }

        private static string MakeRelative(string file, string baseFolder)
        {
            if (string.IsNullOrEmpty(baseFolder)) return file;
            // The trailing separator stops a sibling folder with the same prefix from matching;
            // e.g. base C:\Proj does not claim C:\Project\x.txt, while C:\Proj\sub\x.txt becomes
            // sub\x.txt. Case is ignored, and files outside the base come back as full absolute
            // paths.
            var folder = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(file);
            return full.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? full.Substring(folder.Length) : full;
        }
    }
}
