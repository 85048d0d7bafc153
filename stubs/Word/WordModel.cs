// Stand-in for Word's in-memory document (Microsoft.Office.Interop.Word): the main text story as a
// sequence of character positions, as Word counts them. A paragraph ends in '\r', a table cell in
// '\a' (end-of-cell mark) and a table row in '\a' (end-of-row mark); an inline picture or embedded
// object takes one position ('\u0001'). Every position carries its character formatting, paragraph
// marks carry the paragraph formatting, and positions inside a table know their cell. Ranges and
// bookmarks are live: they move when text is inserted or deleted before them.
using System;
using System.Collections.Generic;
using System.Text;

namespace Interop.Word
{
	internal sealed class CharFormat
	{
		public bool Hidden;
		public bool Bold;
		public bool Italic;
		public bool Underline;
		public string FontName;
		public float Size;
		public int Color = -1;
		public string Hyperlink;

		public static readonly CharFormat Default = new CharFormat();

		public CharFormat With(Action<CharFormat> change)
		{
			CharFormat copy = (CharFormat)MemberwiseClone();
			change(copy);
			return copy;
		}

		public bool SameAs(CharFormat other)
		{
			return other != null && Hidden == other.Hidden && Bold == other.Bold && Italic == other.Italic
				&& Underline == other.Underline && FontName == other.FontName && Size == other.Size
				&& Color == other.Color && Hyperlink == other.Hyperlink;
		}
	}

	internal sealed class ParaFormat
	{
		/// <summary>Style id as in the package (for example "Heading2"); null is the Normal style.</summary>
		public string StyleId;
		/// <summary>Outline level set on the paragraph itself (1-9), 0 when the style decides.</summary>
		public int OutlineLevel;
		/// <summary>Numbering instance of a list paragraph, 0 when the paragraph is no list item.</summary>
		public int NumId;
		public int ListLevel;
		public string Alignment;

		public ParaFormat Clone()
		{
			return (ParaFormat)MemberwiseClone();
		}
	}

	internal sealed class TableModel
	{
		public WdLineStyle OutsideLineStyle = WdLineStyle.wdLineStyleSingle;
		public WdLineStyle InsideLineStyle = WdLineStyle.wdLineStyleSingle;
		public WdColor OutsideColor = WdColor.wdColorAutomatic;
		public WdColor InsideColor = WdColor.wdColorAutomatic;
		public WdAutoFitBehavior AutoFit = WdAutoFitBehavior.wdAutoFitFixed;

		public TableModel Clone()
		{
			return (TableModel)MemberwiseClone();
		}
	}

	/// <summary>End-of-cell mark of a table cell.</summary>
	internal sealed class CellMark
	{
		public TableModel Table;
		public int GridSpan = 1;
		/// <summary>0: not merged vertically, 1: first cell of a vertical merge, 2: merged into the cell above.</summary>
		public int VMerge;
	}

	/// <summary>End-of-row mark of a table row.</summary>
	internal sealed class RowMark
	{
		public TableModel Table;
	}

	/// <summary>An inline picture or an embedded object.</summary>
	internal sealed class ShapeData
	{
		public byte[] Data;
		public string ContentType;
		/// <summary>File the embedded object was made from; null for a picture.</summary>
		public string SourceFile;
		public double Width;
		public double Height;
	}

	internal struct Ch
	{
		public char C;
		public CharFormat F;
		public ParaFormat P;
		/// <summary>CellMark of the cell this position lies in (or ends), RowMark for an end-of-row mark.</summary>
		public object Cell;
		public ShapeData Shape;

		public bool IsParagraphEnd { get { return C == '\r' || C == '\a'; } }
		public bool IsStructural { get { return Cell is RowMark || (C == '\a' && Cell is CellMark); } }
	}

	internal sealed class BookmarkModel
	{
		public string Name;
		public int Start;
		public int End;
	}

	internal sealed class DocModel
	{
		public readonly List<Ch> Chars = new List<Ch>();
		public readonly List<BookmarkModel> Bookmarks = new List<BookmarkModel>();
		private readonly List<WeakReference> ranges = new List<WeakReference>();

		/// <summary>Styles part of the file the document came from (kept as it is when saving).</summary>
		public string StylesXml;
		/// <summary>Numbering part of the file the document came from.</summary>
		public string NumberingXml;
		/// <summary>Core properties (title, subject, author...) and extended properties (company...) of the file the document came from.</summary>
		public string CorePropertiesXml;
		public string ExtendedPropertiesXml;
		/// <summary>Outline level of each paragraph style that has one (from the styles part).</summary>
		public readonly Dictionary<string, int> StyleOutlineLevels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Bullet lists by numbering instance (from the numbering part).</summary>
		public readonly HashSet<int> BulletNumIds = new HashSet<int>();
		public int Changes;

		public DocModel()
		{
		}

