// Stand-in for Excel's Range object and its parts (Microsoft.Office.Interop.Excel: Range, Font, Interior,
// Borders, Border, Hyperlinks, Hyperlink, Validation, QueryTables, QueryTable): a rectangle of cells of
// a worksheet, read and written as Excel does; a text query table imports a delimited text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Interop.Excel
{
	internal enum RangeMode
	{
		Cells,
		Rows,
		Columns
	}

	public class Range
	{
		private readonly Worksheet sheet;
		internal readonly Area Area;
		private readonly RangeMode mode;

		internal Range(Worksheet sheet, Area area) : this(sheet, area, RangeMode.Cells)
		{
		}

		internal Range(Worksheet sheet, Area area, RangeMode mode)
		{
			this.sheet = sheet;
			Area = area;
			this.mode = mode;
		}

		internal SheetModel Sheet { get { return sheet.Model; } }

		internal void Changed() { sheet.Book.Model.Changes++; }

		/// <summary>The area from Cell1 to Cell2; addresses are read relative to origin when one is given.</summary>
		internal static Area Span(object Cell1, object Cell2, Range origin)
		{
			Area a = AreaOf(Cell1, origin);
			if (Application.IsMissing(Cell2)) return a;
			Area b = AreaOf(Cell2, origin);
			return new Area(Math.Min(a.Row1, b.Row1), Math.Min(a.Col1, b.Col1), Math.Max(a.Row2, b.Row2), Math.Max(a.Col2, b.Col2));
		}

		private static Area AreaOf(object cell, Range origin)
		{
			Range r = cell as Range;
			if (r != null) return r.Area;
			Area a = CellAddress.ParseArea(Convert.ToString(cell));
			if (origin == null) return a;
			int dr = origin.Area.Row1 - 1, dc = origin.Area.Col1 - 1;
			return new Area(a.Row1 + dr, a.Col1 + dc, Math.Min(a.Row2 + dr, SheetModel.MaxRows), Math.Min(a.Col2 + dc, SheetModel.MaxCols));
		}

		/// <summary>Cells of the area, limited to the used part of the sheet when the area is a whole row, column or sheet.</summary>
		private IEnumerable<KeyValuePair<int, int>> Positions(bool onlyUsed)
		{
			Area a = Area;
			if (onlyUsed || (long)(a.Row2 - a.Row1 + 1) * (a.Col2 - a.Col1 + 1) > 1000000)
			{
				Area used = Sheet.Used();
				a = new Area(Math.Max(a.Row1, used.Row1), Math.Max(a.Col1, used.Col1), Math.Min(a.Row2, used.Row2), Math.Min(a.Col2, used.Col2));
				if (a.Row1 > Area.Row2 || a.Col1 > Area.Col2) yield break;
			}
			for (int r = a.Row1; r <= a.Row2; r++)
				for (int c = a.Col1; c <= a.Col2; c++)
					yield return new KeyValuePair<int, int>(r, c);
		}

		internal IEnumerable<CellData> CellsForWrite()
		{
			foreach (KeyValuePair<int, int> p in Positions(false)) yield return Sheet.GetOrAdd(p.Key, p.Value);
		}

		private CellData First { get { return Sheet.Get(Area.Row1, Area.Col1) ?? new CellData(); } }

		public Range Cells { get { return new Range(sheet, Area); } }

		public Range Rows { get { return new Range(sheet, Area, RangeMode.Rows); } }

		public Range Columns { get { return new Range(sheet, Area, RangeMode.Columns); } }

		/// <summary>Number of cells, or of rows or columns for the Rows and Columns of a range.</summary>
		public int Count
		{
			get
			{
				if (mode == RangeMode.Rows) return Area.Row2 - Area.Row1 + 1;
				if (mode == RangeMode.Columns) return Area.Col2 - Area.Col1 + 1;
				return (Area.Row2 - Area.Row1 + 1) * (Area.Col2 - Area.Col1 + 1);
			}
		}

		/// <summary>The cell at RowIndex, ColumnIndex counted from the range's first cell.</summary>
		[System.Runtime.CompilerServices.IndexerName("_Default")]
		public object this[object RowIndex, object ColumnIndex] { get { return get_Item(RowIndex, ColumnIndex); } }

		public object get_Item(object RowIndex, object ColumnIndex)
		{
			int r = Area.Row1 + Convert.ToInt32(RowIndex) - 1;
			// A single index counts rows only, so on A1:B2 an index of 3 gives A3. Excel counts
			// across each row before moving down, so index 3 on A1:B2 gives A2.
			int c = Area.Col1 + (Application.IsMissing(ColumnIndex) ? 0 : Convert.ToInt32(ColumnIndex) - 1);
			if (r < 1 || c < 1 || r > SheetModel.MaxRows || c > SheetModel.MaxCols) throw new COMException("The cell lies outside the sheet.");
			return new Range(sheet, new Area(r, c, r, c));
		}

		public Range get_Range(object Cell1, object Cell2)
		{
			return new Range(sheet, Span(Cell1, Cell2, this));
		}

		public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
		{
			// R1C1 addresses always come out absolute. RowAbsolute and ColumnAbsolute only affect
			// A1 style, while External and RelativeTo are never read. Excel gives bracketed
			// relative R1C1 offsets and prefixes the book and sheet when External is true.
			if (ReferenceStyle == XlReferenceStyle.xlR1C1)
			{
				string first = "R" + Area.Row1 + "C" + Area.Col1;
				return Area.Row1 == Area.Row2 && Area.Col1 == Area.Col2 ? first : first + ":R" + Area.Row2 + "C" + Area.Col2;
			}
			bool rowAbs = Application.IsMissing(RowAbsolute) || Convert.ToBoolean(RowAbsolute);
			bool colAbs = Application.IsMissing(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute);
			Func<int, int, string> name = (r, c) => (colAbs ? "$" : "") + CellAddress.ColumnName(c) + (rowAbs ? "$" : "") + r.ToString(CultureInfo.InvariantCulture);
			string a1 = name(Area.Row1, Area.Col1);
			return Area.Row1 == Area.Row2 && Area.Col1 == Area.Col2 ? a1 : a1 + ":" + name(Area.Row2, Area.Col2);
		}

		/// <summary>Value of a single cell, or a one-based two-dimensional array for several; setting writes every cell.</summary>
		public object Value
		{
			get { return GetValues(false); }
			set { SetValues(value); }
		}

		/// <summary>As Value, with dates as serial numbers.</summary>
		public object Value2
		{
			get { return GetValues(true); }
			set { SetValues(value); }
		}

		private object GetValues(bool serialDates)
		{
			Func<CellData, object> read = c =>
			{
				object v = c == null ? null : c.Value;
				if (serialDates && v is DateTime) return ((DateTime)v).ToOADate();
				return v;
			};
			if (Area.Row1 == Area.Row2 && Area.Col1 == Area.Col2)
			{
				return read(Sheet.Get(Area.Row1, Area.Col1));
			}
			int rows = Area.Row2 - Area.Row1 + 1, cols = Area.Col2 - Area.Col1 + 1;
			Array values = Array.CreateInstance(typeof(object), new[] { rows, cols }, new[] { 1, 1 });
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
					values.SetValue(read(Sheet.Get(Area.Row1 + r, Area.Col1 + c)), r + 1, c + 1);
			return values;
		}

		private void SetValues(object value)
		{
			Array array = value as Array;
			if (array != null && array.Rank == 2)
			{
				int lr = array.GetLowerBound(0), lc = array.GetLowerBound(1);
				// An array smaller than the range fills only its own size, and the other cells
				// keep their old values. Excel fills the cells beyond the array with #N/A.
				for (int r = 0; r < array.GetLength(0) && Area.Row1 + r <= Area.Row2; r++)
					for (int c = 0; c < array.GetLength(1) && Area.Col1 + c <= Area.Col2; c++)
						Sheet.GetOrAdd(Area.Row1 + r, Area.Col1 + c).Value = Normalize(array.GetValue(lr + r, lc + c));
			}
			else
			{
				object v = Normalize(value);
				foreach (CellData cell in CellsForWrite()) cell.Value = v;
			}
			Changed();
		}

		/// <summary>Numbers are kept as doubles and empty strings as empty cells, as in Excel.</summary>
		private static object Normalize(object v)
		{
			if (v == null || v is DBNull) return null;
			// Non-empty strings are stored as text exactly as given. Excel parses a string that
			// looks like a number or date into that value unless the cell is formatted as text.
			if (v is string) return ((string)v).Length == 0 ? null : v;
			if (v is bool || v is DateTime) return v;
			if (v is int || v is long || v is short || v is byte || v is float || v is double || v is decimal || v is uint) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			return Convert.ToString(v, CultureInfo.CurrentCulture);
		}

		public object NumberFormat
		{
			// Only the first cell's format is returned, even when the cells differ; the same holds
			// for the alignment properties below. Excel returns null for a range with mixed
			// formats.
			get { return First.NumberFormat; }
			set { string f = Convert.ToString(value); foreach (CellData c in CellsForWrite()) c.NumberFormat = f; Changed(); }
		}

		/// <summary>The number format in the user's notation; the stand-in keeps one notation.</summary>
		public object NumberFormatLocal
		{
			get { return NumberFormat; }
			set { NumberFormat = value; }
		}

		public object HorizontalAlignment
		{
			get { return First.HAlign; }
			set { XlHAlign a = (XlHAlign)Convert.ToInt32(value); foreach (CellData c in CellsForWrite()) c.HAlign = a; Changed(); }
		}

		public object VerticalAlignment
		{
			get { return First.VAlign; }
			set { XlVAlign a = (XlVAlign)Convert.ToInt32(value); foreach (CellData c in CellsForWrite()) c.VAlign = a; Changed(); }
		}

		/// <summary>xlHorizontal, xlUpward, xlDownward, xlVertical, or an angle in degrees.</summary>
		public object Orientation
		{
			get
			{
				int rotation = First.Rotation;
				switch (rotation)
				{
					case 0: return XlOrientation.xlHorizontal;
					case 90: return XlOrientation.xlUpward;
					case -90: return XlOrientation.xlDownward;
					case 255: return XlOrientation.xlVertical;
					default: return rotation;
				}
			}
			set
			{
				int v = Convert.ToInt32(value);
				int rotation = v == (int)XlOrientation.xlHorizontal ? 0 : v == (int)XlOrientation.xlUpward ? 90
					: v == (int)XlOrientation.xlDownward ? -90 : v == (int)XlOrientation.xlVertical ? 255 : v;
				foreach (CellData c in CellsForWrite()) c.Rotation = rotation;
				Changed();
			}
		}

		/// <summary>The cell style; setting a style name gives the cells that style's format.</summary>
		public object Style
		{
			get
			{
				string name = First.StyleName;
				StyleData s = sheet.Book.Model.Styles.Find(x => x.Name == name);
				return s == null ? (object)name : new Style(s);
			}
			set
			{
				string name = value is Style ? ((Style)value).Name : Convert.ToString(value);
				StyleData style = sheet.Book.Model.Styles.Find(x => x.Name == name);
				if (style == null) throw new COMException("Style " + name + " does not exist.");
				foreach (KeyValuePair<int, int> p in new List<KeyValuePair<int, int>>(Positions(false)))
				{
					CellData old = Sheet.GetOrAdd(p.Key, p.Value);
					CellData cell = style.Format.CloneFormat();
					cell.Value = old.Value;
					cell.StyleName = name;
					Sheet.Cells[SheetModel.Key(p.Key, p.Value)] = cell;
				}
				Changed();
			}
		}

		public Font Font { get { return new Font(this); } }

		public Interior Interior { get { return new Interior(this); } }

		public Borders Borders { get { return new Borders(this); } }

		public Hyperlinks Hyperlinks { get { return new Hyperlinks(sheet, Area); } }

		/// <summary>The data validation of the range's first cell.</summary>
		public Validation Validation
		{
			get
			{
				ValidationData data = Sheet.Validations.Find(v => v.Areas.Exists(a => a.Contains(Area.Row1, Area.Col1)));
				return new Validation(data);
			}
		}

		/// <summary>The merged area the first cell belongs to, or that cell.</summary>
		public Range MergeArea
		{
			get
			{
				foreach (Area m in Sheet.Merged)
				{
					if (m.Contains(Area.Row1, Area.Col1)) return new Range(sheet, m);
				}
				return new Range(sheet, new Area(Area.Row1, Area.Col1, Area.Row1, Area.Col1));
			}
		}

		public object Left { get { return Sheet.Left(Area.Col1); } }

		public object Top { get { return Sheet.Top(Area.Row1); } }

		public object Width { get { return Sheet.Left(Area.Col2 + 1) - Sheet.Left(Area.Col1); } }

		public object Height { get { return Sheet.Top(Area.Row2 + 1) - Sheet.Top(Area.Row1); } }

		/// <summary>Fits the widths of the range's columns (or heights of its rows) to the text they hold.</summary>
		public object AutoFit()
		{
			if (mode == RangeMode.Cells) throw new COMException("AutoFit works on rows or columns.");
			Dictionary<int, double> fit = new Dictionary<int, double>();
			foreach (KeyValuePair<int, int> p in Positions(true))
			{
				CellData cell = Sheet.Get(p.Key, p.Value);
				if (cell == null || cell.Value == null) continue;
				string[] lines = SheetModel.Display(cell.Value).Split('\n');
				double scale = cell.Font.Size / 11.0 * (cell.Font.Bold ? 1.1 : 1.0);
				if (mode == RangeMode.Columns)
				{
					int longest = 0;
					foreach (string line in lines) longest = Math.Max(longest, line.Length);
					// The width is estimated from the character count scaled by font size and
					// bold, not from the rendered text that Excel measures. For example, 10
					// characters in 11-point regular give 10.71.
					double width = Math.Round(longest * scale + 0.71, 2);
					double known;
					fit[p.Value] = fit.TryGetValue(p.Value, out known) ? Math.Max(known, width) : width;
				}
				else
				{
					double height = Math.Round(lines.Length * SheetModel.DefaultRowHeight * Math.Max(1.0, cell.Font.Size / 11.0), 2);
					double known;
					fit[p.Key] = fit.TryGetValue(p.Key, out known) ? Math.Max(known, height) : height;
				}
			}
			foreach (KeyValuePair<int, double> f in fit)
			{
				if (mode == RangeMode.Columns) Sheet.ColumnWidths[f.Key] = f.Value;
				else Sheet.RowHeights[f.Key] = f.Value;
			}
			Changed();
			return true;
		}
	}

	public class Font
	{
		private readonly Func<bool, IEnumerable<FontData>> fonts;
		private readonly Action changed;

		internal Font(Range range)
		{
			// When reading, only the range's first cell is looked at, so Get never sees differing
			// fonts and never returns DBNull here. Excel returns null when the cells' fonts
			// differ.
			fonts = write => write ? Select(range.CellsForWrite()) : new[] { (range.Sheet.Get(range.Area.Row1, range.Area.Col1) ?? new CellData()).Font };
			changed = range.Changed;
		}

		internal Font(FontData shared, Action changed)
		{
			fonts = write => new[] { shared };
			this.changed = changed;
		}

		private static IEnumerable<FontData> Select(IEnumerable<CellData> cells)
		{
			foreach (CellData c in cells) yield return c.Font;
		}

		private object Get(Func<FontData, object> read)
		{
			object value = null;
			bool first = true;
			foreach (FontData f in fonts(false))
			{
				object v = read(f);
				if (first) { value = v; first = false; }
				else if (!Equals(value, v)) return DBNull.Value;
			}
			return value;
		}

		private void Set(Action<FontData> write)
		{
			foreach (FontData f in fonts(true)) write(f);
			changed();
		}

		public object Bold { get { return Get(f => f.Bold); } set { bool b = Convert.ToBoolean(value); Set(f => f.Bold = b); } }

		public object Italic { get { return Get(f => f.Italic); } set { bool b = Convert.ToBoolean(value); Set(f => f.Italic = b); } }

		public object Name { get { return Get(f => f.Name); } set { string n = Convert.ToString(value); Set(f => f.Name = n); } }

		public object Size { get { return Get(f => f.Size); } set { double s = Convert.ToDouble(value); Set(f => f.Size = s); } }

		/// <summary>Text colour as a BGR number.</summary>
		public object Color { get { return Get(f => (double)f.Color); } set { int c = Convert.ToInt32(value); Set(f => f.Color = c); } }

		public object Underline
		{
			get { return Get(f => f.Underline); }
			set
			{
				XlUnderlineStyle u = value is bool ? ((bool)value ? XlUnderlineStyle.xlUnderlineStyleSingle : XlUnderlineStyle.xlUnderlineStyleNone)
					: (XlUnderlineStyle)Convert.ToInt32(value);
				Set(f => f.Underline = u);
			}
		}
	}

	public class Interior
	{
		private readonly Range range;

		internal Interior(Range range)
		{
			this.range = range;
		}

		private CellData First { get { return range.Sheet.Get(range.Area.Row1, range.Area.Col1) ?? new CellData(); } }

		/// <summary>Fill colour as a BGR number (white when the cell has no fill); setting it fills the cells solidly.</summary>
		public object Color
		{
			get { return (double)(First.FillColor ?? 0xFFFFFF); }
			set
			{
				int c = Convert.ToInt32(value) & 0xFFFFFF;
				foreach (CellData cell in range.CellsForWrite()) cell.FillColor = c;
				range.Changed();
			}
		}

		public object Pattern { get { return First.FillColor.HasValue ? XlPattern.xlPatternSolid : XlPattern.xlPatternNone; } }
	}

	public class Borders
	{
		private readonly Range range;

		internal Borders(Range range)
		{
			this.range = range;
		}

		public Border this[XlBordersIndex Index] { get { return new Border(range, Index); } }

		private object All(Func<Border, object> read)
		{
			object first = read(this[XlBordersIndex.xlEdgeLeft]);
			foreach (XlBordersIndex i in new[] { XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeRight, XlBordersIndex.xlEdgeBottom })
			{
				if (!Equals(first, read(this[i]))) return DBNull.Value;
			}
			return first;
		}

		private void SetAll(Action<Border> write)
		{
			// Only the four outer edges of the range are set. Excel's Borders also draws the
			// inside lines between the range's cells.
			foreach (XlBordersIndex i in new[] { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeRight, XlBordersIndex.xlEdgeBottom })
			{
				write(this[i]);
			}
		}

		public object LineStyle { get { return All(b => b.LineStyle); } set { SetAll(b => b.LineStyle = value); } }

		public object Weight { get { return All(b => b.Weight); } set { SetAll(b => b.Weight = value); } }

		public object Color { get { return All(b => b.Color); } set { SetAll(b => b.Color = value); } }
	}

	public class Border
	{
		private readonly Range range;
		private readonly XlBordersIndex index;

		internal Border(Range range, XlBordersIndex index)
		{
			this.range = range;
			this.index = index;
		}

		private BorderData Of(CellData c)
		{
			switch (index)
			{
				// Any index other than the left, top and right edges falls through to the bottom
				// edge, including inside and diagonal indexes. In Excel those indexes are separate
				// borders.
				case XlBordersIndex.xlEdgeLeft: return c.Left;
				case XlBordersIndex.xlEdgeTop: return c.Top;
				case XlBordersIndex.xlEdgeRight: return c.Right;
				default: return c.Bottom;
			}
		}

		/// <summary>The cells along this edge of the range.</summary>
		private IEnumerable<KeyValuePair<int, int>> Edge()
		{
			Area a = range.Area;
			switch (index)
			{
				case XlBordersIndex.xlEdgeLeft: for (int r = a.Row1; r <= a.Row2; r++) yield return new KeyValuePair<int, int>(r, a.Col1); break;
				case XlBordersIndex.xlEdgeRight: for (int r = a.Row1; r <= a.Row2; r++) yield return new KeyValuePair<int, int>(r, a.Col2); break;
				case XlBordersIndex.xlEdgeTop: for (int c = a.Col1; c <= a.Col2; c++) yield return new KeyValuePair<int, int>(a.Row1, c); break;
				default: for (int c = a.Col1; c <= a.Col2; c++) yield return new KeyValuePair<int, int>(a.Row2, c); break;
			}
		}

		private object Get(Func<BorderData, object> read)
		{
			object value = null;
			bool first = true;
			foreach (KeyValuePair<int, int> p in Edge())
			{
				object v = read(Of(range.Sheet.Get(p.Key, p.Value) ?? new CellData()));
				if (first) { value = v; first = false; }
				else if (!Equals(value, v)) return DBNull.Value;
				if ((long)(range.Area.Row2 - range.Area.Row1) * (range.Area.Col2 - range.Area.Col1) > 1000000) break;
			}
			return value;
		}

		private void Set(Action<BorderData> write)
		{
			foreach (KeyValuePair<int, int> p in Edge()) write(Of(range.Sheet.GetOrAdd(p.Key, p.Value)));
			range.Changed();
		}

		public object LineStyle
		{
			get { return Get(b => b.LineStyle); }
			set { XlLineStyle s = (XlLineStyle)Convert.ToInt32(value); Set(b => b.LineStyle = s); }
		}

		public object Weight
		{
			get { return Get(b => b.Weight); }
			set { XlBorderWeight w = (XlBorderWeight)Convert.ToInt32(value); Set(b => b.Weight = w); }
		}

		/// <summary>Line colour as a BGR number.</summary>
		public object Color
		{
			get { return Get(b => (double)b.Color); }
			set { int c = Convert.ToInt32(value); Set(b => b.Color = c); }
		}
	}

	public class Hyperlinks
	{
		private readonly Worksheet sheet;
		private readonly Area area;

		internal Hyperlinks(Worksheet sheet, Area area)
		{
			this.sheet = sheet;
			this.area = area;
		}

		public int Count { get { return sheet.Model.Links.FindAll(l => area.Contains(l.Row, l.Col)).Count; } }

		/// <summary>Links the anchor cell to Address (a file or web address) or SubAddress (a place in the workbook) and shows TextToDisplay.</summary>
		public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
		{
			Range anchor = Anchor as Range;
			if (anchor == null) throw new COMException("The anchor of a hyperlink must be a range.");
			int row = anchor.Area.Row1, col = anchor.Area.Col1;
			sheet.Model.Links.RemoveAll(l => l.Row == row && l.Col == col);
			LinkData link = new LinkData
			{
				Row = row,
				Col = col,
				Address = Address ?? "",
				SubAddress = Application.IsMissing(SubAddress) ? null : Convert.ToString(SubAddress),
				ScreenTip = Application.IsMissing(ScreenTip) ? null : Convert.ToString(ScreenTip)
			};
			sheet.Model.Links.Add(link);
			CellData cell = sheet.Model.GetOrAdd(row, col);
			if (!Application.IsMissing(TextToDisplay)) cell.Value = Convert.ToString(TextToDisplay);
			else if (cell.Value == null) cell.Value = link.Address.Length > 0 ? link.Address : link.SubAddress;
			cell.Font.Color = 0xFF0000;
			cell.Font.Underline = XlUnderlineStyle.xlUnderlineStyleSingle;
			sheet.Book.Model.Changes++;
			return new Hyperlink(link);
		}
	}

	public class Hyperlink
	{
		private readonly LinkData link;

		internal Hyperlink(LinkData link)
		{
			this.link = link;
		}

		public string Address { get { return link.Address; } }
	}

	public class Validation
	{
		private readonly ValidationData data;

		internal Validation(ValidationData data)
		{
			this.data = data;
		}

		private ValidationData Data
		{
			get
			{
				if (data == null) throw new COMException("The cell has no data validation.");
				return data;
			}
		}

		/// <summary>XlDVType number (3 for a list).</summary>
		public int Type { get { return Data.Type; } }

		public string Formula1 { get { return Data.Formula1; } }
	}

	public class QueryTables
	{
		private readonly Worksheet sheet;

		internal QueryTables(Worksheet sheet)
		{
			this.sheet = sheet;
		}

		/// <summary>A query table for Connection ("TEXT;path" imports a text file) that writes from Destination on.</summary>
		public QueryTable Add(object Connection, Range Destination, object Sql)
		{
			string connection = Convert.ToString(Connection);
			// Only TEXT connections are accepted and Sql is ignored. Excel's QueryTables.Add also
			// takes ODBC, OLE DB, web and other connections.
			if (!connection.StartsWith("TEXT;", StringComparison.OrdinalIgnoreCase))
			{
				throw new COMException("Only text file connections (TEXT;path) are supported.");
			}
			return new QueryTable(sheet, connection.Substring(5), Destination);
		}
	}

	public class QueryTable
	{
		private readonly Worksheet sheet;
		private readonly string file;
		private readonly Range destination;

		internal QueryTable(Worksheet sheet, string file, Range destination)
		{
			this.sheet = sheet;
			this.file = file;
			this.destination = destination;
			TextFileTabDelimiter = true;
		}

		public bool TextFileSemicolonDelimiter { get; set; }

		public bool TextFileTabDelimiter { get; set; }

		/// <summary>Reads the text file and writes its fields into the cells from the destination on (numbers as numbers).</summary>
		public bool Refresh(object BackgroundQuery)
		{
			// BackgroundQuery is ignored and the import always runs to completion before
			// returning. In Excel, true runs the refresh in the background.
			if (!File.Exists(file)) throw new COMException("Excel cannot find the text file " + file + ".");
			List<char> delimiters = new List<char>();
			if (TextFileSemicolonDelimiter) delimiters.Add(';');
			if (TextFileTabDelimiter) delimiters.Add('\t');
			int row = destination.Area.Row1;
			foreach (string line in File.ReadAllLines(file, Encoding.Default))
			{
				int col = destination.Area.Col1;
				foreach (string field in Split(line, delimiters))
				{
					if (row <= SheetModel.MaxRows && col <= SheetModel.MaxCols)
					{
						double number;
						object value = field.Length == 0 ? null
							: double.TryParse(field, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number) ? (object)number : field;
						if (value != null) sheet.Model.GetOrAdd(row, col).Value = value;
					}
					col++;
				}
				row++;
			}
			sheet.Book.Model.Changes++;
			return true;
		}

		/// <summary>Splits a line at the delimiters; double quotes enclose fields that contain them.</summary>
		private static IEnumerable<string> Split(string line, List<char> delimiters)
		{
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c == '"')
				{
					if (quoted && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = !quoted;
				}
				else if (!quoted && delimiters.Contains(c))
				{
					yield return field.ToString();
					field.Clear();
				}
				else
				{
					field.Append(c);
				}
			}
			yield return field.ToString();
		}
	}
}
