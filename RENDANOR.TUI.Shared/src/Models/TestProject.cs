using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// Test project definition, saved as XML. Paths may be stored relative to the project file's
    /// folder, which FileInfo provides.
    /// </summary>
    [Serializable()]
    public class TestProject : PropertyChangedBase
    {
        private string guid = System.Guid.NewGuid().ToString();
        private string id = string.Empty;
        private string label = "unnamed project";
        private string description = string.Empty;
        private bool autostart;
        private bool operatorGridView;
        private DateTime created = DateTime.Now;
        private DateTime modified = DateTime.Now;
        private string tsSequenceFile = string.Empty;
        private string tsEntryPointStart = string.Empty;
        private string tsEntryPointCustomSettings = string.Empty;
        private string projectHelpURL = string.Empty;
        private PropertyList temporaryGlobals = new PropertyList();
        private StationConfig stationConfig = new StationConfig();
        private BindingList<string> displayProductIds = new BindingList<string>();
        private string preLoadCommand;
        private bool hidden;
        private string responsible = string.Empty;
        private string supportContact = string.Empty;
        private string productPicture = string.Empty;
        private FileInfo fileinfo;

        /// <summary>
        /// Constructor; Sets the project id to the automatically generated guid
        /// </summary>
        public TestProject()
        {
            // Id defaults to the generated GUID. XML loading overwrites both values with the
            // stored ones.
            this.Id = this.Guid;
        }
        /// <summary>
        /// The user defined project label, used for display
        /// </summary>

        [LocalizedDescription("The user defined project label, used for display"),
        LocalizedDisplayName("Label"),
        LocalizedCategory("Info")]
        public string Label
        {
            get { return label; }
            set { ChangePropertyValue("Label", ref label, ref value); }
        }


        /// <summary>
        /// GUID of project, automatically generated
        /// </summary>
        [Browsable(false)]
        public string Guid
        {
            get { return guid; }
            set { ChangePropertyValue("Guid", ref guid, ref value); }
        }


        /// <summary>
        /// Custom id of project; Defaults to automatically generated GUID
        /// GUI also uses this value to assign conters and statistics
        /// </summary>
        [LocalizedDescription("Custom ID of project. GUI also uses this value to assign conters and statistics."),
        LocalizedDisplayName("Project ID"),
        LocalizedCategory("Info")]
        public string Id
        {
            get { return id; }
            set { ChangePropertyValue("Id", ref id, ref value); }
        }

        /// <summary>
        /// Description of project to display in GUI
        /// </summary>
        [LocalizedDescription("Short project description.\n Note: Use the 'Project Help URL' property to provide a more detailed description or help for the project"),
        LocalizedDisplayName("Description"),
        LocalizedCategory("Info"), Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Description
        {
            get { return description; }
            set { ChangePropertyValue("Description", ref description, ref value); }
        }


        /// <summary>
        ///  Author of content, project leader or any kind of responsible person for this project
        /// </summary>
        [LocalizedDescription("Author of content, project leader or any kind of responsible person for this project"),
        LocalizedDisplayName("Responsible"),
        LocalizedCategory("Info")]
        public string Responsible
        {
            get { return responsible; }
            set { ChangePropertyValue("Responsible", ref responsible, ref value); }
        }

        /// <summary>
        ///  Contact person to get support for this project
        /// </summary>
        [LocalizedDescription("How to get support for this project (phone number, email, ...)"),
        LocalizedDisplayName("SupportContact"),
        LocalizedCategory("Info")]
        public string SupportContact
        {
            get { return supportContact; }
            set { ChangePropertyValue("SupportContact", ref supportContact, ref value); }
        }

        /// <summary>
        /// returns visibility status of project
        /// </summary>
        [LocalizedDescription("Defines whether this is a hidden project file."),
        LocalizedDisplayName("Hidden"),
        LocalizedCategory("Info")]
        public bool Hidden
        {
            get { return hidden; }
            set
            {
                ChangePropertyValue("Hidden", ref hidden, ref value);
                // Every change to Hidden writes the file at once, including a set during XML
                // loading. Save returns false there because FileInfo is still null.
                Save();
            }
        }

        /// <summary>
        /// Absolute or relative path to product picture (png, jpg, bmp)
        /// </summary>
        [LocalizedDescription("Absolute or relative path to product picture (png, jpg, bmp)"),
        LocalizedCategory("Paths"),
        LocalizedDisplayName("Product Picture")]
        [Editor(typeof(UIFilenameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FileDialogFilter("Image Files(*.jpg;*.png;*.bmp)|*.jpg;*.png;*.bmp|All files (*.*)|*.*")]
        [FileDialogPathRelativeToProperty("FileInfo")]
        public string ProductPicturePath
        {
            get
            {
                return productPicture;

            }
            set
            {
                ChangePropertyValue("ProductPicturePath", ref productPicture, ref value);
                // The full path is computed from this property, so bindings on it are notified as
                // well.
                OnPropertyChanged("ProductPictureFullPath");
            }
        }



        /// <summary>
        /// Timestamp of project creation. Set automatically
        /// </summary>
        [LocalizedDescription("Timestamp of project creation"),
        LocalizedDisplayName("Created"),
        LocalizedCategory("Info"),
        ReadOnly(true)
        ]
        public DateTime Created
        {
            get
            {
                return this.created;

            }
            set
            {
                ChangePropertyValue("Created", ref created, ref value);

            }
        }



        /// <summary>
        /// Timestamp of last project file change. Set automatically
        /// </summary>
        [LocalizedDescription("Timestamp of last project modification"),
        LocalizedDisplayName("Modified"),
        LocalizedCategory("Info"),
        ReadOnly(true)]
        public DateTime Modified
        {
            get
            {

                return this.modified;

            }
            set
            {
                ChangePropertyValue("Modified", ref modified, ref value);

            }
        }

        /// <summary>
        /// Path to TS sequence that will be executed
        /// </summary>
        [LocalizedDescription(@"Full or relative path to test sequence. Relative paths refer to the folder where this project file is located (e.g. 'MyTests\test.seq')"),
        LocalizedDisplayName("TestStand Sequence File"),
        LocalizedCategory("Paths"),
        Editor(typeof(UIFilenameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FileDialogFilter("Sequence Files (*.seq)|*.seq|All files (*.*)|*.*")]
        [FileDialogPathRelativeToProperty("FileInfo")]
        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string TsSequenceFile
        {
            get { return tsSequenceFile; }
            set { ChangePropertyValue("TsSequenceFile", ref tsSequenceFile, ref value); }
        }

        /// <summary>
        /// Name of TS entry point that defines the standard execution
        /// </summary>
        [LocalizedDescription(@"Sequence name or model entry point that is executed when pressing 'Start' button.
If empty, the first defined entry point is used.
If no model is specified, this value defines a sequence name in 'TS Sequence file'.
(Default: 'MainSequence')")]
        [LocalizedDisplayName("Standard EntryPoint")]
        [LocalizedCategory("TestStand Options")]
        public string TsEntryPointStart
        {
            get { return tsEntryPointStart; }
            set { ChangePropertyValue("TsEntryPointStart", ref tsEntryPointStart, ref value); }
        }


        /// <summary>
        /// Name of TS entry point that defines the custom execution (if e.g. a special dialog needs to be presented)
        /// </summary>
        [LocalizedDescription("Name of an optional custom TestStand model configuration entry point for special dialog etc.")]
        [LocalizedCategory("TestStand Options")]
        [LocalizedDisplayName("Custom settings EntryPoint")]
        public string TsEntryPointCustomSettings
        {
            get { return tsEntryPointCustomSettings; }
            set { ChangePropertyValue("TsEntryPointCustomSettings", ref tsEntryPointCustomSettings, ref value); }
        }

        /// <summary>
        /// Defines whether test automatically starts on loading or not
        /// </summary>
        [LocalizedDescription("If true, the execution is automatically started after loading")]
        [LocalizedCategory("Execution Options")]
        [LocalizedDisplayName("Autostart")]
        public bool Autostart
        {
            get { return autostart; }
            set { ChangePropertyValue("Autostart", ref autostart, ref value); }
        }


        /// <summary>
        /// Path to project specific help resource
        /// </summary>
        [LocalizedDescription("Full path to a project specific help resource. If specified, the contents of this file will be provided in a web browser. Note: It is recommended to use a relative path starting at the project base folder")]
        [LocalizedDisplayName("Project Helpfile URL")]
        [LocalizedCategory("Paths")]
        [Editor(typeof(UIFilenameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [FileDialogFilter("Project Help File Files (*.txt;*.pdf;*.htm*;*.doc*;*.rtf)|*.txt;*.pdf;*.htm*;*.doc*;*.rtf|All files (*.*)|*.*")]
        [FileDialogPathRelativeToProperty("FileInfo")]

        public string ProjectHelpURL
        {
            get { return projectHelpURL; }
            set { ChangePropertyValue("ProjectHelpURL", ref projectHelpURL, ref value); }
        }

        /// <summary>
        /// User defined TemporaryGlobals collection. 
        /// All elements are added to TestStand TemporaryGlobals root (string type)
        /// Be careful to use only supported characters. Using the period (.) to create a new property container 
        /// is also possible.
        /// </summary>
        [LocalizedDescription(
  @"User defined TemporaryGlobals collection.
 All elements are added to TestStand TemporaryGlobals root (string type)
Be careful to use only supported characters. Using the period (.) to create a new property container is also possible.")]
        [LocalizedDisplayName("TemporaryGlobals")]
        [LocalizedCategory("Execution Options")]
        public PropertyList TemporaryGlobals
        {
            get { return temporaryGlobals; }
            set { ChangePropertyValue("TemporaryGlobals", ref temporaryGlobals, ref value); }
        }

        /// <summary>
        /// User defined station display settings 
        /// </summary>
        [LocalizedDescription("Station layout configuration for this project. If not set, the default layout is used")]
        [LocalizedDisplayName("Station Config")]
        [LocalizedCategory("Display Options")]
        public StationConfig StationConfig
        {
            get { return stationConfig; }
            set { ChangePropertyValue("StationConfig", ref stationConfig, ref value); }
        }

        /// <summary>
        /// User defined ProductId list 
        /// </summary>
        [LocalizedDescription("List of ProductIds which should always be displayed, even if no data has been generated yet")]
        [LocalizedDisplayName("Displayed Products")]
        [LocalizedCategory("Statistics")]
        public BindingList<string> DisplayProductIds
        {
            get { return displayProductIds; }
            set { ChangePropertyValue("DisplayProductIds", ref displayProductIds, ref value); }
        }


        /// <summary>
        /// Path and Name to this project file
        /// </summary>
        [LocalizedDescription("Project File Information")]
        [LocalizedDisplayName("File Info")]
        [LocalizedCategory("Info")]
        [XmlIgnore]
        [ReadOnly(true)]
        public FileInfo FileInfo
        {
            get { return fileinfo; }
            set { ChangePropertyValue("FileInfo", ref fileinfo, ref value); }
        }

        /// <summary>
        /// Name and parameters of cmd to execute
        /// </summary>
        [LocalizedDescription("Command to be executed before the sequence file is loaded. Can be a shell command or path to executable. Use quotes for paths containing white spaces.")]
        [LocalizedDisplayName("PreLoad Command")]
        [LocalizedCategory("Execution Options")]
        public string PreLoadCommand
        {
            get { return preLoadCommand; }
            set { ChangePropertyValue("PreLoadCommand", ref preLoadCommand, ref value); }
        }



        /// <summary>
        /// Event when editing of the project is requested
        /// </summary>
        [field: NonSerialized]
        public event Action<TestProject> RequestEdit;
        /// <summary>
        /// Event when project gets opened/loaded
        /// </summary>
        [field: NonSerialized]
        public event Action<TestProject> RequestLoadProject;

        /// <summary>
        /// Triggers request for project change
        /// </summary>
        public void OnEdit(object sender, RoutedEventArgs e)
        {
            if (this.RequestEdit != null)
            {
                this.RequestEdit(this);
            }
        }

        /// <summary>
        /// Triggers request for opening project
        /// </summary>
        public void OnLoadProject(object sender, RoutedEventArgs e)
        {
            if (this.RequestLoadProject != null)
            {
                this.RequestLoadProject(this);
            }
        }


        /// <summary>
        ///  Calculated path to project help file (UI uses this diretly)
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        [ReadOnly(true)]
        public string HelpPath
        {
            get
            {
                // Trim throws if ProjectHelpURL was set to null. Whitespace-only values give null.
                if (string.IsNullOrEmpty(this.ProjectHelpURL.Trim()))
                    return null;

                if (this.ProjectHelpURL.StartsWith("http://") || this.ProjectHelpURL.StartsWith("https://") || Path.IsPathRooted(this.ProjectHelpURL) || this.FileInfo == null)
                {
                    //absolute path or uri
                    return this.ProjectHelpURL;
                }
                else
                {
                    //relative 
                    return Path.GetFullPath(Path.Combine(this.FileInfo.DirectoryName, this.ProjectHelpURL));
                }
            }
            // The empty setter accepts and ignores assignments, and the value is always derived.
            set { }
        }

        [Browsable(false)]
        [XmlIgnore]
        [ReadOnly(true)]
        public string ProductPictureFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.ProductPicturePath))
                    return null;

                // A relative picture path resolves against the project folder, for example
                // "img\a.png" with C:\P gives C:\P\img\a.png.
                if (Path.IsPathRooted(this.ProductPicturePath) || this.FileInfo == null)
                {
                    //absolute path or uri
                    return this.ProductPicturePath;
                }
                else
                {
                    //relative 
                    return Path.GetFullPath(Path.Combine(this.FileInfo.DirectoryName, this.ProductPicturePath));
                }
            }
        }



        /// <summary>
        /// Loads and initializes a project from specified file
        /// </summary>
        /// <param name="filename">Full path to project</param>
        /// <returns></returns>
        public static TestProject Load(string filename)
        {
            TestProject p;
            if (!XmlBuilder.LoadObject<TestProject>(filename, out p))
            {
                //error loading file
                return null;
            }

            // A successful load may still produce null, which is treated like a failed load.
            if (p == null) return null;

            //add fileinfo
            p.FileInfo = new FileInfo(filename);

            return p;
        }

        /// <summary>
        /// Saves the project to specified file path
        /// </summary>
        /// <param name="filename">Full Path to project</param>
        /// <returns></returns>
        public bool SaveAs(string filename)
        {
            bool res = XmlBuilder.SaveObject<TestProject>(this, filename);

            // FileInfo is updated only when the write succeeded, so a failed SaveAs keeps the old
            // target.
            if (res)//successfull
                this.FileInfo = new FileInfo(filename);  //add fileinfo

            return res;
        }

        /// <summary>
        /// Saves the project to its project file
        /// </summary>
        public bool Save()
        {
            // A project that was never loaded or saved has no file to write to.
            if (this.FileInfo == null) return false;

            //convert absolute paths to relative
            if (Path.IsPathRooted(this.TsSequenceFile))
            {
                this.TsSequenceFile = this.GetRelativeUri(this.TsSequenceFile, this.FileInfo.DirectoryName);
            }

            if (Path.IsPathRooted(this.ProductPicturePath))
            {
                this.ProductPicturePath = this.GetRelativeUri(this.ProductPicturePath, this.FileInfo.DirectoryName);
            }

            // Paths that are not rooted, such as http URLs, stay unchanged.
            if (Path.IsPathRooted(this.ProjectHelpURL))
            {
                this.ProjectHelpURL = this.GetRelativeUri(this.ProjectHelpURL, this.FileInfo.DirectoryName);
            }

            return XmlBuilder.SaveObject<TestProject>(this, this.FileInfo.FullName);
        }
        /// <summary>
        /// returns relative location of a file from a given folder location
        /// </summary>
        /// <param name="file"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        public string GetRelativeUri(string file, string folder)
        {
            var fileUri = new Uri(file);
            // The trailing separator makes the folder count as a directory. Without it,
            // MakeRelativeUri would resolve against the parent folder.
            var basefolder = new Uri(folder + @"\");

            // Unescaping turns %20 back into spaces. The result uses forward slashes, and a file
            // on another drive keeps its original absolute path.
            var relative = basefolder.MakeRelativeUri(fileUri);
            if (relative.IsAbsoluteUri) return file;
            return Uri.UnescapeDataString(relative.ToString());
        }

        /// <summary>
        /// Serializes and Deserializes the project to create a deep copy.
        /// </summary>
        /// <returns>Deep copy of the project</returns>
        public TestProject Copy()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TestProject));
                serializer.Serialize(stream, this);
                stream.Position = 0;
                TestProject returnObject = (TestProject)serializer.Deserialize(stream);
                // FileInfo is skipped by XML serialization, so the copy gets its own new FileInfo
                // for the same file. Event subscribers are not copied.
                returnObject.FileInfo = this.FileInfo == null ? null : new FileInfo(this.FileInfo.FullName);
                return returnObject;
            }
        }


    }


    [SerializableAttribute()]
    public class ParameterList : KeyValuePairCollection<string, string>
    {
        public ParameterList()
            : base()
        {
         }

    }

    /// <summary>
    /// Collection type for TemporaryGlobals, kept as a named class so it serializes as its own XML
    /// type.
    /// </summary>
    [SerializableAttribute()]
    public class PropertyList : System.Collections.ObjectModel.ObservableCollection<PropertyDefinition>
    {
        public PropertyList()
            : base()
        {
         }
    }
}
