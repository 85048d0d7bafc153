/*
 * Holds one group of a report table: the group object it is headed by, and the lines that callers
 * fill through Lines and read back by index.
 */
using System.Collections;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// A group of report lines under a group object.
	/// </summary>
	public class RPGroup
	{
		private RPGroupObject groupObject;
		private ArrayList lines = new ArrayList();

		public RPGroup(RPGroupObject groupObject)
		{
			this.groupObject = groupObject;
		}

		public RPGroupObject GroupObject
		{
			get { return groupObject; }
		}

		public ArrayList Lines
		{
			get { return lines; }
		}

		public RPLine GetLine(int index)
		{
			// The list is untyped, so this cast expects only RPLine entries; an index outside the
			// list makes ArrayList throw ArgumentOutOfRangeException.
			return (RPLine) lines[index];
		}

		public override string ToString()
		{
			// Gives the group object's text, which RPGroupObject never leaves null.
			return groupObject.ToString();
		}
	}
}
