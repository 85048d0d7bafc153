/*
 * Preferences page for import and export settings: the default import/export folder, export lock
 * level, HTML export template and stylesheet, revision increments on package import, and the XPDL
 * export template. Init stores the document and hides each group box whose feature the license
 * does not allow. LoadPreferences fills the controls from Preferences under license checks that
 * match Init's. StorePreferences writes every control back. The file text boxes are read-only and
 * are filled by the browse buttons; chosen paths go through GetFilePathToStoreInRegistry, so each
 * box shows the value that will be stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Util;


namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Summary description for ImportPrefControl.
	/// </summary>
	public class ImportPrefControl: System.Windows.Forms.UserControl, IPreferencesControl, ILocalizableForm
	{
		// Get container for disposing
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.GroupBox groupBoxExportLockLevel;
		/// <summary>
		/// Its SelectedIndex is stored as the export lock level. The designer fills it with three
		/// localized items, so the usable values are 0 to 2, or -1 for no selection.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxExportLockLevel;

		private System.Windows.Forms.GroupBox groupBoxHtmlExport;

		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox textBoxHtmlExportStyleSheet;
		private System.Windows.Forms.Button buttonOpenHtmlExportStyleSheet;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textBoxHtmlExportTemplate;
		private System.Windows.Forms.Button buttonOpenHtmlExportTemplate;

		private System.Windows.Forms.GroupBox groupBoxPackageImport;
		private System.Windows.Forms.CheckBox checkBoxIncDiagramRevisionOnImport;
		private System.Windows.Forms.CheckBox checkBoxIncPackageRevisionOnImport;

		private System.Windows.Forms.Label labelImportExportPath;
		private System.Windows.Forms.Button buttonBrowseImportExportPath;
		private System.Windows.Forms.TextBox textBoxImportExportPath;

		/// <summary>
		/// Shown only when XPDL export or import is licensed. Init sets its title and filter, and
		/// LoadPreferences and StorePreferences move its FileReference.
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl xpdlExportTemplate;

		private VisioDocument visioDocument;
    private ToolTip toolTip;
    private GroupBox groupBox1;

		private FormResourceManager formResourceManager;

		// Constructor
		public ImportPrefControl()
		{
			// Windows Form Designer support
			InitializeComponent();

			// Localization runs after InitializeComponent has created the controls; the returned
			// manager is what GetFormResourceString reads.
			this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// Exposes the lock-level combo box, so code outside the page can read or set it directly.
		/// </summary>
		public ComboBox ComboBoxExportLockLevel
		{
			get { return comboBoxExportLockLevel; }
		}

		public String ResourceManagerBaseName
		{
			get { return @"PelvoLin.ProcessModeler.Addin.Preference.Resources.ImportPrefControl"; }
		}

		public IContainer Components
		{
			get { return components; }
		}

		/// <summary>
		/// Gets a localized string from the form resource manager, or an empty string if there is none.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			// The empty string comes only from the branch where no manager exists. With a manager,
			// the result is whatever GetStringValueOrNull returns for the key, including null.
			if (this.formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return "";
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container owns the tool tip created in InitializeComponent, so disposing it
				// also releases that tool tip.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportPrefControl));
      PelvoLin.ProcessModeler.Addin.Util.FileReference fileReference34 = new PelvoLin.ProcessModeler.Addin.Util.FileReference();
      this.groupBoxExportLockLevel = new System.Windows.Forms.GroupBox();
      this.comboBoxExportLockLevel = new System.Windows.Forms.ComboBox();
      this.groupBoxHtmlExport = new System.Windows.Forms.GroupBox();
      this.label9 = new System.Windows.Forms.Label();
      this.textBoxHtmlExportStyleSheet = new System.Windows.Forms.TextBox();
      this.buttonOpenHtmlExportStyleSheet = new System.Windows.Forms.Button();
      this.label8 = new System.Windows.Forms.Label();
      this.textBoxHtmlExportTemplate = new System.Windows.Forms.TextBox();
      this.buttonOpenHtmlExportTemplate = new System.Windows.Forms.Button();
      this.groupBoxPackageImport = new System.Windows.Forms.GroupBox();
      this.checkBoxIncDiagramRevisionOnImport = new System.Windows.Forms.CheckBox();
      this.checkBoxIncPackageRevisionOnImport = new System.Windows.Forms.CheckBox();
      this.labelImportExportPath = new System.Windows.Forms.Label();
      this.buttonBrowseImportExportPath = new System.Windows.Forms.Button();
      this.textBoxImportExportPath = new System.Windows.Forms.TextBox();
      this.xpdlExportTemplate = new PelvoLin.ProcessModeler.Addin.Util.FileReferenceControl();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBoxExportLockLevel.SuspendLayout();
      this.groupBoxHtmlExport.SuspendLayout();
      this.groupBoxPackageImport.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxExportLockLevel
      // 
      resources.ApplyResources(this.groupBoxExportLockLevel, "groupBoxExportLockLevel");
      this.groupBoxExportLockLevel.Controls.Add(this.comboBoxExportLockLevel);
      this.groupBoxExportLockLevel.Name = "groupBoxExportLockLevel";
      this.groupBoxExportLockLevel.TabStop = false;
      // 
      // comboBoxExportLockLevel
      // 
      resources.ApplyResources(this.comboBoxExportLockLevel, "comboBoxExportLockLevel");
      this.comboBoxExportLockLevel.Items.AddRange(new object[] {
            resources.GetString("comboBoxExportLockLevel.Items"),
            resources.GetString("comboBoxExportLockLevel.Items1"),
            resources.GetString("comboBoxExportLockLevel.Items2")});
      this.comboBoxExportLockLevel.Name = "comboBoxExportLockLevel";
      this.toolTip.SetToolTip(this.comboBoxExportLockLevel, resources.GetString("comboBoxExportLockLevel.ToolTip"));
      // 
      // groupBoxHtmlExport
      // 
      resources.ApplyResources(this.groupBoxHtmlExport, "groupBoxHtmlExport");
      this.groupBoxHtmlExport.Controls.Add(this.label9);
      this.groupBoxHtmlExport.Controls.Add(this.textBoxHtmlExportStyleSheet);
      this.groupBoxHtmlExport.Controls.Add(this.buttonOpenHtmlExportStyleSheet);
      this.groupBoxHtmlExport.Controls.Add(this.label8);
      this.groupBoxHtmlExport.Controls.Add(this.textBoxHtmlExportTemplate);
      this.groupBoxHtmlExport.Controls.Add(this.buttonOpenHtmlExportTemplate);
      this.groupBoxHtmlExport.Name = "groupBoxHtmlExport";
      this.groupBoxHtmlExport.TabStop = false;
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      // 
      // textBoxHtmlExportStyleSheet
      // 
      resources.ApplyResources(this.textBoxHtmlExportStyleSheet, "textBoxHtmlExportStyleSheet");
      this.textBoxHtmlExportStyleSheet.Name = "textBoxHtmlExportStyleSheet";
      this.textBoxHtmlExportStyleSheet.ReadOnly = true;
      this.toolTip.SetToolTip(this.textBoxHtmlExportStyleSheet, resources.GetString("textBoxHtmlExportStyleSheet.ToolTip"));
      this.textBoxHtmlExportStyleSheet.Leave += new System.EventHandler(this.textBoxHtmlExportStyleSheet_Leave);
      // 
      // buttonOpenHtmlExportStyleSheet
      // 
      resources.ApplyResources(this.buttonOpenHtmlExportStyleSheet, "buttonOpenHtmlExportStyleSheet");
      this.buttonOpenHtmlExportStyleSheet.Name = "buttonOpenHtmlExportStyleSheet";
      this.toolTip.SetToolTip(this.buttonOpenHtmlExportStyleSheet, resources.GetString("buttonOpenHtmlExportStyleSheet.ToolTip"));
      this.buttonOpenHtmlExportStyleSheet.Click += new System.EventHandler(this.buttonBrowseHtmlExportStyleSheet_Click);
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // textBoxHtmlExportTemplate
      // 
      resources.ApplyResources(this.textBoxHtmlExportTemplate, "textBoxHtmlExportTemplate");
      this.textBoxHtmlExportTemplate.Name = "textBoxHtmlExportTemplate";
      this.textBoxHtmlExportTemplate.ReadOnly = true;
      this.toolTip.SetToolTip(this.textBoxHtmlExportTemplate, resources.GetString("textBoxHtmlExportTemplate.ToolTip"));
      this.textBoxHtmlExportTemplate.Leave += new System.EventHandler(this.textBoxHtmlExportTemplate_Leave);
      // 
      // buttonOpenHtmlExportTemplate
      // 
      resources.ApplyResources(this.buttonOpenHtmlExportTemplate, "buttonOpenHtmlExportTemplate");
      this.buttonOpenHtmlExportTemplate.Name = "buttonOpenHtmlExportTemplate";
      this.toolTip.SetToolTip(this.buttonOpenHtmlExportTemplate, resources.GetString("buttonOpenHtmlExportTemplate.ToolTip"));
      this.buttonOpenHtmlExportTemplate.Click += new System.EventHandler(this.buttonBrowseHtmlExportTemplate_Click);
      // 
      // groupBoxPackageImport
      // 
      resources.ApplyResources(this.groupBoxPackageImport, "groupBoxPackageImport");
      this.groupBoxPackageImport.Controls.Add(this.checkBoxIncDiagramRevisionOnImport);
      this.groupBoxPackageImport.Controls.Add(this.checkBoxIncPackageRevisionOnImport);
      this.groupBoxPackageImport.Name = "groupBoxPackageImport";
      this.groupBoxPackageImport.TabStop = false;
      // 
      // checkBoxIncDiagramRevisionOnImport
      // 
      resources.ApplyResources(this.checkBoxIncDiagramRevisionOnImport, "checkBoxIncDiagramRevisionOnImport");
      this.checkBoxIncDiagramRevisionOnImport.Name = "checkBoxIncDiagramRevisionOnImport";
      this.toolTip.SetToolTip(this.checkBoxIncDiagramRevisionOnImport, resources.GetString("checkBoxIncDiagramRevisionOnImport.ToolTip"));
      // 
      // checkBoxIncPackageRevisionOnImport
      // 
      resources.ApplyResources(this.checkBoxIncPackageRevisionOnImport, "checkBoxIncPackageRevisionOnImport");
      this.checkBoxIncPackageRevisionOnImport.Name = "checkBoxIncPackageRevisionOnImport";
      this.toolTip.SetToolTip(this.checkBoxIncPackageRevisionOnImport, resources.GetString("checkBoxIncPackageRevisionOnImport.ToolTip"));
      // 
      // labelImportExportPath
      // 
      resources.ApplyResources(this.labelImportExportPath, "labelImportExportPath");
      this.labelImportExportPath.Name = "labelImportExportPath";
      // 
      // buttonBrowseImportExportPath
      // 
      resources.ApplyResources(this.buttonBrowseImportExportPath, "buttonBrowseImportExportPath");
      this.buttonBrowseImportExportPath.Name = "buttonBrowseImportExportPath";
      this.toolTip.SetToolTip(this.buttonBrowseImportExportPath, resources.GetString("buttonBrowseImportExportPath.ToolTip"));
      this.buttonBrowseImportExportPath.Click += new System.EventHandler(this.buttonBrowseImportExportPath_Click);
      // 
      // textBoxImportExportPath
      // 
      resources.ApplyResources(this.textBoxImportExportPath, "textBoxImportExportPath");
      this.textBoxImportExportPath.Name = "textBoxImportExportPath";
      this.textBoxImportExportPath.ReadOnly = true;
      this.toolTip.SetToolTip(this.textBoxImportExportPath, resources.GetString("textBoxImportExportPath.ToolTip"));
      // 
      // xpdlExportTemplate
      // 
      resources.ApplyResources(this.xpdlExportTemplate, "xpdlExportTemplate");
      fileReference34.FileReferenceString = "";
      this.xpdlExportTemplate.FileReference = fileReference34;
      this.xpdlExportTemplate.Name = "xpdlExportTemplate";
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.textBoxImportExportPath);
      this.groupBox1.Controls.Add(this.buttonBrowseImportExportPath);
      this.groupBox1.Controls.Add(this.labelImportExportPath);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // ImportPrefControl
      // 
      this.Controls.Add(this.groupBoxExportLockLevel);
      this.Controls.Add(this.groupBoxHtmlExport);
      this.Controls.Add(this.groupBoxPackageImport);
      this.Controls.Add(this.xpdlExportTemplate);
      this.Controls.Add(this.groupBox1);
      this.Name = "ImportPrefControl";
      resources.ApplyResources(this, "$this");
      this.groupBoxExportLockLevel.ResumeLayout(false);
      this.groupBoxHtmlExport.ResumeLayout(false);
      this.groupBoxHtmlExport.PerformLayout();
      this.groupBoxPackageImport.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Init dialog
		/// <summary>
		/// Sets group box visibilities according to license states.
		/// </summary>
		public void Init(VisioDocument visioDocument)
		{
			// Only visibility changes here; the values come from LoadPreferences. The
			// import/export folder group is never hidden by this method.
			this.visioDocument = visioDocument;

			// group box export/lock level
            if (!LicenseHelper.Instance.IsImplementationImportExportExecutable())
			{
				groupBoxExportLockLevel.Visible = false;
			}

			// group box for HTML export
			if (!LicenseHelper.Instance.IsHtmlExportExecutable())
			{
				groupBoxHtmlExport.Visible = false;
			}

			// group box for import
            if (!LicenseHelper.Instance.IsImplementationImportExecutable() || !LicenseManager.GetInstance().IsExecutable(Feature.Repository))
			{
				// The package-import group needs both implementation import and the Repository
				// feature; lacking either one hides it.
				groupBoxPackageImport.Visible = false;
			}

			// group box for XPDL export template
			if (!LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) && !LicenseManager.GetInstance().IsExecutable(Feature.XPDLImport))
			{
				// Hidden only when neither XPDL export nor XPDL import is licensed.
				xpdlExportTemplate.Visible = false;
			}
			else
			{
				// The second argument pairs the localized description with *.xpdl, in the
				// description|pattern form that file dialog filters use.
				xpdlExportTemplate.Init(
					CoreResourceHelper.Instance.GetStringValue("pm.xpdl.export.template"),
					CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xpdl") + @"|*.xpdl",
					@"*.xpdl");
			}
		}
		#endregion

		#region StorePreferences

		/// <summary>
		/// Stores preferences.
		/// </summary>
		/// <returns>true if stored successfully. false if problems occured</returns>
		public bool StorePreferences()
		{
			// Writes every control regardless of license or visibility, so a hidden section stores
			// whatever LoadPreferences or the designer left in it. The method always returns true.
			Preferences.Instance.SetString(Preferences.EntryId.DefaultImportExportPath, this.textBoxImportExportPath.Text);

			// SelectedIndex is -1 when nothing is selected, and that -1 is what gets stored.
			Preferences.Instance.SetInt(Preferences.EntryId.ExportLockLevel, this.comboBoxExportLockLevel.SelectedIndex);

			Preferences.Instance.SetString(Preferences.EntryId.HtmlExportTemplateFile, this.textBoxHtmlExportTemplate.Text);
			Preferences.Instance.SetString(Preferences.EntryId.HtmlExportCssFile, this.textBoxHtmlExportStyleSheet.Text);

			Preferences.Instance.SetBool(Preferences.EntryId.IncPackageRevisionOnImport, this.checkBoxIncPackageRevisionOnImport.Checked);
			Preferences.Instance.SetBool(Preferences.EntryId.IncDiagramRevisionOnImport, this.checkBoxIncDiagramRevisionOnImport.Checked);

			Preferences.Instance.SetFileReference(Preferences.EntryId.XPDLExportTemplate, this.xpdlExportTemplate.FileReference);

			return true;
		}
		#endregion

		#region ControlSettings

		/// <summary>
		/// Checks control settings.
		/// </summary>
		/// <returns>true if no problems occured, false if problems occured</returns>
		public bool ControlSettings()
		{
			// No checks are made, so the page always reports its settings as acceptable.
			return true;
		}
		#endregion

		#region Load methods

		public void LoadPreferences(bool loadDefault, bool resetAll)
		{
			// Skipped while the page is hidden unless resetAll is set, so a reset also refreshes
			// pages that are not on screen. loadDefault is passed unchanged to every Preferences
			// getter.
			if(resetAll || this.Visible)
			{
				// Import/Export path
				if (LicenseHelper.Instance.IsImportExportExecutable())
				{
					// Unlike Init, this step loads the folder under its own
					// IsImportExportExecutable check.
					this.textBoxImportExportPath.Text = Preferences.Instance.GetString(Preferences.EntryId.DefaultImportExportPath, loadDefault);
				}

				// IMPLEMENTATION EXPORT PREFERENCES

				// Lock/Export level
				if (LicenseHelper.Instance.IsImplementationImportExportExecutable())
				{
					// ComboBox throws ArgumentOutOfRangeException for a value below -1 or not less
					// than the item count, so a stored level outside -1..2 fails here.
					this.comboBoxExportLockLevel.SelectedIndex = Preferences.Instance.GetInt(Preferences.EntryId.ExportLockLevel, loadDefault);
				}

				// IMPLEMENTATION HTML EXPORT PREFERENCES

				// HTML Export
				if (LicenseHelper.Instance.IsHtmlExportExecutable())
				{
					this.textBoxHtmlExportTemplate.Text = Preferences.Instance.GetString(Preferences.EntryId.HtmlExportTemplateFile, loadDefault);
					this.textBoxHtmlExportStyleSheet.Text = Preferences.Instance.GetString(Preferences.EntryId.HtmlExportCssFile, loadDefault);
				}

				// IMPLEMENTATION XPDL IMPORT PREFERENCES

				// Revision increment on import
				if (LicenseHelper.Instance.IsImplementationImportExecutable() && LicenseManager.GetInstance().IsExecutable(Feature.Repository))
				{
					// Uses the same combined condition that Init uses to hide the package-import
					// group, inverted.
					this.checkBoxIncPackageRevisionOnImport.Checked = Preferences.Instance.GetBool(Preferences.EntryId.IncPackageRevisionOnImport, loadDefault);
					this.checkBoxIncDiagramRevisionOnImport.Checked = Preferences.Instance.GetBool(Preferences.EntryId.IncDiagramRevisionOnImport, loadDefault);
				}

				// XPDL EXPORT TEMPLATE
				if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) || LicenseManager.GetInstance().IsExecutable(Feature.XPDLImport))
				{
					// The OR of the two features matches the condition under which Init shows and
					// initializes this control.
					this.xpdlExportTemplate.FileReference = Preferences.Instance.GetFileReference(Preferences.EntryId.XPDLExportTemplate, loadDefault);
				}
			}
		}
		#endregion

        private void textBoxHtmlExportTemplate_Leave(object sender, EventArgs e)
        {
            // On leaving, the box content goes through the same conversion the browse handlers
            // apply.
            textBoxHtmlExportTemplate.Text = Preferences.Instance.GetFilePathToStoreInRegistry(textBoxHtmlExportTemplate.Text);
        }

        private void textBoxHtmlExportStyleSheet_Leave(object sender, EventArgs e)
        {
            textBoxHtmlExportStyleSheet.Text = Preferences.Instance.GetFilePathToStoreInRegistry(textBoxHtmlExportStyleSheet.Text);
        }

		private void buttonBrowseHtmlExportTemplate_Click(object sender, System.EventArgs e)
		{
			// Allows a single .html file. The chosen path is converted before display, so the box
			// holds what StorePreferences will write; Cancel leaves the box unchanged.
			OpenFileDialog dlgFile = new OpenFileDialog();
			dlgFile.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.html")+ @"|*.html";
			dlgFile.Multiselect = false;

			DialogResult result = dlgFile.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				this.textBoxHtmlExportTemplate.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgFile.FileName);
			}
		}

		private void buttonBrowseHtmlExportStyleSheet_Click(object sender, System.EventArgs e)
		{
			// Same flow as the template browser, filtered to .css files.
			OpenFileDialog dlgFile = new OpenFileDialog();
			dlgFile.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.css") + @"|*.css";
			dlgFile.Multiselect = false;

			DialogResult result = dlgFile.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				this.textBoxHtmlExportStyleSheet.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgFile.FileName);
			}
		}

		private void buttonBrowseImportExportPath_Click(object sender, EventArgs e)
		{
			try
			{
				FolderBrowserDialog dialog = new FolderBrowserDialog();
				// The dialog opens at the current path; if the user cancels, the text box keeps
				// its value.
				dialog.SelectedPath = this.textBoxImportExportPath.Text;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					this.textBoxImportExportPath.Text = dialog.SelectedPath;
				}
			}
			catch(Exception ex)
			{
                // Failures are logged, the message as an error and the full exception as debug
                // output, and are not rethrown, so the click handler returns normally.
                PMLogger.Instance.ErrorLog(ex.Message);
                PMLogger.Instance.DebugLog(ex);
			}
		}
	}
}
