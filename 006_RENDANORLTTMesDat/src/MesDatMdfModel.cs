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
    /// one data group per measurement with the channels time, MeasVal, LimitMin, LimitMax, Voltage
    /// and Temperature.
    /// </summary>
    public class MesDatMdfModel : MesDatBase
    {
        private static readonly string[] channelNames = { "Time", "MeasVal", "LimitMin", "LimitMax", "Voltage", "Temperature" };

        public MesDatMdfModel()
        {
            Logger.Debug("MDF model inititalized");
        }

        public override void Initialize(string location, ModelDirection direction)
        {
            base.Initialize(location, direction);
            if (direction == ModelDirection.READ || direction == ModelDirection.BOTH)
                throw new MesDatException("Reading of MDF files is not supported");

            if (!Directory.Exists(Location))
            {
                Directory.CreateDirectory(Location);
            }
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

            return VarRes.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogFilePattern, data);
        }

        public override void ExportData(IReadOnlyList<DutContainer> duts, string destination)
        {
            int totalRecords = duts.Sum(x => x.CurrentQuery.Sum(y => y.Count));
            int called = 0;
            DateTime start = DateTime.Now;

            foreach (DutContainer dut in duts.Where(x => x.CurrentQueryHasData))
            {
                OnExportProgress(totalRecords, called, "Writing data ...", false);
                var filename = Regex.Replace(Path.Combine(Location, GetNameFromContainer(dut.ContainerSpec)), ".csv$", "_") + $"ExportFrom_{start.ToString("yyyyMMdd")}.mf4";
                var directory = Path.GetDirectoryName(filename);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                filename = MesDatExcelModel.NextAvailableFilename(filename);

                var firstTime = dut.CurrentQuery.Where(x => x.Count > 0).Min(x => x.Values[0].TimeStamp);
                bool stopped = false;
                using (var mdf = new MdfWriter(filename, firstTime, "MesVis"))
                {
                    foreach (Measurement measurement in dut.CurrentQuery)
                    {
                        if (RequestStop)
                        {
                            // As in the other exports: the flag is reset and the file of this DUT
                            // is not kept.
                            RequestStop = false;
                            stopped = true;
                            break;
                        }

                        var records = new List<double[]>();
                        foreach (var value in measurement.Values)
                        {
                            records.Add(new double[]
                            {
                                (value.TimeStamp - firstTime).TotalSeconds,
                                value.MeasVal, value.LimitMin, value.LimitMax, value.Voltage, value.Temperature
                            });
                            OnExportProgress(totalRecords, ++called, false);
                        }
                        var unit = measurement.Values.Select(x => x.Unit).FirstOrDefault(x => !string.IsNullOrEmpty(x));
                        mdf.WriteGroup(measurement.ID + "-" + measurement.Name + " (" + dut.DisplayName + ")", channelNames,
                            new[] { "s", unit, unit, unit, "mV", "°C" }, records);
                    }
                }
                if (stopped)
                {
                    File.Delete(filename);
                    return;
                }
                OnExportProgress(0, 0, "Saving ...", true);
            }
        }
    }
}
