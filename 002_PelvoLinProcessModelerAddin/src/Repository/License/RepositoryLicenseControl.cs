/*
 * A WinForms user control that shows the repository license stored in the database, lets a user
 * with the ChangeLicense permission enter or replace the licensee and license key, and activates
 * that key either through a web service or offline from a key file or typed text. InitControl is
 * the hub: it reloads the license and stored activation key, builds the status line and sets which
 * fields and buttons are enabled. The register, modify-cancel, open-key and activate handlers all
 * end by calling it again, so the screen always reflects what the database holds afterwards.
 * Handlers that read repositoryLicense rely on InitControl having loaded it first. Online
 * activation runs on a worker thread and hands its result back through the activationKey and
 * activationExceptionMessage fields.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.License
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections;
	using System.Windows.Forms;
	using System.IO;
	using System.Diagnostics;
	using System.Threading;
	using System.Text.RegularExpressions;
	using Service = PelvoLin.ProcessModeler.WebServices.Activation.Service;

	using PelvoLin.ProcessModeler.Core.Util;
	using ProxyForm = PelvoLin.ProcessModeler.Addin.Preference.ProxyForm;
	using Preferences = PelvoLin.ProcessModeler.Addin.Preference.Preferences;

	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Common.Logger;
	using PelvoLin.ProcessModeler.Database;
	using DBHash = PelvoLin.ProcessModeler.Database.License.DBHash;

	/// <summary>
	/// Summary description for RepositoryLicenseControl.
	/// </summary>
	public class RepositoryLicenseControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
		private System.Windows.Forms.GroupBox groupBoxActivation;
		private System.Windows.Forms.Panel panelOfflineInfo;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonSaveLicenseInfo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxActivationKey;
		private System.Windows.Forms.Button buttonMail;
		private System.Windows.Forms.Button buttonOpenActivationKey;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton radioButtonActivationOffline;
		private System.Windows.Forms.RadioButton radioButtonActivationInternet;
		private System.Windows.Forms.Button buttonConfigureProxy;
		private System.Windows.Forms.ToolTip toolTipLicenseForm;
		private System.Windows.Forms.GroupBox groupBoxLicense;
		private System.Windows.Forms.Button buttonModify;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.TextBox textBoxLicenseKey;
		private System.Windows.Forms.TextBox textBoxLicensee;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonActivate;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set by InitControl from the database or by buttonRegister_Click from the text boxes;
		/// null when no license is stored or loading failed.
		/// </summary>
		private PelvoLin.ProcessModeler.Core.License.License repositoryLicense;
		private PelvoLin.ProcessModeler.WebServices.Activation.Service service;
		/// <summary>
		/// Holds the key InitControl read from the database, and is overwritten by
		/// PerformActivation with the key returned by the service, which ActivateOnline then
		/// returns.
		/// </summary>
		private string activationKey;
		/// <summary>
		/// Error text written by the worker thread; empty means success. ActivateOnline clears it
		/// before each run and reads it after the wait dialog closes.
		/// </summary>
		private string activationExceptionMessage;
		/// <summary>
		/// Modal dialog shown during online activation; it is created on the UI thread and closed
		/// by the worker thread.
		/// </summary>
		private PelvoLin.ProcessModeler.Core.License.WaitDialog activationWaitForm;
		private System.Windows.Forms.Label labelStatus;

		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// When true, which is the default, InitControl requires the ChangeLicense repository
		/// permission and clears and disables the control without it; false skips that check
		/// entirely.
		/// </summary>
		private bool checkPermissions = true;

		/// <summary>
		/// Localization runs after InitializeComponent because it works on the controls that call
		/// creates; formResourceManager is needed later for the modify and cancel captions.
		/// </summary>
		public RepositoryLicenseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// actualize localization
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		#region "ILocalizableForm"
		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Repository.License.Resources.RepositoryLicenseControl"; }
		}
		#endregion

		#region Component Designer generated code
		public IContainer Components
		{
			get { return this.components; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		/// <summary>
		/// Empties both license fields and disables the whole control; InitControl calls it when
		/// the permission check fails.
		/// </summary>
		public void ClearControl()
		{
			this.textBoxLicensee.Text = string.Empty;
			this.textBoxLicenseKey.Text = string.Empty;
			this.Enabled = false;
		}

		public bool CheckPermissions
		{
			get { return this.checkPermissions; }
			set { this.checkPermissions = value; }
		}

		/// <summary>
		/// Resets the status line and the modify caption, then loads the license and chooses one of
		/// two layouts: a valid license shows read-only fields with activation offered if needed,
		/// anything else opens the fields for entry.
		/// </summary>
		public void InitControl()
		{

			// init display
			setStatusMessage(String.Empty);
			this.Enabled = true;
			buttonModify.Text = formResourceManager.GetStringValueOrNull("modify.text");

			// Get repository license info
			try
			{
				RepositoryAccessPermission repositoryAccessPermission = null;
				if (this.CheckPermissions)
				{
					repositoryAccessPermission = new RepositoryAccessPermission(true);
				}
				// The && short-circuit keeps the null repositoryAccessPermission from being used
				// when CheckPermissions is false.
				if (this.CheckPermissions && !repositoryAccessPermission.HasPermission(RepositoryFunction.ChangeLicense))
				{
                    // User can't change license. Disable Control
                    ClearControl();
                    return;
				}
				repositoryLicense = PelvoLin.ProcessModeler.Database.Queries.AccessQuery.GetLicense();
				// retrieve activation key
				activationKey = GetActivationKey();
				if (repositoryLicense != null)
				{
					// Check License against Repository and show status
					PelvoLin.ProcessModeler.Addin.Repository.Code.Access repositoryAccess = new PelvoLin.ProcessModeler.Addin.Repository.Code.Access();
					//Check database repository version
					String checkResult = repositoryAccess.CheckRepositoryVersion();
					// Only one message is shown: a repository version problem wins; the license is
					// checked only when the version check returns null or empty, and the
					// description is built only when both pass.
					if (checkResult != null && !checkResult.Equals(String.Empty))
					{
						setStatusMessage(CoreResourceHelper.Instance.GetStringValue("pmr.version.error.title") + ": " + checkResult);
					}
					else
					{
						checkResult = repositoryAccess.CheckRepositoryLicense();
						if (checkResult != null && !checkResult.Equals(String.Empty))
						{
							setStatusMessage(CoreResourceHelper.Instance.GetStringValue("repository.error.license.dialog.title") + ": " + checkResult);
						}
						else
						{
                            // license status info
							string licenseStatus = CoreResourceHelper.Instance.GetStringValue("pmr.about.info") + " ";
							// Built as text, version, then a parenthesised list. With natures Site
							// and Evaluation the loop gives "Site, Evaluation, " and the Substring
							// drops the trailing ", ".
							licenseStatus += repositoryLicense.GetVersion() + " (";
							// check for a repository-only license
							bool showsRepositoryOnly = false;
							foreach (PelvoLin.ProcessModeler.Core.License.Nature nature in repositoryLicense.GetNatures())
							{
								licenseStatus += nature.ToString() + ", ";
								// A Site nature makes the database part read as all database
								// systems instead of the license's single RDBMS type.
								if (nature.Equals(PelvoLin.ProcessModeler.Core.License.Nature.Site))
								{
									showsRepositoryOnly = true;
								}
							}
							licenseStatus = licenseStatus.Substring(0, licenseStatus.Length - 2);
							// The expiry date is appended only when isUnexpiredLicense returns
							// false.
							if (!repositoryLicense.isUnexpiredLicense())
							{
								licenseStatus += "; ";
								licenseStatus += CoreResourceHelper.Instance.GetStringValue("pmr.about.expires");
								licenseStatus += " " + repositoryLicense.ExpiresAt().ToShortDateString();
							}

							licenseStatus += "), ";

							if (showsRepositoryOnly)
							{
								licenseStatus += CoreResourceHelper.Instance.GetStringValue("pmr.about.all.rdbms");
							}
							else 
							{
								licenseStatus += repositoryLicense.getRdbmsType().ToString();
							}
							licenseStatus += ", ";
							// The edition is listed only when it is not Enterprise.
							if (!repositoryLicense.getRepositoryEdition().Equals(PelvoLin.ProcessModeler.Core.License.RepositoryEdition.Enterprise))
							{
								licenseStatus += repositoryLicense.getRepositoryEdition().ToString();
								licenseStatus += ", ";
							}
							// A limit of zero seats or documents is shown as unlimited; otherwise
							// the number is followed by the localized unit.
							if (repositoryLicense.getMaxSeats() == 0)
							{
								licenseStatus += CoreResourceHelper.Instance.GetStringValue("pmr.about.unlimited.seats");
							}
							else
							{
								licenseStatus += repositoryLicense.getMaxSeats() + " " + CoreResourceHelper.Instance.GetStringValue("pmr.about.seats");
							}
							licenseStatus += ", ";
							if (repositoryLicense.getMaxDocs() == 0)
							{
								licenseStatus += CoreResourceHelper.Instance.GetStringValue("pmr.about.unlimited.docs");
							}
							else
							{
								licenseStatus += repositoryLicense.getMaxDocs() + " " + CoreResourceHelper.Instance.GetStringValue("pmr.about.docs");
							}
							setStatusMessage(licenseStatus);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is shown and clears repositoryLicense, so the code below falls into
				// the entry layout.
				ExceptionUtil.Instance.ShowException(ex);
				repositoryLicense = null;
			}

			if (repositoryLicense != null && repositoryLicense.IsValidForRepository())
			{
				// the license is valid

				// display license info
				this.textBoxLicensee.Text = repositoryLicense.GetLicensee();
				this.textBoxLicenseKey.Text = repositoryLicense.GetKey();

				// disable license info editing and registering
				this.textBoxLicensee.Enabled = false;
				this.textBoxLicenseKey.Enabled = false;
				buttonRegister.Enabled = false;

                // enable change button
                buttonModify.Enabled = true;

				// check activation
				DBHash dbHash = new DBHash();
				// Activation is offered only when the stored key does not validate against the
				// license key and database type and the license has no Evaluation nature.
				if (dbHash.IsActivationKeyValid(activationKey, repositoryLicense.GetKey(), DBAccess.Instance.ConnectionConfiguration.Type) ||
					repositoryLicense.GetNatures().Contains(PelvoLin.ProcessModeler.Core.License.Nature.Evaluation))
				{
					// No activation required, because activation key is valid or evaluation license
					groupBoxActivation.Enabled = false;
					buttonActivate.Enabled = false;
				}
				else
				{
					// license key is not activated, needs activation
					groupBoxActivation.Enabled = true;
					buttonActivate.Enabled = true;
				}
			}
			else
			{
				// License is not valid, disable activation
                buttonModify.Enabled = false;
				groupBoxActivation.Enabled = false;

				// enable license entry
				this.textBoxLicensee.Enabled = true;
				this.textBoxLicenseKey.Enabled = true;
				buttonRegister.Enabled = true;

				groupBoxActivation.Enabled = false;
				// Setting Text raises TextChanged, so LicenseInfoChange recomputes
				// buttonRegister.Enabled from the emptied fields after the enable above.
				textBoxLicenseKey.Text = string.Empty;
				textBoxLicensee.Text = string.Empty;
			}
		}

		/// <summary>
		/// Shared TextChanged handler of both license text boxes; Register is enabled only while
		/// the typed pair forms a license that IsValidForRepository accepts.
		/// </summary>
		private void LicenseInfoChange(object sender, EventArgs e)
		{
			this.buttonRegister.Enabled = false;
			PelvoLin.ProcessModeler.Core.License.License newLicense = new PelvoLin.ProcessModeler.Core.License.License(textBoxLicensee.Text, textBoxLicenseKey.Text);
			if (newLicense.IsValidForRepository())
			{
				buttonRegister.Enabled = true;
			}
		}
		
		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			// The field is set before saving, but InitControl reloads it from the database, so the
			// display shows what SaveNewLicense actually stored, which it may have declined to
			// change.
			repositoryLicense = new PelvoLin.ProcessModeler.Core.License.License(textBoxLicensee.Text, textBoxLicenseKey.Text);
			SaveNewLicense(textBoxLicensee.Text, textBoxLicenseKey.Text);
			InitControl();
		}

		private void buttonModify_Click(object sender, System.EventArgs e)
		{
			// The button toggles by comparing its caption with the localized modify text: in
			// modify state it unlocks and clears the fields and switches to cancel; as cancel it
			// calls InitControl, which restores the stored license and the modify caption.
			if (buttonModify.Text.Equals(formResourceManager.GetStringValueOrNull("modify.text")))
			{
				textBoxLicensee.Enabled = true;
				textBoxLicenseKey.Enabled = true;
				buttonRegister.Enabled = true;
				buttonModify.Text = formResourceManager.GetStringValueOrNull("cancel.text");
				groupBoxActivation.Enabled = false;
				buttonActivate.Enabled = false;
				// Clearing the boxes raises LicenseInfoChange, which disables Register again until
				// a valid license is typed.
				textBoxLicenseKey.Text = string.Empty;
				textBoxLicensee.Text = string.Empty;
			}
			else
			{
				InitControl();
			}
		}

		/// <summary>
		/// Only the internet radio button is wired to this handler; both sit in the same group box,
		/// so checking offline unchecks internet and still raises it. Offline shows the key panel
		/// and disables Activate until a valid key is entered.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonActivationInternet.Checked)
			{
				panelOfflineInfo.Visible = false;
				buttonActivate.Enabled = true;
				buttonConfigureProxy.Visible = true;
			}
			else if (radioButtonActivationOffline.Checked)
			{
				panelOfflineInfo.Visible = true;
				buttonActivate.Enabled = false;
				buttonConfigureProxy.Visible = false;
			}
		}

		private void buttonConfigureProxy_Click(object sender, EventArgs e)
		{
			ProxyForm proxyForm = new ProxyForm();
			proxyForm.ShowDialog();
		}

		/// <summary>
		/// Writes the licensee, license key, database hash and version as key=value lines to a text
		/// file for requesting an activation key without internet, then opens it in Notepad.
		/// </summary>
		private void buttonSaveLicenseInfo_Click(object sender, EventArgs e)
		{
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			
			Stream myStream;
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			// The suggested name carries the licensee text unchanged.
			saveFileDialog1.FileName = "repositoryLicenseKey_" + repositoryLicense.GetLicensee() + ".txt";
			saveFileDialog1.RestoreDirectory = true;

			// The saved cursor is restored after the dialog in every case, including when it is
			// cancelled.
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if ((myStream = saveFileDialog1.OpenFile()) != null)
				{
					// create new file
					StreamWriter fileWriter = new StreamWriter(myStream);
					fileWriter.WriteLine("# Process Modeler Team Repository for Microsoft Visio (TM)");
					fileWriter.WriteLine("# Generated Repository License information");
					fileWriter.WriteLine("");
					fileWriter.WriteLine("LicenseeName=" + repositoryLicense.GetLicensee());
					fileWriter.WriteLine("LicenseKey=" + repositoryLicense.GetKey());
					try
					{
						// If the hash cannot be computed the error is shown and a HardwareHash
						// placeholder plus the message as a # comment are written instead, so the
						// file is still complete.
						fileWriter.WriteLine("DBHash=" + new DBHash().GetDBHash(new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().Type));
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						fileWriter.WriteLine("HardwareHash=<undefined>");
						fileWriter.WriteLine("# " + ex.Message);
					}
					fileWriter.WriteLine("Version=" + repositoryLicense.GetVersion());
					fileWriter.Close();

					// Open generated text file in textpad
					Process.Start("Notepad", saveFileDialog1.FileName);
				}
			}
			Cursor.Current = currentCursor;
		}

		/// <summary>
		/// Builds the same information as a mailto link; %0A is a percent-encoded line feed, giving
		/// one key=value per line in the mail body.
		/// </summary>
		private void buttonMail_Click(object sender, EventArgs e)
		{
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			string subject = CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.subject");
			string body = CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.body") + "%0A%0A";
			body += "LicenseeName=" + repositoryLicense.GetLicensee() + "%0A";
			body += "LicenseKey=" + repositoryLicense.GetKey() + "%0A";
			try
			{
				body += "DBHash=" + new DBHash().GetDBHash(new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().Type) + "%0A";
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				body += "HardwareHash=<undefined>%0A";
				// As in the file export, a hash failure puts a placeholder and the error message
				// into the body instead of aborting.
				body += ex.Message + "%0A";
			}
			body += "Version=" + repositoryLicense.GetVersion() + "%0A";

			string url = string.Format(
				"mailto:{0}?subject={1}&body={2}",
					CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.address"),
				subject, body);

			// Starting a mailto URI hands it to the system's default mail handler.
			Process.Start(url);

			Cursor.Current = currentCursor;
		}

		/// <summary>
		/// Reads an activation key from a text or registry file into the key box, validates it,
		/// then refreshes the whole control.
		/// </summary>
		private void buttonOpenActivationKey_Click(object sender, EventArgs e)
		{
			buttonActivate.Enabled = true;

			Stream myStream;
			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			openFileDialog1.InitialDirectory = "c:\\";
			openFileDialog1.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.text") + "|*.txt|" +
				CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.registry") + "|*.reg|" +
				CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.all") + "|*.*";
			openFileDialog1.FilterIndex = 1 ;
			openFileDialog1.RestoreDirectory = true ;

			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if ( (myStream = openFileDialog1.OpenFile()) != null )
				{
					StreamReader sr = new StreamReader(myStream);
					string activationKey = string.Empty;
					Regex expression = new Regex("=");
					// Each line containing ActivationKey is split on '=' and the second piece,
					// without double quotes, goes to the box; a line ActivationKey="XYZ" gives
					// XYZ. A later matching line overwrites an earlier one.
					while ((activationKey = sr.ReadLine()) != null)
					{
						if (activationKey.IndexOf("ActivationKey") >= 0)
						{
							string[] values = expression.Split(activationKey);
							// Setting Text raises textBoxActivationKey_TextChanged, which also
							// re-evaluates buttonActivate.
							textBoxActivationKey.Text = values[1].Replace("\"", string.Empty);
						}
					}
					myStream.Close();

					DBHash dbHash = new DBHash();
					// The key is checked against the license key and the active connection type; a
					// failing key only produces the message box.
					if (dbHash.IsActivationKeyValid(textBoxActivationKey.Text, repositoryLicense.GetKey(), new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().Type))
					{
						buttonActivate.Enabled = true;
					}
					else
					{
						MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.activationnotvalid.text"), 
							CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.activationnotvalid.title"), 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error);
					}
				}
			}
			// Runs in every case, including a cancelled dialog, and resets enabled states from the
			// database.
			InitControl();
		}

		/// <summary>
		/// Activate is enabled only while the typed key validates against repositoryLicense's key
		/// and the active connection type.
		/// </summary>
		private void textBoxActivationKey_TextChanged(object sender, EventArgs e)
		{
			buttonActivate.Enabled = false;
			DBHash dbHash = new DBHash();
			if (dbHash.IsActivationKeyValid(textBoxActivationKey.Text, repositoryLicense.GetKey(), new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().Type))
			{
				buttonActivate.Enabled = true;
			}
		}

		/// <summary>
		/// Gets an activation key from the service or from the key box, stores it in the first
		/// license row, and refreshes the control.
		/// </summary>
		private void buttonActivate_Click(object sender, EventArgs e)
		{
			try
			{
				string activkeyTemp = null;
				// Activate online
				if (radioButtonActivationInternet.Checked)
				{
					try
					{
						activkeyTemp = ActivateOnline();
					}
					catch (System.ComponentModel.LicenseException ex)
					{
						// A System.ComponentModel LicenseException is shown here and leaves
						// activkeyTemp null, so nothing is saved; the ProcessModeler
						// LicenseException that ActivateOnline throws reaches the outer catch,
						// which uses the same title.
						MessageBox.Show(ex.Message, CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseexception.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				// Activate offline
				else if (radioButtonActivationOffline.Checked)
				{
					activkeyTemp = textBoxActivationKey.Text;
				}

				// Same processing after online or offline activation
				if (activkeyTemp != null)
				{
					// save activation key in the database
					SaveActivationKey(activkeyTemp);
					textBoxActivationKey.Text = string.Empty;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseexception.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Runs after success or failure, so the activation group reflects the key now stored.
			InitControl();
		}

		/// <summary>
		/// Points the web service client at the activation endpoint, applies the proxy from
		/// preferences, runs PerformActivation behind the wait dialog, and returns the key or
		/// throws with the collected error.
		/// </summary>
		private string ActivateOnline()
		{
			Cursor currentCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			service = new Service();
			service.Url = "http://www.activation.example/processmodeler/activation";

			// configure proxy if it has been configured before
			string proxyHost = Preferences.Instance.GetString(Preferences.EntryId.Proxy);
			// An empty proxy preference means a direct connection.
			if (!proxyHost.Equals(string.Empty))
			{
				service.Proxy = new System.Net.WebProxy("http://" + proxyHost, true);
			}
			activationExceptionMessage = string.Empty;
			// PerformActivation runs on a worker thread while the modal WaitDialog blocks here.
			// Every path in PerformActivation closes the dialog, so ShowDialog returns once the
			// service call ends.
			// The dialog exists before the worker starts, because the worker closes it.
			Thread activating = new Thread(new ThreadStart(PerformActivation));
			activationWaitForm = new PelvoLin.ProcessModeler.Core.License.WaitDialog(service);
			activating.Start();
			activationWaitForm.ShowDialog();
			// A non-empty message means the worker failed; the cursor is restored before throwing
			// it.
			if (!activationExceptionMessage.Equals(string.Empty))
			{
				Cursor.Current = currentCursor;

				throw new PelvoLin.ProcessModeler.Core.License.LicenseException(activationExceptionMessage);
			}

			Cursor.Current = currentCursor;

			return this.activationKey;
		}

		/// <summary>
		/// Worker thread body: sends the license key from the text box and the database hash to the
		/// service and stores the returned key in activationKey; errors go to
		/// activationExceptionMessage for ActivateOnline.
		/// </summary>
		private void PerformActivation()
		{
			try
			{
				string hash = new DBHash().GetDBHash(new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations().GetActiveConnectionConfig().Type);
				string licenseKey = textBoxLicenseKey.Text;
				if (licenseKey != null)
				{
					this.activationKey = service.RepositoryActivate(licenseKey, hash);
					activationWaitForm.CloseDialog();
				}
			}
			catch (System.Web.Services.Protocols.SoapException ex)
			{
				// The SOAP fault message is used as a resource key to look up localized text.
				this.activationExceptionMessage = CoreResourceHelper.Instance.GetStringValue(ex.Message);
				activationWaitForm.CloseDialog();
			}
			catch (System.ComponentModel.LicenseException ex)
			{
				activationWaitForm.CloseDialog();
				this.activationExceptionMessage = ex.Message;
			}
			catch (Exception ex)
			{
				this.activationExceptionMessage = ex.Message;
				activationWaitForm.CloseDialog();
			}
		}

		/// <summary>
		/// Write-only; colors six buttons, while buttonOpenActivationKey keeps its own color.
		/// </summary>
		public Color ButtonColor
		{
			set
			{
				buttonSaveLicenseInfo.BackColor = value;
				buttonModify.BackColor = value;
				buttonActivate.BackColor = value;
				buttonRegister.BackColor = value;
				buttonMail.BackColor = value;
				buttonConfigureProxy.BackColor = value;

			}
		}

		/// <summary>
		/// Write-only; sets only the control's own BackColor, child controls keep theirs.
		/// </summary>
		public Color BackgroundColor
		{
			set
			{
				this.BackColor = value;
			}
		}

		private void setStatusMessage(string status)
		{
			this.labelStatus.Text = status;
		}

		/// <summary>
		/// Checks the license first and persists it only if the check passes or the user accepts a
		/// seat-limit warning. The first TLicense row is updated, or one is created when none
		/// exists.
		/// </summary>
		private void SaveNewLicense(string licensee, string licenseKey)
		{
			try
			{
				// Check license before saving
				PelvoLin.ProcessModeler.Addin.Repository.Code.Access repositoryAccess = new PelvoLin.ProcessModeler.Addin.Repository.Code.Access();
				string checkResult = repositoryAccess.CheckRepositoryLicense(licensee, licenseKey, null, false);
				// An empty result means the check passed; a seat-limit failure asks Yes or No, and
				// any other failure is shown and stops the save.
				if (!checkResult.Equals(string.Empty))
				{
					if (repositoryAccess.GetRepositoryLicenseStatus().Equals("repository.error.license.max.seats"))
					{
						DialogResult dialogResult;
						dialogResult = MessageBox.Show(checkResult + CoreResourceHelper.Instance.GetStringValue("repository.error.license.save.anyway"),
							CoreResourceHelper.Instance.GetStringValue("repository.error.license.dialog.title"),
							MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
						if (dialogResult.Equals(DialogResult.No))
						{
							return;
						}
					}
					else
					{
						MessageBox.Show(checkResult, CoreResourceHelper.Instance.GetStringValue("repository.error.license.dialog.title"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}

				// Save license in the database
				IList licenses = DBAccess.Instance.Get(typeof(PelvoLin.ProcessModeler.Database.Transport.TLicense));
				PelvoLin.ProcessModeler.Database.Transport.TLicense databaseObject;
				if (licenses.Count > 0)
				{
					// update existing license
					databaseObject = (PelvoLin.ProcessModeler.Database.Transport.TLicense) licenses[0];
					// Saving the same licensee and key leaves the row, and so its activation key,
					// untouched.
					if (databaseObject.Licensee == licensee && databaseObject.LicenseKey == licenseKey)
					{
						// nothing to do
						return;
					}
					databaseObject.Licensee = licensee;
					databaseObject.LicenseKey = licenseKey;
					// reset activation key when the license key is change
					databaseObject.ActivationKey = null;
					DBAccess.Instance.Update(databaseObject);
				}
				else
				{
					// create new license
					PelvoLin.ProcessModeler.Database.Transport.TLicense newLicense = new PelvoLin.ProcessModeler.Database.Transport.TLicense(licensee, licenseKey);
					DBAccess.Instance.Save(newLicense);
				}
			}
			catch (Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		/// <summary>
		/// Stores the key in the first row returned by a query over TLicense; with no row the
		/// indexing throws and the exception is shown through ExceptionUtil.
		/// </summary>
		private void SaveActivationKey(string activationKey)
		{
			try
			{
				IList licenses = DBAccess.Instance.ExecuteHibernateQuery(
					"from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TLicense));
				PelvoLin.ProcessModeler.Database.Transport.TLicense databaseObject = (PelvoLin.ProcessModeler.Database.Transport.TLicense) licenses[0];

				databaseObject.ActivationKey = activationKey;
				DBAccess.Instance.Update(databaseObject);
			}
			catch (Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
			}
		}

		/// <summary>
		/// Static so it can be used without the control; returns the first license row's activation
		/// key, or an empty string when there is no row, the key is null, or reading fails, in
		/// which case the error is logged and shown.
		/// </summary>
		public static string GetActivationKey()
		{
			try
			{
				IList databaseObjects = DBAccess.Instance.Get(typeof(PelvoLin.ProcessModeler.Database.Transport.TLicense));
				if (databaseObjects == null || databaseObjects.Count == 0)
				{
					return string.Empty;
				}
				PelvoLin.ProcessModeler.Database.Transport.TLicense databaseObject = (PelvoLin.ProcessModeler.Database.Transport.TLicense) databaseObjects[0];
				if (databaseObject.ActivationKey == null)
				{
					return string.Empty;
				}
				return databaseObject.ActivationKey;
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(typeof(RepositoryLicenseControl), e.Message);
				PMLogger.Instance.Log(e);
				ExceptionUtil.Instance.ShowException(e);
			}
			return string.Empty;
		}
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryLicenseControl));
			this.groupBoxActivation = new System.Windows.Forms.GroupBox();
			this.panelOfflineInfo = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonSaveLicenseInfo = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxActivationKey = new System.Windows.Forms.TextBox();
			this.buttonMail = new System.Windows.Forms.Button();
			this.buttonOpenActivationKey = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.radioButtonActivationOffline = new System.Windows.Forms.RadioButton();
			this.radioButtonActivationInternet = new System.Windows.Forms.RadioButton();
			this.buttonConfigureProxy = new System.Windows.Forms.Button();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.toolTipLicenseForm = new System.Windows.Forms.ToolTip(this.components);
			this.buttonModify = new System.Windows.Forms.Button();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.groupBoxLicense = new System.Windows.Forms.GroupBox();
			this.textBoxLicenseKey = new System.Windows.Forms.TextBox();
			this.textBoxLicensee = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBoxActivation.SuspendLayout();
			this.panelOfflineInfo.SuspendLayout();
			this.groupBoxLicense.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxActivation
			// 
			this.groupBoxActivation.AccessibleDescription = null;
			this.groupBoxActivation.AccessibleName = null;
			resources.ApplyResources(this.groupBoxActivation, "groupBoxActivation");
			this.groupBoxActivation.BackgroundImage = null;
			this.groupBoxActivation.Controls.Add(this.panelOfflineInfo);
			this.groupBoxActivation.Controls.Add(this.radioButtonActivationOffline);
			this.groupBoxActivation.Controls.Add(this.radioButtonActivationInternet);
			this.groupBoxActivation.Controls.Add(this.buttonConfigureProxy);
			this.groupBoxActivation.Controls.Add(this.buttonActivate);
			this.groupBoxActivation.Font = null;
			this.groupBoxActivation.Name = "groupBoxActivation";
			this.groupBoxActivation.TabStop = false;
			this.toolTipLicenseForm.SetToolTip(this.groupBoxActivation, resources.GetString("groupBoxActivation.ToolTip"));
			// 
			// panelOfflineInfo
			// 
			this.panelOfflineInfo.AccessibleDescription = null;
			this.panelOfflineInfo.AccessibleName = null;
			resources.ApplyResources(this.panelOfflineInfo, "panelOfflineInfo");
			this.panelOfflineInfo.BackgroundImage = null;
			this.panelOfflineInfo.Controls.Add(this.label5);
			this.panelOfflineInfo.Controls.Add(this.buttonSaveLicenseInfo);
			this.panelOfflineInfo.Controls.Add(this.label4);
			this.panelOfflineInfo.Controls.Add(this.label6);
			this.panelOfflineInfo.Controls.Add(this.textBoxActivationKey);
			this.panelOfflineInfo.Controls.Add(this.buttonMail);
			this.panelOfflineInfo.Controls.Add(this.buttonOpenActivationKey);
			this.panelOfflineInfo.Controls.Add(this.label3);
			this.panelOfflineInfo.Font = null;
			this.panelOfflineInfo.Name = "panelOfflineInfo";
			this.toolTipLicenseForm.SetToolTip(this.panelOfflineInfo, resources.GetString("panelOfflineInfo.ToolTip"));
			// 
			// label5
			// 
			this.label5.AccessibleDescription = null;
			this.label5.AccessibleName = null;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Font = null;
			this.label5.Name = "label5";
			this.toolTipLicenseForm.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
			// 
			// buttonSaveLicenseInfo
			// 
			this.buttonSaveLicenseInfo.AccessibleDescription = null;
			this.buttonSaveLicenseInfo.AccessibleName = null;
			resources.ApplyResources(this.buttonSaveLicenseInfo, "buttonSaveLicenseInfo");
			this.buttonSaveLicenseInfo.BackgroundImage = null;
			this.buttonSaveLicenseInfo.Font = null;
			this.buttonSaveLicenseInfo.Name = "buttonSaveLicenseInfo";
			this.toolTipLicenseForm.SetToolTip(this.buttonSaveLicenseInfo, resources.GetString("buttonSaveLicenseInfo.ToolTip"));
			this.buttonSaveLicenseInfo.Click += new System.EventHandler(this.buttonSaveLicenseInfo_Click);
			// 
			// label4
			// 
			this.label4.AccessibleDescription = null;
			this.label4.AccessibleName = null;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Font = null;
			this.label4.Name = "label4";
			this.toolTipLicenseForm.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// label6
			// 
			this.label6.AccessibleDescription = null;
			this.label6.AccessibleName = null;
			resources.ApplyResources(this.label6, "label6");
			this.label6.Font = null;
			this.label6.Name = "label6";
			this.toolTipLicenseForm.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
			// 
			// textBoxActivationKey
			// 
			this.textBoxActivationKey.AccessibleDescription = null;
			this.textBoxActivationKey.AccessibleName = null;
			resources.ApplyResources(this.textBoxActivationKey, "textBoxActivationKey");
			this.textBoxActivationKey.BackgroundImage = null;
			this.textBoxActivationKey.Font = null;
			this.textBoxActivationKey.Name = "textBoxActivationKey";
			this.toolTipLicenseForm.SetToolTip(this.textBoxActivationKey, resources.GetString("textBoxActivationKey.ToolTip"));
			this.textBoxActivationKey.TextChanged += new System.EventHandler(this.textBoxActivationKey_TextChanged);
			// 
			// buttonMail
			// 
			this.buttonMail.AccessibleDescription = null;
			this.buttonMail.AccessibleName = null;
			resources.ApplyResources(this.buttonMail, "buttonMail");
			this.buttonMail.BackgroundImage = null;
			this.buttonMail.Font = null;
			this.buttonMail.Name = "buttonMail";
			this.toolTipLicenseForm.SetToolTip(this.buttonMail, resources.GetString("buttonMail.ToolTip"));
			this.buttonMail.Click += new System.EventHandler(this.buttonMail_Click);
			// 
			// buttonOpenActivationKey
			// 
			this.buttonOpenActivationKey.AccessibleDescription = null;
			this.buttonOpenActivationKey.AccessibleName = null;
			resources.ApplyResources(this.buttonOpenActivationKey, "buttonOpenActivationKey");
			this.buttonOpenActivationKey.BackgroundImage = null;
			this.buttonOpenActivationKey.Font = null;
			this.buttonOpenActivationKey.Name = "buttonOpenActivationKey";
			this.toolTipLicenseForm.SetToolTip(this.buttonOpenActivationKey, resources.GetString("buttonOpenActivationKey.ToolTip"));
			this.buttonOpenActivationKey.Click += new System.EventHandler(this.buttonOpenActivationKey_Click);
			// 
			// label3
			// 
			this.label3.AccessibleDescription = null;
			this.label3.AccessibleName = null;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Font = null;
			this.label3.Name = "label3";
			this.toolTipLicenseForm.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// radioButtonActivationOffline
			// 
			this.radioButtonActivationOffline.AccessibleDescription = null;
			this.radioButtonActivationOffline.AccessibleName = null;
			resources.ApplyResources(this.radioButtonActivationOffline, "radioButtonActivationOffline");
			this.radioButtonActivationOffline.BackgroundImage = null;
			this.radioButtonActivationOffline.Font = null;
			this.radioButtonActivationOffline.Name = "radioButtonActivationOffline";
			this.toolTipLicenseForm.SetToolTip(this.radioButtonActivationOffline, resources.GetString("radioButtonActivationOffline.ToolTip"));
			// 
			// radioButtonActivationInternet
			// 
			this.radioButtonActivationInternet.AccessibleDescription = null;
			this.radioButtonActivationInternet.AccessibleName = null;
			resources.ApplyResources(this.radioButtonActivationInternet, "radioButtonActivationInternet");
			this.radioButtonActivationInternet.BackgroundImage = null;
			this.radioButtonActivationInternet.Checked = true;
			this.radioButtonActivationInternet.Font = null;
			this.radioButtonActivationInternet.Name = "radioButtonActivationInternet";
			this.radioButtonActivationInternet.TabStop = true;
			this.toolTipLicenseForm.SetToolTip(this.radioButtonActivationInternet, resources.GetString("radioButtonActivationInternet.ToolTip"));
			this.radioButtonActivationInternet.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// buttonConfigureProxy
			// 
			this.buttonConfigureProxy.AccessibleDescription = null;
			this.buttonConfigureProxy.AccessibleName = null;
			resources.ApplyResources(this.buttonConfigureProxy, "buttonConfigureProxy");
			this.buttonConfigureProxy.BackgroundImage = null;
			this.buttonConfigureProxy.Font = null;
			this.buttonConfigureProxy.Name = "buttonConfigureProxy";
			this.toolTipLicenseForm.SetToolTip(this.buttonConfigureProxy, resources.GetString("buttonConfigureProxy.ToolTip"));
			this.buttonConfigureProxy.Click += new System.EventHandler(this.buttonConfigureProxy_Click);
			// 
			// buttonActivate
			// 
			this.buttonActivate.AccessibleDescription = null;
			this.buttonActivate.AccessibleName = null;
			resources.ApplyResources(this.buttonActivate, "buttonActivate");
			this.buttonActivate.BackgroundImage = null;
			this.buttonActivate.Font = null;
			this.buttonActivate.Name = "buttonActivate";
			this.toolTipLicenseForm.SetToolTip(this.buttonActivate, resources.GetString("buttonActivate.ToolTip"));
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// buttonModify
			// 
			this.buttonModify.AccessibleDescription = null;
			this.buttonModify.AccessibleName = null;
			resources.ApplyResources(this.buttonModify, "buttonModify");
			this.buttonModify.BackgroundImage = null;
			this.buttonModify.Font = null;
			this.buttonModify.Name = "buttonModify";
			this.toolTipLicenseForm.SetToolTip(this.buttonModify, resources.GetString("buttonModify.ToolTip"));
			this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
			// 
			// buttonRegister
			// 
			this.buttonRegister.AccessibleDescription = null;
			this.buttonRegister.AccessibleName = null;
			resources.ApplyResources(this.buttonRegister, "buttonRegister");
			this.buttonRegister.BackgroundImage = null;
			this.buttonRegister.Font = null;
			this.buttonRegister.Name = "buttonRegister";
			this.toolTipLicenseForm.SetToolTip(this.buttonRegister, resources.GetString("buttonRegister.ToolTip"));
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// groupBoxLicense
			// 
			this.groupBoxLicense.AccessibleDescription = null;
			resources.ApplyResources(this.groupBoxLicense, "groupBoxLicense");
			this.groupBoxLicense.BackgroundImage = null;
			this.groupBoxLicense.Controls.Add(this.buttonModify);
			this.groupBoxLicense.Controls.Add(this.buttonRegister);
			this.groupBoxLicense.Controls.Add(this.textBoxLicenseKey);
			this.groupBoxLicense.Controls.Add(this.textBoxLicensee);
			this.groupBoxLicense.Controls.Add(this.label2);
			this.groupBoxLicense.Controls.Add(this.label1);
			this.groupBoxLicense.Font = null;
			this.groupBoxLicense.Name = "groupBoxLicense";
			this.groupBoxLicense.TabStop = false;
			this.toolTipLicenseForm.SetToolTip(this.groupBoxLicense, resources.GetString("groupBoxLicense.ToolTip"));
			// 
			// textBoxLicenseKey
			// 
			this.textBoxLicenseKey.AccessibleDescription = null;
			this.textBoxLicenseKey.AccessibleName = null;
			resources.ApplyResources(this.textBoxLicenseKey, "textBoxLicenseKey");
			this.textBoxLicenseKey.BackgroundImage = null;
			this.textBoxLicenseKey.Font = null;
			this.textBoxLicenseKey.Name = "textBoxLicenseKey";
			this.toolTipLicenseForm.SetToolTip(this.textBoxLicenseKey, resources.GetString("textBoxLicenseKey.ToolTip"));
			this.textBoxLicenseKey.TextChanged += new System.EventHandler(this.LicenseInfoChange);
			// 
			// textBoxLicensee
			// 
			this.textBoxLicensee.AccessibleDescription = null;
			this.textBoxLicensee.AccessibleName = null;
			resources.ApplyResources(this.textBoxLicensee, "textBoxLicensee");
			this.textBoxLicensee.BackgroundImage = null;
			this.textBoxLicensee.Font = null;
			this.textBoxLicensee.Name = "textBoxLicensee";
			this.toolTipLicenseForm.SetToolTip(this.textBoxLicensee, resources.GetString("textBoxLicensee.ToolTip"));
			this.textBoxLicensee.TextChanged += new System.EventHandler(this.LicenseInfoChange);
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			this.toolTipLicenseForm.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			this.toolTipLicenseForm.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// labelStatus
			// 
			this.labelStatus.AccessibleDescription = null;
			this.labelStatus.AccessibleName = null;
			resources.ApplyResources(this.labelStatus, "labelStatus");
			this.labelStatus.Font = null;
			this.labelStatus.Name = "labelStatus";
			this.toolTipLicenseForm.SetToolTip(this.labelStatus, resources.GetString("labelStatus.ToolTip"));
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.labelStatus);
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.toolTipLicenseForm.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
			// 
			// RepositoryLicenseControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxActivation);
			this.Controls.Add(this.groupBoxLicense);
			this.Font = null;
			this.Name = "RepositoryLicenseControl";
			this.toolTipLicenseForm.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.groupBoxActivation.ResumeLayout(false);
			this.panelOfflineInfo.ResumeLayout(false);
			this.panelOfflineInfo.PerformLayout();
			this.groupBoxLicense.ResumeLayout(false);
			this.groupBoxLicense.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
