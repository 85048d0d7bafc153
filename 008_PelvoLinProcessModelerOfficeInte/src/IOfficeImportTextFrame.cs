/*
 * Describes an imported shape's text frame: its formatted text run, vertical and horizontal
 * alignment, four margins and Office text orientation, plus a method to reset the text.
 */
using Office = Microsoft.Office.Core;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  /// <summary>
  /// Alignment uses these local enums, while the orientation below keeps the Office core type.
  /// </summary>
  public enum ImportVerticalAlignment
  {
    Top, Middle, Bottom
  }

  public enum ImportHorizontalAlignment
  {
    Left, Center, Right, Justify, Distributed
  }

  public interface IOfficeImportTextFrame
  {
    #region interface

    IOfficeImportText OfficeImportText { get; }

    void ResetText();
    
    ImportVerticalAlignment VerticalAlignment { get; }
    ImportHorizontalAlignment HorizontalAlignment { get; }
    
    float MarginTop { get; }
    float MarginLeft { get; }
    float MarginBottom { get; }
    float MarginRight { get; }

    Office.MsoTextOrientation TextOrientation { get; }

    #endregion
  }
}
