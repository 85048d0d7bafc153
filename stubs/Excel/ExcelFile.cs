// Stand-in for Excel's file handling (Microsoft.Office.Interop.Excel Workbooks.Open/Add, Workbook.SaveAs):
// workbooks are read from and written as SpreadsheetML packages (.xlsx, also under the .xls/.xlt names)
// through DocumentFormat.OpenXml: cell values and formats, merged cells, hyperlinks, data validation,
// column widths, row heights, page setup, defined names and cell styles; the shapes of a sheet's
// drawing are read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using StandIn.Drawing;
using S = DocumentFormat.OpenXml.Spreadsheet;
using XDR = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace Interop.Excel
{
	internal static class ExcelFile
	{
		private static readonly Dictionary<uint, string> BuiltInFormats = new Dictionary<uint, string>
		{
			{ 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" }, { 9, "0%" }, { 10, "0.00%" },
			{ 11, "0.00E+00" }, { 12, "# ?/?" }, { 13, "# ??/??" }, { 14, "m/d/yyyy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" },
			{ 17, "mmm-yy" }, { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" }, { 21, "h:mm:ss" },
			{ 22, "m/d/yyyy h:mm" }, { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" }, { 39, "#,##0.00;(#,##0.00)" },
			{ 40, "#,##0.00;[Red](#,##0.00)" }, { 45, "mm:ss" }, { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" }
		};

		private static bool IsDateFormat(string format)
		{
			if (format == null || format == "General" || format == "@") return false;
			string f = System.Text.RegularExpressions.Regex.Replace(format, "\"[^\"]*\"|\\[[^\\]]*\\]", "").ToLowerInvariant();
			return f.IndexOfAny(new[] { 'd', 'y', 'h', 's' }) >= 0 || (f.Contains("m") && !f.Contains("0"));
		}

		#region Loading

		public static BookModel Load(string path)
		{
			BookModel book = new BookModel();
			using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
			using (SpreadsheetDocument package = SpreadsheetDocument.Open(ms, false))
			{
				WorkbookPart wbPart = package.WorkbookPart;
				List<string> strings = new List<string>();
				if (wbPart.SharedStringTablePart != null && wbPart.SharedStringTablePart.SharedStringTable != null)
				{
					foreach (S.SharedStringItem item in wbPart.SharedStringTablePart.SharedStringTable.Elements<S.SharedStringItem>())
					{
						strings.Add(item.InnerText);
					}
				}
				List<CellData> formats = new List<CellData>();
				S.Stylesheet styles = wbPart.WorkbookStylesPart != null ? wbPart.WorkbookStylesPart.Stylesheet : null;
				if (styles != null)
				{
					List<CellData> styleFormats = new List<CellData>();
					if (styles.CellStyleFormats != null)
					{
						foreach (S.CellFormat xf in styles.CellStyleFormats.Elements<S.CellFormat>()) styleFormats.Add(Format(xf, styles));
					}
					if (styles.CellStyles != null)
					{
						foreach (S.CellStyle cs in styles.CellStyles.Elements<S.CellStyle>())
						{
							int xfId = cs.FormatId != null ? (int)cs.FormatId.Value : 0;
							CellData f = xfId < styleFormats.Count ? styleFormats[xfId].CloneFormat() : new CellData();
							f.StyleName = cs.Name;
							book.Styles.Add(new StyleData { Name = cs.Name, Format = f });
						}
					}
					if (styles.CellFormats != null)
					{
						foreach (S.CellFormat xf in styles.CellFormats.Elements<S.CellFormat>())
						{
							CellData f = Format(xf, styles);
							int xfId = xf.FormatId != null ? (int)xf.FormatId.Value : 0;
							S.CellStyle cs = styles.CellStyles == null ? null : styles.CellStyles.Elements<S.CellStyle>().FirstOrDefault(c => c.FormatId != null && c.FormatId.Value == xfId);
							if (cs != null) f.StyleName = cs.Name;
							formats.Add(f);
						}
					}
				}
				if (!book.Styles.Exists(s => s.Name == "Normal")) book.Styles.Insert(0, new StyleData { Name = "Normal", Format = new CellData() });

				foreach (S.Sheet sheetEntry in wbPart.Workbook.Sheets.Elements<S.Sheet>())
				{
					WorksheetPart part = wbPart.GetPartById(sheetEntry.Id) as WorksheetPart;
					if (part == null) continue;
					SheetModel sheet = new SheetModel { Name = sheetEntry.Name };
					ReadSheet(part, sheet, strings, formats);
					book.Sheets.Add(sheet);
				}
				if (wbPart.Workbook.DefinedNames != null)
				{
					foreach (S.DefinedName dn in wbPart.Workbook.DefinedNames.Elements<S.DefinedName>())
					{
						// The name's scope is dropped, so a name that Excel keeps local to one
						// sheet through localSheetId is listed here like a workbook-level name.
						book.Names.Add(new KeyValuePair<string, string>(dn.Name, dn.Text));
					}
				}
			}
			if (book.Sheets.Count == 0) book.Sheets.Add(new SheetModel { Name = "Sheet1" });
			return book;
		}

		private static CellData Format(S.CellFormat xf, S.Stylesheet styles)
		{
			CellData f = new CellData();
			uint numFmtId = xf.NumberFormatId != null ? xf.NumberFormatId.Value : 0;
			string code;
			if (BuiltInFormats.TryGetValue(numFmtId, out code)) f.NumberFormat = code;
			if (styles.NumberingFormats != null)
			{
				S.NumberingFormat custom = styles.NumberingFormats.Elements<S.NumberingFormat>().FirstOrDefault(n => n.NumberFormatId != null && n.NumberFormatId.Value == numFmtId);
				if (custom != null) f.NumberFormat = custom.FormatCode;
			}
			if (xf.FontId != null && styles.Fonts != null)
			{
				S.Font font = styles.Fonts.Elements<S.Font>().ElementAtOrDefault((int)xf.FontId.Value);
				if (font != null)
				{
					f.Font.Bold = font.Bold != null && (font.Bold.Val == null || font.Bold.Val.Value);
					f.Font.Italic = font.Italic != null && (font.Italic.Val == null || font.Italic.Val.Value);
					if (font.FontName != null) f.Font.Name = font.FontName.Val;
					if (font.FontSize != null) f.Font.Size = font.FontSize.Val;
					// A theme or indexed font colour has no Rgb and is skipped, leaving the
					// model's default colour, unlike Excel, which resolves it to the real colour.
					int? rgb = Rgb(font.Color);
					if (rgb.HasValue) f.Font.Color = MsoValues.Bgr(rgb.Value);
					if (font.Underline != null)
					{
						S.UnderlineValues u = font.Underline.Val != null ? font.Underline.Val.Value : S.UnderlineValues.Single;
						f.Font.Underline = u == S.UnderlineValues.Double ? XlUnderlineStyle.xlUnderlineStyleDouble
							: u == S.UnderlineValues.SingleAccounting ? XlUnderlineStyle.xlUnderlineStyleSingleAccounting
							: u == S.UnderlineValues.DoubleAccounting ? XlUnderlineStyle.xlUnderlineStyleDoubleAccounting
							: u == S.UnderlineValues.None ? XlUnderlineStyle.xlUnderlineStyleNone : XlUnderlineStyle.xlUnderlineStyleSingle;
					}
				}
			}
			if (xf.FillId != null && styles.Fills != null)
			{
				S.Fill fill = styles.Fills.Elements<S.Fill>().ElementAtOrDefault((int)xf.FillId.Value);
				// Only solid fills are kept, and only with an explicit ARGB colour: a theme or
				// indexed fill colour becomes white here, whereas Excel resolves it and also keeps
				// the other fill patterns.
				if (fill != null && fill.PatternFill != null && fill.PatternFill.PatternType != null && fill.PatternFill.PatternType.Value == S.PatternValues.Solid)
				{
					int? rgb = Rgb(fill.PatternFill.ForegroundColor);
					f.FillColor = MsoValues.Bgr(rgb ?? 0xFFFFFF);
				}
			}
			if (xf.BorderId != null && styles.Borders != null)
			{
				S.Border border = styles.Borders.Elements<S.Border>().ElementAtOrDefault((int)xf.BorderId.Value);
				if (border != null)
				{
					f.Left = BorderOf(border.LeftBorder);
					f.Right = BorderOf(border.RightBorder);
					f.Top = BorderOf(border.TopBorder);
					f.Bottom = BorderOf(border.BottomBorder);
				}
			}
			if (xf.Alignment != null)
			{
				if (xf.Alignment.Horizontal != null)
				{
					S.HorizontalAlignmentValues h = xf.Alignment.Horizontal.Value;
					// Fill and centre-continuous alignment fall to xlHAlignGeneral here, while
					// Excel reports them as xlHAlignFill and xlHAlignCenterAcrossSelection.
					f.HAlign = h == S.HorizontalAlignmentValues.Left ? XlHAlign.xlHAlignLeft : h == S.HorizontalAlignmentValues.Center ? XlHAlign.xlHAlignCenter
						: h == S.HorizontalAlignmentValues.Right ? XlHAlign.xlHAlignRight : h == S.HorizontalAlignmentValues.Justify ? XlHAlign.xlHAlignJustify
						: h == S.HorizontalAlignmentValues.Distributed ? XlHAlign.xlHAlignDistributed : XlHAlign.xlHAlignGeneral;
				}
				if (xf.Alignment.Vertical != null)
				{
					S.VerticalAlignmentValues v = xf.Alignment.Vertical.Value;
					f.VAlign = v == S.VerticalAlignmentValues.Top ? XlVAlign.xlVAlignTop : v == S.VerticalAlignmentValues.Center ? XlVAlign.xlVAlignCenter
						: v == S.VerticalAlignmentValues.Justify ? XlVAlign.xlVAlignJustify : v == S.VerticalAlignmentValues.Distributed ? XlVAlign.xlVAlignDistributed : XlVAlign.xlVAlignBottom;
				}
				if (xf.Alignment.TextRotation != null)
				{
					int rot = (int)xf.Alignment.TextRotation.Value;
					f.Rotation = rot == 255 ? 255 : rot > 90 ? -(rot - 90) : rot;
				}
			}
			return f;
		}

		private static int? Rgb(S.ColorType color)
		{
			int rgb;
			if (color != null && color.Rgb != null && color.Rgb.Value != null
				&& int.TryParse(color.Rgb.Value.Length == 8 ? color.Rgb.Value.Substring(2) : color.Rgb.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
			{
				return rgb;
			}
			return null;
		}

		private static BorderData BorderOf(S.BorderPropertiesType border)
		{
			BorderData b = new BorderData();
			if (border == null || border.Style == null) return b;
			S.BorderStyleValues s = border.Style.Value;
			if (s == S.BorderStyleValues.None) return b;
			b.LineStyle = s == S.BorderStyleValues.Dashed || s == S.BorderStyleValues.MediumDashed ? XlLineStyle.xlDash
				: s == S.BorderStyleValues.DashDot || s == S.BorderStyleValues.MediumDashDot ? XlLineStyle.xlDashDot
				: s == S.BorderStyleValues.DashDotDot || s == S.BorderStyleValues.MediumDashDotDot ? XlLineStyle.xlDashDotDot
				: s == S.BorderStyleValues.Dotted ? XlLineStyle.xlDot : s == S.BorderStyleValues.Double ? XlLineStyle.xlDouble
				: s == S.BorderStyleValues.SlantDashDot ? XlLineStyle.xlSlantDashDot : XlLineStyle.xlContinuous;
			b.Weight = s == S.BorderStyleValues.Hair ? XlBorderWeight.xlHairline
				: s == S.BorderStyleValues.Medium || s == S.BorderStyleValues.MediumDashed || s == S.BorderStyleValues.MediumDashDot || s == S.BorderStyleValues.MediumDashDotDot ? XlBorderWeight.xlMedium
				: s == S.BorderStyleValues.Thick ? XlBorderWeight.xlThick : XlBorderWeight.xlThin;
			int? rgb = Rgb(border.Color);
			if (rgb.HasValue) b.Color = MsoValues.Bgr(rgb.Value);
			return b;
		}

		private static void ReadSheet(WorksheetPart part, SheetModel sheet, List<string> strings, List<CellData> formats)
		{
			S.Worksheet ws = part.Worksheet;
			S.Columns cols = ws.GetFirstChild<S.Columns>();
			if (cols != null)
			{
				foreach (S.Column col in cols.Elements<S.Column>())
				{
					if (col.Width == null || col.Min == null || col.Max == null) continue;
					// Widths of columns past 1000 are dropped, while Excel keeps column widths out
					// to its last column, 16384.
					for (uint c = col.Min.Value; c <= Math.Min(col.Max.Value, 1000u); c++) sheet.ColumnWidths[(int)c] = col.Width.Value;
				}
			}
			S.SheetData data = ws.GetFirstChild<S.SheetData>();
			if (data != null)
			{
				foreach (S.Row row in data.Elements<S.Row>())
				{
					if (row.RowIndex != null && row.CustomHeight != null && row.CustomHeight.Value && row.Height != null)
					{
						sheet.RowHeights[(int)row.RowIndex.Value] = row.Height.Value;
					}
					foreach (S.Cell cell in row.Elements<S.Cell>())
					{
						int r, c;
						if (cell.CellReference == null || !CellAddress.TryParse(cell.CellReference.Value, out r, out c)) continue;
						int styleIndex = cell.StyleIndex != null ? (int)cell.StyleIndex.Value : 0;
						CellData d = styleIndex < formats.Count ? formats[styleIndex].CloneFormat() : new CellData();
						// Only the cached value is read and any cell formula is dropped, so a
						// loaded cell holds a constant, unlike Excel, which keeps the formula.
						d.Value = CellValue(cell, strings, d.NumberFormat);
						sheet.Cells[SheetModel.Key(r, c)] = d;
					}
				}
			}
			S.MergeCells merges = ws.GetFirstChild<S.MergeCells>();
			if (merges != null)
			{
				foreach (S.MergeCell m in merges.Elements<S.MergeCell>())
				{
					if (m.Reference != null) sheet.Merged.Add(CellAddress.ParseArea(m.Reference.Value));
				}
			}
			S.Hyperlinks links = ws.GetFirstChild<S.Hyperlinks>();
			if (links != null)
			{
				foreach (S.Hyperlink h in links.Elements<S.Hyperlink>())
				{
					int r, c;
					// Only the first cell of the hyperlink's range gets the link, while Excel
					// keeps a hyperlink on its whole range.
					if (h.Reference == null || !CellAddress.TryParse(h.Reference.Value.Split(':')[0], out r, out c)) continue;
					string address = "";
					if (h.Id != null)
					{
						HyperlinkRelationship rel = part.HyperlinkRelationships.FirstOrDefault(x => x.Id == h.Id.Value);
						if (rel != null) address = rel.Uri.OriginalString;
					}
					sheet.Links.Add(new LinkData { Row = r, Col = c, Address = address, SubAddress = h.Location, ScreenTip = h.Tooltip });
				}
			}
			S.DataValidations validations = ws.GetFirstChild<S.DataValidations>();
			if (validations != null)
			{
				foreach (S.DataValidation v in validations.Elements<S.DataValidation>())
				{
					// Only the type, the first formula and the ranges are kept, so the operator,
					// the second formula, the messages and the blank setting are dropped, all of
					// which Excel keeps.
					ValidationData vd = new ValidationData
					{
						Type = v.Type == null ? 0 : (int)v.Type.Value,
						Formula1 = v.Formula1 != null ? v.Formula1.Text.Trim('"') : null
					};
					if (v.SequenceOfReferences != null)
					{
						foreach (string reference in v.SequenceOfReferences.Items.Select(x => x.Value))
						{
							vd.Areas.Add(CellAddress.ParseArea(reference));
						}
					}
					sheet.Validations.Add(vd);
				}
			}
			S.PageMargins margins = ws.GetFirstChild<S.PageMargins>();
			if (margins != null)
			{
				if (margins.Left != null) sheet.LeftMargin = margins.Left.Value * 72;
				if (margins.Right != null) sheet.RightMargin = margins.Right.Value * 72;
				if (margins.Top != null) sheet.TopMargin = margins.Top.Value * 72;
				if (margins.Bottom != null) sheet.BottomMargin = margins.Bottom.Value * 72;
			}
			S.PageSetup setup = ws.GetFirstChild<S.PageSetup>();
			if (setup != null)
			{
				if (setup.PaperSize != null) sheet.PaperSize = (XlPaperSize)setup.PaperSize.Value;
				// Only paper size and orientation are read, while Excel keeps scaling, headers,
				// footers and the rest of the page setup.
				if (setup.Orientation != null) sheet.Orientation = setup.Orientation.Value == S.OrientationValues.Landscape ? XlPageOrientation.xlLandscape : XlPageOrientation.xlPortrait;
			}
			// Charts and other graphic frames are not read at all. The shapes that are read are
			// never written back by Save, so a round trip drops the drawing, whereas Excel keeps a
			// sheet's shapes when it saves.
			if (part.DrawingsPart != null && part.DrawingsPart.WorksheetDrawing != null)
			{
				foreach (OpenXmlElement anchor in part.DrawingsPart.WorksheetDrawing.ChildElements)
				{
					OpenXmlElement content = anchor.ChildElements.FirstOrDefault(e => e.LocalName == "sp" || e.LocalName == "cxnSp" || e.LocalName == "grpSp" || e.LocalName == "pic");
					if (content == null) continue;
					DrawingShape shape = DrawingReader.Read(content);
					if (shape == null) continue;
					if (shape.Width == 0 && shape.Height == 0) PlaceByAnchor(shape, anchor, sheet);
					sheet.Shapes.Add(shape);
				}
			}
		}

		/// <summary>Position of a shape that gives none itself, from the cells its anchor names.</summary>
		private static void PlaceByAnchor(DrawingShape shape, OpenXmlElement anchor, SheetModel sheet)
		{
			XDR.FromMarker from = anchor.GetFirstChild<XDR.FromMarker>();
			XDR.ToMarker to = anchor.GetFirstChild<XDR.ToMarker>();
			Func<OpenXmlElement, string, int> number = (marker, name) =>
			{
				OpenXmlElement e = marker == null ? null : marker.ChildElements.FirstOrDefault(x => x.LocalName == name);
				int n;
				return e != null && int.TryParse(e.InnerText, out n) ? n : 0;
			};
			if (from == null) return;
			shape.X = sheet.Left(number(from, "col") + 1) + number(from, "colOff") / DrawingShape.EmuPerPoint;
			shape.Y = sheet.Top(number(from, "row") + 1) + number(from, "rowOff") / DrawingShape.EmuPerPoint;
			if (to != null)
			{
				shape.Width = sheet.Left(number(to, "col") + 1) + number(to, "colOff") / DrawingShape.EmuPerPoint - shape.X;
				shape.Height = sheet.Top(number(to, "row") + 1) + number(to, "rowOff") / DrawingShape.EmuPerPoint - shape.Y;
			}
		}

		private static object CellValue(S.Cell cell, List<string> strings, string numberFormat)
		{
			string text = cell.CellValue != null ? cell.CellValue.Text : null;
			S.CellValues type = cell.DataType != null ? cell.DataType.Value : S.CellValues.Number;
			if (type == S.CellValues.InlineString)
			{
				return cell.InlineString != null ? cell.InlineString.InnerText : null;
			}
			if (text == null) return null;
			switch (type)
			{
				case S.CellValues.SharedString:
					int index;
					return int.TryParse(text, out index) && index < strings.Count ? strings[index] : null;
				case S.CellValues.Boolean:
					return text == "1" || text == "true";
				case S.CellValues.String:
				case S.CellValues.Error:
					return text;
				case S.CellValues.Date:
					DateTime date;
					return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? (object)date : text;
				default:
					double number;
					if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return text;
					// The workbook's 1904 date system is ignored and serials are always read from
					// the 1900 base, so in a 1904-based workbook every date comes out 1462 days
					// early, unlike in Excel.
					if (IsDateFormat(numberFormat)) return DateTime.FromOADate(number);
					return number;
			}
		}

		#endregion

		#region Saving

		public static void Save(BookModel book, string path)
		{
			string directory = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!Directory.Exists(directory)) throw new System.Runtime.InteropServices.COMException("The folder of " + path + " does not exist.");
			using (MemoryStream ms = new MemoryStream())
			{
				string extension = Path.GetExtension(path).ToLowerInvariant();
				// Files named .xls or .xlt still get an Open XML package, unlike Excel, which
				// writes its binary format for those.
				SpreadsheetDocumentType type = extension == ".xltx" || extension == ".xlt" ? SpreadsheetDocumentType.Template : SpreadsheetDocumentType.Workbook;
				using (SpreadsheetDocument package = SpreadsheetDocument.Create(ms, type))
				{
					new Writer(book, package).Write();
				}
				File.WriteAllBytes(path, ms.ToArray());
			}
		}

		private sealed class Writer
		{
			private readonly BookModel book;
			private readonly SpreadsheetDocument package;
			private readonly List<string> strings = new List<string>();
			private readonly Dictionary<string, int> stringIndex = new Dictionary<string, int>();
			private readonly List<string> fontKeys = new List<string>();
			private readonly List<S.Font> fonts = new List<S.Font>();
			private readonly List<string> fillKeys = new List<string>();
			private readonly List<S.Fill> fills = new List<S.Fill>();
			private readonly List<string> borderKeys = new List<string>();
			private readonly List<S.Border> borders = new List<S.Border>();
			private readonly Dictionary<string, uint> numberFormats = new Dictionary<string, uint>();
			private readonly List<string> xfKeys = new List<string>();
			private readonly List<S.CellFormat> xfs = new List<S.CellFormat>();
			private readonly List<S.CellFormat> styleXfs = new List<S.CellFormat>();

			public Writer(BookModel book, SpreadsheetDocument package)
			{
				this.book = book;
				this.package = package;
			}

			public void Write()
			{
				WorkbookPart wbPart = package.AddWorkbookPart();
				S.Sheets sheets = new S.Sheets();
				wbPart.Workbook = new S.Workbook(sheets);
				fills.Add(new S.Fill(new S.PatternFill { PatternType = S.PatternValues.None }));
				fillKeys.Add("none");
				fills.Add(new S.Fill(new S.PatternFill { PatternType = S.PatternValues.Gray125 }));
				fillKeys.Add("gray125");
				foreach (StyleData style in book.Styles)
				{
					styleXfs.Add(Xf(style.Format, 0, false));
				}
				if (styleXfs.Count == 0) styleXfs.Add(Xf(new CellData(), 0, false));
				XfIndex(new CellData());

				uint sheetId = 1;
				foreach (SheetModel sheet in book.Sheets)
				{
					WorksheetPart part = wbPart.AddNewPart<WorksheetPart>();
					part.Worksheet = SheetXml(sheet, part);
					sheets.Append(new S.Sheet { Name = sheet.Name, SheetId = sheetId++, Id = wbPart.GetIdOfPart(part) });
				}
				if (book.Names.Count > 0)
				{
					S.DefinedNames names = new S.DefinedNames();
					foreach (KeyValuePair<string, string> n in book.Names) names.Append(new S.DefinedName(n.Value) { Name = n.Key });
					wbPart.Workbook.Append(names);
				}

				SharedStringTablePart sst = wbPart.AddNewPart<SharedStringTablePart>();
				sst.SharedStringTable = new S.SharedStringTable(strings.Select(s => new S.SharedStringItem(new S.Text(s) { Space = SpaceProcessingModeValues.Preserve })))
				{ Count = (uint)strings.Count, UniqueCount = (uint)strings.Count };

				WorkbookStylesPart stylesPart = wbPart.AddNewPart<WorkbookStylesPart>();
				S.Stylesheet stylesheet = new S.Stylesheet();
				if (numberFormats.Count > 0)
				{
					stylesheet.Append(new S.NumberingFormats(numberFormats.Select(n => new S.NumberingFormat { NumberFormatId = n.Value, FormatCode = n.Key })) { Count = (uint)numberFormats.Count });
				}
				stylesheet.Append(new S.Fonts(fonts) { Count = (uint)fonts.Count });
				stylesheet.Append(new S.Fills(fills) { Count = (uint)fills.Count });
				stylesheet.Append(new S.Borders(borders) { Count = (uint)borders.Count });
				stylesheet.Append(new S.CellStyleFormats(styleXfs) { Count = (uint)styleXfs.Count });
				stylesheet.Append(new S.CellFormats(xfs) { Count = (uint)xfs.Count });
				S.CellStyles cellStyles = new S.CellStyles();
				for (int i = 0; i < book.Styles.Count; i++)
				{
					S.CellStyle cs = new S.CellStyle { Name = book.Styles[i].Name, FormatId = (uint)i };
					if (book.Styles[i].Name == "Normal") cs.BuiltinId = 0U;
					cellStyles.Append(cs);
				}
				if (!cellStyles.HasChildren) cellStyles.Append(new S.CellStyle { Name = "Normal", FormatId = 0U, BuiltinId = 0U });
				cellStyles.Count = (uint)cellStyles.ChildElements.Count;
				stylesheet.Append(cellStyles);
				stylesPart.Stylesheet = stylesheet;
			}

			private S.Worksheet SheetXml(SheetModel sheet, WorksheetPart part)
			{
				S.Worksheet ws = new S.Worksheet();
				if (sheet.ColumnWidths.Count > 0)
				{
					S.Columns cols = new S.Columns();
					foreach (KeyValuePair<int, double> w in sheet.ColumnWidths.OrderBy(x => x.Key))
					{
						cols.Append(new S.Column { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true });
					}
					ws.Append(cols);
				}
				S.SheetData data = new S.SheetData();
				Dictionary<int, S.Row> rows = new Dictionary<int, S.Row>();
				foreach (KeyValuePair<int, int> p in sheet.Positions().OrderBy(x => x.Key).ThenBy(x => x.Value))
				{
					S.Row row;
					if (!rows.TryGetValue(p.Key, out row))
					{
						row = new S.Row { RowIndex = (uint)p.Key };
						double h;
						if (sheet.RowHeights.TryGetValue(p.Key, out h)) { row.Height = h; row.CustomHeight = true; }
						rows[p.Key] = row;
						data.Append(row);
					}
					CellData d = sheet.Get(p.Key, p.Value);
					S.Cell cell = new S.Cell { CellReference = CellAddress.Name(p.Key, p.Value, false) };
					CellData format = d;
					if (d.Value is DateTime && !IsDateFormat(d.NumberFormat))
					{
						format = d.CloneFormat();
						format.NumberFormat = "m/d/yyyy h:mm";
					}
					uint xf = XfIndex(format);
					if (xf != 0) cell.StyleIndex = xf;
					object v = d.Value;
					if (v is string)
					{
						cell.DataType = S.CellValues.SharedString;
						cell.CellValue = new S.CellValue(StringIndex((string)v).ToString(CultureInfo.InvariantCulture));
					}
					else if (v is bool)
					{
						cell.DataType = S.CellValues.Boolean;
						cell.CellValue = new S.CellValue((bool)v ? "1" : "0");
					}
					else if (v is DateTime)
					{
						cell.CellValue = new S.CellValue(((DateTime)v).ToOADate().ToString("R", CultureInfo.InvariantCulture));
					}
					else if (v is double)
					{
						cell.CellValue = new S.CellValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
					}
					row.Append(cell);
				}
				foreach (KeyValuePair<int, double> h in sheet.RowHeights.Where(x => !rows.ContainsKey(x.Key)).OrderBy(x => x.Key))
				{
					S.Row row = new S.Row { RowIndex = (uint)h.Key, Height = h.Value, CustomHeight = true };
					S.Row next = data.Elements<S.Row>().FirstOrDefault(r => r.RowIndex.Value > (uint)h.Key);
					if (next != null) data.InsertBefore(row, next); else data.Append(row);
				}
				ws.Append(data);
				if (sheet.Merged.Count > 0)
				{
					ws.Append(new S.MergeCells(sheet.Merged.Select(m => new S.MergeCell { Reference = CellAddress.Name(m.Row1, m.Col1, false) + ":" + CellAddress.Name(m.Row2, m.Col2, false) })) { Count = (uint)sheet.Merged.Count });
				}
				if (sheet.Validations.Count > 0)
				{
					S.DataValidations validations = new S.DataValidations { Count = (uint)sheet.Validations.Count };
					foreach (ValidationData v in sheet.Validations)
					{
						// AllowBlank is always set, whatever the source workbook had, while Excel
						// keeps each validation's own ignore-blank setting.
						S.DataValidation dv = new S.DataValidation
						{
							Type = (S.DataValidationValues)v.Type,
							AllowBlank = true,
							SequenceOfReferences = new ListValue<StringValue>(v.Areas.Select(a => new StringValue(CellAddress.Name(a.Row1, a.Col1, false) + ":" + CellAddress.Name(a.Row2, a.Col2, false))))
						};
						if (v.Formula1 != null) dv.Append(new S.Formula1(v.Type == 3 && !v.Formula1.StartsWith("$") && !v.Formula1.Contains("!") ? "\"" + v.Formula1 + "\"" : v.Formula1));
						validations.Append(dv);
					}
					ws.Append(validations);
				}
				if (sheet.Links.Count > 0)
				{
					S.Hyperlinks links = new S.Hyperlinks();
					foreach (LinkData l in sheet.Links)
					{
						S.Hyperlink h = new S.Hyperlink { Reference = CellAddress.Name(l.Row, l.Col, false) };
						if (!string.IsNullOrEmpty(l.Address))
						{
							Uri uri;
							if (!Uri.TryCreate(l.Address, UriKind.RelativeOrAbsolute, out uri)) uri = new Uri(Uri.EscapeUriString(l.Address), UriKind.RelativeOrAbsolute);
							h.Id = part.AddHyperlinkRelationship(uri, true).Id;
						}
						if (!string.IsNullOrEmpty(l.SubAddress)) h.Location = l.SubAddress;
						if (!string.IsNullOrEmpty(l.ScreenTip)) h.Tooltip = l.ScreenTip;
						links.Append(h);
					}
					ws.Append(links);
				}
				// Header and footer margins are always written as 0.3 inch, whatever the workbook
				// had, unlike Excel, which saves the sheet's own values.
				ws.Append(new S.PageMargins { Left = sheet.LeftMargin / 72, Right = sheet.RightMargin / 72, Top = sheet.TopMargin / 72, Bottom = sheet.BottomMargin / 72, Header = 0.3, Footer = 0.3 });
				ws.Append(new S.PageSetup { PaperSize = (uint)sheet.PaperSize, Orientation = sheet.Orientation == XlPageOrientation.xlLandscape ? S.OrientationValues.Landscape : S.OrientationValues.Portrait });
				return ws;
			}

			private int StringIndex(string s)
			{
				int i;
				if (!stringIndex.TryGetValue(s, out i))
				{
					i = strings.Count;
					strings.Add(s);
					stringIndex[s] = i;
				}
				return i;
			}

			private uint XfIndex(CellData d)
			{
				S.CellFormat xf = Xf(d, Math.Max(0, book.Styles.FindIndex(s => s.Name == d.StyleName)), true);
				string key = xf.OuterXml;
				int i = xfKeys.IndexOf(key);
				if (i < 0)
				{
					i = xfKeys.Count;
					xfKeys.Add(key);
					xfs.Add(xf);
				}
				return (uint)i;
			}

			private S.CellFormat Xf(CellData d, int styleIndex, bool cell)
			{
				S.CellFormat xf = new S.CellFormat
				{
					NumberFormatId = NumberFormatId(d.NumberFormat),
					FontId = Index(fontKeys, fonts, FontKey(d.Font), () => FontXml(d.Font)),
					FillId = d.FillColor.HasValue ? Index(fillKeys, fills, "solid" + d.FillColor.Value, () => FillXml(d.FillColor.Value)) : 0U,
					BorderId = Index(borderKeys, borders, BorderKey(d), () => BorderXml(d))
				};
				if (cell) xf.FormatId = (uint)styleIndex;
				if (d.HAlign != XlHAlign.xlHAlignGeneral || d.VAlign != XlVAlign.xlVAlignBottom || d.Rotation != 0)
				{
					S.Alignment a = new S.Alignment();
					if (d.HAlign != XlHAlign.xlHAlignGeneral)
						a.Horizontal = d.HAlign == XlHAlign.xlHAlignLeft ? S.HorizontalAlignmentValues.Left : d.HAlign == XlHAlign.xlHAlignCenter ? S.HorizontalAlignmentValues.Center
							: d.HAlign == XlHAlign.xlHAlignRight ? S.HorizontalAlignmentValues.Right : d.HAlign == XlHAlign.xlHAlignJustify ? S.HorizontalAlignmentValues.Justify : S.HorizontalAlignmentValues.Distributed;
					if (d.VAlign != XlVAlign.xlVAlignBottom)
						a.Vertical = d.VAlign == XlVAlign.xlVAlignTop ? S.VerticalAlignmentValues.Top : d.VAlign == XlVAlign.xlVAlignCenter ? S.VerticalAlignmentValues.Center
							: d.VAlign == XlVAlign.xlVAlignJustify ? S.VerticalAlignmentValues.Justify : S.VerticalAlignmentValues.Distributed;
					if (d.Rotation != 0) a.TextRotation = (uint)(d.Rotation < 0 ? 90 - d.Rotation : d.Rotation);
					xf.Append(a);
					xf.ApplyAlignment = true;
				}
				return xf;
			}

			private uint NumberFormatId(string format)
			{
				foreach (KeyValuePair<uint, string> b in BuiltInFormats)
				{
					if (b.Value == format) return b.Key;
				}
				uint id;
				if (!numberFormats.TryGetValue(format, out id))
				{
					id = (uint)(164 + numberFormats.Count);
					numberFormats[format] = id;
				}
				return id;
			}

			private static uint Index<T>(List<string> keys, List<T> items, string key, Func<T> make)
			{
				int i = keys.IndexOf(key);
				if (i < 0)
				{
					i = keys.Count;
					keys.Add(key);
					items.Add(make());
				}
				return (uint)i;
			}

			private static string FontKey(FontData f)
			{
				return string.Join("|", f.Bold, f.Italic, f.Name, f.Size.ToString(CultureInfo.InvariantCulture), f.Color, f.Underline);
			}

			private static string Hex(int bgr)
			{
				return "FF" + MsoValues.Bgr(bgr).ToString("X6", CultureInfo.InvariantCulture);
			}

			private static S.Font FontXml(FontData f)
			{
				S.Font font = new S.Font();
				if (f.Bold) font.Append(new S.Bold());
				if (f.Italic) font.Append(new S.Italic());
				if (f.Underline != XlUnderlineStyle.xlUnderlineStyleNone)
				{
					S.UnderlineValues u = f.Underline == XlUnderlineStyle.xlUnderlineStyleDouble ? S.UnderlineValues.Double
						: f.Underline == XlUnderlineStyle.xlUnderlineStyleSingleAccounting ? S.UnderlineValues.SingleAccounting
						: f.Underline == XlUnderlineStyle.xlUnderlineStyleDoubleAccounting ? S.UnderlineValues.DoubleAccounting : S.UnderlineValues.Single;
					font.Append(new S.Underline { Val = u });
				}
				font.Append(new S.FontSize { Val = f.Size });
				font.Append(new S.Color { Rgb = Hex(f.Color) });
				font.Append(new S.FontName { Val = f.Name });
				return font;
			}

			private static S.Fill FillXml(int bgr)
			{
				return new S.Fill(new S.PatternFill(new S.ForegroundColor { Rgb = Hex(bgr) }, new S.BackgroundColor { Indexed = 64U }) { PatternType = S.PatternValues.Solid });
			}

			private static string BorderKey(CellData d)
			{
				Func<BorderData, string> k = b => b.LineStyle + "/" + b.Weight + "/" + b.Color;
				return k(d.Left) + "|" + k(d.Right) + "|" + k(d.Top) + "|" + k(d.Bottom);
			}

			private static S.Border BorderXml(CellData d)
			{
				return new S.Border(Edge<S.LeftBorder>(d.Left), Edge<S.RightBorder>(d.Right), Edge<S.TopBorder>(d.Top), Edge<S.BottomBorder>(d.Bottom), new S.DiagonalBorder());
			}

			private static T Edge<T>(BorderData b) where T : S.BorderPropertiesType, new()
			{
				T edge = new T();
				if (b.LineStyle == XlLineStyle.xlLineStyleNone) return edge;
				bool medium = b.Weight == XlBorderWeight.xlMedium;
				S.BorderStyleValues style;
				switch (b.LineStyle)
				{
					case XlLineStyle.xlDash: style = medium ? S.BorderStyleValues.MediumDashed : S.BorderStyleValues.Dashed; break;
					case XlLineStyle.xlDashDot: style = medium ? S.BorderStyleValues.MediumDashDot : S.BorderStyleValues.DashDot; break;
					case XlLineStyle.xlDashDotDot: style = medium ? S.BorderStyleValues.MediumDashDotDot : S.BorderStyleValues.DashDotDot; break;
					case XlLineStyle.xlDot: style = S.BorderStyleValues.Dotted; break;
					case XlLineStyle.xlDouble: style = S.BorderStyleValues.Double; break;
					case XlLineStyle.xlSlantDashDot: style = S.BorderStyleValues.SlantDashDot; break;
					default:
						style = b.Weight == XlBorderWeight.xlHairline ? S.BorderStyleValues.Hair : medium ? S.BorderStyleValues.Medium
							: b.Weight == XlBorderWeight.xlThick ? S.BorderStyleValues.Thick : S.BorderStyleValues.Thin;
						break;
				}
				edge.Style = style;
				edge.Append(new S.Color { Rgb = Hex(b.Color) });
				return edge;
			}
		}

		#endregion
	}
}
