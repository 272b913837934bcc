/*
 * Stores named values under a group key in an observable list, so UI bindings can follow both item
 * changes and list changes. EnvVars finds entries by exact group and name, and maps a null or
 * empty group to DefaultGroup before every lookup. SetValue adds a missing pair or updates the
 * existing one. GetValue reads a pair. ClearGroup drops every entry of a group.
 */
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RENDANOR.TUI.Models
{
    /// <summary>
    /// ExpandableObjectConverter lets property grids show Group, Name and Value as sub-items.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EnvVar : PropertyChangedBase
    {
        private object _value;
        private string _group = string.Empty;
        private string _name = string.Empty;
        private const string propGroup = "Group";
        private const string propName = "Name";
        private const string propValue = "Value";

        public EnvVar()
        {
        }

        /// <summary>
        /// Chains to the empty constructor and then assigns through the setters, so each value
        /// passes through ChangePropertyValue.
        /// </summary>
        public EnvVar(string group, string name, object value)
            : this()
        {
            Group = group;
            Name = name;
            Value = value;
        }

        public string Group
        {
            get
            {
                return _group;
            }

            set
            {
                ChangePropertyValue(propGroup, ref _group, ref value);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                ChangePropertyValue(propName, ref _name, ref value);
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }

            set
            {
                ChangePropertyValue(propValue, ref _value, ref value);
            }
        }
    }

    public class EnvVars: ObservableCollection<EnvVar>
    {
        /// <summary>
        /// Only the first entry matching both keys is touched, so SetValue never creates a second
        /// entry for an existing pair.
        /// </summary>
        public void SetValue(string groupname, string valuename, object value)
        {
            if (string.IsNullOrEmpty(groupname))
                groupname = DefaultGroup;
            // The match uses string ==, which is ordinal and case-sensitive, so "Net" and "net"
            // are separate groups.
            var item = ((from i in this where i.Group == groupname && i.Name == valuename
                     select i)).FirstOrDefault();
            if (item == null)
            {
                item = new EnvVar(groupname, valuename, value);
                Add(item);
            }
            else
            {
                // Both sides are object, so != compares references. A newly boxed 5 differs from a
                // stored boxed 5 and is still assigned.
                if (item.Value != value)
                    item.Value = value;
            }
        }

        /// <summary>
        /// Returns the EnvVar itself rather than its Value. Returns null when the pair is absent.
        /// </summary>
        public EnvVar GetValue(string groupname, string valuename)
        {
            if(string.IsNullOrEmpty(groupname))
                groupname = DefaultGroup;
            return ((from i in this
                         where i.Group == groupname && i.Name == valuename
                         select i)).FirstOrDefault();
        }

        public void ClearGroup(string groupname)
        {
            if(string.IsNullOrEmpty(groupname))
                groupname = DefaultGroup;
            var items = from i in this where i.Group == groupname select i;
            // ToList snapshots the matches before removal. Removing while enumerating the lazy
            // query over this collection would throw InvalidOperationException.
            foreach (var item in items.ToList())
            {
                Remove(item);
            }
        }

        public EnvVars()
        {
            // With DefaultGroup "", a call such as SetValue(null, "X", 1) stores an entry with
            // Group "".
            DefaultGroup = "";
        }

        public string DefaultGroup { get; set; }
    }
}
