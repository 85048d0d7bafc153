/*
 * Lists one line for each imported file, with a green or red dot, the file name and a message,
 * under a summary label. OK and Cancel close through their DialogResult, which the caller reads to
 * decide what to keep. SetImportStatus can be called from another thread. It queues the line onto
 * the UI thread with BeginInvoke, so lines appear asynchronously, in the order they were queued.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// Result of an import into the repository: a line a file (success or failure with its
	/// message) under a summary. OK keeps what was imported, Cancel drops it; OK is disabled where
	/// nothing may be kept.
	/// </summary>
	public class ImportResultForm : Form
	{
		/// <summary>
		/// Indexes into imageList, matching the order in which the images are added: green first,
		/// then red.
		/// </summary>
		private const int ImageSuccess = 0;
		private const int ImageFailure = 1;

		private Label labelInfo;
		private ListView listView;
		private ColumnHeader columnStatus;
		private ColumnHeader columnFile;
		private ColumnHeader columnMessage;
		private ImageList imageList;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// Matches AddStatus, so BeginInvoke can run it on the UI thread.
		/// </summary>
		private delegate void SetImportStatusDelegate(bool success, string fileName, string errorMsg);

		public ImportResultForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.listView = new ListView();
			this.columnStatus = new ColumnHeader();
			this.columnFile = new ColumnHeader();
			this.columnMessage = new ColumnHeader();
			this.imageList = new ImageList();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.imageList.ImageSize = new Size(16, 16);
			this.imageList.Images.Add(MakeMark(Color.Green));
			this.imageList.Images.Add(MakeMark(Color.Red));

			this.labelInfo.Location = new Point(12, 9);
			this.labelInfo.Size = new Size(456, 40);
			this.labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			this.columnStatus.Width = 24;
			this.columnFile.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.import.result.file", false);
			this.columnFile.Width = 160;
			this.columnMessage.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.import.result.message", false);
			this.columnMessage.Width = 260;
			this.listView.Columns.AddRange(new ColumnHeader[] { this.columnStatus, this.columnFile, this.columnMessage });
			this.listView.Location = new Point(12, 52);
			this.listView.Size = new Size(456, 200);
			this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listView.View = View.Details;
			this.listView.FullRowSelect = true;
			this.listView.SmallImageList = this.imageList;

			this.buttonOK.Location = new Point(312, 262);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;

			this.buttonCancel.Location = new Point(393, 262);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(480, 297);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.import.result.title", false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A transparent 16x16 bitmap with a 10 px disc centred from 3 to 13. It is the per-row
		/// status mark.
		/// </summary>
		private static Bitmap MakeMark(Color color)
		{
			Bitmap bitmap = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Brush brush = new SolidBrush(color))
			{
				g.FillEllipse(brush, 3, 3, 10, 10);
			}
			return bitmap;
		}

		/// <summary>
		/// The summary above the list.
		/// </summary>
		public void setInfo(string info)
		{
			labelInfo.Text = info;
		}

		public void SetOkButtonEnabled(bool enabled)
		{
			buttonOK.Enabled = enabled;
			// When OK is disabled, Enter goes to Cancel instead of a button that cannot be
			// pressed.
			AcceptButton = enabled ? buttonOK : buttonCancel;
		}

		/// <summary>
		/// Adds the line of a file; an empty message of a success reads as "imported". May be
		/// called from the import's worker thread.
		/// </summary>
		public void SetImportStatus(bool success, string fileName, string errorMsg)
		{
			// From another thread, the call is queued and returns at once without waiting for the
			// line to be added.
			if (InvokeRequired)
			{
				BeginInvoke(new SetImportStatusDelegate(AddStatus), new object[] { success, fileName, errorMsg });
			}
			else
			{
				AddStatus(success, fileName, errorMsg);
			}
		}

		private void AddStatus(bool success, string fileName, string errorMsg)
		{
			ListViewItem item = new ListViewItem(string.Empty, success ? ImageSuccess : ImageFailure);
			item.SubItems.Add(fileName);
			string message = errorMsg;
			// Only an exactly empty message is replaced. A failure's message is shown as given.
			if (message == String.Empty)
			{
				message = CoreResourceHelper.Instance.GetStringValue("pmr.import.file.successful");
			}
			item.SubItems.Add(message);
			listView.Items.Add(item);
		}
	}
}
