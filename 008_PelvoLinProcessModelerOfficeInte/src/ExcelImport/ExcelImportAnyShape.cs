/*
 * Wraps an Excel shape, its text frame and its page as an import shape, adding nothing to the base
 * construction.
 */
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  public class ExcelImportAnyShape : ExcelImportShape
  {
    public ExcelImportAnyShape(Excel.Shape excelShape, Excel.TextFrame excelTextFrame, ExcelImportPage excelImportPage)
      : base(excelShape, excelTextFrame, excelImportPage)
    {
    }
  }
}
