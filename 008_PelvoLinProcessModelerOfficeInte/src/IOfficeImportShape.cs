using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  public interface IOfficeImportShape
  {
    #region interface

    /// <summary>
    /// The name of the OfficeImportShape
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Clipboard data for the shape, in the Windows Forms format.
    /// </summary>
    IDataObject DataObject { get; }

    OfficeImportMasterId OfficeImportMasterId { get; }

    /// <summary>
    /// The x position of the OfficeImportShape
    /// </summary>
    double X { get; }

    /// <summary>
    /// The y position of the OfficeImportShape
    /// </summary>
    double Y { get; }

    /// <summary>
    /// The width of the OfficeImportShape
    /// </summary>
    double Width { get; }

    /// <summary>
    /// The height of the OfficeImportShape
    /// </summary>
    double Height { get; }

    /// <summary>
    /// The connection site count of the OfficeImportShape
    /// </summary>
    int ConnectionSiteCount { get; }

    /// <summary>
    /// Rotation is kept apart from X, Y, Width and Height.
    /// </summary>
    float Rotation { get; }

    /// <summary>
    /// Stacking position; shapes sorted by this value keep their overlap order when placed.
    /// </summary>
    int ZOrderPosition { get; }

    IOfficeImportTextFrame OfficeImportTextFrame { get; }

    IOfficeImportFillFormat OfficeImportFillFormat { get; }

    IOfficeImportLineFormat OfficeImportLineFormat { get; }

    #endregion
  }
}
