/*
 * Maps a legacy database layout, in which each table holds the rows of one test order, onto the
 * base class's model of containers, DUTs and measurements. RefreshObjectModel turns each table
 * into a container, and GetDutAndMeasurements fills it with one DUT per distinct uut_id and one
 * measurement per distinct measure_id of that DUT. The protected overrides supply the
 * single-measurement query text and the row mapping. They also parse the legacy limit and value
 * strings into numbers. Table and DUT names reach SQL through EscapeIdentifier and EscapeLiteral,
 * and TestContainerList must be filled before GetFirstAndLastDateOfMeasurements is called.
 */
using RENDANOR.DbService;
using RENDANOR.LTT.MesDat.ObjectModel;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace RENDANOR.LTT.MesDat
{
    public class MesDatDbLegacyModel : MesDatDbBase
    {
        /// <summary>
        /// Only the member names matter here: each is turned into a column name through ToString or
        /// string.Format, so renaming a member changes both the SQL and the record lookups.
        /// </summary>
        private enum ColumnNames
        {
            ID,
            ts,
            measure_id,
            station_id,
            uut_id,
            limits,
            val,
            infotext,
            modus,
            runtime,
            cycles,
            temperature,
            voltage
        }

        /// <summary>
        /// Chains to the other constructor with null so the debug message is logged, then replaces
        /// that null with a MySqlDbService connected with the given credentials.
        /// </summary>
        public MesDatDbLegacyModel(string server, string user, string pass) :this(null)
        {
            dbService = new MySqlDbService();
            dbService.Connect(server, user, pass);
        }

        public MesDatDbLegacyModel(IDbService dbService) 
        {
            this.dbService = dbService;
            Logger.Debug("DB Legacy model inititalized");
        }

        public override TestContainerSpec GetContainerFromName(string name)
        {
            return new TestContainerSpec { TestOrderID = name };
        }

        public override string GetNameFromContainer(TestContainerSpec spec)
        {
            return spec.TestOrderID;
        }

        /// <summary>
        /// Every DUT of the container gets the same range, because MIN and MAX run over the whole
        /// table without a uut_id filter. If no container has this TestOrderID, the loop
        /// dereferences null, and that exception, like any query error, is logged with the SQL and
        /// rethrown.
        /// </summary>
        public override void GetFirstAndLastDateOfMeasurements(TestContainerSpec spec)
        {
            DataTable tableResult = null;
            var container = TestContainerList.FirstOrDefault(x => x.TestOrderID.Equals(spec.TestOrderID));
            string sql = string.Format("SELECT MIN({0}) as MinTime, MAX({1}) as MaxTime FROM `{2}`", ColumnNames.ts, ColumnNames.ts, EscapeIdentifier(spec.TestOrderID));
            try
            {
                Logger.Debug(sql);
                tableResult = dbService.ExecuteQuery(sql, 60);
                foreach (var dut in container.Duts)
                {
                    dut.MinDate = tableResult.Rows[0].Field<DateTime>("MinTime");
                    dut.MaxDate = tableResult.Rows[0].Field<DateTime>("MaxTime");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in SQL: " + sql);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call; the table name becomes the container name,
        /// since GetContainerFromName only wraps it as TestOrderID.
        /// </summary>
        protected override void RefreshObjectModel()
        {
            TestContainerList.Clear();
            foreach (string tableName in dbService.GetAllExistingTables())
            {
                TestContainer container = new TestContainer(GetContainerFromName(tableName));
                GetDutAndMeasurements(tableName, container);
                TestContainerList.Add(container);
            }
        }

        /// <summary>
        /// The time bounds use the "u" format (yyyy-MM-dd HH:mm:ssZ) and BETWEEN includes both
        /// ends; MeasID is numeric and goes in unquoted, while the DUT name is quoted and escaped.
        /// </summary>
        protected override string GetSingleMeasQuerySQL(TestContainerSpec spec, MeasurementFilter filter)
        {
            return string.Format("SELECT * FROM `{0}` WHERE `{1}` BETWEEN '{2}' AND '{3}' AND `{4}` = {5} AND `{6}` = '{7}'",
                EscapeIdentifier(spec.TestOrderID),
                ColumnNames.ts,
                filter.FromTime.ToString("u"),
                filter.ToTime.ToString("u"),
                ColumnNames.measure_id,
                filter.MeasID,
                ColumnNames.uut_id,
                EscapeLiteral(spec.DutName));
        }

        /// <summary>
        /// Counts distinct measure_id values over the whole table, so an ID used by several DUTs
        /// counts once.
        /// </summary>
        protected override int GetNumberOfUniqueMeasurements(TestContainerSpec spec)
        {
            string sql = string.Format("SELECT Count(DISTINCT `{0}`) FROM `{1}`", ColumnNames.measure_id, EscapeIdentifier(GetNameFromContainer(spec)));            
            try
            {
                Logger.Debug(sql);
                return Convert.ToInt32(dbService.ExecuteScalar(sql, 60));
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Error in SQL: "+ sql);
                throw;
            }
        }

        /// <summary>
        /// Columns are looked up by name; voltage and temperature use the invariant culture, so a
        /// text value such as "3.3" parses with a dot separator whatever the machine culture.
        /// </summary>
        protected override MeasurementRecordSet MapMeasRecordSet(IDataRecord record)
        {
            return new MeasurementRecordSet()
            {
                TimeStamp = Convert.ToDateTime(record[ColumnNames.ts.ToString()]),
                MeasID = Convert.ToUInt32(record[ColumnNames.measure_id.ToString()]),
                MeasName = Convert.ToString(record[ColumnNames.infotext.ToString()]),
                LegacyLimit = Convert.ToString(record[ColumnNames.limits.ToString()]),
                LegacyValue = Convert.ToString(record[ColumnNames.val.ToString()]),
                Voltage = Convert.ToDouble(record[ColumnNames.voltage.ToString()], CultureInfo.InvariantCulture.NumberFormat),
                Temperature = Convert.ToDouble(record[ColumnNames.temperature.ToString()], CultureInfo.InvariantCulture.NumberFormat),
                Runtime = Convert.ToUInt32(record[ColumnNames.runtime.ToString()]),
                OpMode = Convert.ToString(record[ColumnNames.modus.ToString()]),
                Cycles = Convert.ToUInt32(record[ColumnNames.cycles.ToString()]),
                Station = Convert.ToUInt32(record[ColumnNames.station_id.ToString()])
            };
        }

        protected override IList<MeasurementRecordSet> PostProcessMeasRecordSets(IList<MeasurementRecordSet> measVals)
        {
            NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
            int sign = 1;
            int signSecond = 1;
            double firstLimit = double.NaN, secondLimit = double.NaN;

            foreach (var item in measVals)
            {
                //limit parsing
                string pattern = @"(?<vz>-)?(?<firstLimit>\d*\.*\d*)?\s?(?<minormax>\D+) (?<vz>-)?(?<secondLimit>\d*\.*\d*) ?(?<unit>\D+)?";
                // The pattern needs a run of non-digits followed by a space (minormax) before the
                // second number; text without one leaves the item's limits as they were. Tracing
                // "1.5 < x < 3.5 V" gives firstLimit 1.5, minormax "< x <", secondLimit 3.5 and
                // unit "V".
                Match matchInfo = Regex.Match(item.LegacyLimit, pattern);

                if (matchInfo.Success)
                {
                    // Each "-" captured by vz belongs to the number on its side of the comparison,
                    // so "x < -5 V" gives a negative second limit.
                    sign = 1;
                    signSecond = 1;
                    foreach (Capture vz in matchInfo.Groups["vz"].Captures)
                    {
                        if (vz.Index < matchInfo.Groups["minormax"].Index)
                        {
                            sign = -1;
                        }
                        else
                        {
                            signSecond = -1;
                        }
                    }

                    // An empty first number, as in "x < 5", gives NaN instead of being parsed; the
                    // second number is parsed whenever its group succeeded.
                    firstLimit = matchInfo.Groups["firstLimit"].Success && matchInfo.Groups["firstLimit"].Length > 0 ? sign * Convert.ToDouble(matchInfo.Groups["firstLimit"].Value, nfi) : double.NaN;
                    secondLimit = matchInfo.Groups["secondLimit"].Success ? signSecond * Convert.ToDouble(matchInfo.Groups["secondLimit"].Value, nfi) : double.NaN;
                    item.Unit = matchInfo.Groups["unit"].Success ? matchInfo.Groups["unit"].Value : "";
                    // The operator text decides which limit goes where, and later lines override
                    // earlier ones. "==" or "!=" sets both limits to the second number, and " x <"
                    // (two-sided) gives min 1.5 and max 3.5 in the example above. A leading "x <"
                    // sets only the max, and ">" sets the min, so "x > 2 V" gives min 2 and max
                    // NaN.
                    item.LimitMin = item.LimitMax = Regex.IsMatch(matchInfo.Groups["minormax"].Value, "==|!=") ? secondLimit : double.NaN;
                    item.LimitMin = Regex.IsMatch(matchInfo.Groups["minormax"].Value, " x <") ? firstLimit : item.LimitMin;
                    item.LimitMax = Regex.IsMatch(matchInfo.Groups["minormax"].Value, " x <") ? secondLimit : item.LimitMax;
                    item.LimitMax = Regex.IsMatch(matchInfo.Groups["minormax"].Value, "^x <") ? secondLimit : item.LimitMax;
                    item.LimitMin = Regex.IsMatch(matchInfo.Groups["minormax"].Value, ">") ? secondLimit : item.LimitMin;
                }

                // Every part of this pattern is optional, so it matches even an empty string and
                // the unit found here always replaces the one taken from the limit. "-3.2 mV"
                // gives MeasVal -3.2 and unit "mV"; "abc" gives NaN and unit "abc".
                matchInfo = Regex.Match(item.LegacyValue, @"(?<vz>-)?(?<measVal>\d*\.*\d*) ?(?<unit>\D+)?");
                if (matchInfo.Success)
                {
                    // The match always starts at the first character, so a minus sign counts only
                    // when it leads the value text.
                    sign = Regex.IsMatch(matchInfo.Groups["vz"].Value, "-") || matchInfo.Groups["vz"].Success ? -1 : 1;   
                    item.MeasVal = matchInfo.Groups["measVal"].Success && matchInfo.Groups["measVal"].Length > 0 ? sign * Convert.ToDouble(matchInfo.Groups["measVal"].Value, nfi) : double.NaN;
                    item.Unit = matchInfo.Groups["unit"].Success ? matchInfo.Groups["unit"].Value : "";
                }
            }

            return measVals;
        }

        /// <summary>
        /// Issues one query for the DUT list, then per DUT one for its measure IDs and per
        /// measurement one for its infotext.
        /// </summary>
        private void GetDutAndMeasurements(string tableName, TestContainer container)
        {
            string sql = string.Format("SELECT DISTINCT `{0}` FROM `{1}`", ColumnNames.uut_id, EscapeIdentifier(tableName));
            try
            {
                Logger.Debug(sql);
                foreach (DataRow dutEntry in dbService.ExecuteQuery(sql, 60).Rows)
                {
                    // The DUT name is written to the container's own spec before AddDut, so the
                    // new DutContainer is built from a spec carrying that name.
                    container.ContainerSpec.DutName = dutEntry.Field<string>(ColumnNames.uut_id.ToString());
                    DutContainer dutContainer = container.AddDut(container.ContainerSpec);
                    sql = string.Format("SELECT DISTINCT `{0}` FROM `{1}` WHERE `{2}` = '{3}'", ColumnNames.measure_id, EscapeIdentifier(tableName), ColumnNames.uut_id, EscapeLiteral(container.ContainerSpec.DutName));
                    Logger.Debug(sql);
                    foreach (DataRow measItem in dbService.ExecuteQuery(sql, 60).Rows)
                    {
                        uint measID = 0;
                        // measure_id may arrive as Int32 or Int16 depending on the column type;
                        // any other type makes Field throw and ends in the catch below.
                        if (measItem[ColumnNames.measure_id.ToString()].GetType() == typeof(Int32))
                        {
                            measID = (uint)measItem.Field<Int32>(ColumnNames.measure_id.ToString());
                        }
                        else // measID is type Int16
                        {
                            measID = (uint)measItem.Field<Int16>(ColumnNames.measure_id.ToString());
                        }
                        Logger.Debug(sql);
                        // The name comes from one row with this measure_id (LIMIT 1, no ordering
                        // and no uut_id filter), so DUTs sharing an ID get the same name.
                        string infotext = dbService.ExecuteScalar(string.Format("select `{0}` from `{1}` where {2} = {3} LIMIT 1", ColumnNames.infotext, EscapeIdentifier(tableName), ColumnNames.measure_id, measID), 60).ToString();
                        dutContainer.Measurements.Add(new Measurement()
                        {
                            ID = measID,
                            Name = infotext
                        });
                    }
                }
            }
            catch (MesDatException MesDatEx)
            {
                // Every failure, including a MesDatException from below, is rewrapped with the
                // read-error message formatted with the table name, keeping the original as the
                // inner exception.
                throw new MesDatException(String.Format(ErrorMessages[ErrorMessageIds.MSG_READ_ERROR], tableName), MesDatEx);
            }
            catch (Exception ex)
            {
                throw new MesDatException(String.Format(ErrorMessages[ErrorMessageIds.MSG_READ_ERROR], tableName), ex);
            }
        }

        /// <summary>
        /// Doubling backticks keeps the name inside `...` quoting: a`b becomes a``b. A null name is
        /// returned unchanged.
        /// </summary>
        private static string EscapeIdentifier(string identifier)
        {
            if (identifier == null)
            {
                return null;
            }
            return identifier.Replace("`", "``");
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value stays inside a '...' literal: a'b\c
        /// becomes a''b\\c. A null value is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
