/*
 * Maps the DUT tables of the chosen measurement database to the TestContainer/DUT object model,
 * and reads and writes their rows through IDbService. Table names are parsed into a
 * TestContainerSpec, and built back from one, with the configured pattern and separator.
 * RefreshObjectModel rebuilds TestContainerList from SHOW TABLES and lists the measurement IDs of
 * each DUT. Writes use parameterised INSERTs that store NaN and infinite values as NULL; reads map
 * NULL back to NaN. Single-measurement queries come as SQL text plus a parameter set whose @names
 * must agree, and rows are mapped back by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RENDANOR.DbService;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Measurement databases "LttMeas…" with one MyISAM table per DUT, named by
    /// Paths.DataLogDbPattern with Paths.DBItemSeparator ({PID}@{OID}@{DUTTYPE}@{DUT}); a prefix
    /// such as "export" stands in front of the name, joined with the same separator. The columns
    /// are the ColumnNames, an ID and one text column per dynamic measurement attribute.
    /// </summary>
    public class MesDatDbModel : MesDatDbBase
    {
        /// <summary>
        /// Auto-increment key that the server fills; WriteMeasurement never writes it.
        /// </summary>
        private const string ID_COLUMN = "ID";
        /// <summary>
        /// Together with ID, these names count as fixed columns in MapMeasRecordSet, and every
        /// other column is read as a dynamic attribute; so the enum names must match the columns
        /// created in CreateTestContainer.
        /// </summary>
        private static readonly string[] fixedColumns = Enum.GetNames(typeof(ColumnNames));

        public MesDatDbModel(IDbService dbService)
        {
            this.dbService = dbService;
            Logger.Debug("DB model inititalized");
        }

        public override TestContainerSpec GetContainerFromName(string name)
        {
            var sep = GlobalConfig.MainConfig.Paths.DBItemSeparator;
            var pattern = GlobalConfig.MainConfig.Paths.DataLogDbPattern;
            // StringSplitOptions.None keeps empty tokens, so "a@@b" gives three tokens.
            var tokens = name.Split(new[] { sep }, StringSplitOptions.None);
            var numTokens = VarRes.GetNumberOfTokens(pattern);

            var spec = new TestContainerSpec();
            // Leading tokens beyond the pattern are the prefix; fewer tokens are aligned to the
            // end of the pattern, as a name resolved without a project ID has them.
            var offset = tokens.Length - numTokens;
            // With the pattern {PID}@{OID}@{DUTTYPE}@{DUT}, "export@P1@O2@T3@D4" gives 5 tokens
            // and offset 1, so Prefix is "export" and "P1" is read at pattern position 0;
            // "a@b@P1@O2@T3@D4" gives the prefix "a@b".
            if (offset > 0)
            {
                spec.Prefix = string.Join(sep, tokens.Take(offset));
            }
            // "O2@T3@D4" gives offset -1, so token 0 is read at pattern position 1 (OID) and
            // ProjectID stays unset. Tokens at positions of any other variable type are dropped.
            for (int i = Math.Max(offset, 0); i < tokens.Length; i++)
            {
                var vt = VarRes.GetVariableType(i - offset, pattern);
                if (vt is VariableTypePid) { spec.ProjectID = tokens[i]; }
                else if (vt is VariableTypeOid) { spec.TestOrderID = tokens[i]; }
                else if (vt is VariableTypeDutType) { spec.DutType = tokens[i]; }
                else if (vt is VariableTypeDut) { spec.DutName = tokens[i]; }
            }
            return spec;
        }

        public override string GetNameFromContainer(TestContainerSpec spec)
        {
            var sep = GlobalConfig.MainConfig.Paths.DBItemSeparator;
            var data = new VariableResolverData()
            {
                ProjectID = spec.ProjectID,
                TestOrderID = spec.TestOrderID,
                DutType = spec.DutType,
                DutName = spec.DutName,
                Separator = sep
            };
            var name = VarRes.ResolveAndClean(GlobalConfig.MainConfig.Paths.DataLogDbPattern, data);
            // The prefix goes in front with the same separator, which is how GetContainerFromName
            // splits it off again.
            return string.IsNullOrEmpty(spec.Prefix) ? name : spec.Prefix + sep + name;
        }

        public override TestContainer GetTestContainer(TestContainerSpec spec)
        {
            // Without a test order no container can match.
            if (string.IsNullOrEmpty(spec.TestOrderID))
            {
                return null;
            }
            // Containers differ only by ProjectID, TestOrderID and prefix, with a null prefix
            // equal to an empty one. So an "export" copy forms its own container, and all DUTs of
            // one order share one container.
            return TestContainerList.FirstOrDefault(x => x.ProjectID.Equals(spec.ProjectID) && x.TestOrderID.Equals(spec.TestOrderID)
                && (x.ContainerSpec.Prefix ?? string.Empty).Equals(spec.Prefix ?? string.Empty));
        }

        public override void CreateTestContainer(TestContainerSpec spec, bool deleteExisting = false)
        {
            if (Direction == ModelDirection.READ)
            {
                throw new NotSupportedException("model is in read only mode");
            }

            var table = Quote(GetNameFromContainer(spec));
            if (deleteExisting)
            {
                // The table is dropped only when asked. Otherwise CREATE ... IF NOT EXISTS leaves
                // an existing table and its columns unchanged, so a dynamic attribute added later
                // gets no column there.
                Execute("DROP TABLE IF EXISTS " + table);
            }

            var columns = new List<string>
            {
                "`ID` INT UNSIGNED NOT NULL AUTO_INCREMENT",
                "`TimeStamp` DATETIME(3) NOT NULL",
                "`MeasID` INT UNSIGNED NOT NULL",
                "`MeasName` VARCHAR(255) NULL",
                "`MeasVal` DOUBLE NULL",
                "`Status` TINYINT(1) NOT NULL DEFAULT 0",
                "`LimitMin` DOUBLE NULL",
                "`LimitMax` DOUBLE NULL",
                "`Unit` VARCHAR(64) NULL",
                "`Voltage` DOUBLE NULL",
                "`Temperature` DOUBLE NULL",
                "`Humidity` DOUBLE NULL",
                "`Runtime` INT UNSIGNED NOT NULL DEFAULT 0",
                "`ElectricRuntime` INT UNSIGNED NOT NULL DEFAULT 0",
                "`OpMode` VARCHAR(64) NULL",
                "`Cycles` INT UNSIGNED NOT NULL DEFAULT 0",
                "`Station` INT UNSIGNED NOT NULL DEFAULT 0",
            };
            if (DynMeasAttributeNames != null)
            {
                // One nullable text column per dynamic attribute; quoting keeps names that contain
                // spaces or backticks.
                columns.AddRange(DynMeasAttributeNames.Select(x => Quote(x) + " VARCHAR(255) NULL"));
            }
            columns.Add("PRIMARY KEY (`ID`)");
            // Index for the per-measurement queries, which filter on MeasID and sort by TimeStamp.
            columns.Add("KEY `MeasID_TimeStamp` (`MeasID`, `TimeStamp`)");

            Execute("CREATE TABLE IF NOT EXISTS " + table + " (" + string.Join(", ", columns) + ") ENGINE=" + ENGINE_TYPE);
        }

        public override void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            // ID is left out, so the server assigns it; NullIfNaN turns NaN and infinities into
            // NULL.
            var values = new Dictionary<string, object>
            {
                { ColumnNames.TimeStamp.ToString(), record.TimeStamp },
                { ColumnNames.MeasID.ToString(), record.MeasID },
                { ColumnNames.MeasName.ToString(), record.MeasName },
                { ColumnNames.MeasVal.ToString(), NullIfNaN(record.MeasVal) },
                { ColumnNames.Status.ToString(), record.Status },
                { ColumnNames.LimitMin.ToString(), NullIfNaN(record.LimitMin) },
                { ColumnNames.LimitMax.ToString(), NullIfNaN(record.LimitMax) },
                { ColumnNames.Unit.ToString(), record.Unit },
                { ColumnNames.Voltage.ToString(), NullIfNaN(record.Voltage) },
                { ColumnNames.Temperature.ToString(), NullIfNaN(record.Temperature) },
                { ColumnNames.Humidity.ToString(), NullIfNaN(record.Humidity) },
                { ColumnNames.Runtime.ToString(), record.Runtime },
                { ColumnNames.ElectricRuntime.ToString(), record.ElectricRuntime },
                { ColumnNames.OpMode.ToString(), record.OpMode },
                { ColumnNames.Cycles.ToString(), record.Cycles },
                { ColumnNames.Station.ToString(), record.Station },
            };
            if (DynMeasAttributeNames != null && record.DynMeasurementAttributeValues != null)
            {
                // Only attributes that are both configured and set on the record are written.
                // Other keys of the record are ignored, and an unset attribute stays NULL.
                foreach (var attr in DynMeasAttributeNames.Where(x => record.DynMeasurementAttributeValues.ContainsKey(x)))
                {
                    values[attr] = record.DynMeasurementAttributeValues[attr];
                }
            }

            // Columns are named in the SQL, their values go in as parameters @p0, @p1, ...
            var names = values.Keys.ToList();
            // Column i and parameter @pi both come from position i of names, e.g. `TimeStamp` with
            // @p0 and `MeasID` with @p1.
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < names.Count; i++)
            {
                parameters["@p" + i] = values[names[i]];
            }
            var sql = "INSERT INTO " + Quote(GetNameFromContainer(spec)) + " (" + string.Join(", ", names.Select(Quote))
                + ") VALUES (" + string.Join(", ", parameters.Keys) + ")";
            try
            {
                // A failure is logged with its SQL and rethrown, so the caller still sees it.
                dbService.ExecuteNonQuery(sql, parameters, 60);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in SQL: " + sql);
                throw;
            }
        }

        public override IReadOnlyList<DutContainer> ReadMeasurements(TestContainer container, MeasurementFilter filter = null, DataAggregationOptions options = null)
        {
            var duts = base.ReadMeasurements(container, ApplyMaxSamples(filter, options), options);
            // The query reads one record more than MaxSamplesPerMeasurement; only the newest N are kept.
            foreach (var m in duts.SelectMany(x => x.CurrentQuery))
            {
                int maxSamples = m.CurrentFilter.MaxSamplesPerMeasurement;
                // Example: with MaxSamplesPerMeasurement 100 and 101 rows back, the data is
                // trimmed and Skip(1) drops the oldest row; 100 rows are not trimmed, and 0 never
                // trims.
                m.DataIsTrimmed = maxSamples > 0 && m.OriginalValues.Count > maxSamples;
                if (m.DataIsTrimmed)
                {
                    m.OriginalValues = m.OriginalValues.Skip(m.OriginalValues.Count - maxSamples).ToList();
                    // Only trimmed measurements get the options attached.
                    m.AggregationOptions = options;
                }
            }
            return duts;
        }

        public override void GetFirstAndLastDateOfMeasurements(TestContainerSpec spec)
        {
            var container = GetTestContainer(spec);
            if (container == null)
            {
                // For an unknown container the dates are left as they are.
                return;
            }
            foreach (var dut in container.Duts)
            {
                var sql = "SELECT MIN(`TimeStamp`), MAX(`TimeStamp`) FROM " + Quote(GetNameFromContainer(dut.ContainerSpec));
                try
                {
                    Logger.Debug(sql);
                    // The aggregate always yields one row; on an empty table both values are NULL,
                    // and MinDate and MaxDate keep their values.
                    var row = dbService.ExecuteQuery(sql, r => new object[] { r[0], r[1] }, 60).First();
                    if (row[0] != DBNull.Value)
                    {
                        dut.MinDate = Convert.ToDateTime(row[0]);
                        dut.MaxDate = Convert.ToDateTime(row[1]);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error in SQL: " + sql);
                    throw;
                }
            }
        }

        protected override void RefreshObjectModel()
        {
            // Rebuilt from scratch on each call, from the tables of the database currently chosen
            // on the service.
            TestContainerList.Clear();
            foreach (string tableName in dbService.GetAllExistingTables())
            {
                var spec = GetContainerFromName(tableName);
                // Tables whose name does not follow the pattern are no DUT tables.
                if (string.IsNullOrEmpty(spec.TestOrderID) || string.IsNullOrEmpty(spec.DutName))
                {
                    continue;
                }

                // DUT tables of the same order and prefix join one container; the first such table
                // creates it.
                var container = GetTestContainer(spec);
                if (container == null)
                {
                    container = new TestContainer(spec);
                    TestContainerList.Add(container);
                }
                var dut = container.AddDut(spec);

                // One row per measurement ID; when rows of one ID carry different names, MIN picks
                // the lexically smallest.
                var sql = "SELECT `MeasID`, MIN(`MeasName`) FROM " + Quote(tableName) + " GROUP BY `MeasID` ORDER BY `MeasID`";
                try
                {
                    Logger.Debug(sql);
                    foreach (var meas in dbService.ExecuteQuery(sql, r => new Measurement() { ID = Convert.ToUInt32(r[0]), Name = Convert.ToString(r[1]) }, 60))
                    {
                        dut.Measurements.Add(meas);
                    }
                }
                catch (Exception ex)
                {
                    // An unreadable (e.g. crashed) table is listed in the summary; its DUT stays
                    // without measurements.
                    Logger.Error(ex, "Error in SQL: " + sql);
                    // InitSummary must have the columns "Project ID", "Test Order ID", "Dut Type",
                    // "DUT" and "Reason".
                    var row = InitSummary.NewRow();
                    row["Project ID"] = spec.ProjectID;
                    row["Test Order ID"] = spec.TestOrderID;
                    row["Dut Type"] = spec.DutType;
                    row["DUT"] = spec.DutName;
                    row["Reason"] = ex.Message;
                    InitSummary.Rows.Add(row);
                }
            }
        }

        protected override int GetNumberOfUniqueMeasurements(TestContainerSpec spec)
        {
            // Counts the different MeasID values in the DUT table; an error is logged with its SQL
            // and rethrown.
            var sql = "SELECT COUNT(DISTINCT `MeasID`) FROM " + Quote(GetNameFromContainer(spec));
            try
            {
                Logger.Debug(sql);
                return Convert.ToInt32(dbService.ExecuteScalar(sql, 60));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in SQL: " + sql);
                throw;
            }
        }

        protected override string GetSingleMeasQuerySQL(TestContainerSpec spec, MeasurementFilter filter)
        {
            // BETWEEN includes both FromTime and ToTime.
            var sql = "SELECT * FROM " + Quote(GetNameFromContainer(spec))
                + " WHERE `MeasID` = @measId AND `TimeStamp` BETWEEN @fromTime AND @toTime";
            if (filter.OpModes != null && filter.OpModes.Count > 0)
            {
                // One placeholder per op mode (@opMode0, @opMode1, ...), matching the names added
                // in GetSingleMeasQueryParameters; a null or empty list leaves the op mode
                // unfiltered.
                sql += " AND `OpMode` IN (" + string.Join(", ", filter.OpModes.Select((x, i) => "@opMode" + i)) + ")";
            }
            if (filter.MaxSamplesPerMeasurement > 0)
            {
                // The newest records, one more than asked, so that the reader sees whether data
                // was cut; back in time order outside.
                return "SELECT * FROM (" + sql + " ORDER BY `TimeStamp` DESC, `ID` DESC LIMIT @limit) AS newest ORDER BY `TimeStamp`, `ID`";
            }
            // ID orders rows with equal timestamps, here and in both ORDER BY clauses of the
            // limited query, so the choice of rows that LIMIT keeps is fixed.
            return sql + " ORDER BY `TimeStamp`, `ID`";
        }

        protected override IDictionary<string, object> GetSingleMeasQueryParameters(TestContainerSpec spec, MeasurementFilter filter)
        {
            // @limit is one above the maximum, e.g. 100 gives 101; it is passed even when the SQL
            // has no LIMIT.
            var parameters = new Dictionary<string, object>
            {
                { "@measId", filter.MeasID },
                { "@fromTime", filter.FromTime },
                { "@toTime", filter.ToTime },
                { "@limit", filter.MaxSamplesPerMeasurement + 1 },
            };
            // Names follow the list index, so the i-th op mode fills @opModei in the SQL.
            if (filter.OpModes != null)
            {
                for (int i = 0; i < filter.OpModes.Count; i++)
                {
                    parameters["@opMode" + i] = filter.OpModes[i];
                }
            }
            return parameters;
        }

        protected override MeasurementRecordSet MapMeasRecordSet(IDataRecord record)
        {
            var result = new MeasurementRecordSet()
            {
                ID = Convert.ToUInt32(record[ID_COLUMN]),
                TimeStamp = Convert.ToDateTime(record[ColumnNames.TimeStamp.ToString()]),
                MeasID = Convert.ToUInt32(record[ColumnNames.MeasID.ToString()]),
                MeasName = Convert.ToString(record[ColumnNames.MeasName.ToString()]),
                MeasVal = ToDouble(record[ColumnNames.MeasVal.ToString()]),
                Status = Convert.ToBoolean(record[ColumnNames.Status.ToString()]),
                LimitMin = ToDouble(record[ColumnNames.LimitMin.ToString()]),
                LimitMax = ToDouble(record[ColumnNames.LimitMax.ToString()]),
                Unit = Convert.ToString(record[ColumnNames.Unit.ToString()]),
                Voltage = ToDouble(record[ColumnNames.Voltage.ToString()]),
                Temperature = ToDouble(record[ColumnNames.Temperature.ToString()]),
                Humidity = ToDouble(record[ColumnNames.Humidity.ToString()]),
                Runtime = Convert.ToUInt32(record[ColumnNames.Runtime.ToString()]),
                ElectricRuntime = Convert.ToUInt32(record[ColumnNames.ElectricRuntime.ToString()]),
                OpMode = Convert.ToString(record[ColumnNames.OpMode.ToString()]),
                Cycles = Convert.ToUInt32(record[ColumnNames.Cycles.ToString()]),
                Station = Convert.ToUInt32(record[ColumnNames.Station.ToString()]),
            };

            // Every further column is a dynamic measurement attribute.
            for (int i = 0; i < record.FieldCount; i++)
            {
                var name = record.GetName(i);
                // ID and every ColumnNames name are skipped; each remaining column becomes a
                // dynamic attribute, and a NULL value stays null.
                if (name != ID_COLUMN && !fixedColumns.Contains(name))
                {
                    // The dictionary is created only when such a column exists, so it stays null
                    // for a table without dynamic columns.
                    if (result.DynMeasurementAttributeValues == null)
                    {
                        result.DynMeasurementAttributeValues = new Dictionary<string, string>();
                    }
                    result.DynMeasurementAttributeValues[name] = record.IsDBNull(i) ? null : Convert.ToString(record[i]);
                }
            }
            return result;
        }

        private void Execute(string sql)
        {
            try
            {
                Logger.Debug(sql);
                // A failure is logged together with the statement and rethrown.
                dbService.ExecuteNonQuery(sql, 60);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in SQL: " + sql);
                throw;
            }
        }

        private static string Quote(string identifier)
        {
            // Backticks are doubled: "a`b" gives "`a``b`", and null gives "``".
            return "`" + (identifier ?? string.Empty).Replace("`", "``") + "`";
        }

        private static object NullIfNaN(double value)
        {
            // NaN, positive infinity and negative infinity become SQL NULL; every other value
            // passes on as a double.
            return double.IsNaN(value) || double.IsInfinity(value) ? (object)DBNull.Value : value;
        }

        private static double ToDouble(object value)
        {
            // The reverse of NullIfNaN: NULL is read as NaN, so an infinity that was stored as
            // NULL also comes back as NaN.
            return value == null || value == DBNull.Value ? double.NaN : Convert.ToDouble(value);
        }
    }
}
