/*
 * Holds a table's rows as observable ExpandoObjects, one per record.
 */
using System.Collections.ObjectModel;
using System.Dynamic;

namespace RENDANOR.Common
{
    public class DynRecord : ObservableCollection<ExpandoObject>
    {
        public DynRecord() 
        {
        }
    }
}
