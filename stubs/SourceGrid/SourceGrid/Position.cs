// Replaces the SourceGrid grid's positions and ranges (SourceGrid.Position, Range, RangeRegion and
// the selection-changed event): a cell position by row and column, a rectangle of positions, and the
// set of ranges that a selection holds.
using System;
using System.Collections.Generic;

namespace SourceGrid
{
	/// <summary>A cell position; Empty (-1, -1) is no position.</summary>
	public struct Position
	{
		public static readonly Position Empty = new Position(-1, -1);

		private readonly int row;
		private readonly int column;

		public Position(int row, int column)
		{
			this.row = row;
			this.column = column;
		}

		public int Row { get { return row; } }
		public int Column { get { return column; } }

		public static bool operator ==(Position a, Position b)
		{
			return a.row == b.row && a.column == b.column;
		}

		public static bool operator !=(Position a, Position b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Position && (Position)obj == this;
		}

		public override int GetHashCode()
		{
			return row * 397 ^ column;
		}

		public override string ToString()
		{
			return row + ";" + column;
		}
	}

	/// <summary>The positions from Start to End (both included).</summary>
	public struct Range
	{
		private readonly Position start;
		private readonly Position end;

		public Range(Position start, Position end)
		{
			this.start = start;
			this.end = end;
		}

		public Position Start { get { return start; } }
		public Position End { get { return end; } }

		public bool Contains(Position position)
		{
			return position.Row >= start.Row && position.Row <= end.Row
				&& position.Column >= start.Column && position.Column <= end.Column;
		}
	}

	/// <summary>A set of ranges.</summary>
	public class RangeRegion
	{
		private readonly List<Range> ranges = new List<Range>();

		internal RangeRegion()
		{
		}

		internal RangeRegion(RangeRegion source)
		{
			ranges.AddRange(source.ranges);
		}

		internal void Add(Range range)
		{
			ranges.Add(range);
		}

		internal void Clear()
		{
			ranges.Clear();
		}

		internal IList<Range> Ranges
		{
			get { return ranges; }
		}

		internal bool Contains(Position position)
		{
			foreach (Range range in ranges)
			{
				if (range.Contains(position))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Every position of the region, each once, row by row.</summary>
		public List<Position> GetCellsPositions()
		{
			List<Position> positions = new List<Position>();
			foreach (Range range in ranges)
			{
				for (int row = range.Start.Row; row <= range.End.Row; row++)
				{
					for (int column = range.Start.Column; column <= range.End.Column; column++)
					{
						Position position = new Position(row, column);
						if (!positions.Contains(position))
						{
							positions.Add(position);
						}
					}
				}
			}
			return positions;
		}
	}

	public class RangeRegionChangedEventArgs : EventArgs
	{
	}

	public delegate void RangeRegionChangedEventHandler(object sender, RangeRegionChangedEventArgs e);
}
