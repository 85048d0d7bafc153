using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Format;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// A column of a report: the target whose values it shows, their format and how the column
	/// sorts the lines.
	/// </summary>
	public class RPColumn
	{
		private RPRootTarget rootTarget;
		private RPColumns columns;
		private RPValueFormat format;
		private RPSort sort;

		public RPColumn(RPRootTarget rootTarget, RPColumns columns)
		{
			this.rootTarget = rootTarget;
			this.columns = columns;
			this.format = RPValueFormat.MakeFormat(rootTarget.ValueTypeName);
		}

		public RPRootTarget RootTarget
		{
			get { return rootTarget; }
		}

		/// <summary>
		/// The columns this column belongs to; null for a column made only to sort.
		/// </summary>
		public RPColumns Columns
		{
			get { return columns; }
			set { columns = value; }
		}

		public RPValueFormat Format
		{
			get { return format; }
			set { format = value; }
		}

		public RPSort Sort
		{
			get { return sort; }
			set { sort = value; }
		}

		/// <summary>
		/// The header of the column: the target's export name when the columns show full
		/// qualified names, otherwise the localized name of the target's attribute.
		/// </summary>
		public string Name
		{
			get
			{
				if (columns != null && columns.FullQualifiedColumnNames)
				{
					return rootTarget.GetFullQualifiedExportName();
				}
				return rootTarget.LocalizedName;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// The cell of this column for an element: the formatted value and, if the table exports
		/// hyperlinks, the value's hyperlinks.
		/// </summary>
		public RPCell MakeCell(BPMNObject bpmnObject, bool exportHyperlinks)
		{
			object value = format == null ? rootTarget.GetValue(bpmnObject) : format.Format(rootTarget.GetValue(bpmnObject));
			ICollection hyperlinks = exportHyperlinks ? rootTarget.GetHyperlinks(bpmnObject) : null;
			return new RPCell(this, value, hyperlinks);
		}

		public RPColumn Clone(RPColumns owner)
		{
			RPColumn column = new RPColumn(rootTarget, owner);
			column.format = format == null ? null : (RPValueFormat) format.Clone();
			column.sort = sort == null ? null : (RPSort) sort.Clone();
			return column;
		}

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("column");
			element.SetAttribute("target", rootTarget.GetFullQualifiedExportName());
			if (format != null)
			{
				element.AppendChild(format.ToXml(document));
			}
			if (sort != null)
			{
				element.AppendChild(sort.ToXml(document));
			}
			return element;
		}

		/// <summary>
		/// Reads a column written by ToXml; null when its target cannot be made.
		/// </summary>
		public static RPColumn FromXml(XmlElement element, RPColumns owner)
		{
			RPRootTarget target = RPRootTarget.MakeTarget(element.GetAttribute("target"));
			if (target == null)
			{
				return null;
			}
			RPColumn column = new RPColumn(target, owner);
			RPValueFormat format = RPValueFormat.FromXml(element["format"]);
			if (format != null)
			{
				column.format = format;
			}
			column.sort = RPSort.FromXml(element["sort"]);
			return column;
		}
	}
}
