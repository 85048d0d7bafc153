using System;
using System.Globalization;
using System.Xml;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// How a column sorts the lines of a report: the order and, when several columns sort, the
	/// priority (lower numbers sort first).
	/// </summary>
	public class RPSort : ICloneable
	{
		/// <summary>
		/// NONE leaves the lines unsorted by the column. The other names are spellings of the
		/// two directions used by the callers.
		/// </summary>
		public enum SortOrder
		{
			NONE = 0,
			Asc = 1,
			Desc = 2,
			ASCENDING = Asc,
			Ascending = Asc,
			DESCENDING = Desc,
			Descending = Desc
		}

		private SortOrder order = SortOrder.NONE;
		private int priority = 0;

		public RPSort()
		{
		}

		public RPSort(SortOrder order, int priority)
		{
			this.order = order;
			this.priority = priority;
		}

		public SortOrder Order
		{
			get { return order; }
			set { order = value; }
		}

		public int Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		public object Clone()
		{
			return new RPSort(order, priority);
		}

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("sort");
			element.SetAttribute("order", ((int) order) == (int) SortOrder.Asc ? "asc" : ((int) order) == (int) SortOrder.Desc ? "desc" : "none");
			element.SetAttribute("priority", priority.ToString(CultureInfo.InvariantCulture));
			return element;
		}

		public static RPSort FromXml(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			RPSort sort = new RPSort();
			switch (element.GetAttribute("order"))
			{
				case "asc":
					sort.order = SortOrder.Asc;
					break;
				case "desc":
					sort.order = SortOrder.Desc;
					break;
			}
			int p;
			if (int.TryParse(element.GetAttribute("priority"), NumberStyles.Integer, CultureInfo.InvariantCulture, out p))
			{
				sort.priority = p;
			}
			return sort;
		}
	}
}
