/*
 * Exposes an imported shape's line as read-only values: color as an integer, weight, and Office
 * dash style.
 */
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  public interface IOfficeImportLineFormat
  {
    #region interface

    int LineForeColor { get; }
    float LineWeight { get; }
    Office.MsoLineDashStyle LineDashStyle { get; }

    #endregion
  }
}
