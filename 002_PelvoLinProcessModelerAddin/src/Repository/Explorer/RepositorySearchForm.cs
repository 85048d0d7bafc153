using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// A window that searches one folder of the repository with its subfolders; a found document
	/// opens on double-click.
	/// </summary>
	public class RepositorySearchForm : Form
	{
		private readonly RepositorySearchControl repositorySearchControl;
		private readonly Button buttonClose;

		public RepositorySearchForm()
		{
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			ClientSize = new Size(492, 330);

			repositorySearchControl = new RepositorySearchControl();
			repositorySearchControl.Location = new Point(8, 8);
			repositorySearchControl.Size = new Size(476, 280);
			repositorySearchControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			repositorySearchControl.DisableBpdOnly = true;
			repositorySearchControl.OpenSelectedDocumentImmediately = true;

			buttonClose = new Button();
			buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.close");
			buttonClose.Location = new Point(409, 298);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.Click += new EventHandler(buttonClose_Click);

			Controls.Add(repositorySearchControl);
			Controls.Add(buttonClose);
			CancelButton = buttonClose;
		}

		/// <summary>
		/// Searches in the given folder (and its subfolders); the caption names the folder.
		/// </summary>
		public void Init(int folderId)
		{
			repositorySearchControl.SearchFolderId = folderId;
			Text = CoreResourceHelper.Instance.GetStringValue("pmr.search.in.folder").Replace("{0}", new Code.Folder().GetFolderFullName(folderId));
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
