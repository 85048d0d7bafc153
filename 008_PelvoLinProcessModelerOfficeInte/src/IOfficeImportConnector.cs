/*
 * Describes, read-only, a connector found during import: the shapes it joins at each end, its end
 * coordinates, and the connection site used at each end.
 */
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  public interface IOfficeImportConnector
  {
    #region interface

    IOfficeImportShape Begin { get; }
    IOfficeImportShape End { get; }

    double BeginX { get; }
    double BeginY { get; }
    double EndX { get; }
    double EndY { get; }
    
    int BeginConnectionSite { get; }
    int EndConnectionSite { get; }

    /// <summary>
    /// Arrowhead style, width and length are given separately for each end, using the Office core
    /// enumerations.
    /// </summary>
    Office.MsoArrowheadStyle BeginArrowheadStyle { get; }
    Office.MsoArrowheadStyle EndArrowheadStyle { get; }
    Office.MsoArrowheadWidth BeginArrowheadWidth { get; }
    Office.MsoArrowheadLength BeginArrowheadLength { get; }
    Office.MsoArrowheadWidth EndArrowheadWidth { get; }
    Office.MsoArrowheadLength EndArrowheadLength { get; }

    #endregion
  }
}
