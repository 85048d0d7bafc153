using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.WebServices.Activation;

namespace PelvoLin.ProcessModeler.Core.License
{
	/// <summary>
	/// Shown modal while a worker thread waits for the activation service. The worker closes it
	/// with CloseDialog (from any thread, also before the dialog is shown); Cancel aborts the
	/// service call.
	/// </summary>
	public class WaitDialog : Form
	{
		private readonly Service service;
		private readonly Label labelWait;
		private readonly Button buttonCancel;

		private readonly object closeLock = new object();
		private bool closeRequested;

		public WaitDialog(Service service)
		{
			this.service = service;

			labelWait = new Label();
			labelWait.AutoSize = false;
			labelWait.TextAlign = ContentAlignment.MiddleCenter;
			labelWait.Dock = DockStyle.Top;
			labelWait.Height = 60;
			labelWait.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.waitdialog.text");

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel");
			buttonCancel.Size = new Size(90, 26);
			buttonCancel.Location = new Point(125, 70);
			buttonCancel.Click += new EventHandler(buttonCancel_Click);

			Text = CoreResourceHelper.Instance.GetStringValue("pm.license.waitdialog.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ControlBox = false;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(340, 110);
			Controls.Add(labelWait);
			Controls.Add(buttonCancel);
			CancelButton = buttonCancel;

			Shown += new EventHandler(WaitDialog_Shown);
		}

		/// <summary>
		/// Closes the dialog; safe to call from the worker thread.
		/// </summary>
		public void CloseDialog()
		{
			lock (closeLock)
			{
				closeRequested = true;
				if (!IsHandleCreated || IsDisposed)
				{
					// Not shown yet: the Shown handler closes it at once.
					return;
				}
			}
			try
			{
				BeginInvoke(new MethodInvoker(Close));
			}
			catch (InvalidOperationException)
			{
				// The dialog was closed and its handle destroyed meanwhile.
			}
		}

		private void WaitDialog_Shown(object sender, EventArgs e)
		{
			lock (closeLock)
			{
				if (closeRequested)
				{
					Close();
				}
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (service != null)
			{
				service.Abort();
			}
			Close();
		}
	}
}
