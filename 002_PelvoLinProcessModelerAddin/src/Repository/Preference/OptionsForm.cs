/*
 * Shows the repository preferences as a fixed dialog with two tabs: the connection and repository
 * settings control, and the licence control. The tab control is sized to fit the larger of the two
 * controls. The settings control is filled in the constructor. The licence control is filled only
 * the first time its tab is selected. OK first validates the settings, then stores them and closes
 * with DialogResult.OK. Every other way of closing reaches the Closed handler without OK, which
 * resets the configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Repository.License;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference
{
	/// <summary>
	/// The repository preferences of the Repository menu: the connections and repository settings,
	/// and the repository's licence. The settings are stored on OK and put back otherwise.
	/// </summary>
	public class OptionsForm : Form
	{
		/// <summary>
		/// Help topic number passed to VisioDocumentHelper.ShowHelpTopic by the Help button.
		/// </summary>
		private const int HLP_OPTIONS_TOPIC = 23700;

		private readonly TabControl tabControl;
		private readonly TabPage tabPageConnection;
		private readonly TabPage tabPageLicense;
		private readonly RepositoryOptionsControl repositoryOptionsControl;
		private readonly RepositoryLicenseControl repositoryLicenseControl;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;
		private readonly Button buttonHelp;
		/// <summary>
		/// Set when the licence tab is first selected, so InitControl runs at most once for each
		/// form instance.
		/// </summary>
		private bool licenseControlInitialized;

		public OptionsForm()
		{
			// The menu entry text is reused as the title. Removing '&' drops the access-key
			// marker, so "Re&pository" would read "Repository".
			Text = CoreResourceHelper.Instance.GetStringValue("pmr.menuentry.repository.preferences").Replace("&", string.Empty);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;

			repositoryOptionsControl = new RepositoryOptionsControl();
			repositoryOptionsControl.Location = new Point(4, 4);
			repositoryLicenseControl = new RepositoryLicenseControl();
			repositoryLicenseControl.Location = new Point(4, 4);

			tabPageConnection = new TabPage(CoreResourceHelper.Instance.GetStringValue("pmr.options.connection"));
			tabPageConnection.Controls.Add(repositoryOptionsControl);
			tabPageLicense = new TabPage(CoreResourceHelper.Instance.GetStringValue("pmr.options.license"));
			tabPageLicense.Controls.Add(repositoryLicenseControl);

			tabControl = new TabControl();
			tabControl.Location = new Point(8, 8);
			// Width is the wider control plus 16 and height is the taller control plus 34, leaving
			// room for the tab headers and borders. For example, controls of 400x300 and 380x320
			// give 416x354.
			tabControl.Size = new Size(
				Math.Max(repositoryOptionsControl.Width, repositoryLicenseControl.Width) + 16,
				Math.Max(repositoryOptionsControl.Height, repositoryLicenseControl.Height) + 34);
			tabControl.TabPages.Add(tabPageConnection);
			tabControl.TabPages.Add(tabPageLicense);
			tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);

			// Buttons sit 8 px below the tabs. With the default button width of 75, Cancel at
			// Right-75 ends flush with the tab control, and OK at Right-160 ends 10 px before
			// Cancel.
			int buttonsTop = tabControl.Bottom + 8;
			buttonHelp = new Button();
			buttonHelp.Text = CoreResourceHelper.Instance.GetStringValue("pmr.options.help");
			buttonHelp.Location = new Point(8, buttonsTop);
			buttonHelp.Click += new EventHandler(buttonHelp_Click);
			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.Location = new Point(tabControl.Right - 160, buttonsTop);
			// OK has no DialogResult of its own, so its handler can keep the dialog open when
			// validation fails. Cancel closes through its DialogResult alone.
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(tabControl.Right - 75, buttonsTop);

			Controls.Add(tabControl);
			Controls.Add(buttonHelp);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			// Leaves an 8 px margin on the right and 31 px below the button tops (23 px button
			// plus 8).
			ClientSize = new Size(tabControl.Right + 8, buttonsTop + 31);
			Closed += new EventHandler(OptionsForm_Closed);

			// Filled before the form is shown, because the connection tab is the one selected on
			// opening.
			repositoryOptionsControl.Init(null);
			repositoryOptionsControl.LoadPreferences(false, true);
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The licence is read from the repository only when its page is shown, because reading
			// it connects to the configured server.
			if (tabControl.SelectedTab == tabPageLicense && !licenseControlInitialized)
			{
				// The flag is set before the call, so InitControl is not repeated on later tab
				// switches even if it fails.
				licenseControlInitialized = true;
				repositoryLicenseControl.InitControl();
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// When validation fails, nothing is stored and the dialog stays open.
			if (!repositoryOptionsControl.ControlSettings())
				return;
			repositoryOptionsControl.StorePreferences();
			// DialogResult is set before Close, so the Closed handler sees OK and keeps the stored
			// configuration.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(HLP_OPTIONS_TOPIC);
		}

		private void OptionsForm_Closed(object sender, EventArgs e)
		{
			// Cancel, Escape and the close box put the connection list back as it was.
			if (DialogResult != DialogResult.OK)
				repositoryOptionsControl.ResetConfiguration();
		}
	}
}
