/*
 * Imports an Excel text box as a shape whose master is the miscellaneous TextBox type. All other
 * shape data is handled by ExcelImportShape through the base constructor.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
	using Excel = Interop.Excel;
	using Office = Microsoft.Office.Core;

	/// <summary>
	/// Summary description for ExcelImportTextBox.
	/// </summary>
	public class ExcelImportTextBox : ExcelImportShape
	{
		public ExcelImportTextBox(Excel.Shape excelShape, 
			Excel.TextFrame excelTextFrame,
			ExcelImportPage excelImportPage)
			: base(excelShape, excelTextFrame, excelImportPage)
		{
		}

		public override OfficeImportMasterId OfficeImportMasterId
		{
			get
			{
				return new OfficeImportMiscShapeType(VisioMasterRegistry.MiscShapeType.TextBox);
			}
		}
	}
}
