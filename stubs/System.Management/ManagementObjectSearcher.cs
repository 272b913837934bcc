// Stand-in for System.Management's WMI query classes: answers the WQL queries of the hardware-info library from /proc, /sys and the host name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Runs a "SELECT ... FROM class" query of the root\CIMV2 namespace against this machine.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _scope;
        private readonly string _query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _scope = scope;
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!string.Equals(_scope, "root\\CIMV2", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Scope not answered here: " + _scope);
            var match = Regex.Match(_query, @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new NotSupportedException("Query not answered here: " + _query);
            return new ManagementObjectCollection(MachineData.Rows(match.Groups[1].Value).Select(r => new ManagementObject(r)).ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One row of a query result. A property this machine has no data for is null.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public object this[string propertyName] => _properties[propertyName];
    }
}
