using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;

namespace PelvoLin.ProcessModeler.Addin.Repository.Filehandling
{
	/// <summary>
	/// Lets the user pick a repository folder in the folder tree. OK is enabled while a folder is
	/// selected; the tree is read-only, so nothing can be moved or changed from here.
	/// </summary>
	public class FolderSelectForm : Form
	{
		private readonly RepositoryFolderTreeControl folderTreeControl;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		/// <param name="selectedFolderId">The folder selected at the start (int.MaxValue: the root).</param>
		/// <param name="hideTrash">True: the trash is not offered.</param>
		public FolderSelectForm(int selectedFolderId, bool hideTrash)
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pmr.folder.select");
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 420);

			folderTreeControl = new RepositoryFolderTreeControl();
			folderTreeControl.Location = new Point(8, 8);
			folderTreeControl.Size = new Size(344, 366);
			folderTreeControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			folderTreeControl.ReadOnly = true;
			folderTreeControl.FolderSelectionChanged += new FolderSelectionChangedEventHandler(folderTreeControl_FolderSelectionChanged);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(196, 386);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(277, 386);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(folderTreeControl);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			folderTreeControl.Init(selectedFolderId, hideTrash);
			UpdateOkButton();
		}

		/// <summary>
		/// The id of the selected folder; int.MaxValue if none is selected.
		/// </summary>
		public int SelectedFolderId
		{
			get { return folderTreeControl.SelectedFolderId; }
		}

		/// <summary>
		/// The full path of the selected folder, e.g. "Repository\Sales".
		/// </summary>
		public string SelectedFolderFullName
		{
			get { return folderTreeControl.SelectedFolderFullName; }
		}

		private void folderTreeControl_FolderSelectionChanged(RepositoryExplorerNode repositoryExplorerNode)
		{
			UpdateOkButton();
		}

		private void UpdateOkButton()
		{
			buttonOK.Enabled = folderTreeControl.SelectedFolderId != int.MaxValue;
		}
	}
}
