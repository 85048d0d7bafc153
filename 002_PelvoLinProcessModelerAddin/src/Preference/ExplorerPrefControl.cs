/*
 * Provides the explorer tab of the preferences dialog as a WinForms user control whose five
 * checkboxes mirror boolean entries in the shared Preferences singleton. The constructor builds
 * the controls and then attaches a localized resource manager, exposing ResourceManagerBaseName
 * and Components for that purpose. Init hides the boxes whose features the license manager reports
 * as not executable. LoadPreferences copies stored or default values into the boxes, and
 * StorePreferences writes every box back.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Reflection;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.BPMNSpecification;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Preferences control
	/// </summary>
	public class ExplorerPrefControl : UserControl, IPreferencesControl, ILocalizableForm
	{
		/// <summary>
		/// Owns the tool tip created in InitializeComponent and is disposed with the control.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox explorerCheckBox5;
		private System.Windows.Forms.CheckBox explorerCheckBox3;
		private System.Windows.Forms.CheckBox explorerCheckBox2;
		private System.Windows.Forms.Label explorerTabLabel;
		private System.Windows.Forms.CheckBox explorerCheckBox1;
		private System.Windows.Forms.CheckBox explorerCheckBox6;
		private System.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// Stays null if localization yields no manager, in which case GetFormResourceString
		/// returns an empty string.
		/// </summary>
		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;

		public ExplorerPrefControl()
		{
			// Runs first so the child controls and the components container exist before the
			// resource manager is attached.
			InitializeComponent();

			// multi language support
			this.formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// These write-only setters change visibility only: a hidden box keeps its Checked value,
		/// and StorePreferences still saves it.
		/// </summary>
		public bool ShowAttributeExplorer
		{
			set {this.explorerCheckBox1.Visible = value;}
		}

		public bool ShowProcessExplorer
		{
			set {this.explorerCheckBox2.Visible = value;}
		}

		public bool ShowElementFinder
		{
			set {this.explorerCheckBox5.Visible = value;}
		}

		/// <summary>
		/// The To-Do list box is explorerCheckBox3, which Init ties to the Validator feature
		/// license.
		/// </summary>
		public bool ShowToDoList
		{
			set {this.explorerCheckBox3.Visible = value;}
		}

		#region ILocalizableForm members

		public string ResourceManagerBaseName
		{
			// Base name of the embedded resources used for this control's localized texts.
			get {return "PelvoLin.ProcessModeler.Addin.Preference.Resources.ExplorerPrefControl";}
		}

		public System.ComponentModel.IContainer Components
		{
			get {return this.components;}
		}

		public string GetFormResourceString(string key)
		{
			if (formResourceManager!= null)
				return formResourceManager.GetStringValueOrNull(key);
			else
				return "";
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// When called from a finalizer (disposing false), managed components are left alone.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerPrefControl));
            this.explorerCheckBox6 = new System.Windows.Forms.CheckBox();
            this.explorerCheckBox5 = new System.Windows.Forms.CheckBox();
            this.explorerCheckBox3 = new System.Windows.Forms.CheckBox();
            this.explorerCheckBox2 = new System.Windows.Forms.CheckBox();
            this.explorerTabLabel = new System.Windows.Forms.Label();
            this.explorerCheckBox1 = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // explorerCheckBox6
            // 
            this.explorerCheckBox6.Checked = true;
            this.explorerCheckBox6.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.explorerCheckBox6, "explorerCheckBox6");
            this.explorerCheckBox6.Name = "explorerCheckBox6";
            this.toolTip.SetToolTip(this.explorerCheckBox6, resources.GetString("explorerCheckBox6.ToolTip"));
            // 
            // explorerCheckBox5
            // 
            resources.ApplyResources(this.explorerCheckBox5, "explorerCheckBox5");
            this.explorerCheckBox5.Name = "explorerCheckBox5";
            this.toolTip.SetToolTip(this.explorerCheckBox5, resources.GetString("explorerCheckBox5.ToolTip"));
            // 
            // explorerCheckBox3
            // 
            resources.ApplyResources(this.explorerCheckBox3, "explorerCheckBox3");
            this.explorerCheckBox3.Name = "explorerCheckBox3";
            this.toolTip.SetToolTip(this.explorerCheckBox3, resources.GetString("explorerCheckBox3.ToolTip"));
            // 
            // explorerCheckBox2
            // 
            resources.ApplyResources(this.explorerCheckBox2, "explorerCheckBox2");
            this.explorerCheckBox2.Name = "explorerCheckBox2";
            this.toolTip.SetToolTip(this.explorerCheckBox2, resources.GetString("explorerCheckBox2.ToolTip"));
            // 
            // explorerTabLabel
            // 
            resources.ApplyResources(this.explorerTabLabel, "explorerTabLabel");
            this.explorerTabLabel.Name = "explorerTabLabel";
            // 
            // explorerCheckBox1
            // 
            resources.ApplyResources(this.explorerCheckBox1, "explorerCheckBox1");
            this.explorerCheckBox1.Name = "explorerCheckBox1";
            this.toolTip.SetToolTip(this.explorerCheckBox1, resources.GetString("explorerCheckBox1.ToolTip"));
            // 
            // ExplorerPrefControl
            // 
            this.Controls.Add(this.explorerCheckBox6);
            this.Controls.Add(this.explorerCheckBox5);
            this.Controls.Add(this.explorerCheckBox3);
            this.Controls.Add(this.explorerCheckBox2);
            this.Controls.Add(this.explorerTabLabel);
            this.Controls.Add(this.explorerCheckBox1);
            this.Name = "ExplorerPrefControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

		}
		#endregion


		public void Init(VisioDocument visioDocument)
		{
			// Each check can only hide a box and never shows one again, so a box hidden by an
			// earlier call stays hidden.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator)) ShowToDoList = false;
			if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder)) ShowElementFinder = false;
			if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer)) ShowAttributeExplorer = false;
			if (!LicenseManager.GetInstance().IsExecutable(Feature.PE)) ShowProcessExplorer = false;
		}

		#region IPreferencesControl Members

		/// <summary>
		/// Store the preferences in the application wide preferences object.
		/// </summary>
		public bool StorePreferences()
		{
			
			Preferences.Instance.SetBool(Preferences.EntryId.ShowAttributExplorer, this.explorerCheckBox1.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.ShowProcessExplorer, this.explorerCheckBox2.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.ShowToDoList, this.explorerCheckBox3.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.ShowElementFinder, this.explorerCheckBox5.Checked);
			// explorerCheckBox6 has no license check or visibility setter, so it is always shown
			// and saved.
			Preferences.Instance.SetBool(Preferences.EntryId.CheckFrameworkVersion, this.explorerCheckBox6.Checked);
			// No validation is done, so storing never reports failure.
			return true;
		}
		
		/// <summary>
		/// Control which settings are enabled or disabled
		/// </summary>
		public bool ControlSettings()
		{
			// No setting is enabled or disabled here; the result is always true.
			return true;
		}

		/// <summary>
		/// Load the preferences from the application wide preferences object.
		/// </summary>
		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			// load preferences only if tab is visible or resetAll is activated to improve performance
			if (resetAll | this.Visible)
			{
				// explorer tab page
				this.explorerCheckBox1.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowAttributExplorer, loadDefault);
				// If resetAll is false and the tab is hidden, this block is skipped and the boxes
				// keep their previous values, for example the designer default of checked for
				// explorerCheckBox6.
				this.explorerCheckBox2.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowProcessExplorer, loadDefault);
				this.explorerCheckBox3.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowToDoList, loadDefault); 
				this.explorerCheckBox5.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowElementFinder, loadDefault); 
				// loadDefault is passed unchanged to each GetBool call; what it selects is decided
				// inside Preferences.
				this.explorerCheckBox6.Checked = Preferences.Instance.GetBool(Preferences.EntryId.CheckFrameworkVersion, loadDefault); 
			}
		}

		#endregion
	}
}
