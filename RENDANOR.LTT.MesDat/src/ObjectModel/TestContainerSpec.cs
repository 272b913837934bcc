using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    /// <summary>
    /// Identifies a container by prefix, station, project, test order and DUT.
    /// </summary>
    public class TestContainerSpec
    {
        /// <summary>
        /// Prefix for db collection identification, for future use  
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Joins decided ProjectID and TestOrderID.
        /// </summary>
        /// <param name="separator">Separator</param>
        /// <returns>Joined String</returns>
        public string GetPidOid(string separator)
        {
            // Example: ProjectID "P1", TestOrderID "O7" and separator "/" give "P1/O7"; with null
            // or empty ProjectID only "O7" is returned, without separator.
            if (!string.IsNullOrEmpty(this.ProjectID))
            {
                return $"{this.ProjectID}{separator}{this.TestOrderID}";
            }
            else
            {
                return this.TestOrderID;
            }          
        }

        /// <summary>
        /// Test station ID
        /// </summary>
        public string StationID { get; set; }

        /// <summary>
        /// Project ID to group one or more test orders
        /// </summary>
        public string ProjectID { get; set; }

        /// <summary>
        /// Unique order ID of test order
        /// </summary>
        public string TestOrderID { get; set; }

        /// <summary>
        /// Type of tested DUT
        /// </summary>
        public string DutType { get; set; }

        /// <summary>
        /// Unique DUT name of tested product (usually serial number) 
        /// </summary>
        public string DutName { get; set; }

        /// <summary>
        /// Buffer, if any kind of container has been reused 
        /// </summary>
        public bool IsFallback { get; set; }

        /// <summary>
        /// Buffer, if any kind of container has been reused 
        /// </summary>
        public string OriginalContainerName { get; set; }

        public IList<Measurement> Measurements { get; set;}

        /// <summary>
        /// Initialize default container spec
        /// </summary>
        public TestContainerSpec()
        {
            // Identifying strings start empty, not null; OriginalContainerName and Measurements
            // stay null.
            this.Prefix = string.Empty;
            this.StationID = string.Empty;
            this.ProjectID = string.Empty;
            this.TestOrderID = string.Empty;
            this.DutType = string.Empty;
            this.DutName = string.Empty;
            this.IsFallback = false;
        }

        public TestContainerSpec(TestContainerSpec spec)
        {
            // Copies every field except Measurements, which stays null; a null spec throws
            // NullReferenceException.
            this.Prefix = spec.Prefix;
            this.StationID = spec.StationID;
            this.ProjectID = spec.ProjectID;
            this.TestOrderID = spec.TestOrderID;
            this.DutType = spec.DutType;
            this.DutName = spec.DutName;
            this.IsFallback = spec.IsFallback;
            this.OriginalContainerName = spec.OriginalContainerName;
        }

        public override string ToString()
        {
            // Comma-separated key=value list of all fields except Measurements.
            return $"StationID={this.StationID},ProjectID={this.ProjectID},TestOrderID={this.TestOrderID},DutType={this.DutType},DutName={this.DutName},IsFallback={this.IsFallback},OriginalContainerName={this.OriginalContainerName},Prefix={this.Prefix}";
        }
    }
}
