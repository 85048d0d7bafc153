/*
 * Imports a straight PowerPoint line by deriving its two endpoints from the centre and size of its
 * bounding box; the shape's horizontal and vertical flip flags decide which corner is the start.
 * It always reports a straight connector master and no connection sites.
 */
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportLine.
  /// </summary>
  public class PowerPointImportLine : PowerPointImportConnector
  {
    bool horizontalFlip, verticalFlip;

    public PowerPointImportLine(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage) : base(powerPointShape, powerPointTextFrame, powerPointImportPage)
    {
      // Read once; msoTrue is the only state taken as flipped.
      horizontalFlip = powerPointShape.HorizontalFlip == Office.MsoTriState.msoTrue;
      verticalFlip = powerPointShape.VerticalFlip == Office.MsoTriState.msoTrue;
    }
    public override OfficeImportMasterId OfficeImportMasterId { get {return new OfficeImportConnectorType(Office.MsoConnectorType.msoConnectorStraight);} }
    /// <summary>
    /// Example: X 50, Y 30, Width 20, Height 10 without flips give begin (40, 35) and end (60, 25);
    /// a horizontal flip swaps the X values to give (60, 35) and (40, 25).
    /// </summary>
    public override double BeginX { get {return (horizontalFlip ? X + Width/2 : X - Width/2);} }
    public override double BeginY { get {return (verticalFlip ? Y - Height/2 : Y + Height/2);} }
    public override double EndX { get {return (horizontalFlip ? X - Width/2 : X + Width/2);} }
    public override double EndY { get {return (verticalFlip ? Y + Height/2 : Y - Height/2);} }
    public override int BeginConnectionSite { get {return ImportConstants.NoConnectionSite;} }
    public override int EndConnectionSite { get {return ImportConstants.NoConnectionSite;} }
  }
}
