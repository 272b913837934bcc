/*
 * Compares strings in natural order, so digit runs compare by numeric value: "item2" splits into
 * "item", "2", "" and "item10" into "item", "10", "", and 2 < 10 puts "item2" first. Spaces are
 * removed before splitting, and each string's parts are cached in the dictionary for later calls.
 * Dispose clears that cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RENDANOR.Common
{

	public class NaturalSortComparer : IComparer, IComparer<string>, IDisposable
	{
		/// Initializes a new instance of the Natural Sort Comparer class.

		public NaturalSortComparer(bool inAscendingOrder = true)
		{
			this.isAscending = inAscendingOrder;
		}

		#region IComparer<string> Members

		public int Compare(object x, object y)
		{
			return StringCompare(x?.ToString(), y?.ToString());
		}

		int IComparer<string>.Compare(string x, string y)
		{
			return StringCompare(x, y);
		}

		#endregion IComparer<string> Members

		#region IDisposable Members

		public void Dispose()
		{
			table.Clear();
			table = null;
		}

		#endregion IDisposable Members
		private static int PartCompare(string left, string right)
		{

			int x, y;
			// Text parts, and digit runs too long for int, fall back to culture-sensitive string
			// comparison.
			if (!int.TryParse(left, out x))
				return left.CompareTo(right);

			if (!int.TryParse(right, out y))
				return left.CompareTo(right);

			return x.CompareTo(y);
		}
		private int StringCompare(string x, string y)
		{
			if (x == y)
			{
				// strings are equal.
				return 0;
			}

			// Nulls return before the direction flip, so they sort after all strings in either
			// order.
			if (x == null)
			{
				return 1;
			}

			if (y == null)
			{
				return -1;
			}

			string[] xparts;
			if (!table.TryGetValue(x, out xparts))
			{
				xparts =  Regex.Split(x.Replace(" ", string.Empty), @"([0-9]+)");
				table.Add(x, xparts);
			}

			string[] yparts;
			if (!table.TryGetValue(y, out yparts))
			{
				yparts = Regex.Split(y.Replace(" ", string.Empty), @"([0-9]+)");
				table.Add(y, yparts);
			}


			int nComparisonResult = -1;
			for (int i = 0; i < xparts.Length && i < yparts.Length; i++)
			{
				if (xparts[i] != yparts[i])
				{
					nComparisonResult = PartCompare(xparts[i], yparts[i]);
					return this.isAscending ? nComparisonResult : -nComparisonResult;
				}
			}

			// When every shared part matches, the string with fewer parts comes first.
			if (yparts.Length > xparts.Length)
			{
				nComparisonResult = -1;
			}
			else if (xparts.Length > yparts.Length)
			{
				nComparisonResult = 1;
			}
			else
			{
				nComparisonResult = 0;
			}


			return isAscending ? nComparisonResult : -nComparisonResult;
		}

		private Dictionary<string, string[]> table = new Dictionary<string, string[]>();

		private bool isAscending;
	}
}
