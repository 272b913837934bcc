/*
 * Implements the database side of measurement access on top of an IDbService, while derived
 * classes supply the single-measurement SQL, the row mapping and the per-container unique count.
 * Initialize must run first: when writing, it creates the database if its storage folder is
 * missing; it then selects the database, and when reading it reloads the object model.
 * ReadMeasurements walks the filtered devices and issues one query per measurement through
 * ReadSingleMeasurement, whose timings feed AvgQueryTime and whose results pass through an
 * overridable post-processing hook. Export either copies and zips the raw table files from the
 * server's storage folder, or writes the current query results into prefixed tables, zips those
 * files and drops the tables again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.IO.Compression;

using ICSharpCode.SharpZipLib.Zip;

using RENDANOR.DbService;
using RENDANOR.LTT.MesDat.ObjectModel;


namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// The base class for all kinds (MySql, MSSql, ...) of database measurement accesses.
    /// </summary>
    public abstract class MesDatDbBase : MesDatBase
    {
        protected const string SEPARATOR = "@";
        protected const string DB_PREFIX = "LttMeas";
        protected const string ENGINE_TYPE = "MyISAM";
        /// <summary>
        /// Runs all SQL here and supplies the storage folder in which each database is a directory
        /// of table files; disposed in Dispose.
        /// </summary>
        protected IDbService dbService;
        /// <summary>
        /// Given as Prefix to the spec copies used by the partial export, and also used as a file
        /// name wildcard when zipping, so any file in the database folder whose name contains this
        /// text is packed.
        /// </summary>
        private string exportPrefix = "export";
        /// <summary>
        /// Reused by every ReadSingleMeasurement call through Restart, so it only ever holds the
        /// time of the latest query.
        /// </summary>
        private Stopwatch singleQueryStopwatch = new Stopwatch();

        /// <summary>
        /// Count for a single device's table; the public overload sums this over all devices of a
        /// container.
        /// </summary>
        protected abstract int GetNumberOfUniqueMeasurements(TestContainerSpec spec);

        /// <summary>
        /// ReadMeasurements sets filter.MeasID to the current measurement before each call, so the
        /// SQL must read the id from there.
        /// </summary>
        protected abstract string GetSingleMeasQuerySQL(TestContainerSpec spec, MeasurementFilter filter);

        /// <summary>
        /// Passed as the row mapper to ExecuteQuery, once per result row.
        /// </summary>
        protected abstract MeasurementRecordSet MapMeasRecordSet(IDataRecord record);

        /// <summary>
        /// Values of the parameters that GetSingleMeasQuerySQL names; null when it names none.
        /// </summary>
        protected virtual IDictionary<string, object> GetSingleMeasQueryParameters(TestContainerSpec spec, MeasurementFilter filter)
        {
            return null;
        }

        public override void Initialize(string location, RENDANOR.LTT.MesDat.ModelDirection direction)
        {
            Stopwatch sw = new Stopwatch();
            sw.Restart();
            base.Initialize(location, direction);

            if ((direction == RENDANOR.LTT.MesDat.ModelDirection.WRITE) ||
                (direction == RENDANOR.LTT.MesDat.ModelDirection.BOTH))
            {
                // The database directory is looked up under its encoded name; if it exists, the
                // CREATE statement is skipped entirely.
                DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(dbService.GetStoragePath(), ToMySqlFilename(location)));

                if (!dirInfo.Exists)
                {
                    // Doubling backticks keeps a backtick in the name from ending the quoted
                    // identifier.
                    string sql = string.Format("CREATE DATABASE IF NOT EXISTS `{0}`", (Location ?? string.Empty).Replace("`", "``"));

                    try
                    {
                        Logger.Debug(sql);
                        dbService.ExecuteNonQuery(sql, 60);
                    }
                    catch(Exception e)
                    {
                        Logger.Error(e, "Error in SQL: " + sql);
                        throw;
                    }
                }
            }

            try
            {
                dbService.UseDB(Location);
            }
            catch(Exception e)
            {
                // The server's error is recognised by its message text; only that case is wrapped
                // in MesDatException, and every other failure is rethrown unchanged.
                if (e.Message.StartsWith("Unknown database"))
                {
                    throw new MesDatException(ErrorMessages[ErrorMessageIds.MSG_UNKNOWN_DATABASE], e);
                }
                else
                {
                    throw;
                }
            }

            if ((direction == RENDANOR.LTT.MesDat.ModelDirection.READ) ||
                (direction == RENDANOR.LTT.MesDat.ModelDirection.BOTH))
            {
                // The model is loaded only after UseDB has selected the database; WRITE skips it.
                RefreshObjectModel();
            }

            sw.Stop();
            Logger.Info("DB Model initialization done: {0} ms", sw.ElapsedMilliseconds);
        }

        public override IReadOnlyList<DutContainer> ReadMeasurements(TestContainer container, MeasurementFilter filter = null, DataAggregationOptions options = null)
        {
            if (container == null)
            {
                // A null container gives an empty list without touching the performance counters.
                return new List<DutContainer>();
            }

            IReadOnlyList<DutContainer> selectedDuts = FilterDuts(container, filter);

            // Both counters restart here; ReadSingleMeasurement adds each query's milliseconds to
            // AvgQueryTime, and the sum is divided into an average after the loop.
            PerformanceValue = 0;
            AvgQueryTime = 0;

            PerfWatch.Restart();

            // Total used for progress; example: two devices with ten measurements each and MeasIDs
            // matching three in each give 6 instead of 20.
            int items = selectedDuts.Select(x => x.Measurements.Count).Sum();

            if (filter != null)
            {
                if (filter.MeasIDs != null)
                {
                    items = selectedDuts.Select(x => x.Measurements.Where(y => filter.MeasIDs.Contains(y.ID)).Count()).Sum();
                }
            } 
            int count = 0;

            // trigger gui to show progress bar with possibly limited measurements
            OnExportProgress(items, count, "Reading data ...", true);

            foreach (DutContainer dut in selectedDuts)
            {
                // Old results of the device are dropped before its measurements are re-read into
                // CurrentQuery.
                dut.ClearData();

                // if measurements ids are filtered, do that here
                IList<Measurement> measurementFilterd;
                if (filter != null)
                {
                    if (filter.MeasIDs != null)
                    {
                        measurementFilterd = dut.Measurements.Where( x => filter.MeasIDs.Contains(x.ID)).ToList();
                    }
                    else
                    {
                        measurementFilterd = dut.Measurements;
                    }
                }
                else
                {
                    measurementFilterd = dut.Measurements;
                }

                foreach (Measurement m in measurementFilterd)
                {
                    // A null filter is replaced on the first measurement and that object is kept,
                    // so from then on every measurement shares one filter instance; its MeasID is
                    // overwritten each time, and the caller's filter is changed the same way.
                    if (filter == null)
                    {
                        filter = new MeasurementFilter(m.ID);
                    }
                    else
                    {
                        filter.MeasID = m.ID;
                    }

                    m.OriginalValues = ReadSingleMeasurement(dut.ContainerSpec, filter);
                    
                    // update progress triggering gui
                    OnExportProgress(items, ++count, string.Format("Reading [{0}] {1} ...", m.ID, m.Name), true);

                    // after measurement is read, fill m
                    m.CurrentFilter = filter;
                    m.AggregationOptions = options;

                    dut.CurrentQuery.Add(m);

                    // A stop request ends both loops; devices already selected are still returned,
                    // with whatever their CurrentQuery holds so far.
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
            // count equals the number of queries issued; example: queries of 10, 20 and 30 ms give
            // 60 / 3 = 20. The guard skips the division when nothing was read.
            if (count != 0)
            {
                AvgQueryTime /= count;
            }
            // Clearing the flag lets the next call run normally after a stop.
            RequestStop = false;

            // trigger gui to hide progress bar
            OnExportProgress(items, items, "Done", true);

            // return list
            return selectedDuts;
        }

        /// <summary>Selects measurements from DBs by means of referenced query result</summary>
        /// <params name="range">measurement range reference object</params>
        public override IReadOnlyList<DutContainer> SelectRange(MeasurementRange range)
        {
            // Runs no query: it only attaches the range to every measurement of devices that
            // already hold query data, across all test containers.
            PerformanceValue = 0;
            PerfWatch.Restart();

            List<DutContainer> selectedDuts = new List<DutContainer>();

            foreach (TestContainer tc in TestContainerList)
            {
                foreach (DutContainer dut in tc.Duts.Where(x => x.CurrentQueryHasData))
                {
                    foreach (Measurement m in dut.Measurements)
                    {
                        m.Range = range;
                    }
                    selectedDuts.Add(dut);
                }
            }

            PerfWatch.Stop();
            PerformanceValue = PerfWatch.ElapsedMilliseconds;

            return selectedDuts;
        }

        public override void ExportData(string projectId, string testOrder, string destination)
        {
            // The database folder holds the table files directly, so this export is a plain file
            // copy of them.
            string sourcePath = Path.Combine(dbService.GetStoragePath(), ToMySqlFilename(Location));

            Logger.Info("DB export (full) of " + projectId + "/" + testOrder + " from '" + sourcePath + "' to '" + destination + "'");

            if (!Directory.Exists(sourcePath))
            {
                throw new Exception("Could not determine export source folder '" + sourcePath + "'");
            }

            if (String.IsNullOrEmpty(destination))
            {
                throw new Exception("Invalid export destination '" + destination + "'");
            }

            // Example: project P1 and order T-2 give P1@0040T@002d2, and every file whose path
            // contains that text is copied.
            string fileNamePart = ToMySqlFilename("" + projectId + SEPARATOR + testOrder);
            List<string> files = Directory.GetFiles(sourcePath).Where(x => x.Contains(fileNamePart)).ToList();

            CopyData(files, destination, "" + projectId + SEPARATOR + testOrder);
        }

        public override void ExportData(string projectId, string testOrder, List<string> dutNames, string destination)
        {
            string dutNamesStr = String.Join(",", dutNames);
            string sourcePath = Path.Combine(dbService.GetStoragePath(), ToMySqlFilename(Location));

            Logger.Info("DB export (full) of " + projectId + "/" + testOrder + " [" + dutNamesStr + "] from '" + sourcePath + "' to '" + destination + "'");

            if (!Directory.Exists(sourcePath))
            {
                throw new Exception("Could not determine export source folder '" + sourcePath + "'");
            }

            if (String.IsNullOrEmpty(destination))
            {
                throw new Exception("Invalid export destination '" + destination + "'");
            }

            List<string> files = new List<string>();

            foreach (string dutName in dutNames)
            {
                // ToMySqlFilename output holds only letters, digits, underscores and @, so these
                // parts can go into the pattern without regex escaping.
                string part1 = ToMySqlFilename("" + projectId + SEPARATOR + testOrder + SEPARATOR);
                string part2 = ToMySqlFilename(dutName);
                // Matches the table files of one device, i.e. project@order@, any text, a separator,
                // then the device name with a MySQL table file extension.
                files.AddRange(Directory.GetFiles(sourcePath).Where(x => Regex.IsMatch(x, part1 + ".+" + ToMySqlFilename(SEPARATOR) + part2 + "\\.(myd|myi|frm)", RegexOptions.IgnoreCase)));
            }

            // The archive name uses the unencoded project@order text.
            CopyData(files, destination, "" + projectId + SEPARATOR + testOrder);
        }

        public override void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {
            // Nothing is logged or written when no devices are given.
            if ((duts == null) || (duts.Count == 0))
            {
                return;
            }

            string dutNamesStr = String.Join(",", duts.Select(x => x.Name));
            string sourcePath = Path.Combine(dbService.GetStoragePath(), ToMySqlFilename(Location));

            Logger.Info("DB export (partial) of " + duts.First().TestContainer.ProjectID + "/" + duts.First().TestContainer.TestOrderID + " [" + dutNamesStr + "] from '" + sourcePath + "' to '" + destination + "'");

            if (!Directory.Exists(sourcePath))
            {
                throw new Exception("Could not determine export source folder '" + sourcePath + "'");
            }

            if (String.IsNullOrEmpty(destination))
            {
                throw new Exception("Invalid export destination '" + destination + "'");
            }

            // Progress total is the sum of Count over every measurement in each device's
            // CurrentQuery.
            int items = duts.Select(x => x.CurrentQuery.Select(y => y.Count).Sum()).Sum();
            int count = 0;

            // trigger gui to show progress bar with possibly limited measurements
            OnExportProgress(items, 0, "Writing data ...", false);

            foreach (DutContainer dut in duts)
            {
                // Devices without query data get no table, but the cleanup below still drops their
                // prefixed table; DROP TABLE IF EXISTS makes that harmless.
                if (!dut.CurrentQueryHasData)
                {
                    continue;
                }

                // The spec is copied before the prefix is set so the device's own spec keeps its
                // table name; cleanup rebuilds the same copy to reach the same table.
                TestContainerSpec container = new TestContainerSpec(dut.ContainerSpec);
                container.Prefix = exportPrefix;
 
                // create table
                // ----------------------------------------------------------------------------------------------------

                CreateTestContainer(container, false);

                // insert measurements
                // ----------------------------------------------------------------------------------------------------

                foreach (Measurement m in dut.CurrentQuery)
                {
                    // A stop request resets the flag and leaves before the zip and cleanup steps.
                    if (RequestStop)
                    {
                        RequestStop = false;
                        return;
                    }

                    foreach (MeasurementRecordSet mrs in m.Values)
                    {
                        WriteMeasurement(container, mrs);

                        // update progress triggering gui
                        OnExportProgress(items, ++count, false);
                    }
                }
            }

            // trigger gui to show progress bar while packing data
            OnExportProgress(0, 0, "Packing data ...", true);

            // ZIP export files
            // ----------------------------------------------------------------------------------------------------

            DateTime now = DateTime.Now;

            // 4kB buffer
            int size = 0;
            // One buffer serves every file; size holds the byte count of the current chunk.
            byte[] buffer = new byte[4096];

            // create ZIP file
            string zipFileName = destination + @"\MesVis_DB_Export_" + now.ToString("yyyyMMdd_HHmm") + ".zip";

            // select exported data files
            string[] dataFilenames = Directory.GetFiles(sourcePath, "*" + exportPrefix + "*", SearchOption.TopDirectoryOnly);

            // create ZIP archive
            using (ZipOutputStream zipStrean = new ZipOutputStream(new FileStream(zipFileName, FileMode.Create)))
            {
                // for each data file
                foreach (string dataFile in dataFilenames)
                {
                    // strip file name from path
                    string dataFilename = Path.GetFileName(dataFile);

                    // log
                    Logger.Info("Zip '{0}'", dataFilename);

                    // create zip entry for the data file
                    ZipEntry dataFileEntry = new ZipEntry(dataFilename);

                    // set time stamp to the current time
                    dataFileEntry.DateTime = System.DateTime.Now;

                    // add zip entry for the data file
                    zipStrean.PutNextEntry(dataFileEntry);

                    // FileShare.ReadWrite lets the read succeed while another process, such as the
                    // database server, still has the file open for writing.
                    using(FileStream fileStream = new FileStream(dataFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // copy the file to the zip stream
                        while ((size = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            zipStrean.Write(buffer, 0, size);
                        }
                    }
                }

                // Finish completes the archive, writing the central directory, before the using
                // block closes the stream.
                zipStrean.Finish();
            }

            // cleanup
            foreach (DutContainer dut in duts)
            {
                TestContainerSpec container = new TestContainerSpec(dut.ContainerSpec);
                container.Prefix = exportPrefix;
                // Drops the prefixed copy of each device's table once its files are packed.
                DeleteTable(container);
            }
        }

        public override int GetNumberOfUniqueMeasurements(TestContainer container)
        {
            IList<int> numOfMeasPre = new List<int>();

            if (container == null)
            {
                // A null container returns 0 before the performance counters are reset.
                return 0;
            }

            PerformanceValue = 0;
            PerfWatch.Restart();

            foreach (DutContainer dut in container.Duts)
            {
                int count = GetNumberOfUniqueMeasurements(dut.ContainerSpec);
                numOfMeasPre.Add(count);
            }

            int num = numOfMeasPre.Select(x => x).Sum();

            PerfWatch.Stop();
            PerformanceValue = PerfWatch.ElapsedMilliseconds;

            return num;
        }

        protected virtual IList<MeasurementRecordSet> ReadSingleMeasurement(TestContainerSpec spec, MeasurementFilter filter)
        {
            List<MeasurementRecordSet> queryResult = null;

            string sql = GetSingleMeasQuerySQL(spec, filter);

            try
            {
                Logger.Debug(sql);

                singleQueryStopwatch.Restart();
                // The parameters come from the overridable hook, null by default, and each row is
                // mapped by MapMeasRecordSet.
                queryResult = dbService.ExecuteQuery<MeasurementRecordSet>(sql, GetSingleMeasQueryParameters(spec, filter), MapMeasRecordSet, MesDatBase.QueryTimeout);
                singleQueryStopwatch.Stop();

                // Adds this query's milliseconds to the running sum that ReadMeasurements turns
                // into an average.
                AvgQueryTime += singleQueryStopwatch.ElapsedMilliseconds;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in SQL: " + sql);
                // The failing SQL is logged before the exception goes to the caller unchanged.
                throw;
            }

            // The default hook returns the list unchanged; derived classes can override it to
            // reshape results.
            return PostProcessMeasRecordSets(queryResult);
        }

        protected virtual IList<MeasurementRecordSet> PostProcessMeasRecordSets(IList<MeasurementRecordSet> measVals)
        {
            return measVals;
        }

        private void DeleteTable(TestContainerSpec spec)
        {
            string tableName = GetNameFromContainer(spec);

            Logger.Info("DeleteTable: " + spec + " -> " + tableName);

            string sql = "DROP TABLE IF EXISTS `" + (tableName ?? string.Empty).Replace("`", "``") + "`";
            Logger.Debug(sql);

            dbService.ExecuteNonQuery(sql, 60);
        }

        /// <summary>
        /// Files are staged in destination\Files\, zipped into destination under a name built from
        /// pid_oid and the current minute, and then the staging folder is deleted recursively with
        /// everything in it.
        /// </summary>
        private void CopyData(List<string> files, string destination, string pid_oid)
        {
            Directory.CreateDirectory(destination + "\\Files\\");

            OnExportProgress(files.Count(), 0, "Copying files ...", false);

            foreach (string file in files)
            {
                OnExportProgress(files.Count(), files.IndexOf(file), false);
                // Existing files of the same name in the staging folder are overwritten.
                File.Copy(file, destination + "\\Files\\" + Path.GetFileName(file), true);
            }

            OnExportProgress(0, 0, "Compressing .zip-file", true);

            string zipName = "\\MesVis_DB_Export_" + pid_oid + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmm") + ".zip";
            System.IO.Compression.ZipFile.CreateFromDirectory(destination + "\\Files\\", destination + "\\" + zipName);
            Directory.Delete(destination + "\\Files\\", true);
        }

        private string ToMySqlFilename(string fileName)
        {
            char[] untranslated = fileName.ToCharArray();
            string translated = "";

            foreach (char untranslatedChar in untranslated)
            {
                string translatedChar = untranslatedChar.ToString();
                if (!char.IsLetterOrDigit(untranslatedChar) && (untranslatedChar != '_'))
                {
                    translatedChar = SEPARATOR + Encoding.ASCII.GetBytes(translatedChar)[0].ToString("x4");
                }

                translated += translatedChar;
            }

            return translated;
        }

        protected override void Dispose(bool disposing)
        {
            // dbService is only disposed on an explicit Dispose, not from a finalizer path.
            if (disposing)
            {
                if (dbService != null)
                {
                    dbService.Dispose();
                }
            }
        }
    }
}
