using RENDANOR.TUI.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.TUI.Shared.Interfaces
{
    /// <summary>
    /// Interface for query data from DB and showing details on Measurements
    /// </summary>
    interface IMeasurementDataProvider
    {
        /// <summary>
        /// Flag if measurement details exist to show on MeasuredValuesInspector page
        /// </summary>
        bool CanBacktrace { get; set; }

        /// <summary>
        /// The overloads differ only in which filters they take; the filter properties below are
        /// set separately.
        /// </summary>
        List<Measurement> GetMeasurementsList();
        List<Measurement> GetMeasurementsList(string productId);
        List<Measurement> GetMeasurementsList(TimeSpan timespan);
        /// <summary>
        /// Return list of all avaiable measurements for a certain product within a specified timespan
        /// </summary>
        /// <param name="productId">Product Id</param>
        /// <param name="timespan">TimeSpan to calculate the time since now back</param>
        /// <returns>List of available measurements</returns>
        List<Measurement> GetMeasurementsList(string productId, TimeSpan timespan);
        List<Measurement> GetMeasurementsList(List<string> measurementsFilter);
        List<MeasurementValue> GetMeasurements();
        string ProductIdFilter { get; set; }
        List<string> MeasurementsFilter { get; set; }
        int MaxValues { get; set; }
        MeasurementDetails GetMeasurementDetails(string id);
        string GetMeasurementInfoText(string id);


    }
}
