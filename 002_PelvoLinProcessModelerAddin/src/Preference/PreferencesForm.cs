/*
 * Hosts one preferences control per tab and drives them all through IPreferencesControl. The
 * constructor collects the controls in userControls and calls Init on each. It then removes the
 * tabs whose license feature is not executable and loads the stored values. OK first applies side
 * effects to the Visio document, using values compared against the not yet overwritten
 * preferences, then asks each control to store, writes the registry, and closes only if every
 * control succeeded. Reset buttons reload defaults, switching tabs lets any control veto the move,
 * and closing without OK resets the repository configuration.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Dialog to change user properties
	/// </summary>
	public class PreferencesForm : System.Windows.Forms.Form, ILocalizableForm
	{
        #region Variables

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage validationTabPage;
        private System.Windows.Forms.TabPage appearanceTabPage;
        private System.Windows.Forms.TabPage explorerTabPage;
        private System.Windows.Forms.TabPage attributesTabPage;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.CheckBox explorerCheckBox6;
        private System.Windows.Forms.TabPage numberingTabPage;
        private System.Windows.Forms.TabPage documentationTabPage;
        private System.Windows.Forms.TabPage reportingTabPage;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonResetAll;
        private System.Windows.Forms.Button buttonReset;
        private PelvoLin.ProcessModeler.Addin.Repository.Preference.RepositoryOptionsControl
          repositoryOptionsControl;

        private System.Windows.Forms.TabPage repositoryTabPage;
        private System.Windows.Forms.TabPage importExportTabPage;
        private System.Windows.Forms.TabPage simulationTabPage;
        private System.Windows.Forms.TabPage logTabPage;
        private LoggingPrefControl loggingPrefControl;
        private ExplorerPrefControl explorerPrefControl;
        private GeneralPrefControl generalPrefControl;
        private ElementNumberingPrefControl elementNumberingPrefControl;
        private AttributesPrefControl attributesPrefControl;
        private AppearancePrefControl appearancePrefControl;
        private ValidationPrefControl validationPrefControl;
        private ReportingPrefControl reportingPrefControl;
        private ProcessDocPrefControl processDocPrefControl;
        private SimulationPrefControl simulationPrefControl;
        private ImportPrefControl importPrefControl;
        private RiskControlPrefControl riskControlPrefControl;
        private System.Windows.Forms.ImageList imageList;
        private VisioDocument visioDocument;
        private System.Windows.Forms.TabPage riskControlTabPage;
        /// <summary>
        /// Index of the tab shown before the latest selection change;
        /// tabControl_SelectedIndexChanged compares against it and restores it when a control
        /// refuses the switch.
        /// </summary>
        private int lastSelectedIndex;
        /// <summary>
        /// Every preference control, in the order Init, LoadPreferences, StorePreferences and
        /// ControlSettings are called on them; a control stays in this list even when its tab page
        /// is removed for licensing.
        /// </summary>
        private ArrayList userControls = new ArrayList();

        #endregion // Variables

        #region Constructor/Destructor

        /// <summary>
        /// Builds the dialog for the given document; the controls must be created by
        /// InitializeComponent before they are listed, initialised and loaded, in that order.
        /// </summary>
        public PreferencesForm(VisioDocument visioDocument)
		{
			// Required for Windows Form Designer support
			this.visioDocument = visioDocument;
			InitializeComponent();

            // Filled only after InitializeComponent, because the control fields are still null
            // before it runs.
            userControls.Add(this.loggingPrefControl);
            userControls.Add(this.explorerPrefControl);
            userControls.Add(this.generalPrefControl);
            userControls.Add(this.elementNumberingPrefControl);
            userControls.Add(this.attributesPrefControl);
            userControls.Add(this.appearancePrefControl);
            userControls.Add(this.validationPrefControl);
            userControls.Add(this.reportingPrefControl);
            userControls.Add(this.processDocPrefControl);
            userControls.Add(this.repositoryOptionsControl);
            userControls.Add(this.importPrefControl);
            userControls.Add(this.simulationPrefControl);
            userControls.Add(riskControlPrefControl);
            
            IconHelper.Instance.HandleEditionSensitivity(this);

            // Translation
            FormHelper.Instance.LocalizeResources(
                this, Assembly.GetExecutingAssembly());

            // Init runs for every control, including those whose tab is about to be removed below,
            // so those controls are still loaded and stored later.
            foreach(IPreferencesControl control in this.userControls)
            {
                control.Init(visioDocument);
            }
            
            // The explorer tab stays as long as at least one of these four features is executable;
            // it is removed only when all four are not.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.ElementFinder) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.PE))
            {
                tabControl.Controls.Remove(this.explorerTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Validator))
            {
                tabControl.Controls.Remove(this.validationTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                tabControl.Controls.Remove(this.attributesTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                tabControl.Controls.Remove(this.numberingTabPage);
            }

            if (!LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
            {
                tabControl.Controls.Remove(this.documentationTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Reporting))
            {
                tabControl.Controls.Remove(this.reportingTabPage);
            }
             
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Convenience))
            {
                tabControl.Controls.Remove(this.generalTabPage);
            }
            
            if (!LicenseHelper.Instance.IsImportExportExecutable())
            {
                tabControl.Controls.Remove(this.importExportTabPage);
                // This selection is replaced a few lines further down when the first remaining
                // page is selected.
                tabControl.SelectedTab = explorerTabPage;
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Repository))
            {
                tabControl.Controls.Remove(this.repositoryTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
            {
                tabControl.Controls.Remove(this.simulationTabPage);
            }
            
            if (!LicenseManager.GetInstance().IsExecutable(Feature.Logging))
            {
                tabControl.Controls.Remove(this.logTabPage);
            }

            if (!LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
            {
                tabControl.Controls.Remove(this.riskControlTabPage);
            }
            

            // The appearance tab is never removed, so at least one page always remains and index 0
            // is valid.
            tabControl.SelectedTab = tabControl.TabPages[0];

            // Loads stored, non-default values; the single-argument overload passes resetAll as
            // true.
            LoadFromPreferences(false);
		}

        #region ILocalizableForm Member

        /// <summary>
        /// Resource base name handed out through ILocalizableForm for translating this form's
        /// texts.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Preference.Resources.PreferencesForm"; 
            }
        }

        #endregion
        #region ILocalizableForm Member

		/// <summary>
		/// Exposes the designer container that owns the image list and the tooltip, so they are
		/// disposed with the form.
		/// </summary>
		public System.ComponentModel.IContainer Components 
		{
			get 
			{
				return this.components; 
			} 
		}

		#endregion

        #endregion // Constructor/Destructor
        #region Dispose 

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the container; a finalizer call goes straight to the
			// base class.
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

		#region Init

		#region Designer generated code
		/// <summary>
		/// Automatically generated function 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
          this.components = new System.ComponentModel.Container();
          System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(
              typeof(PelvoLin.ProcessModeler.Addin.Preference.PreferencesForm));
          this.tabControl = new System.Windows.Forms.TabControl();
          this.explorerTabPage = new System.Windows.Forms.TabPage();
          this.explorerPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ExplorerPrefControl();
          this.generalTabPage = new System.Windows.Forms.TabPage();
          this.generalPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.GeneralPrefControl();
          this.attributesTabPage = new System.Windows.Forms.TabPage();
          this.attributesPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.AttributesPrefControl();
          this.validationTabPage = new System.Windows.Forms.TabPage();
          this.validationPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ValidationPrefControl();
          this.appearanceTabPage = new System.Windows.Forms.TabPage();
          this.appearancePrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.AppearancePrefControl();
          this.numberingTabPage = new System.Windows.Forms.TabPage();
          this.elementNumberingPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ElementNumberingPrefControl();
          this.documentationTabPage = new System.Windows.Forms.TabPage();
          this.processDocPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ProcessDocPrefControl();
          this.reportingTabPage = new System.Windows.Forms.TabPage();
          this.reportingPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ReportingPrefControl();
          this.simulationTabPage = new System.Windows.Forms.TabPage();
          this.simulationPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.SimulationPrefControl();
          this.importExportTabPage = new System.Windows.Forms.TabPage();
          this.importPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.ImportPrefControl();
          this.repositoryTabPage = new System.Windows.Forms.TabPage();
          this.repositoryOptionsControl =
            new PelvoLin.ProcessModeler.Addin.Repository.Preference.
            RepositoryOptionsControl();
          this.riskControlTabPage = new System.Windows.Forms.TabPage();
          this.riskControlPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.RiskControlPrefControl();
          this.logTabPage = new System.Windows.Forms.TabPage();
          this.loggingPrefControl =
            new PelvoLin.ProcessModeler.Addin.Preference.LoggingPrefControl();
          this.imageList = new System.Windows.Forms.ImageList(this.components);
          this.explorerCheckBox6 = new System.Windows.Forms.CheckBox();
          this.buttonOK = new System.Windows.Forms.Button();
          this.buttonCancel = new System.Windows.Forms.Button();
          this.buttonHelp = new System.Windows.Forms.Button();
          this.toolTip = new System.Windows.Forms.ToolTip(this.components);
          this.buttonResetAll = new System.Windows.Forms.Button();
          this.buttonReset = new System.Windows.Forms.Button();
          this.tabControl.SuspendLayout();
          this.explorerTabPage.SuspendLayout();
          this.generalTabPage.SuspendLayout();
          this.attributesTabPage.SuspendLayout();
          this.validationTabPage.SuspendLayout();
          this.appearanceTabPage.SuspendLayout();
          this.numberingTabPage.SuspendLayout();
          this.documentationTabPage.SuspendLayout();
          this.reportingTabPage.SuspendLayout();
          this.simulationTabPage.SuspendLayout();
          this.importExportTabPage.SuspendLayout();
          this.repositoryTabPage.SuspendLayout();
          this.riskControlTabPage.SuspendLayout();
          this.logTabPage.SuspendLayout();
          this.SuspendLayout();
          // 
          // tabControl
          // 
          resources.ApplyResources(this.tabControl, "tabControl");
          this.tabControl.Controls.Add(this.explorerTabPage);
          this.tabControl.Controls.Add(this.generalTabPage);
          this.tabControl.Controls.Add(this.attributesTabPage);
          this.tabControl.Controls.Add(this.validationTabPage);
          this.tabControl.Controls.Add(this.appearanceTabPage);
          this.tabControl.Controls.Add(this.numberingTabPage);
          this.tabControl.Controls.Add(this.documentationTabPage);
          this.tabControl.Controls.Add(this.reportingTabPage);
          this.tabControl.Controls.Add(this.simulationTabPage);
          this.tabControl.Controls.Add(this.importExportTabPage);
          this.tabControl.Controls.Add(this.repositoryTabPage);
          this.tabControl.Controls.Add(this.riskControlTabPage);
          this.tabControl.Controls.Add(this.logTabPage);
          this.tabControl.ImageList = this.imageList;
          this.tabControl.Multiline = true;
          this.tabControl.Name = "tabControl";
          this.tabControl.SelectedIndex = 0;
          this.tabControl.SelectedIndexChanged +=
            new System.EventHandler(this.tabControl_SelectedIndexChanged);
          // 
          // explorerTabPage
          // 
          this.explorerTabPage.Controls.Add(this.explorerPrefControl);
          resources.ApplyResources(this.explorerTabPage, "explorerTabPage");
          this.explorerTabPage.Name = "explorerTabPage";
          this.explorerTabPage.UseVisualStyleBackColor = true;
          // 
          // explorerPrefControl
          // 
          resources.ApplyResources(this.explorerPrefControl, "explorerPrefControl");
          this.explorerPrefControl.Name = "explorerPrefControl";
          // 
          // generalTabPage
          // 
          this.generalTabPage.Controls.Add(this.generalPrefControl);
          resources.ApplyResources(this.generalTabPage, "generalTabPage");
          this.generalTabPage.Name = "generalTabPage";
          this.generalTabPage.UseVisualStyleBackColor = true;
          // 
          // generalPrefControl
          // 
          resources.ApplyResources(this.generalPrefControl, "generalPrefControl");
          this.generalPrefControl.Name = "generalPrefControl";
          // 
          // attributesTabPage
          // 
          this.attributesTabPage.Controls.Add(this.attributesPrefControl);
          resources.ApplyResources(this.attributesTabPage, "attributesTabPage");
          this.attributesTabPage.Name = "attributesTabPage";
          this.attributesTabPage.UseVisualStyleBackColor = true;
          // 
          // attributesPrefControl
          // 
          resources.ApplyResources(this.attributesPrefControl, "attributesPrefControl");
          this.attributesPrefControl.Name = "attributesPrefControl";
          // 
          // validationTabPage
          // 
          this.validationTabPage.Controls.Add(this.validationPrefControl);
          resources.ApplyResources(this.validationTabPage, "validationTabPage");
          this.validationTabPage.Name = "validationTabPage";
          this.validationTabPage.UseVisualStyleBackColor = true;
          // 
          // validationPrefControl
          // 
          resources.ApplyResources(this.validationPrefControl, "validationPrefControl");
          this.validationPrefControl.Name = "validationPrefControl";
          // 
          // appearanceTabPage
          // 
          this.appearanceTabPage.Controls.Add(this.appearancePrefControl);
          resources.ApplyResources(this.appearanceTabPage, "appearanceTabPage");
          this.appearanceTabPage.Name = "appearanceTabPage";
          this.appearanceTabPage.UseVisualStyleBackColor = true;
          // 
          // appearancePrefControl
          // 
          resources.ApplyResources(this.appearancePrefControl, "appearancePrefControl");
          this.appearancePrefControl.Name = "appearancePrefControl";
          // 
          // numberingTabPage
          // 
          this.numberingTabPage.Controls.Add(this.elementNumberingPrefControl);
          resources.ApplyResources(this.numberingTabPage, "numberingTabPage");
          this.numberingTabPage.Name = "numberingTabPage";
          this.numberingTabPage.UseVisualStyleBackColor = true;
          // 
          // elementNumberingPrefControl
          // 
          resources.ApplyResources(this.elementNumberingPrefControl,
            "elementNumberingPrefControl");
          this.elementNumberingPrefControl.Name = "elementNumberingPrefControl";
          // 
          // documentationTabPage
          // 
          this.documentationTabPage.Controls.Add(this.processDocPrefControl);
          resources.ApplyResources(this.documentationTabPage, "documentationTabPage");
          this.documentationTabPage.Name = "documentationTabPage";
          this.documentationTabPage.UseVisualStyleBackColor = true;
          // 
          // processDocPrefControl
          // 
          resources.ApplyResources(this.processDocPrefControl, "processDocPrefControl");
          this.processDocPrefControl.Name = "processDocPrefControl";
          this.processDocPrefControl.ProcessDocPath = "";
          // 
          // reportingTabPage
          // 
          this.reportingTabPage.Controls.Add(this.reportingPrefControl);
          resources.ApplyResources(this.reportingTabPage, "reportingTabPage");
          this.reportingTabPage.Name = "reportingTabPage";
          this.reportingTabPage.UseVisualStyleBackColor = true;
          // 
          // reportingPrefControl
          // 
          resources.ApplyResources(this.reportingPrefControl, "reportingPrefControl");
          this.reportingPrefControl.Name = "reportingPrefControl";
          // 
          // simulationTabPage
          // 
          this.simulationTabPage.Controls.Add(this.simulationPrefControl);
          resources.ApplyResources(this.simulationTabPage, "simulationTabPage");
          this.simulationTabPage.Name = "simulationTabPage";
          this.simulationTabPage.UseVisualStyleBackColor = true;
          // 
          // simulationPrefControl
          // 
          resources.ApplyResources(this.simulationPrefControl, "simulationPrefControl");
          this.simulationPrefControl.Name = "simulationPrefControl";
          // 
          // importExportTabPage
          // 
          this.importExportTabPage.Controls.Add(this.importPrefControl);
          resources.ApplyResources(this.importExportTabPage, "importExportTabPage");
          this.importExportTabPage.Name = "importExportTabPage";
          this.importExportTabPage.UseVisualStyleBackColor = true;
          // 
          // importPrefControl
          // 
          resources.ApplyResources(this.importPrefControl, "importPrefControl");
          this.importPrefControl.Name = "importPrefControl";
          // 
          // repositoryTabPage
          // 
          this.repositoryTabPage.Controls.Add(this.repositoryOptionsControl);
          resources.ApplyResources(this.repositoryTabPage, "repositoryTabPage");
          this.repositoryTabPage.Name = "repositoryTabPage";
          this.repositoryTabPage.UseVisualStyleBackColor = true;
          // 
          // repositoryOptionsControl
          // 
          resources.ApplyResources(this.repositoryOptionsControl, "repositoryOptionsControl");
          this.repositoryOptionsControl.Name = "repositoryOptionsControl";
          // 
          // riskControlTabPage
          // 
          this.riskControlTabPage.Controls.Add(this.riskControlPrefControl);
          resources.ApplyResources(this.riskControlTabPage, "riskControlTabPage");
          this.riskControlTabPage.Name = "riskControlTabPage";
          this.riskControlTabPage.UseVisualStyleBackColor = true;
          // 
          // riskControlPrefControl
          // 
          resources.ApplyResources(this.riskControlPrefControl, "riskControlPrefControl");
          this.riskControlPrefControl.Name = "riskControlPrefControl";
          // 
          // logTabPage
          // 
          this.logTabPage.Controls.Add(this.loggingPrefControl);
          resources.ApplyResources(this.logTabPage, "logTabPage");
          this.logTabPage.Name = "logTabPage";
          this.logTabPage.UseVisualStyleBackColor = true;
          // 
          // loggingPrefControl
          // 
          resources.ApplyResources(this.loggingPrefControl, "loggingPrefControl");
          this.loggingPrefControl.Name = "loggingPrefControl";
          // 
          // imageList
          // 
          this.imageList.ImageStream =
            ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
          this.imageList.TransparentColor = System.Drawing.Color.Transparent;
          this.imageList.Images.SetKeyName(0, "");
          this.imageList.Images.SetKeyName(1, "");
          this.imageList.Images.SetKeyName(2, "");
          this.imageList.Images.SetKeyName(3, "");
          this.imageList.Images.SetKeyName(4, "");
          this.imageList.Images.SetKeyName(5, "");
          this.imageList.Images.SetKeyName(6, "");
          this.imageList.Images.SetKeyName(7, "");
          this.imageList.Images.SetKeyName(8, "");
          this.imageList.Images.SetKeyName(9, "");
          this.imageList.Images.SetKeyName(10, "");
          this.imageList.Images.SetKeyName(11, "");
          this.imageList.Images.SetKeyName(12, "risk.ico");
          // 
          // explorerCheckBox6
          // 
          resources.ApplyResources(this.explorerCheckBox6, "explorerCheckBox6");
          this.explorerCheckBox6.Checked = true;
          this.explorerCheckBox6.CheckState = System.Windows.Forms.CheckState.Checked;
          this.explorerCheckBox6.Name = "explorerCheckBox6";
          // 
          // buttonOK
          // 
          resources.ApplyResources(this.buttonOK, "buttonOK");
          this.buttonOK.Name = "buttonOK";
          this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
          this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
          // 
          // buttonCancel
          // 
          resources.ApplyResources(this.buttonCancel, "buttonCancel");
          this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
          this.buttonCancel.Name = "buttonCancel";
          this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
          this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
          // 
          // buttonHelp
          // 
          resources.ApplyResources(this.buttonHelp, "buttonHelp");
          this.buttonHelp.Name = "buttonHelp";
          this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
          this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
          // 
          // buttonResetAll
          // 
          resources.ApplyResources(this.buttonResetAll, "buttonResetAll");
          this.buttonResetAll.Name = "buttonResetAll";
          this.toolTip.SetToolTip(this.buttonResetAll, resources.GetString("buttonResetAll.ToolTip"));
          this.buttonResetAll.Click += new System.EventHandler(this.buttonResetAll_Click);
          // 
          // buttonReset
          // 
          resources.ApplyResources(this.buttonReset, "buttonReset");
          this.buttonReset.Name = "buttonReset";
          this.toolTip.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
          this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
          // 
          // PreferencesForm
          // 
          this.AcceptButton = this.buttonOK;
          resources.ApplyResources(this, "$this");
          this.CancelButton = this.buttonCancel;
          this.Controls.Add(this.buttonReset);
          this.Controls.Add(this.buttonResetAll);
          this.Controls.Add(this.buttonHelp);
          this.Controls.Add(this.buttonCancel);
          this.Controls.Add(this.buttonOK);
          this.Controls.Add(this.tabControl);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "PreferencesForm";
          this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
          this.Closed += new System.EventHandler(this.PreferencesForm_Closed);
          this.tabControl.ResumeLayout(false);
          this.explorerTabPage.ResumeLayout(false);
          this.generalTabPage.ResumeLayout(false);
          this.attributesTabPage.ResumeLayout(false);
          this.validationTabPage.ResumeLayout(false);
          this.appearanceTabPage.ResumeLayout(false);
          this.numberingTabPage.ResumeLayout(false);
          this.documentationTabPage.ResumeLayout(false);
          this.reportingTabPage.ResumeLayout(false);
          this.simulationTabPage.ResumeLayout(false);
          this.importExportTabPage.ResumeLayout(false);
          this.repositoryTabPage.ResumeLayout(false);
          this.riskControlTabPage.ResumeLayout(false);
          this.logTabPage.ResumeLayout(false);
          this.ResumeLayout(false);
        
		}
		#endregion
		#endregion // Init
		#region Events
		#region Control events

        /// <summary>
        /// Reloads defaults with resetAll false; it differs from Reset All only in that flag, whose
        /// meaning is up to each control. Nothing is written until OK is pressed.
        /// </summary>
        private void buttonReset_Click(object sender, System.EventArgs e)
        {
            // ask user to make absolutely sure they want to continue
            if (MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(
                "pm.preferences.question.reset.text"), 
                CoreResourceHelper.Instance.GetStringValue(
                "pm.preferences.question.reset.caption"), 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                 == System.Windows.Forms.DialogResult.Yes)
            {
                LoadFromPreferences(true, false);
            }
        }

        /// <summary>
        /// Same confirmation flow as Reset, but passes resetAll true to every control; the result
        /// is still only held in the controls until OK stores it.
        /// </summary>
        private void buttonResetAll_Click(object sender, System.EventArgs e)
        {
            // ask user to make absolutely sure they want to continue
            if (MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(
                "pm.preferences.question.resetall.text"), 
                CoreResourceHelper.Instance.GetStringValue(
                "pm.preferences.question.resetall.caption"), 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question)
                 == DialogResult.Yes)
            {
                LoadFromPreferences(true, true);
            }
        }

        /// <summary>
        /// Store the property settings.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Template handling is skipped entirely when the User feature is not executable.
            if (LicenseManager.GetInstance().IsExecutable(
                Feature.User))
            {
                // The template is reloaded when the control reports a possible change, or when its
                // path differs from the stored one. This must happen before StorePreferences,
                // which would make the two paths equal.
                if (this.attributesPrefControl.TemplateFileMayHaveChanged ||
                    !Preferences.Instance.GetString(
                     Preferences.EntryId.UserTemplateFile).Equals(
                      this.attributesPrefControl.TemplatePath))
                {
                    if(!visioDocument.UserTemplate.CheckTemplateFile(
                        this.attributesPrefControl.TemplatePath))
                    {
                        // An invalid template aborts OK: nothing is stored, no other side effect
                        // runs, and the dialog stays open.
                        return;
                    }

                    // User-defined attributes are loaded from the new template before the
                    // preferences are stored, so the document reflects the new path even though
                    // the registry is written later.
                    visioDocument.UserTemplate.LoadUDAsFromTemplate(
                        this.attributesPrefControl.TemplatePath);

                    // Only a visible document has an attribute explorer to refresh; other
                    // documents just get the reloaded template.
                    if(visioDocument is VisibleVisioDocument)
                    {
                        ((VisibleVisioDocument)visioDocument).AttributeExplorer.
                            Refresh(false, true);
                    }
                }
            }


            // The stored MoveShapesWithContainer is compared against the control here because the
            // store loop below overwrites it; moved after that loop, the values would always
            // match.
            if (LicenseManager.GetInstance().IsExecutable(
                Feature.Convenience))
            {
                // Set visio document
                if (Preferences.Instance.GetBool(
                    Preferences.EntryId.MoveShapesWithContainer) != 
                    this.generalPrefControl.MoveShapes)
                {
                    // The document flag is set only on a visible document, but the menu buttons
                    // are updated in either case.
                    if(visioDocument is VisibleVisioDocument)
                    {
                        ((VisibleVisioDocument)visioDocument).MoveContainerWithChilds = 
                            this.generalPrefControl.MoveShapes;
                    }
                    VisioMenu.Instance.UpdatePressButtons();
                }
            }
            
            // Captured before storing for the same reason: after the store loop the saved
            // ExportLockLevel would equal the combo box index. Example: stored 1 and selected 2
            // gives true.
            bool lockLevelChanged = false;
            if (LicenseHelper.Instance.IsImplementationImportExportExecutable())
            {
                lockLevelChanged =
                (this.importPrefControl.ComboBoxExportLockLevel.SelectedIndex !=
                Preferences.Instance.GetInt(
                Preferences.EntryId.ExportLockLevel));
            }

            // Doclets are reloaded only when the control reports a possible file change and the
            // form is currently visible.
            if (LicenseManager.GetInstance().IsExecutable(Feature.ProcessDoc))
            {
                if (this.processDocPrefControl.ProcessDocFileMayHaveChanged &&
                    this.Visible == true)
                {
                    string processDocPath = this.processDocPrefControl.ProcessDocPath;
                    // The raw path from the control is resolved through Preferences.GetFilePath
                    // before the doclets are loaded from it.
                    processDocPath = Preferences.Instance.GetFilePath(processDocPath);
                    visioDocument.Doclets.LoadAndResetDoclets(processDocPath);
                }
            }

            // Store selected entries in the preferences 
            validationPrefControl.UpdateValidatorState();
            // Stays false only if every control stores successfully. The loop does not stop at the
            // first failure, so every control still attempts to store.
            bool error = false; 

            foreach(IPreferencesControl control in this.userControls)
            {
                if(!control.StorePreferences())
                {
                    error = true; 
                }
            }
           
            // Runs even when a control failed, so the values that did store are persisted while
            // the dialog stays open.
            Preferences.Instance.StoreToRegistry();

            if (LicenseHelper.Instance.IsImplementationImportExportExecutable())
            {
                if (lockLevelChanged)
                {
                    // The repository menu and toolbar are rebuilt only when the export lock level
                    // changed, and only after the new values have been stored.
                    VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar();
                }
            }

            // A changed validator setting on a visible document makes violation icons visible and
            // revalidates everything.
            if (this.validationPrefControl.ValidatorSettingChanged && visioDocument is VisibleVisioDocument) 
            {
                visioDocument.ViolationIconHelper.IsVisible = true;
                ((VisibleVisioDocument)visioDocument).Validator.ManualValidateAll(
                    true);
            }

            // With any failed store, the dialog neither closes nor gets DialogResult OK. Closing
            // it later by other means then triggers the repository reset in
            // PreferencesForm_Closed.
            if(error == false) 
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
     
        /// <summary>
        /// Don't store settings.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult is Cancel, so the Closed handler sees a non-OK result and
            // resets the repository configuration.
            this.Close();
        }

        /// <summary>
        /// Show help for this tab.
        /// </summary>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            // Each tab page maps to its own help topic number; a selection matching none of them
            // uses the fallback topic in the final branch.
            if(this.tabControl.SelectedTab == this.explorerTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21301);
            }
            else if(this.tabControl.SelectedTab == this.generalTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21302);
            }
            else if(this.tabControl.SelectedTab == this.attributesTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21303);
            }
            else if(this.tabControl.SelectedTab == this.validationTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21304);
            }
            else if(this.tabControl.SelectedTab == this.appearanceTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21305);
            }
            else if(this.tabControl.SelectedTab == this.numberingTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21306);
            }
            else if(this.tabControl.SelectedTab == this.documentationTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21307);
            }
            else if(this.tabControl.SelectedTab == this.reportingTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21308);
            }
            else if(this.tabControl.SelectedTab == this.simulationTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21309);
            }
            else if(this.tabControl.SelectedTab == this.importExportTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21310);
            }
            else if(this.tabControl.SelectedTab == this.repositoryTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21311);
            }
            else if (this.tabControl.SelectedTab == this.logTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21312);
            }
            else if (this.tabControl.SelectedTab == this.riskControlTabPage)
            {
                VisioDocumentHelper.ShowHelpTopic(21313);
            }
            else
            {
                // Fallback topic for any page not matched above.
                VisioDocumentHelper.ShowHelpTopic(21300);
            }
        }
	
        #endregion // Control events
		#endregion // Events

        #region Private Methods

        /// <summary>
        /// Forwards both flags unchanged to every control in list order; it only fills the controls
        /// and does not write the registry.
        /// </summary>
        private void LoadFromPreferences(bool loadDefault, bool resetAll)
        {
            foreach(IPreferencesControl control in this.userControls)
            {
                control.LoadPreferences(loadDefault, resetAll);
            }
        }

        /// <summary>
        /// Used at construction; always passes resetAll as true.
        /// </summary>
        private void LoadFromPreferences(bool loadDefault)
        {
            LoadFromPreferences(loadDefault, true);
        }

		#endregion // Private Methods

        /// <summary>
        /// Any close without an OK result resets the repository configuration. That covers Cancel,
        /// Escape, the title-bar close, and closing after a failed store. The reset only happens
        /// when the Repository feature is executable.
        /// </summary>
        private void PreferencesForm_Closed(object sender, System.EventArgs e)
        {
            if((this.DialogResult != DialogResult.OK) && 
                (LicenseManager.GetInstance().IsExecutable(
                Feature.Repository)))
            {
                this.repositoryOptionsControl.ResetConfiguration();
            }
        }

        /// <summary>
        /// Lets controls veto a tab switch. Example: on tab 0 the user picks tab 3 and a control's
        /// ControlSettings returns false. SelectedIndex is set back to 0, which raises this event
        /// again; the nested call sees 0 equal to lastSelectedIndex, skips the checks and records
        /// 0. The outer call then also records 0.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, 
            System.EventArgs e)
        {
            // This comparison is what stops the restore below from re-running the checks when it
            // raises this event again.
            if (this.tabControl.SelectedIndex != this.lastSelectedIndex)
            {
                if (this.tabControl.SelectedTab == this.documentationTabPage)
                {
                    // Entering the documentation tab opens the process documentation file from the
                    // control's current path.
                    this.processDocPrefControl.OpenProcessDocFile(null, true);
                }

                // Every control is asked, not only the one on the page being left, and the loop
                // continues after a refusal. Several refusals just restore the same index.
                foreach(IPreferencesControl control in this.userControls)
                {
                    if(!control.ControlSettings())
                    {
                        this.tabControl.SelectedIndex = this.lastSelectedIndex; 
                    }
                }
            }

            // Runs on every call, so after a vetoed switch it records the restored index rather
            // than the rejected one.
            this.lastSelectedIndex = this.tabControl.SelectedIndex;
        }
    }

    /// <summary>
    ///		Constants for the validation types.
    /// </summary>
    public class ValidationTypes
    {
        /// <summary>
        /// Private constructor; the class only holds static values and is never instantiated.
        /// </summary>
        private ValidationTypes()
        {
        }

        /// <summary>
        /// Validation type codes; the values are not contiguous, so they are compared by field
        /// rather than by range.
        /// </summary>
        public static int BPELValidation = 1;
        public static int XPDL10Validation = 2;
        public static int XPDLCarnotValidation = 21;
        public static int XLANGSValidation = 3;
        public static int SimulationValidation = 4;
        public static int XPDL20Validation = 8;
    }
}
