using Interop.Excel;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Einlesen von Excel-Linien.
	/// </summary>
	public class ExcelImportLine : ExcelImportConnector
	{
		/// <summary>
		/// True wenn horizontal Flip.
		/// </summary>
		private bool horizontalFlip;

		/// <summary>
		/// True wenn vertikal Flip.
		/// </summary>
		private bool verticalFlip;


		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="excelShape">Das Excel-Shape.</param>
		/// <param name="excelTextFrame">Der Excel-Text.</param>
		/// <param name="excelImportPage">Die aktuelle Importseite.</param>
		public ExcelImportLine(Interop.Excel.Shape excelShape, Interop.Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage) : base(excelShape, excelTextFrame, excelImportPage)
		{
			horizontalFlip = (excelShape.HorizontalFlip == Office.MsoTriState.msoTrue);
			verticalFlip = (excelShape.VerticalFlip == Office.MsoTriState.msoTrue);
		}
		
		/// <summary>
		/// Der entsprechende Master.
		/// </summary>
		public override OfficeImportMasterId OfficeImportMasterId
		{
			get
			{
				// Excel lines are always imported as elbow connectors, whatever line type they
				// have.
				return new OfficeImportConnectorType(Office.MsoConnectorType.msoConnectorElbow);
			}
		}


		/// <summary>
		/// Die Position des Startpunkt.
		/// </summary>
		public override double BeginX
		{
			get
			{
				// Without a horizontal flip the line runs from left to right; a flip swaps the two
				// x ends.
				if ( !horizontalFlip ) 
				{
					return X - this.Width / 2;
				} 
				else
				{
					return X + this.Width / 2;
				}
			}
		}


		/// <summary>
		/// Die Position des Startpunkt.
		/// </summary>
		public override double BeginY
		{
			get
			{
				// Y grows upward here, so an unflipped line starts at the top edge of its bounding
				// box; with centre Y 50 and height 20, it goes from 60 to 40.
				if ( !verticalFlip ) 
				{
					return Y + this.Height / 2;
				} 
				else
				{
					return Y - this.Height / 2;
				}
			}
		}


		/// <summary>
		/// Die Position des Endpunkt.
		/// </summary>
		public override double EndX
		{
			get
			{
				if ( !horizontalFlip ) 
				{
					return X + this.Width / 2;
				} 
				else
				{
					return X - this.Width / 2;
				}
			}
		}


		/// <summary>
		/// Die Position des Endpunkt.
		/// </summary>
		public override double EndY
		{
			get
			{
				if ( !verticalFlip ) 
				{
					return Y - this.Height / 2;
				} 
				else
				{
					return Y + this.Height / 2;
				}
			}
		}


		/// <summary>
		/// Der Rand an der das Startshape endet.
		/// </summary>
		public override int BeginConnectionSite
		{
			get
			{
				// Lines never attach to a connection site on the shape they touch.
				return ImportConstants.NoConnectionSite;
			}
		}


		/// <summary>
		/// Der Rand an der das Endshape endet.
		/// </summary>
		public override int EndConnectionSite
		{
			get
			{
				return ImportConstants.NoConnectionSite;
			}
		}
	}
}
