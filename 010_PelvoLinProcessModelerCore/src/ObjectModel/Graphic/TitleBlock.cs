namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// What the title block of a page says.
	/// </summary>
	public class TitleBlock
	{
		private string type;
		private string status;
		private string desc;

		public string Type
		{
			get { return type; }
			set { type = value; }
		}

		public string Status
		{
			get { return status; }
			set { status = value; }
		}

		public string Desc
		{
			get { return desc; }
			set { desc = value; }
		}
	}
}
