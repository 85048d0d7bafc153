/*
 * An abstract grid cell that holds an optional PageImage and paints it over a subclass-drawn
 * background into an offscreen bitmap. It keeps the rectangle it was last painted in for hit tests
 * and partial repaints. Setting Data, or changing DropTarget, invalidates only that rectangle on
 * the owning DataGrid. Swap exchanges images through the Data setter so both cells repaint. Make
 * picks the subclass from the requesting control's type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public abstract class ImageCell : IDisposable
	{
		private int column;
		private int row;
		private DataGrid dataGrid;
		private PageImage data;
		private bool dropTarget = false;
		private bool disposed = false;
		/// <summary>
		/// Stays empty until the first Paint, so HitTest and Invalidate before then cover no area.
		/// </summary>
		private Rectangle bounds = new Rectangle(0, 0, 0, 0);

		public abstract bool CanDrop
		{
			get;
		}

		protected abstract void DrawBackground(Graphics g, ref Rectangle bounds);

		public ImageCell(int column, int row, DataGrid dataGrid)
		{
			this.column = column;
			this.row = row;
			this.dataGrid = dataGrid;
		}

		~ImageCell()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The owned PageImage is released only on an explicit Dispose; the finalizer path leaves
		/// it untouched.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					if (data != null)
						data.Dispose();
				}
			}
			disposed = true;
		}

		public int Column
		{
			get { return column; }
		}

		public int Row
		{
			get { return row; }
		}

		/// <summary>
		/// Moves only the indices; the image keeps its stored position until SavePositions copies
		/// them into it.
		/// </summary>
		public void Update(int column, int row)
		{
			this.column = column;
			this.row = row;
		}

		public bool HasData
		{
			get { return (data != null); }
		}

		public PageImage Data
		{
			get { return data; }
			set 
			{
				data = value;
				Invalidate();
			}
		}

		public void Invalidate()
		{
			dataGrid.Invalidate(bounds);
		}

		public void SavePositions()
		{
			if (HasData)
				data.SetPosition(column, row);
		}

		public void SelectPage()
		{
			if (HasData)
				data.SelectPage();
		}

		public void Swap(ImageCell other)
		{
			if (other != null)
			{
				PageImage tempImage = this.Data;
				this.Data = other.Data;
				other.Data = tempImage;
			}
		}

		public bool HitTest(Point clientPoint)
		{
			return bounds.Contains(clientPoint);
		}

		public bool Selected
		{
			get 
			{
				DataGridCell cell = dataGrid.CurrentCell;
				return ((cell.ColumnNumber == column) && (dataGrid.CurrentCell.RowNumber == row));
			}
		}

		public bool DropTarget
		{
			get { return dropTarget;  }
			set
			{
                bool change = (dropTarget != value);
				dropTarget = value;
				if (change)
					dataGrid.Invalidate(bounds);
			}
		}

		public void Paint(Graphics g, Rectangle bounds)
		{
            this.bounds = bounds;
			Bitmap bmp = new Bitmap(bounds.Width, bounds.Height, g);
			Graphics bg = Graphics.FromImage(bmp);
			Rectangle derivedBounds = new Rectangle(0, 0, bounds.Width, bounds.Height);
			// DrawBackground may shrink derivedBounds by ref, so the image is drawn inside
			// whatever area the background leaves.
			DrawBackground(bg, ref derivedBounds);
			if (HasData)
				data.DrawImage(bg, derivedBounds);
			
			g.DrawImage(bmp, bounds);

			bg.Dispose();
			bmp.Dispose();
		}

		public static ImageCell Make(int column, int row, DataGrid dataGrid, ImageDataGridControl requestedBy)
		{
			if (requestedBy is SheetsGridControl)
				return new SheetsImageCell(column, row, dataGrid);
			if (requestedBy is ProcessLevelGridControl)
				return new ProcessLevelImageCell(column, row, dataGrid);
			// Any other control type yields null.
			return null;
		}
	}
}
