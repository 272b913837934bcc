/*
 * Exposes the user interface's persisted configuration as typed properties over
 * ApplicationSettingsBase, whose string indexer loads stored values on first access and keeps
 * assignments in memory until Save writes the user-scoped ones. Each getter casts the indexer's
 * object to the declared type, and when no stored value exists the settings system converts the
 * DefaultSettingValue text to that type. Several path getters derive a fallback from
 * TuiCommonFilesPath and write it back into the indexer, so merely reading them changes what a
 * later Save persists. Only some setters call OnPropertyChanged to raise this class's own event.
 * The constructor ensures SuppressedWarnings is non-null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using RENDANOR.TUI.Shared.Common;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// Because the class is sealed, the protected OnPropertyChanged can only be called from inside
    /// this class. ICloneable is met by Clone, which returns a shallow copy typed as object, so
    /// callers must cast the result back to AppSettings.
    /// </summary>
    public sealed class AppSettings : System.Configuration.ApplicationSettingsBase, ICloneable
    {
        /// <summary>
        /// This event is declared on this class, so only setters that call OnPropertyChanged raise
        /// it. Writes made through the string indexer alone (most setters here) raise the base
        /// class's PropertyChanged, not this one. A handler attached through an AppSettings
        /// reference therefore hears only the names passed to OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is a plain field, not a setting, so Save never writes it. Its contents exist only
        /// for the life of this instance, and clones made by Clone share the same list.
        /// </summary>
        [NonSerialized]
        [Browsable(false)]
        public List<string> DetectedComponents = new List<string>();

        /// <summary>
        /// SuppressedWarnings has no DefaultSettingValue, so on a first run, or after a reset, it
        /// reads as null. Creating an empty AppWarnings here lets callers use it without a null
        /// check. Reading the indexer at this point also loads the stored values.
        /// </summary>
        public AppSettings()
        {
            if (SuppressedWarnings == null)
            {
                // The assignment goes through the SuppressedWarnings setter and so the indexer.
                // Because that setter does not call OnPropertyChanged, this class's own event is
                // not raised during construction, and no handler can be attached yet anyway.
                SuppressedWarnings = new AppWarnings();
            }
        }

        /// <summary>
        /// This is a shallow copy. Reference-typed fields are shared with the original rather than
        /// duplicated, including the DetectedComponents list and the PropertyChanged handler list,
        /// so the clone notifies the same subscribers.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone does not run any constructor, so the clone skips the
            // SuppressedWarnings check above and starts from whatever state the original holds at
            // the moment of copying.
            return MemberwiseClone();
        }

        #region Common settings
        /// <summary>
        /// This setting is application-scoped, so a value assigned through the setter lasts only in
        /// memory; Save writes user-scoped settings only. The same holds for AppLongName and
        /// AppShortName. Browsable(false) here and elsewhere only hides a setting from property
        /// grids; it is still loaded and saved.
        /// </summary>
        [System.Configuration.DefaultSettingValue("TUI")]
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [Browsable(false)]
        public string AppId
        {
            // The cast to string accepts null, so this getter does not throw even without a value;
            // with the default in place it returns "TUI" unless configuration or an earlier
            // assignment in this process supplied something else.
            get
            {
                return ((string)(this["AppId"]));
            }
            set
            {
                this["AppId"] = value;
            }
        }

        /// <summary>
        /// Like AppId, this name is returned exactly as configured or defaulted; no getter logic
        /// derives or checks it, and an assignment changes it only for the running instance.
        /// </summary>
        [System.Configuration.DefaultSettingValue("RENDANOR Modular TestStand User Interface")]
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [Browsable(false)]
        public string AppLongName
        {
            get
            {
                return ((string)(this["AppLongName"]));
            }
            set
            {
                this["AppLongName"] = value;
            }
        }

        /// <summary>
        /// The short name follows the same pattern as AppLongName: a plain cast of the indexer
        /// value, with "RENDANOR TUI" as the text default when nothing else is configured.
        /// </summary>
        [System.Configuration.DefaultSettingValue("RENDANOR TUI")]
        [System.Configuration.ApplicationScopedSettingAttribute()]
        [Browsable(false)]
        public string AppShortName
        {
            get
            {
                return ((string)(this["AppShortName"]));
            }
            set
            {
                this["AppShortName"] = value;
            }
        }

        /// <summary>
        /// This value is computed on every read and never stored, even though it carries a setting
        /// attribute. The folder name follows the process bitness, so 32-bit and 64-bit runs use
        /// separate folders: TUI and TUI64 under &lt;CommonApplicationData&gt;\RENDANOR.
        /// </summary>
        [ApplicationScopedSettingAttribute()]
        [Browsable(false)]
        public string TuiCommonFilesPath
        {
            get
            {
                // Nothing here creates the folder, so callers that write into this path, or into
                // the defaults derived from it below, cannot assume it exists. The result is
                // recomputed on each read and never cached.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "RENDANOR",
                    Environment.Is64BitProcess ? "TUI64" : "TUI");
            }
        }

        /// <summary>
        /// This setting has no default, so it reads as null until a list has been assigned once.
        /// </summary>
        [UserScopedSetting()]
        [Browsable(false)]
        public List<string> InstalledComponents
        {
            // The cast returns null when nothing is stored, so callers must check before
            // enumerating. Mutating the returned list changes the value without passing through
            // the setter, so no change event of any kind is raised for such edits.
            get
            {
                return ((List<string>)(this["InstalledComponents"]));
            }
            set
            {
                this["InstalledComponents"] = value;
            }
        }

        /// <summary>
        /// The Statistics* switches in this region only write the indexer, so a handler on this
        /// class's PropertyChanged event is never told when any of them is assigned.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowPassed
        {
            get
            {
                // Unboxing to bool works here only because a default is declared; a setting that
                // read as null would make this cast throw a NullReferenceException instead of
                // returning false.
                return ((bool)(this["StatisticsShowPassed"]));
            }
            set
            {
                this["StatisticsShowPassed"] = value;
            }
        }

        /// <summary>
        /// Defaults to True like the other result-category switches, so fresh settings include
        /// failed results together with passed, error and other ones.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowFailed
        {
            get
            {
                return ((bool)(this["StatisticsShowFailed"]));
            }
            set
            {
                this["StatisticsShowFailed"] = value;
            }
        }

        /// <summary>
        /// Same shape as the neighbouring switches: a default of True and a setter that stores the
        /// value without validation or notification through this class's event.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowError
        {
            get
            {
                return ((bool)(this["StatisticsShowError"]));
            }
            set
            {
                this["StatisticsShowError"] = value;
            }
        }

        /// <summary>
        /// The last of the four category switches that default to True; together with the three
        /// above, every result category starts enabled on fresh settings.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowOther
        {
            get
            {
                return ((bool)(this["StatisticsShowOther"]));
            }
            set
            {
                this["StatisticsShowOther"] = value;
            }
        }

        /// <summary>
        /// Defaults to False while StatisticsShowAbsValues defaults to True, so fresh settings have
        /// only the absolute-values switch of the two enabled. Neither setter enforces any relation
        /// between the two.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        [Browsable(false)]
        public bool StatisticsShowPercentage
        {
            get
            {
                return ((bool)(this["StatisticsShowPercentage"]));
            }
            set
            {
                this["StatisticsShowPercentage"] = value;
            }
        }

        /// <summary>
        /// Nothing stops both this switch and StatisticsShowPercentage from being false at the same
        /// time; the setter simply stores whatever is assigned.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowAbsValues
        {
            get
            {
                return ((bool)(this["StatisticsShowAbsValues"]));
            }
            set
            {
                this["StatisticsShowAbsValues"] = value;
            }
        }

        /// <summary>
        /// Unlike the Show* switches, this flag is phrased negatively, so its False default means
        /// statistics start enabled; callers must invert it when combining it with the others.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        [Browsable(false)]
        public bool StatisticsDisabled
        {
            get
            {
                return ((bool)(this["StatisticsDisabled"]));
            }
            set
            {
                this["StatisticsDisabled"] = value;
            }
        }

        /// <summary>
        /// Defaults to True and is independent of StatisticsDisabled; the setter does not clear or
        /// check either flag when the other changes.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsShowSession
        {
            get
            {
                return ((bool)(this["StatisticsShowSession"]));
            }
            set
            {
                this["StatisticsShowSession"] = value;
            }
        }

        /// <summary>
        /// Another plain boolean with a True default; as with the rest of this region, assignment
        /// writes the indexer and raises only the base class's change notification.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool StatisticsLabelPositionInside
        {
            get
            {
                return ((bool)(this["StatisticsLabelPositionInside"]));
            }
            set
            {
                this["StatisticsLabelPositionInside"] = value;
            }
        }

        /// <summary>
        /// Both auto-scroll switches default to True and, like the Statistics flags, raise no event
        /// of this class when assigned, so nothing here updates views listening on
        /// AppSettings.PropertyChanged.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool AutoScrollStepResults
        {
            get
            {
                return ((bool)(this["AutoScrollStepResults"]));
            }
            set
            {
                this["AutoScrollStepResults"] = value;
            }
        }

        /// <summary>
        /// Independent of AutoScrollStepResults; each switch is stored under its own key and
        /// neither setter touches the other.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [Browsable(false)]
        public bool AutoScrollExecutionHistory
        {
            get
            {
                return ((bool)(this["AutoScrollExecutionHistory"]));
            }
            set
            {
                this["AutoScrollExecutionHistory"] = value;
            }
        }
        #endregion
        #region Application Settings
        /// <summary>
        /// No DefaultSettingValue is declared, so this reads as null until a path is assigned, and
        /// callers must check for null or empty before using it. Nothing here verifies that the
        /// file exists.
        /// </summary>
        [LocalizedDescription("Full path to external report viewer. The report file name will be passed as first command line argument")]
        [LocalizedDisplayName("External Report Viewer")]
        [LocalizedCategory("Application Settings")]
        [UserScopedSetting()]
        public string ExternalReportViewer
        {
            get
            {
                return ((string)(this["ExternalReportViewer"]));
            }
            set
            {
                this["ExternalReportViewer"] = value;
            }
        }

        /// <summary>
        /// DefaultValue("") only tells a property grid what its reset value is;
        /// DefaultSettingValue("") is what the settings system converts, and the getter treats that
        /// empty text as a request for the derived folder.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Default folder for result statistics")]
        [LocalizedDisplayName]
        [DefaultValue("")]
        [DefaultSettingValue("")]
        [LocalizedCategory("Application Settings")]
        public string StatisticsDataFolder
        {
            get
            {
                // An empty or null value is replaced by the derived default and written back into
                // the store, so a later Save persists the full path. Once saved, the path no
                // longer follows TuiCommonFilesPath. Assigning "" or null makes the next read
                // derive it again, e.g. <CommonApplicationData>\RENDANOR\TUI64\statistics in a
                // 64-bit process.
                if (string.IsNullOrEmpty((string)this["StatisticsDataFolder"]))
                {
                    this["StatisticsDataFolder"] = Path.Combine(TuiCommonFilesPath, "statistics");
                }
                // Reading the indexer a second time returns the value now in the store, which is
                // either the stored path or the derived one just written by the branch above.
                return (string)this["StatisticsDataFolder"];
            }
            set
            {
                // Any string is accepted, including a relative path; the setter neither checks
                // that the folder exists nor normalises the value before storing it.
                this["StatisticsDataFolder"] = value;
            }
        }

        /// <summary>
        /// The empty default is returned as stored, with no fallback like the path settings above,
        /// so callers must decide themselves what an empty language means.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Application language setting")]
        [LocalizedDisplayName]
        [DefaultValue("")]
        [DefaultSettingValue("")]
        [LocalizedCategory("Application Settings")]
        public string Language
        {
            get
            {
                return (string)this["Language"];
            }
            set
            {
                this["Language"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Default folder for custom settings")]
        [LocalizedDisplayName]
        [DefaultValue("")]
        [DefaultSettingValue("")]
        [LocalizedCategory("Application Settings")]
        [Browsable(false)]
        public string CustomSettingsFolder
        {
            get
            {
                // An empty value falls back to TuiCommonFilesPath and stores it, so after a Save
                // it no longer follows bitness changes.
                if (string.IsNullOrEmpty((string)this["CustomSettingsFolder"]))
                {
                    // Unlike StatisticsDataFolder, no subfolder is appended, so the stored value
                    // equals TuiCommonFilesPath itself, e.g. <CommonApplicationData>\RENDANOR\TUI
                    // in a 32-bit process.
                    this["CustomSettingsFolder"] = TuiCommonFilesPath;
                }
                return ((string)(this["CustomSettingsFolder"]));
            }
            set
            {
                this["CustomSettingsFolder"] = value;
            }
        }

        /// <summary>
        /// Browsable(false) keeps this path out of a property grid, but it still takes part in Save
        /// and in the empty-value fallback of its getter.
        /// </summary>
        [LocalizedDescription("Default path for custom layout file")]
        [LocalizedDisplayName]
        [DefaultValue("")]
        [DefaultSettingValue("")]
        [LocalizedCategory("Application Settings")]
        [UserScopedSetting()]
        [Browsable(false)]
        public string CustomLayoutFile
        {
            get
            {
                // An empty value is replaced by CustomLayout.xml in TuiCommonFilesPath and stored.
                // Assigning "" restores the derived path on the next read.
                if (string.IsNullOrEmpty((string)this["CustomLayoutFile"]))
                {
                    // The file lands in the same folder as DefaultLayout.xml, so both layout files
                    // share one directory unless one of them is assigned explicitly. Nothing here
                    // checks that the file exists.
                    this["CustomLayoutFile"] = Path.Combine(
                        TuiCommonFilesPath, "CustomLayout.xml");
                }
                return (string)this["CustomLayoutFile"];
            }
            set
            {
                this["CustomLayoutFile"] = value;
            }
        }

        [LocalizedDescription("Default path for default layout file")]
        [LocalizedDisplayName]
        [DefaultValue("")]
        [DefaultSettingValue("")]
        [LocalizedCategory("Application Settings")]
        [UserScopedSetting()]
        [Browsable(false)]
        public string DefaultLayoutFile
        {
            get
            {
                // An empty value is replaced by DefaultLayout.xml in TuiCommonFilesPath and
                // stored. Assigning "" restores the derived path on the next read.
                if (string.IsNullOrEmpty((string)this["DefaultLayoutFile"]))
                {
                    // The derived default sits next to CustomLayout.xml in TuiCommonFilesPath,
                    // e.g. <CommonApplicationData>\RENDANOR\TUI64\DefaultLayout.xml in a 64-bit
                    // process.
                    this["DefaultLayoutFile"] = Path.Combine(
                        TuiCommonFilesPath, "DefaultLayout.xml");
                }
                return ((string)(this["DefaultLayoutFile"]));
            }
            set
            {
                this["DefaultLayoutFile"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Custom system name. If empty, the machine name will be used")]
        [LocalizedDisplayName("System name")]
        [LocalizedCategory("Application Settings")]
        [DefaultSettingValue("")]
        public string CustomSystemName
        {
            get
            {
                // The empty default is returned unchanged; this getter does not substitute the
                // machine name, so any such substitution depends on the caller reading this value.
                return ((string)(this["CustomSystemName"]));
            }
            set
            {
                this["CustomSystemName"] = value;
                // This notifies on every assignment, even when the name is unchanged.
                OnPropertyChanged(nameof(CustomSystemName));
            }
        }

        /// <summary>
        /// The setter accepts any int, including zero or negative numbers; nothing here limits the
        /// value or trims data when it shrinks.
        /// </summary>
        [LocalizedDescription("Maximum number of managed product IDs. This value affects number of displayed charts and also the number of product specific history tables for error detection. When more products are used than specified, the oldest relatd items will be removed (chart and error history)")]
        [LocalizedDisplayName("Max managed products")]
        [LocalizedCategory("Application Settings")]
        [UserScopedSetting()]
        [DefaultSettingValue("20")]
        public int MaxManagedProducts
        {
            get
            {
                return ((int)(this["MaxManagedProducts"]));
            }
            set
            {
                this["MaxManagedProducts"] = value;
            }
        }

        #endregion
        #region Startup
        /// <summary>
        /// Browsable(true) matches what a public property gets without the attribute, so it does
        /// not change how a property grid treats this setting.
        /// </summary>
        [LocalizedDescription("Loads the last opened file on startup, if activated")]
        [LocalizedDisplayName("Autoload last file")]
        [LocalizedCategory("Startup Settings")]
        [DefaultSettingValue("False")]
        [UserScopedSetting()]
        [Browsable(true)]
        public bool AutoloadLastFile
        {
            get
            {
                return ((bool)(this["AutoloadLastFile"]));
            }
            set
            {
                this["AutoloadLastFile"] = value;
            }
        }

        /// <summary>
        /// This setting has no default, so it reads as null until a name has been entered.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("If defined, the system will automatically try to login as this user with an empty password. If login fails, the login dialog will appear instead")]
        [LocalizedDisplayName("Standard User (AutoLogin)")]
        [LocalizedCategory("Startup Settings")]
        public string AutoLoginUsername
        {
            get
            {
                // The cast accepts null, and both null and an empty string may come back, so
                // callers testing whether an auto-login user is defined must handle both.
                return (string)this["AutoLoginUsername"];
            }
            set
            {
                this["AutoLoginUsername"] = value;
            }
        }

        /// <summary>
        /// The dependency on AutoLoginUsername is not enforced here; this flag can be true while
        /// AutoLoginUsername is null, and the setter does not check it.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Signals with a colored frame that a user different from the default / auto login is logged in. Only effective if an auto-login user has been defined")]
        [LocalizedDisplayName("Highlight non-standard user")]
        [LocalizedCategory("Startup Settings")]
        [DefaultSettingValue("False")]
        public bool HighlightNonStandardUser
        {
            get
            {
                return (bool)this["HighlightNonStandardUser"];
            }
            set
            {
                this["HighlightNonStandardUser"] = value;
            }
        }

        /// <summary>
        /// "Red" is converted to a Color by its type converter, so the default must be a name or
        /// value that the converter accepts.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Custom color to indicate that a non-standard user is logged in. Only active if 'Highlight NonStandard User' is set")]
        [LocalizedDisplayName("Highlight color for non-standard user")]
        [LocalizedCategory("Startup Settings")]
        [DefaultSettingValue("Red")]
        public Color NonStandardUserColor
        {
            get
            {
                // System.Windows.Media.Color is a struct, so this cast unboxes; it works because
                // the "Red" default always supplies a value.
                return (Color)this["NonStandardUserColor"];
            }
            set
            {
                this["NonStandardUserColor"] = value;
            }
        }

        /// <summary>
        /// Enum defaults are converted from the member name, so "Never" must stay a member of
        /// StartupEvent. Saved values are also stored by name, so renaming a member breaks both the
        /// default and existing user settings.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Event for automatic reset of long time statistics")]
        [LocalizedDisplayName("Reset long time statistics on start")]
        [LocalizedCategory("Startup Settings")]
        [DefaultSettingValue("Never")]
        public StartupEvent ResetLongTimeStatistics
        {
            get
            {
                // The cast unboxes the StartupEvent that the settings system converted from its
                // stored or default member name; no range check follows.
                return ((StartupEvent)(this["ResetLongTimeStatistics"]));
            }
            set
            {
                this["ResetLongTimeStatistics"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Event for automatic reset of session statistics")]
        [LocalizedDisplayName("Reset session statistics on start")]
        [LocalizedCategory("Startup Settings")]
        [DefaultSettingValue("Never")]
        public StartupEvent ResetSessionStatistics
        {
            get
            {
                // Stored under its own key and independent of ResetLongTimeStatistics, so the two
                // statistics can be given different reset events.
                return ((StartupEvent)(this["ResetSessionStatistics"]));
            }
            set
            {
                this["ResetSessionStatistics"] = value;
            }
        }
        #endregion
        #region ErrorManagement
        /// <summary>
        /// The setter accepts any int, including zero or negative values, and does not compare it
        /// with MaxErrorsInWindow or ErrorHistorySize.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Maximal allowed number of successive identical errors")]
        [LocalizedDisplayName("Max repeated errors")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("3")]
        public int MaxRepeatedErrors
        {
            get
            {
                return ((int)(this["MaxRepeatedErrors"]));
            }
            set
            {
                this["MaxRepeatedErrors"] = value;
            }
        }

        /// <summary>
        /// None of the error limits is checked against the others, e.g. MaxErrorsInWindow can be
        /// set larger than ErrorHistorySize without any correction here.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Maximal allowed number of (different) errors in detection window")]
        [LocalizedDisplayName("Max errors in window")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("5")]
        public int MaxErrorsInWindow
        {
            get
            {
                return ((int)(this["MaxErrorsInWindow"]));
            }
            set
            {
                this["MaxErrorsInWindow"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Size of error detection window (number of results that should be observed for errors)." +
            " This history is created per product id")]
        [LocalizedDisplayName("ErrorHistorySize")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("20")]
        public int ErrorHistorySize
        {
            // Returned as stored; a default of 20 applies only when nothing has been saved, and
            // the setter performs no range check.
            get
            {
                return ((int)(this["ErrorHistorySize"]));
            }
            set
            {
                this["ErrorHistorySize"] = value;
            }
        }

        /// <summary>
        /// "SetErrorFlag" must stay a member name of MaxErrorBehavior for the default to convert.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Behavior when max errors is reached")]
        [LocalizedDisplayName("Max Error Behavior")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("SetErrorFlag")]
        public MaxErrorBehavior MaxErrorBehavior
        {
            get
            {
                // The property has the same name as its type; in this cast C# resolves the name to
                // the type, so the cast targets the enum and not the property.
                return (MaxErrorBehavior)this["MaxErrorBehavior"];
            }
            set
            {
                this["MaxErrorBehavior"] = value;
            }
        }

        /// <summary>
        /// "ErrorCode" must stay a member name of ErrorDisplayFormat for the default to convert.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Defines the displayed error source in message")]
        [LocalizedDisplayName("Error Display Format")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("ErrorCode")]
        public ErrorDisplayFormat ErrorDisplay
        {
            get
            {
                // The cast unboxes the converted ErrorDisplayFormat; an invalid stored name would
                // prevent the value from being produced rather than reach this line.
                return (ErrorDisplayFormat)this["ErrorDisplay"];
            }
            set
            {
                this["ErrorDisplay"] = value;
            }
        }

        /// <summary>
        /// This setting has no default. The constructor guarantees a non-null value, but the setter
        /// accepts null, after which reads return null again.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Contains keys of currently suppressed application warnings. "
            + "Warnings contained in this list will neither be visible to the user nor will be looged")]
        [LocalizedDisplayName("Suppressed Application Warnings")]
        [LocalizedCategory("Error Management")]
        public AppWarnings SuppressedWarnings
        {
            get
            {
                // Apart from the constructor's replacement of a missing value, nothing here
                // validates the contents; the getter returns what the store holds.
                return (AppWarnings)this["SuppressedWarnings"];
            }
            set
            {
                this["SuppressedWarnings"] = value;
            }
        }

        /// <summary>
        /// Boolean defaults are parsed regardless of case, so "true" here and "True" elsewhere give
        /// the same value.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Automatically resets error statistics on execution start if activated")]
        [LocalizedDisplayName("Reset errors on start")]
        [LocalizedCategory("Error Management")]
        [DefaultSettingValue("true")]
        public bool ResetErrorsOnStart
        {
            get
            {
                // Returned as stored; like most settings in this class, assignment writes the
                // indexer only and raises no event of this class.
                return (bool)this["ResetErrorsOnStart"];
            }
            set
            {
                this["ResetErrorsOnStart"] = value;
            }
        }

        #endregion
        #region Display
        [UserScopedSetting()]
        [LocalizedDescription("Number of executions shown in history view")]
        [LocalizedDisplayName("History Size")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("1000")]
        public int HistorySize
        {
            get
            {
                return ((int)(this["HistorySize"]));
            }
            set
            {
                // Assigning the current value returns early and raises no notification, so bound
                // views are not refreshed needlessly.
                if ((int)this["HistorySize"] == value)
                {
                    return;
                }
                // The indexer is written before the notification, so handlers that read
                // HistorySize from the sender already get the new value.
                this["HistorySize"] = value;
                OnPropertyChanged(nameof(HistorySize));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Number of entries shown in step results view")]
        [LocalizedDisplayName("Step Results Size")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("500")]
        public int StepResultsSize
        {
            get
            {
                return ((int)(this["StepResultsSize"]));
            }
            set
            {
                // This setter has no equality check, unlike HistorySize and MessageLoggerSize, so
                // assigning the same value still raises PropertyChanged.
                this["StepResultsSize"] = value;
                // The store is updated before the event, so handlers see the new size; without the
                // equality check, each assignment produces one notification.
                OnPropertyChanged(nameof(StepResultsSize));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Max number of messages shown in logger views")]
        [LocalizedDisplayName("Message logger size")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("100")]
        public int MessageLoggerSize
        {
            get
            {
                return ((int)(this["MessageLoggerSize"]));
            }
            set
            {
                // Same guard as HistorySize, e.g. assigning 100 when 100 is stored returns here
                // and raises nothing, while 150 stores and then notifies.
                if ((int)this["MessageLoggerSize"] == value)
                {
                    return;
                }
                this["MessageLoggerSize"] = value;
                OnPropertyChanged(nameof(MessageLoggerSize));
            }
        }

        #region Panel layout
        [UserScopedSetting()]
        [LocalizedDescription("Default station Id to use for UUTs that don't send explicit station info messages. "
            + "Leave it empty otherwise!\nMust match stations.xml! ")]
        [LocalizedDisplayName("Default StationId")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("station1")]
        public string DefaultStationId
        {
            get
            {
                // Only a missing value falls back to "station1"; an empty string that was saved
                // explicitly is returned as empty, not replaced by the default.
                return (string)this["DefaultStationId"];
            }
            set
            {
                this["DefaultStationId"] = value;
            }
        }

        /// <summary>
        /// "SocketNumber" must stay a member name of PanelIdSource for the default to convert.
        /// </summary>
        [UserScopedSetting]
        [LocalizedDescription("Defines how the UUT is assigned to the displayed panel. Either use explicit message or socket number.")]
        [LocalizedDisplayName("PanelId Source")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("SocketNumber")]
        public PanelIdSource PanelIdSource
        {
            get
            {
                // As with MaxErrorBehavior, the property shares its type's name, and the cast
                // resolves to the enum type PanelIdSource.
                return (PanelIdSource)this["PanelIdSource"];
            }
            set
            {
                this["PanelIdSource"] = value;
            }
        }

        /// <summary>
        /// This setter raises no event of this class, unlike most of the display switches further
        /// below, so listeners on AppSettings.PropertyChanged are not told of changes.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Defines if the expert view will be shown after a project is loaded.")]
        [LocalizedDisplayName("Show expert view")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("false")]
        public bool ShowDockingView
        {
            get
            {
                return ((bool)(this["ShowDockingView"]));
            }
            set
            {
                this["ShowDockingView"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Default number of UUT panels for sequence files without project / station layout information (1..20) ")]
        [LocalizedDisplayName("Default Panel Count")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("5")]
        [Browsable(false)]
        public int DefaultPanelCount
        {
            get
            {
                return ((int)(this["DefaultPanelCount"]));
            }
            set
            {
                // The clamp runs only for writes through this property, e.g. 0 becomes 1 and 25
                // becomes 10. Values loaded from the stored settings go straight into the indexer
                // and are returned as saved, without clamping.
                if (value < 1)
                {
                    value = 1;
                }

                // The upper check runs after the lower one, so every input passes both and ends in
                // 1..10, e.g. -3 becomes 1 and 7 stays 7.
                if (value > 10)
                {
                    value = 10;
                }

                this["DefaultPanelCount"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Default UUT panels height in pixel (150..1000). Only used for raw sequence files without station configuration!")]
        [LocalizedDisplayName("Default UUT Panel Height")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("500")]
        [Browsable(false)]
        public int DefaultPanelHeight
        {
            get
            {
                return ((int)(this["DefaultPanelHeight"]));
            }
            set
            {
                // The clamp keeps the height in 150..1000, e.g. 100 becomes 150 and 1200 becomes
                // 1000. As with DefaultPanelCount, a value read back from the stored settings is
                // not clamped.
                if (value < 150)
                {
                    value = 150;
                }

                // Like DefaultPanelCount, both bounds are checked in order, e.g. 149 becomes 150,
                // 1000 stays 1000, and 1001 becomes 1000.
                if (value > 1000)
                {
                    value = 1000;
                }

                this["DefaultPanelHeight"] = value;
            }
        }

        /// <summary>
        /// No clamp here, unlike the panel settings above, so any int, including 0 or a negative
        /// number, is stored as given.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Default diagram height and width in pixels for the result statistics view.")]
        [LocalizedDisplayName("Result Statistics Diagram Size")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("250")]
        [Browsable(false)]
        public int ResultStatisticsDiagramSize
        {
            get
            {
                return ((int)(this["ResultStatisticsDiagramSize"]));
            }
            set
            {
                this["ResultStatisticsDiagramSize"] = value;
            }
        }

        /// <summary>
        /// Also unclamped: a font size of 0 or less is accepted by the setter and returned by the
        /// getter as stored.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Default font size for the result statistics charts.")]
        [LocalizedDisplayName("Result Statistics Font Size")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("12")]
        [Browsable(false)]
        public int ResultStatisticsChartFontSize
        {
            get
            {
                return ((int)(this["ResultStatisticsChartFontSize"]));
            }
            set
            {
                this["ResultStatisticsChartFontSize"] = value;
            }
        }
        #endregion

        /// <summary>
        /// This and the following display switches notify on every assignment, changed or not,
        /// because their setters have no equality check.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Shows or hides the history bar in operator view")]
        [LocalizedDisplayName("Show History Bar in Operator View")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("true")]
        public bool ShowOVHistoryBar
        {
            get
            {
                return ((bool)(this["ShowOVHistoryBar"]));
            }
            set
            {
                this["ShowOVHistoryBar"] = value;
                OnPropertyChanged(nameof(ShowOVHistoryBar));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Shows or hides the long time statistics pie chart in operator view")]
        [LocalizedDisplayName("Show Long Time Statistics")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("true")]
        public bool ShowOVLongTimeStatisticsChart
        {
            get
            {
                return ((bool)(this["ShowOVLongTimeStatisticsChart"]));
            }
            set
            {
                // Each chart switch stores under its own key; hiding one chart does not change the
                // other or the history bar.
                this["ShowOVLongTimeStatisticsChart"] = value;
                OnPropertyChanged(nameof(ShowOVLongTimeStatisticsChart));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Shows or hides the session statistics pie chart in operator view")]
        [LocalizedDisplayName("Show Session Statistics")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("true")]
        public bool ShowOVSessionStatisticsChart
        {
            get
            {
                return ((bool)(this["ShowOVSessionStatisticsChart"]));
            }
            set
            {
                // Independent of ShowOVLongTimeStatisticsChart; both can be true or false
                // together, and the setter enforces no combination.
                this["ShowOVSessionStatisticsChart"] = value;
                OnPropertyChanged(nameof(ShowOVSessionStatisticsChart));
            }
        }


        [UserScopedSetting()]
        [LocalizedDescription("If set, the UUT data will be initialized when in waiting state."
            + " Otherwise, data from previous UUT is shown until next UUT is identified")]
        [LocalizedDisplayName("Show UUT waiting state")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("false")]
        public bool ShowUutWaitingState
        {
            get
            {
                return ((bool)(this["ShowUutWaitingState"]));
            }
            set
            {
                // This setter also runs from KeepLastResult's setter, so a ShowUutWaitingState
                // notification can arrive as a consequence of assigning KeepLastResult.
                this["ShowUutWaitingState"] = value;
                OnPropertyChanged(nameof(ShowUutWaitingState));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("If set, the last UUT result state will not be cleared before "
            + "next UUT and after execution ends")]
        [LocalizedDisplayName("Keep last result")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("true")]
        public bool KeepLastResult
        {
            get
            {
                return ((bool)(this["KeepLastResult"]));
            }
            set
            {
                this["KeepLastResult"] = value;
                OnPropertyChanged(nameof(KeepLastResult));
                // Setting KeepLastResult to true forces ShowUutWaitingState off, which raises its
                // own notification. KeepLastResult's notification fires first, so its handlers
                // still see the old ShowUutWaitingState. The rule runs one way only: setting
                // ShowUutWaitingState to true does not clear KeepLastResult.
                if (value)
                {
                    // For example, assigning KeepLastResult = true raises KeepLastResult, then
                    // ShowUutWaitingState; assigning false raises only KeepLastResult and leaves
                    // ShowUutWaitingState as it was.
                    ShowUutWaitingState = false;
                }
            }
        }


        [UserScopedSetting()]
        [LocalizedDescription("If set, the Projects list will be displayed in tablet mode. " + 
            "If Not set, the Projects will be displayed in a list")]
        [LocalizedDisplayName("Display Projects in tablet view")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("false")]
        public bool DisplayProjectsInTabletView
        {
            get
            {
                return ((bool)(this["DisplayProjectsInTabletView"]));
            }
            set
            {
                // Stored and then announced through this class's event on every assignment;
                // ShowImagesOnTabletView keeps its own value whatever this switch holds.
                this["DisplayProjectsInTabletView"] = value;
                OnPropertyChanged(nameof(DisplayProjectsInTabletView));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("If set, the Projects list will display the project images")]
        [LocalizedDisplayName("Show images on tablet view")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("true")]
        public bool ShowImagesOnTabletView
        {
            get
            {
                return ((bool)(this["ShowImagesOnTabletView"]));
            }
            set
            {
                // Independent of DisplayProjectsInTabletView, so it keeps its value while tablet
                // view is off and applies again once that view is switched back on.
                this["ShowImagesOnTabletView"] = value;
                OnPropertyChanged(nameof(ShowImagesOnTabletView));
            }
        }

        /// <summary>
        /// Browsable(false) hides this switch from a property grid, yet its setter still notifies,
        /// so code that assigns it directly can drive bound views.
        /// </summary>
        [UserScopedSetting()]
        [Browsable(false)]
        [LocalizedDescription("Defines whether to show the default view or the grid view.")]
        [LocalizedDisplayName("Operator Default View")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("false")]
        public bool OperatorViewShowGrid
        {
            get
            {
                return ((bool)(this["OperatorViewShowGrid"]));
            }
            set
            {
                this["OperatorViewShowGrid"] = value;
                OnPropertyChanged(nameof(OperatorViewShowGrid));
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Defines whether to show the uuts in vertical orientation or not.")]
        [LocalizedDisplayName("Vertical Uut Orientation")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("false")]
        public bool VerticalUutOrientation
        {
            get
            {
                return ((bool)(this["VerticalUutOrientation"]));
            }
            set
            {
                // Stored then announced, with no equality check, so toggling to the same value
                // still produces a notification.
                this["VerticalUutOrientation"] = value;
                OnPropertyChanged(nameof(VerticalUutOrientation));
            }
        }

        /// <summary>
        /// The value is stored as sbyte, so it can only hold -128..127. The default is -1, and
        /// every assignment notifies even if unchanged.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Defines the amount of columns in the uut grid.")]
        [LocalizedDisplayName("Number Of Uut Columns")]
        [LocalizedCategory("Display Settings")]
        [DefaultSettingValue("-1")]
        public sbyte UutColumns
        {
            get
            {
                // The stored value comes back as a boxed sbyte, so the cast must match that type
                // exactly; unboxing it as int would throw InvalidCastException.
                return ((sbyte)(this["UutColumns"]));
            }
            set
            {
                this["UutColumns"] = value;
                OnPropertyChanged(nameof(UutColumns));
            }
        }
        #endregion
        #region Executions
        [UserScopedSetting()]
        [LocalizedDescription("If true, executions are automatically closed when finished")]
        [LocalizedDisplayName("Auto close executions")]
        [LocalizedCategory("Execution Settings")]
        [DefaultSettingValue("false")]
        public bool AutoCloseExecutions
        {
            get
            {
                // Plain stored switch with a False default; its setter raises no event of this
                // class when assigned.
                return ((bool)(this["AutoCloseExecutions"]));
            }
            set
            {
                this["AutoCloseExecutions"] = value;
            }
        }

        /// <summary>
        /// "SetStopFlag" must stay a member name of StopButtonFunction for the default to convert.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Behavior of Stop button")]
        [LocalizedDisplayName("Stop Button Function")]
        [LocalizedCategory("Execution Settings")]
        [DefaultSettingValue("SetStopFlag")]

        public StopButtonFunction StopButtonFunction
        {
            get
            {
                // The cast unboxes the converted StopButtonFunction; as with the other enum
                // settings, no range check is made on the value.
                return ((StopButtonFunction)(this["StopButtonFunction"]));
            }
            set
            {
                this["StopButtonFunction"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("If true, all code modules are always unloaded before starting a test execution.")]
        [LocalizedDisplayName("Unload code modules before start")]
        [LocalizedCategory("Execution Settings")]
        [DefaultSettingValue("false")]
        public bool UnloadAllModulesBeforeExecution
        {
            get
            {
                // Defaults to False and is stored without notification; the setter only writes the
                // indexer.
                return ((bool)(this["UnloadAllModulesBeforeExecution"]));
            }
            set
            {
                this["UnloadAllModulesBeforeExecution"] = value;
            }
        }
        #endregion
        #region Internal
        /// <summary>
        /// This setting has no default, so it reads as null before any file has been loaded.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Full path to last loaded file")]
        [LocalizedDisplayName("Last File")]
        [LocalizedCategory("Internal Settings")]
        [Browsable(false)]
        public string LastFile
        {
            get
            {
                // The cast accepts null, so callers that autoload this file must check for null
                // and for a path that no longer exists.
                return ((string)(this["LastFile"]));
            }
            set
            {
                this["LastFile"] = value;
            }
        }

        /// <summary>
        /// This setting has no default, so it reads as null until a version has been written.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Product version in which these settings were saved. Used to detect the need for settings update")]
        [LocalizedDisplayName("AppSettings ProductVersion")]
        [LocalizedCategory("Internal Settings")]
        [Browsable(false)]
        public string AppProductVersion
        {
            get
            {
                // The version is kept as free text; nothing here parses it, so any comparison has
                // to handle null and arbitrary strings.
                return ((string)(this["AppProductVersion"]));
            }
            set
            {
                this["AppProductVersion"] = value;
            }
        }

        /// <summary>
        /// This setting has no default, so it stays null until assigned. Readers must handle the
        /// missing value before comparing versions.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Layout version to remove custom layout if required.")]
        [LocalizedDisplayName("AppSettings LayoutVersion")]
        [LocalizedCategory("Internal Settings")]
        [Browsable(false)]
        public int? LayoutVersion
        {
            get
            {
                // Casting null to int? yields null instead of throwing, which is why this setting
                // can exist without a default while the bool and int settings all need one.
                return ((int?)(this["LayoutVersion"]));
            }
            set
            {
                this["LayoutVersion"] = value;
            }
        }



        /// <summary>
        /// The default is false, so fresh or reset settings read as not valid until code sets this
        /// flag.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("false")]
        [LocalizedDescription("Indicates if the settings are correctly upgraded to the current version")]
        [Browsable(false)]
        [LocalizedCategory("Internal Settings")]
        public bool SettingsValid
        {
            get
            {
                // Stored like any other user setting, so a value assigned here reaches disk only
                // when Save is called afterwards.
                return ((bool)(this["SettingsValid"]));
            }
            set
            {
                this["SettingsValid"] = value;
            }
        }
        #endregion

        #region Tool menu
        [UserScopedSetting()]
        [LocalizedDescription("Specifies if custom tool menu entries are visible")]
        [LocalizedDisplayName("Show Custom ToolMenu Items")]
        [LocalizedCategory("Tool Menu")]
        [DefaultSettingValue("True")]
        public bool ShowCustomToolMenuItems
        {
            // Defaults to True while ShowBuiltInToolMenuItems defaults to False, so fresh settings
            // show only the custom entries.
            get
            {
                return ((bool)(this["ShowCustomToolMenuItems"]));
            }
            set
            {
                this["ShowCustomToolMenuItems"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Specifies if built in tool menu entries are visible")]
        [LocalizedDisplayName("Show Built-In ToolMenu Items")]
        [LocalizedCategory("Tool Menu")]
        [DefaultSettingValue("False")]
        public bool ShowBuiltInToolMenuItems
        {
            get
            {
                // Independent of ShowCustomToolMenuItems; both may be false at once, and the
                // setter does not prevent it.
                return ((bool)(this["ShowBuiltInToolMenuItems"]));
            }
            set
            {
                this["ShowBuiltInToolMenuItems"] = value;
            }
        }
        #endregion

        #region Permissions
        [UserScopedSetting()]
        [LocalizedDescription("If activated, the ConfigApp privilege is required to switch to expert view")]
        [LocalizedDisplayName("Protect Expert View")]
        [LocalizedCategory("Permissions")]
        [DefaultSettingValue("False")]
        public bool ProtectExpertView
        {
            get
            {
                // Defaults to False while ProtectLayout defaults to True; this property only
                // stores the flag and checks no privilege itself.
                return ((bool)(this["ProtectExpertView"]));
            }
            set
            {
                this["ProtectExpertView"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("If activated, the ConfigApp privilege is required to modify the windows layout")]
        [LocalizedDisplayName("Protect Layout")]
        [LocalizedCategory("Permissions")]
        [DefaultSettingValue("True")]
        public bool ProtectLayout
        {
            get
            {
                // Stored without notification; this property does not enforce any privilege, it
                // only holds the switch.
                return ((bool)(this["ProtectLayout"]));
            }
            set
            {
                this["ProtectLayout"] = value;
            }
        }

        #endregion

        [UserScopedSetting()]
        [LocalizedDescription("Name of group in uut envvars which is used to collect customer specific UUT meta data such as product id, material nr etc.")]
        [LocalizedDisplayName("UutInfo group name")]
        [LocalizedCategory("Environment Variables")]
        [DefaultSettingValue("UutInfo")]
        public string EnvVarGroupUutInfo
        {
            get
            {
                // Only a missing value falls back to "UutInfo"; an empty string that was saved is
                // returned unchanged.
                return ((string)(this["EnvVarGroupUutInfo"]));
            }
            set
            {
                this["EnvVarGroupUutInfo"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("Name of group in system envvars which is used to collect customer specific station related meta data such as machine name, etc.")]
        [LocalizedDisplayName("StationInfo group name")]
        [LocalizedCategory("Environment Variables")]
        [DefaultSettingValue("StationInfo")]
        public string EnvVarGroupStationInfo
        {
            get
            {
                // Same pattern as EnvVarGroupUutInfo: a plain stored name with "StationInfo" as
                // the default and no validation in the setter.
                return ((string)(this["EnvVarGroupStationInfo"]));
            }
            set
            {
                this["EnvVarGroupStationInfo"] = value;
            }
        }

        #region Project Management
        /// <summary>
        /// No DefaultSettingValue is declared, so on fresh settings the getter's demo-folder
        /// fallback is the only source of a value.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Root folder where all (unmapped) projects are physically located")]
        [LocalizedDisplayName("Project Base Folder")]
        [LocalizedCategory("Project Management")]
        public string ProjectBasePath
        {
            get
            {
                // Unlike the other path settings, the fallback is applied only when the demo
                // folder exists. Otherwise the stored value is returned unchanged, so callers can
                // get null or an empty string. Once the demo path is stored, it is kept even if
                // the folder is later removed.
                if (string.IsNullOrEmpty((string)this["ProjectBasePath"]))
                {
                    // For example, in a 64-bit process this is
                    // <CommonApplicationData>\RENDANOR\TUI64\demo, and it is stored only if that
                    // folder is present.
                    var projDir = Path.Combine(TuiCommonFilesPath, "demo");
                    // Directory.Exists returns false for a missing or inaccessible path instead of
                    // throwing, so this getter does not fail when the demo folder is absent.
                    if (Directory.Exists(projDir))
                    {
                        this["ProjectBasePath"] = projDir;
                    }
                }
                return ((string)(this["ProjectBasePath"]));
            }
            set
            {
                this["ProjectBasePath"] = value;
            }
        }

        [UserScopedSetting()]
        [LocalizedDescription("A filter expression that matches to project identification files. " +
            "The first file that matches the filter criteria is used as the project ID (without extension). " +
            "If no match is found, the directory is skipped.")]
        [LocalizedDisplayName("Project File Filter")]
        [LocalizedCategory("Project Management")]
        [DefaultSettingValue("*.tprj")]
        public string ProjectFileFilter
        {
            get
            {
                // The wildcard pattern is stored as text; nothing here checks that it is a valid
                // filter before it is returned.
                return ((string)(this["ProjectFileFilter"]));
            }
            set
            {
                this["ProjectFileFilter"] = value;
            }
        }

        /// <summary>
        /// The default names System.IO.SearchOption.AllDirectories, so folders below the base path
        /// are searched recursively. TopDirectoryOnly limits the search to the base folder itself.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("A filter expression that matches to project identification files. " +
            "The first file that matches the filter criteria is used as the project ID (without extension). " +
            "If no match is found, the directory is skipped.")]
        [LocalizedDisplayName("Project Search Option")]
        [LocalizedCategory("Project Management")]
        [DefaultSettingValue("AllDirectories")]
        public SearchOption ProjectSearchOption
        {
            get
            {
                // SearchOption is an enum from System.IO, so stored and default values are its
                // member names TopDirectoryOnly or AllDirectories.
                return (SearchOption)(this["ProjectSearchOption"]);
            }
            set
            {
                this["ProjectSearchOption"] = value;
            }
        }

        #endregion

        #region Export
        /// <summary>
        /// This setting has no default, so it reads as null until an export directory has been
        /// chosen.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("Directory for execution history data export")]
        [LocalizedDisplayName("Execution History Export Directory")]
        [LocalizedCategory("Export")]
        [Browsable(false)]
        public string ExecutionHistoryExportDirectory
        {
            get
            {
                // Directory and file name are stored separately and both read null until set;
                // nothing here combines them into one path.
                return ((string)(this["ExecutionHistoryExportDirectory"]));
            }
            set
            {
                this["ExecutionHistoryExportDirectory"] = value;
            }
        }

        /// <summary>
        /// This setting has no default, so it reads as null until a file name has been chosen.
        /// </summary>
        [UserScopedSetting()]
        [LocalizedDescription("File name for execution history data export")]
        [LocalizedDisplayName("Execution History Export Filename")]
        [LocalizedCategory("Export")]
        [Browsable(false)]
        public string ExecutionHistoryExportFilename
        {
            get
            {
                return ((string)(this["ExecutionHistoryExportFilename"]));
            }
            set
            {
                this["ExecutionHistoryExportFilename"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [LocalizedDescription("Enable or disable CSV export for execution history data.")]
        [LocalizedDisplayName("Execution History CSV Export")]
        [LocalizedCategory("Export")]
        [Browsable(false)]
        public bool ExecutionHistoryExportCsv
        {
            get
            {
                // The three format switches default to True and are independent; all three can be
                // false at once, as the setters do not check.
                return ((bool)(this["ExecutionHistoryExportCsv"]));
            }
            set
            {
                this["ExecutionHistoryExportCsv"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [LocalizedDescription("Enable or disable XLSX export for execution history data.")]
        [LocalizedDisplayName("Execution History XLSX Export")]
        [LocalizedCategory("Export")]
        [Browsable(false)]
        public bool ExecutionHistoryExportXlsx
        {
            get
            {
                // Stored and returned without validation or notification, like the CSV and PDF
                // switches beside it.
                return ((bool)(this["ExecutionHistoryExportXlsx"]));
            }
            set
            {
                this["ExecutionHistoryExportXlsx"] = value;
            }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        [LocalizedDescription("Enable or disable PDF export for execution history data.")]
        [LocalizedDisplayName("Execution History PDF Export")]
        [LocalizedCategory("Export")]
        [Browsable(false)]
        public bool ExecutionHistoryExportPdf
        {
            get
            {
                // Same pattern as the other export formats: a True default and a setter that only
                // writes the indexer.
                return ((bool)(this["ExecutionHistoryExportPdf"]));
            }
            set
            {
                this["ExecutionHistoryExportPdf"] = value;
            }
        }


        #endregion


        /// <summary>
        /// Only the setters that call this method reach this class's subscribers; all other
        /// property writes are announced only through the base class's own event.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation. Handlers run
            // synchronously on the thread that called the setter.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is this instance, so when a clone shares the handler list, handlers
                // receive the clone as sender for changes made through the clone.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
