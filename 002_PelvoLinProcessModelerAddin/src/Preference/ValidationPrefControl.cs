/*
 * Provides the validation page of the preferences dialog: an auto-validation level combo box, a
 * checkbox for marking elements with per-severity show checkboxes and icon file pickers, and a
 * tree of format-specific validations. The constructor builds and localizes the controls. Init
 * then fills the option tree from licensed features. LoadPreferences copies stored values into the
 * controls, UpdateValidatorState compares controls with the store to set ValidatorSettingChanged,
 * and StorePreferences writes the controls back. UpdateValidatorState has to run before
 * StorePreferences, because afterwards the store already holds the control values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
    /// <summary>
    /// User control über das Validierung-Einstellungen-Fenster.
    /// </summary>
    public class ValidationPrefControl : UserControl, IPreferencesControl, ILocalizableForm
    {
        #region Constant Declartations

        /// <summary>
        /// Resource keys looked up through GetFormResourceString to label and explain the nodes
        /// that Init adds to the option tree.
        /// </summary>
        private const string BPEL_VALIDATION_TEXT = "bpelvalidation.text";
        private const string BPEL_VALIDATION_TOOLTIP = "bpelvalidation.tooltip";
        private const string XPDL10_VALIDATION_TEXT = "xpdl10validation.text";
        private const string XPDL10_VALIDATION_TOOLTIP = "xpdl10validation.tooltip";
        private const string XPDL20_VALIDATION_TEXT = "xpdl20validation.text";
        private const string XPDL20_VALIDATION_TOOLTIP = "xpdl20validation.tooltip";
        private const string CARNOT_VALIDATION_TEXT = "carnotvalidation.text";
        private const string XLANGS_VALIDATION_TEXT = "xlangsvalidation.text";
        private const string XLANGS_VALIDATION_TOOLTIP = "xlangsvalidation.tooltip";
        private const string CARNOT_VALIDATION_TOOLTIP = "carnotvalidation.tooltip";
        private const string SIMULATION_VALIDATION_TEXT = "simulationvalidation.text";
        private const string SIMULATION_VALIDATION_TOOLTIP = "simulationvalidation.tooltip";
        /// <summary>
        /// Keys for the title and text of the message box that UpdatePreview shows when an icon
        /// file cannot be loaded.
        /// </summary>
        private const string KEYS_LOADINGIMAGE_ERROR_TITLE = "loadingimage.error.title";
        private const string KEYS_LOADINGIMAGE_ERROR = "loadingimage.error";

        #endregion

        #region Member Variable Declarations
        /// <summary>
        /// Attribut für den Designer erweiterbarkeit.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Hidden together with mappingValidationTree when Init finds no licensed validation
        /// option.
        /// </summary>
        private Label mappingValidationLabel;
        /// <summary>
        /// Plain integer option id for the BPELOracleValidation preference. LoadPreferences,
        /// StorePreferences and UpdateValidatorState all pass it to the option provider, so they
        /// have to agree on this value.
        /// </summary>
        private int BPELOracleValidation = 11;

        /// <summary>
        /// TreeViewControl für die Option Validation.
        /// </summary>
        private Util.BoolOptionTreeViewControl mappingValidationTree;

        /// <summary>
        /// ComboBox für die Stufe der automatischen Validierung.
        /// </summary>
        private ComboBox validationComboBox;

        /// <summary>
        /// Label für den Validation Tab.
        /// </summary>
        private Label validationTabLabel;

        /// <summary>
        /// CheckBox für die Validation des Modells.
        /// </summary>
        private CheckBox validationCheckBox1;

        /// <summary>
        /// Validationtypen
        /// </summary>
        private Util.OptionItemProvider validationOptions = new Util.OptionItemProvider();
        
        /// <summary>
        /// Attribut zum internationalisieren der Strings in der Komponente.
        /// </summary>
        private FormResourceManager formResourceManager;

        /// <summary>
        /// Attribut zur Identifizierung, ob die Settings für die Validierung nachträglich geändert wurde.
        /// </summary>
        private bool validatorSettingChanged;

        /// <summary>
        /// Tooltip instance.
        /// </summary>
        private ToolTip toolTip;


        /// <summary>
        /// Its Enabled state follows validationCheckBox1, so the icon pickers can only be used
        /// while element marking is checked.
        /// </summary>
        private GroupBox groupValidationIcon;
        private CheckBox validationCheckBoxShowError;
        private CheckBox validationCheckBoxShowWarning;
        private CheckBox validationCheckBoxShowInfo;
        private Button buttonBrowseError;
        private PictureBox pictureBoxPreviewError;
        /// <summary>
        /// Read-only. Only ChooseValidationIcon and LoadPreferences set it, and its text is the
        /// path that is stored and compared, possibly containing tokens.
        /// </summary>
        private TextBox textBoxFilenameError;
        private Button buttonBrowseInfo;
        private PictureBox pictureBoxPreviewInfo;
        private TextBox textBoxFilenameInfo;
        private Button buttonBrowseWarning;
        private PictureBox pictureBoxPreviewWarning;
        private TextBox textBoxFilenameWarning;
        private Label labelIconInfo;
        private Label labelIconWarning;
        private Label labelIconError;

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Konstruktor zur Initialisierung der ValidationPrefControl.
        /// </summary>
        public ValidationPrefControl()
        {
            // Komponente initialisieren.
            InitializeComponent();

            // Controls internationalisieren.
            this.formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            // Correctly refresh SelectIconGroup Enabled property.
            validationCheckBox1_CheckedChanged(null, null);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only by UpdateValidatorState. It stays false until that method runs with the
        /// Validator feature licensed.
        /// </summary>
        public bool ValidatorSettingChanged
        {
            get { return this.validatorSettingChanged; }
        }

        /// <summary>
        /// Thies property returns the current ComboBox
        ///  </summary>
        public ComboBox ValidationComboBox
        {
            // Exposes the combo box itself, so callers can read or change the selected level
            // directly.
            get
            {
                return this.validationComboBox;
            }
        }
        #endregion

        #region ILocalizableForm members
        /// <summary>
        /// Resourcename.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                // ILocalizableForm member naming the resource set for this control. It must match
                // the embedded resource name, or lookups find nothing.
                return "PelvoLin.ProcessModeler.Addin.Preference.Resources.ValidationPrefControl";
            }
        }

        /// <summary>
        /// Components.
        /// </summary>
        public IContainer Components
        {
            get
            {
                return this.components;
            }
        }
        #endregion

        #region protected and private Methods
        /// <summary>
        /// Returns the localized string for a key. It gives an empty string when no resource
        /// manager exists, and whatever GetStringValueOrNull yields (possibly null) otherwise.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (this.formResourceManager != null)
            {
                return this.formResourceManager.GetStringValueOrNull(key);
            }
            return "";
        }

        /// <summary>
        /// Disposes the components of this user control.
        /// </summary>
        /// <param name="disposing">True for dispose is called</param>
        protected override void Dispose(bool disposing)
        {
            // The components container also owns the tooltip, which is created with it, so
            // disposing the container releases the tooltip too.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer erzeugter Initialisierungscode, der nicht verändert werden darf.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationPrefControl));
            this.mappingValidationLabel = new System.Windows.Forms.Label();
            this.validationComboBox = new System.Windows.Forms.ComboBox();
            this.validationTabLabel = new System.Windows.Forms.Label();
            this.validationCheckBox1 = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.validationCheckBoxShowError = new System.Windows.Forms.CheckBox();
            this.validationCheckBoxShowWarning = new System.Windows.Forms.CheckBox();
            this.validationCheckBoxShowInfo = new System.Windows.Forms.CheckBox();
            this.pictureBoxPreviewError = new System.Windows.Forms.PictureBox();
            this.buttonBrowseError = new System.Windows.Forms.Button();
            this.textBoxFilenameError = new System.Windows.Forms.TextBox();
            this.buttonBrowseWarning = new System.Windows.Forms.Button();
            this.pictureBoxPreviewWarning = new System.Windows.Forms.PictureBox();
            this.textBoxFilenameWarning = new System.Windows.Forms.TextBox();
            this.buttonBrowseInfo = new System.Windows.Forms.Button();
            this.pictureBoxPreviewInfo = new System.Windows.Forms.PictureBox();
            this.textBoxFilenameInfo = new System.Windows.Forms.TextBox();
            this.groupValidationIcon = new System.Windows.Forms.GroupBox();
            this.labelIconInfo = new System.Windows.Forms.Label();
            this.labelIconWarning = new System.Windows.Forms.Label();
            this.labelIconError = new System.Windows.Forms.Label();
            this.mappingValidationTree = new PelvoLin.ProcessModeler.Addin.Util.BoolOptionTreeViewControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewInfo)).BeginInit();
            this.groupValidationIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // mappingValidationLabel
            // 
            resources.ApplyResources(this.mappingValidationLabel, "mappingValidationLabel");
            this.mappingValidationLabel.Name = "mappingValidationLabel";
            // 
            // validationComboBox
            // 
            this.validationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.validationComboBox, "validationComboBox");
            this.validationComboBox.Items.AddRange(new object[] {
            resources.GetString("validationComboBox.Items"),
            resources.GetString("validationComboBox.Items1"),
            resources.GetString("validationComboBox.Items2"),
            resources.GetString("validationComboBox.Items3")});
            this.validationComboBox.Name = "validationComboBox";
            this.toolTip.SetToolTip(this.validationComboBox, resources.GetString("validationComboBox.ToolTip"));
            // 
            // validationTabLabel
            // 
            resources.ApplyResources(this.validationTabLabel, "validationTabLabel");
            this.validationTabLabel.Name = "validationTabLabel";
            // 
            // validationCheckBox1
            // 
            resources.ApplyResources(this.validationCheckBox1, "validationCheckBox1");
            this.validationCheckBox1.Name = "validationCheckBox1";
            this.toolTip.SetToolTip(this.validationCheckBox1, resources.GetString("validationCheckBox1.ToolTip"));
            this.validationCheckBox1.CheckedChanged += new System.EventHandler(this.validationCheckBox1_CheckedChanged);
            // 
            // validationCheckBoxShowError
            // 
            resources.ApplyResources(this.validationCheckBoxShowError, "validationCheckBoxShowError");
            this.validationCheckBoxShowError.Name = "validationCheckBoxShowError";
            this.toolTip.SetToolTip(this.validationCheckBoxShowError, resources.GetString("validationCheckBoxShowError.ToolTip"));
            // 
            // validationCheckBoxShowWarning
            // 
            resources.ApplyResources(this.validationCheckBoxShowWarning, "validationCheckBoxShowWarning");
            this.validationCheckBoxShowWarning.Name = "validationCheckBoxShowWarning";
            this.toolTip.SetToolTip(this.validationCheckBoxShowWarning, resources.GetString("validationCheckBoxShowWarning.ToolTip"));
            // 
            // validationCheckBoxShowInfo
            // 
            resources.ApplyResources(this.validationCheckBoxShowInfo, "validationCheckBoxShowInfo");
            this.validationCheckBoxShowInfo.Name = "validationCheckBoxShowInfo";
            this.toolTip.SetToolTip(this.validationCheckBoxShowInfo, resources.GetString("validationCheckBoxShowInfo.ToolTip"));
            // 
            // pictureBoxPreviewError
            // 
            this.pictureBoxPreviewError.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBoxPreviewError, "pictureBoxPreviewError");
            this.pictureBoxPreviewError.Name = "pictureBoxPreviewError";
            this.pictureBoxPreviewError.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxPreviewError, resources.GetString("pictureBoxPreviewError.ToolTip"));
            // 
            // buttonBrowseError
            // 
            resources.ApplyResources(this.buttonBrowseError, "buttonBrowseError");
            this.buttonBrowseError.Name = "buttonBrowseError";
            this.toolTip.SetToolTip(this.buttonBrowseError, resources.GetString("buttonBrowseError.ToolTip"));
            this.buttonBrowseError.Click += new System.EventHandler(this.buttonBrowseError_Click);
            // 
            // textBoxFilenameError
            // 
            resources.ApplyResources(this.textBoxFilenameError, "textBoxFilenameError");
            this.textBoxFilenameError.Name = "textBoxFilenameError";
            this.textBoxFilenameError.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxFilenameError, resources.GetString("textBoxFilenameError.ToolTip"));
            // 
            // buttonBrowseWarning
            // 
            resources.ApplyResources(this.buttonBrowseWarning, "buttonBrowseWarning");
            this.buttonBrowseWarning.Name = "buttonBrowseWarning";
            this.toolTip.SetToolTip(this.buttonBrowseWarning, resources.GetString("buttonBrowseWarning.ToolTip"));
            this.buttonBrowseWarning.Click += new System.EventHandler(this.buttonBrowseWarning_Click);
            // 
            // pictureBoxPreviewWarning
            // 
            this.pictureBoxPreviewWarning.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBoxPreviewWarning, "pictureBoxPreviewWarning");
            this.pictureBoxPreviewWarning.Name = "pictureBoxPreviewWarning";
            this.pictureBoxPreviewWarning.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxPreviewWarning, resources.GetString("pictureBoxPreviewWarning.ToolTip"));
            // 
            // textBoxFilenameWarning
            // 
            resources.ApplyResources(this.textBoxFilenameWarning, "textBoxFilenameWarning");
            this.textBoxFilenameWarning.Name = "textBoxFilenameWarning";
            this.textBoxFilenameWarning.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxFilenameWarning, resources.GetString("textBoxFilenameWarning.ToolTip"));
            // 
            // buttonBrowseInfo
            // 
            resources.ApplyResources(this.buttonBrowseInfo, "buttonBrowseInfo");
            this.buttonBrowseInfo.Name = "buttonBrowseInfo";
            this.toolTip.SetToolTip(this.buttonBrowseInfo, resources.GetString("buttonBrowseInfo.ToolTip"));
            this.buttonBrowseInfo.Click += new System.EventHandler(this.buttonBrowseInfo_Click);
            // 
            // pictureBoxPreviewInfo
            // 
            this.pictureBoxPreviewInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pictureBoxPreviewInfo, "pictureBoxPreviewInfo");
            this.pictureBoxPreviewInfo.Name = "pictureBoxPreviewInfo";
            this.pictureBoxPreviewInfo.TabStop = false;
            this.toolTip.SetToolTip(this.pictureBoxPreviewInfo, resources.GetString("pictureBoxPreviewInfo.ToolTip"));
            // 
            // textBoxFilenameInfo
            // 
            resources.ApplyResources(this.textBoxFilenameInfo, "textBoxFilenameInfo");
            this.textBoxFilenameInfo.Name = "textBoxFilenameInfo";
            this.textBoxFilenameInfo.ReadOnly = true;
            this.toolTip.SetToolTip(this.textBoxFilenameInfo, resources.GetString("textBoxFilenameInfo.ToolTip"));
            // 
            // groupValidationIcon
            // 
            this.groupValidationIcon.Controls.Add(this.labelIconInfo);
            this.groupValidationIcon.Controls.Add(this.labelIconWarning);
            this.groupValidationIcon.Controls.Add(this.labelIconError);
            this.groupValidationIcon.Controls.Add(this.buttonBrowseInfo);
            this.groupValidationIcon.Controls.Add(this.pictureBoxPreviewInfo);
            this.groupValidationIcon.Controls.Add(this.textBoxFilenameInfo);
            this.groupValidationIcon.Controls.Add(this.buttonBrowseWarning);
            this.groupValidationIcon.Controls.Add(this.pictureBoxPreviewWarning);
            this.groupValidationIcon.Controls.Add(this.textBoxFilenameWarning);
            this.groupValidationIcon.Controls.Add(this.buttonBrowseError);
            this.groupValidationIcon.Controls.Add(this.pictureBoxPreviewError);
            this.groupValidationIcon.Controls.Add(this.textBoxFilenameError);
            resources.ApplyResources(this.groupValidationIcon, "groupValidationIcon");
            this.groupValidationIcon.Name = "groupValidationIcon";
            this.groupValidationIcon.TabStop = false;
            // 
            // labelIconInfo
            // 
            resources.ApplyResources(this.labelIconInfo, "labelIconInfo");
            this.labelIconInfo.Name = "labelIconInfo";
            // 
            // labelIconWarning
            // 
            resources.ApplyResources(this.labelIconWarning, "labelIconWarning");
            this.labelIconWarning.Name = "labelIconWarning";
            // 
            // labelIconError
            // 
            resources.ApplyResources(this.labelIconError, "labelIconError");
            this.labelIconError.Name = "labelIconError";
            // 
            // mappingValidationTree
            // 
            resources.ApplyResources(this.mappingValidationTree, "mappingValidationTree");
            this.mappingValidationTree.Name = "mappingValidationTree";
            // 
            // ValidationPrefControl
            // 
            this.Controls.Add(this.groupValidationIcon);
            this.Controls.Add(this.mappingValidationLabel);
            this.Controls.Add(this.mappingValidationTree);
            this.Controls.Add(this.validationComboBox);
            this.Controls.Add(this.validationTabLabel);
            this.Controls.Add(this.validationCheckBox1);
            this.Controls.Add(this.validationCheckBoxShowError);
            this.Controls.Add(this.validationCheckBoxShowWarning);
            this.Controls.Add(this.validationCheckBoxShowInfo);
            this.Name = "ValidationPrefControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreviewInfo)).EndInit();
            this.groupValidationIcon.ResumeLayout(false);
            this.groupValidationIcon.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region public methods
        /// <summary>
        /// Init Methode initialisiert die Validierungs-Einstellungen. Hierbei werden auch die verfügbaren
        /// Exporte pruefen und diese in der Validierungs-Combo-Boxaufgenommen.
        /// </summary>
        public void Init(VisioDocument visioDocument)
        {
            // BPEL
            if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.BPELExport))
            {
                // Each feature block adds its node only when the license allows that export, so
                // the tree shows only validations the user can use.
                Util.OptionItemNode bpelValidation = new Util.OptionItemNode(ValidationTypes.BPELValidation, GetFormResourceString(BPEL_VALIDATION_TEXT), GetFormResourceString(BPEL_VALIDATION_TOOLTIP), false);
                this.validationOptions.Add(bpelValidation);
            }

            // XPDL
            if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
            {
                Util.OptionItemNode xpdl10Validation = new Util.OptionItemNode(ValidationTypes.XPDL10Validation, GetFormResourceString(XPDL10_VALIDATION_TEXT), GetFormResourceString(XPDL10_VALIDATION_TOOLTIP), false);
                // The Carnot node is nested as a child of the XPDL 1.0 node, so it appears only
                // when both XPDL export and Carnot integration are licensed.
                if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.CarnotIntegration))
                {
                    // add this validation only if the Carnot integration is licensed also
                    xpdl10Validation.Nodes.Add(new Util.OptionItemNode(ValidationTypes.XPDLCarnotValidation, GetFormResourceString(CARNOT_VALIDATION_TEXT), GetFormResourceString(CARNOT_VALIDATION_TOOLTIP), false));
                }
                this.validationOptions.Add(xpdl10Validation);

                // XPDL 2.0 shares the XPDL export license check with 1.0, but it is a separate
                // top-level node.
                Util.OptionItemNode xpdl20Validation = new Util.OptionItemNode(ValidationTypes.XPDL20Validation, GetFormResourceString(XPDL20_VALIDATION_TEXT), GetFormResourceString(XPDL20_VALIDATION_TOOLTIP), false);
                this.validationOptions.Add(xpdl20Validation);
            }

            // XLANGS
            if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport))
            {
                Util.OptionItemNode xlangsValidation = new Util.OptionItemNode(ValidationTypes.XLANGSValidation, GetFormResourceString(XLANGS_VALIDATION_TEXT), GetFormResourceString(XLANGS_VALIDATION_TOOLTIP), false);
                this.validationOptions.Add(xlangsValidation);
            }

            // SIMULATION
            if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
            {
                Util.OptionItemNode simulationValidation = new Util.OptionItemNode(ValidationTypes.SimulationValidation, GetFormResourceString(SIMULATION_VALIDATION_TEXT), GetFormResourceString(SIMULATION_VALIDATION_TOOLTIP), false);
                this.validationOptions.Add(simulationValidation);
            }

            // Passes the collected provider on, which either fills the tree or hides the tree and
            // its label when nothing was added.
            AddValidationOptions(this.validationOptions);            
        }

        /// <summary>
        /// Mit der StorePreferences Methode werden die Validierungs-Einstellungen permanent gespeichert.
        /// </summary>
        /// <returns>True if set, false otherwise</returns>
        public bool StorePreferences()
        {
            // All three flags start false. An unselected combo box (index -1) hits the switch
            // default, which leaves them unchanged, so all three are stored as false.
            bool autoAttributeValidation = false;
            bool autoElementValidation = false;
            bool autoDiagramValidation = false;
            // Expands the single level index into three cumulative flags. For example, index 2
            // yields attribute true, element true, diagram false.
            ComboBoxIndexToValidationFlags(this.validationComboBox.SelectedIndex, ref autoAttributeValidation, ref autoElementValidation, ref autoDiagramValidation);

            Preferences.Instance.SetBool(Preferences.EntryId.AutoAttributeValidation, autoAttributeValidation);
            Preferences.Instance.SetBool(Preferences.EntryId.AutoElementValidation, autoElementValidation);
            Preferences.Instance.SetBool(Preferences.EntryId.AutoDiagramValidation, autoDiagramValidation);
            // Element marking is stored from validationCheckBox1, the same checkbox that enables
            // the icon group.
            Preferences.Instance.SetBool(Preferences.EntryId.MarkElements, this.validationCheckBox1.Checked);
            Preferences.Instance.SetBool(Preferences.EntryId.ShowInfos, this.validationCheckBoxShowInfo.Checked);
            Preferences.Instance.SetBool(Preferences.EntryId.ShowWarnings, this.validationCheckBoxShowWarning.Checked);
            Preferences.Instance.SetBool(Preferences.EntryId.ShowErrors, this.validationCheckBoxShowError.Checked);

            // Each format option is read from the provider by its id and stored under the matching
            // preference entry.
            Preferences.Instance.SetBool(Preferences.EntryId.BPELValidation, this.validationOptions.IsOptionChecked(ValidationTypes.BPELValidation));
            Preferences.Instance.SetBool(Preferences.EntryId.BPELOracleValidation, this.validationOptions.IsOptionChecked(this.BPELOracleValidation));
            Preferences.Instance.SetBool(Preferences.EntryId.XPDL10Validation, this.validationOptions.IsOptionChecked(ValidationTypes.XPDL10Validation));
            Preferences.Instance.SetBool(Preferences.EntryId.XPDLCarnotValidation, this.validationOptions.IsOptionChecked(ValidationTypes.XPDLCarnotValidation));
            Preferences.Instance.SetBool(Preferences.EntryId.XPDL20Validation, this.validationOptions.IsOptionChecked(ValidationTypes.XPDL20Validation));
            Preferences.Instance.SetBool(Preferences.EntryId.XLANGSValidation, this.validationOptions.IsOptionChecked(ValidationTypes.XLANGSValidation));
            Preferences.Instance.SetBool(Preferences.EntryId.SimulationValidation, this.validationOptions.IsOptionChecked(ValidationTypes.SimulationValidation));

            // Stores the text box content as shown, which may be the tokenized form produced by
            // GetFilePathToStoreInRegistry.
            Preferences.Instance.SetString(Preferences.EntryId.ValidationIconError, this.textBoxFilenameError.Text);
            Preferences.Instance.SetString(Preferences.EntryId.ValidationIconWarning, this.textBoxFilenameWarning.Text);
            Preferences.Instance.SetString(Preferences.EntryId.ValidationIconInfo, this.textBoxFilenameInfo.Text);

            // This page has no failing path, so it always reports success.
            return true;
        }        

        /// <summary>
        /// No cross-field check is needed for this page, so it always returns true.
        /// </summary>
        public bool ControlSettings()
        {
            return true;
        }

        /// <summary>
        /// Compares every control on the page with the stored preferences and records in
        /// validatorSettingChanged whether any of them differs.
        /// </summary>
        public void UpdateValidatorState()
        {
            // Without the Validator license, validatorSettingChanged keeps its previous value.
            if (PelvoLin.ProcessModeler.Core.License.LicenseManager.GetInstance().IsExecutable(Feature.Validator))
            {
                // The stored flags are first turned into a level index, so patterns with the same
                // highest level compare equal. For example, stored (false, true, false) gives 2,
                // which matches a combo index of 2, so it does not count as a change.
                this.validatorSettingChanged = AutoValidationFlagsToComboBoxIndex(
                        Preferences.Instance.GetBool(Preferences.EntryId.AutoAttributeValidation),
                        Preferences.Instance.GetBool(Preferences.EntryId.AutoElementValidation),
                        Preferences.Instance.GetBool(Preferences.EntryId.AutoDiagramValidation))
                    != this.validationComboBox.SelectedIndex
                    || Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos) != this.validationCheckBoxShowInfo.Checked
                    || Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings) != this.validationCheckBoxShowWarning.Checked
                    || Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors) != this.validationCheckBoxShowError.Checked
                    || Preferences.Instance.GetBool(Preferences.EntryId.MarkElements) != this.validationCheckBox1.Checked
                    || Preferences.Instance.GetString(Preferences.EntryId.ValidationIconError) != this.textBoxFilenameError.Text
                    || Preferences.Instance.GetString(Preferences.EntryId.ValidationIconWarning) != this.textBoxFilenameWarning.Text
                    || Preferences.Instance.GetString(Preferences.EntryId.ValidationIconInfo) != this.textBoxFilenameInfo.Text
                    || Preferences.Instance.GetBool(Preferences.EntryId.BPELValidation) != this.validationOptions.IsOptionChecked(ValidationTypes.BPELValidation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.BPELOracleValidation) != this.validationOptions.IsOptionChecked(this.BPELOracleValidation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.XPDL10Validation) != this.validationOptions.IsOptionChecked(ValidationTypes.XPDL10Validation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.XPDLCarnotValidation) != this.validationOptions.IsOptionChecked(ValidationTypes.XPDLCarnotValidation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.XPDL20Validation) != this.validationOptions.IsOptionChecked(ValidationTypes.XPDL20Validation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.XLANGSValidation) != this.validationOptions.IsOptionChecked(ValidationTypes.XLANGSValidation)
                    || Preferences.Instance.GetBool(Preferences.EntryId.SimulationValidation) != this.validationOptions.IsOptionChecked(ValidationTypes.SimulationValidation);
            }
        }

        /// <summary>
        /// Mit der LoadPreferences Methode werden die Einstellungsparameter fuer die
        /// Validierung geladen.
        /// </summary>
        public void LoadPreferences(bool loadDefault, bool resetAll)
        {
            // Reloads only when the page is visible or a full reset is requested. loadDefault is
            // passed to every getter so the defaults can be loaded instead of the saved values.
            if (resetAll || this.Visible)
            {
                // Example: stored (true, false, false) selects index 1, and stored (false, false,
                // true) selects index 3.
                this.validationComboBox.SelectedIndex = AutoValidationFlagsToComboBoxIndex(
                    Preferences.Instance.GetBool(Preferences.EntryId.AutoAttributeValidation, loadDefault),
                    Preferences.Instance.GetBool(Preferences.EntryId.AutoElementValidation, loadDefault),
                    Preferences.Instance.GetBool(Preferences.EntryId.AutoDiagramValidation, loadDefault));


                // Changing Checked raises CheckedChanged, which enables or disables the icon group
                // to match.
                this.validationCheckBox1.Checked = Preferences.Instance.GetBool(Preferences.EntryId.MarkElements, loadDefault);

                this.validationCheckBoxShowInfo.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos, loadDefault);
                this.validationCheckBoxShowWarning.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings, loadDefault);
                this.validationCheckBoxShowError.Checked = Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors, loadDefault);

                // The option tree is filled after Init has built its nodes, because the ids are
                // matched against the nodes that were added.
                this.validationOptions.CheckOption(ValidationTypes.BPELValidation, Preferences.Instance.GetBool(Preferences.EntryId.BPELValidation, loadDefault));
                this.validationOptions.CheckOption(this.BPELOracleValidation, Preferences.Instance.GetBool(Preferences.EntryId.BPELOracleValidation, loadDefault));
                this.validationOptions.CheckOption(ValidationTypes.XPDL10Validation, Preferences.Instance.GetBool(Preferences.EntryId.XPDL10Validation, loadDefault));
                this.validationOptions.CheckOption(ValidationTypes.XPDLCarnotValidation, Preferences.Instance.GetBool(Preferences.EntryId.XPDLCarnotValidation, loadDefault));
                this.validationOptions.CheckOption(ValidationTypes.XPDL20Validation, Preferences.Instance.GetBool(Preferences.EntryId.XPDL20Validation, loadDefault));
                this.validationOptions.CheckOption(ValidationTypes.XLANGSValidation, Preferences.Instance.GetBool(Preferences.EntryId.XLANGSValidation, loadDefault));
                this.validationOptions.CheckOption(ValidationTypes.SimulationValidation, Preferences.Instance.GetBool(Preferences.EntryId.SimulationValidation, loadDefault));

                // Each path is shown first and then previewed. A file that cannot be loaded shows
                // one error box per icon and leaves the path in place.
                this.textBoxFilenameError.Text = Preferences.Instance.GetString(Preferences.EntryId.ValidationIconError, loadDefault);
                UpdatePreview(pictureBoxPreviewError, this.textBoxFilenameError.Text);
                this.textBoxFilenameWarning.Text = Preferences.Instance.GetString(Preferences.EntryId.ValidationIconWarning, loadDefault);
                UpdatePreview(pictureBoxPreviewWarning, this.textBoxFilenameWarning.Text);
                this.textBoxFilenameInfo.Text = Preferences.Instance.GetString(Preferences.EntryId.ValidationIconInfo, loadDefault);
                UpdatePreview(pictureBoxPreviewInfo, this.textBoxFilenameInfo.Text);
            }
        }

        /// <summary>
        /// Mit dieser Methode werden die gesetzten Validierungsoptionen auf die
        /// Validierungskombobox mit den verfuegbaren Validierungstypen gemappt.
        /// </summary>
        /// <param name="comboBoxIndex">Index der Validierungkombobox</param>
        /// <param name="attributeValidation">Attribut wird validiert</param>
        /// <param name="elementValidation">Element wird validiert</param>
        /// <param name="diagramValidation">Diagramm wird validiert</param>
        private static void ComboBoxIndexToValidationFlags(int comboBoxIndex, ref bool attributeValidation, ref bool elementValidation, ref bool diagramValidation)
        {
            // Maps the four combo entries to cumulative levels. Any index outside 0..3 returns
            // without touching the ref arguments.
            switch (comboBoxIndex)
            {
                default:
                    return;
                // Index 0 turns all automatic validation off.
                case 0:
                    attributeValidation = false;
                    elementValidation = false;
                    diagramValidation = false;
                    return;
                // Index 1 validates attributes only.
                case 1:
                    attributeValidation = true;
                    elementValidation = false;
                    diagramValidation = false;
                    return;
                // Index 2 adds element validation to attribute validation.
                case 2:
                    attributeValidation = true;
                    elementValidation = true;
                    diagramValidation = false;
                    return;
                // Index 3 validates attributes, elements and the whole diagram.
                case 3:
                    attributeValidation = true;
                    elementValidation = true;
                    diagramValidation = true;
                    return;
            }
        }

        /// <summary>
        /// Mit dieser Methode werden die verfuegbaren Validierungstypen den Validierungsoptionen hinzugefuegt.
        /// </summary>
        private void AddValidationOptions(Util.OptionItemProvider validationOptions)
        {
            // Stores the provider in the field so later lookups by id use the same instance the
            // tree shows.
            this.validationOptions = validationOptions;
            // With at least one option the tree is filled. With none, the tree and its label are
            // hidden instead.
            if (this.validationOptions.Count > 0)
            {
                this.mappingValidationTree.AddOptions(this.validationOptions);
            }
            else
            {
                // hide 'Export Formats' stuff
                this.mappingValidationTree.Visible = false;
                this.mappingValidationLabel.Visible = false;
            }
        }

        /// <summary>
        /// Diese Methode mappt die gesetzen Validierungsoptionen auf den gesetzen Index im
        /// der Vaidierungskombobox.
        /// </summary>
        /// <param name="attributeValidation">Attribut wird validiert</param>
        /// <param name="elementValidation">Element wird validiert</param>
        /// <param name="diagramValidation">Diagram wird validiert</param>
        /// <returns>Index in der Validierungskombobox</returns>
        private static int AutoValidationFlagsToComboBoxIndex(bool attributeValidation, bool elementValidation, bool diagramValidation)
        {
            // The highest enabled level wins, and lower flags are not checked. For example, (true,
            // false, true) returns 3, which StorePreferences later writes back as all three true.
            if (diagramValidation)
            {
                return 3;
            }

            if (elementValidation)
            {
                return 2;
            }

            if (attributeValidation)
            {
                return 1;
            }

            // No flag set means no automatic validation, which is combo entry 0.
            return 0;
        }

        /// <summary>
        /// Also called from the constructor with null arguments to set the group's initial state,
        /// so it must not use sender or e.
        /// </summary>
        private void validationCheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.groupValidationIcon.Enabled = this.validationCheckBox1.Checked;
        }

        /// <summary>
        /// Each browse button reuses ChooseValidationIcon with its own text box and preview pair.
        /// </summary>
        private void buttonBrowseError_Click(object sender, EventArgs e)
        {
            ChooseValidationIcon(this.textBoxFilenameError, this.pictureBoxPreviewError);
        }

        private void buttonBrowseWarning_Click(object sender, EventArgs e)
        {
            ChooseValidationIcon(this.textBoxFilenameWarning, this.pictureBoxPreviewWarning);
        }

        private void buttonBrowseInfo_Click(object sender, EventArgs e)
        {
            ChooseValidationIcon(this.textBoxFilenameInfo, this.pictureBoxPreviewInfo);
        }

        /// <summary>
        /// Lets the user pick an image file. On OK, it writes the path into the text box and
        /// refreshes the preview, and on cancel it changes nothing.
        /// </summary>
        private void ChooseValidationIcon(TextBox textBox, PictureBox pictureBox)
        {
            // The filter pairs a localized description with a fixed list of image extensions.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            // Use a custom filter to restrict file types
            dialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.images") + "|*.bmp;*.png;*.gif;*.jpg;*.wmf;*.emf";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Give the global preferences a chance to replace the path by tokens
                string fileName = Preferences.Instance.GetFilePathToStoreInRegistry(dialog.FileName);
                // The text box holds the possibly tokenized path, which is what StorePreferences
                // saves and UpdateValidatorState compares.
                textBox.Text = fileName;
                // Passes the tokenized path, and UpdatePreview resolves it back through
                // GetFilePath before loading.
                UpdatePreview(pictureBox, fileName);
            }
        }

        /// <summary>
        /// Shows the image for a stored path, or clears the preview when the path is null or empty.
        /// </summary>
        private void UpdatePreview(PictureBox pictureBoxPreview, string filename)
        {
            try
            {
                // An empty path is valid and simply means no icon, so no file access happens.
                if (filename == null || filename == String.Empty)
                {
                    pictureBoxPreview.Image = null;
                }
                else
                {
                    // Give the global preferences a chance to replace the tokens in the filename
                    filename = Preferences.Instance.GetFilePath(filename);
                    // The path is resolved through GetFilePath before loading, so tokens saved in
                    // place of parts of the path are expanded first.
                    pictureBoxPreview.Image = System.Drawing.Image.FromFile(filename);
                }
            }
            catch (Exception e)
            {
                // Any load error is logged with its message and the full exception. The previous
                // image stays in the preview, because Image is not assigned when FromFile throws.
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
                // Uses the OrEmpty lookup, so a missing key gives an empty caption or text instead
                // of null.
                MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(ValidationPrefControl.KEYS_LOADINGIMAGE_ERROR),
                                this.formResourceManager.GetStringValueOrEmpty(ValidationPrefControl.KEYS_LOADINGIMAGE_ERROR_TITLE),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
