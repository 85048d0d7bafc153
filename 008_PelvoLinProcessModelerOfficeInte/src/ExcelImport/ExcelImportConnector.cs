using System.Windows.Forms;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Einlesen eines Excel-AutoShape.
	/// Kann auch als Verbindung dienen.
	/// </summary>
	public abstract class ExcelImportConnector : ExcelImportShape, IOfficeImportConnector
	{
		/// <summary>
		/// Startshape bzw. Startverbindung.
		/// </summary>
		private ExcelImportShape begin;

		/// <summary>
		/// Endshape bzw. Endverbindung.
		/// </summary>
		private ExcelImportShape end;

		/// <summary>
		/// Festlegung der Darstellung des Pfeilendes am Anfang einer Linie oder eines offenen Bezierpfades.
		/// </summary>
		private Office.MsoArrowheadStyle beginArrowheadStyle;

		/// <summary>
		/// Festlegung der Darstellung des Pfeilendes am Ende einer Linie oder eines offenen Bezierpfades.
		/// </summary>
		private Office.MsoArrowheadStyle endArrowheadStyle;

		/// <summary>
		/// Die Breite der Pfeilspitze am Linienanfang.
		/// </summary>
		private Office.MsoArrowheadWidth beginArrowheadWidth;
		
		/// <summary>
		/// Die Länge der Pfeilspitze am Linienanfang.
		/// </summary>
		private Office.MsoArrowheadLength beginArrowheadLength;

		/// <summary>
		/// Die Breite der Pfeilspitze am Linienende.
		/// </summary>
		private Office.MsoArrowheadWidth endArrowheadWidth;

		/// <summary>
		/// Die Länge der Pfeilspitze am Linienende.
		/// </summary>
		private Office.MsoArrowheadLength endArrowheadLength;


		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="excelShape">Das Excel-Shape.</param>
		/// <param name="excelTextFrame">Der Excel-Text.</param>
		/// <param name="excelImportPage">Die Seite, zu der das Shape gehört.</param>
		public ExcelImportConnector(Interop.Excel.Shape excelShape, Interop.Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage) : base(excelShape, excelTextFrame, excelImportPage)
		{
			// Arrowhead settings are always read from the shape's line, even when that line is not
			// visible.
			Interop.Excel.LineFormat lineFormat = excelShape.Line;

			this.beginArrowheadStyle = lineFormat.BeginArrowheadStyle;
			this.endArrowheadStyle = lineFormat.EndArrowheadStyle;
			this.beginArrowheadWidth = lineFormat.BeginArrowheadWidth;
			this.beginArrowheadLength = lineFormat.BeginArrowheadLength;
			this.endArrowheadWidth = lineFormat.EndArrowheadWidth;
			this.endArrowheadLength = lineFormat.EndArrowheadLength;
		}


		/// <summary>
		/// Die Position des Startshape.
		/// </summary>
		public abstract double BeginX
		{
			get;
		}

		/// <summary>
		/// Die Position des Startpunkt.
		/// </summary>
		public abstract double BeginY
		{
			get;
		}

		/// <summary>
		/// Die Position des Endshape.
		/// </summary>
		public abstract double EndX
		{
			get;
		}

		/// <summary>
		/// Die Position des Endpunkt.
		/// </summary>
		public abstract double EndY
		{
			get;
		}


		/// <summary>
		/// Der Rand an der das Startshape endet.
		/// </summary>
		public abstract int BeginConnectionSite
		{
			get;
		}


		/// <summary>
		/// Der Rand an der das Endshape endet.
		/// </summary>
		public abstract int EndConnectionSite
		{
			get;
		}


		/// <summary>
		/// Setzt das Start-Shape bzw. die Start-Verbindung.
		/// </summary>
		/// <param name="begin">Das Start-Shape bzw. die Start-Verbindung.</param>
		public void SetBegin(ExcelImportShape begin)
		{
			// Begin and end are set after construction, once the shapes they point to exist; until
			// then they are null.
			this.begin = begin;
		}


		/// <summary>
		/// Setzt das End-Shape bzw. die End-Verbindung.
		/// </summary>
		/// <param name="end">Das End-Shape bzw. die End-Verbindung.</param>
		public void SetEnd(ExcelImportShape end)
		{
			this.end = end;
		}


		/// <summary>
		/// Startshape bzw. Startverbindung.
		/// </summary>
		public IOfficeImportShape Begin
		{
			get
			{
				// This is null when the start is not attached to any imported shape.
				return begin;
			}
		}


		/// <summary>
		/// Endshape bzw. Endverbindung.
		/// </summary>
		public IOfficeImportShape End
		{
			get
			{
				// This is null when the end is not attached to any imported shape.
				return end;
			}
		}


		/// <summary>
		/// Festlegung der Darstellung des Pfeilendes am Anfang einer Linie oder eines offenen Bezierpfades.
		/// </summary>
		public Office.MsoArrowheadStyle BeginArrowheadStyle
		{
			get
			{
				return this.beginArrowheadStyle;
			}
		}


		/// <summary>
		/// Festlegung der Darstellung des Pfeilendes am Ende einer Linie oder eines offenen Bezierpfades.
		/// </summary>
		public Office.MsoArrowheadStyle EndArrowheadStyle
		{
			get
			{
				return this.endArrowheadStyle;
			}
		}

		/// <summary>
		/// Die Breite der Pfeilspitze am Linienanfang.
		/// </summary>
		public Office.MsoArrowheadWidth BeginArrowheadWidth
		{
			get
			{
				return this.beginArrowheadWidth;
			}
		}

		/// <summary>
		/// Die Länge der Pfeilspitze am Linienanfang.
		/// </summary>		
		public Office.MsoArrowheadLength BeginArrowheadLength
		{
			get
			{
				return this.beginArrowheadLength;
			}
		}

		/// <summary>
		/// Die Breite der Pfeilspitze am Linienende.
		/// </summary>
		public Office.MsoArrowheadWidth EndArrowheadWidth
		{
			get
			{
				return this.endArrowheadWidth;
			}
		}


		/// <summary>
		/// Die Länge der Pfeilspitze am Linienende.
		/// </summary>		
		public Office.MsoArrowheadLength EndArrowheadLength
		{
			get
			{
				return this.endArrowheadLength;
			}
		}
	}
}
