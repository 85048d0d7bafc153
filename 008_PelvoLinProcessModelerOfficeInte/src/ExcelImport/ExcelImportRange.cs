/*
 * Turns one Excel cell, or the merged block it belongs to, into an importable shape. Its geometry,
 * text, fill and outline are all read once in the constructor. When the cell lies inside a larger
 * merged area, position, size, borders and fill come from the whole merge area, while the text and
 * the name come from the original cell. The stored values are in Excel's units; the public X, Y,
 * Width and Height convert them to millimetres and place the centre on the page of the owning
 * ExcelImportPage. Subclasses such as the lane override the master id, the z-order and the height.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportRange.
  /// </summary>
  public class ExcelImportRange : IOfficeImportShape
  {
    #region Variables
    private ExcelImportPage excelImportPage;
    private string address;
    private double left, top, width, height;
    private ExcelImportRangeTextFrame excelImportRangeTextFrame;
    private ExcelImportFillFormat excelImportFillFormat;
    private ExcelImportLineFormat excelImportLineFormat;
    #endregion

    public ExcelImportRange(Excel.Range excelRange, ExcelImportPage excelImportPage)
    {
      this.excelImportPage = excelImportPage;
      address = GetAddress(excelRange);

      // get text and border properties, accounting for merged areas:
      Excel.Range initialExcelRange;
      // A cell outside any merge has a MergeArea equal to itself, so the addresses differ only for
      // cells inside a larger merged block.
      if (address != GetAddress(excelRange.MergeArea))
      {
        initialExcelRange = excelRange;
        // Reassigned before the geometry is read below, so left, top, width and height describe
        // the whole merged block.
        excelRange = excelRange.MergeArea;
        excelImportRangeTextFrame = new ExcelImportRangeTextFrame(excelRange, new ExcelImportRangeText(initialExcelRange));
        excelImportLineFormat = ExcelImportLineFormat.Make(excelRange.Borders, true);
      }
      else
      {
        excelImportRangeTextFrame = new ExcelImportRangeTextFrame(excelRange, new ExcelImportRangeText(excelRange));
        excelImportLineFormat = ExcelImportLineFormat.Make(excelRange.Borders, false);
      }

      // get general properties
      left = Convert.ToDouble(excelRange.Left);
      top = Convert.ToDouble(excelRange.Top);
      width = Convert.ToDouble(excelRange.Width);
      height = Convert.ToDouble(excelRange.Height);

      // get fill format properties
      Excel.Interior excelCellInterior = excelRange.Interior;
      // Pattern may come back as something other than an int, so its type is checked before the
      // cast; without a visible pattern the fill format stays null.
      if ((excelCellInterior.Pattern is int || excelCellInterior.Pattern is Excel.XlPattern) && (Excel.XlPattern) (int) excelCellInterior.Pattern != Excel.XlPattern.xlPatternNone)
        excelImportFillFormat = new ExcelImportFillFormat(excelCellInterior);
    }

    #region Protected accessors
    protected ExcelImportPage ExcelImportPage { get {return excelImportPage;} }
    #endregion

    #region Required methods and properties
    /// <summary>
    /// The A1 address of the cell passed in, which for a merged cell can differ from the merge area
    /// that supplied the geometry.
    /// </summary>
    public string Name { get {return address;} }
    public IDataObject DataObject { get {return null;} }
    public virtual OfficeImportMasterId OfficeImportMasterId { get {return new OfficeImportMiscShapeType(VisioMasterRegistry.MiscShapeType.Cell);} }
    /// <summary>
    /// Example: left 72 gives 25.4 mm; with a width of 20 mm and a left margin of 10 the centre X
    /// is 25.4 + 10 + 10 = 45.4.
    /// </summary>
    public virtual double X { get {return ImportConstants.OfficeUnit2mm(left) + Width/2 + ExcelImportPage.LeftMargin;} }
    /// <summary>
    /// Measured up from the bottom of the page: page height, minus the distance from the top edge
    /// to the centre, minus the top margin. Example: page height 297, top 72 (25.4 mm), height 10
    /// and margin 10 give 297 − 30.4 − 10 = 256.6.
    /// </summary>
    public virtual double Y { get {return ExcelImportPage.Height - (ImportConstants.OfficeUnit2mm(top) + Height/2) - ExcelImportPage.TopMargin;} }
    public virtual double Width { get {return ImportConstants.OfficeUnit2mm(width);} }
    public virtual double Height { get {return ImportConstants.OfficeUnit2mm(height);} }
    public int ConnectionSiteCount { get {return 4;} }
    public float Rotation { get {return 0;} }
    public virtual int ZOrderPosition { get {return ImportConstants.RangeZOrder;} }
    public IOfficeImportTextFrame OfficeImportTextFrame { get {return excelImportRangeTextFrame;} }
    public IOfficeImportFillFormat OfficeImportFillFormat { get {return excelImportFillFormat;} }
    public IOfficeImportLineFormat OfficeImportLineFormat { get {return excelImportLineFormat;} }
    #endregion

    /// <summary>
    /// Returns the address of the range in A1 notation.
    /// </summary>
    public static string GetAddress(Excel.Range excelRange) { return excelRange.get_Address(Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value); }

    #region Inheritance support
    /// <summary>
    /// Raw, unconverted Excel values for subclasses that compute in the same units, as the lane
    /// height does.
    /// </summary>
    protected double Left { get {return left;} }
    protected double Top { get {return top;} }
    #endregion
  }
}
