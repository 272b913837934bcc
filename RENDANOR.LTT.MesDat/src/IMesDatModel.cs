using RENDANOR.LTT.MesDat.ObjectModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Flag values: BOTH equals 0x03, so test single directions with a bitwise AND.
    /// </summary>
    public enum ModelDirection
    {
        READ = 0x01,
        WRITE = 0x02,
        BOTH = READ | WRITE,
        Import = READ,
        Export = WRITE,
    }

    /// <summary>
    /// Storage model for test containers, their DUTs and measurement records.
    /// </summary>
    public interface IMesDatModel : IDisposable
    {
        /// <summary>
        /// Datatable to initialize UI for first time use.
        /// Contains one row and all possible columns.
        /// </summary>
        DataTable InitSummary { get; }

        Dictionary<ErrorMessageIds, string> ErrorMessages { get; set; }

        string DecimalSeparator { get; set; }

        string FractSecondSeparator { get; set; }

        /// <summary>
        /// Path the database should be located on
        /// </summary>
        string Location { get; }

        double PerformanceValue { get; }

        double AvgQueryTime { get; }

        bool RequestStop { get; set; }

        BindingList<TestContainer> TestContainerList { get; }

        event EventHandler<ProgressEventArgs> ExportProgress;

        /// <summary>
        /// Initialize a database with given direction; db server or driver needs to be running
        /// </summary>
        /// <param name="location">Path to database server</param>
        /// <param name="direction">Read or write mode</param>
        void Initialize(string location, ModelDirection direction);

        /// <summary>
        /// Gets or creates a test container
        /// </summary>
        /// <param name="spec">Specification for the container</param>
        /// <param name="deleteExisting">Indicator for deleting an existing container</param>
        void CreateTestContainer(TestContainerSpec spec, bool deleteExisting = false);

        void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record);

        /// <summary>
        /// Filter and aggregation options are optional and default to null.
        /// </summary>
        IReadOnlyList<DutContainer> ReadMeasurements(TestContainer container, MeasurementFilter filter = null, DataAggregationOptions options = null);

        IReadOnlyList<DutContainer> SelectRange(MeasurementRange range);

        /// <summary>
        /// Waits until all data is written to disk, if supported by implementation
        /// </summary>
        void Flush();

        void ExportData(string projectId, string testOrder, string destination);

        void ExportData(string projectId, string testOrder, List<string> dutNames, string destination);

        /// <summary>
        /// Export all given duts of a test container into new directory with its spec/name as name
        /// </summary>
        /// <param name="duts">Duts to export</param>
        /// <param name="destination">Path</param>
        void ExportData(IReadOnlyList<DutContainer> duts, string destination);

        TestContainerSpec GetContainerFromName(string name);

        TestContainer GetTestContainer(TestContainerSpec spec);

        string GetNameFromContainer(TestContainerSpec spec);

        void GetFirstAndLastDateOfMeasurements(TestContainerSpec spec);

        int GetNumberOfUniqueMeasurements(TestContainer container);

        long CreateDummyMeasurements(int numTestOrders, int numDuts, int numMeasurements, int numRecordsPerMeas, int delayInMs = 0);

        /// <summary>
        /// Clear current data
        /// </summary>
        void Clear();
    }
}
