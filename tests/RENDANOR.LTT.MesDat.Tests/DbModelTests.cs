/*
 * Integration tests that run the database models against a live server. Each test connects through
 * TestEnvironment and builds a throwaway database, either with TestEnvironment.CreateTestDatabase
 * or with raw SQL for the legacy table layout. It then drives the model through Initialize,
 * container listing, the first/last date query and ReadMeasurements. The database is dropped in
 * finally, so a failed assertion does not leave it behind. The class sits in the "MesDat"
 * collection, so it never runs in parallel with other tests that touch the shared statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDANOR.DbService;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    [Collection("MesDat")]
    public class DbModelTests
    {
        [Fact]
        public void DbModel_ListsContainersAndReadsWithTimeFilterAndAveraging()
        {
            var db = TestEnvironment.ConnectDb();
            var name = TestEnvironment.CreateTestDatabase(db);
            try
            {
                Assert.Contains(name, db.GetAvailableDataBases(true));
                // Tables are named project@order@type@DUT, one per DUT. The test data writes D1
                // and D2 for P1/O1/T1.
                Assert.Contains("P1@O1@T1@D1", db.GetAllExistingTables());

                var model = new MesDatDbModel(db);
                model.Initialize(name, ModelDirection.Import);
                var container = Assert.Single(model.TestContainerList);
                Assert.Equal("P1/O1", container.DisplayName);
                Assert.Equal(new[] { "D1", "D2" }, container.Duts.Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(new[] { "Volt", "Curr" }, container.Duts[0].Measurements.Select(x => x.Name));
                // The expected 4 is two DUTs times two measurements, so the count is taken per DUT
                // and measurement pair, not per measurement name.
                Assert.Equal(4, model.GetNumberOfUniqueMeasurements(container));

                // This call fills MinDate and MaxDate on the container. T0 carries 250 ms, so the
                // equality checks also compare milliseconds; ten records one second apart end at
                // T0 + 9 s.
                model.GetFirstAndLastDateOfMeasurements(container.ContainerSpec);
                Assert.Equal(TestEnvironment.T0, container.MinDate);
                Assert.Equal(TestEnvironment.T0.AddSeconds(9), container.MaxDate);

                // The window from T0+2 s to T0+6 s covers records i = 2..6 of measurement 1, whose
                // values are i+1 = 3..7. Both ends are inclusive, and Curr (ID 2) is filtered out,
                // so Assert.Single holds.
                var filter = new MeasurementFilter(TestEnvironment.T0.AddSeconds(2), TestEnvironment.T0.AddSeconds(6)) { MeasIDs = new uint[] { 1 } };
                var duts = model.ReadMeasurements(container, filter);
                var volt = Assert.Single(duts[0].CurrentQuery);
                Assert.Equal(new double[] { 3, 4, 5, 6, 7 }, volt.Values.Select(x => x.MeasVal));
                // 12.5 is the voltage that TestEnvironment.Record puts on every record.
                Assert.Equal(12.5, volt.Values[0].Voltage);

                var options = new DataAggregationOptions();
                // With averaging over 3000 ms, the ten one-second records collapse into three
                // averaged entries. The last argument of Assert.Equal compares the first mean to
                // six decimal places.
                options.EnableAveraging(3000, true);
                duts = model.ReadMeasurements(container, null, options);
                volt = duts[0].CurrentQuery.First(x => x.ID == 1);
                Assert.Equal(3, volt.Count);
                Assert.Equal(2.5, volt.Values[0].MeasValAverage, 6);

                // "show only the last N" (MaxSamples) through the SQL limit
                duts = model.ReadMeasurements(container, null, new DataAggregationOptions { MaxSamples = 3 });
                volt = duts[0].CurrentQuery.First(x => x.ID == 1);
                // The limit keeps the newest three values (8, 9, 10) and returns them in ascending
                // order. DataIsTrimmed reports that older rows were cut off.
                Assert.Equal(new double[] { 8, 9, 10 }, volt.Values.Select(x => x.MeasVal));
                Assert.True(volt.DataIsTrimmed);
            }
            finally
            {
                // The drop runs even when an assertion fails, and the service is disposed only
                // after it, because the drop needs the open connection.
                TestEnvironment.DropDatabase(db, name);
                db.Dispose();
            }
        }

        [Fact]
        public void LegacyModel_ListsAndReadsTableWithSignedLimits()
        {
            var db = TestEnvironment.ConnectDb();
            var name = "LttMeas_legacy_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                // The name is wrapped in backticks because it is generated and passed straight
                // into the SQL text.
                db.ExecuteNonQuery("CREATE DATABASE `" + name + "`", 60);
                db.UseDB(name);
                db.ExecuteNonQuery("CREATE TABLE `O7` (`ID` INT AUTO_INCREMENT PRIMARY KEY, `ts` DATETIME, `measure_id` INT, `station_id` INT, "
                    + "`uut_id` VARCHAR(64), `limits` VARCHAR(64), `val` VARCHAR(64), `infotext` VARCHAR(64), `modus` VARCHAR(16), "
                    + "`runtime` INT, `cycles` INT, `temperature` DOUBLE, `voltage` DOUBLE) ENGINE=MyISAM", 60);
                var t0 = new DateTime(2024, 3, 5, 10, 0, 0);
                // Each row is {second offset from t0, measure_id, infotext, limits text, value
                // text}. Measure 7 has two rows, so it tests several values per measurement.
                var rows = new[]
                {
                    new object[] { 0, 7, "Temp", "x < -5 V", "-7.5 V" },
                    new object[] { 1, 7, "Temp", "x < -5 V", "-6 V" },
                    new object[] { 0, 8, "Curr", "-2.5 < x < 3 mA", "1.5 mA" },
                    new object[] { 0, 9, "Leak", "x > -3 mA", "-1 mA" },
                };
                foreach (var row in rows)
                {
                    // The varying fields go in as parameters. Station, DUT, mode, runtime, cycles,
                    // temperature and voltage are the same constants for every row.
                    db.ExecuteNonQuery("INSERT INTO `O7` (`ts`, `measure_id`, `station_id`, `uut_id`, `limits`, `val`, `infotext`, `modus`, `runtime`, `cycles`, `temperature`, `voltage`) "
                        + "VALUES (@ts, @id, 1, 'DUT-1', @limits, @val, @info, 'OM1', 10, 2, 25.5, 12.5)",
                        new Dictionary<string, object> { { "@ts", t0.AddSeconds((int)row[0]) }, { "@id", row[1] }, { "@info", row[2] }, { "@limits", row[3] }, { "@val", row[4] } }, 60);
                }

                var model = new MesDatDbLegacyModel(db);
                model.Initialize(name, ModelDirection.Import);
                var container = Assert.Single(model.TestContainerList);
                // In the legacy model the table name becomes the container's TestOrderID.
                Assert.Equal("O7", container.TestOrderID);
                var dut = Assert.Single(container.Duts);
                Assert.Equal("DUT-1", dut.Name);
                // Measure 7 appears twice in the table but only once here, so the measurements are
                // distinct IDs.
                Assert.Equal(new uint[] { 7, 8, 9 }, dut.Measurements.Select(x => x.ID).OrderBy(x => x));

                model.GetFirstAndLastDateOfMeasurements(container.ContainerSpec);
                // Unlike the newer model, the date range is checked on the DUT. The rows sit at
                // offsets 0 and 1 s.
                Assert.Equal(t0, dut.MinDate);
                Assert.Equal(t0.AddSeconds(1), dut.MaxDate);

                // The results are read from the DUT objects of container, which shows that
                // ReadMeasurements fills CurrentQuery on those same instances.
                var duts = model.ReadMeasurements(container);
                var temp = dut.CurrentQuery.Single(x => x.ID == 7);
                Assert.Equal(new double[] { -7.5, -6 }, temp.Values.Select(x => x.MeasVal));
                // "x < -5 V" has only an upper bound, so it sets LimitMax to -5 and keeps the
                // minus sign.
                Assert.Equal(-5, temp.Values[0].LimitMax);
                var curr = dut.CurrentQuery.Single(x => x.ID == 8).Values.Single();
                // "-2.5 < x < 3 mA" yields both bounds, and the trailing token becomes the unit.
                Assert.Equal(-2.5, curr.LimitMin);
                Assert.Equal(3, curr.LimitMax);
                Assert.Equal("mA", curr.Unit);
                Assert.Equal(-3, dut.CurrentQuery.Single(x => x.ID == 9).Values.Single().LimitMin);
            }
            finally
            {
                TestEnvironment.DropDatabase(db, name);
                db.Dispose();
            }
        }

        [Fact]
        public void Initialize_UnknownDatabase_ThrowsTheModelsMessage()
        {
            var db = TestEnvironment.ConnectDb();
            try
            {
                var model = new MesDatDbModel(db);
                // No database is created here, so finally only disposes the service. The exception
                // text must equal the model's own message table entry.
                var unknown = Assert.Throws<MesDatException>(() => model.Initialize("LttMeas_does_not_exist", ModelDirection.Import));
                Assert.Equal(model.ErrorMessages[ErrorMessageIds.MSG_UNKNOWN_DATABASE], unknown.Message);
            }
            finally
            {
                db.Dispose();
            }
        }
    }
}
