using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic
{
	/// <summary>
	/// A shape of the drawing that shows a BPMN element: it keeps the drawing's shape it stands
	/// for, the page it lies on and the element it shows. Coordinates are millimetres with the
	/// origin at the bottom left of the page and y growing upwards.
	/// </summary>
	public abstract class PMShape
	{
		/// <summary>
		/// A row of the geometry of a connector.
		/// </summary>
		public class GeometryRow
		{
			public enum Types
			{
				LINE_TO,
				ARC_TO,
				MOVE_TO
			}

			public int Type;
			public PointF Coordinates;
		}

		private BPMNElement element;
		private Microsoft.Office.Interop.Visio.Shape shape;
		private string shapeId;
		private int shapeType;
		private PMPage pmPage;
		private PMDrawing pmDrawing;

		/// <summary>
		/// Makes the graphic object for a shape type code (see SHAPE_TYPES): connectors for
		/// flows and associations, swimlanes for pools and lanes, 2-D shapes for the other BPMN
		/// shapes, null for a code that is no BPMN shape.
		/// </summary>
		public static PMShape MakePmShape(int shapeType)
		{
			switch (shapeType)
			{
				case (int) SHAPE_TYPES.sequence_flow:
				case (int) SHAPE_TYPES.message_flow:
				case (int) SHAPE_TYPES.association:
					return new PMShape1D();
				case (int) SHAPE_TYPES.pool:
				case (int) SHAPE_TYPES.lane:
					return new PMShapeSwimlane();
				case (int) SHAPE_TYPES.start_event:
				case (int) SHAPE_TYPES.intermediate_event:
				case (int) SHAPE_TYPES.end_event:
				case (int) SHAPE_TYPES.task:
				case (int) SHAPE_TYPES.sub_process_collapsed:
				case (int) SHAPE_TYPES.sub_process_expanded:
				case (int) SHAPE_TYPES.gateway:
				case (int) SHAPE_TYPES.text_annotation:
				case (int) SHAPE_TYPES.data_object:
				case (int) SHAPE_TYPES.group:
					return new PMShape2D();
			}
			return null;
		}

		/// <summary>
		/// Turns a point of a page from a horizontal into a vertical layout and back: the page
		/// is mirrored at the diagonal through its top left corner, so a distance along x becomes
		/// the same distance down from the top.
		/// </summary>
		public static PointF ChangePointOrientation(PointF point, float pageHeight)
		{
			return new PointF(pageHeight - point.Y, pageHeight - point.X);
		}

		/// <summary>
		/// Stretches the distances of a point from the top left corner of its page.
		/// </summary>
		public static PointF StretchPoint(PointF point, float stretchX, float stretchY, float pageHeight)
		{
			return new PointF(point.X * stretchX, pageHeight - (pageHeight - point.Y) * stretchY);
		}

		/// <summary>
		/// The element this shape shows; BPMNElement.AddPMShape sets it.
		/// </summary>
		public BPMNElement Element
		{
			get { return element; }
			set { element = value; }
		}

		/// <summary>
		/// The drawing's shape (a Visio shape) this object stands for.
		/// </summary>
		public Microsoft.Office.Interop.Visio.Shape Shape
		{
			get { return shape; }
			set { shape = value; }
		}

		/// <summary>
		/// Unique id (GUID) of the drawing's shape.
		/// </summary>
		public string ShapeId
		{
			get { return shapeId; }
			set { shapeId = value; }
		}

		/// <summary>
		/// Shape type code, see SHAPE_TYPES.
		/// </summary>
		public int ShapeType
		{
			get { return shapeType; }
			set { shapeType = value; }
		}

		/// <summary>
		/// The page the shape lies on; PMPage.AddPMShape sets it.
		/// </summary>
		public PMPage PMPage
		{
			get { return pmPage; }
			set { pmPage = value; }
		}

		/// <summary>
		/// The drawing the shape belongs to: the one set, else the drawing of its page.
		/// </summary>
		public PMDrawing PMDrawing
		{
			get
			{
				if (pmDrawing == null && pmPage != null)
				{
					return pmPage.PMDrawing;
				}
				return pmDrawing;
			}
			set { pmDrawing = value; }
		}

		/// <summary>
		/// True when the given shape lies inside this 2-D shape or on its edge.
		/// </summary>
		public bool Contains(PMShape other)
		{
			return other != null && other.IsContainedIn(this);
		}

		/// <summary>
		/// True when this shape lies inside the given 2-D shape or on its edge.
		/// </summary>
		public bool IsContainedIn(PMShape container)
		{
			PMShape2D container2D = container as PMShape2D;
			if (container2D == null || container == this)
			{
				return false;
			}
			return IsInside(container2D.Bounds);
		}

		/// <summary>
		/// True when the shape lies inside the rectangle (edges count).
		/// </summary>
		internal abstract bool IsInside(RectangleF bounds);

		internal static bool ContainsPoint(RectangleF bounds, PointF point)
		{
			return point.X >= bounds.Left && point.X <= bounds.Right
				&& point.Y >= bounds.Top && point.Y <= bounds.Bottom;
		}
	}
}
