/*
 * Exports the chosen measurement history to MDF files and refuses any read direction. Initialize
 * runs the base setup, rejects reading and makes sure the target directory exists. ExportData
 * walks each DUT with data, builds its file name through GetNameFromContainer and, for each
 * measurement, turns every record into a number row and a text row through the two static column
 * maps. GetUnit gives the units of the number channels. One shared counter reports progress across
 * all DUTs, and the inherited RequestStop flag is checked once per measurement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Export target only: one ASAM MDF 4 file per DUT (named like the Excel export, ".mf4"),
    /// two data groups per measurement with the channels of LttHistoryColumnConfig.ColumnsForMdf,
    /// named as in the default history columns: DATE gives the time channel (seconds since the
    /// first record), the numbers form the first group, the texts (StringChannelGroupInfo) the second. A column the records do not hold
    /// (ERROR_COUNTER) is left out.
    /// </summary>
    public class MesDatMdfModel : MesDatBase
    {
        /// <summary>
        /// Maps each numeric history column to the record field that fills its channel. ExportData
        /// keeps only the ColumnsForMdf entries found here, in ColumnsForMdf order, so a column in
        /// neither map gets no channel.
        /// </summary>
        private static readonly Dictionary<HistoryColumnID, Func<MeasurementRecordSet, double>> numberColumns = new Dictionary<HistoryColumnID, Func<MeasurementRecordSet, double>>
        {
            { HistoryColumnID.MEAS_ID, x => x.MeasID },
            { HistoryColumnID.MEASUREMENT_VALUE, x => x.MeasVal },
            { HistoryColumnID.LIMIT_MIN, x => x.LimitMin },
            { HistoryColumnID.LIMIT_MAX, x => x.LimitMax },
            { HistoryColumnID.TEST_CYCLES, x => x.Cycles },
            { HistoryColumnID.DUT_VOLTAGE, x => x.Voltage },
            { HistoryColumnID.CHAMBER_TEMPERATURE, x => x.Temperature },
            { HistoryColumnID.TOTAL_TEST_TIME, x => x.Runtime },
            { HistoryColumnID.TEST_STATION, x => x.Station },
        };

        /// <summary>
        /// Text columns also take the DUT, because DUT name and type come from the container, not
        /// the record; every row of one DUT repeats them.
        /// </summary>
        private static readonly Dictionary<HistoryColumnID, Func<DutContainer, MeasurementRecordSet, string>> textColumns = new Dictionary<HistoryColumnID, Func<DutContainer, MeasurementRecordSet, string>>
        {
            { HistoryColumnID.INFORMATION, (dut, x) => x.MeasName },
            { HistoryColumnID.MEASUREMENT_UNIT, (dut, x) => x.Unit },
            { HistoryColumnID.OPERATION_MODE, (dut, x) => x.OpMode },
            { HistoryColumnID.DUT_NAME, (dut, x) => dut.Name },
            { HistoryColumnID.DUT_TYPE, (dut, x) => dut.Type },
        };

        public MesDatMdfModel()
        {
            Logger.Debug("MDF model inititalized");
        }

        public override void Initialize(string location, ModelDirection direction)
        {
            base.Initialize(location, direction);
            // Only a write-only model passes: READ and BOTH throw, and they do so after the base
            // initialization has already run.
            if (direction == ModelDirection.READ || direction == ModelDirection.BOTH)
                throw new MesDatException("Reading of MDF files is not supported");

            if (!Directory.Exists(Location))
            {
                Directory.CreateDirectory(Location);
            }
            // Checked again after the create attempt; if the directory is still missing, the
            // model's invalid-directory message is thrown.
            if (!Directory.Exists(Location))
                throw new MesDatException(ErrorMessages[ErrorMessageIds.MSG_INVALID_DIRECTORY]);
        }

        public override string GetNameFromContainer(TestContainerSpec spec)
        {
            IVariableResolverData data = new VariableResolverData()
            {
                ProjectID = spec.ProjectID,
                TestOrderID = spec.TestOrderID,
                DutType = spec.DutType,
                DutName = spec.DutName
            };

            // The data-log pattern from the main config is filled with the spec's project, test
            // order, DUT type and DUT name; ExportData then rewrites a trailing .csv and appends
            // the MDF suffix.
            return VarRes.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogFilePattern, data);
        }

        public override void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {
            // Sum of the record counts of every measurement of every DUT; it is the total for each
            // progress report, while called counts the records written so far.
            int totalRecords = duts.Sum(x => x.CurrentQuery.Sum(y => y.Count));
            var historyColumns = new LttHistoryColumnConfig();
            historyColumns.CreateDefaultConfiguration();
            var numbers = LttHistoryColumnConfig.ColumnsForMdf.Where(numberColumns.ContainsKey).ToArray();
            var texts = LttHistoryColumnConfig.ColumnsForMdf.Where(textColumns.ContainsKey).ToArray();
            // Index 0 of every row is the time, so channel names, units and row values must keep
            // this same order.
            var channelNames = new[] { "Time" }.Concat(numbers.Select(historyColumns.GetName)).ToArray();
            int called = 0;
            // Taken once, so every file of this run carries the same date suffix.
            DateTime start = DateTime.Now;

            foreach (DutContainer dut in duts.Where(x => x.CurrentQueryHasData))
            {
                OnExportProgress(totalRecords, called, "Writing data ...", false);
                // A trailing .csv becomes an underscore: a resolved name A.csv gives A_ExportFrom_
                // plus the start date as yyyyMMdd plus .mf4, and a name without .csv gets the
                // suffix appended directly.
                var filename = Regex.Replace(Path.Combine(Location, GetNameFromContainer(dut.ContainerSpec)), ".csv$", "_") + $"ExportFrom_{start.ToString("yyyyMMdd")}.mf4";
                var directory = Path.GetDirectoryName(filename);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                filename = MesDatExcelModel.NextAvailableFilename(filename);

                // The earliest first-record timestamp among the DUT's non-empty measurements is
                // the zero of the time channel. Min throws if no measurement holds any records.
                var firstTime = dut.CurrentQuery.Where(x => x.Count > 0).Min(x => x.Values[0].TimeStamp);
                bool stopped = false;
                using (var mdf = new MdfWriter(filename, firstTime, "MesVis"))
                {
                    foreach (Measurement measurement in dut.CurrentQuery)
                    {
                        // Because the check sits here, a stop takes effect only between
                        // measurements, never inside one.
                        if (RequestStop)
                        {
                            // As in the other exports: the flag is reset and the file of this DUT
                            // is not kept.
                            RequestStop = false;
                            stopped = true;
                            break;
                        }

                        var records = new List<double[]>();
                        var textRecords = new List<string[]>();
                        foreach (var value in measurement.Values)
                        {
                            // Row layout is seconds since firstTime, then the number columns; a
                            // record 2.5 s after firstTime gets 2.5 at index 0.
                            records.Add(new[] { (value.TimeStamp - firstTime).TotalSeconds }.Concat(numbers.Select(x => numberColumns[x](value))).ToArray());
                            textRecords.Add(texts.Select(x => textColumns[x](dut, value)).ToArray());
                            OnExportProgress(totalRecords, ++called, false);
                        }
                        // The first non-empty unit among the records serves the whole measurement;
                        // it is null if no record has one.
                        var unit = measurement.Values.Select(x => x.Unit).FirstOrDefault(x => !string.IsNullOrEmpty(x));
                        var units = new[] { "s" }.Concat(numbers.Select(x => GetUnit(x, unit))).ToArray();
                        // Gives, for example, "ID-Name (DisplayName)", the same name for the
                        // number group and the text group.
                        var groupName = measurement.ID + "-" + measurement.Name + " (" + dut.DisplayName + ")";
                        mdf.WriteGroup(groupName, channelNames, units, records);
                        // The text group reuses each row's time from index 0, so both groups of
                        // one measurement share one time base.
                        mdf.WriteTextGroup(groupName, new StringChannelGroupInfo(texts.Select(historyColumns.GetName).ToArray()),
                            records.Select(x => x[0]).ToList(), textRecords);
                    }
                }
                // Checked after the using block, so the writer is disposed before its file is
                // deleted; the return also skips any remaining DUTs.
                if (stopped)
                {
                    File.Delete(filename);
                    return;
                }
                OnExportProgress(0, 0, "Saving ...", true);
            }
        }

        // the unit of a number column: the measurement's own for its value and limits
        private static string GetUnit(HistoryColumnID column, string measurementUnit)
        {
            // Columns without a fixed unit, such as MEAS_ID or TEST_CYCLES, get null.
            switch (column)
            {
                case HistoryColumnID.MEASUREMENT_VALUE:
                case HistoryColumnID.LIMIT_MIN:
                case HistoryColumnID.LIMIT_MAX:
                    return measurementUnit;
                case HistoryColumnID.DUT_VOLTAGE:
                    return "V";
                case HistoryColumnID.CHAMBER_TEMPERATURE:
                    return "°C";
                default:
                    return null;
            }
        }
    }
}
