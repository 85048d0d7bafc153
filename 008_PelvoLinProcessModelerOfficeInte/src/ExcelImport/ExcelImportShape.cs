using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Einlesen eines Excel-Shapes.
	/// </summary>
	public abstract class ExcelImportShape : IOfficeImportShape
	{
		/// <summary>
		/// Exceltyp
		/// </summary>
		private Interop.Excel.Shape excelShape;

		/// <summary>
		/// Die Seite, zu der dieses Shape gehört.
		/// </summary>
		private ExcelImportPage excelImportPage;

		/// <summary>
		/// Der Name.
		/// </summary>
		private string name;
		
		/// <summary>
		/// Der Mastertype.
		/// </summary>
		private OfficeImportAutoShapeType officeImportAutoShapeType;
		
		/// <summary>
		/// Posistion X.
		/// </summary>
		private double left;

		/// <summary>
		/// Posistion Y.
		/// </summary>
		private double top;

		/// <summary>
		/// Breite.
		/// </summary>
		private double width;

		/// <summary>
		/// Höhe.
		/// </summary>
		private double height;

		/// <summary>
		/// Anzahl an AKs.
		/// </summary>
		private int connectionSiteCount;

		/// <summary>
		/// Rotation.
		/// </summary>
		private float rotation;

		/// <summary>
		/// ZPosition.
		/// </summary>
		private int zOrderPosition;

		/// <summary>
		/// TextFrame.
		/// </summary>
		private ExcelImportTextFrame excelImportTextFrame;

		/// <summary>
		/// Füllung.
		/// </summary>
		private ExcelImportFillFormat excelImportFillFormat;

		/// <summary>
		/// Linie.
		/// </summary>
		private ExcelImportLineFormat excelImportLineFormat;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="excelShape">Das Excel-Shape.</param>
		/// <param name="excelTextFrame">Der Excel-Text.</param>
		/// <param name="excelImportPage">Die Seite, zu der das Shape gehört.</param>
		public ExcelImportShape(Interop.Excel.Shape excelShape, Interop.Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage)
		{
			this.excelShape = excelShape;
			this.excelImportPage = excelImportPage;

			// All geometry is copied at construction in Office units; the properties convert it to
			// millimetres when read.
			name = excelShape.Name;
			officeImportAutoShapeType = new OfficeImportAutoShapeType(excelShape.AutoShapeType);
			left = excelShape.Left;
			top = excelShape.Top;
			width = excelShape.Width;
			height = excelShape.Height;
			connectionSiteCount = excelShape.ConnectionSiteCount;
			rotation = excelShape.Rotation;
			zOrderPosition = excelShape.ZOrderPosition;
			// A text frame wrapper is always created, even when the shape carries no text.
			excelImportTextFrame = new ExcelImportTextFrame(excelTextFrame);

			Interop.Excel.FillFormat fillFormat = excelShape.Fill;
			// Fill and line wrappers exist only when visible, so OfficeImportFillFormat and
			// OfficeImportLineFormat may return null.
			if ( fillFormat.Visible == Office.MsoTriState.msoTrue )
			{
				excelImportFillFormat = new ExcelImportFillFormat(fillFormat);
			}

			Interop.Excel.LineFormat lineFormat = excelShape.Line;
			if ( lineFormat.Visible == Office.MsoTriState.msoTrue )
			{
				excelImportLineFormat = new ExcelImportLineFormat(lineFormat);
			}
		}


		/// <summary>
		/// Factory-Pattern.
		/// </summary>
		/// <param name="excelShape">Das Excel-Shape.</param>
		/// <param name="excelTextFrame">Der Excel-Text.</param>
		/// <param name="excelImportPage">Die Seite, zu der das Shape gehört.</param>
		/// <returns>Der ExcelImportShape.</returns>
		public static ExcelImportShape Make (Interop.Excel.Shape excelShape, Interop.Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage)
		{
			ExcelImportShape excelImportShape;
			switch ( excelShape.Type )
			{
				case Office.MsoShapeType.msoAutoShape:
				{
					// An auto shape flagged as a connector becomes a connector import shape; all
					// other auto shapes become plain auto shapes.
					if ( excelShape.Connector == Office.MsoTriState.msoTrue )
					{
						excelImportShape = new ExcelImportConnectorShape(excelShape, excelTextFrame, excelImportPage);
					}
					else
					{
						excelImportShape = new ExcelImportAutoShape(excelShape, excelTextFrame, excelImportPage);
					}
					break;
				}
				case Office.MsoShapeType.msoLine:
				{
					excelImportShape = new ExcelImportLine(excelShape, excelTextFrame, excelImportPage);
					break;
				}
				case Office.MsoShapeType.msoTextBox:
				{
					excelImportShape = new ExcelImportTextBox(excelShape, excelTextFrame, excelImportPage);
					break;
				}
				// Any type not listed, such as a picture or group, still gets a generic import
				// shape rather than being dropped.
				default:
				{
					excelImportShape = new ExcelImportAnyShape(excelShape, excelTextFrame, excelImportPage);
					break;
				}
			}
			return excelImportShape;
		}


		/// <summary>
		/// Gefundener Shape-Typ.
		/// </summary>
		/// <param name="shapeType">Type des Shapes.</param>
		/// <returns>true wenn bekannt.</returns>
		public static bool IsKnownShape(Office.MsoShapeType shapeType)
		{
			// This list must match the types handled in Make, because group ungrouping decisions
			// depend on it.
			switch (shapeType)
			{
				case Office.MsoShapeType.msoAutoShape:
				case Office.MsoShapeType.msoLine:
				case Office.MsoShapeType.msoTextBox:
				{
					return true;
				}
				default:
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Das ExcelImportPage.
		/// </summary>
		protected ExcelImportPage ExcelImportPage
		{
			get
			{
				return excelImportPage;
			}
		}

		/// <summary>
		/// Der Name des Shapes.
		/// </summary>
		public string Name
		{
			get 
			{
				return name;
			}
		}


		/// <summary>
		/// Gibt ein DatObjekt des Shapes zurück.
		/// </summary>
		public System.Windows.Forms.IDataObject DataObject 
		{
			get
			{
				try
				{
					// Reading this property copies the shape to the system clipboard and
					// overwrites whatever was there; it must run on an STA thread.
					excelShape.Copy();
					return Clipboard.GetDataObject();
				}
				catch(Exception ex) 
				{
					PMLogger.Instance.ErrorLog(ex);
				}
				// Null is returned on any copy or clipboard failure; the error is logged.
				return null;
			}
		}
		
		
		/// <summary>
		/// Der entsprechende Master.
		/// </summary>
		public virtual OfficeImportMasterId OfficeImportMasterId
		{
			get
			{
				return officeImportAutoShapeType;
			}
		}

		/// <summary>
		/// Die Mitte des Shapes am X-Achse.
		/// </summary>
		public double X
		{
			get
			{
				// Returns the centre in millimetres, shifted by the page's left margin: left 100
				// and width 50 give the centre of 125 units.
				return ImportConstants.OfficeUnit2mm(left + width / 2f) + ExcelImportPage.LeftMargin;
			}
		}

		/// <summary>
		/// Die Mitte des Shapes am Y-Achse.
		/// </summary>
		public double Y
		{
			get
			{
				// The Y axis is turned over so that it grows upward from the page bottom, and the
				// top margin is taken off.
				return ExcelImportPage.Height - ImportConstants.OfficeUnit2mm(top + height / 2f) - ExcelImportPage.TopMargin;
			}

		}

		/// <summary>
		/// Die Breite des Shapes.
		/// </summary>
		public double Width
		{
			get
			{
				return ImportConstants.OfficeUnit2mm(width);
			}
		}
		
		/// <summary>
		/// Die Höhe des Shapes.
		/// </summary>
		public double Height
		{
			get
			{
				return ImportConstants.OfficeUnit2mm(height);
			}	
		}


		/// <summary>
		/// Anzahl der AKs.
		/// </summary>
		public int ConnectionSiteCount
		{
			get
			{
				return connectionSiteCount;
			}
		}


		/// <summary>
		///  Die Drehung des Zeichnungsformelements um seinen Mittelpunkt.
		/// </summary>
		public float Rotation
		{
			get
			{
				return rotation;
			}
		}


		/// <summary>
		/// Die Position im ZOrder.
		/// </summary>
		public int ZOrderPosition
		{
			get
			{
				return zOrderPosition;
			}
		}


		/// <summary>
		/// Der Text.
		/// </summary>
		public IOfficeImportTextFrame OfficeImportTextFrame
		{
			get
			{
				return excelImportTextFrame;
			}
		}

		/// <summary>
		/// Formatierung der Füllung.
		/// </summary>
		public IOfficeImportFillFormat OfficeImportFillFormat
		{
			get
			{
				return excelImportFillFormat;
			}
		}

		/// <summary>
		/// Formatierung der Linie.
		/// </summary>
		public IOfficeImportLineFormat OfficeImportLineFormat
		{
			get
			{
				return excelImportLineFormat;
			}
		}
	}
}
