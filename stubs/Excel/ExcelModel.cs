// Stand-in for Excel's in-memory workbook (Microsoft.Office.Interop.Excel): worksheets with their
// cells (value and format), merged areas, hyperlinks, data validation, column widths and row heights,
// page setup and drawing shapes, and the workbook's defined names and cell styles.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIn.Drawing;

namespace Interop.Excel
{
	internal sealed class FontData
	{
		public bool Bold, Italic;
		public string Name = "Calibri";
		public double Size = 11;
		/// <summary>BGR, as Excel's Color properties give it.</summary>
		public int Color;
		public XlUnderlineStyle Underline = XlUnderlineStyle.xlUnderlineStyleNone;

		public FontData Clone() { return (FontData)MemberwiseClone(); }

		public bool SameAs(FontData o)
		{
			return Bold == o.Bold && Italic == o.Italic && Name == o.Name && Size == o.Size && Color == o.Color && Underline == o.Underline;
		}
	}

	internal sealed class BorderData
	{
		public XlLineStyle LineStyle = XlLineStyle.xlLineStyleNone;
		public XlBorderWeight Weight = XlBorderWeight.xlThin;
		public int Color;

		public BorderData Clone() { return (BorderData)MemberwiseClone(); }
	}

	internal sealed class CellData
	{
		public object Value;
		public string NumberFormat = "General";
		public FontData Font = new FontData();
		/// <summary>BGR fill colour, or null when the cell has no fill.</summary>
		public int? FillColor;
		public XlHAlign HAlign = XlHAlign.xlHAlignGeneral;
		public XlVAlign VAlign = XlVAlign.xlVAlignBottom;
		/// <summary>Text rotation in degrees (-90..90), or 255 for stacked (vertical) text.</summary>
		public int Rotation;
		public string StyleName = "Normal";
		public BorderData Left = new BorderData(), Top = new BorderData(), Right = new BorderData(), Bottom = new BorderData();

		public CellData CloneFormat()
		{
			CellData c = (CellData)MemberwiseClone();
			c.Value = null;
			c.Font = Font.Clone();
			c.Left = Left.Clone(); c.Top = Top.Clone(); c.Right = Right.Clone(); c.Bottom = Bottom.Clone();
			return c;
		}
	}

	internal struct Area
	{
		public int Row1, Col1, Row2, Col2;

		public Area(int row1, int col1, int row2, int col2)
		{
			Row1 = Math.Min(row1, row2); Row2 = Math.Max(row1, row2);
			Col1 = Math.Min(col1, col2); Col2 = Math.Max(col1, col2);
		}

		public bool Contains(int row, int col) { return row >= Row1 && row <= Row2 && col >= Col1 && col <= Col2; }

		public bool Intersects(Area o) { return o.Row1 <= Row2 && o.Row2 >= Row1 && o.Col1 <= Col2 && o.Col2 >= Col1; }
	}

	internal sealed class LinkData
	{
		public int Row, Col;
		public string Address, SubAddress, ScreenTip;
	}

	internal sealed class ValidationData
	{
		public List<Area> Areas = new List<Area>();
		public int Type;
		public string Formula1;
	}

	internal sealed class StyleData
	{
		public string Name;
		public CellData Format;
	}

	internal sealed class SheetModel
	{
		public const int MaxRows = 1048576;
		public const int MaxCols = 16384;
		public const double DefaultColumnWidth = 8.43;
		public const double DefaultRowHeight = 15;

		public string Name;
		public readonly Dictionary<long, CellData> Cells = new Dictionary<long, CellData>();
		public readonly List<Area> Merged = new List<Area>();
		public readonly List<LinkData> Links = new List<LinkData>();
		public readonly List<ValidationData> Validations = new List<ValidationData>();
		public readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
		public readonly Dictionary<int, double> RowHeights = new Dictionary<int, double>();
		public List<DrawingShape> Shapes = new List<DrawingShape>();
		public XlPaperSize PaperSize = XlPaperSize.xlPaperA4;
		public XlPageOrientation Orientation = XlPageOrientation.xlPortrait;
		public double LeftMargin = 51.02, RightMargin = 51.02, TopMargin = 53.86, BottomMargin = 53.86;

		public static long Key(int row, int col) { return (long)row * (MaxCols + 1) + col; }

		public CellData Get(int row, int col)
		{
			CellData c;
			return Cells.TryGetValue(Key(row, col), out c) ? c : null;
		}

		public CellData GetOrAdd(int row, int col)
		{
			long key = Key(row, col);
			CellData c;
			if (!Cells.TryGetValue(key, out c))
			{
				c = new CellData();
				Cells[key] = c;
			}
			return c;
		}

		public IEnumerable<KeyValuePair<int, int>> Positions()
		{
			foreach (long key in Cells.Keys)
			{
				yield return new KeyValuePair<int, int>((int)(key / (MaxCols + 1)), (int)(key % (MaxCols + 1)));
			}
		}

