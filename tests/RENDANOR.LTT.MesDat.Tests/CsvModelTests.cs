/*
 * Tests MesDatCsvModel by writing it and reading it back. WriteCsvFolder fills a new folder
 * through TestEnvironment's shared data in WRITE mode. A second model then opens the same folder
 * in Import mode and reads the containers, DUTs and values with filters, averaging and a chosen
 * decimal separator. The last test keeps the writer open across an export to check where later
 * writes go.
 */
using System;
using System.IO;
using System.Linq;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    /// <summary>
    /// Tests in the "MesDat" collection run one after another, not in parallel with each other.
    /// </summary>
    [Collection("MesDat")]
    public class CsvModelTests
    {
        /// <summary>
        /// The folder is returned only after the writer is disposed at the end of the using block,
        /// so the readers open what it wrote.
        /// </summary>
        private static string WriteCsvFolder(string decimalSeparator)
        {
            var dir = TestEnvironment.NewFolder("csv");
            using (var writer = new MesDatCsvModel() { DecimalSeparator = decimalSeparator })
            {
                writer.Initialize(dir, ModelDirection.WRITE);
                TestEnvironment.WriteTestData(writer);
            }
            return dir;
        }

        [Fact]
        public void CsvFolder_ListsContainersAndReadsWithTimeFilterAndAveraging()
        {
            var dir = WriteCsvFolder(".");
            var model = new MesDatCsvModel();
            model.Initialize(dir, ModelDirection.Import);

            var container = Assert.Single(model.TestContainerList);
            Assert.Equal("P1/O1", container.DisplayName);
            // DUT order is not fixed, so the names are sorted before comparing. Measurement order
            // within a DUT is compared as written.
            Assert.Equal(new[] { "D1", "D2" }, container.Duts.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(new[] { "Volt", "Curr" }, container.Duts[0].Measurements.Select(x => x.Name));

            // MinDate and MaxDate are checked only after this call, which scans the container's
            // measurement dates.
            model.GetFirstAndLastDateOfMeasurements(container.ContainerSpec);
            Assert.Equal(TestEnvironment.T0, container.MinDate);
            Assert.Equal(TestEnvironment.T0.AddSeconds(9), container.MaxDate);

            // The window includes both ends. Volt at T0+2s is 3, so seconds 2 to 6 give the five
            // values 3 to 7. MeasIDs limits the read to ID 1.
            var filter = new MeasurementFilter(TestEnvironment.T0.AddSeconds(2), TestEnvironment.T0.AddSeconds(6)) { MeasIDs = new uint[] { 1 } };
            var duts = model.ReadMeasurements(container, filter);
            var volt = Assert.Single(duts[0].CurrentQuery);
            Assert.Equal(new double[] { 3, 4, 5, 6, 7 }, volt.Values.Select(x => x.MeasVal));

            var options = new DataAggregationOptions();
            options.EnableAveraging(3000, true);
            // A null filter reads every measurement. 3000 ms averaging is expected to collapse
            // Volt into 3 values, the first averaging 2.5.
            duts = model.ReadMeasurements(container, null, options);
            volt = duts[0].CurrentQuery.First(x => x.ID == 1);
            Assert.Equal(3, volt.Count);
            Assert.Equal(2.5, volt.Values[0].MeasValAverage, 6);
        }

        [Fact]
        public void CsvFolder_CommaDecimalSeparator_ReadsBackTheNumbers()
        {
            // Written with "," as decimal separator, read back with the same setting.
            var dir = WriteCsvFolder(",");
            // The reader uses the same "," separator as the writer, so 12.5 and 25.5 come back
            // unchanged. The import leaves no rows in InitSummary.
            var model = new MesDatCsvModel() { DecimalSeparator = "," };
            model.Initialize(dir, ModelDirection.Import);
            var container = model.TestContainerList.Single();

            var duts = model.ReadMeasurements(container, new MeasurementFilter { MeasIDs = new uint[] { 1 } });
            var volt = duts[0].CurrentQuery.Single();
            Assert.Equal(12.5, volt.Values[0].Voltage);
            Assert.Equal(25.5, volt.Values[0].Temperature);
            Assert.Empty(model.InitSummary.Rows);
        }

        [Fact]
        public void CsvWriter_ExportBetweenRecords_KeepsWritingToTheContainerUnderItsHeader()
        {
            var dir = TestEnvironment.NewFolder("csv");
            using (var writer = new MesDatCsvModel())
            {
                writer.Initialize(dir, ModelDirection.WRITE);
                TestEnvironment.WriteTestData(writer);
                var reader = new MesDatCsvModel();
                reader.Initialize(dir, ModelDirection.Import);
                // The export goes into the folder the writer still has open, before the writer
                // writes again.
                writer.ExportData(reader.ReadMeasurements(reader.TestContainerList.Single()), dir);

                // the next record goes to D2's data file, and opening D1 again moves none of its files aside
                writer.WriteMeasurement(new TestContainerSpec { ProjectID = "P1", TestOrderID = "O1", DutType = "T1", DutName = "D2" }, TestEnvironment.Record(TestEnvironment.T0.AddSeconds(10), 1, "Volt", 11));
                writer.CreateTestContainer(new TestContainerSpec { ProjectID = "P1", TestOrderID = "O1", DutType = "T1", DutName = "D1" });
                writer.Flush();
            }
            var d2 = Directory.GetFiles(dir, "*__D2__Data.csv", SearchOption.AllDirectories).Single();
            // After the export and one more record, D2's data file must hold 22 lines, and no
            // .back file may exist anywhere in the folder.
            Assert.Equal(22, File.ReadAllLines(d2).Length);
            Assert.Empty(Directory.GetFiles(dir, "*.back", SearchOption.AllDirectories));
        }
    }
}
