// Replaces the selection of the SourceGrid grid (SourceGrid.Selection.SelectionBase, RowSelection,
// ColumnSelection): the focused cell (ActivePosition), the selected ranges, the focus moves that end
// the old cell's edit and raise the controllers' focus events, and the colours the grid draws the
// selection with.
using System;
using System.Drawing;
using DevAge.Drawing;
using SourceGrid.Cells;

namespace SourceGrid.Selection
{
	/// <summary>Selects single cells; RowSelection and ColumnSelection select whole rows or columns.</summary>
	public class SelectionBase
	{
		private GridVirtual grid;
		private Position activePosition = Position.Empty;
		private readonly RangeRegion region = new RangeRegion();

		public event RangeRegionChangedEventHandler SelectionChanged;

		public SelectionBase()
		{
			BackColor = Color.FromArgb(60, SystemColors.Highlight);
			FocusBackColor = Color.FromArgb(90, SystemColors.Highlight);
			Border = new RectangleBorder(new BorderLine(SystemColors.Highlight, 1));
			EnableMultiSelection = true;
		}

		public virtual void BindToGrid(GridVirtual grid)
		{
			this.grid = grid;
		}

		public GridVirtual Grid
		{
			get { return grid; }
		}

		/// <summary>Drawn over the selected cells.</summary>
		public Color BackColor { get; set; }

		/// <summary>Drawn over the focused cell (row or column) instead of BackColor.</summary>
		public Color FocusBackColor { get; set; }

		/// <summary>Drawn around each selected range.</summary>
		public RectangleBorder Border { get; set; }

		public FocusStyle FocusStyle { get; set; }

		/// <summary>Whether Ctrl+click adds to the selection.</summary>
		public bool EnableMultiSelection { get; set; }

		/// <summary>The focused cell, or Position.Empty.</summary>
		public Position ActivePosition
		{
			get { return activePosition; }
		}

		/// <summary>A copy of the selected ranges.</summary>
		public RangeRegion GetSelectionRegion()
		{
			return new RangeRegion(region);
		}

		/// <summary>
		/// Moves the focus to the cell at the position (Empty removes it). The edit of the old cell is
		/// ended first; false if its value is not valid or the cell cannot take the focus. With
		/// resetSelection the selection becomes the new cell alone, else the cell is added.
		/// </summary>
		public bool Focus(Position position, bool resetSelection)
		{
			if (grid == null)
			{
				return false;
			}
			CellContext target = new CellContext(grid, position);
			if (position != Position.Empty)
			{
				Cell cell = target.Cell as Cell;
				if (cell != null)
				{
					position = cell.Range.Start;
					target = new CellContext(grid, position, cell);
				}
				if (!grid.Controller.CanReceiveFocus(target, EventArgs.Empty))
				{
					return false;
				}
			}
			if (position == activePosition)
			{
				return true;
			}

			if (activePosition != Position.Empty)
			{
				CellContext old = new CellContext(grid, activePosition);
				if (!old.EndEdit(false))
				{
					return false;
				}
				activePosition = Position.Empty;
				if (old.Cell != null)
				{
					grid.Controller.OnFocusLeft(old, EventArgs.Empty);
					old.Cell.Controller.OnFocusLeft(old, EventArgs.Empty);
				}
			}

			activePosition = position;
			if (resetSelection || position == Position.Empty)
			{
				region.Clear();
			}
			if (position != Position.Empty)
			{
				region.Add(GetUnitRange(position));
				grid.ShowPosition(position);
			}
			grid.Invalidate();

			if (position != Position.Empty)
			{
				grid.Controller.OnFocusEntered(target, EventArgs.Empty);
				target.Cell.Controller.OnFocusEntered(target, EventArgs.Empty);
				if (target.Cell.Editor != null && (target.Cell.Editor.EditableMode & EditableMode.Focus) == EditableMode.Focus
					&& activePosition == position)
				{
					target.StartEdit();
				}
			}
			OnSelectionChanged(new RangeRegionChangedEventArgs());
			return true;
		}

