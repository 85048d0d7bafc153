// Replaces the cell views of the SourceGrid grid (SourceGrid.Cells.Views): a view draws a cell — its
// background, its visual elements (the value's text or image, and what derived views add) and its
// border — and measures it for AutoSizeCells. Button draws the cell as a raised button face.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace SourceGrid.Cells.Views
{
	public interface IView
	{
		void DrawCell(CellContext context, GraphicsCache graphics, RectangleF area);

		/// <summary>The size the cell needs to show its content.</summary>
		Size Measure(CellContext context, GraphicsCache graphics);
	}

	/// <summary>
	/// The plain view: background colour (or the Background element), the value as text (or image) at
	/// the alignment, and the border. Views are shared by many cells; PrepareView sets the elements up
	/// for the cell being drawn.
	/// </summary>
	public class Cell : IView, ICloneable
	{
		private static readonly RectangleBorder defaultBorder = CreateDefaultBorder();

		private readonly TextElement elementText = new TextElement();
		private readonly ImageElement elementImage = new ImageElement();
		private bool showImage;

		public Cell()
		{
			BackColor = Color.Empty;
			ForeColor = Color.Empty;
			Border = defaultBorder;
			TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
			ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
			Padding = new DevAge.Drawing.Padding(2);
		}

		public Cell(Cell source)
		{
			BackColor = source.BackColor;
			ForeColor = source.ForeColor;
			Font = source.Font;
			Border = source.Border;
			Background = source.Background;
			TextAlignment = source.TextAlignment;
			ImageAlignment = source.ImageAlignment;
			Padding = source.Padding;
		}

		/// <summary>Fill colour of the cell; Empty leaves the grid's background.</summary>
		public Color BackColor { get; set; }

		/// <summary>Colour of the text; Empty takes the grid's.</summary>
		public Color ForeColor { get; set; }

		/// <summary>Font of the text; null takes the grid's.</summary>
		public Font Font { get; set; }

		/// <summary>The border; by default a shared light gray line on the right and at the bottom.</summary>
		public RectangleBorder Border { get; set; }

		/// <summary>Drawn over the whole cell instead of BackColor when set.</summary>
		public IVisualElement Background { get; set; }

		public DevAge.Drawing.ContentAlignment TextAlignment { get; set; }

		/// <summary>Where a value that is an image is drawn.</summary>
		public DevAge.Drawing.ContentAlignment ImageAlignment { get; set; }

		/// <summary>Space between the border and the elements.</summary>
		public DevAge.Drawing.Padding Padding { get; set; }

		/// <summary>Sets the value's element up for the cell of the context.</summary>
		protected virtual void PrepareView(CellContext context)
		{
			Image image = context.Value as Image;
			showImage = image != null;
			if (showImage)
			{
				elementImage.Value = image;
				elementImage.Alignment = ImageAlignment;
			}
			else
			{
				elementText.Value = context.DisplayText;
				elementText.Font = Font ?? context.Grid.Font;
				elementText.ForeColor = ForeColor.IsEmpty ? context.Grid.ForeColor : ForeColor;
				elementText.Alignment = TextAlignment;
			}
		}

		/// <summary>The elements in drawing order; an element that is drawn earlier takes its place first.</summary>
		protected virtual IEnumerable<IVisualElement> GetElements()
		{
			if (showImage)
			{
				yield return elementImage;
			}
			else
			{
				yield return elementText;
			}
		}

		public void DrawCell(CellContext context, GraphicsCache graphics, RectangleF area)
		{
			PrepareView(context);
			if (Background != null)
			{
				Background.Draw(graphics, area);
			}
			else
			{
				DrawBackground(graphics, area);
			}

			RectangleF free = Padding.GetContentRectangle(Border.GetContentRectangle(area));
			foreach (IVisualElement element in GetElements())
			{
				AnchorArea anchor = element.AnchorArea;
				if (anchor == null || anchor.Stretch)
				{
					element.Draw(graphics, free);
					continue;
				}
				SizeF size = element.Measure(graphics, free.Size);
				float width = Math.Min(size.Width, free.Width);
				if (anchor.Alignment == DevAge.Drawing.ContentAlignment.MiddleLeft)
				{
					element.Draw(graphics, new RectangleF(free.X, free.Y, width, free.Height));
					free = new RectangleF(free.X + width, free.Y, free.Width - width, free.Height);
				}
				else
				{
					element.Draw(graphics, new RectangleF(free.X + (free.Width - width) / 2, free.Y, width, free.Height));
				}
			}
			Border.Draw(graphics, area);
		}

		/// <summary>Fills the cell with BackColor (nothing when Empty).</summary>
		internal virtual void DrawBackground(GraphicsCache graphics, RectangleF area)
		{
			if (!BackColor.IsEmpty)
			{
				graphics.Graphics.FillRectangle(graphics.GetBrush(BackColor), area);
			}
		}

		/// <summary>Left-aligned elements side by side, the others over them, plus padding and border.</summary>
		public Size Measure(CellContext context, GraphicsCache graphics)
		{
			PrepareView(context);
			float left = 0, rest = 0, height = 0;
			SizeF max = new SizeF(float.MaxValue, float.MaxValue);
			foreach (IVisualElement element in GetElements())
			{
				SizeF size = element.Measure(graphics, max);
				height = Math.Max(height, size.Height);
				if (element.AnchorArea != null && !element.AnchorArea.Stretch
					&& element.AnchorArea.Alignment == DevAge.Drawing.ContentAlignment.MiddleLeft)
				{
					left += size.Width;
				}
				else
				{
					rest = Math.Max(rest, size.Width);
				}
			}
			return new Size(
				(int)Math.Ceiling(left + rest) + Padding.Left + Padding.Right + Border.Left.Width + Border.Right.Width,
				(int)Math.Ceiling(height) + Padding.Top + Padding.Bottom + Border.Top.Width + Border.Bottom.Width);
		}

		public virtual object Clone()
		{
			return new Cell(this);
		}

		private static RectangleBorder CreateDefaultBorder()
		{
			RectangleBorder border = new RectangleBorder();
			border.Right = new BorderLine(Color.LightGray, 1);
			border.Bottom = new BorderLine(Color.LightGray, 1);
			return border;
		}
	}

	/// <summary>A view that draws the cell as a raised button face, its text centred.</summary>
	public class Button : Cell
	{
		public Button()
		{
			TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
		}

		public Button(Button source) : base(source)
		{
		}

		internal override void DrawBackground(GraphicsCache graphics, RectangleF area)
		{
			Color face = BackColor.IsEmpty ? SystemColors.Control : BackColor;
			graphics.Graphics.FillRectangle(graphics.GetBrush(face), area);
			ControlPaint.DrawBorder3D(graphics.Graphics, Rectangle.Round(area), Border3DStyle.RaisedInner);
		}

		public override object Clone()
		{
			return new Button(this);
		}
	}
}
