// Stand-in for PowerPoint's drawing objects on a slide (Microsoft.Office.Interop.PowerPoint: Shapes, Shape,
// ShapeRange, GroupShapes, TextFrame, TextRange, Font, ParagraphFormat, FillFormat, LineFormat, ColorFormat,
// ConnectorFormat): the shapes, text boxes, lines, connectors and groups of a slide.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using StandIn.Drawing;

namespace Interop.PowerPoint
{
	public class Shapes : IEnumerable
	{
		private readonly Presentation sheet;
		private readonly SlideModel slide;
		private readonly List<DrawingShape> shapes;

		internal Shapes(Presentation sheet, SlideModel slide, List<DrawingShape> shapes)
		{
			this.sheet = sheet;
			this.slide = slide;
			this.shapes = shapes;
		}

		public int Count { get { return shapes.Count; } }

		/// <summary>The shape at a one-based position or of the given name.</summary>
		public Shape Item(object Index)
		{
			if (Index is string)
			{
				DrawingShape byName = shapes.Find(s => s.Name == (string)Index);
				if (byName == null) throw new COMException("The item with the specified name wasn't found.");
				return new Shape(sheet, slide, byName, shapes);
			}
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > shapes.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, slide, shapes[i - 1], shapes);
		}

		public IEnumerator GetEnumerator()
		{
			List<Shape> list = new List<Shape>();
			foreach (DrawingShape s in shapes) list.Add(new Shape(sheet, slide, s, shapes));
			return list.GetEnumerator();
		}
	}

	public class ShapeRange
	{
		private readonly Presentation sheet;
		private readonly SlideModel slide;
		private readonly List<DrawingShape> shapes;
		private readonly List<DrawingShape> owner;

		internal ShapeRange(Presentation sheet, SlideModel slide, List<DrawingShape> shapes, List<DrawingShape> owner)
		{
			this.sheet = sheet;
			this.slide = slide;
			this.shapes = shapes;
			this.owner = owner;
		}

		public int Count { get { return shapes.Count; } }

		/// <summary>
		/// Only a number is taken here. PowerPoint's ShapeRange.Item also accepts a shape name, but
		/// this stub passes a name to Convert.ToInt32, which throws a FormatException instead of a
		/// COMException.
		/// </summary>
		public Shape Item(object Index)
		{
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > shapes.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, slide, shapes[i - 1], owner);
		}
	}

	public class GroupShapes
	{
		private readonly Presentation sheet;
		private readonly SlideModel slide;
		private readonly DrawingShape group;

		internal GroupShapes(Presentation sheet, SlideModel slide, DrawingShape group)
		{
			this.sheet = sheet;
			this.slide = slide;
			this.group = group;
		}

		public int Count { get { return group.Children.Count; } }

		/// <summary>
		/// As with ShapeRange, only a number is taken here. PowerPoint's GroupShapes.Item also
		/// accepts the name of a member shape, which this stub cannot look up.
		/// </summary>
		public Shape Item(object Index)
		{
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > group.Children.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, slide, group.Children[i - 1], group.Children);
		}
	}

	public class Shape
	{
		private readonly Presentation sheet;
		private readonly SlideModel slide;
		internal readonly DrawingShape Data;
		private readonly List<DrawingShape> owner;

		internal Shape(Presentation sheet, SlideModel slide, DrawingShape data, List<DrawingShape> owner)
		{
			this.sheet = sheet;
			this.slide = slide;
			Data = data;
			this.owner = owner;
		}

		public string Name
		{
			get { return Data.Name; }
			set { Data.Name = value; sheet.Model.Changes++; }
		}

		public MsoShapeType Type { get { return (MsoShapeType)Data.ShapeType; } }

		public MsoAutoShapeType AutoShapeType { get { return (MsoAutoShapeType)Data.AutoShapeType; } }

		public MsoTriState Connector { get { return Data.Kind == DrawingKind.Connector ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public ConnectorFormat ConnectorFormat
		{
			get
			{
				if (Data.Kind != DrawingKind.Connector) throw new COMException("This member can only be accessed for a connector shape.");
				return new ConnectorFormat(this);
			}
		}

		/// <summary>
		/// Left, Top, Width, Height and Rotation have no setters in this stub. In PowerPoint they
		/// can be set to move, size or turn the shape.
		/// </summary>
		public float Left { get { return (float)Data.X; } }

		public float Top { get { return (float)Data.Y; } }

		public float Width { get { return (float)Data.Width; } }

		public float Height { get { return (float)Data.Height; } }

		public float Rotation { get { return (float)Data.Rotation; } }

		public MsoTriState HorizontalFlip { get { return Data.FlipH ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoTriState VerticalFlip { get { return Data.FlipV ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		/// <summary>Position of the shape in the drawing order of its slide (1 is at the back).</summary>
		public int ZOrderPosition { get { return Math.Max(1, owner.IndexOf(Data) + 1); } }

		public int ConnectionSiteCount { get { return Data.ConnectionSiteCount; } }

		public FillFormat Fill { get { return new FillFormat(Data); } }

		public LineFormat Line { get { return new LineFormat(Data); } }

		public TextFrame TextFrame
		{
			get
			{
				// a line, connector or picture has a text frame too, which holds no text
				return new TextFrame(sheet, Data);
			}
		}

		public GroupShapes GroupItems
		{
			get
			{
				if (Data.Kind != DrawingKind.Group) throw new COMException("This member can only be accessed for a group.");
				return new GroupShapes(sheet, slide, Data);
			}
		}

		/// <summary>Dissolves the group: its members take its place on the slide.</summary>
		public ShapeRange Ungroup()
		{
			if (Data.Kind != DrawingKind.Group) throw new COMException("This member can only be accessed for a group.");
			List<DrawingShape> members = new List<DrawingShape>(Data.Children);
			int at = owner.IndexOf(Data);
			if (at >= 0)
			{
				owner.RemoveAt(at);
				owner.InsertRange(at, members);
			}
			sheet.Model.Changes++;
			return new ShapeRange(sheet, slide, members, owner);
		}

		/// <summary>Puts a picture of the shape on the clipboard.</summary>
		public void Copy()
		{
			// Only a picture goes on the clipboard. PowerPoint's Shape.Copy puts the shape itself
			// there, so pasting gives back an editable shape.
			DrawingClipboard.CopyPicture(Data);
		}

		internal Shape Find(uint id)
		{
			DrawingShape found = FindIn(slide.Shapes, id);
			return found == null ? null : new Shape(sheet, slide, found, OwnerOf(slide.Shapes, found) ?? slide.Shapes);
		}

		private static DrawingShape FindIn(List<DrawingShape> list, uint id)
		{
			foreach (DrawingShape s in list)
			{
				if (s.Id == id) return s;
				DrawingShape inner = FindIn(s.Children, id);
				if (inner != null) return inner;
			}
			return null;
		}

		private static List<DrawingShape> OwnerOf(List<DrawingShape> list, DrawingShape shape)
		{
			if (list.Contains(shape)) return list;
			foreach (DrawingShape s in list)
			{
				List<DrawingShape> inner = OwnerOf(s.Children, shape);
				if (inner != null) return inner;
			}
			return null;
		}
	}

	public class ConnectorFormat
	{
		private readonly Shape shape;

		internal ConnectorFormat(Shape shape)
		{
			this.shape = shape;
		}

		public MsoConnectorType Type { get { return (MsoConnectorType)shape.Data.ConnectorType; } }

		public MsoTriState BeginConnected { get { return shape.Data.StartConnected ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoTriState EndConnected { get { return shape.Data.EndConnected ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public Shape BeginConnectedShape { get { return Connected(shape.Data.StartConnected, shape.Data.StartId); } }

		public Shape EndConnectedShape { get { return Connected(shape.Data.EndConnected, shape.Data.EndId); } }

		/// <summary>Office counts connection sites from 1; the file counts them from 0.</summary>
		public int BeginConnectionSite { get { return Site(shape.Data.StartConnected, shape.Data.StartSite); } }

		public int EndConnectionSite { get { return Site(shape.Data.EndConnected, shape.Data.EndSite); } }

		private Shape Connected(bool connected, uint id)
		{
			Shape other = connected ? shape.Find(id) : null;
			if (other == null) throw new COMException("The connector end is not connected to a shape.");
			return other;
		}

		private static int Site(bool connected, int site)
		{
			if (!connected) throw new COMException("The connector end is not connected to a shape.");
			return site + 1;
		}
	}

	public class FillFormat
	{
		private readonly DrawingShape shape;

		internal FillFormat(DrawingShape shape)
		{
			this.shape = shape;
		}

		public MsoTriState Visible { get { return shape.FillVisible ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoFillType Type { get { return (MsoFillType)shape.FillType; } }

		public ColorFormat ForeColor { get { return new ColorFormat(shape.FillRgb); } }

		public ColorFormat BackColor { get { return new ColorFormat(shape.FillBackRgb); } }

		public float Transparency { get { return (float)shape.FillTransparency; } }
	}

	public class LineFormat
	{
		private readonly DrawingShape shape;

		internal LineFormat(DrawingShape shape)
		{
			this.shape = shape;
		}

		public MsoTriState Visible { get { return shape.LineVisible ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public ColorFormat ForeColor { get { return new ColorFormat(shape.LineRgb); } }

		public float Weight { get { return (float)shape.LineWeight; } }

		public MsoLineDashStyle DashStyle { get { return (MsoLineDashStyle)MsoValues.DashStyle(shape.Dash); } }

		public MsoArrowheadStyle BeginArrowheadStyle { get { return (MsoArrowheadStyle)MsoValues.ArrowheadStyle(shape.HeadType); } }

		public MsoArrowheadWidth BeginArrowheadWidth { get { return (MsoArrowheadWidth)MsoValues.ArrowheadSize(shape.HeadWidth); } }

		public MsoArrowheadLength BeginArrowheadLength { get { return (MsoArrowheadLength)MsoValues.ArrowheadSize(shape.HeadLength); } }

		public MsoArrowheadStyle EndArrowheadStyle { get { return (MsoArrowheadStyle)MsoValues.ArrowheadStyle(shape.TailType); } }

		public MsoArrowheadWidth EndArrowheadWidth { get { return (MsoArrowheadWidth)MsoValues.ArrowheadSize(shape.TailWidth); } }

		public MsoArrowheadLength EndArrowheadLength { get { return (MsoArrowheadLength)MsoValues.ArrowheadSize(shape.TailLength); } }
	}

	public class ColorFormat
	{
		private readonly int rgb;

		internal ColorFormat(int rgb)
		{
			this.rgb = rgb;
		}

		/// <summary>The colour as Office numbers it (red + green * 256 + blue * 65536).</summary>
		public int RGB { get { return MsoValues.Bgr(rgb); } }
	}

	public class TextFrame
	{
		private readonly Presentation presentation;
		private readonly DrawingShape shape;

		internal TextFrame(Presentation presentation, DrawingShape shape)
		{
			this.presentation = presentation;
			this.shape = shape;
		}

		public MsoTriState HasText { get { return shape.Text.Length > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public TextRange TextRange { get { return new TextRange(presentation, shape); } }

		public MsoTextOrientation Orientation { get { return (MsoTextOrientation)MsoValues.TextOrientation(shape.Vertical); } }

		public float MarginTop { get { return (float)shape.InsetTop; } }

		public float MarginLeft { get { return (float)shape.InsetLeft; } }

		public float MarginBottom { get { return (float)shape.InsetBottom; } }

		public float MarginRight { get { return (float)shape.InsetRight; } }

		public MsoVerticalAnchor VerticalAnchor
		{
			get
			{
				switch (shape.Anchor)
				{
					case "ctr": return MsoVerticalAnchor.msoAnchorMiddle;
					case "b": return MsoVerticalAnchor.msoAnchorBottom;
					default: return MsoVerticalAnchor.msoAnchorTop;
				}
			}
		}
	}

	public class TextRange
	{
		private readonly Presentation presentation;
		private readonly DrawingShape shape;

		internal TextRange(Presentation presentation, DrawingShape shape)
		{
			this.presentation = presentation;
			this.shape = shape;
		}

		/// <summary>The text of the frame (paragraphs end in '\r'); setting replaces it.</summary>
		public string Text
		{
			get { return shape.Text; }
			set { shape.Text = value ?? ""; presentation.Model.Changes++; }
		}

		public Font Font { get { return new Font(shape); } }

		public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(shape); } }
	}

	/// <summary>
	/// Each property reads one value kept for the whole shape, so none of them gives
	/// msoTriStateMixed. PowerPoint returns that value when the runs of the range are formatted
	/// differently.
	/// </summary>
	public class Font
	{
		private readonly DrawingShape shape;

		internal Font(DrawingShape shape)
		{
			this.shape = shape;
		}

		public string Name { get { return shape.FontName; } }

		public float Size { get { return (float)shape.FontSize; } }

		public ColorFormat Color { get { return new ColorFormat(shape.FontRgb); } }

		public MsoTriState Bold { get { return shape.Bold ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoTriState Italic { get { return shape.Italic ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoTriState Underline { get { return shape.Underline != "none" ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }
	}

	public class ParagraphFormat
	{
		private readonly DrawingShape shape;

		internal ParagraphFormat(DrawingShape shape)
		{
			this.shape = shape;
		}

		public PpParagraphAlignment Alignment
		{
			get
			{
				// A single alignment is read for the whole frame, so ppAlignmentMixed never comes
				// back. PowerPoint returns it when the paragraphs of the range are aligned
				// differently.
				switch (shape.Align)
				{
					case "ctr": return PpParagraphAlignment.ppAlignCenter;
					case "r": return PpParagraphAlignment.ppAlignRight;
					case "just": return PpParagraphAlignment.ppAlignJustify;
					case "dist": return PpParagraphAlignment.ppAlignDistribute;
					default: return PpParagraphAlignment.ppAlignLeft;
				}
			}
		}
	}
}
