// Replaces the cell context of the SourceGrid grid (SourceGrid.CellContext): a cell together with the
// grid and the position it is shown at, through which controllers get their sender and editing is
// started, ended and queried.
using System;
using SourceGrid.Cells;

namespace SourceGrid
{
	public struct CellContext
	{
		private readonly GridVirtual grid;
		private readonly Position position;
		private readonly ICellVirtual cell;

		/// <summary>The context of the cell that the grid shows at the position.</summary>
		public CellContext(GridVirtual grid, Position position)
			: this(grid, position, grid != null ? grid.GetCell(position) : null)
		{
		}

		public CellContext(GridVirtual grid, Position position, ICellVirtual cell)
		{
			this.grid = grid;
			this.position = position;
			this.cell = cell;
		}

		public GridVirtual Grid
		{
			get { return grid; }
		}

		public Position Position
		{
			get { return position; }
		}

		public ICellVirtual Cell
		{
			get { return cell; }
		}

		/// <summary>The positions the cell covers (more than one when it spans columns).</summary>
		public Range CellRange
		{
			get
			{
				Cell placed = cell as Cell;
				if (placed != null && placed.Row != null && placed.Row.Index >= 0)
				{
					return placed.Range;
				}
				return new Range(position, position);
			}
		}

		internal object Value
		{
			get { return cell != null ? cell.GetValue(this) : null; }
			set { cell.SetValue(this, value); }
		}

		internal string DisplayText
		{
			get { return cell != null ? cell.GetDisplayText(this) : string.Empty; }
		}

		/// <summary>Opens the cell's editor over the cell; false if the cell has none or it did not open.</summary>
		public bool StartEdit()
		{
			return cell != null && cell.Editor != null && cell.Editor.InternalStartEdit(this);
		}

		/// <summary>Closes the cell's editor, keeping the edited value unless cancel; false if the value is not valid.</summary>
		public bool EndEdit(bool cancel)
		{
			return !IsEditing() || cell.Editor.InternalEndEdit(cancel);
		}

		/// <summary>True while the cell's editor is open on this cell.</summary>
		public bool IsEditing()
		{
			return cell != null && cell.Editor != null && cell.Editor.IsEditing
				&& cell.Editor.EditCell.cell == cell && cell.Editor.EditCell.position == position;
		}
	}
}
