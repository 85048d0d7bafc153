/*
 * Wraps the history control in a sizable window with OK and Cancel. The buttons are placed from
 * the control's initial size and anchored to the bottom right. The caller must call InitHistory
 * before showing the form, so the control has a document to edit. OK saves the planned changes
 * only when the control reports a change. Cancel closes without saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// The revision history of a document: the history control lists the revisions and plans new
	/// branches or head revisions; OK saves what was planned. Opening a revision from the history
	/// closes the window.
	/// </summary>
	public class HistoryForm : Form
	{
		private readonly RepositoryHistoryControl repositoryHistoryControl;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		public HistoryForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.history").Replace("&", string.Empty);
			FormBorderStyle = FormBorderStyle.Sizable;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			repositoryHistoryControl = new RepositoryHistoryControl();
			repositoryHistoryControl.Location = new Point(8, 8);
			repositoryHistoryControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			repositoryHistoryControl.DocumentOpened += new DocumentOpenedEventHandler(repositoryHistoryControl_DocumentOpened);

			// The buttons are placed from the history control's initial bounds, 8 px below it. OK
			// is 160 px and Cancel is 75 px left of its right edge.
			int buttonsTop = repositoryHistoryControl.Bottom + 8;
			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.Location = new Point(repositoryHistoryControl.Right - 160, buttonsTop);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Click += new EventHandler(buttonOK_Click);

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(repositoryHistoryControl.Right - 75, buttonsTop);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			// An 8 px right margin, and 31 px below the button tops for a 23 px button plus 8.
			ClientSize = new Size(repositoryHistoryControl.Right + 8, buttonsTop + 31);
			Controls.Add(repositoryHistoryControl);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			// No AcceptButton is set, so Enter inside the history control does not trigger OK and
			// the save.
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Shows the history of the document in its folder.
		/// </summary>
		public void InitHistory(FolderDocumentData folderDocumentData)
		{
			repositoryHistoryControl.EditHistory(folderDocumentData);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// SaveChanges runs only when the control reports a change. OK without changes just
			// closes.
			if (repositoryHistoryControl.Changed)
				repositoryHistoryControl.SaveChanges();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void repositoryHistoryControl_DocumentOpened()
		{
			// Opening a revision ends the dialog with OK. SaveChanges is not called on this path.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
