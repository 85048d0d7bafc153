using System;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Reporting.Query;
using PelvoLin.ProcessModeler.Core.Reporting.Table;

namespace PelvoLin.ProcessModeler.Core.Reporting
{
	/// <summary>
	/// A report definition: its name, the table's columns, the filter (query) the elements must
	/// pass, the grouping by name, and whether only elements on visible layers count.
	/// </summary>
	public class RPReport
	{
		public const string DefaultGrouping = "None";

		private string name = string.Empty;
		private string grouping = DefaultGrouping;
		private bool onlyVisibleLayers = false;
		private RPTable table = new RPTable();
		private RPQueryNode query;

		public string Name
		{
			get { return name; }
			set { name = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// The name of the grouping the lines are grouped by.
		/// </summary>
		public string Grouping
		{
			get { return grouping; }
			set { grouping = value == null ? DefaultGrouping : value; }
		}

		public bool OnlyVisibleLayers
		{
			get { return onlyVisibleLayers; }
			set { onlyVisibleLayers = value; }
		}

		public RPTable Table
		{
			get { return table; }
		}

		/// <summary>
		/// The filter of the report; null lets every element pass.
		/// </summary>
		public RPQueryNode Query
		{
			get { return query; }
			set { query = value; }
		}

		/// <summary>
		/// Makes this report a copy of the other one.
		/// </summary>
		public void Import(RPReport other)
		{
			name = other.name;
			grouping = other.grouping;
			onlyVisibleLayers = other.onlyVisibleLayers;
			table.Import(other.table);
			query = other.query == null ? null : other.query.Clone();
		}

		/// <summary>
		/// Empties the report: no name, columns or filter, no grouping.
		/// </summary>
		public void Reset()
		{
			name = string.Empty;
			grouping = DefaultGrouping;
			onlyVisibleLayers = false;
			table.Reset();
			query = null;
		}

		public RPReport Clone()
		{
			RPReport report = new RPReport();
			report.Import(this);
			return report;
		}

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("report");
			element.SetAttribute("name", name);
			element.SetAttribute("grouping", grouping);
			element.SetAttribute("onlyVisibleLayers", onlyVisibleLayers.ToString());
			element.AppendChild(table.ToXml(document));
			if (query != null)
			{
				XmlElement queryElement = document.CreateElement("query");
				queryElement.AppendChild(query.ToXml(document));
				element.AppendChild(queryElement);
			}
			return element;
		}

		public static RPReport FromXml(XmlElement element)
		{
			RPReport report = new RPReport();
			report.Name = element.GetAttribute("name");
			if (element.HasAttribute("grouping"))
			{
				report.Grouping = element.GetAttribute("grouping");
			}
			report.onlyVisibleLayers = element.GetAttribute("onlyVisibleLayers") == Boolean.TrueString;
			if (element["table"] != null)
			{
				report.table.FromXml(element["table"]);
			}
			XmlElement queryElement = element["query"];
			if (queryElement != null)
			{
				foreach (XmlNode node in queryElement.ChildNodes)
				{
					if (node is XmlElement)
					{
						report.query = RPQueryNode.FromXml((XmlElement) node);
						break;
					}
				}
			}
			return report;
		}
	}
}
