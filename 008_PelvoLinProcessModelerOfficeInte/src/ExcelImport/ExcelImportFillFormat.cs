using System;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	/// <summary>
	/// Von IOfficeImportFillFormat erbende Excel-Implementierung.
	/// </summary>
	public class ExcelImportFillFormat : IOfficeImportFillFormat
	{
		/// <summary>
		/// Type.
		/// </summary>
		private Microsoft.Office.Core.MsoFillType fillType;

		/// <summary>
		/// Farbe.
		/// </summary>
		private int foreColor;

		/// <summary>
		/// Wird bei Gradient benötigt.
		/// </summary>
		private int backColor;

		/// <summary>
		/// Transparency.
		/// </summary>
		private float transparency;


		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="excelFillFormat">Das Excel-FillFormat.</param>
		public ExcelImportFillFormat(Interop.Excel.FillFormat excelFillFormat)
		{
			this.fillType = excelFillFormat.Type;
			this.foreColor = excelFillFormat.ForeColor.RGB;
			// The back colour is read for every fill type even though only gradients use it.
			this.backColor = excelFillFormat.BackColor.RGB;
			this.transparency = excelFillFormat.Transparency;
		}

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="excelInterior">Das Excel-Interior.</param>
		public ExcelImportFillFormat(Interop.Excel.Interior excelInterior)
		{
			// Cell interiors are always imported as opaque solid fills, with the back colour equal
			// to the fore colour.
			this.fillType = Microsoft.Office.Core.MsoFillType.msoFillSolid;
			// Interior.Color arrives as an object, so it is converted to an int here.
			this.foreColor = Convert.ToInt32(excelInterior.Color);
			this.backColor= this.foreColor;
			this.transparency = 0;
		}


		/// <summary>
		/// Type.
		/// </summary>
		public Microsoft.Office.Core.MsoFillType FillType
		{
			get
			{
				return this.fillType;
			}
		}

		/// <summary>
		/// Farbe.
		/// </summary>
		public int ForeColor
		{
			get
			{
				return this.foreColor;
			}
		}

		/// <summary>
		/// Wird bei Gradient benötigt.
		/// </summary>
		public int BackColor
		{
			get
			{
				return this.backColor;
			}
		}

		/// <summary>
		/// Transparency.
		/// </summary>
		public float Transparency
		{
			get
			{
				return this.transparency;
			}
		}
	}
}
