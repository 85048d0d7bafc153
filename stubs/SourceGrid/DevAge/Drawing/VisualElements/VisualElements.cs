// Replaces the visual elements of the DevAge drawing library (DevAge.Drawing.VisualElements): the
// element interface and base class that the grid's views and the add-in's node and button elements
// draw through, the linear gradient background, and the text and image elements of the cell views.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevAge.Drawing.VisualElements
{
	/// <summary>Something a view draws into a part of a cell.</summary>
	public interface IVisualElement : ICloneable
	{
		/// <summary>Where the view places the element; null fills the free area.</summary>
		AnchorArea AnchorArea { get; set; }

		void Draw(GraphicsCache graphics, RectangleF area);

		/// <summary>The size the element needs, its padding included.</summary>
		SizeF Measure(GraphicsCache graphics, SizeF maxSize);
	}

	/// <summary>
	/// Base of the elements: Draw hands the area without the padding to OnDraw, Measure adds the
	/// padding to OnMeasureContent.
	/// </summary>
	public abstract class VisualElementBase : IVisualElement
	{
		public AnchorArea AnchorArea { get; set; }

		public Padding Padding { get; set; }

		public virtual void Draw(GraphicsCache graphics, RectangleF area)
		{
			RectangleF content = Padding.GetContentRectangle(area);
			if (content.Width > 0 && content.Height > 0)
			{
				OnDraw(graphics, content);
			}
		}

		protected abstract void OnDraw(GraphicsCache graphics, RectangleF area);

		public virtual SizeF Measure(GraphicsCache graphics, SizeF maxSize)
		{
			SizeF content = OnMeasureContent(graphics, maxSize);
			return new SizeF(content.Width + Padding.Left + Padding.Right, content.Height + Padding.Top + Padding.Bottom);
		}

		protected virtual SizeF OnMeasureContent(GraphicsCache graphics, SizeF maxSize)
		{
			return SizeF.Empty;
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>A background that runs from the first colour to the second at the given angle.</summary>
	public class BackgroundLinearGradient : VisualElementBase
	{
		private readonly Color firstColor;
		private readonly Color secondColor;
		private readonly float angle;

		public BackgroundLinearGradient(Color firstColor, Color secondColor, float angle)
		{
			this.firstColor = firstColor;
			this.secondColor = secondColor;
			this.angle = angle;
		}

		protected override void OnDraw(GraphicsCache graphics, RectangleF area)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(area, firstColor, secondColor, angle))
			{
				graphics.Graphics.FillRectangle(brush, area);
			}
		}
	}

	/// <summary>A single line of text, cut with an ellipsis when it does not fit.</summary>
	internal class TextElement : VisualElementBase
	{
		public string Value;
		public Font Font;
		public Color ForeColor;
		public ContentAlignment Alignment;

		protected override void OnDraw(GraphicsCache graphics, RectangleF area)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return;
			}
			using (StringFormat format = CreateFormat())
			{
				graphics.Graphics.DrawString(Value, Font, graphics.GetBrush(ForeColor), area, format);
			}
		}

		protected override SizeF OnMeasureContent(GraphicsCache graphics, SizeF maxSize)
		{
			if (string.IsNullOrEmpty(Value))
			{
				return new SizeF(0, Font.Height);
			}
			using (StringFormat format = CreateFormat())
			{
				SizeF size = graphics.Graphics.MeasureString(Value, Font, new PointF(0, 0), format);
				return new SizeF((float)Math.Ceiling(size.Width), Math.Max(Font.Height, (float)Math.Ceiling(size.Height)));
			}
		}

		private StringFormat CreateFormat()
		{
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = Alignment == ContentAlignment.MiddleCenter ? StringAlignment.Center : StringAlignment.Near;
			format.Trimming = StringTrimming.EllipsisCharacter;
			return format;
		}
	}

	/// <summary>An image at its own size, placed in the area by the alignment.</summary>
	internal class ImageElement : VisualElementBase
	{
		public Image Value;
		public ContentAlignment Alignment;

		protected override void OnDraw(GraphicsCache graphics, RectangleF area)
		{
			if (Value == null)
			{
				return;
			}
			float x = Alignment == ContentAlignment.MiddleCenter ? area.X + (area.Width - Value.Width) / 2 : area.X;
			float y = area.Y + (area.Height - Value.Height) / 2;
			graphics.Graphics.DrawImage(Value, x, y, Value.Width, Value.Height);
		}

		protected override SizeF OnMeasureContent(GraphicsCache graphics, SizeF maxSize)
		{
			return Value == null ? SizeF.Empty : new SizeF(Value.Width, Value.Height);
		}
	}
}
