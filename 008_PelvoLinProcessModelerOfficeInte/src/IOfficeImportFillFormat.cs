/*
 * Exposes an imported shape's fill as read-only values: the Office fill type, two colors as
 * integers, and transparency.
 */
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  public interface IOfficeImportFillFormat
  {
    #region interface

    Office.MsoFillType FillType { get; }
    int ForeColor { get; }
    int BackColor { get; }
    float Transparency { get; }

    #endregion
  }
}
