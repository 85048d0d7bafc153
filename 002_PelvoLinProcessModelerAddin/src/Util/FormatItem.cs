namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// A picture format in the lists of the Save as Web settings: its short name, which the export
	/// takes, and the description that the list shows.
	/// </summary>
	public class FormatItem
	{
		private readonly string shortFormat;
		private readonly string description;

		public FormatItem(string shortFormat, string description)
		{
			this.shortFormat = shortFormat;
			this.description = description;
		}

		public string ShortFormat
		{
			get { return shortFormat; }
		}

		public override string ToString()
		{
			return description;
		}
	}
}
