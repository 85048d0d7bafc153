using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	/// <summary>
	/// Column of an image grid: each of its cells holds an ImageCell, which paints itself into the
	/// cell's bounds. The cells are not edited in place.
	/// </summary>
	public class ImageColumnStyle : DataGridColumnStyle
	{
		public ImageColumnStyle()
		{
			ReadOnly = true;
		}

		protected override void Abort(int rowNum)
		{
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			return true;
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
		}

		protected override int GetMinimumHeight()
		{
			return 1;
		}

		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return Width;
		}

		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(Width, Width);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint(g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			ImageCell imageCell = GetColumnValueAtRow(source, rowNum) as ImageCell;
			if (imageCell != null)
			{
				imageCell.Paint(g, bounds);
			}
			else
			{
				g.FillRectangle(Brushes.White, bounds);
			}
		}
	}
}
