/*
 * Supplies the shared base for measurement data models: static NLog setup, a constructor that
 * loads global configuration, error texts, a logger and dynamic attribute names, and default
 * members that subclasses override. Most data operations throw NotImplementedException here, so a
 * working model must override at least CreateTestContainer and WriteMeasurement before
 * CreateDummyMeasurements can run. InitializeLogger is static and sets up the process-wide NLog
 * configuration independently of any instance. Export progress reaches subscribers through the
 * ExportProgress event, which carries a ProgressEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NLog;
using RENDANOR.LTT.MesDat.ObjectModel;
using System.IO;
using System.Diagnostics;
using RENDANOR.LTT.Config;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;
using RENDANOR.LTT.Config.VariableResolver;
using System.Reflection;
using System.Data;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Implements IMesDatModel and provides some default implementations.
    /// </summary>
    public abstract class MesDatBase : IMesDatModel, IDisposable
    {
        /// <summary>
        /// Values are numbered in declaration order from zero, so TimeStamp is 0, MeasVal is 3 and
        /// Station is 15.
        /// </summary>
        public enum ColumnNames
        {
            TimeStamp = 0,
            MeasID,
            MeasName,
            MeasVal,
            Status,
            LimitMin,
            LimitMax,
            Unit,
            Voltage,
            Temperature,
            Humidity,
            Runtime,
            ElectricRuntime,
            OpMode,
            Cycles,
            Station
        }

        /// <summary>
        /// Both fields are static, so a change made through any instance or class applies to every
        /// model in the process.
        /// </summary>
        public static bool UseGetMeasListV2 = false;
        public static int QueryTimeout = 2;
        /// <summary>
        /// Backing field for InitSummary; it stays null until the property is first read.
        /// </summary>
        private DataTable _dutsWithoutMeasurements;

        /// <summary>
        /// Gets or sets a value that specifies the decimal separator to use when exporting data.
        /// Default value: "."
        /// Note: The value is only used when exporting to csv. The other exporters automatically
        /// use the decimal separator specified in the user settings of the operating system.
        /// </summary>
        public string DecimalSeparator { get; set; } = ".";

        /// <summary>
        /// Gets or sets a value that specifies the fract second separator to use when exporting data.
        /// Default value: ","
        /// Note: The value is only used when exporting to csv. The other exporters automatically
        /// use the separator specified in the user settings of the operating system.
        /// </summary>
        public string FractSecondSeparator { get; set; } = ",";

        /// <summary>
        /// Restarted and stopped by CreateDummyMeasurements, whose return value is this watch's
        /// elapsed milliseconds.
        /// </summary>
        protected Stopwatch PerfWatch = new Stopwatch();
        /// <summary>
        /// Starts as BOTH and is replaced by Initialize; CreateDummyMeasurements refuses to run
        /// when it is READ.
        /// </summary>
        protected ModelDirection Direction = ModelDirection.BOTH;

        protected NLog.Logger Logger;

        protected VariableResolver VarRes = new VariableResolver();

        
        /// <summary>
        /// Name of the NLog configuration variable that InitializeLogger sets to the base
        /// directory; changing it before that call changes which variable receives the path.
        /// </summary>
        public static string LoggerBaseDirVarName = "basedir";

        /// <summary>
        /// Fails fast when the config file or base directory is missing, loads the XML
        /// configuration only if NLog has none yet, then binds the base directory variable. With
        /// debug set, a diagnostic log named nlog_debug is written next to the executing assembly.
        /// </summary>
        public static void InitializeLogger(string logConfigPath, string baseDir, bool debug = false)
        {
            if (!File.Exists(logConfigPath))
            {
                throw new FileNotFoundException(logConfigPath);
            }
            if (!Directory.Exists(baseDir))
            {
                throw new DirectoryNotFoundException(baseDir);
            }

            // Directory containing the executing assembly, used only for the debug log file.
            var exeDir = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
            var fileLogger = SimpleFileLogger.Instance;
            if (debug)
            {
                fileLogger.CreateLogger("nlog_debug", Path.Combine(exeDir, "NLog_debug.log"), true);
            }

            // An existing configuration is kept as it is, so logConfigPath is read only when no
            // configuration or no target list is present.
            if (NLog.LogManager.Configuration == null || NLog.LogManager.Configuration.AllTargets == null)
            {
                fileLogger.Log("nlog_debug", $"LogManager.Configuration is null. Loading configuration from '{logConfigPath}'");
                NLog.LogManager.Configuration = new XmlLoggingConfiguration(logConfigPath);
            }

            // Checked again after loading because the XML load may still leave no usable
            // configuration; failure is written to the debug log before throwing.
            if (NLog.LogManager.Configuration == null)
            {
                fileLogger.Log("nlog_debug", $"Could not load NLog configuration");
                throw new Exception("Could not load NLog configuration");
            }

            if (NLog.LogManager.Configuration.AllTargets == null)
            {
                fileLogger.Log("nlog_debug", $"NLog configuration does not have any targets");
                throw new Exception("NLog configuration does not have any targets");
            }

            // Removing first means a repeated call replaces the base directory value instead of
            // hitting a duplicate key on Add.
            if (NLog.LogManager.Configuration.Variables.ContainsKey(LoggerBaseDirVarName))
            {
                NLog.LogManager.Configuration.Variables.Remove(LoggerBaseDirVarName);
            }
            NLog.LogManager.Configuration.Variables.Add(LoggerBaseDirVarName, new SimpleLayout(baseDir));
            // Purely diagnostic: only file targets are reported, and a target without a name is
            // written as "null".
            foreach (var target in NLog.LogManager.Configuration.AllTargets)
            {
                var fileTarget = target as FileTarget;
                var targetName = target.Name == null ? "null" : target.Name;
                if (fileTarget != null)
                {
                    fileLogger.Log("nlog_debug", $"NLog target {targetName}: {fileTarget.FileName}");
                }
            }
        }

        /// <summary>
        /// Loads the main configuration only if no earlier code has loaded it, then fills the
        /// default error texts; MSG_READ_ERROR takes the item name as format argument {0}.
        /// </summary>
        public MesDatBase()
        {
            if (GlobalConfig.MainConfig == null)
            {
                GlobalConfig.LoadMainConfig(false);
            }
            TestContainerList = new BindingList<TestContainer>();
            ErrorMessages = new Dictionary<ErrorMessageIds, string>();

            ErrorMessages[ErrorMessageIds.MSG_SORRY] =
                "We are sorry for the inconvenience but an unexpected error happened just right now. Please send the error log to support for analysis.";
            ErrorMessages[ErrorMessageIds.MSG_READ_ERROR] = "Error reading measurements for {0}";
            ErrorMessages[ErrorMessageIds.MSG_UNKNOWN_DATABASE] = "Database does not exist.";
            ErrorMessages[ErrorMessageIds.MSG_INVALID_DIRECTORY] = "Selected directory invalid.";
            ErrorMessages[ErrorMessageIds.MSG_WRITE_LEGACY_NOT_SUPPORTED] =
                "Writing to a legacy database is not supported.";

            Logger = LogManager.GetLogger("mes.debug");

            // The list is static, so every construction overwrites it for all instances; it
            // becomes null when the attribute config loader returns null.
            DynMeasAttributeNames = GlobalConfig.LoadDynamicMeasurementAttributeConfig()?.GetDynMeasurementAttributes();
        }

        /// <summary>
        /// Builds the table with five text columns on first read and returns the same instance
        /// afterwards.
        /// </summary>
        public DataTable InitSummary
        {
            get
            {
                if (_dutsWithoutMeasurements == null)
                {
                    _dutsWithoutMeasurements = new DataTable("Duts with missing measurements");
                    _dutsWithoutMeasurements.Columns.Add("Project ID");
                    _dutsWithoutMeasurements.Columns.Add("Test Order ID");
                    _dutsWithoutMeasurements.Columns.Add("Dut Type");
                    _dutsWithoutMeasurements.Columns.Add("DUT");
                    _dutsWithoutMeasurements.Columns.Add("Reason");
                }

                return _dutsWithoutMeasurements;
            }
        }

        public Dictionary<ErrorMessageIds, string> ErrorMessages { get; set; }

        public double PerformanceValue { get; protected set; }

        public double AvgQueryTime { get; protected set; }

        public static List<string> DynMeasAttributeNames { get; private set; }

        public string Location { get; protected set; }

        public bool RequestStop { get; set; }

        public BindingList<TestContainer> TestContainerList { get; protected set; }

        public event EventHandler<ProgressEventArgs> ExportProgress;

        /// <summary>
        /// Only records the location and direction; nothing is opened or read at this level.
        /// </summary>
        public virtual void Initialize(string location, ModelDirection direction)
        {
            Location = location;
            Direction = direction;
        }

        /// <summary>
        /// The base version throws, so CreateDummyMeasurements fails unless a subclass overrides
        /// this and WriteMeasurement.
        /// </summary>
        public virtual void CreateTestContainer(TestContainerSpec spec, bool deleteExisting = false)
        {
            throw new NotImplementedException();
        }

        public virtual void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            throw new NotImplementedException();
        }

        public virtual IReadOnlyList<DutContainer> ReadMeasurements(TestContainer container, MeasurementFilter filter = null, DataAggregationOptions dr = null)
        {
            throw new NotImplementedException();
        }

        public virtual IReadOnlyList<DutContainer> SelectRange(MeasurementRange range)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deliberately empty so callers can flush any model, including ones that buffer nothing.
        /// </summary>
        public virtual void Flush()
        {
        }
        
        public virtual void ExportData(string projectId, string testOrder, string destination)
        {
            throw new NotImplementedException();
        }

        public virtual void ExportData(string projectId, string testOrder, List<string> dutNames, string destination)
        {
            throw new NotImplementedException();
        }

        public virtual void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {
            throw new NotImplementedException();
        }

        public virtual TestContainerSpec GetContainerFromName(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null for a null or empty TestOrderID; otherwise returns the first container
        /// whose ProjectID and TestOrderID match exactly, case-sensitive, or null if none matches.
        /// </summary>
        public virtual TestContainer GetTestContainer(TestContainerSpec spec)
        {
            if (string.IsNullOrEmpty(spec.TestOrderID))
            {
                return null;
            }
            return TestContainerList.FirstOrDefault(x => x.ProjectID.Equals(spec.ProjectID) && x.TestOrderID.Equals(spec.TestOrderID));
        }

        public virtual string GetNameFromContainer(TestContainerSpec spec)
        {
            throw new NotImplementedException();
        }

        public virtual void GetFirstAndLastDateOfMeasurements(TestContainerSpec spec)
        {
            throw new NotImplementedException();
        }

        public virtual int GetNumberOfUniqueMeasurements(TestContainer container)
        {
            throw new NotImplementedException();
        }

        // Creates some generated measurements for testing
        public virtual long CreateDummyMeasurements(int numTestOrders, int numDuts, int numMeasurements, int numRecordsPerMeas, int delayInMs = 0)
        {
            // Generates test orders times DUTs containers, each with numMeasurements measurement
            // IDs and numRecordsPerMeas records of each, writing through the virtual methods.
            if (Direction == ModelDirection.READ)
            {
                throw new NotSupportedException("model is in read only mode");
            }

            var rand = new Random();
            // Round-robin source for opMode, selected by runtime modulo three.
            var stations = new string[] { "OM3.1", "OM3.2", "OM2.1" };
            var startDate = DateTime.Now;

            PerfWatch.Restart();

            #region create dummy tos
            for (var toCounter = 0; toCounter < numTestOrders; toCounter++)
            {
                // The format pads to at least three digits, so counter 7 gives "TEST007" and 1234
                // gives "TEST1234".
                var to = "TEST" + $"{toCounter:000.##}";

                for (var dutCounter = 0; dutCounter < numDuts; dutCounter++)
                {
                    var dut = "DUT" + $"{dutCounter:000.##}";

                    // create container
                    var cont = new TestContainerSpec()
                    {
                        ProjectID = "CONSOLE",
                        TestOrderID = to,
                        DutType = "Type1",
                        DutName = dut
                    };

                    var measurements = new List<Measurement>();
                    for (uint measCounter = 0; measCounter < numMeasurements; measCounter++)
                    {
                        // IDs start at 1000, so measCounter 0 gives 1000 and the name "Mes1000".
                        var measId = 1000u + measCounter;
                        var meas = $"Mes{measId:000.##}";

                        measurements.Add(new Measurement() { ID = measId, Name = meas });
                    }
                    cont.Measurements = measurements;

                    CreateTestContainer(cont);

                    for (uint recordCounter = 0; recordCounter < numRecordsPerMeas; recordCounter++)
                    {
                        for (uint measCounter = 0; measCounter < numMeasurements; measCounter++)
                        {
                            var timeDiff = DateTime.Now - startDate;
                            var measId = 1000u + measCounter;
                            var meas = $"Mes{measId:000.##}";
                            // measId / 2 is unsigned integer division, so ID 1001 adds 500. For ID
                            // 1000 early in a run the value is about 42 + [0,2) + 500 = 542 to
                            // 544; Seconds and Minutes are clock components (0 to 59), adding up
                            // to about 1.5 each.
                            var measValue = 42 + rand.NextDouble() * 2 + measId / 2 + timeDiff.Seconds / 40d + timeDiff.Minutes / 40d + timeDiff.Hours;
                            // Truncates measValue; for record 3 and value 542.7 this is 30 + 542 =
                            // 572, and opMode becomes stations[572 % 3] = "OM2.1".
                            var runtime = recordCounter * 10 + (uint)measValue;
                            // With 20 records the step is 4: records 0 to 3 get cycles 1 and later
                            // records get 4. Below 5 records the step is 0 and the guard keeps
                            // cycles at 1 without dividing by zero.
                            var cyclesStep = (uint)numRecordsPerMeas / 5;
                            
                            var r = new MeasurementRecordSet(
                                time: DateTime.Now,
                                measID: measId,
                                measName: meas,
                                measVal: measValue,
                                status: true,
                                limitMin: measValue - 5,
                                limitMax: measValue + 5,
                                unit: "Volt",
                                voltage: 12 + rand.NextDouble() * rand.NextDouble(),
                                temperature: 35 + rand.NextDouble() * 3 - rand.NextDouble() * 3,
                                humidity: rand.Next(20, 80),
                                runtime: recordCounter * 10 + (uint)measValue,
                                electricRuntime: recordCounter * 10 + (uint)measValue,
                                opMode: stations[runtime % stations.Length],
                                cycles: (cyclesStep > 0 && recordCounter / cyclesStep > 0 ? cyclesStep : 1u),
                                station: 1,
                                dynAttributes: new Dictionary<string, string> { { "TempMax", "31.2" }, { "TempMin", "11.2" } }
                            );

                            WriteMeasurement(cont, r);
                        }
                        // Runs once per record index, after all measurements of that index are
                        // written; the elapsed time returned includes these delays.
                        System.Threading.Thread.Sleep(delayInMs);
                    }
                }
            }
            #endregion
            PerfWatch.Stop();

            return PerfWatch.ElapsedMilliseconds;
        }

       
        // Clears any loaded Measurement from all TestContainers
        public virtual void Clear()
        {
            // Clears data on every DUT in every container but leaves the containers and DUTs in
            // the list.
            foreach (var to in TestContainerList)
            {
                foreach (var dut in to.Duts)
                {
                    dut.ClearData();
                }
            }
        }

        /// <summary>
        /// The base throws; subclasses that rebuild TestContainerList provide the work.
        /// </summary>
        protected virtual void RefreshObjectModel()
        {
            throw new NotImplementedException();
        }

        protected virtual void ClearMeasurementData(TestContainer container)
        {
            // A null container is ignored; otherwise each measurement of every DUT in this one
            // container is cleared, leaving the DUT and measurement objects in place.
            if (container != null)
            {
                foreach (var dut in container.Duts)
                {
                    foreach (var meas in dut.Measurements)
                    {
                        meas.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Event raised to track progress.
        /// </summary>
        /// <param name="totalItems">Total number of items.</param>
        /// <param name="processedItems">Number of items processed so far.</param>
        /// <param name="description">Description of items processed so far.</param>
        /// <param name="isMarquee">True if the progress is indeterminate</param>
        protected virtual void OnExportProgress(int totalItems, int processedItems, string description, bool isMarquee = false)
        {
            // The null-conditional call makes reporting a no-op when nobody subscribes; handlers
            // run on the caller's thread.
            ExportProgress?.Invoke(this, new ProgressEventArgs(totalItems, processedItems, description, isMarquee));
        }

        /// <summary>
        /// Event raised to track progress.
        /// </summary>
        /// <param name="totalItems">Total number of items.</param>
        /// <param name="processedItems">Number of items processed so far.</param>
        /// <param name="isMarquee">True if the progress is indeterminate</param>
        protected virtual void OnExportProgress(int totalItems, int processedItems, bool isMarquee = false)
        {
            // Same as the overload above with the description left null.
            ExportProgress?.Invoke(this, new ProgressEventArgs(totalItems, processedItems, description: null, isMarquee: isMarquee));
        }

        /// <summary>
        /// DataAggregationOptions.MaxSamples applies where the filter sets no
        /// MaxSamplesPerMeasurement of its own.
        /// </summary>
        protected static MeasurementFilter ApplyMaxSamples(MeasurementFilter filter, DataAggregationOptions options)
        {
            // Example: MaxSamples 500 with a null filter yields a new filter limited to 500; a
            // filter already set to 200 is returned untouched. A passed filter with no limit is
            // changed in place, not copied.
            if (options != null && options.MaxSamples > 0 && (filter == null || filter.MaxSamplesPerMeasurement == 0))
            {
                filter = filter ?? new MeasurementFilter();
                filter.MaxSamplesPerMeasurement = options.MaxSamples;
            }
            return filter;
        }

        /// <summary>
        /// A null filter or null DisplayNames returns a copy of all DUTs, while an empty
        /// DisplayNames list returns no DUTs; matching on DisplayName is exact.
        /// </summary>
        public virtual List<DutContainer> FilterDuts(TestContainer container, MeasurementFilter filter)
        {
            var duts = new List<DutContainer>();
            if (filter != null && filter.DisplayNames != null)
            {
                duts = container.Duts.Where(x => filter.DisplayNames.Contains(x.DisplayName)).ToList();
            }
            else
            {
                duts = container.Duts.ToList();
            }

            return duts;
        }

        public void Dispose()
        {
            // The nlog_debug logger lives in the shared SimpleFileLogger singleton, so disposing
            // any instance removes it for every user in the process.
            SimpleFileLogger.Instance.RemoveLogger("nlog_debug");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool HasNLogTarget(string targetName)
        {
            // Unnamed targets compare as the text "null"; with no targets the result stays false,
            // and the loop stops at the first match.
            var nlogTargetExists = false;
            foreach(var target in LogManager.Configuration.AllTargets)
            {
                nlogTargetExists = ((target.Name == null) ? "null" : target.Name) == targetName;
                if (nlogTargetExists)
                {
                    break;
                }
            }
            return nlogTargetExists;
        }

        /// <summary>
        /// Hook for subclasses: disposing is true when called from Dispose and false from the
        /// finalizer, where managed objects must not be touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        ~MesDatBase()
        {
            // Unlike Dispose, this path does not remove the nlog_debug logger.
            Dispose(false);
        }
    }

    /// <summary>
    /// Used to track progress. Value of 'description' is optional.
    /// </summary>
    public class ProgressEventArgs: EventArgs
    {
        /// <summary>
        /// All four values are fixed here; the properties have private setters so handlers cannot
        /// change them.
        /// </summary>
        public ProgressEventArgs(int totalItems, int processedItems, string description, bool isMarquee)
        {
            TotalItems = totalItems;
            ProcessedItems = processedItems;
            Description = description;
            IsMarquee = isMarquee;
        }

        /// <summary>
        /// Gets the total count of items to be processed.
        /// </summary>
        public int TotalItems { get; private set; }

        /// <summary>
        /// Gets the number of items processed so far.
        /// </summary>
        public int ProcessedItems { get; private set; }

        /// <summary>
        /// Gets the description of items processed so far.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets a value indicating whether progress is indeterminate.
        /// </summary>
        public bool IsMarquee { get; private set; }
    }
}
