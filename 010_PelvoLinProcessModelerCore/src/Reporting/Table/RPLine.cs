using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// The line of one element in a report: one cell per column.
	/// </summary>
	public class RPLine
	{
		private BPMNObject element;
		private ArrayList cells = new ArrayList();

		public RPLine(BPMNObject element)
		{
			this.element = element;
		}

		public BPMNObject Element
		{
			get { return element; }
		}

		public ArrayList Cells
		{
			get { return cells; }
		}

		/// <summary>
		/// The line's first cell that has a value, for progress captions.
		/// </summary>
		public override string ToString()
		{
			foreach (RPCell cell in cells)
			{
				if (cell.Value != null && cell.ToString().Length > 0)
				{
					return cell.ToString();
				}
			}
			return string.Empty;
		}
	}
}