		public static DocModel CreateEmpty()
		{
			DocModel model = new DocModel();
			model.Chars.Add(new Ch { C = '\r', F = CharFormat.Default, P = new ParaFormat() });
			return model;
		}

		public int Length { get { return Chars.Count; } }

		public void Register(Range range)
		{
			if (ranges.Count > 256)
			{
				ranges.RemoveAll(w => !w.IsAlive);
			}
			ranges.Add(new WeakReference(range));
		}

		private IEnumerable<Range> LiveRanges()
		{
			foreach (WeakReference w in ranges.ToArray())
			{
				Range r = w.Target as Range;
				if (r != null)
				{
					yield return r;
				}
			}
		}

		public void Insert(int position, IList<Ch> items)
		{
			if (items.Count == 0)
			{
				return;
			}
			Chars.InsertRange(position, items);
			int n = items.Count;
			foreach (Range r in LiveRanges())
			{
				if (r.start > position) r.start += n;
				if (r.end > position) r.end += n;
			}
			foreach (BookmarkModel b in Bookmarks)
			{
				if (b.Start > position) b.Start += n;
				if (b.End > position) b.End += n;
			}
			Changes++;
		}

		/// <summary>Removes the positions from start (inclusive) to end (exclusive), structure included.</summary>
		public void RemoveRaw(int start, int end)
		{
			if (end <= start)
			{
				return;
			}
			Chars.RemoveRange(start, end - start);
			int n = end - start;
			foreach (Range r in LiveRanges())
			{
				r.start = Shift(r.start, start, end, n);
				r.end = Shift(r.end, start, end, n);
			}
			foreach (BookmarkModel b in Bookmarks)
			{
				b.Start = Shift(b.Start, start, end, n);
				b.End = Shift(b.End, start, end, n);
			}
			Changes++;
		}

		private static int Shift(int x, int start, int end, int n)
		{
			if (x >= end) return x - n;
			if (x > start) return start;
			return x;
		}

		/// <summary>
		/// Deletes the text between start and end. Cell and row marks stay unless the whole table lies
		/// in the span, as in Word; the final paragraph mark of the story always stays.
		/// </summary>
		public void Delete(int start, int end)
		{
			end = Math.Min(end, Length - 1);
			if (end <= start)
			{
				return;
			}
			HashSet<TableModel> whole = new HashSet<TableModel>();
			foreach (TableModel t in TablesIn(start, end))
			{
				int ts, te;
				TableSpan(t, out ts, out te);
				if (ts >= start && te <= end)
				{
					whole.Add(t);
				}
			}
			for (int i = end - 1; i >= start; i--)
			{
				Ch ch = Chars[i];
				if (ch.IsStructural && !whole.Contains(TableOf(ch)))
				{
					continue;
				}
				RemoveRaw(i, i + 1);
			}
		}

		public static TableModel TableOf(Ch ch)
		{
			CellMark cell = ch.Cell as CellMark;
			if (cell != null) return cell.Table;
			RowMark row = ch.Cell as RowMark;
			if (row != null) return row.Table;
			return null;
		}

		public List<TableModel> TablesIn(int start, int end)
		{
			List<TableModel> result = new List<TableModel>();
			for (int i = Math.Max(0, start); i < Math.Min(end, Length); i++)
			{
				TableModel t = TableOf(Chars[i]);
				if (t != null && !result.Contains(t))
				{
					result.Add(t);
				}
			}
			return result;
		}

		public List<TableModel> AllTables()
		{
			return TablesIn(0, Length);
		}

		public void TableSpan(TableModel table, out int start, out int end)
		{
			start = -1;
			end = -1;
			for (int i = 0; i < Length; i++)
			{
				if (TableOf(Chars[i]) == table)
				{
					if (start < 0) start = i;
					end = i + 1;
				}
			}
		}

		/// <summary>The rows of a table, each as the positions of its cell marks.</summary>
		public List<List<int>> TableRows(TableModel table)
		{
			List<List<int>> rows = new List<List<int>>();
			List<int> current = new List<int>();
			for (int i = 0; i < Length; i++)
			{
				Ch ch = Chars[i];
				if (ch.C != '\a') continue;
				CellMark cm = ch.Cell as CellMark;
				RowMark rm = ch.Cell as RowMark;
				if (cm != null && cm.Table == table)
				{
					current.Add(i);
				}
				else if (rm != null && rm.Table == table)
				{
					rows.Add(current);
					current = new List<int>();
				}
			}
			return rows;
		}

		/// <summary>First position of the cell whose end-of-cell mark is at markPosition.</summary>
		public int CellStart(int markPosition)
		{
			int i = markPosition;
			object cell = Chars[markPosition].Cell;
			while (i > 0 && Chars[i - 1].Cell == cell && !(Chars[i - 1].C == '\a' && Chars[i - 1].IsStructural))
			{
				i--;
			}
			return i;
		}

