/*
 * A preferences page that shows and edits attribute-related settings: the user attribute template
 * file (.atx), template-based attribute propagation, the maximum RTF size, default Word, Excel and
 * PowerPoint template paths, and a '|'-separated list of predefined labels. LoadPreferences fills
 * the controls from the Preferences singleton, and StorePreferences checks the RTF size before
 * writing every value back. Init must supply the document before the Open or New Template buttons
 * are used, because both handlers use it. The predefined labels live in a field between the labels
 * dialog and storing. A flag records when the chosen template path is the same as the current or
 * stored one, so callers can tell that the file may need reloading.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
    /// <summary>
    /// Besides the preferences contract, it implements the localizable-form contract, whose base
    /// name and component container are what the constructor's localization call works with.
    /// </summary>
    public class AttributesPrefControl : UserControl, IPreferencesControl, ILocalizableForm
    {
        #region Constants
        #endregion

        #region Fields...
        #region Bound Controls
        private System.Windows.Forms.CheckBox checkBoxAttributePropagation;
        private System.Windows.Forms.GroupBox groupBoxOfficeTemplates;
        private System.Windows.Forms.Button buttonBrowsePowerPoint;
        private System.Windows.Forms.Button buttonBrowseExcel;
        private System.Windows.Forms.Button buttonBrowseWord;
        private System.Windows.Forms.TextBox textBoxPowerPointTemplate;
        private System.Windows.Forms.TextBox textBoxExcelTemplate;
        private System.Windows.Forms.TextBox textBoxWordTemplate;
        private System.Windows.Forms.Label labelPowerpoint;
        private System.Windows.Forms.Label labelExcel;
        private System.Windows.Forms.Label labelWord;

        /// <summary>
        /// Free text, parsed as an integer only when storing; values outside 10 to 4096 are
        /// rejected there and clamped on load.
        /// </summary>
        private TextBox textBoxMaxRTFSize;
        private Label labelMaxRTFSize;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button buttonNewTemplate;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.TextBox txtTemplatePath;
        private System.Windows.Forms.Label lblTemplate;
        private System.Windows.Forms.GroupBox groupBoxPredefinedLabels;
        private System.Windows.Forms.Button buttonPredefinedLabels;
        private Label labelPredefinedLabels;
        private ToolTip toolTip;
        #endregion
 
        /// <summary>
        /// Null until Init runs; buttonOpen_Click and buttonNewTemplate_Click both use it.
        /// </summary>
        private VisioDocument visioDocument;
        private Common.Localization.FormResourceManager formResourceManager;

        /// <summary>
        /// Set to true only when the picked template path equals the stored or current path,
        /// meaning the file's contents may differ under the same name; nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool templateFileMayHaveChanged = false;

        /* member fields */
        private string predefinedLabels = string.Empty; 
        /// <summary>
        /// Caches the label's original text, which holds a {0} placeholder for the label count; it
        /// is captured on the first InitPredefinedLabel call so later replacements keep the
        /// placeholder. The field above it holds the labels joined by '|'.
        /// </summary>
        private String predefinedLabelsLabel = String.Empty; 
	/* public fields */
	public Boolean SettingsOk = true;
        #endregion

        #region Properties...
        /// <summary>
        /// Returns the path currently in the text box, which may not have been stored yet.
        /// </summary>
        public String TemplatePath
        {
            get { return txtTemplatePath.Text; }
        }
        public Boolean TemplateFileMayHaveChanged
        {
            get { return templateFileMayHaveChanged; }
        }
        #endregion
        #region ILocalizableForm interface implementation
        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Preference.Resources.AttributesPrefControl"; }
        }

        public System.ComponentModel.IContainer Components
        {
            get { return components; }
        }

        /// <summary>
        /// With no resource manager this returns an empty string, but the manager's own lookup can
        /// still return null for a missing key.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
                return formResourceManager.GetStringValueOrNull(key);
            return "";
        }
        #endregion

        #region Constructors...
        public AttributesPrefControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the controls it localizes already exist.
            formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
        }
        #endregion
        #region Methods...

        #region General

        /// <summary>
        /// The components container owns the tooltip, so disposing it frees the tooltip as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributesPrefControl));
            this.checkBoxAttributePropagation = new System.Windows.Forms.CheckBox();
            this.groupBoxOfficeTemplates = new System.Windows.Forms.GroupBox();
            this.buttonBrowsePowerPoint = new System.Windows.Forms.Button();
            this.buttonBrowseExcel = new System.Windows.Forms.Button();
            this.buttonBrowseWord = new System.Windows.Forms.Button();
            this.textBoxPowerPointTemplate = new System.Windows.Forms.TextBox();
            this.textBoxExcelTemplate = new System.Windows.Forms.TextBox();
            this.textBoxWordTemplate = new System.Windows.Forms.TextBox();
            this.labelPowerpoint = new System.Windows.Forms.Label();
            this.labelExcel = new System.Windows.Forms.Label();
            this.labelWord = new System.Windows.Forms.Label();
            this.textBoxMaxRTFSize = new System.Windows.Forms.TextBox();
            this.labelMaxRTFSize = new System.Windows.Forms.Label();
            this.buttonNewTemplate = new System.Windows.Forms.Button();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.txtTemplatePath = new System.Windows.Forms.TextBox();
            this.lblTemplate = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonPredefinedLabels = new System.Windows.Forms.Button();
            this.groupBoxPredefinedLabels = new System.Windows.Forms.GroupBox();
            this.labelPredefinedLabels = new System.Windows.Forms.Label();
            this.groupBoxOfficeTemplates.SuspendLayout();
            this.groupBoxPredefinedLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxAttributePropagation
            // 
            resources.ApplyResources(this.checkBoxAttributePropagation, "checkBoxAttributePropagation");
            this.checkBoxAttributePropagation.Name = "checkBoxAttributePropagation";
            this.toolTip.SetToolTip(this.checkBoxAttributePropagation, resources.GetString("checkBoxAttributePropagation.ToolTip"));
            // 
            // groupBoxOfficeTemplates
            // 
            this.groupBoxOfficeTemplates.Controls.Add(this.buttonBrowsePowerPoint);
            this.groupBoxOfficeTemplates.Controls.Add(this.buttonBrowseExcel);
            this.groupBoxOfficeTemplates.Controls.Add(this.buttonBrowseWord);
            this.groupBoxOfficeTemplates.Controls.Add(this.textBoxPowerPointTemplate);
            this.groupBoxOfficeTemplates.Controls.Add(this.textBoxExcelTemplate);
            this.groupBoxOfficeTemplates.Controls.Add(this.textBoxWordTemplate);
            this.groupBoxOfficeTemplates.Controls.Add(this.labelPowerpoint);
            this.groupBoxOfficeTemplates.Controls.Add(this.labelExcel);
            this.groupBoxOfficeTemplates.Controls.Add(this.labelWord);
            resources.ApplyResources(this.groupBoxOfficeTemplates, "groupBoxOfficeTemplates");
            this.groupBoxOfficeTemplates.Name = "groupBoxOfficeTemplates";
            this.groupBoxOfficeTemplates.TabStop = false;
            // 
            // buttonBrowsePowerPoint
            // 
            resources.ApplyResources(this.buttonBrowsePowerPoint, "buttonBrowsePowerPoint");
            this.buttonBrowsePowerPoint.Name = "buttonBrowsePowerPoint";
            this.toolTip.SetToolTip(this.buttonBrowsePowerPoint, resources.GetString("buttonBrowsePowerPoint.ToolTip"));
            this.buttonBrowsePowerPoint.Click += new System.EventHandler(this.buttonBrowsePowerPoint_Click);
            // 
            // buttonBrowseExcel
            // 
            resources.ApplyResources(this.buttonBrowseExcel, "buttonBrowseExcel");
            this.buttonBrowseExcel.Name = "buttonBrowseExcel";
            this.toolTip.SetToolTip(this.buttonBrowseExcel, resources.GetString("buttonBrowseExcel.ToolTip"));
            this.buttonBrowseExcel.Click += new System.EventHandler(this.buttonBrowseExcel_Click);
            // 
            // buttonBrowseWord
            // 
            resources.ApplyResources(this.buttonBrowseWord, "buttonBrowseWord");
            this.buttonBrowseWord.Name = "buttonBrowseWord";
            this.toolTip.SetToolTip(this.buttonBrowseWord, resources.GetString("buttonBrowseWord.ToolTip"));
            this.buttonBrowseWord.Click += new System.EventHandler(this.buttonBrowseWord_Click);
            // 
            // textBoxPowerPointTemplate
            // 
            resources.ApplyResources(this.textBoxPowerPointTemplate, "textBoxPowerPointTemplate");
            this.textBoxPowerPointTemplate.Name = "textBoxPowerPointTemplate";
            this.textBoxPowerPointTemplate.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxPowerPointTemplate, resources.GetString("textBoxPowerPointTemplate.ToolTip"));
            // 
            // textBoxExcelTemplate
            // 
            resources.ApplyResources(this.textBoxExcelTemplate, "textBoxExcelTemplate");
            this.textBoxExcelTemplate.Name = "textBoxExcelTemplate";
            this.textBoxExcelTemplate.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxExcelTemplate, resources.GetString("textBoxExcelTemplate.ToolTip"));
            // 
            // textBoxWordTemplate
            // 
            resources.ApplyResources(this.textBoxWordTemplate, "textBoxWordTemplate");
            this.textBoxWordTemplate.Name = "textBoxWordTemplate";
            this.textBoxWordTemplate.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxWordTemplate, resources.GetString("textBoxWordTemplate.ToolTip"));
            // 
            // labelPowerpoint
            // 
            resources.ApplyResources(this.labelPowerpoint, "labelPowerpoint");
            this.labelPowerpoint.Name = "labelPowerpoint";
            // 
            // labelExcel
            // 
            resources.ApplyResources(this.labelExcel, "labelExcel");
            this.labelExcel.Name = "labelExcel";
            // 
            // labelWord
            // 
            resources.ApplyResources(this.labelWord, "labelWord");
            this.labelWord.Name = "labelWord";
            // 
            // textBoxMaxRTFSize
            // 
            resources.ApplyResources(this.textBoxMaxRTFSize, "textBoxMaxRTFSize");
            this.textBoxMaxRTFSize.Name = "textBoxMaxRTFSize";
            this.toolTip.SetToolTip(this.textBoxMaxRTFSize, resources.GetString("textBoxMaxRTFSize.ToolTip"));
            // 
            // labelMaxRTFSize
            // 
            resources.ApplyResources(this.labelMaxRTFSize, "labelMaxRTFSize");
            this.labelMaxRTFSize.Name = "labelMaxRTFSize";
            // 
            // buttonNewTemplate
            // 
            resources.ApplyResources(this.buttonNewTemplate, "buttonNewTemplate");
            this.buttonNewTemplate.Name = "buttonNewTemplate";
            this.toolTip.SetToolTip(this.buttonNewTemplate, resources.GetString("buttonNewTemplate.ToolTip"));
            this.buttonNewTemplate.Click += new System.EventHandler(this.buttonNewTemplate_Click);
            // 
            // buttonOpen
            // 
            resources.ApplyResources(this.buttonOpen, "buttonOpen");
            this.buttonOpen.Name = "buttonOpen";
            this.toolTip.SetToolTip(this.buttonOpen, resources.GetString("buttonOpen.ToolTip"));
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // txtTemplatePath
            // 
            resources.ApplyResources(this.txtTemplatePath, "txtTemplatePath");
            this.txtTemplatePath.Name = "txtTemplatePath";
            this.txtTemplatePath.ReadOnly = true;
            this.txtTemplatePath.Leave += new System.EventHandler(this.txtTemplatePath_Leave);
            // 
            // lblTemplate
            // 
            resources.ApplyResources(this.lblTemplate, "lblTemplate");
            this.lblTemplate.Name = "lblTemplate";
            // 
            // buttonPredefinedLabels
            // 
            resources.ApplyResources(this.buttonPredefinedLabels, "buttonPredefinedLabels");
            this.buttonPredefinedLabels.Name = "buttonPredefinedLabels";
            this.toolTip.SetToolTip(this.buttonPredefinedLabels, resources.GetString("buttonPredefinedLabels.ToolTip"));
            this.buttonPredefinedLabels.Click += new System.EventHandler(this.buttonPredefinedLabels_Click);
            // 
            // groupBoxPredefinedLabels
            // 
            this.groupBoxPredefinedLabels.Controls.Add(this.labelPredefinedLabels);
            this.groupBoxPredefinedLabels.Controls.Add(this.buttonPredefinedLabels);
            resources.ApplyResources(this.groupBoxPredefinedLabels, "groupBoxPredefinedLabels");
            this.groupBoxPredefinedLabels.Name = "groupBoxPredefinedLabels";
            this.groupBoxPredefinedLabels.TabStop = false;
            // 
            // labelPredefinedLabels
            // 
            resources.ApplyResources(this.labelPredefinedLabels, "labelPredefinedLabels");
            this.labelPredefinedLabels.Name = "labelPredefinedLabels";
            // 
            // AttributesPrefControl
            // 
            this.Controls.Add(this.groupBoxPredefinedLabels);
            this.Controls.Add(this.checkBoxAttributePropagation);
            this.Controls.Add(this.groupBoxOfficeTemplates);
            this.Controls.Add(this.textBoxMaxRTFSize);
            this.Controls.Add(this.labelMaxRTFSize);
            this.Controls.Add(this.lblTemplate);
            this.Controls.Add(this.buttonNewTemplate);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.txtTemplatePath);
            this.Name = "AttributesPrefControl";
            resources.ApplyResources(this, "$this");
            this.groupBoxOfficeTemplates.ResumeLayout(false);
            this.groupBoxOfficeTemplates.PerformLayout();
            this.groupBoxPredefinedLabels.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        public void Init(VisioDocument visioDocument)
        {
            this.visioDocument = visioDocument;
        }

	/// <summary>
	/// Checks the RTF size first; if the check fails, nothing is written, focus and selection move
	/// to the size box, an error box is shown, and false is returned.
	/// </summary>
	public Boolean StorePreferences()
	{
            /* check for valid RTF size */
            try
            {
                // Bad text such as "abc" or an empty box makes Convert throw, so it reaches the
                // same catch block as an out-of-range number.
                int maxRtfSize = Convert.ToInt32(textBoxMaxRTFSize.Text);
                if (maxRtfSize < 10 || maxRtfSize > 4096)
                {
                    PMLogger.Instance.ErrorLog("RTF size not in valid range");
                    // A plain exception is thrown so that values such as 5 or 5000 share the catch
                    // path and show the same message as text that is not a number.
                    throw new Exception();
                }
                // Writes the parsed value back, so input such as " 0100" becomes "100" before it
                // is re-read below.
                textBoxMaxRTFSize.Text = maxRtfSize + "";
            }
            catch (Exception exc)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), exc.Message);
                PMLogger.Instance.DebugLog(exc);

                textBoxMaxRTFSize.Focus();
                textBoxMaxRTFSize.SelectAll();
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.preferences.error.maxrtfsize"),
                                CoreResourceHelper.Instance.GetStringValue("pm.preferences.error.maxrtfsize.title"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
		
            Preferences.Instance.SetString(Preferences.EntryId.UserTemplateFile, txtTemplatePath.Text);
	    Preferences.Instance.SetBool(Preferences.EntryId.UseTemplateForAttributePropagation, checkBoxAttributePropagation.Checked);
            // Parses the normalized text again; it cannot fail here because the same text already
            // passed the check above.
            Preferences.Instance.SetInt(Preferences.EntryId.MaximumRTFSize, Convert.ToInt32(textBoxMaxRTFSize.Text));
		
            Preferences.Instance.SetString(Preferences.EntryId.DefaultWordTemplateFile, textBoxWordTemplate.Text);
            Preferences.Instance.SetString(Preferences.EntryId.DefaultExcelTemplateFile, textBoxExcelTemplate.Text);
            Preferences.Instance.SetString(Preferences.EntryId.DefaultPowerPointTemplateFile, textBoxPowerPointTemplate.Text);

            // Taken from the field, not from a control, so it reflects the last OK in the labels
            // dialog or the last load.
            Preferences.Instance.SetString(Preferences.EntryId.PredefinedLabels, predefinedLabels);

            return true;
	}

	/// <summary>
	/// Always returns true; this page does no checks here.
	/// </summary>
	public bool ControlSettings()
	{
            return true;
	}
	
	/// <summary>
	/// The loadDefault flag is passed to every getter, so either the defaults or the saved values
	/// fill all the controls.
	/// </summary>
	public void LoadPreferences(Boolean loadDefault, Boolean resetAll)
	{
	    /* this call is too time consuming and unnecessary,
	    called only when this control is activated */
            if (resetAll || this.Visible)
            {
                txtTemplatePath.Text = Preferences.Instance.GetString(Preferences.EntryId.UserTemplateFile, loadDefault);
                checkBoxAttributePropagation.Checked = Preferences.Instance.GetBool(Preferences.EntryId.UseTemplateForAttributePropagation, loadDefault);
                int maxRtfSize = Preferences.Instance.GetInt(Preferences.EntryId.MaximumRTFSize, loadDefault);
                // Clamps the stored value into 10 to 4096, for example 0 becomes 10 and 10000
                // becomes 4096, so an unedited value passes the check in StorePreferences.
                maxRtfSize = maxRtfSize < 10 ? 10 : maxRtfSize;
                maxRtfSize = maxRtfSize > 4096 ? 4096 : maxRtfSize;
                textBoxMaxRTFSize.Text = maxRtfSize + "";

                // Office templates
                textBoxWordTemplate.Text = Preferences.Instance.GetString(Preferences.EntryId.DefaultWordTemplateFile, loadDefault);
                textBoxExcelTemplate.Text = Preferences.Instance.GetString(Preferences.EntryId.DefaultExcelTemplateFile, loadDefault);
                textBoxPowerPointTemplate.Text = Preferences.Instance.GetString(Preferences.EntryId.DefaultPowerPointTemplateFile, loadDefault);
                predefinedLabels = Preferences.Instance.GetString(Preferences.EntryId.PredefinedLabels, loadDefault); 
                // Must follow the assignment above, because it counts the labels in the field to
                // update the label text.
                InitPredefinedLabel(); 
            }
	}
	#endregion

        #region Eventhandlers
        void buttonOpen_Click(object sender, EventArgs e)
        {
	    // Without a licence for this feature the click does nothing.
	    if (LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                OpenFileDialog dlgOpen = new OpenFileDialog();
                dlgOpen.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.templatexml") + "|*.atx";

                DialogResult result = dlgOpen.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // A file the template check rejects leaves the path box unchanged.
                    if (visioDocument.UserTemplate.CheckTemplateFile(dlgOpen.FileName))
                    {
                        // The path is converted to the form kept in preferences before it is
                        // shown, and the comparison below uses that converted form.
                        txtTemplatePath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgOpen.FileName);
                        // Compares with the stored value, not the earlier box text, so choosing
                        // the already stored file again marks it as possibly changed.
                        if (txtTemplatePath.Text.Equals(Preferences.Instance.GetString(Preferences.EntryId.UserTemplateFile)))
                        {
                            templateFileMayHaveChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After OK, a template at a new path replaces the current one only if the user answers
        /// Yes. A template saved under the current path only sets the change flag. A null template
        /// name does neither.
        /// </summary>
        void buttonNewTemplate_Click(object sender, EventArgs e)
        {
            UserDefinedAttributesTemplateForm form = new UserDefinedAttributesTemplateForm(this.visioDocument);
            DialogResult result = form.ShowDialog();

            if (result == DialogResult.OK)
            {
                if (form.NewTemplateFile != null && !txtTemplatePath.Text.Equals(form.NewTemplateFile))
                {
                    DialogResult replace = MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.replace.template"),
                                                           CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.replace.template.title"),
                                                           MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    bool eval = replace == DialogResult.Yes ? true : false;
                    if (eval)
                    {
                        txtTemplatePath.Text = form.NewTemplateFile;
                    }
                }
                else if (txtTemplatePath.Text.Equals(form.NewTemplateFile))
                {
                    templateFileMayHaveChanged = true;
                }
            }
        }

	/// <summary>
	/// The box is read-only, so this converts whatever path was put there by code into the stored
	/// form.
	/// </summary>
	private void txtTemplatePath_Leave(object sender, System.EventArgs e)
	{
            txtTemplatePath.Text = Preferences.Instance.GetFilePathToStoreInRegistry(txtTemplatePath.Text);
	}

	#region Office Templates
	/// <summary>
	/// The three Office browse handlers follow the same pattern: one file, filtered by extension,
	/// converted to the stored path form. Cancelling leaves the box unchanged, and the file is not
	/// otherwise checked.
	/// </summary>
	private void buttonBrowseWord_Click(object sender, System.EventArgs e)
	{
            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.dot.dotx") + "|*.dot;*.dotx";
            dlgOpen.Multiselect = false;

            DialogResult result = dlgOpen.ShowDialog();

            if (result == DialogResult.OK)
            {
                textBoxWordTemplate.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgOpen.FileName);
            }
	}

	private void buttonBrowseExcel_Click(object sender, System.EventArgs e)
	{
            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.xlt.xltx") + "|*.xlt;*.xltx";
            dlgOpen.Multiselect = false;

            DialogResult result = dlgOpen.ShowDialog();

            if (result == DialogResult.OK)
            {
                textBoxExcelTemplate.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgOpen.FileName);
            }
	}

	private void buttonBrowsePowerPoint_Click(object sender, System.EventArgs e)
	{
            OpenFileDialog dlgOpen = new OpenFileDialog();
            dlgOpen.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.pot.potx") + "|*.pot;*.potx";
            dlgOpen.Multiselect = false;

            DialogResult result = dlgOpen.ShowDialog();

            if (result == DialogResult.OK)
            {
                textBoxPowerPointTemplate.Text = Preferences.Instance.GetFilePathToStoreInRegistry(dlgOpen.FileName);
            }
	}
        #endregion

        #region Predefined Labels
        
        /// <summary>
        /// Fills the {0} placeholder with the label count. For example, "a|b|c" gives 3, and null
        /// or empty gives 0. Split keeps empty entries, so "a||b" counts 3 and a trailing '|' adds
        /// one.
        /// </summary>
        private void InitPredefinedLabel() 
        { 
            if(predefinedLabelsLabel == String.Empty) 
            { 
                predefinedLabelsLabel = labelPredefinedLabels.Text; 
            } 
            int labelCount = 0; 
            if(predefinedLabels != null && predefinedLabels != String.Empty) 
            { 
                labelCount = predefinedLabels.Split("|".ToCharArray()).Length; 
                    } 
            labelPredefinedLabels.Text = predefinedLabelsLabel.Replace("{0}", labelCount + ""); 
            } 
        
        /// <summary>
        /// Cancelling keeps the earlier labels. Even after OK, the new labels are only persisted
        /// when StorePreferences runs.
        /// </summary>
        private void buttonPredefinedLabels_Click(object sender, EventArgs e) 
        { 
            PredefinedLabelsForm form = new PredefinedLabelsForm(predefinedLabels); 
            if(form.ShowDialog() == DialogResult.OK) 
            { 
                this.predefinedLabels = form.PredefinedLabels; 
                InitPredefinedLabel(); 
            } 
        }

        #endregion

        #endregion
    }
}
