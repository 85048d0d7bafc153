/*
 * Login dialog that wraps a RepositoryLoginControl with OK, Cancel and Help buttons. The
 * constructor builds the controls, applies edition sensitivity and then localizes them from the
 * executing assembly. Cancel clears the saved password of the active connection configuration and
 * writes the configuration back to the registry.
 */
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference {
	public class RepositoryLoginForm : System.Windows.Forms.Form, PelvoLin.ProcessModeler.Common.Localization.ILocalizableForm {
		public RepositoryLoginForm() {
			InitializeComponent();

			PelvoLin.ProcessModeler.Addin.IconHelper.Instance.HandleEditionSensitivity(this);

			PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Resource base name the form exposes through ILocalizableForm, pointing at its own
		/// resources in this assembly.
		/// </summary>
		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Repository.Preference.Resources.RepositoryLoginForm";
			}
		}

		public System.ComponentModel.IContainer Components {
			get {
				return components;
			}
		}

		public RepositoryLoginControl RepositoryLoginControl {
			get {
				return repositoryLoginControl;
			}
		}

		/// <summary>
		/// components owns the tooltip created in InitializeComponent, so disposing it releases the
		/// tooltip; base.Dispose releases the child controls.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// OK saves the login and closes the dialog only after the password check passes; otherwise
		/// the dialog stays open for another attempt.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e) {
			if (repositoryLoginControl.ValidPasswordEntered()) {
				repositoryLoginControl.Save();
				DialogResult = System.Windows.Forms.DialogResult.OK;
			} else {
				// The {0} placeholder in the localized message is replaced with the user name from
				// License.Username.
				System.Windows.Forms.MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.invalid.user.password").Replace("{0}", PelvoLin.ProcessModeler.Addin.Repository.License.License.Username), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		private void helpButton_Click(object sender, System.EventArgs e) {
			PelvoLin.ProcessModeler.Addin.VisioDocumentHelper.ShowHelpTopic(24900);
		}

		/// <summary>
		/// The button's own DialogResult of Cancel closes the dialog. This handler only empties the
		/// stored password of the active connection and writes that change to the registry.
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations connectionConfigurations = new PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfigurations();
			PelvoLin.ProcessModeler.Database.Configuration.ConnectionConfig connectionConfig = connectionConfigurations.GetActiveConnectionConfig();
			connectionConfig.PmUserPassword = string.Empty;

			connectionConfigurations.StoreToRegistry();
		}

		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ToolTip toolTip;
		private RepositoryLoginControl repositoryLoginControl;
		private System.Windows.Forms.Button helpButton;
		private System.ComponentModel.IContainer components;
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryLoginForm));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.helpButton = new System.Windows.Forms.Button();
			this.repositoryLoginControl = new PelvoLin.ProcessModeler.Addin.Repository.Preference.RepositoryLoginControl();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = null;
			this.buttonCancel.AccessibleName = null;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.BackgroundImage = null;
			this.buttonCancel.Font = null;
			this.buttonCancel.Name = "buttonCancel";
			this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = null;
			this.buttonOK.AccessibleName = null;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.BackgroundImage = null;
			this.buttonOK.Font = null;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// helpButton
			// 
			this.helpButton.AccessibleDescription = null;
			this.helpButton.AccessibleName = null;
			resources.ApplyResources(this.helpButton, "helpButton");
			this.helpButton.BackgroundImage = null;
			this.helpButton.Font = null;
			this.helpButton.Name = "helpButton";
			this.toolTip.SetToolTip(this.helpButton, resources.GetString("helpButton.ToolTip"));
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// repositoryLoginControl
			// 
			this.repositoryLoginControl.AccessibleDescription = null;
			this.repositoryLoginControl.AccessibleName = null;
			resources.ApplyResources(this.repositoryLoginControl, "repositoryLoginControl");
			this.repositoryLoginControl.BackgroundImage = null;
			this.repositoryLoginControl.Font = null;
			this.repositoryLoginControl.Name = "repositoryLoginControl";
			this.toolTip.SetToolTip(this.repositoryLoginControl, resources.GetString("repositoryLoginControl.ToolTip"));
			// 
			// RepositoryLoginForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.repositoryLoginControl);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Font = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RepositoryLoginForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);
		}

		#endregion
	}
}
