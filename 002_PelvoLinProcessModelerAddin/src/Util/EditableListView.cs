using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	/// <summary>
	/// A click (or double-click, with DoubleClickActivation) on a sub item of a details list raises
	/// SubItemClicked.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		private ListViewItem item;
		private int subItem;

		public SubItemEventArgs(ListViewItem item, int subItem)
		{
			this.item = item;
			this.subItem = subItem;
		}

		public ListViewItem Item
		{
			get { return item; }
		}

		public int SubItem
		{
			get { return subItem; }
		}
	}

	/// <summary>
	/// Raised when the editor of a sub item closes: the handler may change the text that the sub
	/// item gets; a cancelled edit keeps the old text.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		private string displayText;
		private bool cancel;

		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string displayText, bool cancel)
			: base(item, subItem)
		{
			this.displayText = displayText;
			this.cancel = cancel;
		}

		public string DisplayText
		{
			get { return displayText; }
			set { displayText = value; }
		}

		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}

	/// <summary>
	/// A details list whose sub items are edited in place: StartEditing lays an editor control
	/// (e.g. a text box of the form) over the sub item; Enter or leaving the editor ends the edit,
	/// Escape cancels it.
	/// </summary>
	public class EditableListView : ListView
	{
		private bool doubleClickActivation = false;
		private Control editor;
		private ListViewItem editItem;
		private int editSubItem = -1;

		public event SubItemEventHandler SubItemClicked;

		public event SubItemEndEditingEventHandler SubItemEndEditing;

		public EditableListView()
		{
			FullRowSelect = true;
			View = View.Details;
		}

		/// <summary>
		/// When true, a sub item is activated by a double-click instead of a click.
		/// </summary>
		public bool DoubleClickActivation
		{
			get { return doubleClickActivation; }
			set { doubleClickActivation = value; }
		}

		/// <summary>
		/// The index of the sub item (column in display order) at the given client point, or -1.
		/// </summary>
		public int GetSubItemAt(int x, int y, out ListViewItem item)
		{
			item = GetItemAt(x, y);
			if (item == null)
			{
				return -1;
			}

			int left = item.GetBounds(ItemBoundsPortion.Entire).Left;
			foreach (int column in GetColumnOrder())
			{
				int width = Columns[column].Width;
				if (x >= left && x < left + width)
				{
					return column;
				}
				left += width;
			}
			return -1;
		}

		/// <summary>
		/// Bounds of a sub item in client coordinates.
		/// </summary>
		public Rectangle GetSubItemBounds(ListViewItem item, int subItem)
		{
			Rectangle itemBounds = item.GetBounds(ItemBoundsPortion.Entire);
			int left = itemBounds.Left;
			foreach (int column in GetColumnOrder())
			{
				if (column == subItem)
				{
					return new Rectangle(left, itemBounds.Top, Columns[column].Width, itemBounds.Height);
				}
				left += Columns[column].Width;
			}
			throw new ArgumentOutOfRangeException("subItem");
		}

		private int[] GetColumnOrder()
		{
			int[] order = new int[Columns.Count];
			for (int i = 0; i < Columns.Count; i++)
			{
				order[Columns[i].DisplayIndex] = i;
			}
			return order;
		}

		/// <summary>
		/// Lays the editor over the sub item with the sub item's text and gives it the focus.
		/// </summary>
		public void StartEditing(Control editor, ListViewItem item, int subItem)
		{
			if (editor == null || item == null || subItem < 0 || subItem >= Columns.Count)
			{
				return;
			}
			EndEditing(true);

			EnsureVisible(item.Index);
			Rectangle bounds = GetSubItemBounds(item, subItem);
			if (bounds.Right > ClientSize.Width)
			{
				bounds.Width = ClientSize.Width - bounds.Left;
			}
			// The editor lives in the list's parent, so its place is the list's place plus the sub
			// item's.
			bounds.Offset(Left, Top);
			editor.Bounds = bounds;
			editor.Text = subItem < item.SubItems.Count ? item.SubItems[subItem].Text : string.Empty;
			editor.Visible = true;
			editor.BringToFront();
			editor.Focus();

			this.editor = editor;
			this.editItem = item;
			this.editSubItem = subItem;
			editor.Leave += new EventHandler(editor_Leave);
			editor.KeyPress += new KeyPressEventHandler(editor_KeyPress);
		}

		/// <summary>
		/// Ends the running edit; accepted, the (handler's) text goes into the sub item.
		/// </summary>
		public void EndEditing(bool acceptChanges)
		{
			if (editor == null)
			{
				return;
			}

			Control endedEditor = editor;
			ListViewItem item = editItem;
			int subItem = editSubItem;
			editor = null;
			editItem = null;
			editSubItem = -1;
			endedEditor.Leave -= new EventHandler(editor_Leave);
			endedEditor.KeyPress -= new KeyPressEventHandler(editor_KeyPress);

			SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(item, subItem, endedEditor.Text, !acceptChanges);
			OnSubItemEndEditing(e);
			if (!e.Cancel)
			{
				while (item.SubItems.Count <= subItem)
				{
					item.SubItems.Add(string.Empty);
				}
				item.SubItems[subItem].Text = e.DisplayText;
			}
			endedEditor.Visible = false;
		}

		protected virtual void OnSubItemClicked(SubItemEventArgs e)
		{
			if (SubItemClicked != null)
			{
				SubItemClicked(this, e);
			}
		}

		protected virtual void OnSubItemEndEditing(SubItemEndEditingEventArgs e)
		{
			if (SubItemEndEditing != null)
			{
				SubItemEndEditing(this, e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!doubleClickActivation && e.Button == MouseButtons.Left)
			{
				RaiseSubItemClicked(e.X, e.Y);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (doubleClickActivation)
			{
				Point point = PointToClient(Control.MousePosition);
				RaiseSubItemClicked(point.X, point.Y);
			}
		}

		private void RaiseSubItemClicked(int x, int y)
		{
			ListViewItem item;
			int subItem = GetSubItemAt(x, y, out item);
			if (subItem >= 0)
			{
				OnSubItemClicked(new SubItemEventArgs(item, subItem));
			}
		}

		protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
		{
			EndEditing(true);
			base.OnColumnWidthChanging(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			EndEditing(true);
			base.OnMouseWheel(e);
		}

		private void editor_Leave(object sender, EventArgs e)
		{
			EndEditing(true);
		}

		private void editor_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				e.Handled = true;
				EndEditing(true);
			}
			else if (e.KeyChar == (char)Keys.Escape)
			{
				e.Handled = true;
				EndEditing(false);
			}
		}
	}
}
