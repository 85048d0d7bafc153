using System.Collections;

namespace PelvoLin.ProcessModeler.Core.Reporting.Table
{
	/// <summary>
	/// One cell of a report line: the formatted value (null when the element has none) and the
	/// hyperlinks of the value.
	/// </summary>
	public class RPCell
	{
		private RPColumn column;
		private object value;
		private ICollection hyperlinks;

		public RPCell(RPColumn column, object value, ICollection hyperlinks)
		{
			this.column = column;
			this.value = value;
			this.hyperlinks = hyperlinks;
		}

		public RPColumn Column
		{
			get { return column; }
		}

		public object Value
		{
			get { return value; }
		}

		public ICollection Hyperlinks
		{
			get { return hyperlinks; }
		}

		public override string ToString()
		{
			return value == null ? string.Empty : value.ToString();
		}
	}
}
