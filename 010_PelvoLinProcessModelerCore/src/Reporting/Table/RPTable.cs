using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// The table of a report: its columns and, once created from the grouped elements, its groups
	/// of lines.
	/// </summary>
	public class RPTable : RPColumns
	{
		private bool exportHyperlinks = false;
		private ArrayList groupes = new ArrayList();

		public bool ExportHyperlinks
		{
			get { return exportHyperlinks; }
			set { exportHyperlinks = value; }
		}

		/// <summary>
		/// The groups made by the last CreateGroups, in group order.
		/// </summary>
		public ArrayList Groupes
		{
			get { return groupes; }
		}

		public RPGroup GetGroup(int index)
		{
			return (RPGroup) groupes[index];
		}

		/// <summary>
		/// The format of each column, in column order.
		/// </summary>
		public ArrayList GetColumnsFormat()
		{
			ArrayList formats = new ArrayList();
			foreach (RPColumn column in Columns)
			{
				formats.Add(column.Format);
			}
			return formats;
		}

		/// <summary>
		/// Makes the groups from a map of group object to its elements: one line per element that
		/// at least one column applies to, the lines sorted by the sorting columns, the groups by
		/// their group objects. Groups without lines are kept, so a pool or lane without elements
		/// still shows.
		/// </summary>
		public void CreateGroups(Hashtable elementsByGroup)
		{
			groupes.Clear();
			ArrayList groupObjects = new ArrayList(elementsByGroup.Keys);
			groupObjects.Sort();
			RPComparer comparer = new RPComparer(Columns);
			foreach (RPGroupObject groupObject in groupObjects)
			{
				RPGroup group = new RPGroup(groupObject);
				ArrayList elements = new ArrayList();
				foreach (BPMNObject element in (ICollection) elementsByGroup[groupObject])
				{
					if (AnyColumnApplies(element) && !elements.Contains(element))
					{
						elements.Add(element);
					}
				}
				// Stable order for equal sort keys: the order in which the elements came.
				ArrayList original = new ArrayList(elements);
				elements.Sort(new StableComparer(comparer, original));
				foreach (BPMNObject element in elements)
				{
					RPLine line = new RPLine(element);
					foreach (RPColumn column in Columns)
					{
						line.Cells.Add(column.MakeCell(element, exportHyperlinks));
					}
					group.Lines.Add(line);
				}
				groupes.Add(group);
			}
		}

		private bool AnyColumnApplies(BPMNObject element)
		{
			foreach (RPColumn column in Columns)
			{
				if (column.RootTarget.AppliesTo(element))
				{
					return true;
				}
			}
			return false;
		}

		public override void Import(RPColumns other)
		{
			base.Import(other);
			groupes.Clear();
			if (other is RPTable)
			{
				exportHyperlinks = ((RPTable) other).exportHyperlinks;
			}
		}

		public override void Reset()
		{
			base.Reset();
			exportHyperlinks = false;
			groupes.Clear();
		}

		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement("table");
			element.SetAttribute("exportHyperlinks", exportHyperlinks.ToString());
			WriteColumns(element);
			return element;
		}

		public void FromXml(XmlElement element)
		{
			ReadColumns(element);
			exportHyperlinks = element.GetAttribute("exportHyperlinks") == Boolean.TrueString;
		}

		private class StableComparer : IComparer
		{
			private IComparer comparer;
			private ArrayList original;

			public StableComparer(IComparer comparer, ArrayList original)
			{
				this.comparer = comparer;
				this.original = original;
			}

			public int Compare(object x, object y)
			{
				int result = comparer.Compare(x, y);
				return result != 0 ? result : original.IndexOf(x).CompareTo(original.IndexOf(y));
			}
		}
	}
}
