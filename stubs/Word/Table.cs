// Stand-in for Word's tables (Microsoft.Office.Interop.Word: Tables, Table, Cells, Cell, Columns,
// Column, Borders): a table lives in the text as its cells' end-of-cell marks and its rows'
// end-of-row marks; cells can be merged across a row or down a column as in Word.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Interop.Word
{
	public class Tables : IEnumerable
	{
		private readonly Document document;
		private readonly int start;
		private readonly int end;

		internal Tables(Document document, int start, int end)
		{
			this.document = document;
			this.start = start;
			this.end = end;
		}

		public IEnumerator GetEnumerator()
		{
			List<Table> tables = new List<Table>();
			foreach (TableModel t in document.Model.TablesIn(start, end))
			{
				tables.Add(new Table(document, t));
			}
			return tables.GetEnumerator();
		}

		/// <summary>Inserts an empty table of NumRows by NumColumns at the range (which it replaces), on a paragraph of its own.</summary>
		public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
		{
			if (NumRows < 1 || NumColumns < 1 || NumColumns > 63)
			{
				throw new COMException("The number must be between 1 and 63 columns and at least 1 row.");
			}
			DocModel model = document.Model;
			int p = Range.Start;
			model.Delete(Range.Start, Range.End);
			CharFormat f = model.FormatForInsert(p);
			if (model.ParagraphStart(p) != p)
			{
				model.Insert(p, model.MakeText("\r", p));
				p++;
			}
			TableModel table = new TableModel();
			if (!_Application.IsMissing(AutoFitBehavior))
			{
				table.AutoFit = (WdAutoFitBehavior)Convert.ToInt32(AutoFitBehavior);
			}
			ParaFormat para = model.ParagraphFormatAt(p).Clone();
			List<Ch> items = new List<Ch>();
			for (int r = 0; r < NumRows; r++)
			{
				for (int c = 0; c < NumColumns; c++)
				{
					items.Add(new Ch { C = '\a', F = f, P = para.Clone(), Cell = new CellMark { Table = table } });
				}
				items.Add(new Ch { C = '\a', F = f, Cell = new RowMark { Table = table } });
			}
			model.Insert(p, items);
			return new Table(document, table);
		}
	}

	public class Table
	{
		private readonly Document document;
		internal readonly TableModel Model;

		internal Table(Document document, TableModel model)
		{
			this.document = document;
			Model = model;
		}

		internal Document Document { get { return document; } }

		public Borders Borders { get { return new Borders(document, Model); } }

		public Columns Columns { get { return new Columns(this); } }

		public void AutoFitBehavior(WdAutoFitBehavior Behavior)
		{
			Model.AutoFit = Behavior;
			document.Model.Changes++;
		}

		/// <summary>The cell in row Row at position Column of that row (cells merged into the one above do not exist).</summary>
		public Cell Cell(int Row, int Column)
		{
			List<List<int>> rows = document.Model.TableRows(Model);
			if (Row < 1 || Row > rows.Count || Column < 1 || Column > rows[Row - 1].Count)
			{
				throw new COMException("The requested member of the collection does not exist.");
			}
			int mark = rows[Row - 1][Column - 1];
			if (((CellMark)document.Model.Chars[mark].Cell).VMerge == 2)
			{
				throw new COMException("Cannot access individual cells because the table has vertically merged cells.");
			}
			return new Cell(this, (CellMark)document.Model.Chars[mark].Cell);
		}
	}

	public class Cell
	{
		private readonly Table table;
		internal readonly CellMark Mark;

		internal Cell(Table table, CellMark mark)
		{
			this.table = table;
			Mark = mark;
		}

		internal int MarkPosition { get { return table.Document.Model.Chars.FindIndex(ch => ch.Cell == Mark && ch.C == '\a'); } }

		/// <summary>The cell's text with its end-of-cell mark.</summary>
		public Range Range
		{
			get
			{
				int mark = MarkPosition;
				return new Range(table.Document, table.Document.Model.CellStart(mark), mark + 1);
			}
		}

		/// <summary>Merges the rectangle of cells from this cell to MergeTo into this cell.</summary>
		public void Merge(Cell MergeTo)
		{
			TableMerger.Merge(table.Document, table.Model, new List<CellMark> { Mark, MergeTo.Mark });
		}
	}

	public class Cells : IEnumerable
	{
		private readonly Document document;
		private readonly List<CellMark> cells;

		internal Cells(Document document, List<CellMark> cells)
		{
			this.document = document;
			this.cells = cells;
		}

		internal static Cells InRange(Document document, int start, int end)
		{
			List<CellMark> list = new List<CellMark>();
			DocModel model = document.Model;
			for (int i = 0; i < model.Length; i++)
			{
				Ch ch = model.Chars[i];
				CellMark mark = ch.Cell as CellMark;
				if (mark != null && ch.C == '\a' && model.CellStart(i) < Math.Max(end, start + 1) && i >= start)
				{
					list.Add(mark);
				}
			}
			return new Cells(document, list);
		}

		public int Count { get { return cells.Count; } }

		public IEnumerator GetEnumerator()
		{
			List<Cell> list = new List<Cell>();
			foreach (CellMark mark in cells)
			{
				list.Add(new Cell(new Table(document, mark.Table), mark));
			}
			return list.GetEnumerator();
		}

		/// <summary>Merges the cells into the first of them.</summary>
		public void Merge()
		{
			if (cells.Count == 0)
			{
				throw new COMException("There are no cells to merge.");
			}
			TableMerger.Merge(document, cells[0].Table, cells);
		}
	}

	public class Columns
	{
		private readonly Table table;

		internal Columns(Table table)
		{
			this.table = table;
		}

		public Column Item(int Index)
		{
			return new Column(table, Index);
		}
	}

	public class Column
	{
		private readonly Table table;
		private readonly int index;

		internal Column(Table table, int index)
		{
			this.table = table;
			this.index = index;
		}

		/// <summary>The cell at this position in each row that has one.</summary>
		public Cells Cells
		{
			get
			{
				DocModel model = table.Document.Model;
				List<CellMark> list = new List<CellMark>();
				foreach (List<int> row in model.TableRows(table.Model))
				{
					if (index >= 1 && index <= row.Count)
					{
						list.Add((CellMark)model.Chars[row[index - 1]].Cell);
					}
				}
				if (list.Count == 0)
				{
					throw new COMException("The requested member of the collection does not exist.");
				}
				return new Cells(table.Document, list);
			}
		}
	}

	public class Borders
	{
		private readonly Document document;
		private readonly TableModel table;

		internal Borders(Document document, TableModel table)
		{
			this.document = document;
			this.table = table;
		}

		/// <summary>1 when the table has lines, 0 when it has none; setting 1 draws single lines everywhere.</summary>
		public int Enable
		{
			get { return table.OutsideLineStyle != WdLineStyle.wdLineStyleNone || table.InsideLineStyle != WdLineStyle.wdLineStyleNone ? 1 : 0; }
			set
			{
				WdLineStyle style = value != 0 ? WdLineStyle.wdLineStyleSingle : WdLineStyle.wdLineStyleNone;
				table.OutsideLineStyle = style;
				table.InsideLineStyle = style;
				document.Model.Changes++;
			}
		}

		public WdLineStyle OutsideLineStyle
		{
			get { return table.OutsideLineStyle; }
			set { table.OutsideLineStyle = value; document.Model.Changes++; }
		}

		public WdLineStyle InsideLineStyle
		{
			get { return table.InsideLineStyle; }
			set { table.InsideLineStyle = value; document.Model.Changes++; }
		}

		public WdColor OutsideColor
		{
			get { return table.OutsideColor; }
			set { table.OutsideColor = value; document.Model.Changes++; }
		}

		public WdColor InsideColor
		{
			get { return table.InsideColor; }
			set { table.InsideColor = value; document.Model.Changes++; }
		}
	}

	/// <summary>Merging of table cells: along a row the cells become one wider cell, down a column the
	/// lower cells are merged into the top one; the text of merged cells moves into the first cell.</summary>
	internal static class TableMerger
	{
		public static void Merge(Document document, TableModel table, List<CellMark> cells)
		{
			DocModel model = document.Model;
			List<List<int>> rows = model.TableRows(table);
			int r1 = int.MaxValue, r2 = -1, c1 = int.MaxValue, c2 = -1;
			foreach (CellMark cell in cells)
			{
				bool found = false;
				for (int r = 0; r < rows.Count && !found; r++)
				{
					for (int c = 0; c < rows[r].Count; c++)
					{
						if (model.Chars[rows[r][c]].Cell == cell)
						{
							r1 = Math.Min(r1, r); r2 = Math.Max(r2, r);
							c1 = Math.Min(c1, c); c2 = Math.Max(c2, c);
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					throw new COMException("The cell is not part of the table.");
				}
			}
			// Along each row first, from the last cell back to the first.
			for (int r = r1; r <= r2; r++)
			{
				List<int> row = model.TableRows(table)[r];
				if (c1 >= row.Count) continue;
				CellMark first = (CellMark)model.Chars[row[c1]].Cell;
				for (int c = Math.Min(c2, row.Count - 1); c > c1; c--)
				{
					int mark = model.TableRows(table)[r][c];
					CellMark other = (CellMark)model.Chars[mark].Cell;
					MoveContent(model, other, first, true);
					first.GridSpan += other.GridSpan;
				}
			}
			// Then down the column.
			if (r2 > r1)
			{
				CellMark top = (CellMark)model.Chars[model.TableRows(table)[r1][c1]].Cell;
				if (top.VMerge == 0) top.VMerge = 1;
				for (int r = r1 + 1; r <= r2; r++)
				{
					List<int> row = model.TableRows(table)[r];
					if (c1 >= row.Count) continue;
					CellMark lower = (CellMark)model.Chars[row[c1]].Cell;
					MoveContent(model, lower, top, false);
					lower.VMerge = 2;
				}
			}
			model.Changes++;
		}

		/// <summary>Moves the text of a cell to the end of another (as a paragraph of its own); removeMark drops the emptied cell.</summary>
		private static void MoveContent(DocModel model, CellMark from, CellMark to, bool removeMark)
		{
			int fromMark = model.Chars.FindIndex(ch => ch.Cell == from && ch.C == '\a');
			int fromStart = model.CellStart(fromMark);
			List<Ch> content = model.CopyOut(fromStart, fromMark);
			model.RemoveRaw(fromStart, removeMark ? fromMark + 1 : fromMark);
			if (content.Count == 0)
			{
				return;
			}
			int toMark = model.Chars.FindIndex(ch => ch.Cell == to && ch.C == '\a');
			List<Ch> items = new List<Ch>();
			if (toMark > model.CellStart(toMark))
			{
				items.Add(new Ch { C = '\r', F = model.Chars[toMark].F, P = (model.Chars[toMark].P ?? new ParaFormat()).Clone(), Cell = to });
			}
			foreach (Ch original in content)
			{
				Ch ch = original;
				ch.Cell = to;
				items.Add(ch);
			}
			model.Insert(toMark, items);
		}
	}
}
