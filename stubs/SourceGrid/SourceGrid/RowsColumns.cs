// Replaces the rows and columns of the SourceGrid grid (SourceGrid.RowInfo, ColumnInfo, RowsBase,
// ColumnsBase): their index, height or width, the column's size mode, and the inserting and removing
// of rows that keeps the cells, the focus and the selection with their rows.
using System;
using System.Collections.Generic;
using SourceGrid.Cells;

namespace SourceGrid
{
	/// <summary>A row of the grid; Index is -1 once the row was removed.</summary>
	public class RowInfo
	{
		private readonly GridVirtual grid;
		private int height;
		internal Cell[] Cells;

		internal RowInfo(GridVirtual grid, int columns)
		{
			this.grid = grid;
			height = grid.DefaultRowHeight;
			Cells = new Cell[columns];
			Index = -1;
		}

		public int Index { get; internal set; }

		public GridVirtual Grid
		{
			get { return grid; }
		}

		public int Height
		{
			get { return height; }
			set
			{
				height = value;
				grid.ContentChanged();
			}
		}
	}

	/// <summary>A column of the grid.</summary>
	public class ColumnInfo
	{
		private readonly GridVirtual grid;
		private int width = 80;

		internal ColumnInfo(GridVirtual grid)
		{
			this.grid = grid;
			AutoSizeMode = AutoSizeMode.EnableAutoSize;
			Index = -1;
		}

		public int Index { get; internal set; }

		public GridVirtual Grid
		{
			get { return grid; }
		}

		public int Width
		{
			get { return width; }
			set
			{
				if (width != value)
				{
					width = value;
					grid.ContentChanged();
				}
			}
		}

		public AutoSizeMode AutoSizeMode { get; set; }
	}

	/// <summary>The rows of a grid.</summary>
	public class RowsBase
	{
		private readonly GridVirtual grid;
		private readonly List<RowInfo> rows = new List<RowInfo>();

		internal RowsBase(GridVirtual grid)
		{
			this.grid = grid;
		}

		public int Count
		{
			get { return rows.Count; }
		}

		public RowInfo this[int index]
		{
			get { return rows[index]; }
		}

		/// <summary>Inserts an empty row at the index; the rows from there on move down by one.</summary>
		public void Insert(int index)
		{
			rows.Insert(index, new RowInfo(grid, grid.Columns.Count));
			Renumber(index);
			grid.Selection.RowsInserted(index);
			grid.ContentChanged();
		}

		/// <summary>Removes the row with its cells (an edit open in one of them is cancelled).</summary>
		public void Remove(int index)
		{
			RowInfo row = rows[index];
			foreach (Cell cell in row.Cells)
			{
				if (cell != null)
				{
					cell.CancelOpenEdit();
				}
			}
			rows.RemoveAt(index);
			row.Index = -1;
			Renumber(index);
			grid.Selection.RowRemoved(index);
			grid.ContentChanged();
		}

		/// <summary>Adds or removes rows at the end.</summary>
		internal void SetCount(int count)
		{
			while (rows.Count > count)
			{
				Remove(rows.Count - 1);
			}
			while (rows.Count < count)
			{
				Insert(rows.Count);
			}
		}

		/// <summary>Gives every row its new column count, keeping the cells that remain.</summary>
		internal void SetColumnCount(int columns)
		{
			foreach (RowInfo row in rows)
			{
				for (int column = columns; column < row.Cells.Length; column++)
				{
					if (row.Cells[column] != null)
					{
						row.Cells[column].CancelOpenEdit();
					}
				}
				Array.Resize(ref row.Cells, columns);
			}
		}

		/// <summary>The top of the row measured from the top of the first row.</summary>
		internal int GetAbsoluteTop(int index)
		{
			int top = 0;
			for (int i = 0; i < index; i++)
			{
				top += rows[i].Height;
			}
			return top;
		}

		internal int TotalHeight
		{
			get { return GetAbsoluteTop(rows.Count); }
		}

		private void Renumber(int from)
		{
			for (int i = from; i < rows.Count; i++)
			{
				rows[i].Index = i;
			}
		}
	}

	/// <summary>The columns of a grid.</summary>
	public class ColumnsBase
	{
		private readonly GridVirtual grid;
		private readonly List<ColumnInfo> columns = new List<ColumnInfo>();

		internal ColumnsBase(GridVirtual grid)
		{
			this.grid = grid;
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public ColumnInfo this[int index]
		{
			get { return columns[index]; }
		}

		/// <summary>The right edge of the column measured from the left of the first column.</summary>
		public int GetAbsoluteRight(int index)
		{
			return GetAbsoluteLeft(index + 1);
		}

		internal int GetAbsoluteLeft(int index)
		{
			int left = 0;
			for (int i = 0; i < index && i < columns.Count; i++)
			{
				left += columns[i].Width;
			}
			return left;
		}

		internal void SetCount(int count)
		{
			grid.Rows.SetColumnCount(count);
			while (columns.Count > count)
			{
				columns[columns.Count - 1].Index = -1;
				columns.RemoveAt(columns.Count - 1);
			}
			while (columns.Count < count)
			{
				ColumnInfo column = new ColumnInfo(grid);
				column.Index = columns.Count;
				columns.Add(column);
			}
			grid.ContentChanged();
		}
	}
}
