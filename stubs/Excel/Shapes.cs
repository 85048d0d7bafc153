// Stand-in for Excel's drawing objects on a worksheet (Microsoft.Office.Interop.Excel: Shapes, Shape,
// ShapeRange, GroupShapes, TextFrame, Characters, FillFormat, LineFormat, ColorFormat, ConnectorFormat):
// the shapes, text boxes, lines, connectors and groups of the sheet's drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using StandIn.Drawing;

namespace Interop.Excel
{
	/// <summary>
	/// Only Count, Item and enumeration are offered here, while Excel's Shapes collection also adds
	/// shapes (AddShape, AddTextbox, AddLine, AddConnector and others), which this stub cannot do.
	/// </summary>
	public class Shapes : IEnumerable
	{
		private readonly Worksheet sheet;
		private readonly List<DrawingShape> shapes;

		internal Shapes(Worksheet sheet, List<DrawingShape> shapes)
		{
			this.sheet = sheet;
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
				return new Shape(sheet, byName, shapes);
			}
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > shapes.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, shapes[i - 1], shapes);
		}

		public IEnumerator GetEnumerator()
		{
			List<Shape> list = new List<Shape>();
			foreach (DrawingShape s in shapes) list.Add(new Shape(sheet, s, shapes));
			return list.GetEnumerator();
		}
	}

	public class ShapeRange
	{
		private readonly Worksheet sheet;
		private readonly List<DrawingShape> shapes;
		private readonly List<DrawingShape> owner;

		internal ShapeRange(Worksheet sheet, List<DrawingShape> shapes, List<DrawingShape> owner)
		{
			this.sheet = sheet;
			this.shapes = shapes;
			this.owner = owner;
		}

		public int Count { get { return shapes.Count; } }

		public Shape Item(object Index)
		{
			// Only a number is accepted here, while Excel's ShapeRange.Item also takes a shape
			// name; this stub passes a name to Convert.ToInt32, which fails on it.
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > shapes.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, shapes[i - 1], owner);
		}
	}

	public class GroupShapes
	{
		private readonly Worksheet sheet;
		private readonly DrawingShape group;

		internal GroupShapes(Worksheet sheet, DrawingShape group)
		{
			this.sheet = sheet;
			this.group = group;
		}

		public int Count { get { return group.Children.Count; } }

		public Shape Item(object Index)
		{
			// As with ShapeRange, this takes only a number, while Excel's GroupShapes.Item also
			// accepts the name of a member shape.
			int i = Convert.ToInt32(Index);
			if (i < 1 || i > group.Children.Count) throw new COMException("The index into the specified collection is out of bounds.");
			return new Shape(sheet, group.Children[i - 1], group.Children);
		}
	}

	public class Shape
	{
		private readonly Worksheet sheet;
		internal readonly DrawingShape Data;
		private readonly List<DrawingShape> owner;

		internal Shape(Worksheet sheet, DrawingShape data, List<DrawingShape> owner)
		{
			this.sheet = sheet;
			Data = data;
			this.owner = owner;
		}

		public string Name
		{
			get { return Data.Name; }
			set { Data.Name = value; sheet.Book.Model.Changes++; }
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
		/// Left, Top, Width, Height and Rotation are read-only in this stub, unlike Excel, where
		/// setting them moves, resizes or turns the shape.
		/// </summary>
		public float Left { get { return (float)Data.X; } }

		public float Top { get { return (float)Data.Y; } }

		public float Width { get { return (float)Data.Width; } }

		public float Height { get { return (float)Data.Height; } }

		public float Rotation { get { return (float)Data.Rotation; } }

		public MsoTriState HorizontalFlip { get { return Data.FlipH ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		public MsoTriState VerticalFlip { get { return Data.FlipV ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }

		/// <summary>Position of the shape in the drawing order of its sheet (1 is at the back).</summary>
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
				return new GroupShapes(sheet, Data);
			}
		}

		/// <summary>Dissolves the group: its members take its place on the sheet.</summary>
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
			sheet.Book.Model.Changes++;
			return new ShapeRange(sheet, members, owner);
		}

		/// <summary>Puts a picture of the shape on the clipboard.</summary>
		public void Copy()
		{
			// Excel's Shape.Copy puts the shape itself on the clipboard, so it pastes back as a
			// shape; this stub copies only a picture, as Excel's CopyPicture would.
			DrawingClipboard.CopyPicture(Data);
		}

		internal Shape Find(uint id)
		{
			DrawingShape found = FindIn(sheet.Model.Shapes, id);
			return found == null ? null : new Shape(sheet, found, OwnerOf(sheet.Model.Shapes, found) ?? sheet.Model.Shapes);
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

	/// <summary>
	/// All properties here are read-only, unlike Excel's FillFormat, whose visibility, colours and
	/// transparency can also be set.
	/// </summary>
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

	/// <summary>
	/// Read-only throughout, unlike Excel's LineFormat, where visibility, colour, weight, dash
	/// style and arrowheads can also be set.
	/// </summary>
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

	/// <summary>
	/// RGB can only be read here, while Excel's ColorFormat.RGB can also be assigned to change the
	/// colour.
	/// </summary>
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
		private readonly Worksheet sheet;
		private readonly DrawingShape shape;

		internal TextFrame(Worksheet sheet, DrawingShape shape)
		{
			this.sheet = sheet;
			this.shape = shape;
		}

		/// <summary>Length characters of the text from Start (one-based); all of it when both are missing.</summary>
		public Characters Characters(object Start, object Length)
		{
			int start = Application.IsMissing(Start) ? 1 : Convert.ToInt32(Start);
			int length = Application.IsMissing(Length) ? int.MaxValue : Convert.ToInt32(Length);
			return new Characters(sheet, shape, Math.Max(1, start), length);
		}

		public MsoTextOrientation Orientation { get { return (MsoTextOrientation)MsoValues.TextOrientation(shape.Vertical); } }

		/// <summary>
		/// The margins and both alignments are read-only in this stub, unlike Excel's TextFrame,
		/// where each of them can be set.
		/// </summary>
		public float MarginTop { get { return (float)shape.InsetTop; } }

		public float MarginLeft { get { return (float)shape.InsetLeft; } }

		public float MarginBottom { get { return (float)shape.InsetBottom; } }

		public float MarginRight { get { return (float)shape.InsetRight; } }

		public XlHAlign HorizontalAlignment
		{
			get
			{
				switch (shape.Align)
				{
					case "ctr": return XlHAlign.xlHAlignCenter;
					case "r": return XlHAlign.xlHAlignRight;
					case "just": return XlHAlign.xlHAlignJustify;
					case "dist": return XlHAlign.xlHAlignDistributed;
					default: return XlHAlign.xlHAlignLeft;
				}
			}
		}

		public XlVAlign VerticalAlignment
		{
			get
			{
				switch (shape.Anchor)
				{
					case "ctr": return XlVAlign.xlVAlignCenter;
					case "b": return XlVAlign.xlVAlignBottom;
					case "just": return XlVAlign.xlVAlignJustify;
					case "dist": return XlVAlign.xlVAlignDistributed;
					default: return XlVAlign.xlVAlignTop;
				}
			}
		}
	}

	public class Characters
	{
		private readonly Worksheet sheet;
		private readonly DrawingShape shape;
		private readonly int start;
		private readonly int length;

		internal Characters(Worksheet sheet, DrawingShape shape, int start, int length)
		{
			this.sheet = sheet;
			this.shape = shape;
			this.start = start;
			this.length = length;
		}

		private int From { get { return Math.Min(start - 1, shape.Text.Length); } }

		private int To { get { return (int)Math.Min((long)From + length, shape.Text.Length); } }

		public int Count { get { return To - From; } }

		/// <summary>The characters; setting replaces them in the shape's text.</summary>
		public string Text
		{
			get { return shape.Text.Substring(From, To - From); }
			set
			{
				shape.Text = shape.Text.Substring(0, From) + (value ?? "") + shape.Text.Substring(To);
				sheet.Book.Model.Changes++;
			}
		}

		public Font Font
		{
			get
			{
				FontData data = new FontData
				{
					Bold = shape.Bold,
					Italic = shape.Italic,
					Name = shape.FontName,
					Size = shape.FontSize,
					Color = MsoValues.Bgr(shape.FontRgb),
					Underline = shape.Underline == "sng" ? XlUnderlineStyle.xlUnderlineStyleSingle
						: shape.Underline == "dbl" ? XlUnderlineStyle.xlUnderlineStyleDouble : XlUnderlineStyle.xlUnderlineStyleNone
				};
				return new Font(data, () =>
				{
					shape.Bold = data.Bold;
					shape.Italic = data.Italic;
					shape.FontName = data.Name;
					shape.FontSize = data.Size;
					shape.FontRgb = MsoValues.Bgr(data.Color);
					shape.Underline = data.Underline == XlUnderlineStyle.xlUnderlineStyleSingle ? "sng" : data.Underline == XlUnderlineStyle.xlUnderlineStyleDouble ? "dbl" : "none";
					sheet.Book.Model.Changes++;
				});
			}
		}
	}
}