		public int ParagraphStart(int position)
		{
			int i = Math.Min(position, Length - 1);
			while (i > 0 && !Chars[i - 1].IsParagraphEnd)
			{
				i--;
			}
			return i;
		}

		/// <summary>Position just after the mark that ends the paragraph containing position.</summary>
		public int ParagraphEnd(int position)
		{
			int i = Math.Max(0, Math.Min(position, Length - 1));
			while (i < Length - 1 && !Chars[i].IsParagraphEnd)
			{
				i++;
			}
			return i + 1;
		}

		public ParaFormat ParagraphFormatAt(int position)
		{
			int end = ParagraphEnd(position) - 1;
			ParaFormat p = Chars[end].P;
			if (p == null)
			{
				p = new ParaFormat();
				Ch ch = Chars[end];
				ch.P = p;
				Chars[end] = ch;
			}
			return p;
		}

		public int OutlineLevelOf(ParaFormat p)
		{
			if (p.OutlineLevel >= 1 && p.OutlineLevel <= 9)
			{
				return p.OutlineLevel;
			}
			int level;
			if (p.StyleId != null && StyleOutlineLevels.TryGetValue(p.StyleId, out level))
			{
				return level;
			}
			if (p.StyleId != null && p.StyleId.StartsWith("Heading", StringComparison.OrdinalIgnoreCase)
				&& int.TryParse(p.StyleId.Substring(7).Trim(), out level) && level >= 1 && level <= 9)
			{
				return level;
			}
			return 10;
		}

		/// <summary>Formatting a character typed at position gets: that of the character before it in the same paragraph, else the one at it.</summary>
		public CharFormat FormatForInsert(int position)
		{
			if (position > 0 && position <= Length && !Chars[position - 1].IsParagraphEnd)
			{
				return Chars[position - 1].F ?? CharFormat.Default;
			}
			if (position < Length)
			{
				return Chars[position].F ?? CharFormat.Default;
			}
			return CharFormat.Default;
		}

		/// <summary>The cell new text at position belongs to.</summary>
		public object CellForInsert(int position)
		{
			if (position < Length)
			{
				Ch ch = Chars[position];
				if (ch.Cell is CellMark)
				{
					return ch.Cell;
				}
			}
			return null;
		}

		/// <summary>Makes the characters of a text, with '\r' (or "\r\n", "\n") as paragraph marks.</summary>
		public List<Ch> MakeText(string text, int position)
		{
			List<Ch> items = new List<Ch>();
			if (string.IsNullOrEmpty(text))
			{
				return items;
			}
			text = text.Replace("\r\n", "\r").Replace('\n', '\r');
			CharFormat f = FormatForInsert(position);
			object cell = CellForInsert(position);
			ParaFormat splitFormat = null;
			foreach (char c in text)
			{
				Ch ch = new Ch { C = c, F = f, Cell = cell };
				if (c == '\r')
				{
					if (splitFormat == null)
					{
						splitFormat = position < Length ? ParagraphFormatAt(position) : new ParaFormat();
					}
					ch.P = splitFormat.Clone();
				}
				items.Add(ch);
			}
			return items;
		}

		/// <summary>Copies positions for the clipboard or another document; tables get their own copies.</summary>
		public List<Ch> CopyOut(int start, int end)
		{
			List<Ch> items = new List<Ch>();
			for (int i = Math.Max(0, start); i < Math.Min(end, Length); i++)
			{
				items.Add(Chars[i]);
			}
			return CloneStructure(items);
		}

		public static List<Ch> CloneStructure(List<Ch> items)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			Dictionary<TableModel, TableModel> tables = new Dictionary<TableModel, TableModel>();
			Func<TableModel, TableModel> table = t =>
			{
				TableModel copy;
				if (!tables.TryGetValue(t, out copy))
				{
					copy = t.Clone();
					tables[t] = copy;
				}
				return copy;
			};
			List<Ch> result = new List<Ch>(items.Count);
			foreach (Ch original in items)
			{
				Ch ch = original;
				if (ch.P != null)
				{
					ch.P = ch.P.Clone();
				}
				if (ch.Cell != null)
				{
					object copy;
					if (!map.TryGetValue(ch.Cell, out copy))
					{
						CellMark cm = ch.Cell as CellMark;
						if (cm != null)
						{
							copy = new CellMark { Table = table(cm.Table), GridSpan = cm.GridSpan, VMerge = cm.VMerge };
						}
						else
						{
							copy = new RowMark { Table = table(((RowMark)ch.Cell).Table) };
						}
						map[ch.Cell] = copy;
					}
					ch.Cell = copy;
				}
				result.Add(ch);
			}
			return result;
		}

		public string Text(int start, int end, bool includeHidden)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = Math.Max(0, start); i < Math.Min(end, Length); i++)
			{
				Ch ch = Chars[i];
				if (!includeHidden && ch.F != null && ch.F.Hidden)
				{
					continue;
				}
				sb.Append(ch.C);
			}
			return sb.ToString();
		}
	}
}
