/*
 * Represents an Excel auto shape for import; its constructor passes all arguments unchanged to the
 * base shape.
 */
namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  public class ExcelImportAutoShape : ExcelImportShape
  {
    #region constructors

    public ExcelImportAutoShape(Interop.Excel.Shape excelShape, Interop.Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage)
      : base(excelShape, excelTextFrame, excelImportPage)
    {
    }

    #endregion
  }

}
