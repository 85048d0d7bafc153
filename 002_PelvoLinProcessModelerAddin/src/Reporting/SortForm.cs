/*
 * Lets the user arrange a report table's sorting in two lists and writes it to the columns only on
 * OK. Each row of the left list carries an object array of column and pending order in its Tag;
 * the direction button changes that array, and buttonOK_Click reads it back. Init fills both lists
 * without clearing them, so each form is initialised once for one table. UpdateButtons runs after
 * every change so that each button is enabled only when its action has a row to work on.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Sets how the columns of a report table sort its lines: the left list holds the sorting
	/// columns in the order of their priority (first sorts first) with their direction, the right
	/// one the columns that do not sort. OK writes order and priority into the columns.
	/// </summary>
	public class SortForm : Form
	{
		/// <summary>
		/// Sorting columns in priority order, with the direction text in the second column;
		/// MultiSelect is off, so at most one row is selected.
		/// </summary>
		private readonly ListView listViewSorted = new ListView();
		/// <summary>
		/// Holds the RPColumn objects themselves and shows them by their ToString.
		/// </summary>
		private readonly ListBox listBoxUnsorted = new ListBox();
		private readonly Button buttonAdd = new Button();
		private readonly Button buttonRemove = new Button();
		private readonly Button buttonUp = new Button();
		private readonly Button buttonDown = new Button();
		private readonly Button buttonDirection = new Button();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		private RPTable table;

		public SortForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.reporting.sort.form.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(520, 300);

			listViewSorted.View = View.Details;
			listViewSorted.FullRowSelect = true;
			listViewSorted.HideSelection = false;
			listViewSorted.MultiSelect = false;
			listViewSorted.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.reporting.sort.column"), 140, HorizontalAlignment.Left);
			listViewSorted.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.reporting.sort.order"), 80, HorizontalAlignment.Left);
			listViewSorted.SetBounds(10, 10, 240, 240);
			listViewSorted.SelectedIndexChanged += new EventHandler(Selection_Changed);
			// A double-click on a sorting row flips its direction, as the Direction button does.
			listViewSorted.DoubleClick += new EventHandler(buttonDirection_Click);

			listBoxUnsorted.SetBounds(350, 10, 160, 240);
			listBoxUnsorted.SelectedIndexChanged += new EventHandler(Selection_Changed);
			// A double-click on a non-sorting column adds it, as the Add button does.
			listBoxUnsorted.DoubleClick += new EventHandler(buttonAdd_Click);

			// The five buttons form the middle column; the larger gaps in their tops separate
			// add/remove, up/down and direction.
			SetButton(buttonAdd, "pm.reporting.sort.add", 10, new EventHandler(buttonAdd_Click));
			SetButton(buttonRemove, "pm.reporting.sort.remove", 40, new EventHandler(buttonRemove_Click));
			SetButton(buttonUp, "pm.reporting.sort.up", 90, new EventHandler(buttonUp_Click));
			SetButton(buttonDown, "pm.reporting.sort.down", 120, new EventHandler(buttonDown_Click));
			SetButton(buttonDirection, "pm.reporting.sort.direction", 170, new EventHandler(buttonDirection_Click));

			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.SetBounds(350, 265, 75, 25);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.SetBounds(435, 265, 75, 25);
			buttonCancel.DialogResult = DialogResult.Cancel;

			// The middle buttons are added by SetButton, so only the lists and OK/Cancel are added
			// here.
			Controls.Add(listViewSorted);
			Controls.Add(listBoxUnsorted);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		private void SetButton(Button button, string key, int top, EventHandler click)
		{
			button.Text = CoreResourceHelper.Instance.GetStringValue(key);
			button.SetBounds(260, top, 80, 25);
			button.Click += click;
			Controls.Add(button);
		}

		/// <summary>
		/// Shows the sorting of the table's columns; the table changes on OK only.
		/// </summary>
		public void Init(RPTable table)
		{
			this.table = table;
			ArrayList sorted = new ArrayList();
			// A column counts as sorting only with a Sort whose order is not NONE; a column with a
			// null Sort goes to the right list.
			foreach (RPColumn column in table.Columns)
			{
				if (column.Sort != null && column.Sort.Order != RPSort.SortOrder.NONE)
				{
					sorted.Add(column);
				}
				else
				{
					listBoxUnsorted.Items.Add(column);
				}
			}
			// stable by priority: columns of the same priority keep their table order
			ArrayList byPriority = new ArrayList();
			foreach (RPColumn column in sorted)
			{
				// Each column is inserted after every column whose priority is not greater:
				// priorities 2, 1, 2 for A, B, C give [A], then [B, A], then [B, A, C].
				int index = 0;
				while (index < byPriority.Count && ((RPColumn) byPriority[index]).Sort.Priority <= column.Sort.Priority)
				{
					index++;
				}
				byPriority.Insert(index, column);
			}
			foreach (RPColumn column in byPriority)
			{
				// Any order other than Desc is shown as ascending.
				AddSortedItem(column, column.Sort.Order == RPSort.SortOrder.Desc ? RPSort.SortOrder.Desc : RPSort.SortOrder.Asc);
			}
			// Nothing is selected yet, so every action button starts disabled.
			UpdateButtons();
		}

		private ListViewItem AddSortedItem(RPColumn column, RPSort.SortOrder order)
		{
			ListViewItem item = new ListViewItem(column.ToString());
			item.SubItems.Add(OrderText(order));
			// The column and its pending order; the order is copied into the table only on OK.
			item.Tag = new object[] { column, order };
			listViewSorted.Items.Add(item);
			return item;
		}

		private static string OrderText(RPSort.SortOrder order)
		{
			return CoreResourceHelper.Instance.GetStringValue(order == RPSort.SortOrder.Desc ? "pm.reporting.sort.descending" : "pm.reporting.sort.ascending");
		}

		private int SelectedSortedIndex
		{
			// -1 means no row is selected.
			get { return listViewSorted.SelectedIndices.Count == 1 ? listViewSorted.SelectedIndices[0] : -1; }
		}

		private void UpdateButtons()
		{
			int index = SelectedSortedIndex;
			buttonAdd.Enabled = listBoxUnsorted.SelectedIndex >= 0;
			buttonRemove.Enabled = index >= 0;
			buttonDirection.Enabled = index >= 0;
			// Up needs a row above and Down a row below: with three rows and index 2 selected,
			// Down is disabled since 2 < 2 is false.
			buttonUp.Enabled = index > 0;
			buttonDown.Enabled = index >= 0 && index < listViewSorted.Items.Count - 1;
		}

		private void Selection_Changed(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (listBoxUnsorted.SelectedIndex < 0)
			{
				return;
			}
			RPColumn column = (RPColumn) listBoxUnsorted.SelectedItem;
			listBoxUnsorted.Items.Remove(column);
			// A newly added column sorts ascending with the lowest priority, and it is selected so
			// it can be moved or flipped at once.
			AddSortedItem(column, RPSort.SortOrder.Asc).Selected = true;
			UpdateButtons();
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			int index = SelectedSortedIndex;
			if (index < 0)
			{
				return;
			}
			RPColumn column = (RPColumn) ((object[]) listViewSorted.Items[index].Tag)[0];
			listViewSorted.Items.RemoveAt(index);
			// A removed column goes to the end of the right list, not back to its table position.
			listBoxUnsorted.Items.Add(column);
			UpdateButtons();
		}

		private void buttonUp_Click(object sender, EventArgs e)
		{
			Move(-1);
		}

		private void buttonDown_Click(object sender, EventArgs e)
		{
			Move(1);
		}

		private void Move(int delta)
		{
			int index = SelectedSortedIndex;
			// Up on the first row and Down on the last row do nothing.
			if (index < 0 || index + delta < 0 || index + delta >= listViewSorted.Items.Count)
			{
				return;
			}
			ListViewItem item = listViewSorted.Items[index];
			// Removing and reinserting at index + delta moves the row by one: index 1 with delta
			// -1 ends at 0; with three rows, index 1 with delta 1 is inserted at 2, the end.
			listViewSorted.Items.RemoveAt(index);
			listViewSorted.Items.Insert(index + delta, item);
			// Removing the item cleared its selection, so it is selected again.
			item.Selected = true;
			UpdateButtons();
		}

		private void buttonDirection_Click(object sender, EventArgs e)
		{
			int index = SelectedSortedIndex;
			if (index < 0)
			{
				return;
			}
			ListViewItem item = listViewSorted.Items[index];
			object[] tag = (object[]) item.Tag;
			// Asc and Desc swap; the array in the Tag is changed in place, so OK later reads the
			// new order.
			RPSort.SortOrder order = (RPSort.SortOrder) tag[1] == RPSort.SortOrder.Desc ? RPSort.SortOrder.Asc : RPSort.SortOrder.Desc;
			tag[1] = order;
			item.SubItems[1].Text = OrderText(order);
		}

		/// <summary>
		/// The columns listed left sort with priorities 1, 2, ... in the list's order; the others
		/// do not sort.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Columns in the right list stop sorting, with priority 0.
			foreach (RPColumn column in listBoxUnsorted.Items)
			{
				column.Sort = new RPSort(RPSort.SortOrder.NONE, 0);
			}
			// Priorities follow the list from top to bottom, so rows X, Y get 1 and 2.
			int priority = 1;
			foreach (ListViewItem item in listViewSorted.Items)
			{
				object[] tag = (object[]) item.Tag;
				((RPColumn) tag[0]).Sort = new RPSort((RPSort.SortOrder) tag[1], priority++);
			}
			// OK closes the dialog; Cancel leaves every column's Sort as it was.
			DialogResult = DialogResult.OK;
		}
	}
}
