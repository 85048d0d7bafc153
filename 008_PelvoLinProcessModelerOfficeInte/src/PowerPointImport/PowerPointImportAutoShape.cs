/*
 * A PowerPoint auto shape imported with no behaviour of its own: the constructor passes the shape,
 * its text frame and the owning page straight to PowerPointImportShape.
 */
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportAutoShape.
  /// </summary>
  public class PowerPointImportAutoShape : PowerPointImportShape
  {
    public PowerPointImportAutoShape(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage) : base(powerPointShape, powerPointTextFrame, powerPointImportPage) {}
  }
}
