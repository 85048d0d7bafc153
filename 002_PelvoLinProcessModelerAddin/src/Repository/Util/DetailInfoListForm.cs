/*
 * Builds a sizable tool window: a text on top, the list of items, a text below, and Details, OK
 * and Cancel buttons. Everything is placed in fixed coordinates for a 420x320 client area. Anchors
 * keep the labels at the top and bottom and let the list grow when the window is resized. Items go
 * into the list as the objects passed in, so the caller gets the same object back through
 * ShowItemDetail. OK and Cancel close only through their DialogResult, which the caller reads
 * after ShowDialog. The form itself acts on nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// Asks for confirmation about a list of items (for example the documents that a delete would
	/// remove for good), with a text above and below the list. Details raises ShowItemDetail for
	/// the selected item, as does a double-click on it.
	/// </summary>
	public class DetailInfoListForm : Form
	{
		/// <summary>
		/// Raised with the selected item exactly as it was passed in items. Without a subscriber,
		/// Details and double-click do nothing.
		/// </summary>
		public event ShowItemDetailEventHandler ShowItemDetail;

		private readonly Label labelTop;
		private readonly ListBox listBoxItems;
		private readonly Label labelBottom;
		private readonly Button buttonDetail;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		/// <summary>
		/// items must not be null, because the foreach would throw. An empty list leaves Details
		/// disabled for good.
		/// </summary>
		public DetailInfoListForm(string caption, string textTop, string textBottom, ArrayList items)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 320);

			labelTop = new Label();
			labelTop.Text = textTop;
			labelTop.Location = new Point(8, 8);
			labelTop.Size = new Size(404, 32);
			labelTop.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listBoxItems = new ListBox();
			listBoxItems.Location = new Point(8, 44);
			listBoxItems.Size = new Size(404, 196);
			listBoxItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Without IntegralHeight the list keeps its exact height and follows its anchors,
			// instead of snapping to whole rows.
			listBoxItems.IntegralHeight = false;
			foreach (object item in items)
				listBoxItems.Items.Add(item);
			listBoxItems.SelectedIndexChanged += new EventHandler(listBoxItems_SelectedIndexChanged);
			// A double-click goes through the Details handler. That handler checks the selection,
			// because a double-click can come when no item is selected.
			listBoxItems.DoubleClick += new EventHandler(buttonDetail_Click);

			labelBottom = new Label();
			labelBottom.Text = textBottom;
			labelBottom.Location = new Point(8, 248);
			labelBottom.Size = new Size(404, 32);
			labelBottom.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			buttonDetail = new Button();
			buttonDetail.Text = CoreResourceHelper.Instance.GetStringValue("pmr.infolist.details");
			buttonDetail.Location = new Point(8, 288);
			buttonDetail.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			// Stays disabled until the selection handler sees a selected item.
			buttonDetail.Enabled = false;
			buttonDetail.Click += new EventHandler(buttonDetail_Click);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.DialogResult = DialogResult.OK;
			// OK at 256 and Cancel at 337, both 75 px wide, end at 331 and 412. This leaves the
			// same 8 px right margin as the list in a 420 px wide window.
			buttonOK.Location = new Point(256, 288);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(337, 288);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(labelTop);
			Controls.Add(listBoxItems);
			Controls.Add(labelBottom);
			Controls.Add(buttonDetail);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		private void listBoxItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonDetail.Enabled = listBoxItems.SelectedItem != null;
		}

		private void buttonDetail_Click(object sender, EventArgs e)
		{
			// Both checks are needed. Either a missing selection or a missing subscriber makes the
			// click a no-op.
			if (listBoxItems.SelectedItem != null && ShowItemDetail != null)
				ShowItemDetail(listBoxItems.SelectedItem);
		}
	}
}
