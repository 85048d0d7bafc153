/*
 * Shows the license dialog and drives it from the license held by the LicenseManager singleton.
 * InitForm derives every control's enabled state and caption from that license. Most handlers
 * change the license through LicenseManager and then call InitForm again, so the screen follows
 * the new state. Several buttons have two roles, and their click handlers pick the action by
 * comparing the button's current localized caption with resource strings, so the captions InitForm
 * sets also act as state. On close, the form may fall back to the free edition, and any
 * license-changed handler is told whether activation succeeded here.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using LicenseException = PelvoLin.ProcessModeler.Core.License.LicenseException;

namespace PelvoLin.ProcessModeler.Addin.License
{
	/// <summary>
	/// Implements ILocalizableForm so FormHelper can localize the controls through
	/// ResourceManagerBaseName and Components.
	/// </summary>
	public class LicenseForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.Windows.Forms.GroupBox groupBoxLicense;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxLicensee;
		private System.Windows.Forms.TextBox textBoxLicenseKey;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.ToolTip toolTipLicenseForm;
		private System.Windows.Forms.Button buttonModify;
		private System.Windows.Forms.GroupBox groupBoxActivation;
		private System.Windows.Forms.RadioButton radioButtonActivationInternet;
		private System.Windows.Forms.RadioButton radioButtonActivationOffline;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonSaveLicenseInfo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonMail;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxActivationKey;
		private System.Windows.Forms.Button buttonOpenActivationKey;
		private System.Windows.Forms.Panel panelOfflineInfo;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label7;
		/// <summary>
		/// Holds label7's localized text from before InitForm clears it, and is later used as the
		/// format string for the grace count.
		/// </summary>
		private string validationInfo;

		/// <summary>
		/// The license shown by the form; buttonRegister_Click replaces it with the entered one,
		/// while several handlers read LicenseManager's copy directly instead.
		/// </summary>
		private PelvoLin.ProcessModeler.Core.License.License license;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonActivateOrGetEval;
		private System.Windows.Forms.Button buttonBuyOrCancel;
		private System.Windows.Forms.Button buttonConfigureProxy;

		/// <summary>
		/// Set by InitForm when a valid, same-version license is not activated and the grace count
		/// has reached 0; LicenseForm_Closing then switches to the free edition.
		/// </summary>
		private bool gracePeriodExpired = false;
		/// <summary>
		/// Only a successful activation in buttonActivateOrGetEval_Click sets this;
		/// LicenseForm_Closing passes it to the handler.
		/// </summary>
		private bool licenseActivated = false;
		/// <summary>
		/// May be null; every use checks before calling.
		/// </summary>
		private ILicenseChangedHandler licenseChangedHandler = null;
		
		
		/// <summary>
		/// Order matters: localization must run before validationInfo is read from label7 so the
		/// localized text is kept, the grace count is decremented before InitForm reads it so the
		/// displayed count already includes this start, and the license must be fetched before
		/// InitForm dereferences it.
		/// </summary>
		public LicenseForm(bool decrementGraceCouter, ILicenseChangedHandler licenseChangedHandler)
		{
			
			this.licenseChangedHandler = licenseChangedHandler;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// decide which icon to set
			IconHelper.Instance.HandleEditionSensitivity(this);

			
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			validationInfo = label7.Text;

			if(decrementGraceCouter) 
			{
				LicenseManager.GetInstance().DecrementGraceCount();
			}
			
			license = LicenseManager.GetInstance().GetLicense();

		    InitForm();
		}

		#region ILocalizableForm#ResourceManagerBaseName
		/// <summary>
		/// Base name of the resources FormHelper uses to localize this form.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.License.Resources.LicenseForm";
			}
		}
		#endregion

		#region ILocalizableForm#Components
		public IContainer Components
		{
			get
			{
				return this.components;
			}
		}
		#endregion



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

		/// <summary>
		/// Recomputes the controls from the license. It starts from the no-license assumption and
		/// then narrows it in four cases: an activated full license is read-only with Continue; a
		/// full license whose version differs offers evaluation with Cancel; a same-version license
		/// that is not activated enables activation, with a close caption that depends on the grace
		/// count; and an invalid or evaluation license offers evaluation.
		/// </summary>
		private void InitForm()
		{
			//license textbox
			textBoxLicensee.Text = license.GetLicensee();
			textBoxLicenseKey.Text = license.GetKey();
			buttonRegister.Enabled = false;
            // Only the not-activated branch below refills label7, so the grace message is hidden
            // in all other states.
            this.label7.Text = ""; //message if Number of applications is exceeded		
			
			//license buttons
			//first assumption: there is no license ( first start) -> buttons are for creating a new license
			this.buttonBuyOrCancel.Enabled = true;
			this.buttonBuyOrCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.buynow");
			this.buttonClose.Enabled = true;
			this.buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.continue");

			// A valid evaluation license also takes the else branch, since only full licenses
			// count as OK here.
			if(license.IsValid() && !license.IsEvaluationPeriod())
			{
                
				//license is OK
				textBoxLicensee.Enabled = false;
				textBoxLicenseKey.Enabled = false;
				buttonRegister.Enabled = false;
                
				buttonModify.Enabled = true;

				if(LicenseManager.GetInstance().IsActivated())
				{
					groupBoxActivation.Enabled = false;

					buttonActivateOrGetEval.Enabled = false;
					buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate");
					buttonClose.Enabled = true;
					buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.continue");
				}
				else
				{

					// A version mismatch is tolerated in only one case: pm4 software with a pm2_2
					// license goes on to activation. Every other mismatch reopens the key fields
					// so a matching key can be entered, and the only choices left are evaluation
					// or Cancel.
					if(!BuildInfo.SWVersion.CompareTo(license.GetVersion()).Equals(0) //different versions
						&& !(BuildInfo.SWVersion.CompareTo(PelvoLin.ProcessModeler.Core.License.Version.pm4)==0 && license.GetVersion().CompareTo(PelvoLin.ProcessModeler.Core.License.Version.pm2_2)==0))
					{
                        buttonActivateOrGetEval.Enabled = true;                        

                        buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.geteval");
                        buttonClose.Enabled = true;
                        buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel");
                        // Modify is pointless here because the key fields are already editable.
                        buttonModify.Enabled = false;

                        groupBoxActivation.Enabled = false;
                        
                        textBoxLicensee.Enabled = true;
                        textBoxLicenseKey.Enabled = true;
                        buttonRegister.Enabled = false;
                    }

			    	else
					{
						

						// check if we are still in the gracePeriod!
						groupBoxActivation.Enabled = true;
					
						buttonActivateOrGetEval.Enabled = true;
					
						buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate");
		
						// we are still in the gracePeriod -> user can go on grateful
						if(LicenseManager.GetInstance().GetGraceCount() > 0)
						{
							buttonClose.Enabled = true;
							buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activatelater");

						}	
						// gracePeriod expired -> user must exit	
						else
						{
							gracePeriodExpired = true;
							buttonClose.Enabled = true;
							buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel");
                        
						}

						// For example, a grace count of 3 fills the {0} placeholder with 3.
						this.label7.Text = String.Format(validationInfo, LicenseManager.GetInstance().GetGraceCount());         

						// When the hardware hash ends with this suffix, internet activation is
						// unavailable. Checking the offline button unchecks the internet button in
						// the same group box, which raises radioButton_CheckedChanged and shows
						// the offline panel.
						if(HardwareInfo.GetInstance().GetHardwareHash().EndsWith("FFFFFF"))
						{
							this.radioButtonActivationOffline.Checked = true;
							this.radioButtonActivationInternet.Enabled = false;
						}
                
					}
				}
			}
			else
			{
				this.buttonActivateOrGetEval.Enabled = true;
				this.buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.geteval");

				// During evaluation, the close button keeps the Continue caption set above;
				// otherwise it becomes Cancel.
				if(!license.IsEvaluationPeriod())
				{
					this.buttonClose.Enabled = true;
					this.buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel");
				}

				buttonModify.Enabled = false;
				groupBoxActivation.Enabled = false;

			}
            
            // The icon is applied last, after the edition-sensitive setup in the constructor.
            this.Icon = IconHelper.Instance.GetIcon();


		}

		/// <summary>
		/// Builds the controls and applies localized layout from the form's resources. Only
		/// radioButtonActivationInternet has a CheckedChanged handler, which also covers the
		/// offline button because the two are in the same group. Both the Closing and FormClosing
		/// events are subscribed, so both handlers run on every close.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseForm));
			this.groupBoxLicense = new System.Windows.Forms.GroupBox();
			this.buttonModify = new System.Windows.Forms.Button();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.textBoxLicenseKey = new System.Windows.Forms.TextBox();
			this.textBoxLicensee = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTipLicenseForm = new System.Windows.Forms.ToolTip(this.components);
			this.buttonOpenActivationKey = new System.Windows.Forms.Button();
			this.buttonSaveLicenseInfo = new System.Windows.Forms.Button();
			this.buttonMail = new System.Windows.Forms.Button();
			this.buttonConfigureProxy = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonBuyOrCancel = new System.Windows.Forms.Button();
			this.buttonActivateOrGetEval = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.groupBoxActivation = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.panelOfflineInfo = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxActivationKey = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.radioButtonActivationOffline = new System.Windows.Forms.RadioButton();
			this.radioButtonActivationInternet = new System.Windows.Forms.RadioButton();
			this.groupBoxLicense.SuspendLayout();
			this.groupBoxActivation.SuspendLayout();
			this.panelOfflineInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxLicense
			// 
			resources.ApplyResources(this.groupBoxLicense, "groupBoxLicense");
			this.groupBoxLicense.Controls.Add(this.buttonModify);
			this.groupBoxLicense.Controls.Add(this.buttonRegister);
			this.groupBoxLicense.Controls.Add(this.textBoxLicenseKey);
			this.groupBoxLicense.Controls.Add(this.textBoxLicensee);
			this.groupBoxLicense.Controls.Add(this.label2);
			this.groupBoxLicense.Controls.Add(this.label1);
			this.groupBoxLicense.Name = "groupBoxLicense";
			this.groupBoxLicense.TabStop = false;
			// 
			// buttonModify
			// 
			resources.ApplyResources(this.buttonModify, "buttonModify");
			this.buttonModify.Name = "buttonModify";
			this.toolTipLicenseForm.SetToolTip(this.buttonModify, resources.GetString("buttonModify.ToolTip"));
			this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
			// 
			// buttonRegister
			// 
			resources.ApplyResources(this.buttonRegister, "buttonRegister");
			this.buttonRegister.Name = "buttonRegister";
			this.toolTipLicenseForm.SetToolTip(this.buttonRegister, resources.GetString("buttonRegister.ToolTip"));
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// textBoxLicenseKey
			// 
			resources.ApplyResources(this.textBoxLicenseKey, "textBoxLicenseKey");
			this.textBoxLicenseKey.Name = "textBoxLicenseKey";
			this.textBoxLicenseKey.TextChanged += new System.EventHandler(this.LicenseInfoChange);
			// 
			// textBoxLicensee
			// 
			resources.ApplyResources(this.textBoxLicensee, "textBoxLicensee");
			this.textBoxLicensee.Name = "textBoxLicensee";
			this.textBoxLicensee.TextChanged += new System.EventHandler(this.LicenseInfoChange);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonOpenActivationKey
			// 
			resources.ApplyResources(this.buttonOpenActivationKey, "buttonOpenActivationKey");
			this.buttonOpenActivationKey.Name = "buttonOpenActivationKey";
			this.toolTipLicenseForm.SetToolTip(this.buttonOpenActivationKey, resources.GetString("buttonOpenActivationKey.ToolTip"));
			this.buttonOpenActivationKey.Click += new System.EventHandler(this.buttonOpenActivationKey_Click);
			// 
			// buttonSaveLicenseInfo
			// 
			resources.ApplyResources(this.buttonSaveLicenseInfo, "buttonSaveLicenseInfo");
			this.buttonSaveLicenseInfo.Name = "buttonSaveLicenseInfo";
			this.toolTipLicenseForm.SetToolTip(this.buttonSaveLicenseInfo, resources.GetString("buttonSaveLicenseInfo.ToolTip"));
			this.buttonSaveLicenseInfo.Click += new System.EventHandler(this.buttonSaveLicenseInfo_Click);
			// 
			// buttonMail
			// 
			resources.ApplyResources(this.buttonMail, "buttonMail");
			this.buttonMail.Name = "buttonMail";
			this.toolTipLicenseForm.SetToolTip(this.buttonMail, resources.GetString("buttonMail.ToolTip"));
			this.buttonMail.Click += new System.EventHandler(this.buttonMail_Click);
			// 
			// buttonConfigureProxy
			// 
			resources.ApplyResources(this.buttonConfigureProxy, "buttonConfigureProxy");
			this.buttonConfigureProxy.Name = "buttonConfigureProxy";
			this.toolTipLicenseForm.SetToolTip(this.buttonConfigureProxy, resources.GetString("buttonConfigureProxy.ToolTip"));
			this.buttonConfigureProxy.Click += new System.EventHandler(this.buttonConfigureProxy_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.toolTipLicenseForm.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonBuyOrCancel
			// 
			resources.ApplyResources(this.buttonBuyOrCancel, "buttonBuyOrCancel");
			this.buttonBuyOrCancel.Name = "buttonBuyOrCancel";
			this.buttonBuyOrCancel.Click += new System.EventHandler(this.buttonBuyOrCancel_Click);
			// 
			// buttonActivateOrGetEval
			// 
			resources.ApplyResources(this.buttonActivateOrGetEval, "buttonActivateOrGetEval");
			this.buttonActivateOrGetEval.Name = "buttonActivateOrGetEval";
			this.buttonActivateOrGetEval.Click += new System.EventHandler(this.buttonActivateOrGetEval_Click);
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// groupBoxActivation
			// 
			this.groupBoxActivation.Controls.Add(this.label7);
			this.groupBoxActivation.Controls.Add(this.panelOfflineInfo);
			this.groupBoxActivation.Controls.Add(this.radioButtonActivationOffline);
			this.groupBoxActivation.Controls.Add(this.radioButtonActivationInternet);
			this.groupBoxActivation.Controls.Add(this.buttonConfigureProxy);
			resources.ApplyResources(this.groupBoxActivation, "groupBoxActivation");
			this.groupBoxActivation.Name = "groupBoxActivation";
			this.groupBoxActivation.TabStop = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// panelOfflineInfo
			// 
			this.panelOfflineInfo.Controls.Add(this.label5);
			this.panelOfflineInfo.Controls.Add(this.buttonSaveLicenseInfo);
			this.panelOfflineInfo.Controls.Add(this.label4);
			this.panelOfflineInfo.Controls.Add(this.label6);
			this.panelOfflineInfo.Controls.Add(this.textBoxActivationKey);
			this.panelOfflineInfo.Controls.Add(this.buttonMail);
			this.panelOfflineInfo.Controls.Add(this.buttonOpenActivationKey);
			this.panelOfflineInfo.Controls.Add(this.label3);
			resources.ApplyResources(this.panelOfflineInfo, "panelOfflineInfo");
			this.panelOfflineInfo.Name = "panelOfflineInfo";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// textBoxActivationKey
			// 
			resources.ApplyResources(this.textBoxActivationKey, "textBoxActivationKey");
			this.textBoxActivationKey.Name = "textBoxActivationKey";
			this.textBoxActivationKey.TextChanged += new System.EventHandler(this.textBoxActivationKey_TextChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// radioButtonActivationOffline
			// 
			resources.ApplyResources(this.radioButtonActivationOffline, "radioButtonActivationOffline");
			this.radioButtonActivationOffline.Name = "radioButtonActivationOffline";
			// 
			// radioButtonActivationInternet
			// 
			this.radioButtonActivationInternet.Checked = true;
			resources.ApplyResources(this.radioButtonActivationInternet, "radioButtonActivationInternet");
			this.radioButtonActivationInternet.Name = "radioButtonActivationInternet";
			this.radioButtonActivationInternet.TabStop = true;
			this.radioButtonActivationInternet.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// LicenseForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonActivateOrGetEval);
			this.Controls.Add(this.groupBoxActivation);
			this.Controls.Add(this.groupBoxLicense);
			this.Controls.Add(this.buttonBuyOrCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.LicenseForm_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LicenseForm_FormClosing);
			this.groupBoxLicense.ResumeLayout(false);
			this.groupBoxLicense.PerformLayout();
			this.groupBoxActivation.ResumeLayout(false);
			this.panelOfflineInfo.ResumeLayout(false);
			this.panelOfflineInfo.PerformLayout();
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Runs on each text change in either box. It builds a temporary License from the two
        /// fields and enables Register only when that license validates and its version equals
        /// BuildInfo.SWVersion. The two comparisons together reject any difference, so an older or
        /// a newer key both show the outdated message and leave Register disabled.
        /// </summary>
        private void LicenseInfoChange(object sender, System.EventArgs e)
        {
            this.buttonRegister.Enabled = false;

            PelvoLin.ProcessModeler.Core.License.License currentLicense = new PelvoLin.ProcessModeler.Core.License.License(this.textBoxLicensee.Text, this.textBoxLicenseKey.Text);

            if(currentLicense.IsValid())
            {

                if(PelvoLin.ProcessModeler.Core.Util.BuildInfo.SWVersion.CompareTo(currentLicense.GetVersion())>0
                    || PelvoLin.ProcessModeler.Core.Util.BuildInfo.SWVersion.CompareTo(currentLicense.GetVersion()) < 0)
                {
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.software.outdated"), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                    
                this.buttonRegister.Enabled = true;
            }
        }

		/// <summary>
		/// Stores the entered license through LicenseManager. If it has already expired, the stored
		/// license is reset, the free edition is enabled and the expiry date is shown. The
		/// activation key registry value is reset in either case, and InitForm then redraws from
		/// the new license.
		/// </summary>
		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			license = new PelvoLin.ProcessModeler.Core.License.License(this.textBoxLicensee.Text, this.textBoxLicenseKey.Text);
			// create regkeys and so on
			LicenseManager.GetInstance().SetLicense(license);			
			
			// Reads the manager's stored license after SetLicense, rather than the local field.
			if(LicenseManager.GetInstance().GetLicense().HasExpired())
			{
				LicenseManager.GetInstance().GetLicense().ResetLicense();
				LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();

				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired")
					+" "+LicenseManager.GetInstance().GetLicense().ExpiresAt().ToShortDateString(), 
					CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired.title"),
					MessageBoxButtons.OK, 
					MessageBoxIcon.Exclamation);
			}

			// if a valid licensekey was handled -> delete the activationkey! The activationkey was just for evaluationpurposes!
			RegistryHelper.ResetValue("License\\ActivationKey");
			
			InitForm();
		}

		/// <summary>
		/// Modify the registration -> this is just for users who know what they are doing
		/// (to prevent "screwed ups"
		/// After reactivation or a new license -> this code has to be disabled!
		/// </summary>
		private void buttonModify_Click(object sender, System.EventArgs e)
		{

			// Switches to edit mode: the key fields are enabled, activation and close are
			// disabled, and the buy button becomes Cancel. Clicking that Cancel only runs
			// InitForm, which restores the state from the stored license. Clearing the key raises
			// LicenseInfoChange when the key was not already empty, which disables Register until
			// the fields form a valid license again.
			this.textBoxLicensee.Enabled = true;
			this.textBoxLicenseKey.Enabled = true;
			this.buttonRegister.Enabled = true;
			this.buttonModify.Enabled = false;
			this.groupBoxActivation.Enabled = false;
			this.buttonActivateOrGetEval.Enabled = false;
			this.buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate");
			this.buttonClose.Enabled = false;
			this.buttonClose.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activatelater");
			this.buttonBuyOrCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel");
			this.buttonBuyOrCancel.Enabled = true;

			this.label7.Text = "";   
			this.textBoxLicenseKey.Text = "";

		}
		
		/// <summary>
		/// Switches between online and offline activation of the license
		/// online means via internet, offline means via e-mail
		/// </summary>
		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Wired only to the internet button but handles both directions. Offline leaves the
			// action button disabled until textBoxActivationKey_TextChanged or
			// buttonOpenActivationKey_Click finds a valid key.
			if(this.radioButtonActivationInternet.Checked)
			{
				this.panelOfflineInfo.Visible = false;
				this.buttonActivateOrGetEval.Enabled = true;
				this.buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate");
				this.buttonConfigureProxy.Visible = true;
			}
			else if(this.radioButtonActivationOffline.Checked)
			{
				this.panelOfflineInfo.Visible = true;
				this.buttonActivateOrGetEval.Enabled = false;
				this.buttonActivateOrGetEval.Text = CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate");
				this.buttonConfigureProxy.Visible = false;

			}

		}
		
		/// <summary>
		/// saves the licenseinformation from the registry to a file
		/// </summary>
		private void buttonSaveLicenseInfo_Click(object sender, System.EventArgs e)
		{
			// Writes key=value lines with licensee, key, hardware hash and version, then opens the
			// file in Notepad. The wait cursor is restored at the end whether or not a file was
			// chosen.
			System.Windows.Forms.Cursor oldCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			System.IO.Stream myStream;
			System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

			// The suggested file name embeds the licensee, for example licenseKey_Jane.txt for
			// licensee Jane.
			saveFileDialog1.FileName = "licenseKey_" + license.GetLicensee() + ".txt";
			saveFileDialog1.RestoreDirectory = true;
			
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// If OpenFile returns null, nothing is written and Notepad is not started.
				if((myStream = saveFileDialog1.OpenFile())!= null)
				{
					// write license information to file
					StreamWriter streamWriter = new StreamWriter(myStream);
					streamWriter.WriteLine("# Process Modeler for Microsoft Visio (TM)");
					streamWriter.WriteLine("# Generated License information");
					streamWriter.WriteLine("");
					streamWriter.WriteLine("LicenseeName="+license.GetLicensee());
					streamWriter.WriteLine("LicenseKey="+license.GetKey());
					try
					{
						streamWriter.WriteLine("HardwareHash="+HardwareInfo.GetInstance().GetHardwareHash());
					}
					catch(LicenseException exc)
					{
                        // When the hash cannot be read, the error is shown and a placeholder line
                        // plus the message as a # comment are written, so the file is still
                        // produced.
                        PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                        PMLogger.Instance.DebugLog(exc);
                        
						MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						streamWriter.WriteLine("HardwareHash=<undefined>");
						streamWriter.WriteLine("# "+exc.Message);
					}

					streamWriter.WriteLine("Version="+license.GetVersion().ToString());
					
					
					streamWriter.Close();

					// Notepad is started by name with the saved path.
					Process.Start ("Notepad", saveFileDialog1.FileName );
				}
			}
			// restore old cursor
			System.Windows.Forms.Cursor.Current = oldCursor;
		}

		/// <summary>
		/// invokes a mailto: - event. For sending out the license- information without saving the file
		/// </summary>
		private void buttonMail_Click(object sender, System.EventArgs e)
		{
			// Builds a mailto URI whose body lists the same fields as the saved file. %0A is the
			// URL-encoded line feed, so each field lands on its own line in the mail. Subject and
			// field values are inserted without further encoding.
			System.Windows.Forms.Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			string subject = CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.subject");
			
			string body = CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.body") + "%0A%0A";
			
			body += "LicenseeName="+license.GetLicensee()+"%0A";
			body += "LicenseKey="+license.GetKey()+"%0A";
			try
			{
				body += "HardwareHash="+HardwareInfo.GetInstance().GetHardwareHash()+"%0A";
			}
			catch(LicenseException exc)
			{
                PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                PMLogger.Instance.DebugLog(exc);
                // As in the save handler, a hash failure still produces a mail, with a placeholder
                // and the exception message in the body.
                PMLogger.Instance.InfoLog("Error");

				MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				body += ("HardwareHash=<undefined>%0A");
				body += exc.Message+"%0A";
			}
			body += "Version="+license.GetVersion().ToString()+"%0A";
			
			//after setting up everything mail-relevant -> show the mailtoolink 			
			string mailToLink = String.Format("mailto:{0}?subject={1}&body={2}",
				CoreResourceHelper.Instance.GetStringValue("pm.email.activationkey.request.address"),
				subject,
				body
				);

			// Process.Start hands the mailto URI to the system, which opens the registered mail
			// program.
			Process.Start(mailToLink);

			
			// restore old cursor
			Cursor.Current = oldCursor;
		}

		/// <summary>
		/// Open a licensefile to extract the activationkey
		/// </summary>
		private void buttonOpenActivationKey_Click(object sender, System.EventArgs e)
		{
			// Reads the chosen file line by line. Any line containing ActivationKey is split on
			// '=', and the segment after the first '=' is taken with quotes removed. For example,
			// the .reg line "ActivationKey"="ABC" yields ABC. A later match overwrites an earlier
			// one.
			this.buttonActivateOrGetEval.Enabled = true;
            
			System.IO.Stream myStream;
			OpenFileDialog openFileDialog1 = new OpenFileDialog();

			openFileDialog1.InitialDirectory = "c:\\" ;
			openFileDialog1.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.text")
				+ "|*.txt|"
				+ CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.registry")
				+ "|*.reg|"
				+ CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.all")
				+ "|*.*";
			openFileDialog1.FilterIndex = 1 ;
			openFileDialog1.RestoreDirectory = true ;

			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if((myStream = openFileDialog1.OpenFile()) != null)
				{
					StreamReader streamReader = new StreamReader( myStream );
					String line;
					Regex r = new Regex("=");
					while ((line = streamReader.ReadLine ()) != null)
					{
                        if (line.IndexOf("ActivationKey") >= 0)
						{

							String[] arr = r.Split(line);							
							// Setting the text raises textBoxActivationKey_TextChanged, which
							// already validates the key and sets the action button.
							this.textBoxActivationKey.Text = arr[1].Replace("\"", "");
						}
					}
					streamReader.Close();
					myStream.Close();

					// Validates again so an invalid key from the file produces an error message;
					// InitForm afterwards recomputes the buttons from the license.
					if(LicenseManager.GetInstance().IsActivationKeyValid(this.textBoxActivationKey.Text, true))
					{
						this.buttonActivateOrGetEval.Enabled = true;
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
			
			InitForm();

		}
		
		
		/// <summary>
		/// Any edit disables activation until the typed key passes LicenseManager's validity check.
		/// </summary>
		private void textBoxActivationKey_TextChanged(object sender, System.EventArgs e)
		{

			this.buttonActivateOrGetEval.Enabled = false;
			if(LicenseManager.GetInstance().IsActivationKeyValid(this.textBoxActivationKey.Text, true))
			{
				
				this.buttonActivateOrGetEval.Enabled = true;
			}
		}

		
		/// <summary>
		/// if the license is not activated and the grace period has expired -> Process Modeler switches back to the free edition
		/// </summary>
		private void LicenseForm_Closing(object sender, CancelEventArgs e)
		{
			

			// Downgrades only a license that is still not activated and whose grace period
			// InitForm found expired. The handler is then told whether this dialog activated the
			// license.
			if(!LicenseManager.GetInstance().IsActivated())
			{
				if(gracePeriodExpired)
				{
					LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();				
				}
			
			}

			if(licenseChangedHandler != null)
			{
				licenseChangedHandler.LicenseChanged(licenseActivated);
			}


		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Opens the help at a fixed topic id.
			VisioDocumentHelper.ShowHelpTopic(21400);
		}

		/// <summary>
		/// Chooses the action from the caption. For Activate, online mode asks LicenseManager to
		/// activate using the proxy preference and shows any LicenseException message. Offline mode
		/// stores the typed key in the registry. Either way, IsActivated then decides success. Any
		/// other exception is logged and shown.
		/// </summary>
		private void buttonActivateOrGetEval_Click(object sender, System.EventArgs e)
		{
			if(this.buttonActivateOrGetEval.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activate")))
			{
				
					try
					{
						System.Windows.Forms.Cursor oldCursor = System.Windows.Forms.Cursor.Current;
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

						// set activationkey only for this purposes, if the user enters it manually -> in online case, the activationkey will be requested and applicated automatically!
						// in order to start the activation process of the license


						// Online-Activation based on SOAP via internet
						if(radioButtonActivationInternet.Checked)
						{
							try
							{
								// The proxy comes from Preferences.EntryId.Proxy, the entry
								// ProxyForm is offered for.
								LicenseManager.GetInstance().Activate(Preferences.Instance.GetString(Preferences.EntryId.Proxy));
							}
							catch(LicenseException licExc)
							{
								PMLogger.Instance.ErrorLog(this.GetType(), licExc.Message);
                                PMLogger.Instance.DebugLog(licExc);
                                PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseexception.title"));
								
								
								
								MessageBox.Show(licExc.Message, 
									CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseexception.title"), 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Error);
							}
						}

						//Offline-Activation
						if(radioButtonActivationOffline.Checked)
						{
							RegistryHelper.SetValue("License\\ActivationKey", this.textBoxActivationKey.Text);								
							
						}

						// recheck status of the license - an exception is thrown if its not valid -> isActivated returns false
						if(LicenseManager.GetInstance().IsActivated())
						{
							// Cleared so LicenseForm_Closing does not downgrade an activated
							// license; RemoveGraceCount follows, and licenseActivated is set after
							// the success message.
							gracePeriodExpired = false;

							//Set the number of applications to the maximum value							
							LicenseManager.GetInstance().RemoveGraceCount();


							Dispose();
							MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseactivated.text"), 
								CoreResourceHelper.Instance.GetStringValue("pm.license.form.messagebox.licenseactivated.title"),								
								MessageBoxButtons.OK, 
								MessageBoxIcon.Information);

							licenseActivated = true;
						}

						// restore old cursor
						System.Windows.Forms.Cursor.Current = oldCursor;
					}
					catch(System.Exception exc)
					{
						PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                        PMLogger.Instance.DebugLog(exc);

						ExceptionUtil.Instance.ShowException(exc);
					}
			}
			else if(this.buttonActivateOrGetEval.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.geteval")))
			{
				// For the evaluation caption, a modal dialog is shown before InitForm redraws.
				HowToEvalForm htef = new HowToEvalForm();
				htef.ShowDialog();

			}

			InitForm();

		}
		

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			// The caption decides the outcome. Activate later keeps the current theme; Cancel
			// enables the free edition with the green theme; Continue sets the orange theme and
			// notifies the handler. Close then raises both closing events.
			if(this.buttonClose.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.activatelater")))
			{
				// keep the current theme
			}
			else if(this.buttonClose.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.cancel")))
			{
				LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();
				
				// use the green theme of the unlicensed edition
				Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, "itpThemeColorsGreen");
			}
			else if(this.buttonClose.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.continue")))
			{
				// use the orange theme of the licensed edition
				Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, "itpThemeColorsOrange");
				if(licenseChangedHandler != null)
				{
					licenseChangedHandler.LicenseContinue(true);
				}
			}

			Close();

		}

		private void buttonBuyOrCancel_Click(object sender, System.EventArgs e)
		{
            // Only the buy caption opens the order dialog. The Cancel caption set by
            // buttonModify_Click falls through to InitForm, which leaves edit mode.
            if(this.buttonBuyOrCancel.Text.Equals(CoreResourceHelper.Instance.GetStringValue("pm.license.form.button.buynow")))
            {
                HowToOrderForm htof = new HowToOrderForm();
                htof.ShowDialog();
            }

            InitForm();
		}

		private void buttonConfigureProxy_Click(object sender, System.EventArgs e)
		{
			// Shown modally; online activation reads the proxy from Preferences.
			ProxyForm pf = new ProxyForm();			
			pf.ShowDialog();
		}

		private void LicenseForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Runs on every close, including the title bar button. An unlicensed state always ends
			// in the free edition with the green theme, whichever button was used.
			if(LicenseManager.GetInstance().GetLicense().IsUnlicensed())
			{
				LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();
                Preferences.Instance.SetString(Preferences.EntryId.ThemeColors, "itpThemeColorsGreen");
            }
		}

	}
}
