/*
 * Imports a PowerPoint connector. Its master id follows the connector type, and each endpoint
 * snaps to the centre of the shape attached at that end. When no shape has been attached through
 * SetBegin or SetEnd, the endpoint falls back to the bounding-box logic of PowerPointImportLine
 * and the connection site to NoConnectionSite.
 */
using System;
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportConnectorShape.
  /// </summary>
  public class PowerPointImportConnectorShape : PowerPointImportLine
  {
    PowerPoint.ConnectorFormat powerPointConnectorFormat;
    OfficeImportConnectorType officeImportConnectorType;
    public PowerPointImportConnectorShape(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage) : base(powerPointShape, powerPointTextFrame, powerPointImportPage)
    {
      powerPointConnectorFormat = powerPointShape.ConnectorFormat;
      officeImportConnectorType = new OfficeImportConnectorType(powerPointConnectorFormat.Type);
    }

    public override OfficeImportMasterId OfficeImportMasterId { get {return officeImportConnectorType;} }

    public PowerPoint.ConnectorFormat PowerPointConnectorFormat { get {return powerPointConnectorFormat;} }

    /// <summary>
    /// Uses the attached shape's centre X and Y, not an exact glue point; the connection site
    /// number is reported separately below.
    /// </summary>
    public override double BeginX { get {return (Begin == null ? base.BeginX : Begin.X);} }
    public override double BeginY { get {return (Begin == null ? base.BeginY : Begin.Y);} }
    public override double EndX { get {return (End == null ? base.EndX : End.X);} }
    public override double EndY { get {return (End == null ? base.EndY : End.Y);} }
    /// <summary>
    /// Read from the live ConnectorFormat each time rather than cached at construction.
    /// </summary>
    public override int BeginConnectionSite { get {return (Begin == null ? ImportConstants.NoConnectionSite : powerPointConnectorFormat.BeginConnectionSite);} }
    public override int EndConnectionSite { get {return (End == null ? ImportConstants.NoConnectionSite : powerPointConnectorFormat.EndConnectionSite);} }
  }
}
