/*
 * A PowerPoint shape imported with no behaviour of its own: the constructor hands the shape, its
 * text frame and the owning page to PowerPointImportShape, which does all the work.
 */
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportAnyShape.
  /// </summary>
  public class PowerPointImportAnyShape : PowerPointImportShape
  {
    public PowerPointImportAnyShape(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage) : base(powerPointShape, powerPointTextFrame, powerPointImportPage) {}
  }
}
