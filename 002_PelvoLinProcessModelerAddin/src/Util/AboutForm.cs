using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Util
{
	public class AboutForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.Windows.Forms.ToolTip toolTip;
		private Label label1;
		private Label label2;
		private Label label3;
		private LinkLabel linkLabel1;
		private Label labelCopyright;
		private Button buttonOk;
		private Label label4;
		private System.Windows.Forms.Label labelFramework;
		private System.ComponentModel.IContainer components;
		
		public AboutForm(VisioDocument visioDocument)
		{
			InitializeComponent();
			
			// The edition label shows the license's higher edition, with a localized update suffix
			// added in parentheses when IsUpdate is true.
			PelvoLin.ProcessModeler.Core.License.License actualLicense = PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().GetLicense();
			string higherLicenseEdition = ((Edition)actualLicense.GetHigherEdition()).ToString();
			if (actualLicense.IsUpdate()) {
				higherLicenseEdition += " (" + CoreResourceHelper.Instance.GetStringValue("pm.license.update") + ")";
			}
			label1.Text = higherLicenseEdition;
			
			string allEditions = String.Empty;
			// Each add-on edition found in the license's edition list is appended with a trailing
			// ", ", and the last separator is cut below. Add-ons A and B give "A, B" after the
			// localized extensions prefix, and with no match label4 stays empty.
			IEnumerator addons = Edition.GetAddons();
			
			while (addons.MoveNext()) {
				Edition edition = (Edition)addons.Current;
				if (((ArrayList)actualLicense.GetEditions()).Contains(edition)) {
					allEditions += edition.GetName() + ", ";
				}
			}
			
			label4.Text = String.Empty;
			if (!allEditions.Equals(String.Empty)) {
				allEditions = CoreResourceHelper.Instance.GetStringValue("pm.license.extensions") + ": " + allEditions.Substring(0, allEditions.Length - 2);
				label4.Text += allEditions;
			}
			
			label2.Text = String.Empty;
			// Natures are joined the same way, and the final two characters remove the last ", "
			// separator.
			foreach (Nature license in actualLicense.GetNatures()) {
				label2.Text += license.ToString() + ", ";
			}
			label2.Text = label2.Text.Substring(0, label2.Text.Length - 2);
			// The expiry note is appended only when isUnexpiredLicense returns false and the
			// expiry year passes the check below.
			if (!actualLicense.isUnexpiredLicense()) {
				DateTime expiredDate = actualLicense.ExpiresAt();
				if (expiredDate.Year <= 2099) {
					label2.Text += "; ";
					label2.Text += CoreResourceHelper.Instance.GetStringValue("pm.about.form.expires.text");
					label2.Text += " " + actualLicense.ExpiresAt().ToShortDateString();
				}
			}
			
			// System and version information
			label3.Text = BuildInfo.GetInstance().ToString(true);
			
			linkLabel1.Text = CoreResourceHelper.Instance.GetStringValue("pm.copyright");
			// The link area covers the whole localized text, but the web page is opened from the
			// MouseUp handler, not from LinkClicked.
			linkLabel1.LinkArea = new LinkArea(0, linkLabel1.Text.Length);
			
			labelCopyright.Text = "Copyright by Example Vendor Ltd.";
			labelFramework.Text = ".NET Framework " + System.Environment.Version.ToString();

			
			IconHelper.Instance.HandleEditionSensitivity(this);
			
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}
		
		public string ResourceManagerBaseName {
			get {
				return "PelvoLin.ProcessModeler.Addin.Util.Resources.AboutForm";
			}
		}
		
		public IContainer Components {
			get { return components; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
				
		#region Windows Forms Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.labelFramework = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// linkLabel1
			// 
			this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.linkLabel1, "linkLabel1");
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.linkLabel1_MouseUp);
			// 
			// labelCopyright
			// 
			this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelCopyright, "labelCopyright");
			this.labelCopyright.Name = "labelCopyright";
			// 
			// buttonOk
			// 
			this.buttonOk.BackColor = System.Drawing.SystemColors.Control;
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = false;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelFramework
			// 
			this.labelFramework.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.labelFramework, "labelFramework");
			this.labelFramework.Name = "labelFramework";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.buttonOk;
			this.Controls.Add(this.labelFramework);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);
		}
		#endregion
		private void buttonOK_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// Starts the web page by handing the address to Process.Start. Any exception is logged as
		/// an error message plus debug detail and otherwise swallowed, so the dialog stays open.
		/// </summary>
		private void linkLabel1_MouseUp(object sender, MouseEventArgs e)
		{
			Process showWebsite = new Process();
			showWebsite.StartInfo.FileName = "http://www.vendor.example/processmodeler/";
			try {
				showWebsite.Start();
			} catch (Exception ex) {
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
			}
		}

		/// <summary>
		/// Wired to buttonOk.Click in InitializeComponent. buttonOk is also the form's accept and
		/// cancel button, so Enter and Escape reach it too.
		/// </summary>
		void buttonOk_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
