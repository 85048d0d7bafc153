using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Import
{
	/// <summary>
	/// Import of several files at once; each file is an Item with the conversion that reads it.
	/// </summary>
	public class BatchImportForm : Form
	{
		/// <summary>
		/// How a file is read: the formats that the import takes (as ImportForm's technologies).
		/// </summary>
		public enum Conversion
		{
			None,
			BPEL,
			XPDL10,
			XPDL20,
			XLANGS,
			SimpleXml,
			Excel,
			PowerPoint,
			Word
		}
	}
}
