using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// The shape of a pool or a lane. Location and Size cover the body only; a pool's description
	/// band (HeightOfDescription wide) lies above the body when the description is horizontal,
	/// left of it when vertical. float.MinValue marks a band width that is not known.
	/// </summary>
	public class PMShapeSwimlane : PMShape2D
	{
		private bool horizontalDescription = true;
		private float heightOfDescription = float.MinValue;

		public bool HorizontalDescription
		{
			get { return horizontalDescription; }
			set { horizontalDescription = value; }
		}

		public float HeightOfDescription
		{
			get { return heightOfDescription; }
			set { heightOfDescription = value; }
		}

		private float Band
		{
			get { return heightOfDescription == float.MinValue ? 0 : heightOfDescription; }
		}

		/// <summary>
		/// Centre of body and description band together.
		/// </summary>
		public override PointF ExportLocation
		{
			get
			{
				if (horizontalDescription)
				{
					return new PointF(Location.X, Location.Y + Band / 2);
				}
				return new PointF(Location.X - Band / 2, Location.Y);
			}
		}

		/// <summary>
		/// Size of body and description band together.
		/// </summary>
		public override SizeF ExportSize
		{
			get
			{
				if (horizontalDescription)
				{
					return new SizeF(Size.Width, Size.Height + Band);
				}
				return new SizeF(Size.Width + Band, Size.Height);
			}
		}

		/// <summary>
		/// True when the centre of the given shape lies on this swimlane, its description band
		/// included: the shape may stick out of the body.
		/// </summary>
		public bool LazyContains(PMShape pmShape)
		{
			PMShape2D other = pmShape as PMShape2D;
			if (other == null || other == this)
			{
				return false;
			}
			PointF exportLocation = ExportLocation;
			SizeF exportSize = ExportSize;
			RectangleF whole = new RectangleF(exportLocation.X - exportSize.Width / 2, exportLocation.Y - exportSize.Height / 2, exportSize.Width, exportSize.Height);
			return ContainsPoint(whole, other.Location);
		}
	}
}