		/// <summary>The cells in use (values or formats), from the first to the last; A1 on an empty sheet.</summary>
		public Area Used()
		{
			int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 0, c2 = 0;
			foreach (KeyValuePair<int, int> p in Positions())
			{
				r1 = Math.Min(r1, p.Key); r2 = Math.Max(r2, p.Key);
				c1 = Math.Min(c1, p.Value); c2 = Math.Max(c2, p.Value);
			}
			if (r2 == 0) return new Area(1, 1, 1, 1);
			return new Area(r1, c1, r2, c2);
		}

		public double ColumnWidth(int col)
		{
			double w;
			return ColumnWidths.TryGetValue(col, out w) ? w : DefaultColumnWidth;
		}

		public double RowHeight(int row)
		{
			double h;
			return RowHeights.TryGetValue(row, out h) ? h : DefaultRowHeight;
		}

		/// <summary>Points of a column of the given width in characters (7 pixels a character plus 5 of padding, at 96 dpi).</summary>
		public static double ColumnPoints(double width)
		{
			return Math.Truncate((width * 7 + 5) / 7 * 256) / 256 * 7 * 0.75;
		}

		public double Left(int col)
		{
			double x = 0;
			for (int c = 1; c < col; c++) x += ColumnPoints(ColumnWidth(c));
			return x;
		}

		public double Top(int row)
		{
			double y = 0;
			for (int r = 1; r < row; r++) y += RowHeight(r);
			return y;
		}

		/// <summary>The text a cell shows (for widths and the like).</summary>
		public static string Display(object value)
		{
			if (value == null) return "";
			// Numbers and dates are shown in the current culture's default form, ignoring the
			// cell's NumberFormat. Excel is different: a cell's displayed text follows its number
			// format.
			if (value is double) return ((double)value).ToString(CultureInfo.CurrentCulture);
			if (value is DateTime) return ((DateTime)value).ToString(CultureInfo.CurrentCulture);
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}
	}

	internal sealed class BookModel
	{
		public readonly List<SheetModel> Sheets = new List<SheetModel>();
		public readonly List<KeyValuePair<string, string>> Names = new List<KeyValuePair<string, string>>();
		public readonly List<StyleData> Styles = new List<StyleData>();
		public int Changes;

		public static BookModel CreateBlank()
		{
			BookModel book = new BookModel();
			book.Sheets.Add(new SheetModel { Name = "Sheet1" });
			book.Styles.Add(new StyleData { Name = "Normal", Format = new CellData() });
			return book;
		}

		public string NewSheetName()
		{
			for (int n = 1; ; n++)
			{
				string name = "Sheet" + n.ToString(CultureInfo.InvariantCulture);
				if (!Sheets.Exists(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))) return name;
			}
		}
	}

	internal static class CellAddress
	{
		public static string ColumnName(int col)
		{
			string s = "";
			while (col > 0)
			{
				int m = (col - 1) % 26;
				s = (char)('A' + m) + s;
				col = (col - 1) / 26;
			}
			return s;
		}

		public static string Name(int row, int col, bool absolute)
		{
			return absolute ? "$" + ColumnName(col) + "$" + row.ToString(CultureInfo.InvariantCulture)
				: ColumnName(col) + row.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Reads "B7", "$B$7", "B" (whole column) or "7" (whole row) into row and column (0 where open).</summary>
		public static bool TryParse(string text, out int row, out int col)
		{
			row = 0; col = 0;
			if (text == null) return false;
			string s = text.Replace("$", "").Trim().ToUpperInvariant();
			int i = 0;
			// A bare column such as "B" or a bare row such as "7" is accepted here, and ParseArea
			// widens it to the whole column or row. In Excel, Range("B") and Range("7") are read
			// as names and fail unless such a name is defined.
			while (i < s.Length && s[i] >= 'A' && s[i] <= 'Z')
			{
				col = col * 26 + (s[i] - 'A' + 1);
				i++;
			}
			if (i < s.Length && !int.TryParse(s.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out row)) return false;
			return s.Length > 0 && col <= SheetModel.MaxCols && row <= SheetModel.MaxRows;
		}

		/// <summary>Reads a reference such as "A1", "A1:C3", "A:A" or "2:2".</summary>
		public static Area ParseArea(string reference)
		{
			string[] parts = reference.Split(':');
			int r1, c1, r2, c2;
			if (!TryParse(parts[0], out r1, out c1)) throw new System.Runtime.InteropServices.COMException("Not a cell reference: " + reference);
			if (parts.Length > 1)
			{
				if (!TryParse(parts[1], out r2, out c2)) throw new System.Runtime.InteropServices.COMException("Not a cell reference: " + reference);
			}
			else
			{
				r2 = r1; c2 = c1;
			}
			if (c1 == 0 && c2 == 0) { c1 = 1; c2 = SheetModel.MaxCols; }
			if (r1 == 0 && r2 == 0) { r1 = 1; r2 = SheetModel.MaxRows; }
			return new Area(r1, c1, r2, c2);
		}
	}
}
