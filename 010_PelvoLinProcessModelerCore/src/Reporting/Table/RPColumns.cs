using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Reporting.Target;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// The ordered columns of a report or documentation table.
	/// </summary>
	public class RPColumns
	{
		private ArrayList columns = new ArrayList();
		private bool fullQualifiedColumnNames = false;

		public ArrayList Columns
		{
			get { return columns; }
		}

		/// <summary>
		/// Whether the column headers are the targets' full qualified names.
		/// </summary>
		public bool FullQualifiedColumnNames
		{
			get { return fullQualifiedColumnNames; }
			set { fullQualifiedColumnNames = value; }
		}

		/// <summary>
		/// Adds a column for the target at the end; a target that already has a column is not
		/// added twice.
		/// </summary>
		public RPColumn AddColumn(RPRootTarget rootTarget)
		{
			return AddColumn(rootTarget, null);
		}

		public RPColumn AddColumn(RPRootTarget rootTarget, RPSort sort)
		{
			if (rootTarget == null)
			{
				return null;
			}
			foreach (RPColumn existing in columns)
			{
				if (existing.RootTarget.Equals(rootTarget))
				{
					if (sort != null)
					{
						existing.Sort = sort;
					}
					return existing;
				}
			}
			RPColumn column = new RPColumn(rootTarget, this);
			column.Sort = sort;
			columns.Add(column);
			return column;
		}

		public bool CanRemoveColumn(int index)
		{
			return index >= 0 && index < columns.Count;
		}

		public void RemoveColumn(int index)
		{
			if (CanRemoveColumn(index))
			{
				columns.RemoveAt(index);
			}
		}

		public bool CanMoveColumnUp(int index)
		{
			return index > 0 && index < columns.Count;
		}

		public bool CanMoveColumnDown(int index)
		{
			return index >= 0 && index < columns.Count - 1;
		}

		public void MoveColumnUp(int index)
		{
			if (CanMoveColumnUp(index))
			{
				object column = columns[index];
				columns[index] = columns[index - 1];
				columns[index - 1] = column;
			}
		}

		public void MoveColumnDown(int index)
		{
			if (CanMoveColumnDown(index))
			{
				object column = columns[index];
				columns[index] = columns[index + 1];
				columns[index + 1] = column;
			}
		}

		/// <summary>
		/// Replaces the columns and settings with copies of those of the other columns.
		/// </summary>
		public virtual void Import(RPColumns other)
		{
			columns.Clear();
			fullQualifiedColumnNames = other.fullQualifiedColumnNames;
			foreach (RPColumn column in other.columns)
			{
				columns.Add(column.Clone(this));
			}
		}

		public virtual void Reset()
		{
			columns.Clear();
			fullQualifiedColumnNames = false;
		}

		protected void WriteColumns(XmlElement element)
		{
			element.SetAttribute("fullQualifiedNames", fullQualifiedColumnNames.ToString());
			foreach (RPColumn column in columns)
			{
				element.AppendChild(column.ToXml(element.OwnerDocument));
			}
		}

		protected void ReadColumns(XmlElement element)
		{
			Reset();
			fullQualifiedColumnNames = element.GetAttribute("fullQualifiedNames") == Boolean.TrueString;
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement && node.Name == "column")
				{
					RPColumn column = RPColumn.FromXml((XmlElement) node, this);
					if (column != null)
					{
						columns.Add(column);
					}
				}
			}
		}
	}
}
