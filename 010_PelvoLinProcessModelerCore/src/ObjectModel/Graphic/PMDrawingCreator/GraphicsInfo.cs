using System;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator
{
	/// <summary>
	/// Where an interchange file draws an element: on which page, and (ToolId) by which tool;
	/// an empty ToolId is this modeler's own. Coordinates are those of the modeler's shapes
	/// (millimetres, centre of a 2-D shape, y growing upwards).
	/// </summary>
	public abstract class GraphicsInfo
	{
		private readonly PageInfo pageInfo;
		private readonly string toolId;

		protected GraphicsInfo(PageInfo pageInfo, string toolId)
		{
			this.pageInfo = pageInfo;
			this.toolId = toolId ?? String.Empty;
		}

		public PageInfo PageInfo
		{
			get { return pageInfo; }
		}

		public string ToolId
		{
			get { return toolId; }
		}
	}

	/// <summary>
	/// A connector's start and end.
	/// </summary>
	public class GraphicsInfo1D : GraphicsInfo
	{
		private readonly PointF start;
		private readonly PointF end;

		public GraphicsInfo1D(PageInfo pageInfo, PointF start, PointF end)
			: this(pageInfo, start, end, String.Empty)
		{
		}

		public GraphicsInfo1D(PageInfo pageInfo, PointF start, PointF end, string toolId)
			: base(pageInfo, toolId)
		{
			this.start = start;
			this.end = end;
		}

		public PointF Start
		{
			get { return start; }
		}

		public PointF End
		{
			get { return end; }
		}
	}

	/// <summary>
	/// A 2-D shape's centre and size.
	/// </summary>
	public class GraphicsInfo2D : GraphicsInfo
	{
		private readonly PointF location;
		private readonly SizeF size;

		public GraphicsInfo2D(PageInfo pageInfo, PointF location, SizeF size)
			: this(pageInfo, location, size, String.Empty)
		{
		}

		public GraphicsInfo2D(PageInfo pageInfo, PointF location, SizeF size, string toolId)
			: base(pageInfo, toolId)
		{
			this.location = location;
			this.size = size;
		}

		public PointF Location
		{
			get { return location; }
		}

		public SizeF Size
		{
			get { return size; }
		}
	}

	/// <summary>
	/// A pool's or lane's centre and size (description band included) and the side of its
	/// description.
	/// </summary>
	public class GraphicsInfoSwimlane : GraphicsInfo2D
	{
		private readonly bool horizontalDescription;

		public GraphicsInfoSwimlane(PageInfo pageInfo, PointF location, SizeF size, bool horizontalDescription)
			: this(pageInfo, location, size, horizontalDescription, String.Empty)
		{
		}

		public GraphicsInfoSwimlane(PageInfo pageInfo, PointF location, SizeF size, bool horizontalDescription, string toolId)
			: base(pageInfo, location, size, toolId)
		{
			this.horizontalDescription = horizontalDescription;
		}

		public bool HorizontalDescription
		{
			get { return horizontalDescription; }
		}
	}
}
