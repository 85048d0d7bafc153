// Replaces the GlacialComponents list control (GlacialComponents.Controls.GlacialList with GLColumn,
// GLItem, GLSubItem, their collections and the option enumerations): a WinForms list with column
// headers whose items show one text or one embedded control (such as a progress bar) per column;
// items are selected by click, columns resized by dragging the header edge and sorted by a header
// click.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GlacialComponents.Controls
{
	/// <summary>How the header is drawn: raised buttons, or flat in SuperFlatHeaderColor.</summary>
	public enum GLControlStyles
	{
		Normal,
		SuperFlat
	}

	public enum GLGridLines
	{
		gridNone,
		gridHorizontal,
		gridVertical,
		gridBoth
	}

	public enum GLGridLineStyles
	{
		gridSolid,
		gridDashed
	}

	/// <summary>Grid lines over the whole list (gridNormal) or only where items are (gridOnExists).</summary>
	public enum GLGridTypes
	{
		gridNormal,
		gridOnExists
	}

	/// <summary>How a header click sorts the items: not at all, or by a stable insertion sort of the column's texts.</summary>
	public enum SortTypes
	{
		/// <summary>
		/// The GlacialComponents control also offers quick and merge sorts; this stub knows only
		/// these two values.
		/// </summary>
		None,
		InsertionSort
	}

	/// <summary>A column: its header text and width.</summary>
	public class GLColumn
	{
		private readonly GlacialList list;
		private string text;
		private int width;

		internal GLColumn(GlacialList list, string text, int width)
		{
			this.list = list;
			this.text = text;
			this.width = width;
		}

		/// <summary>
		/// Text and Width are internal here, while the GlacialComponents GLColumn makes them
		/// public, so code outside this assembly can neither read nor change them.
		/// </summary>
		internal string Text
		{
			get { return text; }
		}

		internal int Width
		{
			get { return width; }
			set { width = Math.Max(4, value); list.ContentChanged(); }
		}
	}

	public class GLColumnCollection : IEnumerable
	{
		private readonly GlacialList list;
		private readonly List<GLColumn> columns = new List<GLColumn>();

		internal GLColumnCollection(GlacialList list)
		{
			this.list = list;
		}

		/// <summary>
		/// Count and the indexer are internal in this stub, while the GlacialComponents column
		/// collection exposes them publicly.
		/// </summary>
		internal int Count
		{
			get { return columns.Count; }
		}

		internal GLColumn this[int index]
		{
			get { return columns[index]; }
		}

		public GLColumn Add(string text, int width)
		{
			GLColumn column = new GLColumn(list, text, width);
			columns.Add(column);
			list.ContentChanged();
			return column;
		}

		public IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}
	}

	/// <summary>What an item shows in one column: a text, or a control placed over the cell.</summary>
	public class GLSubItem
	{
		private readonly GLItem item;
		private string text = string.Empty;
		private Control control;

		internal GLSubItem(GLItem item)
		{
			this.item = item;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? string.Empty;
				item.Changed();
			}
		}

		/// <summary>A control shown in the cell instead of the text; the list owns it while set.</summary>
		public Control Control
		{
			get { return control; }
			set
			{
				Control old = control;
				control = value;
				item.ControlChanged(old, value);
			}
		}
	}

	/// <summary>The sub-items of an item; an index past the end adds sub-items up to it.</summary>
	public class GLSubItemCollection : IEnumerable
	{
		private readonly GLItem item;
		private readonly List<GLSubItem> subItems = new List<GLSubItem>();

		internal GLSubItemCollection(GLItem item)
		{
			this.item = item;
		}

		public GLSubItem this[int index]
		{
			get
			{
				while (subItems.Count <= index)
				{
					subItems.Add(new GLSubItem(item));
				}
				return subItems[index];
			}
		}

		internal GLSubItem Find(int index)
		{
			return index < subItems.Count ? subItems[index] : null;
		}

		public IEnumerator GetEnumerator()
		{
			return subItems.GetEnumerator();
		}
	}

	/// <summary>A row of the list; its first sub-item is the item's text.</summary>
	public class GLItem
	{
		private readonly GlacialList list;
		private readonly GLSubItemCollection subItems;

		internal GLItem(GlacialList list)
		{
			this.list = list;
			subItems = new GLSubItemCollection(this);
		}

		public GLSubItemCollection SubItems
		{
			get { return subItems; }
		}

		/// <summary>
		/// Unlike the GlacialComponents GLItem, whose Text is public and readable, this stub offers
		/// only an internal setter that writes the first sub-item.
		/// </summary>
		internal string Text
		{
			set { subItems[0].Text = value; }
		}

		public object Tag { get; set; }

		/// <summary>
		/// Selected is internal here, while the GlacialComponents GLItem lets callers read and set
		/// it publicly.
		/// </summary>
		internal bool Selected { get; set; }

		internal bool InList { get; set; }

		internal void Changed()
		{
			if (InList)
			{
				list.Invalidate();
			}
		}

		internal void ControlChanged(Control old, Control control)
		{
			if (InList)
			{
				list.ReplaceEmbedded(old, control);
			}
		}
	}

	public class GLItemCollection : IEnumerable
	{
		private readonly GlacialList list;
		private readonly List<GLItem> items = new List<GLItem>();

		internal GLItemCollection(GlacialList list)
		{
			this.list = list;
		}

		/// <summary>
		/// Count and the indexer are internal in this stub, unlike the GlacialComponents item
		/// collection, where both are public.
		/// </summary>
		internal int Count
		{
			get { return items.Count; }
		}

		internal GLItem this[int index]
		{
			get { return items[index]; }
		}

		/// <summary>Adds an item with the text in its first column.</summary>
		public GLItem Add(string text)
		{
			GLItem item = new GLItem(list);
			item.Text = text;
			item.InList = true;
			items.Add(item);
			list.ContentChanged();
			return item;
		}

		/// <summary>Removes every item, with the controls embedded in them.</summary>
		public void Clear()
		{
			foreach (GLItem item in items)
			{
				item.InList = false;
				foreach (GLSubItem subItem in item.SubItems)
				{
					list.ReplaceEmbedded(subItem.Control, null);
				}
			}
			items.Clear();
			list.ContentChanged();
		}

		internal List<GLItem> List
		{
			get { return items; }
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class GlacialList : Control
	{
		private const int ResizeMargin = 4;

		private readonly GLColumnCollection columns;
		private readonly GLItemCollection items;
		private readonly VScrollBar vScrollBar = new VScrollBar();
		private int itemHeight = 17;
		private int headerHeight = 22;
		private int focusedIndex = -1;
		private int hotItem = -1;
		private int hotColumn = -1;
		private int resizingColumn = -1;
		private int resizeStartX, resizeStartWidth;
		private int sortColumn = -1;
		private bool sortDescending;

		public GlacialList()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			columns = new GLColumnCollection(this);
			items = new GLItemCollection(this);
			BackColor = SystemColors.Window;
			GridColor = Color.LightGray;
			SelectionColor = SystemColors.Highlight;
			SelectedTextColor = SystemColors.HighlightText;
			HotTrackingColor = Color.LightGray;
			SuperFlatHeaderColor = Color.White;
			AlternateBackground = Color.DarkGreen;
			HeaderVisible = true;
			Selectable = true;
			AllowColumnResize = true;
			vScrollBar.Visible = false;
			vScrollBar.ValueChanged += new EventHandler(ScrollValueChanged);
			Controls.Add(vScrollBar);
		}

		public GLColumnCollection Columns
		{
			get { return columns; }
		}

		public GLItemCollection Items
		{
			get { return items; }
		}

		#region Options

		public bool AllowColumnResize { get; set; }
		public bool AllowMultiselect { get; set; }
		/// <summary>Background of every second item when AlternatingColors is set.</summary>
		public Color AlternateBackground { get; set; }
		public bool AlternatingColors { get; set; }
		/// <summary>Whether the item height grows to fit the font.</summary>
		public bool AutoHeight { get; set; }
		/// <summary>Whether a BackgroundImage is stretched over the list instead of tiled.</summary>
		public bool BackgroundStretchToFit { get; set; }
		public GLControlStyles ControlStyle { get; set; }
		/// <summary>Whether the selection colour covers the whole item or its first column only.</summary>
		public bool FullRowSelect { get; set; }
		public Color GridColor { get; set; }
		public GLGridLines GridLines { get; set; }
		public GLGridLineStyles GridLineStyle { get; set; }
		public GLGridTypes GridTypes { get; set; }
		public bool HeaderVisible { get; set; }
		public bool HeaderWordWrap { get; set; }
		/// <summary>Whether the header under the mouse is drawn in HotTrackingColor.</summary>
		public bool HotColumnTracking { get; set; }
		/// <summary>Whether the item under the mouse is drawn in HotTrackingColor.</summary>
		public bool HotItemTracking { get; set; }
		public Color HotTrackingColor { get; set; }
		/// <summary>Kept for the designer (the list raises no hover events).</summary>
		public bool HoverEvents { get; set; }
		/// <summary>Kept for the designer (the list raises no hover events).</summary>
		public int HoverTime { get; set; }
		/// <summary>Kept for the designer (items show no images).</summary>
		public ImageList ImageList { get; set; }
		public bool ItemWordWrap { get; set; }
		/// <summary>Whether a click selects items.</summary>
		public bool Selectable { get; set; }
		public Color SelectedTextColor { get; set; }
		public Color SelectionColor { get; set; }
		public bool ShowBorder { get; set; }
		/// <summary>Whether the focused item gets a dotted frame.</summary>
		public bool ShowFocusRect { get; set; }
		public SortTypes SortType { get; set; }
		/// <summary>Header colour of the SuperFlat style.</summary>
		public Color SuperFlatHeaderColor { get; set; }

		public int HeaderHeight
		{
			get { return headerHeight; }
			set { headerHeight = value; ContentChanged(); }
		}

		public int ItemHeight
		{
			get { return itemHeight; }
			set { itemHeight = value; ContentChanged(); }
		}

		#endregion

		#region Geometry

		private int RowHeight
		{
			get { return AutoHeight ? Math.Max(itemHeight, Font.Height + 4) : itemHeight; }
		}

		private int HeaderBottom
		{
			get { return (ShowBorder ? 1 : 0) + (HeaderVisible ? headerHeight : 0); }
		}

		private int ScrollY
		{
			get { return vScrollBar.Visible ? vScrollBar.Value : 0; }
		}

		private int ContentWidth
		{
			get { return ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0) - (ShowBorder ? 1 : 0); }
		}

		private int ColumnLeft(int index)
		{
			int left = ShowBorder ? 1 : 0;
			for (int i = 0; i < index; i++)
			{
				left += columns[i].Width;
			}
			return left;
		}

		private Rectangle ItemBounds(int index)
		{
			return new Rectangle(ShowBorder ? 1 : 0, HeaderBottom + index * RowHeight - ScrollY, ColumnLeft(columns.Count), RowHeight);
		}

		private Rectangle CellBounds(int index, int column)
		{
			Rectangle row = ItemBounds(index);
			return new Rectangle(ColumnLeft(column), row.Y, columns[column].Width, row.Height);
		}

		private int ItemAt(int y)
		{
			if (y < HeaderBottom)
			{
				return -1;
			}
			int index = (y - HeaderBottom + ScrollY) / RowHeight;
			return index < items.Count ? index : -1;
		}

		private int ColumnAt(int x)
		{
			for (int c = 0; c < columns.Count; c++)
			{
				if (x >= ColumnLeft(c) && x < ColumnLeft(c + 1))
				{
					return c;
				}
			}
			return -1;
		}

		/// <summary>The column whose right header edge is at x (for resizing), or -1.</summary>
		private int ColumnEdgeAt(int x)
		{
			for (int c = 0; c < columns.Count; c++)
			{
				if (Math.Abs(ColumnLeft(c + 1) - x) <= ResizeMargin)
				{
					return c;
				}
			}
			return -1;
		}

		internal void ContentChanged()
		{
			int shown = Math.Max(0, ClientSize.Height - HeaderBottom - (ShowBorder ? 1 : 0));
			int total = items.Count * RowHeight;
			bool visible = total > shown;
			if (visible)
			{
				vScrollBar.Maximum = Math.Max(0, total - 1);
				vScrollBar.LargeChange = Math.Max(1, shown);
				vScrollBar.SmallChange = RowHeight;
				vScrollBar.Value = Math.Min(vScrollBar.Value, Math.Max(0, total - shown));
			}
			else
			{
				vScrollBar.Value = 0;
			}
			vScrollBar.SetBounds(ClientSize.Width - vScrollBar.Width - (ShowBorder ? 1 : 0), HeaderBottom,
				vScrollBar.Width, shown);
			vScrollBar.Visible = visible;
			LayoutEmbedded();
			Invalidate();
		}

		private void ScrollValueChanged(object sender, EventArgs e)
		{
			LayoutEmbedded();
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ContentChanged();
		}

		#endregion

		#region Embedded controls

		internal void ReplaceEmbedded(Control old, Control control)
		{
			if (old != null && old.Parent == this)
			{
				Controls.Remove(old);
			}
			if (control != null)
			{
				Controls.Add(control);
			}
			LayoutEmbedded();
		}

		/// <summary>Places each embedded control over its cell; controls of items scrolled away are hidden.</summary>
		private void LayoutEmbedded()
		{
			for (int i = 0; i < items.Count; i++)
			{
				for (int c = 0; c < columns.Count; c++)
				{
					GLSubItem subItem = items[i].SubItems.Find(c);
					if (subItem == null || subItem.Control == null)
					{
						continue;
					}
					Rectangle bounds = CellBounds(i, c);
					bounds.Inflate(-1, -1);
					subItem.Control.Bounds = bounds;
					subItem.Control.Visible = bounds.Top >= HeaderBottom && bounds.Bottom <= ClientSize.Height;
				}
			}
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			if (BackgroundImage != null)
			{
				if (BackgroundStretchToFit)
				{
					g.DrawImage(BackgroundImage, ClientRectangle);
				}
				else
				{
					using (TextureBrush brush = new TextureBrush(BackgroundImage))
					{
						g.FillRectangle(brush, ClientRectangle);
					}
				}
			}
			int contentWidth = ContentWidth;
			g.SetClip(new Rectangle(0, HeaderBottom, contentWidth, ClientSize.Height - HeaderBottom));
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle row = ItemBounds(i);
				if (row.Bottom < HeaderBottom || row.Top > ClientSize.Height)
				{
					continue;
				}
				PaintItem(g, i, row);
			}
			PaintGridLines(g, contentWidth);
			g.ResetClip();
			if (HeaderVisible)
			{
				PaintHeader(g);
			}
			if (ShowBorder)
			{
				ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			}
		}

		private void PaintItem(Graphics g, int index, Rectangle row)
		{
			GLItem item = items[index];
			Color back = Color.Empty;
			if (HotItemTracking && index == hotItem)
			{
				back = HotTrackingColor;
			}
			else if (AlternatingColors && index % 2 == 1)
			{
				back = AlternateBackground;
			}
			if (!back.IsEmpty)
			{
				using (SolidBrush brush = new SolidBrush(back))
				{
					g.FillRectangle(brush, row);
				}
			}
			for (int c = 0; c < columns.Count; c++)
			{
				Rectangle cell = CellBounds(index, c);
				bool selected = item.Selected && (FullRowSelect || c == 0);
				if (selected)
				{
					using (SolidBrush brush = new SolidBrush(SelectionColor))
					{
						g.FillRectangle(brush, cell);
					}
				}
				GLSubItem subItem = item.SubItems.Find(c);
				if (subItem != null && subItem.Control == null && subItem.Text.Length > 0)
				{
					DrawText(g, subItem.Text, cell, selected ? SelectedTextColor : ForeColor, ItemWordWrap);
				}
			}
			if (ShowFocusRect && index == focusedIndex && Focused)
			{
				ControlPaint.DrawFocusRectangle(g, row);
			}
		}

		private void PaintGridLines(Graphics g, int contentWidth)
		{
			if (GridLines == GLGridLines.gridNone)
			{
				return;
			}
			using (Pen pen = new Pen(GridColor))
			{
				if (GridLineStyle == GLGridLineStyles.gridDashed)
				{
					pen.DashStyle = DashStyle.Dash;
				}
				int bottom = GridTypes == GLGridTypes.gridOnExists
					? Math.Min(ClientSize.Height, ItemBounds(items.Count).Top) : ClientSize.Height;
				if (GridLines == GLGridLines.gridHorizontal || GridLines == GLGridLines.gridBoth)
				{
					int rows = GridTypes == GLGridTypes.gridOnExists ? items.Count : int.MaxValue;
					for (int i = 0; i < rows; i++)
					{
						int y = ItemBounds(i).Bottom - 1;
						if (y > ClientSize.Height)
						{
							break;
						}
						g.DrawLine(pen, 0, y, Math.Min(contentWidth, ColumnLeft(columns.Count)), y);
					}
				}
				if (GridLines == GLGridLines.gridVertical || GridLines == GLGridLines.gridBoth)
				{
					for (int c = 1; c <= columns.Count; c++)
					{
						int x = ColumnLeft(c) - 1;
						g.DrawLine(pen, x, HeaderBottom, x, bottom);
					}
				}
			}
		}

		private void PaintHeader(Graphics g)
		{
			int top = ShowBorder ? 1 : 0;
			Rectangle header = new Rectangle(0, top, ClientSize.Width, headerHeight);
			using (SolidBrush brush = new SolidBrush(ControlStyle == GLControlStyles.SuperFlat ? SuperFlatHeaderColor : SystemColors.Control))
			{
				g.FillRectangle(brush, header);
			}
			for (int c = 0; c < columns.Count; c++)
			{
				Rectangle bounds = new Rectangle(ColumnLeft(c), top, columns[c].Width, headerHeight);
				if (HotColumnTracking && c == hotColumn)
				{
					using (SolidBrush brush = new SolidBrush(HotTrackingColor))
					{
						g.FillRectangle(brush, bounds);
					}
				}
				if (ControlStyle == GLControlStyles.SuperFlat)
				{
					ControlPaint.DrawBorder(g, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
				}
				else
				{
					ControlPaint.DrawBorder3D(g, bounds, Border3DStyle.Raised);
				}
				string text = columns[c].Text;
				if (c == sortColumn)
				{
					text += sortDescending ? " \u25BC" : " \u25B2";
				}
				DrawText(g, text, bounds, SystemColors.ControlText, HeaderWordWrap);
			}
		}

		private void DrawText(Graphics g, string text, Rectangle bounds, Color color, bool wrap)
		{
			using (StringFormat format = new StringFormat(wrap ? 0 : StringFormatFlags.NoWrap))
			using (SolidBrush brush = new SolidBrush(color))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				RectangleF area = new RectangleF(bounds.X + 3, bounds.Y, Math.Max(0, bounds.Width - 6), bounds.Height);
				g.DrawString(text, Font, brush, area, format);
			}
		}

		#endregion

		#region Mouse

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (HeaderVisible && e.Y < HeaderBottom)
			{
				int edge = AllowColumnResize ? ColumnEdgeAt(e.X) : -1;
				if (edge >= 0)
				{
					resizingColumn = edge;
					resizeStartX = e.X;
					resizeStartWidth = columns[edge].Width;
				}
				return;
			}
			int index = ItemAt(e.Y);
			if (!Selectable || index < 0)
			{
				return;
			}
			bool add = AllowMultiselect && (ModifierKeys & Keys.Control) == Keys.Control;
			if (!add)
			{
				foreach (GLItem item in items)
				{
					item.Selected = false;
				}
			}
			items[index].Selected = !add || !items[index].Selected;
			focusedIndex = index;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (resizingColumn >= 0)
			{
				columns[resizingColumn].Width = resizeStartWidth + e.X - resizeStartX;
				return;
			}
			bool inHeader = HeaderVisible && e.Y < HeaderBottom;
			Cursor = inHeader && AllowColumnResize && ColumnEdgeAt(e.X) >= 0 ? Cursors.VSplit : Cursors.Default;
			int item = inHeader ? -1 : ItemAt(e.Y);
			int column = inHeader ? ColumnAt(e.X) : -1;
			if (item != hotItem || column != hotColumn)
			{
				hotItem = item;
				hotColumn = column;
				if (HotItemTracking || HotColumnTracking)
				{
					Invalidate();
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (resizingColumn >= 0)
			{
				resizingColumn = -1;
				return;
			}
			if (HeaderVisible && e.Y < HeaderBottom && e.Button == MouseButtons.Left && SortType == SortTypes.InsertionSort)
			{
				int column = ColumnAt(e.X);
				if (column >= 0)
				{
					sortDescending = column == sortColumn && !sortDescending;
					sortColumn = column;
					Sort(column, sortDescending);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			hotItem = hotColumn = -1;
			if (HotItemTracking || HotColumnTracking)
			{
				Invalidate();
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (vScrollBar.Visible)
			{
				int max = vScrollBar.Maximum - vScrollBar.LargeChange + 1;
				vScrollBar.Value = Math.Max(0, Math.Min(max, vScrollBar.Value - e.Delta / 120 * 3 * RowHeight));
			}
		}

		/// <summary>Sorts the items by the texts of the column (insertion sort, so equal texts keep their order).</summary>
		private void Sort(int column, bool descending)
		{
			List<GLItem> list = items.List;
			for (int i = 1; i < list.Count; i++)
			{
				GLItem item = list[i];
				string key = item.SubItems[column].Text;
				int j = i - 1;
				while (j >= 0 && Compare(list[j].SubItems[column].Text, key, descending) > 0)
				{
					list[j + 1] = list[j];
					j--;
				}
				list[j + 1] = item;
			}
			focusedIndex = -1;
			ContentChanged();
		}

		private static int Compare(string a, string b, bool descending)
		{
			int result = string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
			return descending ? -result : result;
		}

		#endregion
	}
}
