using System.Collections;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// Converts the positions of the shapes of one process level (the pages sharing a logical
	/// id) into the coordinates of another tool. The pages are first joined into one plane as
	/// their page matrix places them (column PositionX, row PositionY; row 0 on top, pages
	/// top-aligned in their row), unless the matrix is ignored and each page stands alone.
	/// The plane (millimetres, origin bottom left, y up) may be turned (horizontal to vertical
	/// layout), then put on the target's origin, scaled (customConversion: X and Y for the
	/// coordinates, Width and Height for sizes) and shifted by customOffset.
	/// </summary>
	public class ProcessLevelPositionHelper
	{
		/// <summary>
		/// Corner of the process level where the target's origin lies: BottomLeft, y grows
		/// upwards; TopLeft, y grows downwards.
		/// </summary>
		public enum TargetOrigin
		{
			BottomLeft,
			TopLeft
		}

		/// <summary>
		/// The point of a 2-D shape the target's location stands for.
		/// </summary>
		public enum ShapeOrigin
		{
			TopLeft,
			Center
		}

		private readonly RectangleF conversion;
		private readonly TargetOrigin targetOrigin;
		private readonly ShapeOrigin shapeOrigin;
		private readonly SizeF offset;
		private readonly bool changeOrientation;
		private readonly bool ignorePageMatrix;
		private readonly Hashtable fixElementSizeRegistry;

		/// <summary>
		/// Position of each page's origin in the plane of the level.
		/// </summary>
		private readonly Hashtable pageOffsets = new Hashtable();
		private readonly SizeF levelSize;

		public ProcessLevelPositionHelper(ArrayList pmPages, RectangleF customConversion, TargetOrigin customPageOrigin,
			ShapeOrigin customShapeOrigin, SizeF customOffset, bool changeOrientation, bool ignorePageMatrix,
			Hashtable fixElementSizeRegistry)
		{
			this.conversion = customConversion;
			this.targetOrigin = customPageOrigin;
			this.shapeOrigin = customShapeOrigin;
			this.offset = customOffset;
			this.changeOrientation = changeOrientation;
			this.ignorePageMatrix = ignorePageMatrix;
			this.fixElementSizeRegistry = fixElementSizeRegistry ?? new Hashtable();

			if (ignorePageMatrix)
			{
				foreach (PMPage pmPage in pmPages)
				{
					pageOffsets[pmPage] = PointF.Empty;
				}
				return;
			}

			ProcessLevelPageMatrix matrix = new ProcessLevelPageMatrix(pmPages);
			float[] columnWidths = new float[matrix.Columns];
			float[] rowHeights = new float[matrix.Rows];
			for (int column = 0; column < matrix.Columns; column++)
			{
				for (int row = 0; row < matrix.Rows; row++)
				{
					PMPage pmPage = matrix.GetPage(column, row);
					if (pmPage != null)
					{
						columnWidths[column] = System.Math.Max(columnWidths[column], pmPage.Size.Width);
						rowHeights[row] = System.Math.Max(rowHeights[row], pmPage.Size.Height);
					}
				}
			}
			float width = 0;
			foreach (float columnWidth in columnWidths)
			{
				width += columnWidth;
			}
			float height = 0;
			foreach (float rowHeight in rowHeights)
			{
				height += rowHeight;
			}
			levelSize = new SizeF(width, height);

			float x = 0;
			for (int column = 0; column < matrix.Columns; column++)
			{
				float top = height;
				for (int row = 0; row < matrix.Rows; row++)
				{
					PMPage pmPage = matrix.GetPage(column, row);
					if (pmPage != null)
					{
						pageOffsets[pmPage] = new PointF(x, top - pmPage.Size.Height);
					}
					top -= rowHeights[row];
				}
				x += columnWidths[column];
			}
		}

		/// <summary>
		/// The target's location of the shape (see ShapeOrigin).
		/// </summary>
		public PointF GetCustomLocation(PMShape2D pmShape2D)
		{
			return GetCustomBounds(pmShape2D).Location;
		}

		/// <summary>
		/// The target's location (see ShapeOrigin) and size of the shape, its description band
		/// included. An element type with a fixed size in the registry gets that size around the
		/// same centre.
		/// </summary>
		public RectangleF GetCustomBounds(PMShape2D pmShape2D)
		{
			PointF centre = Convert(pmShape2D.PMPage, pmShape2D.ExportLocation);
			SizeF size = pmShape2D.ExportSize;
			if (changeOrientation)
			{
				size = new SizeF(size.Height, size.Width);
			}
			size = new SizeF(size.Width * conversion.Width, size.Height * conversion.Height);
			if (pmShape2D.Element != null && fixElementSizeRegistry.Contains(pmShape2D.Element.GetType()))
			{
				size = (SizeF) fixElementSizeRegistry[pmShape2D.Element.GetType()];
			}

			if (shapeOrigin == ShapeOrigin.Center)
			{
				return new RectangleF(centre, size);
			}
			float top = targetOrigin == TargetOrigin.BottomLeft ? centre.Y + size.Height / 2 : centre.Y - size.Height / 2;
			return new RectangleF(new PointF(centre.X - size.Width / 2, top), size);
		}

		public PointF GetCustomStartPoint(PMShape1D pmShape1D)
		{
			return Convert(pmShape1D.PMPage, pmShape1D.Start);
		}

		public PointF GetCustomEndPoint(PMShape1D pmShape1D)
		{
			return Convert(pmShape1D.PMPage, pmShape1D.End);
		}

		/// <summary>
		/// Converts a point of a page into the target's coordinates.
		/// </summary>
		private PointF Convert(PMPage pmPage, PointF point)
		{
			PointF pageOffset = pageOffsets.Contains(pmPage) ? (PointF) pageOffsets[pmPage] : PointF.Empty;
			SizeF plane = ignorePageMatrix || !pageOffsets.Contains(pmPage) ? pmPage.Size : levelSize;

			PointF q = new PointF(point.X + pageOffset.X, point.Y + pageOffset.Y);
			float planeHeight = plane.Height;
			if (changeOrientation)
			{
				q = PMShape.ChangePointOrientation(q, plane.Height);
				planeHeight = plane.Width;
			}
			// distance from the top of the plane; the top stays where it is when turned
			float fromTop = plane.Height - q.Y;
			float y = targetOrigin == TargetOrigin.BottomLeft ? planeHeight - fromTop : fromTop;
			return new PointF(q.X * conversion.X + offset.Width, y * conversion.Y + offset.Height);
		}
	}
}
