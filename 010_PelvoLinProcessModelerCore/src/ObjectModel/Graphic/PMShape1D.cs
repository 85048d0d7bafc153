using System.Collections;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// A connector: Start lies at its source, End at its target (whatever way it is drawn).
	/// </summary>
	public class PMShape1D : PMShape
	{
		private PointF start;
		private PointF end;
		private PMShape source;
		private PMShape target;
		private ArrayList geometryRows = new ArrayList();

		public PointF Start
		{
			get { return start; }
			set { start = value; }
		}

		public PointF End
		{
			get { return end; }
			set { end = value; }
		}

		/// <summary>
		/// Width and height of the box around start and end.
		/// </summary>
		public SizeF Size
		{
			get { return new SizeF(System.Math.Abs(end.X - start.X), System.Math.Abs(end.Y - start.Y)); }
		}

		/// <summary>
		/// The shape the connector comes from, null when its start is not glued.
		/// </summary>
		public PMShape Source
		{
			get { return source; }
			set { source = value; }
		}

		/// <summary>
		/// The shape the connector goes to, null when its end is not glued.
		/// </summary>
		public PMShape Target
		{
			get { return target; }
			set { target = value; }
		}

		public void ClearGeometryRows()
		{
			geometryRows.Clear();
		}

		public void AddGeometryRow(GeometryRow geometryRow)
		{
			geometryRows.Add(geometryRow);
		}

		public ICollection GetGeometryRowsCollection()
		{
			return geometryRows;
		}

		public void SetGeometryRowsCollection(ICollection rows)
		{
			geometryRows = new ArrayList(rows);
		}

		internal override bool IsInside(RectangleF bounds)
		{
			return ContainsPoint(bounds, start) && ContainsPoint(bounds, end);
		}
	}
}
