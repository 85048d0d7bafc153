/*
 * Shows four file pickers for the risk, control, RCM and work-description template files, and
 * moves their values to and from the Preferences singleton. The host constructs the control, calls
 * Init to give each picker its label and file filter, then uses LoadPreferences to fill the
 * pickers and StorePreferences to write them back. Labels come from this control's form resources,
 * and filter descriptions come from CoreResourceHelper.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Summary description for Risk Management Document.
	/// </summary>
	public class RiskControlPrefControl : System.Windows.Forms.UserControl, IPreferencesControl, PelvoLin.ProcessModeler.Common.Localization.ILocalizableForm
	{
		#region "Constants"

		// String resource keys
		private const string KEY_TEMPLATE_RISK_NAME = "risk.templatename.text";
		private const string KEY_TEMPLATE_CONTROL_NAME = "control.templatename.text";
		private const string KEY_TEMPLATE_RCM_NAME = "rcm.templatename.text";
		private const string KEY_TEMPLATE_WORKDESC_NAME = "workdesc.templatename.text";

		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Assigned by the constructor from LocalizeResources; if that yields null,
		/// GetFormResourceString returns an empty string instead of a label.
		/// </summary>
		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;
		
		/// <summary>
		/// Each picker is paired with its own Preferences.EntryId in both StorePreferences and
		/// LoadPreferences, so adding a template means touching Init, StorePreferences and
		/// LoadPreferences together.
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl riskControlRiskTemplate;
		private PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl riskControlRCMTemplate;
		private PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl riskControlControlTemplate;
		private PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl riskControlWorkDescTemplate;

		public RiskControlPrefControl()
		{
			// InitializeComponent runs first so the pickers already exist when LocalizeResources
			// is handed this control.
			InitializeComponent();

			// Localize resources for localizable form
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		#region ILocalizableForm Members
		/// <summary>
		/// Returns the qualified name of this class.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.RiskControlPrefControl";
			}
		}

		/// <summary>
		/// Accessor for the private member 'components'.
		/// </summary>
		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}


		/// <summary>
		/// Retrieves a string from the resource with the specified key. 
		/// </summary>
		public string GetFormResourceString(string key)
		{
			// The manager's result is passed on unchanged, so a key it cannot resolve is not
			// replaced by the empty fallback below.
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}

			// should never happen
			return "";
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Nothing in this class assigns components, so it stays null and this check keeps
				// Dispose from calling into it.
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RiskControlPrefControl));
			PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference3 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
			PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference4 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
			PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference1 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
			PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference2 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
			this.riskControlRiskTemplate = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
			this.riskControlRCMTemplate = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
			this.riskControlWorkDescTemplate = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
			this.riskControlControlTemplate = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
			this.SuspendLayout();
			// 
			// riskControlRiskTemplate
			// 
			this.riskControlRiskTemplate.AccessibleDescription = null;
			this.riskControlRiskTemplate.AccessibleName = null;
			resources.ApplyResources(this.riskControlRiskTemplate, "riskControlRiskTemplate");
			this.riskControlRiskTemplate.BackgroundImage = null;
			fileReference3.FileReferenceString = "";
			this.riskControlRiskTemplate.FileReference = fileReference3;
			this.riskControlRiskTemplate.Font = null;
			this.riskControlRiskTemplate.Name = "riskControlRiskTemplate";
			// 
			// riskControlRCMTemplate
			// 
			this.riskControlRCMTemplate.AccessibleDescription = null;
			this.riskControlRCMTemplate.AccessibleName = null;
			resources.ApplyResources(this.riskControlRCMTemplate, "riskControlRCMTemplate");
			this.riskControlRCMTemplate.BackgroundImage = null;
			fileReference4.FileReferenceString = "";
			this.riskControlRCMTemplate.FileReference = fileReference4;
			this.riskControlRCMTemplate.Font = null;
			this.riskControlRCMTemplate.Name = "riskControlRCMTemplate";
			// 
			// riskControlWorkDescTemplate
			// 
			this.riskControlWorkDescTemplate.AccessibleDescription = null;
			this.riskControlWorkDescTemplate.AccessibleName = null;
			resources.ApplyResources(this.riskControlWorkDescTemplate, "riskControlWorkDescTemplate");
			this.riskControlWorkDescTemplate.BackgroundImage = null;
			fileReference1.FileReferenceString = "";
			this.riskControlWorkDescTemplate.FileReference = fileReference1;
			this.riskControlWorkDescTemplate.Font = null;
			this.riskControlWorkDescTemplate.Name = "riskControlWorkDescTemplate";
			// 
			// riskControlControlTemplate
			// 
			this.riskControlControlTemplate.AccessibleDescription = null;
			this.riskControlControlTemplate.AccessibleName = null;
			resources.ApplyResources(this.riskControlControlTemplate, "riskControlControlTemplate");
			this.riskControlControlTemplate.BackgroundImage = null;
			fileReference2.FileReferenceString = "";
			this.riskControlControlTemplate.FileReference = fileReference2;
			this.riskControlControlTemplate.Font = null;
			this.riskControlControlTemplate.Name = "riskControlControlTemplate";
			// 
			// RiskControlPrefControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.riskControlControlTemplate);
			this.Controls.Add(this.riskControlWorkDescTemplate);
			this.Controls.Add(this.riskControlRCMTemplate);
			this.Controls.Add(this.riskControlRiskTemplate);
			this.Font = null;
			this.Name = "RiskControlPrefControl";
			this.ResumeLayout(false);

		}


		#endregion

		/// <summary>
		/// Call after construction, since the labels come from formResourceManager. Each filter is
		/// a description, a '|' and the patterns, e.g. the text for pm.filedialog.filter.xlt.xltx
		/// followed by |*.xlt;*.xltx.
		/// </summary>
		public void Init(VisioDocument visioDocument)
		{
			riskControlRiskTemplate.Init(GetFormResourceString(KEY_TEMPLATE_RISK_NAME), CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|" + "*.xlt;*.xltx", "*.xlt*");
			riskControlControlTemplate.Init(GetFormResourceString(KEY_TEMPLATE_CONTROL_NAME), CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|" + "*.xlt;*.xltx", "*.xlt*");
			riskControlRCMTemplate.Init(GetFormResourceString(KEY_TEMPLATE_RCM_NAME), CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|" + "*.xlt;*.xltx", "*.xlt*");
			// Only the work-description picker takes .dot/.dotx files; the other three share the
			// .xlt/.xltx filter and the *.xlt* pattern.
			riskControlWorkDescTemplate.Init(GetFormResourceString(KEY_TEMPLATE_WORKDESC_NAME), CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.dot.dotx") + "|" + "*.dot;*.dotx", "*.dot*");
		}

		/// <summary>
		/// Writes all four picker values back to Preferences without checking them, and always
		/// reports success.
		/// </summary>
		public bool StorePreferences()
		{
			Preferences.Instance.SetFileReference(Preferences.EntryId.RiskControlRiskTemplateFile, riskControlRiskTemplate.FileReference);
			Preferences.Instance.SetFileReference(Preferences.EntryId.RiskControlControlTemplateFile, riskControlControlTemplate.FileReference);
			Preferences.Instance.SetFileReference(Preferences.EntryId.RiskControlRCMTemplateFile, riskControlRCMTemplate.FileReference);
			Preferences.Instance.SetFileReference(Preferences.EntryId.RiskControlWorkDescTemplateFile, riskControlWorkDescTemplate.FileReference);
			
			return true;
		}

		public bool ControlSettings()
		{
			return true;
		}

		/// <summary>
		/// Refills the pickers only when resetAll is set or the control is visible, so a hidden
		/// panel otherwise keeps its current values. For example, LoadPreferences(true, true)
		/// passes loadDefault=true to each GetFileReference call and fills all four pickers even
		/// while hidden.
		/// </summary>
		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			if (resetAll || this.Visible)
			{
				riskControlRiskTemplate.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlRiskTemplateFile, loadDefault);
				riskControlControlTemplate.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlControlTemplateFile, loadDefault);
				riskControlRCMTemplate.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlRCMTemplateFile, loadDefault);
				riskControlWorkDescTemplate.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.RiskControlWorkDescTemplateFile, loadDefault);
			}
		}

	}
}
