// Replaces the grid controls of the SourceGrid grid (SourceGrid.GridVirtual and SourceGrid.Grid): a
// WinForms control that draws its cells through their views, scrolls them, keeps the focused cell and
// the selection, opens the cells' editors (by click, double click, typing, F2 or focus) and calls the
// cells' controllers on mouse, keyboard and focus events. Grid keeps the cells it is given by row
// and column.
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevAge.Drawing;
using SourceGrid.Cells;
using SourceGrid.Cells.Controllers;
using SourceGrid.Cells.Editors;
using SourceGrid.Selection;

namespace SourceGrid
{
	public abstract class GridVirtual : Control
	{
		private readonly RowsBase rows;
		private readonly ColumnsBase columns;
		private readonly ControllerContainer controller = new ControllerContainer();
		private readonly VScrollBar vScrollBar = new VScrollBar();
		private readonly HScrollBar hScrollBar = new HScrollBar();
		private readonly ToolTip toolTip = new ToolTip();
		private SelectionBase selection;
		private GridSelectionMode selectionMode = GridSelectionMode.Cell;
		private string toolTipText = string.Empty;
		private Position mouseDownPosition = Position.Empty;
		private Position hoverPosition = Position.Empty;
		private EditorBase activeEditor;
		private bool vScrollVisible, hScrollVisible, updatingScrollBars;

		protected GridVirtual()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			rows = new RowsBase(this);
			columns = new ColumnsBase(this);
			vScrollBar.Visible = false;
			hScrollBar.Visible = false;
			vScrollBar.ValueChanged += new EventHandler(ScrollValueChanged);
			hScrollBar.ValueChanged += new EventHandler(ScrollValueChanged);
			Controls.Add(vScrollBar);
			Controls.Add(hScrollBar);
			selection = CreateSelectionObject();
			selection.BindToGrid(this);
		}

		#region Rows, columns, cells

		public RowsBase Rows
		{
			get { return rows; }
		}

		public ColumnsBase Columns
		{
			get { return columns; }
		}

		/// <summary>The cell shown at the position (the spanning cell for a covered position), or null.</summary>
		public abstract ICellVirtual GetCell(Position position);

		/// <summary>The controllers of the grid, called for every cell before the cell's own.</summary>
		public ControllerContainer Controller
		{
			get { return controller; }
		}

		internal int DefaultRowHeight
		{
			get { return Font.Height + 6; }
		}

		/// <summary>Kept for the designer; the cells are kept per row.</summary>
		public CellOptimizeMode OptimizeMode { get; set; }

		public ClipboardMode ClipboardMode { get; set; }

		/// <summary>Smallest width AutoSizeCells gives a column with AutoSizeMode.MinimumSize.</summary>
		public int MinimumWidth { get; set; }

		/// <summary>Whether the columns with AutoSizeMode.EnableStretch share the free width of the grid.</summary>
		public bool AutoStretchColumnsToFitWidth { get; set; }

		#endregion

		#region Selection

		public SelectionBase Selection
		{
			get { return selection; }
		}

		/// <summary>Setting the mode makes a new selection object (CreateSelectionObject).</summary>
		public GridSelectionMode SelectionMode
		{
			get { return selectionMode; }
			set
			{
				selectionMode = value;
				selection = CreateSelectionObject();
				selection.BindToGrid(this);
				Invalidate();
			}
		}

		protected virtual SelectionBase CreateSelectionObject()
		{
			switch (selectionMode)
			{
				case GridSelectionMode.Row:
					return new RowSelection();
				case GridSelectionMode.Column:
					return new ColumnSelection();
				default:
					return new SelectionBase();
			}
		}

		/// <summary>Where the last mouse button went down.</summary>
		public Position MouseDownPosition
		{
			get { return mouseDownPosition; }
		}

		#endregion

		#region Scrolling and geometry

		public VScrollBar VScrollBar
		{
			get { return vScrollBar; }
		}

		public HScrollBar HScrollBar
		{
			get { return hScrollBar; }
		}

