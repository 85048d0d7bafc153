/*
 * Adds what imported PowerPoint lines and connectors share on top of a plain shape. This covers
 * the arrowhead style, width and length at both ends, copied from the shape's line format at
 * construction, and optional links to the shapes at either end. The links start as null and are
 * filled in only through SetBegin and SetEnd, so subclasses that depend on them use their
 * unattached behaviour until then. Subclasses decide how the endpoint coordinates and the
 * connection sites are computed.
 */
using System.Windows.Forms;
using Office = Microsoft.Office.Core;
using PowerPoint = Interop.PowerPoint;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
  /// <summary>
  /// Summary description for PowerPointImportConnector.
  /// </summary>
  public abstract class PowerPointImportConnector : PowerPointImportShape, IOfficeImportConnector
  {
    private PowerPointImportShape begin, end;
    private Office.MsoArrowheadStyle beginArrowheadStyle, endArrowheadStyle;
    private Office.MsoArrowheadWidth beginArrowheadWidth, endArrowheadWidth;
    private Office.MsoArrowheadLength beginArrowheadLength, endArrowheadLength;

    #region Required properties
    /// <summary>
    /// Page positions of the two endpoints, plus the connection site used at each end; the
    /// subclasses report ImportConstants.NoConnectionSite (-1) where an end has no site.
    /// </summary>
    public abstract double BeginX { get;}
    public abstract double BeginY { get;}
    public abstract double EndX { get;}
    public abstract double EndY { get;}
    public abstract int BeginConnectionSite { get;}
    public abstract int EndConnectionSite { get;}
    #endregion

    public PowerPointImportConnector(PowerPoint.Shape powerPointShape, PowerPoint.TextFrame powerPointTextFrame, PowerPointImportPage powerPointImportPage) : base(powerPointShape, powerPointTextFrame, powerPointImportPage)
    {
      PowerPoint.LineFormat powerPointLineFormat = powerPointShape.Line;
      beginArrowheadStyle = powerPointLineFormat.BeginArrowheadStyle;
      endArrowheadStyle = powerPointLineFormat.EndArrowheadStyle;
      beginArrowheadWidth = powerPointLineFormat.BeginArrowheadWidth;
      beginArrowheadLength = powerPointLineFormat.BeginArrowheadLength;
      endArrowheadWidth = powerPointLineFormat.EndArrowheadWidth;
      endArrowheadLength = powerPointLineFormat.EndArrowheadLength;
    }

    #region Implementation of IOfficeImportConnector
    /// <summary>
    /// Stores the shape at the start of the connector; passing null detaches it, and Begin then
    /// returns null.
    /// </summary>
    public void SetBegin(PowerPointImportShape begin)
    {
      this.begin = begin;
    }

    public void SetEnd(PowerPointImportShape end)
    {
      this.end = end;
    }

    public IOfficeImportShape Begin { get {return begin;} }
    public IOfficeImportShape End { get {return end;} }
    public Office.MsoArrowheadStyle BeginArrowheadStyle { get {return beginArrowheadStyle;} }
    public Office.MsoArrowheadStyle EndArrowheadStyle { get {return endArrowheadStyle;} }
    public Office.MsoArrowheadWidth BeginArrowheadWidth { get {return beginArrowheadWidth;} }
    public Office.MsoArrowheadLength BeginArrowheadLength { get {return beginArrowheadLength;} }
    public Office.MsoArrowheadWidth EndArrowheadWidth { get {return endArrowheadWidth;} }
    public Office.MsoArrowheadLength EndArrowheadLength { get {return endArrowheadLength;} }
    #endregion
  }
}
