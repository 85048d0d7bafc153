// Replaces the basic drawing types of the DevAge drawing library (DevAge.Drawing) that the grid's
// views and the add-in's visual elements use: content alignment, button styles, anchor areas,
// padding, border lines, rectangle borders and the graphics cache that every element draws through.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevAge.Drawing
{
	/// <summary>Where content sits in its area.</summary>
	public enum ContentAlignment
	{
		MiddleLeft,
		MiddleCenter
	}

	/// <summary>How a button is drawn: raised, pushed in, or following the mouse (ThreeState).</summary>
	public enum ButtonStyle
	{
		Normal,
		Pressed,
		ThreeState
	}

	/// <summary>
	/// Where an element of a view is placed: a stretched element fills the free area; otherwise it
	/// takes its measured size at the alignment, and a left-aligned element takes its strip away from
	/// the area of the elements after it.
	/// </summary>
	public class AnchorArea
	{
		private readonly ContentAlignment alignment;
		private readonly bool stretch;

		public AnchorArea(ContentAlignment alignment, bool stretch)
		{
			this.alignment = alignment;
			this.stretch = stretch;
		}

		public ContentAlignment Alignment
		{
			get { return alignment; }
		}

		public bool Stretch
		{
			get { return stretch; }
		}
	}

	/// <summary>Space kept free on each side inside an area.</summary>
	public struct Padding
	{
		private readonly int left, top, right, bottom;

		public Padding(int all)
		{
			left = top = right = bottom = all;
		}

		public int Left { get { return left; } }
		public int Top { get { return top; } }
		public int Right { get { return right; } }
		public int Bottom { get { return bottom; } }

		/// <summary>The area without the padding; never smaller than empty.</summary>
		public RectangleF GetContentRectangle(RectangleF area)
		{
			return new RectangleF(area.X + left, area.Y + top,
				Math.Max(0, area.Width - left - right), Math.Max(0, area.Height - top - bottom));
		}
	}

	/// <summary>One side of a border: its colour and width in pixels (0 draws nothing).</summary>
	public struct BorderLine
	{
		private readonly Color color;
		private readonly int width;

		public BorderLine(Color color, int width)
		{
			this.color = color;
			this.width = width;
		}

		public Color Color { get { return color; } }
		public int Width { get { return width; } }
	}

	/// <summary>A border with its own line on each side of a rectangle.</summary>
	public class RectangleBorder : ICloneable
	{
		public RectangleBorder()
		{
		}

		public RectangleBorder(BorderLine all)
		{
			Left = Top = Right = Bottom = all;
		}

		public BorderLine Left { get; set; }
		public BorderLine Top { get; set; }
		public BorderLine Right { get; set; }
		public BorderLine Bottom { get; set; }

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>The area inside the border lines.</summary>
		public RectangleF GetContentRectangle(RectangleF area)
		{
			return new RectangleF(area.X + Left.Width, area.Y + Top.Width,
				Math.Max(0, area.Width - Left.Width - Right.Width), Math.Max(0, area.Height - Top.Width - Bottom.Width));
		}

		/// <summary>Draws each line on the inner edge of its side of the area.</summary>
		public void Draw(GraphicsCache graphics, RectangleF area)
		{
			DrawLine(graphics, Left, area.X, area.Y, Left.Width, area.Height);
			DrawLine(graphics, Top, area.X, area.Y, area.Width, Top.Width);
			DrawLine(graphics, Right, area.Right - Right.Width, area.Y, Right.Width, area.Height);
			DrawLine(graphics, Bottom, area.X, area.Bottom - Bottom.Width, area.Width, Bottom.Width);
		}

		private static void DrawLine(GraphicsCache graphics, BorderLine line, float x, float y, float width, float height)
		{
			if (line.Width > 0 && line.Color.A > 0)
			{
				graphics.Graphics.FillRectangle(graphics.GetBrush(line.Color), x, y, width, height);
			}
		}
	}

	/// <summary>
	/// The graphics that elements draw on, with the area to draw and the solid brushes used so far
	/// (one per colour, kept until Dispose).
	/// </summary>
	public class GraphicsCache : IDisposable
	{
		private readonly Graphics graphics;
		private readonly Rectangle clipRectangle;
		private readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();

		public GraphicsCache(Graphics graphics, Rectangle clipRectangle)
		{
			this.graphics = graphics;
			this.clipRectangle = clipRectangle;
		}

		public Graphics Graphics
		{
			get { return graphics; }
		}

		public Rectangle ClipRectangle
		{
			get { return clipRectangle; }
		}

		public SolidBrush GetBrush(Color color)
		{
			SolidBrush brush;
			if (!brushes.TryGetValue(color, out brush))
			{
				brush = new SolidBrush(color);
				brushes.Add(color, brush);
			}
			return brush;
		}

		public void Dispose()
		{
			foreach (SolidBrush brush in brushes.Values)
			{
				brush.Dispose();
			}
			brushes.Clear();
		}
	}
}
