using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// A 2-D shape: Location is its centre (the pin), Size its width and height.
	/// </summary>
	public class PMShape2D : PMShape
	{
		private PointF location;
		private SizeF size;

		public PointF Location
		{
			get { return location; }
			set { location = value; }
		}

		public SizeF Size
		{
			get { return size; }
			set { size = value; }
		}

		public float Left
		{
			get { return location.X - size.Width / 2; }
		}

		public float Right
		{
			get { return location.X + size.Width / 2; }
		}

		/// <summary>
		/// Upper edge; y grows upwards.
		/// </summary>
		public float Top
		{
			get { return location.Y + size.Height / 2; }
		}

		public float Bottom
		{
			get { return location.Y - size.Height / 2; }
		}

		/// <summary>
		/// The area the shape covers (X = left, Y = bottom).
		/// </summary>
		internal RectangleF Bounds
		{
			get { return new RectangleF(Left, Bottom, size.Width, size.Height); }
		}

		/// <summary>
		/// Location written to an interchange file: the centre of the whole drawn shape.
		/// </summary>
		public virtual PointF ExportLocation
		{
			get { return location; }
		}

		/// <summary>
		/// Size written to an interchange file: the size of the whole drawn shape.
		/// </summary>
		public virtual SizeF ExportSize
		{
			get { return size; }
		}

		/// <summary>
		/// True when both shapes share some area.
		/// </summary>
		public bool IntersectsWith(PMShape2D other)
		{
			return other != null && Bounds.IntersectsWith(other.Bounds);
		}

		internal override bool IsInside(RectangleF bounds)
		{
			RectangleF own = Bounds;
			return own.Left >= bounds.Left && own.Right <= bounds.Right
				&& own.Top >= bounds.Top && own.Bottom <= bounds.Bottom;
		}
	}
}
