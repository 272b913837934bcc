/*
 * A single log record whose timestamp is taken at construction, since both field-setting
 * constructors chain to the parameterless one that reads DateTime.Now. ToString renders it as one
 * tab-separated line of seven columns: timestamp, type, name, source, infotext, value and errors.
 * GetHeaderString returns column titles in the same order, so the two can serve as the header and
 * rows of a tab-delimited file.
 */
using System;

namespace RENDANOR.TUI.Models
{

    public class LogItem
    {
        public LogItem()
        {
            Timestamp = DateTime.Now;
        }

        public DateTime Timestamp { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Source { get; set; }

        public string Infotext { get; set; }

        public string Value { get; set; }

        public int Errors { get; set; }

        public LogItem(string type, string name, string source, string infotext, string value) : this()
        {
            Type = type;
            Name = name;
            Source = source;
            Infotext = infotext;
            Value = value;
        }

        public LogItem(string type, string name, string source, string infotext, string value, int errors) : this()
        {
            Type = type;
            Name = name;
            Source = source;
            Infotext = infotext;
            Value = value;
            Errors = errors;
        }

        /// <summary>
        /// The tab-separated form, also used by string formatting and bindings.
        /// </summary>
        public override string ToString()
        {
            // The timestamp uses a 24-hour clock with second resolution; null text fields print as
            // empty columns, keeping the column count at seven.
            return $"{Timestamp.ToString("yyyy-MM-dd HH:mm:ss")}\t{Type}\t{Name}\t{Source}\t{Infotext}\t{Value}\t{Errors}";
        }

        public string GetHeaderString()
        {
            return $"{"DateTime"}\t{"Type"}\t{"Name"}\t{"Source"}\t{"Infotext"}\t{"Value"}\t{"Errors"}";
        }
    }
}
