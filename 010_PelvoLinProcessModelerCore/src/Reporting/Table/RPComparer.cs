using System;
using System.Collections;
using System.Globalization;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// Compares elements (or report lines, by their element) by the values of the sorting
	/// columns: columns with a sort order other than NONE, by ascending priority, each ascending
	/// or descending. Missing values come first in ascending order.
	/// </summary>
	public class RPComparer : IComparer
	{
		private ArrayList sortColumns = new ArrayList();

		public RPComparer(ICollection columns)
		{
			foreach (RPColumn column in columns)
			{
				if (column.Sort != null && column.Sort.Order != RPSort.SortOrder.NONE)
				{
					sortColumns.Add(column);
				}
			}
			// ArrayList.Sort is not stable, so equal priorities keep the column order through the
			// index as second key.
			ArrayList ordered = new ArrayList(sortColumns);
			sortColumns.Sort(new PriorityComparer(ordered));
		}

		public int Compare(object x, object y)
		{
			BPMNObject a = x is RPLine ? ((RPLine) x).Element : x as BPMNObject;
			BPMNObject b = y is RPLine ? ((RPLine) y).Element : y as BPMNObject;
			foreach (RPColumn column in sortColumns)
			{
				int result = CompareValues(column.RootTarget.GetValue(a), column.RootTarget.GetValue(b));
				if (result != 0)
				{
					return column.Sort.Order == RPSort.SortOrder.Desc ? -result : result;
				}
			}
			return 0;
		}

		/// <summary>
		/// Numbers and dates compare by value, anything else by its text in the current culture.
		/// </summary>
		public static int CompareValues(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == null ? (b == null ? 0 : -1) : 1;
			}
			if (a is DateTime && b is DateTime)
			{
				return ((DateTime) a).CompareTo((DateTime) b);
			}
			double da, db;
			if (IsNumber(a, out da) && IsNumber(b, out db))
			{
				return da.CompareTo(db);
			}
			return String.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
		}

		private static bool IsNumber(object value, out double number)
		{
			number = 0;
			if (value is int || value is long || value is double || value is float || value is decimal || value is short)
			{
				number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		private class PriorityComparer : IComparer
		{
			private ArrayList order;

			public PriorityComparer(ArrayList order)
			{
				this.order = order;
			}

			public int Compare(object x, object y)
			{
				int result = ((RPColumn) x).Sort.Priority.CompareTo(((RPColumn) y).Sort.Priority);
				return result != 0 ? result : order.IndexOf(x).CompareTo(order.IndexOf(y));
			}
		}
	}
}
