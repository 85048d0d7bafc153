/*
 * Snapshots the colour, weight and dash style of a PowerPoint line format into plain fields at
 * construction, so the values stay fixed even if the shape changes later. It works like the public
 * constructor of the Excel line format class.
 */
using PowerPoint = Interop.PowerPoint;
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportLineFormat.
  /// </summary>
  public class PowerPointImportLineFormat : IOfficeImportLineFormat
  {
    int lineForeColor;
    float lineWeight;
    Office.MsoLineDashStyle lineDashStyle;

    public PowerPointImportLineFormat(PowerPoint.LineFormat powerPointLineFormat)
    {
      lineForeColor = powerPointLineFormat.ForeColor.RGB;
      lineWeight = powerPointLineFormat.Weight;
      lineDashStyle = powerPointLineFormat.DashStyle;
    }
    public int LineForeColor { get {return lineForeColor;} }
    public float LineWeight { get {return lineWeight;} }
    public Office.MsoLineDashStyle LineDashStyle { get {return lineDashStyle;} }
  }
}
