// Stand-in for Word's Range object and what hangs off it (Microsoft.Office.Interop.Word: Range,
// Paragraphs, Paragraph, Font, TextRetrievalMode, ListFormat, InlineShapes, InlineShape): a live span of
// character positions in a document's main story, read and edited as Word does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Interop.Word
{
	public class Range
	{
		private readonly Document document;
		internal int start;
		internal int end;
		private readonly TextRetrievalMode textRetrievalMode = new TextRetrievalMode();

		internal Range(Document document, int start, int end)
		{
			this.document = document;
			this.start = start;
			this.end = end;
			document.Model.Register(this);
		}

		internal DocModel Model { get { return document.Model; } }

		internal Document Document { get { return document; } }

		public int Start
		{
			get { return start; }
			set
			{
				start = Math.Max(0, Math.Min(value, Model.Length));
				if (end < start) end = start;
			}
		}

		public int End
		{
			get { return end; }
			set
			{
				end = Math.Max(0, Math.Min(value, Model.Length));
				if (start > end) start = end;
			}
		}

		/// <summary>The text of the range; hidden text only when TextRetrievalMode.IncludeHiddenText is set.
		/// Setting it replaces the range's text (cell and row marks stay) and the range then holds the new text.</summary>
		public string Text
		{
			get { return Model.Text(start, end, textRetrievalMode.IncludeHiddenText); }
			set { Replace(Model.MakeText(value, start)); }
		}

		public Range Duplicate
		{
			get
			{
				Range copy = new Range(document, start, end);
				copy.textRetrievalMode.IncludeHiddenText = textRetrievalMode.IncludeHiddenText;
				return copy;
			}
		}

		public TextRetrievalMode TextRetrievalMode { get { return textRetrievalMode; } }

		public Font Font { get { return new Font(this); } }

		public Paragraphs Paragraphs { get { return new Paragraphs(document, start, end); } }

		public ListFormat ListFormat { get { return new ListFormat(this); } }

		public Fields Fields { get { return new Fields(); } }

		public Tables Tables { get { return new Tables(document, start, end); } }

		public Cells Cells { get { return Cells.InRange(document, start, end); } }

		public InlineShapes InlineShapes { get { return new InlineShapes(this); } }

		public int StoryLength { get { return Model.Length; } }

		internal void SetFormat(Action<CharFormat> change)
		{
			for (int i = start; i < end && i < Model.Length; i++)
			{
				Ch ch = Model.Chars[i];
				if (ch.IsStructural)
				{
					continue;
				}
				ch.F = (ch.F ?? CharFormat.Default).With(change);
				Model.Chars[i] = ch;
			}
			Model.Changes++;
		}

		/// <summary>Replaces the range's content with the given positions; the range then holds them.</summary>
		internal void Replace(List<Ch> items)
		{
			int s = start;
			Model.Delete(start, end);
			start = s;
			int oldEnd = end;
			Model.Insert(s, items);
			start = s;
			if (oldEnd == s)
			{
				end = s + items.Count;
			}
		}

		/// <summary>Where text added after the range goes: before a trailing end-of-cell mark.</summary>
		private int InsertPoint()
		{
			int p = end;
			while (p > start && p > 0 && Model.Chars[p - 1].IsStructural)
			{
				p--;
			}
			if (p == Model.Length)
			{
				// Nothing follows the final paragraph mark of the story.
				p = Model.Length - 1;
			}
			return p;
		}

		private void InsertAtEnd(List<Ch> items)
		{
			int p = InsertPoint();
			int oldEnd = end;
			int oldStart = start;
			Model.Insert(p, items);
			start = Math.Min(oldStart, start);
			if (oldEnd <= p)
			{
				end = p + items.Count;
			}
		}

		public void InsertAfter(string Text)
		{
			InsertAtEnd(Model.MakeText(Text, InsertPoint()));
		}

		public void InsertParagraphAfter()
		{
			InsertAtEnd(Model.MakeText("\r", InsertPoint()));
		}

		/// <summary>Deletes the range's text, or Count characters after (before, when negative) an empty range.</summary>
		public int Delete(ref object Unit, ref object Count)
		{
			if (start < end)
			{
				Model.Delete(start, end);
				return 1;
			}
			int count = _Application.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
			if (count > 0)
			{
				int e = Math.Min(start + count, Model.Length - 1);
				Model.Delete(start, e);
				return e - start;
			}
			int s = Math.Max(0, start + count);
			Model.Delete(s, start);
			return start - s;
		}

		/// <summary>Moves the end by Count units (characters, paragraphs or the story); returns how far it moved.</summary>
		public int MoveEnd(ref object Unit, ref object Count)
		{
			WdUnits unit = _Application.IsMissing(Unit) ? WdUnits.wdCharacter : (WdUnits)Convert.ToInt32(Unit);
			int count = _Application.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
			int before = end;
			int target = end;
			switch (unit)
			{
				case WdUnits.wdCharacter:
					target = end + count;
					break;
				case WdUnits.wdParagraph:
					for (int i = 0; i < Math.Abs(count); i++)
					{
						target = count > 0 ? Model.ParagraphEnd(target) : Model.ParagraphStart(Math.Max(0, target - 1));
					}
					break;
				case WdUnits.wdStory:
					target = count > 0 ? Model.Length : 0;
					break;
				default:
					throw new COMException("Unit " + unit + " is not supported by MoveEnd.");
			}
			End = target;
			return end - before;
		}

		public void Copy()
		{
			WordClipboard.Put(Model.CopyOut(start, end), Model.Text(start, end, true));
		}

		/// <summary>Replaces the range with what is on the clipboard; the range then holds it.</summary>
		public void Paste()
		{
			Replace(WordClipboard.Take(Model, start, false));
		}

		/// <summary>Pastes the clipboard in the given format; a picture format needs a picture on the clipboard.</summary>
		public void PasteSpecial(ref object IconIndex, ref object Link, ref object Placement, ref object DisplayAsIcon,
			ref object DataType, ref object IconFileName, ref object IconLabel)
		{
			bool picture = false;
			if (!_Application.IsMissing(DataType))
			{
				WdPasteDataType type = (WdPasteDataType)Convert.ToInt32(DataType);
				picture = type == WdPasteDataType.wdPasteMetafilePicture || type == WdPasteDataType.wdPasteEnhancedMetafile
					|| type == WdPasteDataType.wdPasteBitmap || type == WdPasteDataType.wdPasteDeviceIndependentBitmap;
			}
			Replace(WordClipboard.Take(Model, start, picture));
		}

		/// <summary>Inserts the content of a file at the range (replacing its text); the range itself does not grow.</summary>
		public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
		{
			if (!File.Exists(FileName))
			{
				throw new COMException("This file could not be found. (" + FileName + ")");
			}
			DocModel other = WordFile.Load(FileName);
			List<Ch> items = other.CopyOut(0, other.Length - 1);
			int s = start;
			Model.Delete(start, end);
			Model.Insert(s, items);
			start = s;
			end = s;
		}
	}

	public class TextRetrievalMode
	{
		internal TextRetrievalMode()
		{
		}

		public bool IncludeHiddenText { get; set; }
	}

	public class Font
	{
		private readonly Range range;

		internal Font(Range range)
		{
			this.range = range;
		}

		/// <summary>0 for visible text, -1 (True) for hidden text, 9999999 (wdUndefined) for a mix; setting it hides (not 0) or shows the text.</summary>
		public int Hidden
		{
			get
			{
				DocModel model = range.Model;
				int s = range.Start, e = range.End;
				if (s == e)
				{
					CharFormat f = model.FormatForInsert(s);
					return f.Hidden ? -1 : 0;
				}
				bool any = false, all = true;
				for (int i = s; i < e && i < model.Length; i++)
				{
					Ch ch = model.Chars[i];
					if (ch.IsStructural) continue;
					bool hidden = ch.F != null && ch.F.Hidden;
					any |= hidden;
					all &= hidden;
				}
				if (!any) return 0;
				return all ? -1 : 9999999;
			}
			set
			{
				bool hidden = value != 0;
				range.SetFormat(f => f.Hidden = hidden);
			}
		}
	}

	public class ListFormat
	{
		private readonly Range range;

		internal ListFormat(Range range)
		{
			this.range = range;
		}

		public WdListType ListType
		{
			get
			{
				ParaFormat p = range.Model.ParagraphFormatAt(range.Start);
				if (p.NumId == 0)
				{
					return WdListType.wdListNoNumbering;
				}
				return range.Model.BulletNumIds.Contains(p.NumId) ? WdListType.wdListBullet : WdListType.wdListSimpleNumbering;
			}
		}
	}

	public class Paragraphs : IEnumerable
	{
		private readonly List<Paragraph> paragraphs = new List<Paragraph>();

		internal Paragraphs(Document document, int start, int end)
		{
			DocModel model = document.Model;
			int p = model.ParagraphStart(start);
			do
			{
				int pe = model.ParagraphEnd(p);
				if (!(model.Chars[pe - 1].Cell is RowMark))
				{
					paragraphs.Add(new Paragraph(document, p, pe));
				}
				p = pe;
			}
			while (p < end && p < model.Length);
		}

		public int Count { get { return paragraphs.Count; } }

		public IEnumerator GetEnumerator()
		{
			return paragraphs.GetEnumerator();
		}

		/// <summary>The outline level shared by all the paragraphs, wdUndefined (9999999) when they differ.</summary>
		public WdOutlineLevel OutlineLevel
		{
			get
			{
				WdOutlineLevel? level = null;
				foreach (Paragraph p in paragraphs)
				{
					if (level == null) level = p.OutlineLevel;
					else if (level != p.OutlineLevel) return (WdOutlineLevel)9999999;
				}
				return level ?? WdOutlineLevel.wdOutlineLevelBodyText;
			}
		}

		public void OutlinePromote()
		{
			foreach (Paragraph p in paragraphs) p.OutlinePromote();
		}

		public void OutlineDemote()
		{
			foreach (Paragraph p in paragraphs) p.OutlineDemote();
		}
	}

	public class Paragraph
	{
		private readonly Document document;
		private readonly Range range;

		internal Paragraph(Document document, int start, int end)
		{
			this.document = document;
			range = new Range(document, start, end);
		}

		public Range Range { get { return range.Duplicate; } }

		private ParaFormat Format { get { return document.Model.ParagraphFormatAt(Math.Max(range.Start, range.End - 1)); } }

		/// <summary>Heading level 1-9 of the paragraph's style (or its own outline level), 10 for body text.</summary>
		public WdOutlineLevel OutlineLevel { get { return (WdOutlineLevel)document.Model.OutlineLevelOf(Format); } }

		/// <summary>Gives the paragraph the next lower heading style; a level 9 heading becomes body text.</summary>
		public void OutlineDemote()
		{
			int level = (int)OutlineLevel;
			if (level < 10)
			{
				SetLevel(level + 1);
			}
		}

		/// <summary>Gives the paragraph the next higher heading style; body text becomes a level 9 heading.</summary>
		public void OutlinePromote()
		{
			int level = (int)OutlineLevel;
			if (level > 1)
			{
				SetLevel(level - 1);
			}
		}

		private void SetLevel(int level)
		{
			ParaFormat p = Format;
			p.OutlineLevel = 0;
			p.StyleId = level >= 10 ? null : WordStyles.HeadingStyleId(document.Model, level);
			document.Model.Changes++;
		}
	}

	public class InlineShapes
	{
		private readonly Range range;

		internal InlineShapes(Range range)
		{
			this.range = range;
		}

		/// <summary>Embeds the file named by FileName as an object at Range (or at this range).</summary>
		public InlineShape AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon,
			ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Range)
		{
			string file = _Application.IsMissing(FileName) ? null : Convert.ToString(FileName);
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
			{
				throw new COMException("The object could not be created: file not found (" + file + ").");
			}
			Range target = Range as Range ?? range;
			ShapeData shape = new ShapeData
			{
				Data = File.ReadAllBytes(file),
				ContentType = "application/vnd.openxmlformats-officedocument.oleObject",
				SourceFile = Path.GetFileName(file),
				Width = 72,
				Height = 72
			};
			int p = target.Start;
			target.Model.Delete(target.Start, target.End);
			Ch ch = new Ch { C = '\u0001', F = target.Model.FormatForInsert(p), Shape = shape, Cell = target.Model.CellForInsert(p) };
			target.Model.Insert(p, new List<Ch> { ch });
			return new InlineShape(shape);
		}
	}

	public class InlineShape
	{
		private readonly ShapeData shape;

		internal InlineShape(ShapeData shape)
		{
			this.shape = shape;
		}
	}
}
