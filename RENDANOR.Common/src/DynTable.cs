/*
 * A table whose rows are ExpandoObjects keyed by column name; AddRecord checks a row against the
 * column count and appends it to the observable Records, moving the append onto the WPF dispatcher
 * when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;

namespace RENDANOR.Common
{
	public class DynTable : IDynTable
	{
		public IList<string> ColumnNames { get { return DataAttributes.ColumNames; } }

		public DynTableDataAttributes DataAttributes { get; private set; }

		public DynRecord Records { get; private set; }

		public DynTable(DynTableDataAttributes attrib)
		{
			DataAttributes = attrib;
			Records = new DynRecord();
		}

		public DynTable(string[] columns)
		{
			DataAttributes = new DynTableDataAttributes();
			DataAttributes.ColumNames = columns;
			Records = new DynRecord();
		}


		public void AddRecord(object[] record)
		{
			if (record == null) return;
			if (record.Length != ColumnNames.Count)
				throw new Exception("Number of record elements do not match number of columns");

			dynamic rec = new ExpandoObject();
			for (int i=0; i< ColumnNames.Count; i++)
			{
				((IDictionary<string, object>)rec).Add(ColumnNames[i], record[i]);
			}

			// Off the UI thread the add is queued with Send priority and not awaited, so the row
			// may not yet be in Records when this returns.
			if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
				Application.Current.Dispatcher.InvokeAsync( 
														() => { Records.Add(rec); }, 
														System.Windows.Threading.DispatcherPriority.Send);
			else
				Records.Add(rec);
		}
		public void  Clear()
		{
			Records.Clear();
		}
	}
}