		/// <summary>The client area without the visible scroll bars.</summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Size client = ClientSize;
				return new Rectangle(0, 0,
					Math.Max(0, client.Width - (vScrollVisible ? vScrollBar.Width : 0)),
					Math.Max(0, client.Height - (hScrollVisible ? hScrollBar.Height : 0)));
			}
		}

		private int ScrollX
		{
			get { return hScrollVisible ? hScrollBar.Value : 0; }
		}

		private int ScrollY
		{
			get { return vScrollVisible ? vScrollBar.Value : 0; }
		}

		/// <summary>The rectangle of the cell at the position, its span included, in client coordinates.</summary>
		public Rectangle PositionToRectangle(Position position)
		{
			if (position.Row < 0 || position.Column < 0 || position.Row >= rows.Count || position.Column >= columns.Count)
			{
				return Rectangle.Empty;
			}
			return RangeToRectangle(new CellContext(this, position).CellRange);
		}

		private Rectangle RangeToRectangle(Range range)
		{
			int left = columns.GetAbsoluteLeft(range.Start.Column) - ScrollX;
			int right = columns.GetAbsoluteLeft(range.End.Column + 1) - ScrollX;
			int top = rows.GetAbsoluteTop(range.Start.Row) - ScrollY;
			int bottom = rows.GetAbsoluteTop(range.End.Row + 1) - ScrollY;
			return new Rectangle(left, top, right - left, bottom - top);
		}

		/// <summary>The start of the cell under the point (or the bare position if no cell is there), or Empty.</summary>
		private Position CellPositionAt(Point point)
		{
			Rectangle display = DisplayRectangle;
			if (!display.Contains(point))
			{
				return Position.Empty;
			}
			int row = -1, column = -1;
			int y = -ScrollY;
			for (int r = 0; r < rows.Count; r++)
			{
				y += rows[r].Height;
				if (point.Y < y)
				{
					row = r;
					break;
				}
			}
			int x = -ScrollX;
			for (int c = 0; c < columns.Count; c++)
			{
				x += columns[c].Width;
				if (point.X < x)
				{
					column = c;
					break;
				}
			}
			if (row < 0 || column < 0)
			{
				return Position.Empty;
			}
			return new CellContext(this, new Position(row, column)).CellRange.Start;
		}

		/// <summary>Called by the rows and columns when their number or size changed.</summary>
		internal void ContentChanged()
		{
			UpdateScrollBars();
			Invalidate();
		}

		private void UpdateScrollBars()
		{
			if (updatingScrollBars)
			{
				return;
			}
			updatingScrollBars = true;
			try
			{
				int totalWidth = columns.GetAbsoluteLeft(columns.Count);
				int totalHeight = rows.TotalHeight;
				Size client = ClientSize;
				bool v = totalHeight > client.Height;
				bool h = totalWidth > client.Width - (v ? vScrollBar.Width : 0);
				if (h && !v)
				{
					v = totalHeight > client.Height - hScrollBar.Height;
				}
				int width = Math.Max(0, client.Width - (v ? vScrollBar.Width : 0));
				int height = Math.Max(0, client.Height - (h ? hScrollBar.Height : 0));

				SetScrollBar(vScrollBar, v, totalHeight, height, DefaultRowHeight);
				SetScrollBar(hScrollBar, h, totalWidth, width, 20);
				vScrollBar.SetBounds(width, 0, vScrollBar.Width, height);
				hScrollBar.SetBounds(0, height, width, hScrollBar.Height);

				bool changed = v != vScrollVisible || h != hScrollVisible;
				vScrollVisible = v;
				hScrollVisible = h;
				vScrollBar.Visible = v;
				hScrollBar.Visible = h;
				if (changed)
				{
					PerformLayout();
				}
			}
			finally
			{
				updatingScrollBars = false;
			}
		}

		private static void SetScrollBar(ScrollBar bar, bool visible, int total, int shown, int smallChange)
		{
			if (!visible)
			{
				bar.Value = 0;
				return;
			}
			bar.Minimum = 0;
			bar.Maximum = Math.Max(0, total - 1);
			bar.LargeChange = Math.Max(1, shown);
			bar.SmallChange = smallChange;
			bar.Value = Math.Max(0, Math.Min(bar.Value, total - shown));
		}

		private void ScrollValueChanged(object sender, EventArgs e)
		{
			if (activeEditor != null)
			{
				activeEditor.Control.Bounds = GetEditorBounds(activeEditor.EditCell.Position);
			}
			Invalidate();
		}

		/// <summary>Scrolls the cell at the position into view.</summary>
		internal void ShowPosition(Position position)
		{
			// This stub scrolls only vertically, and does nothing while the vertical bar is
			// hidden; the SourceGrid grid also scrolls a cell into view horizontally.
			if (!vScrollVisible || position.Row < 0 || position.Row >= rows.Count)
			{
				return;
			}
			int top = rows.GetAbsoluteTop(position.Row);
			int bottom = top + rows[position.Row].Height;
			int height = DisplayRectangle.Height;
			int value = vScrollBar.Value;
			if (top < value)
			{
				value = top;
			}
			else if (bottom > value + height)
			{
				value = bottom - height;
			}
			vScrollBar.Value = Math.Max(0, Math.Min(value, rows.TotalHeight - height));
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			UpdateScrollBars();
			if (AutoStretchColumnsToFitWidth)
			{
				StretchColumns();
			}
		}

		private void StretchColumns()
		{
			int free = DisplayRectangle.Width - columns.GetAbsoluteLeft(columns.Count);
			int stretchable = 0;
			for (int c = 0; c < columns.Count; c++)
			{
				if ((columns[c].AutoSizeMode & AutoSizeMode.EnableStretch) == AutoSizeMode.EnableStretch)
				{
					stretchable++;
				}
			}
			if (free <= 0 || stretchable == 0)
			{
				return;
			}
			for (int c = 0; c < columns.Count; c++)
			{
				if ((columns[c].AutoSizeMode & AutoSizeMode.EnableStretch) == AutoSizeMode.EnableStretch)
				{
					int share = free / stretchable--;
					columns[c].Width += share;
					free -= share;
				}
			}
		}

		/// <summary>
		/// Sizes the columns with AutoSizeMode.EnableAutoSize to their widest cell (cells spanning more
		/// columns aside) and every row to its highest cell, then stretches the columns if asked.
		/// </summary>
		public void AutoSizeCells()
		{
			using (Graphics graphics = CreateGraphics())
			using (GraphicsCache cache = new GraphicsCache(graphics, ClientRectangle))
			{
				int[] widths = new int[columns.Count];
				for (int r = 0; r < rows.Count; r++)
				{
					int height = DefaultRowHeight;
					for (int c = 0; c < columns.Count; c++)
					{
						CellContext context = new CellContext(this, new Position(r, c));
						if (context.Cell == null || context.CellRange.Start.Column != c)
						{
							continue;
						}
						Size size = context.Cell.View.Measure(context, cache);
						height = Math.Max(height, size.Height);
						if (context.CellRange.End.Column == c)
						{
							widths[c] = Math.Max(widths[c], size.Width);
						}
					}
					rows[r].Height = height;
				}
				for (int c = 0; c < columns.Count; c++)
				{
					AutoSizeMode mode = columns[c].AutoSizeMode;
					if ((mode & AutoSizeMode.EnableAutoSize) == AutoSizeMode.EnableAutoSize)
					{
						int width = widths[c];
						if ((mode & AutoSizeMode.MinimumSize) == AutoSizeMode.MinimumSize)
						{
							width = Math.Max(width, MinimumWidth);
						}
						if (width > 0)
						{
							columns[c].Width = width;
						}
					}
				}
			}
			if (AutoStretchColumnsToFitWidth)
			{
				StretchColumns();
			}
		}

		#endregion

		#region Painting

		public virtual void InvalidateCell(Position position)
		{
			Rectangle rectangle = PositionToRectangle(position);
			if (!rectangle.IsEmpty)
			{
				Invalidate(rectangle);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle clip = e.ClipRectangle;
			using (GraphicsCache cache = new GraphicsCache(e.Graphics, clip))
			{
				int top = -ScrollY;
				for (int r = 0; r < rows.Count && top < clip.Bottom; r++)
				{
					int height = rows[r].Height;
					if (top + height > clip.Top)
					{
						for (int c = 0; c < columns.Count; c++)
						{
							CellContext context = new CellContext(this, new Position(r, c));
							if (context.Cell == null || context.CellRange.Start.Column != c)
							{
								continue;
							}
							Range range = context.CellRange;
							Rectangle rectangle = RangeToRectangle(range);
							if (rectangle.IntersectsWith(clip))
							{
								context.Cell.View.DrawCell(context, cache, rectangle);
								DrawSelection(cache, range.Start, rectangle);
							}
						}
					}
					top += height;
				}
				foreach (Range range in selection.Region.Ranges)
				{
					selection.Border.Draw(cache, RangeToRectangle(range));
				}
			}
		}

		private void DrawSelection(GraphicsCache cache, Position position, Rectangle rectangle)
		{
			Color color = Color.Empty;
			if (selection.IsInFocusedUnit(position) && selection.IsSelected(position))
			{
				color = selection.FocusBackColor;
			}
			else if (selection.IsSelected(position))
			{
				color = selection.BackColor;
			}
			if (!color.IsEmpty)
			{
				cache.Graphics.FillRectangle(cache.GetBrush(color), rectangle);
			}
		}

		#endregion

		#region Editing

		internal void EditingStarted(EditorBase editor)
		{
			activeEditor = editor;
		}

		internal void EditingEnded(EditorBase editor)
		{
			if (activeEditor == editor)
			{
				activeEditor = null;
			}
		}

		/// <summary>Where an editor control covers the cell: its rectangle within the display area.</summary>
		internal Rectangle GetEditorBounds(Position position)
		{
			Rectangle rectangle = PositionToRectangle(position);
			rectangle.Width = Math.Max(1, rectangle.Width - 1);
			rectangle.Height = Math.Max(1, rectangle.Height - 1);
			return rectangle;
		}

		#endregion

		#region Tool tips

		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				toolTipText = value ?? string.Empty;
				ShowToolTip(toolTipText);
			}
		}

		internal void ShowToolTip(string text)
		{
			toolTip.SetToolTip(this, text);
		}

		#endregion

		#region Mouse

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!Focused)
			{
				// Taking the focus ends an edit that is open in an editor control of the grid.
				Focus();
			}
			Position position = CellPositionAt(e.Location);
			mouseDownPosition = position;
			CellContext context = new CellContext(this, position);
			if (context.Cell == null)
			{
				return;
			}
			controller.OnMouseDown(context, e);
			context.Cell.Controller.OnMouseDown(context, e);
			bool add = selection.EnableMultiSelection && (ModifierKeys & Keys.Control) == Keys.Control;
			selection.Focus(position, !add);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			CellContext context = new CellContext(this, CellPositionAt(e.Location));
			if (context.Cell != null)
			{
				controller.OnMouseUp(context, e);
				context.Cell.Controller.OnMouseUp(context, e);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			CellContext context = new CellContext(this, CellPositionAt(e.Location));
			if (context.Cell == null || e.Button != MouseButtons.Left)
			{
				return;
			}
			controller.OnClick(context, e);
			context.Cell.Controller.OnClick(context, e);
			StartEditBy(context, EditableMode.SingleClick);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			CellContext context = new CellContext(this, CellPositionAt(e.Location));
			if (context.Cell == null || e.Button != MouseButtons.Left)
			{
				return;
			}
			controller.OnDoubleClick(context, e);
			context.Cell.Controller.OnDoubleClick(context, e);
			StartEditBy(context, EditableMode.DoubleClick);
		}

		/// <summary>Opens the editor of the focused cell if its EditableMode has the mode.</summary>
		private bool StartEditBy(CellContext context, EditableMode mode)
		{
			if (context.Cell != null && context.Cell.Editor != null && context.Position == selection.ActivePosition
				&& (context.Cell.Editor.EditableMode & mode) == mode && !context.IsEditing())
			{
				return context.StartEdit();
			}
			return false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			SetHoverPosition(CellPositionAt(e.Location));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SetHoverPosition(Position.Empty);
		}

		private void SetHoverPosition(Position position)
		{
			if (position == hoverPosition)
			{
				return;
			}
			CellContext left = new CellContext(this, hoverPosition);
			hoverPosition = position;
			if (left.Cell != null)
			{
				controller.OnMouseLeave(left, EventArgs.Empty);
				left.Cell.Controller.OnMouseLeave(left, EventArgs.Empty);
			}
			CellContext entered = new CellContext(this, position);
			if (entered.Cell != null)
			{
				controller.OnMouseEnter(entered, EventArgs.Empty);
				entered.Cell.Controller.OnMouseEnter(entered, EventArgs.Empty);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (vScrollVisible)
			{
				int value = vScrollBar.Value - e.Delta / 120 * 3 * DefaultRowHeight;
				vScrollBar.Value = Math.Max(0, Math.Min(value, rows.TotalHeight - DisplayRectangle.Height));
			}
		}

		#endregion

		#region Keyboard and focus

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			ProcessSpecialGridKey(e);
		}

		/// <summary>
		/// The grid's keys: arrows move the focus, F2 opens the focused cell's editor, Escape cancels
		/// and Enter ends an open edit, Ctrl+C copies the selection when ClipboardMode has Copy.
		/// </summary>
		public virtual void ProcessSpecialGridKey(KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			CellContext active = new CellContext(this, selection.ActivePosition);
			// Only the arrows, F2, Escape, Enter and Ctrl+C are handled here; the SourceGrid grid
			// also has keys of its own such as Tab and Page Up or Page Down, which pass through
			// this stub untouched.
			switch (e.KeyCode)
			{
				case Keys.Up:
					e.Handled = selection.MoveActiveCell(0, -1);
					break;
				case Keys.Down:
					e.Handled = selection.MoveActiveCell(0, 1);
					break;
				case Keys.Left:
					e.Handled = selection.MoveActiveCell(-1, 0);
					break;
				case Keys.Right:
					e.Handled = selection.MoveActiveCell(1, 0);
					break;
				case Keys.F2:
					if (active.Cell != null && active.Cell.Editor != null)
					{
						e.Handled = active.StartEdit();
					}
					break;
				case Keys.Escape:
					if (active.IsEditing())
					{
						e.Handled = active.EndEdit(true);
					}
					break;
				case Keys.Return:
					if (active.IsEditing())
					{
						e.Handled = active.EndEdit(false);
					}
					break;
				case Keys.C:
					if (e.Control && (ClipboardMode & ClipboardMode.Copy) == ClipboardMode.Copy)
					{
						CopySelection();
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>Puts the display texts of the selected cells on the clipboard, tab between cells, a line a row.</summary>
		private void CopySelection()
		{
			StringBuilder text = new StringBuilder();
			int row = -1;
			foreach (Position position in selection.GetSelectionRegion().GetCellsPositions())
			{
				CellContext context = new CellContext(this, position);
				if (context.Cell == null || context.CellRange.Start != position)
				{
					continue;
				}
				if (row >= 0)
				{
					text.Append(position.Row != row ? Environment.NewLine : "\t");
				}
				row = position.Row;
				text.Append(context.DisplayText);
			}
			if (text.Length > 0)
			{
				Clipboard.SetText(text.ToString());
			}
		}

		/// <summary>
		/// A typed character goes to the focused cell's controllers; if none handles it and the editor
		/// opens on any key, the editor opens with that character.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			CellContext active = new CellContext(this, selection.ActivePosition);
			if (active.Cell == null || e.Handled)
			{
				return;
			}
			controller.OnKeyPress(active, e);
			active.Cell.Controller.OnKeyPress(active, e);
			if (!e.Handled && !char.IsControl(e.KeyChar) && StartEditBy(active, EditableMode.AnyKey))
			{
				active.Cell.Editor.SendCharToEditor(e.KeyChar);
				e.Handled = true;
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (selection.FocusStyle == FocusStyle.RemoveSelectionOnLeave)
			{
				selection.ResetRegion();
				Invalidate();
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (selection.FocusStyle == FocusStyle.RemoveSelectionOnLeave)
			{
				selection.Region.Clear();
				Invalidate();
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A grid that keeps the cells it is given by row and column.</summary>
	public class Grid : GridVirtual
	{
		/// <summary>The cell placed at the row and column (null if none); setting places it there.</summary>
		public Cell this[int row, int column]
		{
			get { return Rows[row].Cells[column]; }
			set
			{
				RowInfo rowInfo = Rows[row];
				Cell old = rowInfo.Cells[column];
				if (old != null)
				{
					old.CancelOpenEdit();
					old.Grid = null;
					old.Row = null;
					old.Column = null;
				}
				rowInfo.Cells[column] = value;
				if (value != null)
				{
					value.Grid = this;
					value.Row = rowInfo;
					value.Column = Columns[column];
				}
				Invalidate();
			}
		}

		/// <summary>Sets the number of rows and columns; cells within both stay.</summary>
		public void Redim(int rows, int columns)
		{
			Columns.SetCount(columns);
			Rows.SetCount(rows);
			Selection.GridResized();
			Invalidate();
		}

		public override ICellVirtual GetCell(Position position)
		{
			if (position.Row < 0 || position.Column < 0 || position.Row >= Rows.Count || position.Column >= Columns.Count)
			{
				return null;
			}
			Cell[] cells = Rows[position.Row].Cells;
			// A covered position is found only by walking left along its own row. A cell's
			// ColumnSpan therefore counts here, but its RowSpan does not, so in this stub a cell
			// never covers the rows below it, unlike the SourceGrid grid. For example, a cell at
			// column 1 with ColumnSpan 2 is returned for column 2 and not for column 3. If the
			// first cell found to the left does not reach the position, the result is null.
			for (int column = position.Column; column >= 0; column--)
			{
				Cell cell = cells[column];
				if (cell != null)
				{
					return column + cell.ColumnSpan > position.Column ? cell : null;
				}
			}
			return null;
		}
	}
}
