/*
 * Represents a lane read from an Excel range. It reuses the cell import of its base class but
 * reports the Lane master id and the lowest z-order value. Its height can be stretched with
 * SetBottom: until SetBottom stores a value other than ImportConstants.MinBottom, the height is
 * that of the range itself.
 */
using System;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportLane.
  /// </summary>
  public class ExcelImportLane : ExcelImportRange, IOfficeImportLane
  {
    #region Variables
    /// <summary>
    /// Bottom edge in the same unconverted units as Top; MinBottom (0) marks it as not set.
    /// </summary>
    private double bottom = ImportConstants.MinBottom;
    #endregion

    public ExcelImportLane(Excel.Range excelRange, ExcelImportPage excelImportPage) : base(excelRange, excelImportPage) {}

    #region Required methods
    public override OfficeImportMasterId OfficeImportMasterId { get {return new OfficeImportMiscShapeType(VisioMasterRegistry.MiscShapeType.Lane);} }
    public override int ZOrderPosition { get {return ImportConstants.LaneZOrder;} }
    #endregion

    #region Overriden required methods
    public override double Height
    {
      get
      {
        // Example: Top 100 and bottom 400 give 300 units, which OfficeUnit2mm turns into
        // 300*25.4/72 ≈ 105.8 mm. A bottom of exactly 0 cannot be told apart from an unset one.
        if (bottom == ImportConstants.MinBottom)
          return base.Height;
        else
          return ImportConstants.OfficeUnit2mm(bottom - Top);
      }
    }
    #endregion

    #region IOfficeImportLane conforming methods
    public void SetBottom(double newBottom) {bottom = newBottom;}
    #endregion
  }
}