		/// <summary>Clears the selection; with mantainFocus the focused cell stays selected.</summary>
		public void ResetSelection(bool mantainFocus)
		{
			region.Clear();
			if (mantainFocus && activePosition != Position.Empty)
			{
				region.Add(GetUnitRange(activePosition));
			}
			if (grid != null)
			{
				grid.Invalidate();
			}
			OnSelectionChanged(new RangeRegionChangedEventArgs());
		}

		/// <summary>
		/// Moves the focus by the given number of columns and rows, over cells that cannot take it;
		/// false if no cell in that direction can.
		/// </summary>
		public bool MoveActiveCell(int deltaColumn, int deltaRow)
		{
			if (deltaColumn == 0 && deltaRow == 0)
			{
				return activePosition != Position.Empty;
			}
			if (activePosition == Position.Empty)
			{
				for (int row = 0; row < grid.Rows.Count; row++)
				{
					for (int column = 0; column < grid.Columns.Count; column++)
					{
						if (Focus(new Position(row, column), true))
						{
							return true;
						}
					}
				}
				return false;
			}
			Range range = new CellContext(grid, activePosition).CellRange;
			int r = activePosition.Row;
			int c = deltaColumn > 0 ? range.End.Column : activePosition.Column;
			while (true)
			{
				r += deltaRow;
				c += deltaColumn;
				if (r < 0 || c < 0 || r >= grid.Rows.Count || c >= grid.Columns.Count)
				{
					return false;
				}
				Cell cell = grid.GetCell(new Position(r, c)) as Cell;
				if (cell != null && cell.Range.Start != activePosition && Focus(new Position(r, c), true))
				{
					return true;
				}
			}
		}

		protected virtual void OnSelectionChanged(RangeRegionChangedEventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, e);
			}
		}

		/// <summary>What a focus on the position selects: the cell with its span.</summary>
		internal virtual Range GetUnitRange(Position position)
		{
			return new CellContext(grid, position).CellRange;
		}

		internal bool IsSelected(Position position)
		{
			return region.Contains(position);
		}

		internal bool IsInFocusedUnit(Position position)
		{
			return activePosition != Position.Empty && GetUnitRange(activePosition).Contains(position);
		}

		internal RangeRegion Region
		{
			get { return region; }
		}

		/// <summary>Keeps the focus on its row when a row is inserted before it; the selection becomes the focused cell.</summary>
		internal void RowsInserted(int index)
		{
			if (activePosition != Position.Empty && index <= activePosition.Row)
			{
				activePosition = new Position(activePosition.Row + 1, activePosition.Column);
			}
			ResetRegion();
		}

		/// <summary>Drops the focus with its row, or keeps it on its row when a row before it goes.</summary>
		internal void RowRemoved(int index)
		{
			if (activePosition != Position.Empty)
			{
				if (index == activePosition.Row)
				{
					activePosition = Position.Empty;
				}
				else if (index < activePosition.Row)
				{
					activePosition = new Position(activePosition.Row - 1, activePosition.Column);
				}
			}
			ResetRegion();
		}

		/// <summary>Drops the focus when the grid no longer has its cell.</summary>
		internal void GridResized()
		{
			if (activePosition.Row >= grid.Rows.Count || activePosition.Column >= grid.Columns.Count)
			{
				activePosition = Position.Empty;
			}
			ResetRegion();
		}

		internal void ResetRegion()
		{
			region.Clear();
			if (activePosition != Position.Empty && grid.GetCell(activePosition) != null)
			{
				region.Add(GetUnitRange(activePosition));
			}
		}
	}

	/// <summary>Selects the whole row of the focused cell.</summary>
	public class RowSelection : SelectionBase
	{
		internal override Range GetUnitRange(Position position)
		{
			return new Range(new Position(position.Row, 0), new Position(position.Row, Math.Max(0, Grid.Columns.Count - 1)));
		}
	}

	/// <summary>Selects the whole column of the focused cell.</summary>
	public class ColumnSelection : SelectionBase
	{
		internal override Range GetUnitRange(Position position)
		{
			return new Range(new Position(0, position.Column), new Position(Math.Max(0, Grid.Rows.Count - 1), position.Column));
		}
	}
}
