/*
 * Stores and reads measurement data as semicolon-delimited CSV files. Writing goes through
 * CsvHelper into an in-memory buffer, and each formatted line is handed to an NLog logger with the
 * target directory and file name attached as event properties. Initialize must run in a write mode
 * before CreateTestContainer, and CreateTestContainer before WriteMeasurement, because they set up
 * the writer, the stored header and the logger in that order. Reading scans the location for CSV
 * files, turns each file name back into a container spec, builds containers, DUTs and their
 * measurement IDs, and keeps every parsed file in a cache keyed by path. Queries filter the cached
 * records by measurement ID, time window and sample count, and export writes one file per DUT and
 * measurement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.RegularExpressions;
using NLog;
using NLog.Config;
using NLog.Fluent;
using NLog.Layouts;
using NLog.Targets;
using CsvHelper;
using CsvHelper.Configuration;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    public class MesDatCsvModel : MesDatBase
    {
        public MesDatCsvModel()
        {
            // The cache maps a full file path to its parsed records; within this class only Clear
            // empties it, so a file changed on disk after its first read is still served from
            // memory.
            csvFileCache = new Dictionary<string, IList<MeasurementRecordSet>>();
        }
        public override void Initialize(string location, ModelDirection direction)
        {
            var perf = new Stopwatch();
            perf.Restart();
            // The base call comes first; everything below reads Location and the other inherited
            // settings only after it has run.
            base.Initialize(location, direction);

            if (direction == ModelDirection.WRITE || direction == ModelDirection.BOTH)
            {
                // Writing is refused up front without the named NLog target, because every
                // measurement line is delivered through that logger rather than written to a file
                // by this class.
                if (!HasNLogTarget(LOGGER_TARGET))
                {
                    throw new Exception("No valid CSV NLog target found. You need a proper NLog target to write LTT CSV measurement data.");
                }
                if (!Directory.Exists(Location))
                {
                    Directory.CreateDirectory(Location);
                }
                // The directory is checked again after the creation attempt; if it still does not
                // exist, a MesDatException with the invalid-directory message is thrown.
                if (!Directory.Exists(Location))
                {
                    throw new ObjectModel.MesDatException(ErrorMessages[ObjectModel.ErrorMessageIds.MSG_INVALID_DIRECTORY]);
                }
                // The writer targets a StringWriter over currentRecord, so every record it writes
                // lands in that shared buffer; WriteMeasurement clears the buffer and reads the
                // line back from it.
                csvWriter = new CsvWriter(new StringWriter(currentRecord), GetCsvConfiguration());
                csvWriter.Context.RegisterClassMap(new MeasDatCsvMapping(DynMeasAttributeNames, DELIMITER, DecimalSeparator, FractSecondSeparator));
                // Writing the header here also stores it in the NLog configuration variable
                // "Header", which CheckHeader and WriteMeasurement read later.
                WriteHeader(csvWriter);
            }
            if (direction == ModelDirection.READ || direction == ModelDirection.BOTH)
            {
                // In READ or BOTH mode the container tree is rebuilt from the files found under
                // Location.
                RefreshObjectModel();
            }
            perf.Stop();
            Logger.Info("CSV Model initialization done: {0} ms", perf.ElapsedMilliseconds);
        }
        public override void CreateTestContainer(TestContainerSpec spec, bool deleteExisting = false)
        {
            // Any direction other than READ is accepted, so BOTH can also create containers.
            if (Direction == ModelDirection.READ)
            {
                throw new NotSupportedException("model is in read only mode");
            }
            var perf = new Stopwatch();
            perf.Restart();
            // The resolved name may contain subdirectories; combined with Location, it is split
            // into the directory that receives the files and the file name reported with each log
            // event.
            var testContainerName = GetNameFromContainer(spec);
            var filePath = Path.Combine(Location, testContainerName);
            containerFile = Path.GetFileName(filePath);
            containerPath = Path.GetDirectoryName(filePath);
            if (Directory.Exists(containerPath))
            {
                // With deleteExisting, the whole directory tree is removed and recreated empty,
                // including any other files in it; otherwise an existing directory is kept as it
                // is.
                if (deleteExisting)
                {
                    Directory.Delete(containerPath, true);
                    Directory.CreateDirectory(containerPath);
                }
            }
            else
            {
                Directory.CreateDirectory(containerPath);
            }
            csvLoggerName = LOGGER_TARGET;
            // The logger is obtained under the same name as the target checked in Initialize;
            // WriteMeasurement uses it, so no measurement can be written before this method has
            // run.
            csvLogger = LogManager.GetLogger(csvLoggerName);
            
            perf.Stop();
            Logger.Info("CreateTestContainer: {0} -> {1} finished in {2} ms", spec, testContainerName, perf.ElapsedMilliseconds);

            // CSV files already in the directory whose first line differs from the current header
            // are renamed to .back files by RenameOldFiles.
            RenameOldFiles(containerPath);
        }
        /// <summary>
        /// Parses a file path back into a container spec by matching the tokens of the file name
        /// against the positions of the configured DataLogFilePattern; the spec keeps the original
        /// path so the file can be found again.
        /// </summary>
        public override TestContainerSpec GetContainerFromName(string name)
        {
            TestContainerSpec spec = new TestContainerSpec();
            spec.OriginalContainerName = name;
            
            var pattern = Path.GetFileName(GlobalConfig.MainConfig.Paths.DataLogFilePattern);
            var sep = GlobalConfig.MainConfig.Paths.PathItemSeparator;
            
            // remove extension
            var baseName = Path.GetFileNameWithoutExtension(name);
            // remove numeric prefix XXXX_ if there are more than one files
            var numFiles = new DirectoryInfo(Path.GetDirectoryName(name)).GetFiles().Count();
            // The prefix is only stripped when the file's directory holds more than one file. The
            // regex removes exactly four digits and one underscore when the next character is not
            // another underscore: "0003_P1_O7" becomes "P1_O7", while "0003__x" stays unchanged.
            if (numFiles > 1)
            {
                baseName = Regex.Replace(baseName, @"^\d{4}[_]{1}(?!_)", "");
            }

            // A name without the separator cannot be matched to the pattern. The whole base name,
            // minus a trailing "_meas", becomes both test order ID and DUT name, and the spec is
            // marked as fallback so GetNameFromContainer returns the original path.
            if (!baseName.Contains(sep))
            {
                // we don't have a pattern-like file name --> fallback
                // -> we did not write data and we only have a bare file name
                baseName = Regex.Replace(baseName, "_meas$", "");
                spec.TestOrderID = baseName;
                spec.DutName = baseName;
                spec.IsFallback = true;
                return spec;
            }

            var tokens = baseName.Split(new[] { sep }, StringSplitOptions.None);
            if (tokens.Length == 0) { return null; }
            var tokenOffset = 0;
            var numTokens = VarRes.GetNumberOfTokens(pattern);
            // When the name has fewer tokens than the pattern, the tokens are aligned to the end
            // of the pattern. With a four-token pattern and three tokens, tokenOffset is 1, so
            // tokens[0] is looked up at pattern position 1.
            if (tokens.Length < numTokens)
                tokenOffset = numTokens - tokens.Length;

            for (int i = 0; i < tokens.Length; i++)
            {
                // The variable type at each position decides which spec field gets the token;
                // tokens at positions of any other type are ignored, and a field with no matching
                // token stays unset.
                var vt = VarRes.GetVariableType(tokenOffset + i, pattern);
                if (vt is VariableTypePid) { spec.ProjectID = tokens[i]; } 
                else if (vt is VariableTypeOid) { spec.TestOrderID = tokens[i]; } 
                else if (vt is VariableTypeDutType) { spec.DutType = tokens[i]; } 
                else if (vt is VariableTypeDut) { spec.DutName = tokens[i]; }
            }
            return spec;
        }

        /// <summary>
        /// Builds a container's file name, possibly with subdirectories, from the configured
        /// pattern; callers combine it with Location.
        /// </summary>
        public override string GetNameFromContainer(TestContainerSpec spec)
        {
            if (spec.IsFallback)
            {
                // we don't have a proper name, i.e. we don't have a pattern: return orig. filename
                return spec.OriginalContainerName;
            }
                       
            var data = new VariableResolverData()
            {
                ProjectID = spec.ProjectID,
                TestOrderID = spec.TestOrderID,
                DutType = spec.DutType,
                DutName = spec.DutName
            };
            return VarRes.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogFilePattern, data);
        }

        /// <summary>
        /// Sets MinDate and MaxDate of every DUT in the container that matches both test order ID
        /// and project ID; with no match nothing changes. The earliest date is the first record of
        /// the oldest-written file and the latest is the last record of the newest-written file, so
        /// records are expected in time order.
        /// </summary>
        public override void GetFirstAndLastDateOfMeasurements(TestContainerSpec spec)
        {
            var container = TestContainerList.Where(x => string.Equals(x.TestOrderID, spec.TestOrderID) && string.Equals(spec.ProjectID, x.ProjectID)).FirstOrDefault();
            if (container == null) { return; }
            foreach (var testobject in container.Duts)
            {              

                var fileList = GetAllCsvFilesForDut(testobject);
                if (fileList.Count > 0)
                {
                    // Both reads go through the cache, so each file is parsed at most once.
                    var list = ReadCsvFileCached(fileList.First().FullName, testobject);
                    if (list.Count > 0)
                        testobject.MinDate = list.First().TimeStamp;

                    list = ReadCsvFileCached(fileList.Last().FullName, testobject);
                    if (list.Count > 0)
                        testobject.MaxDate = list.Last().TimeStamp;
                }
            }
        }

        /// <summary>
        /// Makes later WriteMeasurement calls report this file name instead of the container file,
        /// until ResetOverwriteContainerName sets it back to empty.
        /// </summary>
        public void SetOverwriteContainerName(string name)
        {
            overwriteContainerFile = name;
        }
        public void ResetOverwriteContainerName()
        {
            overwriteContainerFile = "";
        }

        public override void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            // The lock serialises use of the shared buffer and writer; without it, two threads
            // could interleave their text in currentRecord.
            lock (lockObject)
            {
                currentRecord.Clear();
                csvWriter.WriteRecord(record);
                csvWriter.NextRecord();
                // The message is taken from the buffer before any header rewrite below. TrimEnd
                // drops the line break that NextRecord appended.
                var log = new LogEventInfo(LogLevel.Debug, csvLoggerName, currentRecord.ToString().TrimEnd());
                log.Properties["MeasDir"] = containerPath;
                log.Properties["MeasFile"] = string.IsNullOrEmpty(overwriteContainerFile) ? containerFile : overwriteContainerFile;
                // some task / transaction has lost the CSV header: we have to remember and add it here
                if (!LogManager.Configuration.Variables.ContainsKey("Header"))
                {
                    // If the Header variable has vanished from the NLog configuration, writing the
                    // header again through csvWriter restores it, because WriteHeader stores it
                    // whenever it is given this.csvWriter. The buffer is cleared first so only the
                    // header is stored.
                    currentRecord.Clear();
                    WriteHeader(csvWriter);
                }
                // An empty stored header stops the write with an exception before the line is
                // logged.
                if (String.IsNullOrEmpty(LogManager.Configuration.Variables["Header"].Text))
                {
                    throw new Exception("CsvWriter: empty header!");
                }
                    
                // The event goes out at Debug level under csvLoggerName, carrying MeasDir and
                // MeasFile.
                csvLogger.Log(log);
            }
        }

        /// <summary>
        /// Fills the CurrentQuery of each selected DUT with its measurements and their records, and
        /// returns those DUTs; a null container gives an empty list.
        /// </summary>
        public override IReadOnlyList<DutContainer> ReadMeasurements(TestContainer container, MeasurementFilter filter = null, DataAggregationOptions options = null)
        {          
            if (container == null) { return new List<DutContainer>(); }

            filter = ApplyMaxSamples(filter, options);
            IReadOnlyList<DutContainer> duts = FilterDuts(container, filter);

            PerformanceValue = 0.0;
            PerfWatch.Restart();
            totalItems = 0;
            readProgress = 0;
            // A first pass lists the files of every DUT, so the progress total is the number of
            // files to read. The map is keyed by DisplayName, so two DUTs with the same
            // DisplayName make Add throw.
            var fileMap = new Dictionary<string, List<FileInfo>>();
            foreach (var dut in duts)
            {
                var csvFiles = GetAllCsvFilesForDut(dut);
                totalItems += csvFiles.Count;
                fileMap.Add(dut.DisplayName, csvFiles);
            }
            OnExportProgress(totalItems, readProgress, "Reading data ...", true);
            foreach (var dut in duts)
            {
                dut.ClearData();
                List<Measurement> tmpMeas = null;
                // Without a MeasIDs filter, every known measurement of the DUT is queried.
                if (filter != null && filter.MeasIDs != null)
                {
                    tmpMeas = dut.Measurements.Where(x => 
                                                filter.MeasIDs.Contains(x.ID)).ToList();
                }
                else
                {
                    tmpMeas = dut.Measurements.ToList();
                }
                // All records of the DUT across its files are read once and then split per
                // measurement below.
                IList<MeasurementRecordSet> allRecords = ReadSingleDut(dut, fileMap[dut.DisplayName], filter);
                foreach (var meas in tmpMeas)
                {
                    var tmp_filtered = allRecords.Where(x => x.MeasID == meas.ID).ToList();
                    // With a sample limit, only the newest samples are kept. With ten matching
                    // records and a limit of three, Reverse, Take(3) and Reverse leave records
                    // eight to ten in their original order, and DataIsTrimmed becomes true.
                    if (filter != null && filter.MaxSamplesPerMeasurement > 0)
                    {
                        var tmp = tmp_filtered.Where(x => x.MeasID == meas.ID).Reverse().Take(filter.MaxSamplesPerMeasurement).Reverse().ToList();
                        meas.DataIsTrimmed = (tmp.Count < tmp_filtered.Count);
                        meas.OriginalValues = tmp;
                    }
                    else
                    {
                        meas.DataIsTrimmed = false;
                        meas.OriginalValues = tmp_filtered;
                    }
                    meas.CurrentFilter = filter;
                    meas.AggregationOptions = options;
                    dut.CurrentQuery.Add(meas);
                    // RequestStop ends both loops early and leaves later DUTs unprocessed; the
                    // flag is reset after the loops so the next call starts normally.
                    if (RequestStop)
                    {
                        break;
                    }
                }
                if (RequestStop)
                {
                    break;
                }
            }

            PerfWatch.Stop();
            PerformanceValue = PerfWatch.ElapsedMilliseconds;
            RequestStop = false;
            OnExportProgress(totalItems, totalItems, "Done", true);
            return duts;
        }

        /// <summary>
        /// Waits up to 1000 ms for NLog to write out queued log events, including measurement
        /// lines.
        /// </summary>
        public override void Flush()
        {
            LogManager.Flush(1000);
        }
        /// <summary>
        /// Writes each measurement in every DUT's current query to its own CSV file; progress
        /// counts single records across all DUTs.
        /// </summary>
        public override void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {

            int totalItems = duts.Select(x => x.CurrentQuery.Select(y => y.Count).Sum()).Sum();

            int cnt = 0;
            OnExportProgress(totalItems, 0, "Writing data ...", false);
            foreach (var dut in duts)
            {
                if (dut.CurrentQueryHasData)
                {
                    foreach (var meas in dut.CurrentQuery)
                    {
                        // A stop request ends the export at once and resets the flag; files
                        // already written remain.
                        if (RequestStop)
                        {
                            RequestStop = false;
                            return;
                        }
                        else
                        {
                            try
                            {
                                // Each measurement opens a new writer in CreateExportContainer.
                                // The finally disposes it even when a record fails, so the file is
                                // closed before the next measurement starts.
                                CreateExportContainer(dut.ContainerSpec, meas.Name);
                                foreach (var item in meas.Values)
                                {
                                    csvExportWriter.WriteRecord(item);
                                    csvExportWriter.NextRecord();
                                    OnExportProgress(totalItems, ++cnt, false);
                                }
                            }
                            finally
                            {
                                csvExportWriter.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides the base state, the file cache is emptied, so the next read parses files from
        /// disk again.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            csvFileCache.Clear();
        }
        /// <summary>
        /// Rebuilds TestContainerList from every CSV file up to five directory levels below
        /// Location. Files are grouped into containers by spec and into DUTs by name and type, and
        /// each file's measurement IDs are added to its DUT. Reading the files here also fills the
        /// cache used by later queries.
        /// </summary>
        protected override void RefreshObjectModel()
        {
            TestContainerList.Clear();
            Logger.Info("RefreshObjectModel: location = {0}", Location);
            var csvFiles = ScanForCsvFiles(Location, 5);
            Logger.Debug("RefreshObjectModel: reading " + csvFiles.Count + " files ...");
            var watch = new Stopwatch();
            watch.Start();
            foreach (var item in csvFiles)
            {
                var spec = GetContainerFromName(item);
                var strings = spec.ToString().Split(',').Select(x => "\t" + x);
                var str = "\n" + string.Join("\n", strings);
                Logger.Debug("RefreshObjectModel: " + System.IO.Path.GetFileName(item) + " -> " + str);
                // Files whose spec lacks a test order ID or a DUT name are skipped.
                if (spec != null && !string.IsNullOrEmpty(spec.TestOrderID) && !string.IsNullOrEmpty(spec.DutName))
                {
                    // An existing container for the spec is reused; a new container gets the DUT
                    // of this file as its first one.
                    var container = GetTestContainer(spec);
                    if (container == null)
                    {
                        // Create a new testContainer
                        container = new TestContainer(spec);
                        var dut = container.AddDut(spec);
                        GetUniqueMeasurementsForDut(item, dut);
                        TestContainerList.Add(container);
                    }
                    else
                    {
                        // update measurements for existing dut or add a new DutContainer
                        var dut = container.Duts.FirstOrDefault(x => x.Name.Equals(spec.DutName) && x.Type.Equals(spec.DutType));
                        if (dut == null)
                        {
                            // that DUT is not contained yet: add a new one
                            dut = container.AddDut(spec);
                        }
                        GetUniqueMeasurementsForDut(item, dut);
                    }
                }
            }
            watch.Stop();
            Logger.Debug("RefreshObjectModel: reading " + csvFiles.Count + " files took " + watch.ElapsedMilliseconds + " ms");
            var numRecords = csvFileCache.SelectMany(x => x.Value).Count();
            Logger.Debug("RefreshObjectModel: total num records in cache: " + numRecords);
            if (TestContainerList.Count > 0 && TestContainerList[0].Duts.Count > 0)
            {
                var numMeas = TestContainerList[0].Duts[0].Measurements.Count;
                Logger.Debug("RefreshObjectModel: ~ num of distinct measurements per DUT: " + numMeas);
            }
        }
        /// <summary>
        /// Concatenates the records of all given files in list order. It keeps only the wanted
        /// measurement IDs and, whenever a filter is given, only time stamps from FromTime to
        /// ToTime with both ends included. Progress advances by one per file.
        /// </summary>
        IList<MeasurementRecordSet> ReadSingleDut(DutContainer dut, List<FileInfo> fileList, MeasurementFilter filter)
        {
            var result = new List<MeasurementRecordSet>();
            foreach (var file in fileList)
            {
                var singleResults = ReadCsvFileCached(file.FullName, dut);
                IList<MeasurementRecordSet> filtered = singleResults;
                if (filter != null && filter.MeasIDs != null)
                {
                    filtered = singleResults.Where(x => filter.MeasIDs.Contains(x.MeasID)).ToList();
                }
                if (filter != null)
                {
                    filtered = filtered.Where(x => x.TimeStamp >= filter.FromTime && x.TimeStamp <= filter.ToTime).ToList();
                }

                result.AddRange(filtered);
                OnExportProgress(totalItems, ++readProgress, file.Name, true);
            }
            return result;
        }
        /// <summary>
        /// Adds a Measurement for each measurement ID in the file not yet known to the DUT. The
        /// name comes from the first record seen with that ID; later names for the same ID are
        /// ignored.
        /// </summary>
        void GetUniqueMeasurementsForDut(string filePath, DutContainer dut)
        {
            var list = ReadCsvFileCached(filePath, dut);
            foreach (var item in list)
            {
                // Add only unique measurements
                var measIds = dut.Measurements.Select(x => x.ID);
                if (!measIds.Contains(item.MeasID))
                {
                    var meas = new Measurement() { ID = item.MeasID, Name = item.MeasName };
                    dut.Measurements.Add(meas);
                }
            }
        }
        /// <summary>
        /// Returns every *.csv file in the directory of the DUT's file, oldest last write first,
        /// not only files whose name matches the DUT; an empty path gives null.
        /// </summary>
        List<FileInfo> GetAllCsvFilesForDut(DutContainer dut)
        {
            var filePath = GetPathToCsvFile(dut.ContainerSpec);
            if (string.IsNullOrEmpty(filePath)) { return null; }

            var dirName = Path.GetDirectoryName(filePath);
            var allFiles = new DirectoryInfo(dirName).GetFiles("*.csv").OrderBy(f => f.LastWriteTime);
            return allFiles.Where(x => x.Extension != ".back").ToList();
        }
        /// <summary>
        /// The cache is keyed by the exact path string, so one file reached through two spellings
        /// of its path is parsed twice. A file that failed to parse is cached as its empty result.
        /// </summary>
        IList<MeasurementRecordSet> ReadCsvFileCached(string filePath, DutContainer dut)
        {
            csvFileCache.TryGetValue(filePath, out var list);
            if (list == null)
            {
                list = ReadCsvFile(filePath, dut);
                
                Logger.Debug("Add '" + Path.GetFileName(filePath) + "' to cache");
                csvFileCache.Add(filePath, list);
            }
            else
            {
                Logger.Debug("Read cached data from '" + Path.GetFileName(filePath) + "'");
            }
            
            return list;
        }
        /// <summary>
        /// A parse failure is logged and added as a row to InitSummary with the DUT's IDs, and an
        /// empty list is returned instead. ReadCsvFileCached caches that empty list, so the file is
        /// not read again until Clear.
        /// </summary>
        IList<MeasurementRecordSet> ReadCsvFile(string filePath, DutContainer dut)
        {
            try
            {
                return ReadCsvFileWithManualMapping(filePath);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not parse file " + Path.GetFileName(filePath));
                Logger.Error(ex);
                var tableRow = InitSummary.NewRow();
                tableRow["Project ID"] = dut.ContainerSpec.ProjectID;
                tableRow["Test Order ID"] = dut.ContainerSpec.TestOrderID;
                tableRow["DUT"] = dut.ContainerSpec.DutName;
                tableRow["Reason"] = "read error (see log for details)";
                InitSummary.Rows.Add(tableRow);
                return new List<MeasurementRecordSet>();
            }
        }
        /// <summary>
        /// Reads the whole file into memory and picks a parser from the header. If the column names
        /// equal the ColumnNames enum names in the same order, the fixed-position parser is used;
        /// otherwise the name-based one, which also keeps extra columns, is used.
        /// </summary>
        List<MeasurementRecordSet> ReadCsvFileWithManualMapping(string filePath)
        {
            fileReadStopwatch.Restart();
            var content = File.ReadAllLines(filePath);
            fileReadStopwatch.Stop();
            Logger.Info("Reading file '" + Path.GetFileName(filePath) + "' took " + fileReadStopwatch.ElapsedMilliseconds + " ms");
            
            fileReadStopwatch.Restart();
            var colNames = GetColumnNames(content);
            List<MeasurementRecordSet> result;
            if (_defaultColumns.SequenceEqual(colNames))
            {
                result = CreateMeasurementRecordsDefault(content, GetReadNumberFormat());
            }
            else
            {
                result = CreateMeasurementRecordsDynamic(colNames, content, GetReadNumberFormat());
            }
            fileReadStopwatch.Stop();
            Logger.Info("Mapping file '" + Path.GetFileName(filePath) + "' took " + fileReadStopwatch.ElapsedMilliseconds + " ms");
            return result;
        }
        /// <summary>
        /// Parses the file through CsvHelper with the class map and no dynamic attribute names,
        /// reading and mapping in one pass.
        /// </summary>
        List<MeasurementRecordSet> ReadCsvFileWithCsvHelper(string filePath)
        {
            fileReadStopwatch.Restart();
            List<MeasurementRecordSet> result;
            using (var reader = new StreamReader(filePath))
            {
                using (var csvReader = new CsvReader(reader, GetCsvConfiguration()))
                {
                    csvReader.Context.RegisterClassMap(new MeasDatCsvMapping(null, DELIMITER, DecimalSeparator, FractSecondSeparator));
                    result = csvReader.GetRecords<MeasurementRecordSet>().ToList();
                }
            }
            fileReadStopwatch.Stop();
            Logger.Info("Reading & Mapping file '" + Path.GetFileName(filePath) + "' took " + fileReadStopwatch.ElapsedMilliseconds + " ms");
            return result;
        }

        
        /// <summary>
        /// Only the first line is used, and it is split on ';' without handling quotes. An empty
        /// file gives an empty list, which goes to the dynamic parser and yields no records.
        /// </summary>
        static List<string> GetColumnNames(string[] fileContent)
        {
            if (fileContent.Count() == 0)
            {
                return new List<string>();
            }
            return fileContent[0].Split(';').ToList();
        }
        /// <summary>
        /// Returns the position in columnNames of each enum name found there, in enum order; names
        /// missing from the header are left out, so the array can be shorter than the enum.
        /// </summary>
        static int[] GetColumnIndexPositions(List<string> columnNames)
        {
            List<int> indices = new List<int>();
            foreach (ColumnNames item in Enum.GetValues(typeof(ColumnNames)))
            {
                var name = item.ToString();
                if (columnNames.Contains(name))
                {
                    indices.Add(columnNames.IndexOf(name));
                }
            }
            return indices.ToArray();
        }
        #region create records methods
        static List<MeasurementRecordSet> CreateMeasurementRecordsDynamic(List<string> colNames, string[] lines, NumberFormatInfo format)
        {
            var records = new List<MeasurementRecordSet>();
            for (int i = 1; i < lines.Count(); i++)
            {
                var defAttr = new Dictionary<string, string>();
                var dynAttr = new Dictionary<string, string>();
                var tokens = lines[i].Split(';');
                if (tokens.Length >= colNames.Count)
                {
                    for (int j = 0; j < tokens.Length; j++)
                    {
                        if (j < colNames.Count)
                        {
                            var value = tokens[j];
                            if (_defaultColumns.Contains(colNames[j]))
                            {
                                defAttr.Add(colNames[j], value);
                            }
                            else
                            {
                                dynAttr.Add(colNames[j], value);
                            }
                        }
                    }
                    records.Add(new MeasurementRecordSet(defAttr, dynAttr, format));
                }
            }
            return records;
        }
        /// <summary>
        /// Parses rows by fixed position and expects the header to equal _defaultColumns; rows with
        /// fewer fields are skipped, and any parse error throws and is handled by ReadCsvFile.
        /// </summary>
        static List<MeasurementRecordSet> CreateMeasurementRecordsDefault(string[] lines, NumberFormatInfo format)
        {
            var records = new List<MeasurementRecordSet>();
            for (int i = 1; i < lines.Count(); i++)
            {
                var tokens = lines[i].Split(';');
                if (tokens.Length >= _defaultColumns.Count)
                {
                    // Time stamps are accepted in day-first 24-hour form or month-first 12-hour
                    // form with AM/PM, each with a comma or a dot before the milliseconds.
                    var time = DateTime.ParseExact(tokens[0], new string[] {"dd.MM.yyyy HH:mm:ss,fff", 
                        "dd.MM.yyyy HH:mm:ss.fff",
                        "MM/dd/yyyy hh:mm:ss,fff tt", 
                        "MM/dd/yyyy hh:mm:ss.fff tt" }, 
                        CultureInfo.InvariantCulture, DateTimeStyles.None);

                    // Field 4 is true only for exactly "P". Floating-point fields use the read
                    // number format, and the last four integer fields use the invariant culture,
                    // while field 1 is parsed with the current culture.
                    records.Add(new MeasurementRecordSet(
                        time,
                        uint.Parse(tokens[1]),
                        tokens[2],
                        double.Parse(tokens[3], format),
                        tokens[4] == "P" ? true : false,
                        double.Parse(tokens[5], format),
                        double.Parse(tokens[6], format),
                        tokens[7],
                        double.Parse(tokens[8], format),
                        double.Parse(tokens[9], format),
                        double.Parse(tokens[10], format),
                        uint.Parse(tokens[11], CultureInfo.InvariantCulture),
                        uint.Parse(tokens[12], CultureInfo.InvariantCulture),
                        tokens[13],
                        uint.Parse(tokens[14], CultureInfo.InvariantCulture),
                        uint.Parse(tokens[15], CultureInfo.InvariantCulture),
                        null));
                }
            }
            return records;
        }
        #endregion
        /// <summary>
        /// Collects the *.csv files of path and, while depth is above zero, of its subdirectories
        /// recursively; a depth of 5 from Location reaches five nested levels. A drive root returns
        /// nothing, so a root location is never scanned.
        /// </summary>
        IList<string> ScanForCsvFiles(string path, int depth)
        {
            var root = Path.GetPathRoot(path);
            if (path.Equals(root)) { return new List<string>(); }

            var retVal = Directory.EnumerateFiles(path, "*.csv").ToList(); // enum lazily idx by idx, ToList is needed to consume it
            if (depth > 0)
            {
                foreach (string d in Directory.EnumerateDirectories(path))
                {
                    retVal.AddRange(ScanForCsvFiles(d, depth - 1));
                }
            }
            return retVal;
        }
        /// <summary>
        /// A spec parsed from a scanned file carries its full path in OriginalContainerName, which
        /// is used directly; otherwise the path is rebuilt from the pattern under Location.
        /// </summary>
        string GetPathToCsvFile(TestContainerSpec spec)
        {
            string filePath = null;           
            if (!string.IsNullOrEmpty(spec.OriginalContainerName))
            {
                filePath = spec.OriginalContainerName;
            }
            else
            {
                var testContainerName = GetNameFromContainer(spec);
                filePath = Path.Combine(Location, testContainerName);
            }
            return filePath;
        }
        /// <summary>
        /// Opens csvExportWriter on a fresh file named after the container file plus the separator
        /// and the measurement name. For example, "P1_O7_D1.csv" with separator "_" and measurement
        /// "Temp" becomes "P1_O7_D1_Temp.csv". An existing file of that name is deleted first, and
        /// the header is written at once.
        /// </summary>
        void CreateExportContainer(TestContainerSpec spec, string measurementName)
        {
            var testContainerName = GetNameFromContainer(spec);
            Logger.Info("CreateExportContainer: " + spec + " -> " + testContainerName);
            var filePath = Path.Combine(Location, testContainerName);
            var exportFile = Path.GetFileName(filePath);
            var exportPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(exportPath))
            {
                Directory.CreateDirectory(exportPath);
            }
            var name = Path.GetFileNameWithoutExtension(exportFile);
            var ext = Path.GetExtension(exportFile);
            var newName = name + GlobalConfig.MainConfig.Paths.PathItemSeparator + measurementName + ext;
            var newFilePath = Path.Combine(exportPath, newName);
            if (File.Exists(newFilePath)) { File.Delete(newFilePath); }
            csvExportWriter = new CsvWriter(new StreamWriter(newFilePath, true), GetCsvConfiguration());            
            csvExportWriter.Context.RegisterClassMap(new MeasDatCsvMapping(DynMeasAttributeNames, DELIMITER, DecimalSeparator, FractSecondSeparator));
            WriteHeader(csvExportWriter);
        }
        /// <summary>
        /// Builds the header from the ColumnNames enum names followed by DynMeasAttributeNames, by
        /// handing CsvHelper an ExpandoObject whose keys are the column names. A name present in
        /// both lists makes the dictionary Add throw.
        /// </summary>
        void WriteHeader(CsvWriter csvWriter)
        {
            dynamic headerObject = new ExpandoObject();
            var dictionary = (headerObject as IDictionary<string, object>);
            foreach (var propName in Enum.GetNames(typeof(ColumnNames)).ToList())
            {
                dictionary.Add(propName, "");
            } 
            if (DynMeasAttributeNames != null)
            {
                foreach (var propName in DynMeasAttributeNames)
                {
                    dictionary.Add(propName, "");
                }
            }
            csvWriter.WriteDynamicHeader(headerObject);
            csvWriter.NextRecord();
            // Only the main writer's header, read back from currentRecord, is stored in the NLog
            // "Header" variable; export writers write to their own files and leave it unchanged.
            if (csvWriter == this.csvWriter)
            {
                LogManager.Configuration.Variables["Header"] = currentRecord.ToString().TrimEnd();
            }
        }
        /// <summary>
        /// Renames every CSV file in the directory whose first line does not match the stored
        /// header, all with the same time suffix; matching or empty files stay.
        /// </summary>
        void RenameOldFiles(string directory)
        {
            if (!Directory.Exists(directory)) { return; }

            var files = Directory.GetFiles(directory, "*.csv");
            var outDated = new List<string>();
            foreach (var file in files)
            {
                var equal = CheckHeader(file);
                if (!equal)
                {
                    outDated.Add(file);
                }
            }

            BackupFiles(outDated);
        }
        bool CheckHeader(string filePath)
        {
            string firstLine = "";
            // FileShare.ReadWrite lets the first line be read while another writer still has the
            // file open.
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var fileReader = new StreamReader(stream, Encoding.Default))
                {
                    firstLine = fileReader.ReadLine();
                }
            }
            if (string.IsNullOrEmpty(firstLine))
            {
                // empty file
                return true;
            }
            var currHeader = LogManager.Configuration.Variables["Header"];
            // The comparison is exact, so any difference in case, spacing or column order counts
            // as a changed header.
            var res = currHeader.Text.Equals(firstLine);
            if (!res)
            {
                Logger.Error(string.Format("CSV header changed! Expected '{0}' | Actual '{1}'", currHeader, firstLine));
            }
            return res;
        }
        void BackupFiles(List<string> files)
        {
            // One suffix is computed for the whole batch; data.csv becomes
            // data__yyyyMMdd__HHmmss.csv.back with the current local date and time filled in.
            string suffix = "__" + DateTime.Now.ToString("yyyyMMdd") + "__" + DateTime.Now.ToString("HHmmss");
            foreach (var file in files)
            {
                File.Move(file, file.Replace(".csv", suffix + ".csv.back"));
            }
        }
        /// <summary>
        /// Numbers are read with the DecimalSeparator they were written with (see DoubleConverter).
        /// </summary>
        NumberFormatInfo GetReadNumberFormat()
        {
            // The clone is needed because the invariant culture's NumberFormatInfo is read-only.
            // With DecimalSeparator ",", the text "3,25" parses as 3.25.
            var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            format.NumberDecimalSeparator = DecimalSeparator;
            return format;
        }
        /// <summary>
        /// Every CsvHelper reader and writer here uses the invariant culture, the ';' delimiter, a
        /// header record and no quoting, which matches the plain Split(';') of the manual parsers.
        /// </summary>
        CsvConfiguration GetCsvConfiguration()
        {
            return new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                Delimiter = DELIMITER,
                ShouldQuote = (args) => false
            };
        }

        /// <summary>
        /// Holds the column names in enum declaration order; the fixed-position parser relies on
        /// this order matching the file header exactly.
        /// </summary>
        static List<string> _defaultColumns = Enum.GetNames(typeof(ColumnNames)).ToList();
        
        // files in memory because we will read the same files over and over again and csv files are locked while we read them
        Dictionary<string, IList<MeasurementRecordSet>> csvFileCache { get; set; }
        /// <summary>
        /// Guards currentRecord and csvWriter in WriteMeasurement.
        /// </summary>
        object lockObject = new object();

        string containerPath = "";
        string containerFile = "";
        /// <summary>
        /// An empty value means log events name containerFile as their file.
        /// </summary>
        string overwriteContainerFile = "";
        string csvLoggerName = LOGGER_TARGET;
        
        Stopwatch fileReadStopwatch = new Stopwatch();
        /// <summary>
        /// Receives the output of csvWriter: the header during WriteHeader and one record per
        /// WriteMeasurement call.
        /// </summary>
        StringBuilder currentRecord = new StringBuilder(200);

        const string LOGGER_TARGET = "mes.csv";
        const string DELIMITER = ";";

        /// <summary>
        /// These progress counters are shared by ReadMeasurements and ReadSingleDut: the total
        /// number of files, and how many of them have been read so far.
        /// </summary>
        int totalItems = 0;
        int readProgress = 0;
        #region cleanup
        CsvWriter csvWriter;
        CsvWriter csvExportWriter;

        Logger csvLogger;
        /// <summary>
        /// Releases the writer, flushes pending log events for up to 1000 ms and reloads the NLog
        /// configuration from the XML file, carrying the current base directory variable over into
        /// the new configuration.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (csvWriter != null) { csvWriter.Dispose(); }
                csvLogger = null;
                csvWriter = null;

                LogManager.Flush(1000);
                LogManager.ReconfigExistingLoggers();
                SimpleLayout existingBaseDir;
                // The base directory value is saved before the reload replaces the configuration,
                // then put into the new configuration in place of any value the file defines.
                LogManager.Configuration.Variables.TryGetValue(MesDatBase.LoggerBaseDirVarName, out existingBaseDir);

                LogManager.Configuration = new XmlLoggingConfiguration(Config.GlobalConfig.LogConfigPath);
                if (LogManager.Configuration.Variables.ContainsKey(MesDatBase.LoggerBaseDirVarName))
                {
                    LogManager.Configuration.Variables.Remove(MesDatBase.LoggerBaseDirVarName);
                }
                LogManager.Configuration.Variables.Add(MesDatBase.LoggerBaseDirVarName, existingBaseDir);
            }
        }
        #endregion
    }
}
