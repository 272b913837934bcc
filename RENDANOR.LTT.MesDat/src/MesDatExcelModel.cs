/*
 * Exports queried measurement data to Excel workbooks using EPPlus (OfficeOpenXml). Initialize
 * accepts only WRITE and makes sure the output directory exists; ExportData then writes under that
 * Location. For each DUT that has data, ExportData builds a file name from the configured data-log
 * pattern and creates one workbook. Each measurement becomes its own worksheet with a fixed
 * header, optional dynamic attribute columns and one row per value, and progress is reported along
 * the way. NextAvailableFilename and GetNextFilename pick a name that is not yet on disk by
 * inserting a " (n)" counter before the extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using OfficeOpenXml;
using System.Text.RegularExpressions;
using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;

namespace RENDANOR.LTT.MesDat
{
    public class MesDatExcelModel : MesDatBase
    {
        public MesDatExcelModel()
        {
            Logger.Debug("Excel model inititalized");
        }

        public override void Initialize(string location, ModelDirection direction)
        {
            base.Initialize(location, direction);
            // READ and BOTH both throw, so only WRITE reaches the directory handling below.
            if (direction == ModelDirection.READ || direction == ModelDirection.BOTH)
                throw new RENDANOR.LTT.MesDat.ObjectModel.MesDatException("Reading of Excel files is not supported");

            if (direction == ModelDirection.WRITE)
            {
                if (!Directory.Exists(Location))
                {
                    Directory.CreateDirectory(Location);
                }

                // Checked again after CreateDirectory; if the directory still does not exist, the
                // configured invalid-directory message is thrown.
                if (!Directory.Exists(Location))
                    throw new MesDatException(ErrorMessages[ErrorMessageIds.MSG_INVALID_DIRECTORY]);
            }
        }

        /// <summary>
        /// Copies the spec's project, test order, DUT type and DUT name into resolver data and
        /// resolves the configured data-log file pattern with it; ExportData combines the result
        /// with Location.
        /// </summary>
        public override string GetNameFromContainer(TestContainerSpec spec)
        {
            IVariableResolverData data = new VariableResolverData()
            {
                ProjectID = spec.ProjectID,
                TestOrderID = spec.TestOrderID,
                DutType = spec.DutType,
                DutName = spec.DutName
            };

            return VarRes.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogFilePattern, data);         
        }

        public override void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {
            // Progress denominator: the sum of Count over every measurement in every DUT's current
            // query, including DUTs that are later skipped for having no data.
            int totalRecords = duts.Select(x =>
            {
                return x.CurrentQuery.Select(y =>
                {
                    return y.Count;
                }).Sum();
            }).Sum();

            int called = 0;

            // Captured once so every workbook from one export call gets the same date suffix.
            DateTime start = DateTime.Now;

            foreach (DutContainer dut in duts)
            {
                if (dut.CurrentQueryHasData)
                {
                    OnExportProgress(totalRecords, called, "Writing data ...", false);
                    // A trailing ".csv" from the resolved pattern becomes "_" before the suffix is
                    // added, so "DutA.csv" gives "DutA_ExportFrom_yyyyMMdd.xlsx" with the start
                    // date filled in; a name without ".csv" gets the suffix appended directly, as
                    // in "DutAExportFrom_…".
                    var filename = Regex.Replace(Path.Combine(Location, GetNameFromContainer(dut.ContainerSpec)), ".csv$", "_") + $"ExportFrom_{start.ToString("yyyyMMdd")}.xlsx";
                    // The resolved pattern may contain subfolders, so the parent of the full path
                    // is created rather than just Location.
                    var directory = Path.GetDirectoryName(filename);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    // If a workbook with that name already exists, for example from an earlier
                    // export on the same day, a " (n)" counter is added so the earlier file is not
                    // overwritten.
                    ExcelPackage xlpkg = new ExcelPackage(new FileInfo(NextAvailableFilename(filename)));
                    ExcelWorksheet xlws = null;
                    foreach (Measurement measurement in dut.CurrentQuery)
                    {
                        //letting the calling thread handle the request
                        if (RequestStop)
                        {
                            // The flag is reset before returning so the next export starts without
                            // a pending stop; this workbook is not saved and the DUT's data is
                            // kept.
                            RequestStop = false;
                            return;
                        }

                        //Create another sheet with a maximum of 1048576 rows
                        xlws = xlpkg.Workbook.Worksheets.Add(measurement.ID + "-" + measurement.Name);
                        //Adjust the date column
                        xlws.Column(1).Style.Numberformat.Format = "yyyy-mm-dd hh:mm:ss";
                        // Widened so the full date-time format is visible.
                        xlws.Column(1).Width = 20;
                        //Adjust the cycles column
                        xlws.Column(13).Style.Numberformat.Format = "0";

                        //Write the column names
                        int c = 1;
                        // Columns 1 to 14 are fixed, and column 13 (Cycles) matches the integer
                        // format set above; dynamic attribute headers follow from column 15, in
                        // the same order used for the data rows.
                        xlws.Cells[1, c++].Value = "TimeStamp";
                        xlws.Cells[1, c++].Value = "MeasVal";
                        xlws.Cells[1, c++].Value = "Status";
                        xlws.Cells[1, c++].Value = "LimitMin";
                        xlws.Cells[1, c++].Value = "LimitMax";
                        xlws.Cells[1, c++].Value = "Unit";
                        xlws.Cells[1, c++].Value = "Voltage";
                        xlws.Cells[1, c++].Value = "Temperature";
                        xlws.Cells[1, c++].Value = "Humidity";
                        xlws.Cells[1, c++].Value = "Runtime";
                        xlws.Cells[1, c++].Value = "ElectricRuntime";
                        xlws.Cells[1, c++].Value = "OpMode";
                        xlws.Cells[1, c++].Value = "Cycles";
                        xlws.Cells[1, c++].Value = "Station";

                        if(DynMeasAttributeNames != null)
                        {
                            foreach(var attr in DynMeasAttributeNames)
                            {
                                xlws.Cells[1, c++].Value = attr;
                            }
                        }

                        //Write the measurements
                        for (int i = 0; i < measurement.Values.Count; i++)
                        {
                            c = 1;
                            // Data starts at row 2 because row 1 holds the header.
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).TimeStamp;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).MeasVal;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Status;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).LimitMin;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).LimitMax;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Unit;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Voltage;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Temperature;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Humidity;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Runtime;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).ElectricRuntime;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).OpMode;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Cycles;
                            xlws.Cells[i + 2, c++].Value = measurement.Values.ElementAt(i).Station;

                            if(DynMeasAttributeNames != null)
                            {
                                // When a value has no attribute dictionary, its dynamic cells stay
                                // empty. A missing key still advances c, so the later attributes
                                // stay under their own headers.
                                var dict = measurement.Values.ElementAt(i).DynMeasurementAttributeValues;
                                if(dict != null)
                                {
                                    foreach (var attr in DynMeasAttributeNames)
                                    {
                                        if (dict.ContainsKey(attr))
                                        {
                                            xlws.Cells[i + 2, c++].Value = dict[attr];
                                        }
                                        else
                                            c++;
                                    }
                                }
                            }

                            //Report progress
                            OnExportProgress(totalRecords, ++called, false);

                            //Stop at the last row Excel can hold
                            if (i == (1048575 - 1))
                                break;
                        }
                    }
                    // Sent once the DUT's measurements are written, with zero counts and the final
                    // flag set, before the workbook is saved.
                    OnExportProgress(0, 0, "Saving ...", true);
                    // The DUT's query data is cleared and generations 0 to 2 are collected before
                    // Save, releasing that memory while the package still holds the written cells.
                    dut.ClearData();
                    GC.Collect(0, GCCollectionMode.Forced, true);
                    GC.Collect(1, GCCollectionMode.Forced, true);
                    GC.Collect(2, GCCollectionMode.Forced, true);
                    xlpkg.Save();
                }
            }
        }

        /// <summary>
        /// Inserted into file names; {0} is replaced by the counter, giving names like "Report
        /// (2).xlsx".
        /// </summary>
        static string numberPattern = " ({0})";

        /// <summary>
        /// Returns the path unchanged if it is free. Otherwise the pattern is placed before the
        /// last occurrence of the extension, so an existing "Report.xlsx" leads to
        /// GetNextFilename("Report ({0}).xlsx").
        /// </summary>
        public static string NextAvailableFilename(string path)
        {
            // Short-cut if already available
            if (!System.IO.File.Exists(path))
                return path;

            // If path has extension then insert the number pattern just before the extension and return next filename
            if (System.IO.Path.HasExtension(path))
                return GetNextFilename(path.Insert(path.LastIndexOf(System.IO.Path.GetExtension(path)), numberPattern));

            // Otherwise just append the pattern to the path and return next filename
            return GetNextFilename(path + numberPattern);
        }

        /// <summary>
        /// Finds a free index by doubling, then binary search, assuming the existing indices run
        /// contiguously from 1. Example: with (1), (2) and (3) on disk, probing (2) gives min=2 and
        /// max=4; (4) is free, so the doubling stops. The pivot is 3, which exists, so min=3 and
        /// the loop ends with "(4)".
        /// </summary>
        private static string GetNextFilename(string pattern)
        {
            string tmp = string.Format(pattern, 1);
            // If formatting with 1 leaves the string unchanged, the pattern has no {0}
            // placeholder.
            if (tmp == pattern)
                throw new ArgumentException("The pattern must include an index place-holder", "pattern");

            if (!System.IO.File.Exists(tmp))
                return tmp; // file doesn't exist, return it

            int min = 1, max = 2; // min is inclusive, max is exclusive/untested

            while (System.IO.File.Exists(string.Format(pattern, max)))
            {
                min = max;
                max *= 2;
            }

            // Keeps the rule that min exists and max does not until they are adjacent.
            while (max != min + 1)
            {
                int pivot = (max + min) / 2;
                if (System.IO.File.Exists(string.Format(pattern, pivot)))
                    min = pivot;
                else
                    max = pivot;
            }

            // max is the lowest index found free, given contiguous numbering.
            return string.Format(pattern, max);
        }
    }
}
