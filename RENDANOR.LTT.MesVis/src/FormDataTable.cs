/*
 * Builds a grid table with fixed columns, binds an empty one at construction and on Clear, and for
 * ShowTableData fills a fresh table from each DUT's queried measurements and their records before
 * swapping it into TableData and the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;

using RENDANOR.LTT.MesDat.ObjectModel;
using RENDANOR.LTT.MesVis.SeriesData;

namespace RENDANOR.LTT.MesVis
{
    /// <summary>
    /// The values of the drawn series in a grid: one row per point, DUT by DUT and measurement by
    /// measurement, with the value drawn (the block average when averaged) and the record's limits
    /// and conditions.
    /// </summary>
    public partial class FormDataTable : DockableFormBase
    {
        /// <summary>
        /// Replaced rather than edited: each Clear or ShowTableData binds a new table, so a
        /// reference taken earlier keeps the old rows.
        /// </summary>
        public DataTable TableData { get; private set; }

        public FormDataTable(MesVisController controller)
            : base(controller)
        {
            InitializeComponent();
            // Binding an empty table here means TableData is never null and the grid shows its
            // headers before any data arrives.
            this.Clear();
        }

        public void Clear()
        {
            this.TableData = CreateTable();
            dataGrid.DataSource = this.TableData;
        }

        public void ShowTableData(IReadOnlyList<DutContainer> data)
        {
            DataTable table = CreateTable();
            // With null data the result is an empty table, the same as Clear.
            if (data != null)
            {
                // Bulk loading pauses notifications and index upkeep until EndLoadData.
                table.BeginLoadData();
                foreach (DutContainer dut in data)
                {
                    foreach (Measurement meas in dut.CurrentQuery)
                    {
                        foreach (MeasurementRecordSet record in meas.Values)
                        {
                            // Values are positional and must follow the column order of
                            // CreateTable; for example, ID 7 and name "Ileak" give "[7] Ileak",
                            // and a true Status gives "P".
                            table.Rows.Add(record.TimeStamp, dut.DisplayName, "[" + meas.ID + "] " + meas.Name, MeasSeries.GetValue(meas, record),
                                record.Unit, record.Status ? "P" : "F", record.LimitMin, record.LimitMax, record.Voltage, record.Temperature);
                        }
                    }
                }
                table.EndLoadData();
            }

            this.TableData = table;
            dataGrid.DataSource = table;
            // The grid generates its columns from the table's column names, so this lookup depends
            // on the "TimeStamp" name in CreateTable.
            if (dataGrid.Columns["TimeStamp"] != null)
                dataGrid.Columns["TimeStamp"].DefaultCellStyle.Format = "dd.MM.yyyy HH:mm:ss.fff";
        }

        private static DataTable CreateTable()
        {
            DataTable table = new DataTable("Data");
            table.Columns.Add("TimeStamp", typeof(DateTime));
            table.Columns.Add("DUT", typeof(string));
            table.Columns.Add("Measurement", typeof(string));
            table.Columns.Add("Value", typeof(double));
            table.Columns.Add("Unit", typeof(string));
            table.Columns.Add("Status", typeof(string));
            table.Columns.Add("LimitMin", typeof(double));
            table.Columns.Add("LimitMax", typeof(double));
            table.Columns.Add("Voltage", typeof(double));
            table.Columns.Add("Temperature", typeof(double));
            return table;
        }
    }
}
