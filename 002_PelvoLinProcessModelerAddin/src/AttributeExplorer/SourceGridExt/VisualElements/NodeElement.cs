using System;
using System.Drawing;
using System.Windows.Forms;

using DevAge.Drawing;
using DevAge.Drawing.VisualElements;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements
{
	/// <summary>
	/// The glyph of a tree row: indented by its level, it shows whether the row is expanded,
	/// collapsed or has no children (the empty glyph). HitTest tells whether a mouse event lies on
	/// the glyph of a row that can be toggled.
	/// </summary>
	[Serializable]
	public class NodeElement : VisualElementBase, INode
	{
		/// <summary>
		/// Width of a level of indentation, and of the glyph.
		/// </summary>
		public const int LevelWidth = 16;

		private NodeState nodeState = NodeState.Empty;
		private int level;
		private Color imageBackColor = Color.Empty;

		public NodeState NodeState
		{
			get { return nodeState; }
			set { nodeState = value; }
		}

		public int Level
		{
			get { return level; }
			set { level = Math.Max(0, value); }
		}

		public Color ImageBackColor
		{
			get { return imageBackColor; }
			set { imageBackColor = value; }
		}

		/// <summary>
		/// The glyph of the state.
		/// </summary>
		protected virtual Image GetImage()
		{
			switch (nodeState)
			{
				case NodeState.Expanded:
					return Icons.NodeExpanded;
				case NodeState.Collapsed:
					return Icons.NodeCollapsed;
				default:
					return Icons.NodeEmpty;
			}
		}

		/// <summary>
		/// The glyph's square, after the indentation of the level.
		/// </summary>
		public RectangleF GetGlyphRectangle(RectangleF area)
		{
			float x = area.X + level * LevelWidth;
			float size = Math.Min(LevelWidth, area.Height);
			return new RectangleF(x, area.Y + (area.Height - size) / 2, size, size);
		}

		protected override void OnDraw(GraphicsCache graphics, RectangleF area)
		{
			RectangleF glyph = GetGlyphRectangle(area);
			if (!imageBackColor.IsEmpty)
			{
				graphics.Graphics.FillRectangle(graphics.GetBrush(imageBackColor), glyph);
			}
			Image image = GetImage();
			if (image != null)
			{
				float x = glyph.X + (glyph.Width - image.Width) / 2;
				float y = glyph.Y + (glyph.Height - image.Height) / 2;
				graphics.Graphics.DrawImage(image, x, y, image.Width, image.Height);
			}
		}

		protected override SizeF OnMeasureContent(GraphicsCache graphics, SizeF maxSize)
		{
			return new SizeF((level + 1) * LevelWidth, LevelWidth);
		}

		/// <summary>
		/// Whether the mouse is on the glyph of an expanded or collapsed row, the cell's content
		/// area given.
		/// </summary>
		public bool HitTest(RectangleF area, MouseEventArgs mouseEventArgs)
		{
			if (mouseEventArgs == null || nodeState == NodeState.Empty)
			{
				return false;
			}
			RectangleF content = Padding.GetContentRectangle(area);
			return GetGlyphRectangle(content).Contains(mouseEventArgs.X, mouseEventArgs.Y);
		}
	}
}
