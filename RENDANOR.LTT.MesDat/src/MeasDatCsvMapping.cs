/*
 * Builds the CsvHelper class map that turns MeasurementRecordSet objects into CSV rows, along with
 * the converters it attaches to individual columns. The map's constructor takes three settings:
 * the column delimiter, the decimal separator for numeric columns, and the separator before the
 * milliseconds of time stamps. It hands the last two to one DoubleConverter and one
 * DateTimeConverter, which are shared by all their columns. Pass/fail status goes through
 * PassFailConverter. The dynamic attributes of a record are flattened into a single field whose
 * layout follows the attribute list passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

using RENDANOR.LTT.MesDat.ObjectModel;


namespace RENDANOR.LTT.MesDat
{  
    /// <summary>
    /// Every real column is mapped Optional, so reading a file that lacks one of these headers does
    /// not fail on it.
    /// </summary>
    public sealed class MeasDatCsvMapping : ClassMap<MeasurementRecordSet>
    {
        public MeasDatCsvMapping(List<string> dynamicAttributes,
                                 string delimiter,
                                 string decimalSeparator,
                                 string fractSecondSeparator) : base()
        {
            // One converter instance of each kind serves all its columns, so every numeric column
            // uses the same decimal separator.
            DoubleConverter doubleConv = new DoubleConverter(decimalSeparator);
            DateTimeConverter dateTimeConv = new DateTimeConverter(fractSecondSeparator);

            Map(m => m.TimeStamp).Optional().TypeConverter(dateTimeConv);
            Map(m => m.MeasID).Optional();
            Map(m => m.MeasName).Optional();
            Map(m => m.MeasVal).Optional().TypeConverter(doubleConv);
            Map(m => m.Status).Optional().TypeConverter<PassFailConverter>();
            Map(m => m.LimitMin).Optional().TypeConverter(doubleConv);
            Map(m => m.LimitMax).Optional().TypeConverter(doubleConv);
            Map(m => m.Unit).Optional();
            Map(m => m.Voltage).Optional().TypeConverter(doubleConv);
            Map(m => m.Temperature).Optional().TypeConverter(doubleConv);
            Map(m => m.Humidity).Optional().TypeConverter(doubleConv);
            Map(m => m.Runtime).Optional();
            Map(m => m.ElectricRuntime).Optional();
            Map(m => m.OpMode).Optional();
            Map(m => m.Cycles).Optional();
            Map(m => m.Station).Optional();

            // aggregated values
            Map(m => m.MeasValAverage).Optional().Ignore();
            // Ignore keeps the three aggregate members out of the CSV in both directions, whatever
            // Optional says.
            Map(m => m.MeasValMin).Optional().Ignore();
            Map(m => m.MeasValMax).Optional().Ignore();

            // Without an attribute list the dynamic attribute member gets no column at all.
            if (dynamicAttributes != null)
            {
                // All dynamic attribute values go into one field, joined with the column
                // delimiter, in the order of dynamicAttributes; attributes missing on a record are
                // written as empty values, so later values keep their position.
                Map(m => m.DynMeasurementAttributeValues)
                    .Optional()
                    .Convert(data => 
                    {
                        // data.Value is the whole record being written, not only the dictionary
                        // member, so the lambda reads the dictionary from it.
                        MeasurementRecordSet m = data.Value;
                        List<string> attVals = new List<string>();
                        foreach (string attrib in dynamicAttributes)
                        {
                            string val;
                            if (m.DynMeasurementAttributeValues.TryGetValue(attrib, out val))
                            {
                                attVals.Add(val);
                            }
                            else
                            {
                                attVals.Add(string.Empty);
                            }
                        }
                        // Example: attributes A, B, C, delimiter ';', and a record holding only
                        // A=1 and C=3 give the field text 1;;3.
                        return string.Join(delimiter, attVals);
                    });
            }
        }
    }

    /// <summary>
    /// Time stamps are written with the configured separator before the milliseconds, but reading
    /// accepts either comma or dot, so files written with either setting parse back.
    /// </summary>
    public class DateTimeConverter : DefaultTypeConverter
    {
        private string decimalSeparator;

        public DateTimeConverter(string decimalSeparator) : base()
        {
            this.decimalSeparator = decimalSeparator;
        }

        public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            // The separator is spliced into the pattern as given; with ',' the pattern becomes
            // dd.MM.yyyy HH:mm:ss,fff, and InvariantCulture keeps the rest fixed whatever the
            // machine culture is.
            return ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss" + this.decimalSeparator + "fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            DateTime value;
            String [] possibleDateFormatsWithMS = {"dd.MM.yyyy HH:mm:ss,fff", 
                                                   "yyyy-MM-dd HH:mm:ss,fff",
                                                   "dd.MM.yyyy HH:mm:ss.fff",
                                                   "yyyy-MM-dd HH:mm:ss.fff" };
            // Text that matches none of the four patterns yields DateTime.MinValue, because
            // TryParseExact sets value to its default on failure.
            DateTime.TryParseExact(text, possibleDateFormatsWithMS, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out value);
            return value;
        }
    }

    public class DoubleConverter : DefaultTypeConverter
    {
        private string decimalSeparator;

        public DoubleConverter(string decimalSeparator) : base()
        {
            this.decimalSeparator = decimalSeparator;
        }

        public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            // InvariantCulture itself is read-only, so a clone is needed before its decimal
            // separator can be set.
            System.Globalization.CultureInfo cultureInfo = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            cultureInfo.NumberFormat.NumberDecimalSeparator = decimalSeparator;
            // Example: 3.25 with separator ',' is written as 3,25.
            return ((double)value).ToString(cultureInfo);
        }

        public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            System.Globalization.CultureInfo cultureInfo = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            cultureInfo.NumberFormat.NumberDecimalSeparator = decimalSeparator;
            return Convert.ToDouble(text, cultureInfo);
        }
    }

    public class PassFailConverter : DefaultTypeConverter
    {
        public override string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            // Writes P for true and F for false.
            return ((bool)value ? "P" : "F"); 
	    }

        public override object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            // Only the exact uppercase text P reads as true; F, a lowercase p or any other text
            // reads as false.
            return (text.Equals("P") ? true : false);
        }
    }
}
