// Replaces the option enumerations and the exception of the SourceGrid grid (SourceGrid namespace):
// how cells are kept, how the selection grows, what the clipboard may do, how columns size, when an
// editor opens and what leaving the grid does to the selection.
using System;

namespace SourceGrid
{
	/// <summary>Whether the grid is tuned for many rows or many columns (kept for the designer; cells are kept per row).</summary>
	public enum CellOptimizeMode
	{
		ForRows,
		ForColumns
	}

	/// <summary>What a click selects: the cell, its whole row or its whole column.</summary>
	public enum GridSelectionMode
	{
		Cell,
		Row,
		Column
	}

	/// <summary>What the clipboard keys do; Copy puts the selected cells' text on the clipboard with Ctrl+C.</summary>
	[Flags]
	public enum ClipboardMode
	{
		None = 0,
		Copy = 1
	}

	/// <summary>How AutoSizeCells and the stretch to the grid's width treat a column.</summary>
	[Flags]
	public enum AutoSizeMode
	{
		None = 0,
		/// <summary>AutoSizeCells sets the width to the widest cell.</summary>
		EnableAutoSize = 1,
		/// <summary>The column takes a share of the free width when the columns are stretched.</summary>
		EnableStretch = 2,
		/// <summary>AutoSizeCells keeps the width at least the grid's MinimumWidth.</summary>
		MinimumSize = 4
	}

	/// <summary>What opens a cell's editor.</summary>
	[Flags]
	public enum EditableMode
	{
		/// <summary>The cell gets the focus.</summary>
		Focus = 1,
		/// <summary>A click on the focused cell.</summary>
		SingleClick = 2,
		DoubleClick = 4,
		/// <summary>A typed character, which goes on to the editor.</summary>
		AnyKey = 8
	}

	/// <summary>What happens to the selection when the focus leaves the grid.</summary>
	public enum FocusStyle
	{
		None,
		RemoveSelectionOnLeave
	}

	public class SourceGridException : Exception
	{
		public SourceGridException(string message) : base(message)
		{
		}
	}
}
