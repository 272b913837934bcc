/*
 * Two warning types: AppWarnings is an observable list of plain strings that bindings can watch,
 * and ApplicationWarning holds one warning's key, message, hint and the UI commands that act on
 * it.
 */
using System;
using System.Collections.ObjectModel;



namespace RENDANOR.TUI.Models
{
    using RENDANOR.TUI.Shared.Services.CommandService;
    using NLog;
    using System.Linq;

    [Serializable()]
    public class AppWarnings : ObservableCollection<string>
    {
        public override string ToString()
        {
            // Joins with a comma and a space, so ["Low disk", "No link"] gives "Low disk, No
            // link"; an empty collection gives an empty string.
            return string.Join(", ", this);
        }
    }

    public class ApplicationWarning
    {
        public ApplicationWarning() {
            // Stamped with local time when the object is made.
            this.Timestamp = DateTime.Now;
        }
        public string Key { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Hint { get; set; }
        public IUiCommand ResolverCommand { get; set; }
        public IUiCommand ClearWarningCommand { get; set; }
        public IUiCommand SuppressWarningCommand { get; set; }
    }
}
