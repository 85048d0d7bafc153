/*
 * Captures the colour, weight and dash style of an outline as plain values. The public constructor
 * copies them straight from an Excel LineFormat. Make derives them from cell borders instead: it
 * settles one common line style and returns null when there is none, then settles weight and
 * colour, and finally maps Excel's border weight and line style enums onto a numeric weight and an
 * Office dash style. Weights or colours that differ between edges or come back as DBNull fall back
 * to hairline weight and colour 0.
 */
using System;
using Excel = Interop.Excel;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportLineFormat.
  /// </summary>
  public class ExcelImportLineFormat : IOfficeImportLineFormat
  {
    private int lineForeColor;
    private float lineWeight;
    private Office.MsoLineDashStyle lineDashStyle;

    public ExcelImportLineFormat(Excel.LineFormat excelLineFormat)
    {
      lineForeColor = excelLineFormat.ForeColor.RGB;
      lineWeight = excelLineFormat.Weight;
      lineDashStyle = excelLineFormat.DashStyle;
    }

    #region Static factory
    /// <summary>
    /// With mergeArea set, the four outer edges are read one by one, and a property counts only if
    /// all four agree; otherwise the combined values of the Borders collection are used. Example:
    /// four xlDash edges of weight xlMedium with two different colours give msoLineDash, weight 2
    /// and colour 0.
    /// </summary>
    public static ExcelImportLineFormat Make(Excel.Borders excelBorders, bool mergeArea)
    {
      // Default to invisible lines:
      int color = 0;
      float weight;
      Office.MsoLineDashStyle lineDashStyle;
      Excel.XlLineStyle excelLineStyle = Excel.XlLineStyle.xlLineStyleNone;
      Excel.XlBorderWeight excelBorderWeight = Excel.XlBorderWeight.xlHairline;

      if (mergeArea)
      {
        Excel.Border
          excelLeftBorder = excelBorders[Excel.XlBordersIndex.xlEdgeLeft],
          excelRightBorder = excelBorders[Excel.XlBordersIndex.xlEdgeRight],
          excelBottomBorder = excelBorders[Excel.XlBordersIndex.xlEdgeBottom],
          excelTopBorder = excelBorders[Excel.XlBordersIndex.xlEdgeTop];

        // require that the borders all have the same line styles, weights and colors
        if (TestLineStyle(excelLeftBorder.LineStyle) && TestLineStyle(excelRightBorder.LineStyle) && TestLineStyle(excelBottomBorder.LineStyle) && TestLineStyle(excelTopBorder.LineStyle) && (Excel.XlLineStyle) excelLeftBorder.LineStyle == (Excel.XlLineStyle) excelRightBorder.LineStyle && (Excel.XlLineStyle) excelLeftBorder.LineStyle == (Excel.XlLineStyle) excelBottomBorder.LineStyle && (Excel.XlLineStyle) excelLeftBorder.LineStyle == (Excel.XlLineStyle) excelTopBorder.LineStyle)
          excelLineStyle = (Excel.XlLineStyle) excelLeftBorder.LineStyle;
        // Checked before weight and colour are read, so a range without a shared visible style
        // yields no line format at all and the caller stores null.
        if (excelLineStyle == Excel.XlLineStyle.xlLineStyleNone)
          return null;
        if (TestNotBDNull(excelLeftBorder.Weight) && TestNotBDNull(excelRightBorder.Weight) && TestNotBDNull(excelBottomBorder.Weight) && TestNotBDNull(excelTopBorder.Weight) && (Excel.XlBorderWeight) excelLeftBorder.Weight == (Excel.XlBorderWeight) excelRightBorder.Weight && (Excel.XlBorderWeight) excelLeftBorder.Weight == (Excel.XlBorderWeight) excelBottomBorder.Weight && (Excel.XlBorderWeight) excelLeftBorder.Weight == (Excel.XlBorderWeight) excelTopBorder.Weight)
          excelBorderWeight = (Excel.XlBorderWeight) excelLeftBorder.Weight;
        if (TestNotBDNull(excelLeftBorder.Color) && TestNotBDNull(excelRightBorder.Color) && TestNotBDNull(excelBottomBorder.Color) && TestNotBDNull(excelTopBorder.Color) && Convert.ToInt32(excelLeftBorder.Color) == Convert.ToInt32(excelRightBorder.Color) && Convert.ToInt32(excelLeftBorder.Color) == Convert.ToInt32(excelBottomBorder.Color) && Convert.ToInt32(excelLeftBorder.Color) == Convert.ToInt32(excelTopBorder.Color))
          color = Convert.ToInt32(excelLeftBorder.Color);
      }
      else
      {
        // DBNull here means the combined style is not determined; the style then stays
        // xlLineStyleNone and Make returns null.
        if (TestLineStyle(excelBorders.LineStyle))
          excelLineStyle = (Excel.XlLineStyle) excelBorders.LineStyle;
        if (excelLineStyle == Excel.XlLineStyle.xlLineStyleNone)
          return null;
        if (TestNotBDNull(excelBorders.Weight))
          excelBorderWeight = (Excel.XlBorderWeight) excelBorders.Weight;
        if (TestNotBDNull(excelBorders.Color))
          color = Convert.ToInt32(excelBorders.Color);
      }

      // Hairline and any weight not listed map to 0; thin, medium and thick become 1, 2 and 3.
      switch (excelBorderWeight)
      {
        case Excel.XlBorderWeight.xlThin:
          weight = 1;
          break;
        case Excel.XlBorderWeight.xlMedium:
          weight = 2;
          break;
        case Excel.XlBorderWeight.xlThick:
          weight = 3;
          break;
        default:
          weight = 0;
          break;
      }

      // Any style without its own case falls back to a solid line, the same as xlContinuous.
      switch (excelLineStyle)
      {
        case Excel.XlLineStyle.xlContinuous:
          lineDashStyle = Office.MsoLineDashStyle.msoLineSolid;
          break;
        case Excel.XlLineStyle.xlDash:
          lineDashStyle = Office.MsoLineDashStyle.msoLineDash;
          break;
        case Excel.XlLineStyle.xlDashDot:
          lineDashStyle = Office.MsoLineDashStyle.msoLineDashDot;
          break;
        case Excel.XlLineStyle.xlDashDotDot:
          lineDashStyle = Office.MsoLineDashStyle.msoLineDashDotDot;
          break;
        case Excel.XlLineStyle.xlSlantDashDot:
          lineDashStyle = Office.MsoLineDashStyle.msoLineLongDashDot;
          break;
        case Excel.XlLineStyle.xlDot:
          lineDashStyle = Office.MsoLineDashStyle.msoLineRoundDot;
          break;
        default:
          lineDashStyle = Office.MsoLineDashStyle.msoLineSolid;
          break;
      }

      return new ExcelImportLineFormat(color, weight, lineDashStyle);
    }

    /// <summary>
    /// Called only by Make, which has already turned the Excel enums into these values.
    /// </summary>
    private ExcelImportLineFormat(int lineForeColor, float lineWeight, Office.MsoLineDashStyle lineDashStyle)
    {
      this.lineForeColor = lineForeColor;
      this.lineWeight = lineWeight;
      this.lineDashStyle = lineDashStyle;
    }
    #endregion

    #region Required properties
    public int LineForeColor { get {return lineForeColor;} }
    public float LineWeight { get {return lineWeight;} }
    public Office.MsoLineDashStyle LineDashStyle { get {return lineDashStyle;} }
    #endregion

    #region Utility functions
    /// <summary>
    /// True only for a determined style other than xlLineStyleNone, so an undetermined style is
    /// treated like no line.
    /// </summary>
    private static bool TestLineStyle(object lineStyle) { return (!(lineStyle is DBNull) && (Excel.XlLineStyle) lineStyle != Excel.XlLineStyle.xlLineStyleNone); }
    private static bool TestNotBDNull(object obj) { return !(obj is DBNull); }
    #endregion
  }
}
