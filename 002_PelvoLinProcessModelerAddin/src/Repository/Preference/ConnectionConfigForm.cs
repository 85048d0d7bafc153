/*
 * Edits one connection in a dialog whose layout depends on two flags. The constructor stacks the
 * optional name row and the optional password rows above the connection control and sizes the
 * window from the control's bounds. Edit or New sets the starting values. OK calls the control's
 * MakeConnection with the name, password and prompt flag, taken from the visible fields or
 * otherwise carried over from the connection passed to Edit. A null result keeps the dialog open;
 * otherwise Connection is replaced and the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference
{
	/// <summary>
	/// Edits one database connection: the server settings of the connection control and, for a
	/// repository connection, its name and the repository user's password (or whether it is asked
	/// at login). OK gives the edited connection as Connection.
	/// </summary>
	public class ConnectionConfigForm : Form
	{
		private readonly bool showName;
		private readonly bool showPmUser;

		private readonly Label labelName;
		private readonly TextBox textBoxName;
		private readonly Label labelPmUserPassword;
		private readonly TextBox textBoxPmUserPassword;
		private readonly CheckBox checkBoxPromptForPmUserPassword;
		private readonly ConnectionConfigControl connectionConfigControl;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		/// <summary>
		/// Before OK this holds whatever Edit was given, or null after New, so it is not null only
		/// after a successful OK.
		/// </summary>
		private ConnectionConfig connection;

		/// <param name="showName">True: the connection gets a name (a repository connection).</param>
		/// <param name="showPmUser">True: the repository user's password is edited too.</param>
		public ConnectionConfigForm(bool showName, bool showPmUser)
		{
			this.showName = showName;
			this.showPmUser = showPmUser;

			Text = CoreResourceHelper.Instance.GetStringValue("pmr.connection.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			// Vertical offset for the next row: the name row adds 26 and the password rows add 50,
			// e.g. both shown puts the connection control at 84, neither at 8.
			int top = 8;
			labelName = new Label();
			labelName.Text = CoreResourceHelper.Instance.GetStringValue("pmr.connection.name");
			labelName.Location = new Point(8, top + 3);
			labelName.Size = new Size(150, 16);
			textBoxName = new TextBox();
			textBoxName.Location = new Point(160, top);
			textBoxName.Size = new Size(260, 20);
			// Only the name box is wired to this handler, because only the name decides whether OK
			// is enabled.
			textBoxName.TextChanged += new EventHandler(textBox_TextChanged);
			labelName.Visible = textBoxName.Visible = showName;
			if (showName)
				top += 26;

			labelPmUserPassword = new Label();
			labelPmUserPassword.Text = CoreResourceHelper.Instance.GetStringValue("pmr.connection.user.password");
			labelPmUserPassword.Location = new Point(8, top + 3);
			labelPmUserPassword.Size = new Size(150, 16);
			textBoxPmUserPassword = new TextBox();
			textBoxPmUserPassword.Location = new Point(160, top);
			textBoxPmUserPassword.Size = new Size(260, 20);
			textBoxPmUserPassword.UseSystemPasswordChar = true;
			checkBoxPromptForPmUserPassword = new CheckBox();
			checkBoxPromptForPmUserPassword.Text = CoreResourceHelper.Instance.GetStringValue("pmr.connection.user.password.prompt");
			// The checkbox sits 24 below the password box, which is why that block takes 50
			// pixels.
			checkBoxPromptForPmUserPassword.Location = new Point(160, top + 24);
			checkBoxPromptForPmUserPassword.Size = new Size(260, 20);
			checkBoxPromptForPmUserPassword.CheckedChanged += new EventHandler(checkBoxPromptForPmUserPassword_CheckedChanged);
			labelPmUserPassword.Visible = textBoxPmUserPassword.Visible = checkBoxPromptForPmUserPassword.Visible = showPmUser;
			if (showPmUser)
				top += 50;

			connectionConfigControl = new ConnectionConfigControl();
			connectionConfigControl.Location = new Point(8, top);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			// OK has no preset DialogResult; the click handler sets it only when MakeConnection
			// succeeds, so a failed build does not close the dialog.
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;

			// The window is at least 428 wide; e.g. a control 500 wide gives 516, with OK at 346
			// and Cancel at 431.
			int width = Math.Max(428, connectionConfigControl.Width + 16);
			int buttonsTop = connectionConfigControl.Bottom + 8;
			buttonOK.Location = new Point(width - 170, buttonsTop);
			buttonCancel.Location = new Point(width - 85, buttonsTop);
			// The 31 extra pixels hold the button row below the control.
			ClientSize = new Size(width, buttonsTop + 31);

			Controls.Add(labelName);
			Controls.Add(textBoxName);
			Controls.Add(labelPmUserPassword);
			Controls.Add(textBoxPmUserPassword);
			Controls.Add(checkBoxPromptForPmUserPassword);
			Controls.Add(connectionConfigControl);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			UpdateOkButton();
		}

		/// <summary>
		/// The connection as edited; set when the dialog is closed with OK.
		/// </summary>
		public ConnectionConfig Connection
		{
			get { return connection; }
		}

		/// <summary>
		/// Starts with the settings of an existing connection (which keeps its id).
		/// </summary>
		public void Edit(ConnectionConfig connection)
		{
			this.connection = connection;
			// A null connection is treated as a new one.
			if (connection == null)
			{
				New();
				return;
			}
			textBoxName.Text = connection.Name;
			textBoxPmUserPassword.Text = connection.PmUserPassword;
			// Checked is set after the password so that, if prompting is on, the CheckedChanged
			// handler clears and disables the password box.
			checkBoxPromptForPmUserPassword.Checked = connection.PromptForPmUserPassword;
			connectionConfigControl.Edit(connection);
			UpdateOkButton();
		}

		/// <summary>
		/// Starts with empty settings for a new connection.
		/// </summary>
		public void New()
		{
			connection = null;
			textBoxName.Text = string.Empty;
			textBoxPmUserPassword.Text = string.Empty;
			checkBoxPromptForPmUserPassword.Checked = false;
			UpdateOkButton();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Hidden fields take their values from the previous connection; for a new connection
			// that means a null name, a null password and no prompting.
			ConnectionConfig newConnection = connectionConfigControl.MakeConnection(
				showName ? textBoxName.Text.Trim() : (connection != null ? connection.Name : null),
				showPmUser ? textBoxPmUserPassword.Text : (connection != null ? connection.PmUserPassword : null),
				showPmUser ? checkBoxPromptForPmUserPassword.Checked : (connection != null && connection.PromptForPmUserPassword));
			if (newConnection == null)
				return;
			connection = newConnection;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			UpdateOkButton();
		}

		private void checkBoxPromptForPmUserPassword_CheckedChanged(object sender, EventArgs e)
		{
			// A password that is asked at login is not stored.
			textBoxPmUserPassword.Enabled = !checkBoxPromptForPmUserPassword.Checked;
			if (checkBoxPromptForPmUserPassword.Checked)
				textBoxPmUserPassword.Text = string.Empty;
		}

		private void UpdateOkButton()
		{
			// A name is required only when the name row is shown; a name of only spaces counts as
			// empty because of Trim.
			buttonOK.Enabled = !showName || textBoxName.Text.Trim().Length > 0;
		}
	}
}
