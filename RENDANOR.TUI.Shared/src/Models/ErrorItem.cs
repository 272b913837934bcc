/*
 * Extends LogItem with a Counter that starts at 0 and is appended to the text form. It can also
 * copy the fields of another LogItem into itself.
 */
namespace RENDANOR.TUI.Models
{
    public class ErrorItem: LogItem
    {
        public int Counter { get; set; }
        
        public ErrorItem()
        {
            Counter = 0;
        }

        public ErrorItem(string type,string name,string source,string infotext,string value)
            :this()
        {
            Type = type;
            Name = name;
            Source = source;
            Infotext = infotext;
            Value = value;
        }

        /// <summary>
        /// Unlike the five-argument form, this also sets Errors. Counter is 0 either way.
        /// </summary>
        public ErrorItem(string type, string name, string source, string infotext, string value, int errors)
            : this()
        {
            Type = type;
            Name = name;
            Source = source;
            Infotext = infotext;
            Value = value;
            Errors = errors;
            Counter = 0;
        }

        public override string ToString()
        {
            // Appends a tab and the counter, so base text "A" with Counter 3 becomes "A\t3".
            return base.ToString()+"\t"+Counter.ToString();
        }

        /// <summary>
        /// Counter is not copied, so an imported item keeps its own count.
        /// </summary>
        public void ImportLogItem(LogItem item)
        {
            Errors = item.Errors;
            Infotext = item.Infotext;
            Name = item.Name;
            Source = item.Source;
            Timestamp = item.Timestamp;
            Type = item.Type;
            Value = item.Value;
        }
    }
}
