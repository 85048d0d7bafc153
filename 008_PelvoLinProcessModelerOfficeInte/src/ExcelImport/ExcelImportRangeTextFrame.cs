/*
 * Adapts an Excel cell range to the import text-frame interface. The constructor reads the range's
 * vertical alignment, horizontal alignment and orientation once. Each is translated to the import
 * or Office enum by a static mapper, so the getters return those snapshots. The text itself stays
 * in the ExcelImportText passed in, and margins are reported as zero.
 */
using System;
using PelvoLin.ProcessModeler.OfficeInterface.Util;
using Excel = Interop.Excel;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  public class ExcelImportRangeTextFrame : IOfficeImportTextFrame
  {
    private ExcelImportText excelImportText = null;
    /// <summary>
    /// These initial values match the mappers' fallbacks, and the constructor overwrites all three.
    /// </summary>
    private ImportVerticalAlignment vAlign = ImportVerticalAlignment.Bottom;
    private ImportHorizontalAlignment hAlign = ImportHorizontalAlignment.Left;
    private Office.MsoTextOrientation textOrientation = Office.MsoTextOrientation.msoTextOrientationHorizontal;

    public ExcelImportRangeTextFrame(Excel.Range excelRange, ExcelImportText excelImportText)
    {
      this.excelImportText = excelImportText;
      vAlign = GetVerticalAlignment(excelRange.VerticalAlignment);
      hAlign = GetHorizontalAlignment(excelRange.HorizontalAlignment);
      textOrientation = GetTextOrientation(excelRange.Orientation);
    }

    public IOfficeImportText OfficeImportText
    {
      get 
      {
        return excelImportText;
      }
    }

    public void ResetText()
    {
      // A frame built with a null text object makes ResetText do nothing.
      if (excelImportText != null)
      {
        excelImportText.ResetText();
      }
    }

    public ImportVerticalAlignment VerticalAlignment
    {
      get
      {
        return vAlign;
      }
    }

    public ImportHorizontalAlignment HorizontalAlignment
    {
      get
      {
        return hAlign;
      }
    }

    private static ImportVerticalAlignment GetVerticalAlignment(Object verticalAlignment)
    {
      // Excel reports DBNull when the cells of the range carry different settings. Such a mixed
      // value, like any value other than top or center, maps to Bottom.
      if (!(verticalAlignment is System.DBNull))
      {
        Excel.XlVAlign vAlign = (Excel.XlVAlign) verticalAlignment;
        switch (vAlign)
        {
          case Excel.XlVAlign.xlVAlignTop:
            return ImportVerticalAlignment.Top;
          case Excel.XlVAlign.xlVAlignCenter:
            return ImportVerticalAlignment.Middle;
          default:
            return ImportVerticalAlignment.Bottom;
        }
      }
      return ImportVerticalAlignment.Bottom;
    }

    private static ImportHorizontalAlignment GetHorizontalAlignment(Object horizontalAlignment)
    {
      // DBNull and any value outside the five listed cases fall through to Left; for example
      // xlHAlignGeneral yields Left.
      if (!(horizontalAlignment is System.DBNull))
      {
        Excel.XlHAlign hAlign = (Excel.XlHAlign) horizontalAlignment;
        switch (hAlign)
        {
          case Excel.XlHAlign.xlHAlignLeft:
            return ImportHorizontalAlignment.Left;
          case Excel.XlHAlign.xlHAlignCenter:
            return ImportHorizontalAlignment.Center;
          case Excel.XlHAlign.xlHAlignRight:
            return ImportHorizontalAlignment.Right;
          case Excel.XlHAlign.xlHAlignJustify:
            return ImportHorizontalAlignment.Justify;
          case Excel.XlHAlign.xlHAlignDistributed:
            return ImportHorizontalAlignment.Distributed;
        }
      }
      return ImportHorizontalAlignment.Left;
    }

    public float MarginTop
    {
      get 
      {
        // All four margins are fixed at zero rather than read from the range.
        return 0;
      }
    }

    public float MarginLeft
    {
      get 
      {
        return 0;
      }
    }

    public float MarginBottom
    {
      get 
      {
        return 0;
      }
    }

    public float MarginRight
    {
      get 
      {
        return 0;
      }
    }

    public Office.MsoTextOrientation TextOrientation
    {
      get 
      {
        return textOrientation;
      }
    }

    private static Office.MsoTextOrientation GetTextOrientation(Object textOrientation)
    {
      // Range.Orientation may also hold a rotation angle in degrees. Any value not equal to one of
      // the four named constants, including DBNull, yields horizontal text, and xlVertical maps to
      // the Far East vertical orientation.
      if (!(textOrientation is System.DBNull))
      {
        Excel.XlOrientation orientation = (Excel.XlOrientation) textOrientation;
        switch (orientation)
        {
          case Excel.XlOrientation.xlUpward:
            return Office.MsoTextOrientation.msoTextOrientationUpward;
          case Excel.XlOrientation.xlDownward:
            return Office.MsoTextOrientation.msoTextOrientationDownward;
          case Excel.XlOrientation.xlVertical:
            return Office.MsoTextOrientation.msoTextOrientationVerticalFarEast;
          case Excel.XlOrientation.xlHorizontal:
            return Office.MsoTextOrientation.msoTextOrientationHorizontal;
        }
      }
      return Office.MsoTextOrientation.msoTextOrientationHorizontal;
    }
  }
}
