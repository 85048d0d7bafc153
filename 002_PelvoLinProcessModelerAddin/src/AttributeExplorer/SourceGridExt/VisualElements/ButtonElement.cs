using System;
using System.Drawing;
using System.Windows.Forms;

using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements
{
	/// <summary>
	/// A small button drawn inside a cell: docked left, right, centred or filling the cell, at
	/// most Size large, with its image centred and a border in the Border colour. HitTest tells
	/// whether a mouse event lies on it.
	/// </summary>
	[Serializable]
	public class ButtonElement : VisualElementBase
	{
		private bool visible = true;
		private ButtonStyle style = ButtonStyle.ThreeState;
		private Image image;
		private ButtonDock dock = ButtonDock.Fill;
		private Size size = new Size(int.MaxValue, int.MaxValue);
		private Color border = SystemColors.Control;
		private Color background = Color.Empty;

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public ButtonStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		public Image Image
		{
			get { return image; }
			set { image = value; }
		}

		public ButtonDock Dock
		{
			get { return dock; }
			set { dock = value; }
		}

		public Size Size
		{
			get { return size; }
			set { size = value; }
		}

		public Color Border
		{
			get { return border; }
			set { border = value; }
		}

		/// <summary>
		/// The colour of the button's face; Empty leaves the cell's background.
		/// </summary>
		public Color Background
		{
			get { return background; }
			set { background = value; }
		}

		/// <summary>
		/// The button's rectangle in the area: Size limits it, Dock places it (vertically it is
		/// centred).
		/// </summary>
		public RectangleF GetButtonRectangle(RectangleF area)
		{
			float width = Math.Min(size.Width, area.Width);
			float height = Math.Min(size.Height, area.Height);
			float y = area.Y + (area.Height - height) / 2;
			switch (dock)
			{
				case ButtonDock.Left:
					return new RectangleF(area.X, y, width, height);
				case ButtonDock.Right:
					return new RectangleF(area.Right - width, y, width, height);
				case ButtonDock.Center:
					return new RectangleF(area.X + (area.Width - width) / 2, y, width, height);
				default:
					return new RectangleF(area.X, area.Y, area.Width, area.Height);
			}
		}

		protected override void OnDraw(GraphicsCache graphics, RectangleF area)
		{
			if (!visible)
			{
				return;
			}

			Rectangle button = Rectangle.Round(GetButtonRectangle(area));
			if (button.Width <= 0 || button.Height <= 0)
			{
				return;
			}

			if (!background.IsEmpty)
			{
				graphics.Graphics.FillRectangle(graphics.GetBrush(background), button);
			}
			if (style == ButtonStyle.Pressed)
			{
				ControlPaint.DrawBorder3D(graphics.Graphics, button, Border3DStyle.SunkenInner);
			}
			if (image != null)
			{
				int x = button.X + (button.Width - image.Width) / 2;
				int y = button.Y + (button.Height - image.Height) / 2;
				graphics.Graphics.DrawImage(image, x, y, image.Width, image.Height);
			}
			using (Pen pen = new Pen(border))
			{
				graphics.Graphics.DrawRectangle(pen, button.X, button.Y, button.Width - 1, button.Height - 1);
			}
		}

		protected override SizeF OnMeasureContent(GraphicsCache graphics, SizeF maxSize)
		{
			if (!visible || image == null)
			{
				return SizeF.Empty;
			}
			return new SizeF(Math.Min(size.Width, image.Width + 2), Math.Min(size.Height, image.Height + 2));
		}

		/// <summary>
		/// Whether the mouse is on the (visible) button, the cell's content area given.
		/// </summary>
		public bool HitTest(RectangleF area, MouseEventArgs mouseEventArgs)
		{
			if (!visible || mouseEventArgs == null)
			{
				return false;
			}
			return GetButtonRectangle(Padding.GetContentRectangle(area)).Contains(mouseEventArgs.X, mouseEventArgs.Y);
		}
	}
}
