/*
 * Collects the text of an Excel shape's text frame by reading it in fixed-size blocks and joining
 * them, and keeps the result as a string fixed at construction. Make is the entry point: it
 * returns null when the characters cannot be obtained or any call throws. The font settings come
 * from the frame's full character range through the base class.
 */
using System;
using System.Reflection;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportShapeText.
  /// </summary>
  public class ExcelImportShapeText : ExcelImportText
  {
    // If Text contains more than excelTextBlockLength characters, VB returned nothing. So I fetch an arbitrary
    //   block of text at a time.
    private const int excelTextBlockLength = 255;
    private Excel.Characters excelCharacters;
    private string text = string.Empty;

    private ExcelImportShapeText(Excel.TextFrame excelTextFrame, Excel.Characters excelCharacters) : base(excelCharacters.Font)
    {
      this.excelCharacters = excelCharacters;
      // Example: 600 characters give 2 full blocks read from positions 1 and 256, then a
      // 90-character block from 511; Characters takes a 1-based start and a length.
      int excelCharacterCount = excelCharacters.Count, fullBlocks = excelCharacterCount/excelTextBlockLength;
      Excel.Characters excelFullOrPartialBlockOfText;
      for (int i = 0; i < fullBlocks; i++)
      {
        excelFullOrPartialBlockOfText = excelTextFrame.Characters(i*excelTextBlockLength + 1, excelTextBlockLength);
        text += excelFullOrPartialBlockOfText.Text;
      }
      // deal with partially-filled last block
      if (excelCharacterCount%excelTextBlockLength != 0)
      {
        excelFullOrPartialBlockOfText = excelTextFrame.Characters(fullBlocks*excelTextBlockLength + 1, excelCharacterCount%excelTextBlockLength);
        text += excelFullOrPartialBlockOfText.Text;
      }
    }

    public static ExcelImportShapeText Make(Excel.TextFrame excelTextFrame)
    {
      try
      {
        Excel.Characters excelCharacters = excelTextFrame.Characters(Missing.Value, Missing.Value);
        if (excelCharacters != null && excelCharacters.Count >= 0)
          return new ExcelImportShapeText(excelTextFrame, excelCharacters);
      }
      catch {}
      return null;
    }

    #region Required operations
    public override string Text { get {return text;} }
    /// <summary>
    /// Clears the shape itself by assigning empty text until Count reports zero; the cached string
    /// returned by Text keeps its old value.
    /// </summary>
    public override void ResetText()
    {
      if (excelCharacters != null)
        while (excelCharacters.Count > 0)
          excelCharacters.Text = string.Empty;
    }
    #endregion
  }
}
