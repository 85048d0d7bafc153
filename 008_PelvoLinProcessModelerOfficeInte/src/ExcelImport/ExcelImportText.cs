/*
 * Base for imported Excel text. Subclasses supply the string and the way to clear it, while this
 * constructor snapshots the formatting of the given Excel Font into plain fields. Any font
 * property can come back as DBNull, which is replaced by a neutral default (empty name, size 0,
 * colour 0, false flags) instead of being converted.
 */
using System;
using Excel = Interop.Excel;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.ExcelImport
{
  /// <summary>
  /// Summary description for ExcelImportText.
  /// </summary>
  public abstract class ExcelImportText : IOfficeImportText
  {
    #region Required methods
    public abstract string Text {get;}
    public abstract void ResetText();
    #endregion

    #region Excel-specific text properties
    private string fontName;
    private float fontSize;
    private int color;
    private bool bold;
    private bool italic;
    private bool singleUnderline;
    private bool doubleUnderline;
    #endregion

    // constructor
    protected ExcelImportText(Excel.Font excelFont)
    {
      // Every property is read once here, so later changes to the font are not reflected.
      object valueObject = excelFont.Name;
      fontName = (valueObject is DBNull ? string.Empty : Convert.ToString(valueObject));
      valueObject = excelFont.Size;
      fontSize = (valueObject is DBNull ? 0f : Convert.ToSingle(valueObject));
      valueObject = excelFont.Color;
      color = (valueObject is DBNull ? 0 : Convert.ToInt32(valueObject));
      valueObject = excelFont.Bold;
      bold = (valueObject is DBNull ? false : Convert.ToBoolean(valueObject));
      valueObject = excelFont.Italic;
      italic = (valueObject is DBNull ? false : Convert.ToBoolean(valueObject));
      valueObject = excelFont.Underline;
      // Underline is split into two flags: single and single-accounting set singleUnderline,
      // double and double-accounting set doubleUnderline, and any other style leaves both false;
      // both lines share the same DBNull check.
      singleUnderline = (valueObject is DBNull ? false : ((Excel.XlUnderlineStyle) valueObject == Excel.XlUnderlineStyle.xlUnderlineStyleSingle || (Excel.XlUnderlineStyle) valueObject == Excel.XlUnderlineStyle.xlUnderlineStyleSingleAccounting));
      doubleUnderline = (valueObject is DBNull ? false : ((Excel.XlUnderlineStyle) valueObject == Excel.XlUnderlineStyle.xlUnderlineStyleDouble || (Excel.XlUnderlineStyle) valueObject == Excel.XlUnderlineStyle.xlUnderlineStyleDoubleAccounting));
    }

    #region Operations to access Excel-specific properties
    public string FontName {get {return fontName;}}
    public float FontSize {get {return fontSize;}}
    public int Color {get {return color;}}
    public bool Bold {get {return bold;}}
    public bool Italic {get {return italic;}}
    public bool SingleUnderline {get {return singleUnderline;}}
    public bool DoubleUnderline {get {return doubleUnderline;}}
    #endregion
  }
}
