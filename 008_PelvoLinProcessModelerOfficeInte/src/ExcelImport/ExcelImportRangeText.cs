/*
 * Supplies the text of a single Excel range. Font settings come from the range's Font, Value is
 * read afresh each time Text is asked for, and ResetText overwrites the cell value with an empty
 * string.
 */
using System;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportRangeText.
  /// </summary>
  public class ExcelImportRangeText : ExcelImportText
  {
    private Excel.Range excelRange;

    public ExcelImportRangeText(Excel.Range excelRange) : base(excelRange.Font)
    {
      this.excelRange = excelRange;
    }

    #region Required operations
    public override string Text { get {return excelRange.Value.ToString();} }
    public override void ResetText() { excelRange.Value = string.Empty; }
    #endregion
  }
}
