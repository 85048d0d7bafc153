namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  /// <summary>
  /// This is the interface of a actual imported run
  /// representing a number of characters with the same formatting.
  /// </summary>
  public interface IOfficeImportText
  {
    #region interface

    /// <summary>
    /// Text (single)
    /// </summary>
    string Text { get; }     
    /// <summary>
    /// Name of the font of the TextParagraph.
    /// </summary>
    string FontName { get; }
    
    /// <summary>
    /// Size of the font of the textParagraph in points
    /// </summary>
    float FontSize { get; }
    
    /// <summary>
    /// Text color of the font of the textParagraph in RGB.
    /// </summary>
    int Color { get; }

    /// <summary>
    /// Weather the font of the textParagraph is bold.
    /// </summary>
    bool Bold { get; }

    /// <summary>
    /// Weather the font of the textParagraph is italic.
    /// </summary>
    bool Italic { get; }

    /// <summary>
    /// Weather the font of the textParagraph is single underlined.
    /// </summary>
    bool SingleUnderline { get; }

    /// <summary>
    /// Weather the font of the textParagraph is double underlined.
    /// </summary>
    bool DoubleUnderline { get; }

    #endregion
  }
}
