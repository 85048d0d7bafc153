namespace PelvoLin.ProcessModeler.Core.Simulation.Output
{
	/// <summary>
	/// One line of the statistics of a run: its caption, its value (a number, a text, or a list
	/// of FlowObjectData for the lowest and highest ones) and the number format of the value.
	/// </summary>
	public class Statistic
	{
		private string firstColumnName;
		private string numberFormat;
		private object value;

		public string FirstColumnName
		{
			get { return firstColumnName; }
			set { firstColumnName = value; }
		}

		public string NumberFormat
		{
			get { return numberFormat; }
			set { numberFormat = value; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}
}
