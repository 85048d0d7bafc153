/*
 * Holds the settings and content for one output sheet: a sheet name, a header color index, a
 * column list, and hashtables for data and formats. Each part is a plain get/set property.
 */
namespace PelvoLin.ProcessModeler.Addin.Simulation.Output
{
	using System;
	using System.Collections;

	public class DataCollector
	{
		private string sheetName = String.Empty;
		private ArrayList columns = new ArrayList();
		private Hashtable data = new Hashtable();
		private Hashtable formats = new Hashtable();
		private int headerColorIndex;

		public DataCollector()
		{
		}

		public int HeaderColorIndex
		{
			set { this.headerColorIndex = value; }
			get { return this.headerColorIndex; }
		}

		public string SheetName
		{
			set { this.sheetName = value; }
			get { return this.sheetName; }
		}

		public ArrayList Columns
		{
			// The setters replace whole collections without checks, so null can be assigned here
			// and in Formats and Data.
			set { this.columns = value; }
			get { return this.columns; }
		}

		public Hashtable Formats
		{
			set { this.formats = value; }
			get { return this.formats; }
		}

		public Hashtable Data
		{
			set { this.data = value; }
			get { return this.data; }
		}
	}
}
