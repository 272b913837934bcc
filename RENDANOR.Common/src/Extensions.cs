/*
 * Reads and writes ExpandoObject members by name through its dictionary view; reading a missing
 * name throws KeyNotFoundException, while writing adds or overwrites.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace RENDANOR.Common
{
    public static class Extensions
    {
        public static object GetExpandoValue(this ExpandoObject obj, string name)
        {
            return ((IDictionary<string, object>)obj)[name];
        }
        public static void SetExpandoValue(this ExpandoObject obj, string name, object value)
        {
            ((IDictionary<string, object>)obj)[name] = value;
        }
    }
}
