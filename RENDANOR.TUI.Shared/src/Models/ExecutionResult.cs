/*
 * Holds the outcome of one test execution as an XML-serializable, change-notifying model, and
 * tracks the report files that belong to it. Load reads an instance through XmlBuilder and records
 * the loaded file's own path as its first report file. Save and GetXml write the instance back
 * through the same builder. The start time is kept as the string TsStart and parsed on demand by
 * ExecStart. ExecEnd, Tag and the report list are marked XmlIgnore, so XmlSerializer skips them.
 * HasReportFile and ReportFile are derived from the report list and are refreshed by AddReport and
 * the ReportFiles setter.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Properties;

namespace RENDANOR.TUI.Models
{
    public class ExecutionResult : PropertyChangedBase
    {
        public ExecutionResult()
        {
            Id = Guid.NewGuid().ToString(); // Set new ID on instance creation, (is overwritten by saved value in XML deserilization)
        }

        /// <summary>
        /// Initialize from xml file
        /// </summary>
        /// <param name="path">Path to XML file</param>
        /// <returns>Loaded object instance</returns>
        public static ExecutionResult Load(string path)
        {
            // LoadObject hands the instance back through its out parameter; when that is null,
            // AddReport is skipped and null is returned to the caller.
            XmlBuilder.LoadObject(path, out ExecutionResult res);
            res?.AddReport(path);

            return res;
        }

        /// <summary>
        /// Set full paths of director containing the report files for deserialized instance
        /// </summary>
        /// <param name="path"></param>
        public void AddReport(string path)
        {
            // The path must not be null, since Trim runs before the empty check; a whitespace-only
            // path trims to empty and is ignored.
            path = path.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!ReportFiles.Contains(path)) // Add only entries that are not already contained in the collection
            {
                ReportFiles.Add(path);
                // HasReportFile is recomputed only here and in the ReportFiles setter, so items
                // added to ReportFiles directly leave it unchanged; setting it also raises a
                // change for ReportFile.
                HasReportFile = ReportFiles.Any();

            }
        }

        /// <summary>
        /// Save object instance as xml
        /// </summary>
        /// <param name="path">Path to XML file</param>
        public bool Save(string path)
        {
            return XmlBuilder.SaveObject(this, path);
        }

        public string GetXml()
        {
            // Get object as XML string
            return XmlBuilder.SerializeToXML(this);
        }

        /// <summary>
        /// Read-only and derived from TsStart, so the start time is changed by assigning TsStart.
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName]
        [Description("Absolute timestamp of execution start")]
        public DateTime ExecStart
        {
            get
            {
                // TsStart is parsed with the current culture's rules; a null or unparseable string
                // yields DateTime.MinValue instead of throwing, so callers test for MinValue
                // rather than catch an exception.
                if (DateTime.TryParse(TsStart, out DateTime start))
                {
                    return start;
                }
                return DateTime.MinValue;
            }
        }

        [XmlAttribute("start")]
        [LocalizedDescription("Time in seconds relative to start of TestStand execution when the MainSequence was called (used as offset to calculate absolute TimeStamps for TestSteps)")]
        [LocalizedDisplayName]
        [DefaultValue(0)]
        public double ExecOffset { get; set; }

        [XmlAttribute("time")]
        [DefaultValue(0)]
        [LocalizedDescription]
        [LocalizedDisplayName]
        public double ExecTime { get; set; }

        /// <summary>
        /// Marked XmlIgnore and never set by this class, so it holds a value only when a caller
        /// assigns one.
        /// </summary>
        [XmlIgnore]
        [LocalizedDescription]
        [LocalizedDisplayName]
        public DateTime ExecEnd { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string Result { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string SerialNr { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string SocketNr { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string BatchNr { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string StationId { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string User { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string TestPlan { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string Infotext { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string ErrorCode { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string ErrorMsg { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public int ExecId { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string ProductId { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string ProductInfo { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string TestMode { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string TestType { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string TestTitle { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string TestRevision { get; set; }

        [LocalizedDescription]
        [LocalizedDisplayName]
        public string PanelId { get; set; }

        [XmlAttribute("ref")]
        [LocalizedDescription]
        [LocalizedDisplayName]
        public string ExtRef { get; set; }

        [LocalizedDisplayName]
        [LocalizedDescription("Details about step that caused sequence failure")]
        public StepInfo FailureStepInfo { get; set; }

        /*      Private members     */

        /// <summary>
        /// Filenames of execution report
        /// </summary>
        private ObservableCollection<string> reportfiles = new ObservableCollection<string>();

        #region XML element references

        /// <summary>
        /// Unique Identifier for execution result, used as reference for measurements
        /// </summary>
        [XmlAttribute("id")]
        [LocalizedDisplayName(null, "ExecUID")]
        [LocalizedDescription]
        public string Id { get; set; }

        /// <summary>
        /// String representation of exec start timestamp
        /// </summary>
        [XmlAttribute("ts")]
        [LocalizedDisplayName]
        [LocalizedDescription]
        [Browsable(false)]
        public string TsStart { get; set; }

        /// <summary>
        /// User-supplied object associated with result, not serialized
        /// </summary>
        [XmlIgnore]
        [LocalizedDisplayName]
        [LocalizedDescription]
        public object Tag { get; set; }

        #endregion XML element references


        /// <summary>
        /// Backing field for HasReportFile property
        /// </summary>
        private bool hasReportFile;

        /// <summary>
        /// The list of report file paths for this result; AddReport keeps entries unique and
        /// non-empty, but direct changes to the collection bypass those checks.
        /// </summary>
        [XmlIgnore]
        [LocalizedDescription]
        [LocalizedDisplayName]
        public ObservableCollection<string> ReportFiles
        {
            get
            {
                return reportfiles;
            }
            set
            {
                SetProperty(ref reportfiles, value, nameof(ReportFiles));
                // HasReportFile is recomputed from the new collection, so replacing it with an
                // empty one clears the flag; a null value makes Any throw ArgumentNullException.
                HasReportFile = reportfiles.Any();
            }
        }

        [XmlIgnore]
        [LocalizedDisplayName]
        [LocalizedDescription]
        public bool HasReportFile
        {
            get
            {
                return hasReportFile;
            }
            set
            {
                SetProperty(ref hasReportFile, value, nameof(HasReportFile));
                // ReportFile has no setter and is computed from reportfiles, so its change
                // notification is raised here whenever the flag is set.
                OnPropertyChanged(nameof(ReportFile));
            }
        }

        /// <summary>
        /// The first report file, which the views open; null without one.
        /// </summary>
        [XmlIgnore]
        public string ReportFile => reportfiles.FirstOrDefault();

        public override string ToString()
        {
            // Labels come from localized resources, so the text follows the UI culture; ExecEnd
            // and ExecTime use default formatting.
            return
$@"{Resources.PROPNAME_ProductId}: {ProductId}, {Resources.PROPNAME_SerialNr}: {SerialNr}, {Resources.PROPNAME_Result}: {Result}, {Resources.PROPNAME_SocketNr}: {SocketNr}, {Resources.PROPNAME_ExecEnd}: {ExecEnd}, {Resources.PROPNAME_ExecTime}: {ExecTime}";
        }

    }

}
