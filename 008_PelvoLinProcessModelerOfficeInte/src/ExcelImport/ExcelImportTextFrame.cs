/*
 * Copies the text, alignment, orientation and margins of an Excel text frame once, in the
 * constructor, so the getters do not call Excel. If a read fails, that field and every field read
 * after it keep their defaults: margins 0, horizontal orientation and the enum default for
 * alignment.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	using Excel = Interop.Excel;
	using Office = Microsoft.Office.Core;

	/// <summary>
	/// Summary description for ExcelImportTextFrame.
	/// </summary>
	public class ExcelImportTextFrame : IOfficeImportTextFrame
	{
		private ExcelImportText excelImportText;

		private ImportVerticalAlignment vAlign;
		private ImportHorizontalAlignment hAlign;
		private float marginTop;
		private float marginLeft;
		private float marginBottom;
		private float marginRight;
		/// <summary>
		/// Stays horizontal when reading the orientation throws.
		/// </summary>
		private Office.MsoTextOrientation textOrientation = Office.MsoTextOrientation.msoTextOrientationHorizontal;

		public ExcelImportTextFrame(Excel.TextFrame excelTextFrame)
		{
			excelImportText = ExcelImportShapeText.Make(excelTextFrame);
			// The reads run in order, so an exception stops at the read that failed. The two
			// alignment helpers catch their own errors, so only the orientation and margin reads
			// can end this block early.
			try 
			{
				vAlign = GetVerticalAlignment(excelTextFrame);
				hAlign = GetHorizontalAlignment(excelTextFrame);
				textOrientation = excelTextFrame.Orientation;
				marginTop = excelTextFrame.MarginTop;
				marginLeft = excelTextFrame.MarginLeft;
				marginBottom = excelTextFrame.MarginBottom;
				marginRight = excelTextFrame.MarginRight;
			}
			catch {}
		}

		public IOfficeImportText OfficeImportText
		{
			get
			{
				return excelImportText;
			}
		}

		/// <summary>
		/// Does nothing when no text object is held.
		/// </summary>
		public void ResetText()
		{
			if (excelImportText != null)
			{
				excelImportText.ResetText();
			}
		}

		/// <summary>
		/// Maps top, center and bottom. Any other value, or a failed read, gives Middle.
		/// </summary>
		private static ImportVerticalAlignment GetVerticalAlignment(Excel.TextFrame excelTextFrame)
		{
			try 
			{
				switch (excelTextFrame.VerticalAlignment)
				{
					case Excel.XlVAlign.xlVAlignTop:
						return ImportVerticalAlignment.Top;
					case Excel.XlVAlign.xlVAlignCenter:
						return ImportVerticalAlignment.Middle;
					case Excel.XlVAlign.xlVAlignBottom:
						return ImportVerticalAlignment.Bottom;
				}
			}
			catch {};
			return ImportVerticalAlignment.Middle;
		}

		/// <summary>
		/// Maps left, center, right, justify and distributed. Any other value, or a failed read,
		/// gives Center.
		/// </summary>
		private static ImportHorizontalAlignment GetHorizontalAlignment(Excel.TextFrame excelTextFrame)
		{
			try
			{
				switch (excelTextFrame.HorizontalAlignment)
				{
					case Excel.XlHAlign.xlHAlignLeft:
						return ImportHorizontalAlignment.Left;
					case Excel.XlHAlign.xlHAlignCenter:
						return ImportHorizontalAlignment.Center;
					case Excel.XlHAlign.xlHAlignRight:
						return ImportHorizontalAlignment.Right;
					case Excel.XlHAlign.xlHAlignJustify:
						return ImportHorizontalAlignment.Justify;
					case Excel.XlHAlign.xlHAlignDistributed:
						return ImportHorizontalAlignment.Distributed;
					default:
						return ImportHorizontalAlignment.Center;
				}
			}
			catch {};
			return ImportHorizontalAlignment.Center;
		}

		public ImportVerticalAlignment VerticalAlignment 
		{
			get
			{
				return vAlign;
			}
		}

		public ImportHorizontalAlignment HorizontalAlignment 
		{
			get
			{
				return hAlign;
			}
		}

		public float MarginTop 
		{
			get
			{
				return marginTop;
			}
		}

		public float MarginLeft 
		{
			get
			{
				return marginLeft;
			}
		}

		public float MarginBottom 
		{
			get
			{
				return marginBottom;
			}
		}

		public float MarginRight 
		{
			get
			{
				return marginRight;
			}
		}

		public Office.MsoTextOrientation TextOrientation 
		{
			get
			{
				return textOrientation;
			}
		}
	}
}
