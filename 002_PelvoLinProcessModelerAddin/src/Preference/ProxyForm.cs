/*
 * Edits the Proxy preference with a host text box and a port box. The constructor splits the
 * stored "host:port" text into the two boxes, and OK joins them back and stores the result at
 * once, while Cancel closes without storing anything. An empty host stores an empty text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Sets the web proxy that the add-in's connections to the internet go through (the Proxy
	/// preference, "host:port"; empty for a direct connection).
	/// </summary>
	public class ProxyForm : Form
	{
		private readonly TextBox textBoxHost = new TextBox();
		private readonly NumericUpDown numericPort = new NumericUpDown();
		private readonly Button buttonOk = new Button();
		private readonly Button buttonCancel = new Button();

		public ProxyForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.proxy.form.title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 120);

			Label labelHost = new Label();
			labelHost.Text = CoreResourceHelper.Instance.GetStringValue("pm.proxy.form.host");
			labelHost.SetBounds(12, 15, 80, 20);
			textBoxHost.SetBounds(96, 12, 252, 20);
			Label labelPort = new Label();
			labelPort.Text = CoreResourceHelper.Instance.GetStringValue("pm.proxy.form.port");
			labelPort.SetBounds(12, 45, 80, 20);
			numericPort.SetBounds(96, 42, 80, 20);
			numericPort.Minimum = 1;
			numericPort.Maximum = 65535;
			// Minimum and Maximum are set first: the default maximum is 100 and a Value outside
			// the range throws, so 8080 could not be set before them.
			numericPort.Value = 8080;

			string proxy = Preferences.Instance.GetString(Preferences.EntryId.Proxy);
			if (!string.IsNullOrEmpty(proxy))
			{
				// The last colon splits host from port: "cache:3128" gives host "cache" and port
				// 3128.
				int colon = proxy.LastIndexOf(':');
				int port;
				// The range check keeps numericPort.Value from throwing. A leading colon, a
				// non-numeric port or an out-of-range port such as "cache:70000" puts the whole
				// text in the host box and leaves the port at 8080.
				if (colon > 0 && int.TryParse(proxy.Substring(colon + 1), out port) && port >= 1 && port <= 65535)
				{
					textBoxHost.Text = proxy.Substring(0, colon);
					numericPort.Value = port;
				}
				else
				{
					textBoxHost.Text = proxy;
				}
			}

			buttonOk.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOk.SetBounds(176, 84, 82, 26);
			buttonOk.Click += new EventHandler(buttonOk_Click);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.SetBounds(266, 84, 82, 26);
			buttonCancel.DialogResult = DialogResult.Cancel;

			Controls.Add(labelHost);
			Controls.Add(textBoxHost);
			Controls.Add(labelPort);
			Controls.Add(numericPort);
			Controls.Add(buttonOk);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			IconHelper.Instance.HandleEditionSensitivity(this);
		}

		/// <summary>Stores the proxy; an empty host means a direct connection.</summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			string host = textBoxHost.Text.Trim();
			// With a host, the port box's value follows a colon: host "cache" and port 3128 store
			// "cache:3128".
			Preferences.Instance.StoreString(Preferences.EntryId.Proxy, host.Length == 0 ? string.Empty : host + ":" + numericPort.Value);
			// Setting DialogResult before Close gives a modal caller OK, since this button has no
			// DialogResult of its own.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
