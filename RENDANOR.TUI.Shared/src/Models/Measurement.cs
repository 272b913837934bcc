/*
 * Model types for measured values. A Measurement groups the values recorded under one id with its
 * name and product id. Measurements is an observable list of them, looked up by id. Callers add
 * data through Measurements.AddMeasurement, which finds or creates the matching Measurement and
 * appends a MeasurementValue carrying its own id, timestamp, serial number and limits.
 * MeasurementDetails bundles one value with its Measurement and ExecutionResult. AddValue raises
 * no change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using RENDANOR.TUI.Shared.Base;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// Measured values
    /// </summary>
    public class Measurement : PropertyChangedBase
    {

        private string _id = string.Empty;
        private string _name = string.Empty;
        private string _productId = string.Empty;
        private List<MeasurementValue> _data = new List<MeasurementValue>();

        public string Id
        {
            get { return _id; }
            set { ChangePropertyValue("Id", ref _id, ref value); }
        }

        public string Name
        {
            get { return _name; }
            set { ChangePropertyValue("Name", ref _name, ref value); }
        }

        public string ProductId
        {
            get { return _productId; }
            set { ChangePropertyValue("ProductId", ref _productId, ref value); }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers can modify it directly without any change
        /// notification being raised.
        /// </summary>
        public List<MeasurementValue> Values
        {
            get { return _data; }
        }

        public Measurement() { }

        public Measurement(string id, string name, string productId)
        {
            Id = id;
            Name = name;
            ProductId = productId;
        }

        public void Clear()
        {
            _data.Clear();
            OnPropertyChanged("Data");
        }

        public void AddValue(MeasurementValue val)
        {
            _data.Add(val);
        }

        /// <summary>
        /// Passing an empty id makes the MeasurementValue constructor generate a new GUID; the
        /// timestamp is the current time.
        /// </summary>
        public void AddValue(double val)
        {
            AddValue(new MeasurementValue(val, ""));
        }

        public void AddValue(double val, DateTime timestamp)
        {
            AddValue(new MeasurementValue(val, timestamp, ""));
        }

        public void AddValue(double val, DateTime timestamp, string serialnr, string id)
        {
            AddValue(new MeasurementValue(val, timestamp, serialnr, id));
        }

        /// <summary>
        /// Takes the high limit before the low one, while the MeasurementValue constructor takes
        /// low before high; the call below swaps them, so both orders must be kept in step if
        /// either signature changes.
        /// </summary>
        public void AddValue(double val, double limhi, double limlo, double nominal, DateTime timestamp, string serialnr, string id)
        {
            AddValue(new MeasurementValue(val, limlo, limhi, nominal, timestamp, serialnr, id));
        }

    }


    public class MeasurementDetails
    {

        public string Id { get; set; }

        public string Infotext { get; set; }

        public MeasurementValue Value { get; set; }
        
        public Measurement MeasurementInfo { get; set; }
        
        public ExecutionResult Result { get; set; }
    }



    /// <summary>
    /// Hold all measurements for a device/specimen
    /// </summary>
    public class Measurements : ObservableCollection<Measurement>
    {
        public Measurements() { }

        /// <summary>
        /// Values without an id are dropped. A new id creates a Measurement with the given name and
        /// product id. Later calls with the same id reuse it without changing those fields, so two
        /// calls with id "a" give one Measurement holding two values, each with a fresh GUID and
        /// the current time.
        /// </summary>
        public void AddMeasurement(string id, string productId, string name, double value, double? limitHigh, double? limitLow, bool? inRange)
        {
            if (string.IsNullOrEmpty(id))
            {
                return; // Id must not be empty
            }

            Measurement m = this.Where(item => item.Id == id).FirstOrDefault();
            
            if (m == null)
            {
                m = new Measurement(id, name, productId);
                Add(m);
            }

            m.AddValue(value);

        }

        public void RemoveMeasurement(string id)
        {
            // Only a null id is rejected; an empty id is looked up like any other, and only the
            // first match is removed.
            if (id == null)
            {
                return;
            }

            Measurement m = this.Where(item => item.Id == id).FirstOrDefault();

            if (m != null)
            {
                Remove(m);
            }
        }
    }


    public class MeasurementValue
    {
        /// <summary>
        /// Same as TestStep.Id (GUID) for TestStep from which the value is taken
        /// </summary>
        public string Id
        {
            get; set;
        }

        /// <summary>
        /// Measured value, max resolution double
        /// </summary>
        public double Value
        {
            get; set;
        }

        public DateTime Timestamp
        {
            get; set;
        }

        /// <summary>
        /// Serial number of tested device if available
        /// </summary>
        public string SerialNr
        {
            get; set;
        }

        public double LimitLow { get; set; }

        public double LimitHigh { get; set; }

        public double Nominal { get; set; }

        /// <summary>
        /// Only this constructor sets the value and both limits to NaN; the others leave limits
        /// they are not given at 0, so a limit of 0 can mean either no limit or a real bound of
        /// zero.
        /// </summary>
        public MeasurementValue()
        {
            Timestamp = DateTime.Now;
            Value = double.NaN;
            LimitHigh = double.NaN;
            LimitLow = double.NaN;
            SerialNr = string.Empty;
            Id = Guid.NewGuid().ToString();
        }


        /// <summary>
        /// A null or empty id is replaced by a new GUID. A call with (value, "text") binds here, so
        /// the text is taken as an id, not a serial number.
        /// </summary>
        public MeasurementValue(double val, string id = "")
        {
            Id = (string.IsNullOrEmpty(id)) ? Guid.NewGuid().ToString() : id; // Set id or create new
            Value = val;
            Timestamp = DateTime.Now;
            SerialNr = string.Empty;
        }


        public MeasurementValue(double val, DateTime timestamp, string id = "")
        {
            Id = (string.IsNullOrEmpty(id)) ? Guid.NewGuid().ToString() : id; // Set id or create new
            Value = val;
            Timestamp = timestamp;
            SerialNr = string.Empty;
        }


        public MeasurementValue(double val, DateTime timestamp, string serial, string id = "")
        {
            Id = (string.IsNullOrEmpty(id)) ? Guid.NewGuid().ToString() : id; // Set id or create new
            Value = val;
            Timestamp = timestamp;
            SerialNr = serial;
        }


        public MeasurementValue(double val, double limitLow, double limitHigh, double nominal, DateTime timestamp, string serial, string id = "")
        {
            Id = (string.IsNullOrEmpty(id)) ? Guid.NewGuid().ToString() : id; // Set id or create new
            Value = val;
            Timestamp = timestamp;
            SerialNr = serial;
            LimitLow = limitLow;
            LimitHigh = limitHigh;
            Nominal = nominal;
        }
        

        public MeasurementValue(double val, string serial, string id = "")
        {
            Id = (string.IsNullOrEmpty(id)) ? Guid.NewGuid().ToString() : id; // Set id or create new
            Value = val;
            SerialNr = serial;
            Timestamp = DateTime.Now;
        }
    }


}
