using System.Collections;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// The pages of one process level laid out in a grid: a page stands in column PositionX and
	/// row PositionY (counted from 0). A page without a cell of its own (negative position or a
	/// cell another page already holds) gets a new column at the right end of the first row.
	/// </summary>
	public class ProcessLevelPageMatrix
	{
		private readonly Hashtable cells = new Hashtable();
		private int columns;
		private int rows;

		public ProcessLevelPageMatrix(ICollection pmPages)
		{
			ArrayList homeless = new ArrayList();
			foreach (PMPage pmPage in pmPages)
			{
				if (pmPage.PositionX < 0 || pmPage.PositionY < 0 || GetPage(pmPage.PositionX, pmPage.PositionY) != null)
				{
					homeless.Add(pmPage);
					continue;
				}
				Put(pmPage.PositionX, pmPage.PositionY, pmPage);
			}
			foreach (PMPage pmPage in homeless)
			{
				Put(columns, 0, pmPage);
			}
		}

		public int Columns
		{
			get { return columns; }
		}

		public int Rows
		{
			get { return rows; }
		}

		/// <summary>
		/// The page in the given cell, null if the cell is empty.
		/// </summary>
		public PMPage GetPage(int column, int row)
		{
			return (PMPage) cells[Key(column, row)];
		}

		private void Put(int column, int row, PMPage pmPage)
		{
			cells[Key(column, row)] = pmPage;
			if (column >= columns)
			{
				columns = column + 1;
			}
			if (row >= rows)
			{
				rows = row + 1;
			}
		}

		private static string Key(int column, int row)
		{
			return column + "," + row;
		}
	}
}
