/*
 * Edits the element-numbering preferences in a WinForms panel. These cover which BPMN element
 * types get numbers, the counter type, format and order, the prefix, start number, style, color,
 * recursion and confirmation. Init fills the element list and the style combo only when the
 * ElementNumbering feature is licensed. LoadPreferences copies stored values or defaults from
 * Preferences into the controls, and StorePreferences writes them back, validates the start number
 * and, if anything changed, asks the document's numbering form to reload. The element list and
 * BPMNElementTypeSelector are linked only by item index 0 to 14, and choosing control-flow order
 * hides items 8 and up, which every method that indexes the list must respect.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Addin.ElementNumbering;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using ListViewItem = System.Windows.Forms.ListViewItem;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	public class ElementNumberingPrefControl : UserControl, IPreferencesControl, ILocalizableForm
    {
		/// <summary>
		/// Supplies the small icons for the element list; it is disposed together with the designer
		/// components in Dispose.
		/// </summary>
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		private System.ComponentModel.IContainer components;
		private ListView listViewElementTypes;
		private Panel panelColor;
		private Label labelColor;
		private TextBox textBoxStartingNumber;
		private Label label2;
		private CheckBox checkBoxManuallyConfirm;
		private GroupBox groupBoxOrder;
		private RadioButton radioButtonXBeforeY;
		private RadioButton radioButtonYBeforeX;
		private GroupBox groupBoxFormat;
		private RadioButton radioButtonFormatAlphabeticalLower;
		private RadioButton radioButtonFormatRomanLower;
		private RadioButton radioButtonFormatAlphabetical;
		private RadioButton radioButtonFormatNormal;
		private RadioButton radioButtonFormatRoman;
		private GroupBox groupBoxType;
		private RadioButton radioButtonFlat;
		private RadioButton radioButtonHierarchical;
		private TextBox textBoxPrefix;
		private Label label3;
		private CheckBox checkBoxRecursion;
		private Button buttonColor;
		private Label lblNumbering;
		/// <summary>
		/// Set only by Init(VisioDocument) and read only in StorePreferences, so that overload must
		/// run before settings are stored.
		/// </summary>
		private VisioDocument visioDocument;
		/// <summary>
		/// May be null if localization produced no manager; GetFormResourceString checks for that.
		/// </summary>
		private FormResourceManager formResourceManager;
		private ToolTip toolTip;
		private GroupBox groupBox1;
		private RadioButton radioButtonControlFlow;
		private Label labelElementsNotAvailable;
        /// <summary>
        /// Holds the list items removed while control-flow order is selected, in their original
        /// order, so UpdateNonFlowObjectElementTypes can append them back later; it is empty while
        /// all items are shown.
        /// </summary>
        private ArrayList nonFlowObjectElementTypes = new ArrayList();
        private ComboBox comboBoxStyle;
        private Label labelStyle;

		public ElementNumberingPrefControl()
		{
			InitializeComponent();
			// Localization runs after InitializeComponent because it needs the child controls to
			// exist already.
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
		}

		public string ResourceManagerBaseName 
		{
			get	{ return "PelvoLin.ProcessModeler.Addin.Preference.Resources.ElementNumberingPrefControl"; }
		}

        public System.ComponentModel.IContainer Components
        {
            get { return components; }
        }

		/// <summary>
		/// Returns an empty string when there is no resource manager, but may return null when the
		/// manager has no value for the key.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}

			return "";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The image list is disposed only on this path, so it is released only when disposing
			// explicitly and the component container exists.
			if (disposing && components != null) 
			{
				components.Dispose();
				elementImageList.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the child controls and takes their text and layout from the resources. It sets
		/// the defaults to control-flow order, normal format and flat type, and it wires the three
		/// handlers: control-flow CheckedChanged, color button Click and style
		/// SelectedIndexChanged.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementNumberingPrefControl));
            this.listViewElementTypes = new System.Windows.Forms.ListView();
            this.panelColor = new System.Windows.Forms.Panel();
            this.labelColor = new System.Windows.Forms.Label();
            this.textBoxStartingNumber = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxManuallyConfirm = new System.Windows.Forms.CheckBox();
            this.groupBoxOrder = new System.Windows.Forms.GroupBox();
            this.radioButtonControlFlow = new System.Windows.Forms.RadioButton();
            this.radioButtonXBeforeY = new System.Windows.Forms.RadioButton();
            this.radioButtonYBeforeX = new System.Windows.Forms.RadioButton();
            this.groupBoxFormat = new System.Windows.Forms.GroupBox();
            this.radioButtonFormatAlphabeticalLower = new System.Windows.Forms.RadioButton();
            this.radioButtonFormatRomanLower = new System.Windows.Forms.RadioButton();
            this.radioButtonFormatAlphabetical = new System.Windows.Forms.RadioButton();
            this.radioButtonFormatNormal = new System.Windows.Forms.RadioButton();
            this.radioButtonFormatRoman = new System.Windows.Forms.RadioButton();
            this.groupBoxType = new System.Windows.Forms.GroupBox();
            this.radioButtonFlat = new System.Windows.Forms.RadioButton();
            this.radioButtonHierarchical = new System.Windows.Forms.RadioButton();
            this.textBoxPrefix = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxRecursion = new System.Windows.Forms.CheckBox();
            this.buttonColor = new System.Windows.Forms.Button();
            this.lblNumbering = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.comboBoxStyle = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelElementsNotAvailable = new System.Windows.Forms.Label();
            this.labelStyle = new System.Windows.Forms.Label();
            this.groupBoxOrder.SuspendLayout();
            this.groupBoxFormat.SuspendLayout();
            this.groupBoxType.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewElementTypes
            // 
            resources.ApplyResources(this.listViewElementTypes, "listViewElementTypes");
            this.listViewElementTypes.CheckBoxes = true;
            this.listViewElementTypes.FullRowSelect = true;
            this.listViewElementTypes.MultiSelect = false;
            this.listViewElementTypes.Name = "listViewElementTypes";
            this.toolTip.SetToolTip(this.listViewElementTypes, resources.GetString("listViewElementTypes.ToolTip"));
            this.listViewElementTypes.UseCompatibleStateImageBehavior = false;
            this.listViewElementTypes.View = System.Windows.Forms.View.List;
            // 
            // panelColor
            // 
            this.panelColor.BackColor = System.Drawing.Color.White;
            this.panelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panelColor, "panelColor");
            this.panelColor.Name = "panelColor";
            this.toolTip.SetToolTip(this.panelColor, resources.GetString("panelColor.ToolTip"));
            // 
            // labelColor
            // 
            resources.ApplyResources(this.labelColor, "labelColor");
            this.labelColor.Name = "labelColor";
            // 
            // textBoxStartingNumber
            // 
            resources.ApplyResources(this.textBoxStartingNumber, "textBoxStartingNumber");
            this.textBoxStartingNumber.Name = "textBoxStartingNumber";
            this.toolTip.SetToolTip(this.textBoxStartingNumber, resources.GetString("textBoxStartingNumber.ToolTip"));
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxManuallyConfirm
            // 
            resources.ApplyResources(this.checkBoxManuallyConfirm, "checkBoxManuallyConfirm");
            this.checkBoxManuallyConfirm.Name = "checkBoxManuallyConfirm";
            this.toolTip.SetToolTip(this.checkBoxManuallyConfirm, resources.GetString("checkBoxManuallyConfirm.ToolTip"));
            // 
            // groupBoxOrder
            // 
            this.groupBoxOrder.Controls.Add(this.radioButtonControlFlow);
            this.groupBoxOrder.Controls.Add(this.radioButtonXBeforeY);
            this.groupBoxOrder.Controls.Add(this.radioButtonYBeforeX);
            resources.ApplyResources(this.groupBoxOrder, "groupBoxOrder");
            this.groupBoxOrder.Name = "groupBoxOrder";
            this.groupBoxOrder.TabStop = false;
            // 
            // radioButtonControlFlow
            // 
            this.radioButtonControlFlow.Checked = true;
            resources.ApplyResources(this.radioButtonControlFlow, "radioButtonControlFlow");
            this.radioButtonControlFlow.Name = "radioButtonControlFlow";
            this.radioButtonControlFlow.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonControlFlow, resources.GetString("radioButtonControlFlow.ToolTip"));
            this.radioButtonControlFlow.CheckedChanged += new System.EventHandler(this.radioButtonControlFlow_CheckedChanged);
            // 
            // radioButtonXBeforeY
            // 
            resources.ApplyResources(this.radioButtonXBeforeY, "radioButtonXBeforeY");
            this.radioButtonXBeforeY.Name = "radioButtonXBeforeY";
            this.toolTip.SetToolTip(this.radioButtonXBeforeY, resources.GetString("radioButtonXBeforeY.ToolTip"));
            // 
            // radioButtonYBeforeX
            // 
            resources.ApplyResources(this.radioButtonYBeforeX, "radioButtonYBeforeX");
            this.radioButtonYBeforeX.Name = "radioButtonYBeforeX";
            this.toolTip.SetToolTip(this.radioButtonYBeforeX, resources.GetString("radioButtonYBeforeX.ToolTip"));
            // 
            // groupBoxFormat
            // 
            this.groupBoxFormat.Controls.Add(this.radioButtonFormatAlphabeticalLower);
            this.groupBoxFormat.Controls.Add(this.radioButtonFormatRomanLower);
            this.groupBoxFormat.Controls.Add(this.radioButtonFormatAlphabetical);
            this.groupBoxFormat.Controls.Add(this.radioButtonFormatNormal);
            this.groupBoxFormat.Controls.Add(this.radioButtonFormatRoman);
            resources.ApplyResources(this.groupBoxFormat, "groupBoxFormat");
            this.groupBoxFormat.Name = "groupBoxFormat";
            this.groupBoxFormat.TabStop = false;
            // 
            // radioButtonFormatAlphabeticalLower
            // 
            resources.ApplyResources(this.radioButtonFormatAlphabeticalLower, "radioButtonFormatAlphabeticalLower");
            this.radioButtonFormatAlphabeticalLower.Name = "radioButtonFormatAlphabeticalLower";
            this.toolTip.SetToolTip(this.radioButtonFormatAlphabeticalLower, resources.GetString("radioButtonFormatAlphabeticalLower.ToolTip"));
            // 
            // radioButtonFormatRomanLower
            // 
            resources.ApplyResources(this.radioButtonFormatRomanLower, "radioButtonFormatRomanLower");
            this.radioButtonFormatRomanLower.Name = "radioButtonFormatRomanLower";
            this.toolTip.SetToolTip(this.radioButtonFormatRomanLower, resources.GetString("radioButtonFormatRomanLower.ToolTip"));
            // 
            // radioButtonFormatAlphabetical
            // 
            resources.ApplyResources(this.radioButtonFormatAlphabetical, "radioButtonFormatAlphabetical");
            this.radioButtonFormatAlphabetical.Name = "radioButtonFormatAlphabetical";
            this.toolTip.SetToolTip(this.radioButtonFormatAlphabetical, resources.GetString("radioButtonFormatAlphabetical.ToolTip"));
            // 
            // radioButtonFormatNormal
            // 
            this.radioButtonFormatNormal.Checked = true;
            resources.ApplyResources(this.radioButtonFormatNormal, "radioButtonFormatNormal");
            this.radioButtonFormatNormal.Name = "radioButtonFormatNormal";
            this.radioButtonFormatNormal.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonFormatNormal, resources.GetString("radioButtonFormatNormal.ToolTip"));
            // 
            // radioButtonFormatRoman
            // 
            resources.ApplyResources(this.radioButtonFormatRoman, "radioButtonFormatRoman");
            this.radioButtonFormatRoman.Name = "radioButtonFormatRoman";
            this.toolTip.SetToolTip(this.radioButtonFormatRoman, resources.GetString("radioButtonFormatRoman.ToolTip"));
            // 
            // groupBoxType
            // 
            this.groupBoxType.Controls.Add(this.radioButtonFlat);
            this.groupBoxType.Controls.Add(this.radioButtonHierarchical);
            resources.ApplyResources(this.groupBoxType, "groupBoxType");
            this.groupBoxType.Name = "groupBoxType";
            this.groupBoxType.TabStop = false;
            // 
            // radioButtonFlat
            // 
            this.radioButtonFlat.Checked = true;
            resources.ApplyResources(this.radioButtonFlat, "radioButtonFlat");
            this.radioButtonFlat.Name = "radioButtonFlat";
            this.radioButtonFlat.TabStop = true;
            this.toolTip.SetToolTip(this.radioButtonFlat, resources.GetString("radioButtonFlat.ToolTip"));
            // 
            // radioButtonHierarchical
            // 
            resources.ApplyResources(this.radioButtonHierarchical, "radioButtonHierarchical");
            this.radioButtonHierarchical.Name = "radioButtonHierarchical";
            this.toolTip.SetToolTip(this.radioButtonHierarchical, resources.GetString("radioButtonHierarchical.ToolTip"));
            // 
            // textBoxPrefix
            // 
            resources.ApplyResources(this.textBoxPrefix, "textBoxPrefix");
            this.textBoxPrefix.Name = "textBoxPrefix";
            this.toolTip.SetToolTip(this.textBoxPrefix, resources.GetString("textBoxPrefix.ToolTip"));
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxRecursion
            // 
            resources.ApplyResources(this.checkBoxRecursion, "checkBoxRecursion");
            this.checkBoxRecursion.Name = "checkBoxRecursion";
            this.toolTip.SetToolTip(this.checkBoxRecursion, resources.GetString("checkBoxRecursion.ToolTip"));
            // 
            // buttonColor
            // 
            resources.ApplyResources(this.buttonColor, "buttonColor");
            this.buttonColor.Name = "buttonColor";
            this.toolTip.SetToolTip(this.buttonColor, resources.GetString("buttonColor.ToolTip"));
            this.buttonColor.Click += new System.EventHandler(this.numberingButton1_Click);
            // 
            // lblNumbering
            // 
            resources.ApplyResources(this.lblNumbering, "lblNumbering");
            this.lblNumbering.Name = "lblNumbering";
            // 
            // comboBoxStyle
            // 
            this.comboBoxStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStyle.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStyle, "comboBoxStyle");
            this.comboBoxStyle.Name = "comboBoxStyle";
            this.toolTip.SetToolTip(this.comboBoxStyle, resources.GetString("comboBoxStyle.ToolTip"));
            this.comboBoxStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxStyle_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelElementsNotAvailable);
            this.groupBox1.Controls.Add(this.listViewElementTypes);
            this.groupBox1.Controls.Add(this.lblNumbering);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelElementsNotAvailable
            // 
            this.labelElementsNotAvailable.BackColor = System.Drawing.SystemColors.Window;
            this.labelElementsNotAvailable.ForeColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.labelElementsNotAvailable, "labelElementsNotAvailable");
            this.labelElementsNotAvailable.Name = "labelElementsNotAvailable";
            // 
            // labelStyle
            // 
            resources.ApplyResources(this.labelStyle, "labelStyle");
            this.labelStyle.Name = "labelStyle";
            // 
            // ElementNumberingPrefControl
            // 
            this.Controls.Add(this.comboBoxStyle);
            this.Controls.Add(this.labelStyle);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panelColor);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.textBoxStartingNumber);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBoxManuallyConfirm);
            this.Controls.Add(this.groupBoxOrder);
            this.Controls.Add(this.groupBoxFormat);
            this.Controls.Add(this.groupBoxType);
            this.Controls.Add(this.textBoxPrefix);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxRecursion);
            this.Controls.Add(this.buttonColor);
            this.Name = "ElementNumberingPrefControl";
            resources.ApplyResources(this, "$this");
            this.groupBoxOrder.ResumeLayout(false);
            this.groupBoxFormat.ResumeLayout(false);
            this.groupBoxType.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		/// <summary>
		/// Stores the document for the later reload in StorePreferences, then fills the list and
		/// style choices.
		/// </summary>
		public void Init(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			Init();
		}

		private void Init()
		{
            // When the feature is not licensed, both the list and the combo stay empty;
            // LoadPreferences and GetElementsToNumberForRegistry make the same license check
            // before indexing them.
            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                listViewElementTypes.SmallImageList = elementImageList.ImageList;
                // Clearing first makes repeated calls safe and always restores all 15 items, even
                // if items 8 and up were hidden by control-flow mode.
                listViewElementTypes.Items.Clear();
                // The order of these adds fixes the index mapping used everywhere else: 0 start
                // event, 1 intermediate, 2 end, 3 task, 4 collapsed and 5 expanded sub-process, 6
                // gateway, 7 sequence flow, then 8 to 14 for message flow, annotation,
                // association, data object, group, pool and lane.
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start"), elementImageList.StartEvent));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate"), elementImageList.IntermediateEvent));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end"), elementImageList.EndEvent));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task"), elementImageList.Task));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed"), elementImageList.SubProcessCollapsed));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded"), elementImageList.SubProcessExpanded));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway"), elementImageList.Gateway));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence"), elementImageList.SequenceFlow));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.connecting.message"), elementImageList.MessageFlow));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation"), elementImageList.TextAnnotation));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.association"), elementImageList.Association));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject"), elementImageList.DataObject));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.group"), elementImageList.Group));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool"), elementImageList.Pool));
                listViewElementTypes.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane"), elementImageList.Lane));

                // The combo order Notes, Brackets, Alternate, PM4 gives indices 0 to 3, which
                // LoadPreferences relies on when it restores the selection.
                comboBoxStyle.Items.Clear();
                comboBoxStyle.Items.Add(ElementNumberingHelper.GetLocalizedStringByStyle(ElementNumberingHelper.NumberingStyle.Notes));
                comboBoxStyle.Items.Add(ElementNumberingHelper.GetLocalizedStringByStyle(ElementNumberingHelper.NumberingStyle.Brackets));
                comboBoxStyle.Items.Add(ElementNumberingHelper.GetLocalizedStringByStyle(ElementNumberingHelper.NumberingStyle.Alternate));
                comboBoxStyle.Items.Add(ElementNumberingHelper.GetLocalizedStringByStyle(ElementNumberingHelper.NumberingStyle.PM4));
            }
        }

        /// <summary>
        /// Writes every setting to Preferences, then validates the start number. It returns false
        /// only when that text cannot be read as a number, and by then the other entries have
        /// already been written.
        /// </summary>
        public bool StorePreferences()
        {
            // Unlicensed: nothing is written, and the call still reports success.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                return true;
            }

            // Prepare toBeNumbered flags to be stored in the registry
            int elementsToNumberForRegistry = GetElementsToNumberForRegistry();

            // The previously stored values are kept so that changes can be detected after writing
            int oldElementTypes = Preferences.Instance.GetInt(Preferences.EntryId.NumberingElementTypes);
            Color oldColor = Preferences.Instance.GetColor(Preferences.EntryId.NumberingColor);
            bool oldRecursive = Preferences.Instance.GetBool(Preferences.EntryId.NumberingRecursive);
            bool oldConfirm = Preferences.Instance.GetBool(Preferences.EntryId.NumberingConfirm);
            string oldPrefix = Preferences.Instance.GetString(Preferences.EntryId.NumberingPrefix);
            int oldStartNumber = Preferences.Instance.GetInt(Preferences.EntryId.NumberingStartNumber);
            int oldFormat = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat);
            int oldType = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterType);
            int oldOrder = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterOrder);
            string oldStyle = Preferences.Instance.GetString(Preferences.EntryId.NumberingStyle);

            // Writes the flags packed from the currently checked list items.
            Preferences.Instance.SetInt(Preferences.EntryId.NumberingElementTypes, elementsToNumberForRegistry);

            // Set numbering color
            Preferences.Instance.SetColor(Preferences.EntryId.NumberingColor, panelColor.BackColor);

            // Set numbering recursion
            Preferences.Instance.SetBool(Preferences.EntryId.NumberingRecursive, checkBoxRecursion.Checked);

            // Set numbering confirm setting
            Preferences.Instance.SetBool(Preferences.EntryId.NumberingConfirm, checkBoxManuallyConfirm.Checked);

            // Set numbering prefix
            Preferences.Instance.SetString(Preferences.EntryId.NumberingPrefix, textBoxPrefix.Text);

            // Set numbering type
            if (radioButtonFlat.Checked)
            {
                // Counter type codes: 1 is flat, 2 is hierarchical.
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterType, 1);
            }
            else
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterType, 2);
            }

            // Set numbering format
            if (radioButtonFormatNormal.Checked)
            {
                // Counter format codes: 1 normal, 2 Roman, 3 lower-case Roman, 4 alphabetical, 5
                // lower-case alphabetical. Note that the upper-case alphabetical button maps to 4,
                // not 3, and if no format button is checked nothing is written.
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterFormat, 1);
            }
            else if (radioButtonFormatRoman.Checked)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterFormat, 2);
            }
            else if (radioButtonFormatAlphabetical.Checked)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterFormat, 4);
            }
            else if (radioButtonFormatRomanLower.Checked)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterFormat, 3);
            }
            else if (radioButtonFormatAlphabeticalLower.Checked)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterFormat, 5);
            }

            // Set numbering order
            if (radioButtonControlFlow.Checked)
            {
                // Counter order codes: 1 control flow, 3 X before Y, 2 otherwise, so Y before X
                // and the case of no checked button both store 2.
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterOrder, 1);
            }
            else if (radioButtonXBeforeY.Checked)
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterOrder, 3);
            }
            else
            {
                Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterOrder, 2);
            }

            // Set numbering style
            string numberingStyle = String.Empty;
            // The style is found by comparing the displayed text with the localized resource
            // strings, so it depends on GetLocalizedStringByStyle producing the same text. With no
            // selection, Convert.ToString of null gives an empty string.
            if (Convert.ToString(comboBoxStyle.SelectedItem) == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.notes"))
            {
                numberingStyle = ElementNumberingHelper.NumberingStyle.Notes.ToString();
            }
            else if (Convert.ToString(comboBoxStyle.SelectedItem) == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.brackets"))
            {
                numberingStyle = ElementNumberingHelper.NumberingStyle.Brackets.ToString();
            }
            else if (Convert.ToString(comboBoxStyle.SelectedItem) == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.alternate"))
            {
                numberingStyle = ElementNumberingHelper.NumberingStyle.Alternate.ToString();
            }
            else if (Convert.ToString(comboBoxStyle.SelectedItem) == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.pm4"))
            {
                numberingStyle = ElementNumberingHelper.NumberingStyle.PM4.ToString();
            }
            // If no style text matched, an empty style name is stored.
            Preferences.Instance.SetString(Preferences.EntryId.NumberingStyle, numberingStyle);

            // Stays 1 unless the text box parses as a decimal integer.
            int startingNumber = 1;
            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                bool convertException = false;

                try
                {
                    // Convert.ToInt32 throws for text that is not a decimal integer or is beyond
                    // the int range, for example "XII" or "abc", which sends control to the catch
                    // block.
                    startingNumber = Convert.ToInt32(textBoxStartingNumber.Text);

                    // Values below 1 are raised to 1: "0" and "-5" both become 1.
                    if (startingNumber < 1)
                    {
                        startingNumber = 1;
                    }

                    // Writes the normalized value back, because the start number is stored later
                    // from the text box, not from this variable.
                    textBoxStartingNumber.Text = startingNumber + "";
                }
                catch (Exception x)
                {
                    PMLogger.Instance.ErrorLog(this.GetType(), x.Message);
                    PMLogger.Instance.DebugLog(x);
                    convertException = true;

                    // A letter or Roman start value is accepted for the matching formats: the
                    // converter's decimal result replaces the text, so the later Convert.ToInt32
                    // succeeds.
                    if (radioButtonFormatAlphabetical.Checked || radioButtonFormatAlphabeticalLower.Checked)
                    {
                        int dec = NumberConverter.ConvertFromAlphabeticalToDecimal(textBoxStartingNumber.Text);
                        // Only a positive result counts as a valid conversion; zero or less keeps
                        // the error flag set.
                        if (dec > 0)
                        {
                            textBoxStartingNumber.Text = dec + "";
                            convertException = false;
                        }
                    }
                    else if (radioButtonFormatRoman.Checked || radioButtonFormatRomanLower.Checked)
                    {
                        int dec = NumberConverter.ConvertFromRomanToDecimal(textBoxStartingNumber.Text);
                        if (dec > 0)
                        {
                            textBoxStartingNumber.Text = dec + "";
                            convertException = false;
                        }
                    }
                }

                // On failure the text box gets focus with its text selected so the user can
                // correct it, and false tells the caller that storing did not complete.
                if (convertException)
                {
                    textBoxStartingNumber.Focus();
                    textBoxStartingNumber.SelectAll();
                    MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.error.notanumber"),
                                    CoreResourceHelper.Instance.GetStringValue("pm.elementnumbering.error.notanumber.title"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return false;
                }
            }

            // Set numbering start number
            Preferences.Instance.SetInt(Preferences.EntryId.NumberingStartNumber, Convert.ToInt32(textBoxStartingNumber.Text));

            // Stays false when unlicensed, so no reload is triggered.
            bool modifiedSettings = false;

            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                // Recomputes the same type and format codes that were just written, so they can be
                // compared with the values read before writing.
                int numberingTypeInOptions;
                if (radioButtonFlat.Checked)
                {
                    numberingTypeInOptions = 1;
                }
                else
                {
                    numberingTypeInOptions = 2;
                }

                int numberingFormatInOptions = 0;
                if (radioButtonFormatNormal.Checked)
                {
                    numberingFormatInOptions = 1;
                }
                else if (radioButtonFormatRoman.Checked)
                {
                    numberingFormatInOptions = 2;
                }
                else if (radioButtonFormatAlphabetical.Checked)
                {
                    numberingFormatInOptions = 4;
                }
                else if (radioButtonFormatRomanLower.Checked)
                {
                    numberingFormatInOptions = 3;
                }
                else if (radioButtonFormatAlphabeticalLower.Checked)
                {
                    numberingFormatInOptions = 5;
                }

                int numberingOrderInOptions;
                if (radioButtonXBeforeY.Checked)
                {
                    numberingOrderInOptions = 3;
                }
                else
                {
                    numberingOrderInOptions = 2;
                }

                // Any single difference from the values read before writing marks the settings as
                // modified. The element flags are packed a second time from the list, giving the
                // same result as the stored value.
                modifiedSettings = ((oldElementTypes != GetElementsToNumberForRegistry()) ||
                                    (oldColor != panelColor.BackColor) ||
                                    (oldRecursive != checkBoxRecursion.Checked) ||
                                    (oldConfirm != checkBoxManuallyConfirm.Checked) ||
                                    (oldPrefix != textBoxPrefix.Text) ||
                                    (oldStartNumber != startingNumber) ||
                                    (oldFormat != numberingFormatInOptions) ||
                                    (oldType != numberingTypeInOptions) ||
                                    (oldOrder != numberingOrderInOptions) ||
                                    (oldStyle != numberingStyle));
            }

            // Only reinit the number matrix if necessary
            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                // Needs visioDocument from Init(VisioDocument); when the document has no numbering
                // form open, nothing is reloaded.
                if (modifiedSettings && (visioDocument.ElementNumberingHelper.ElementNumberingForm != null))
                {
                    visioDocument.ElementNumberingHelper.ElementNumberingForm.LoadFromOptions();
                }
            }

            return true;
        }

        /// <summary>
        /// Always passes; the only validation, of the start number, happens in StorePreferences.
        /// </summary>
        public bool ControlSettings()
        {
            return true;
        }

        /// <summary>
        /// Copies stored values, or defaults when loadDefault is true, into the controls. While the
        /// control is hidden it does nothing unless resetAll is set.
        /// </summary>
        public void LoadPreferences(bool loadDefault, bool resetAll)
        {
            if (resetAll || this.Visible)
            {
                if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
                {
                    // Init rebuilds all 15 items, so indices 0 to 14 are valid for the assignments
                    // below.
                    Init();

                    int elementNumberingTypeMask = Preferences.Instance.GetInt(Preferences.EntryId.NumberingElementTypes, loadDefault);
                    // The selector unpacks the stored integer into one flag per element type.
                    BPMNElementTypeSelector elementSelector = new BPMNElementTypeSelector(elementNumberingTypeMask);

                    // Check states are set before the order radio buttons, because checking
                    // control flow raises CheckedChanged, which removes items 8 and up.
                    listViewElementTypes.Items[ 0].Checked = elementSelector.StartEvent;
                    listViewElementTypes.Items[ 1].Checked = elementSelector.IntermediateEvent;
                    listViewElementTypes.Items[ 2].Checked = elementSelector.EndEvent;
                    listViewElementTypes.Items[ 3].Checked = elementSelector.Task;
                    listViewElementTypes.Items[ 4].Checked = elementSelector.SubProcessCollapsed;
                    listViewElementTypes.Items[ 5].Checked = elementSelector.SubProcessExpanded;
                    listViewElementTypes.Items[ 6].Checked = elementSelector.Gateway;
                    listViewElementTypes.Items[ 7].Checked = elementSelector.SequenceFlow;
                    listViewElementTypes.Items[ 8].Checked = elementSelector.MessageFlow;
                    listViewElementTypes.Items[ 9].Checked = elementSelector.TextAnnotation;
                    listViewElementTypes.Items[10].Checked = elementSelector.Association;
                    listViewElementTypes.Items[11].Checked = elementSelector.DataObject;
                    listViewElementTypes.Items[12].Checked = elementSelector.Group;
                    listViewElementTypes.Items[13].Checked = elementSelector.Pool;
                    listViewElementTypes.Items[14].Checked = elementSelector.Lane;

                    panelColor.BackColor = Preferences.Instance.GetColor(Preferences.EntryId.NumberingColor, loadDefault);
                    checkBoxRecursion.Checked = Preferences.Instance.GetBool(Preferences.EntryId.NumberingRecursive, loadDefault);
                    checkBoxManuallyConfirm.Checked = Preferences.Instance.GetBool(Preferences.EntryId.NumberingConfirm, loadDefault);
                    textBoxPrefix.Text = Preferences.Instance.GetString(Preferences.EntryId.NumberingPrefix, loadDefault);

                    int startNumber = Preferences.Instance.GetInt(Preferences.EntryId.NumberingStartNumber, loadDefault);
                    // Stored values below 1 are shown as 1, the same rule that StorePreferences
                    // applies.
                    if (startNumber < 1) startNumber = 1;
                    textBoxStartingNumber.Text = "" + startNumber;

                    // Each button is set by comparing against its code; a stored value matching no
                    // code leaves every button in that group unchecked.
                    radioButtonFlat.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterType, loadDefault) == 1;
                    radioButtonHierarchical.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterType, loadDefault) == 2;

                    radioButtonControlFlow.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterOrder, loadDefault) == 1;
                    radioButtonXBeforeY.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterOrder, loadDefault) == 3;
                    radioButtonYBeforeX.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterOrder, loadDefault) == 2;

                    radioButtonFormatNormal.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat, loadDefault) == 1;
                    radioButtonFormatRoman.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat, loadDefault) == 2;
                    radioButtonFormatAlphabetical.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat, loadDefault) == 4;
                    radioButtonFormatRomanLower.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat, loadDefault) == 3;
                    radioButtonFormatAlphabeticalLower.Checked = Preferences.Instance.GetInt(Preferences.EntryId.NumberingCounterFormat, loadDefault) == 5;

                    // Called explicitly because CheckedChanged fires only when the value changes.
                    // If control flow was already checked, Init restored all 15 items and nothing
                    // else would hide items 8 and up again.
                    UpdateNonFlowObjectElementTypes();

                    string tmp_numberingStyle = Preferences.Instance.GetString(Preferences.EntryId.NumberingStyle, loadDefault);

                    // Indices follow the order Init added the styles in; an unknown style name
                    // leaves the combo with no selection, since Init cleared its items.
                    if (tmp_numberingStyle == ElementNumberingHelper.NumberingStyle.Notes.ToString())
                    {
                        comboBoxStyle.SelectedIndex = 0;
                    }
                    else if (tmp_numberingStyle == ElementNumberingHelper.NumberingStyle.Brackets.ToString())
                    {
                        comboBoxStyle.SelectedIndex = 1;
                    }
                    else if (tmp_numberingStyle == ElementNumberingHelper.NumberingStyle.Alternate.ToString())
                    {
                        comboBoxStyle.SelectedIndex = 2;
                    }
                    else if (tmp_numberingStyle == ElementNumberingHelper.NumberingStyle.PM4.ToString())
                    {
                        comboBoxStyle.SelectedIndex = 3;
                    }
                }
            }
        }

        #region Methods
        #region Button-Methods

        private void numberingButton1_Click(object sender, EventArgs e)
        {
            // Opens the color picker for the panel that previews the numbering color.
            ChangeColor(panelColor);
        }
        /// <summary>
        /// Changes the background color of chosen panel
        /// </summary>
        /// <param name="panel">Respective panel, whose color is to change</param>
        private void ChangeColor(Panel panel)
        {
            // Shows a color dialog seeded with the panel's color and copies the chosen color back
            // into the panel.
            ColorDialog dlg_Color = new ColorDialog();

            // The custom color slot always holds panelColor's color in Win32 form, whichever panel
            // is passed in.
            dlg_Color.CustomColors = new int[] { ColorTranslator.ToWin32(panelColor.BackColor) };

            dlg_Color.Color = panel.BackColor;
            dlg_Color.ShowDialog();
            // When the dialog is cancelled its Color keeps the value set above, so the panel color
            // stays the same.
            panel.BackColor = dlg_Color.Color;
        }
        #endregion

        #region XMLMethodes
        /// <summary>
        /// Collects the boolean values of all BPMN Elements.
        /// </summary>
        /// <returns>The boolean values as integer flags</returns>
        private int GetElementsToNumberForRegistry()
        {
            // Starts from an unconfigured selector; when unlicensed, the result is whatever that
            // selector encodes.
            BPMNElementTypeSelector elementTypeSelector = new BPMNElementTypeSelector();

            if (LicenseManager.GetInstance().IsExecutable(Feature.ElementNumbering))
            {
                elementTypeSelector.StartEvent = listViewElementTypes.Items[0].Checked;
                elementTypeSelector.IntermediateEvent = listViewElementTypes.Items[1].Checked;
                elementTypeSelector.EndEvent = listViewElementTypes.Items[2].Checked;
                elementTypeSelector.Task = listViewElementTypes.Items[3].Checked;
                elementTypeSelector.SubProcessCollapsed = listViewElementTypes.Items[4].Checked;
                elementTypeSelector.SubProcessExpanded = listViewElementTypes.Items[5].Checked;
                elementTypeSelector.Gateway = listViewElementTypes.Items[6].Checked;

                elementTypeSelector.SequenceFlow = listViewElementTypes.Items[7].Checked;

                // Next values are only available in non-flow-object numbering mode
                if (!radioButtonControlFlow.Checked)
                {
                    // Items 8 to 14 are read only while visible; in control-flow mode the list has
                    // just 8 items, so these indices would be out of range, and the flags keep the
                    // selector's defaults.
                    elementTypeSelector.MessageFlow = listViewElementTypes.Items[8].Checked;
                    elementTypeSelector.TextAnnotation = listViewElementTypes.Items[9].Checked;
                    elementTypeSelector.Association = listViewElementTypes.Items[10].Checked;
                    elementTypeSelector.DataObject = listViewElementTypes.Items[11].Checked;
                    elementTypeSelector.Group = listViewElementTypes.Items[12].Checked;
                    elementTypeSelector.Pool = listViewElementTypes.Items[13].Checked;
                    elementTypeSelector.Lane = listViewElementTypes.Items[14].Checked;
                }
            }

            // Packs the element flags into the single integer kept in Preferences.
            return elementTypeSelector.WriteToInt();
        }
        #endregion
        #endregion

        /// <summary>
        /// Hides or restores list items 8 and up to match the control-flow button. The item-count
        /// checks make repeated calls harmless: items are hidden only when more than 8 are shown
        /// and restored only when 8 or fewer remain.
        /// </summary>
        private void UpdateNonFlowObjectElementTypes()
        {
            // Example: with 15 items and control flow checked, items 8 to 14 (seven items) move
            // into nonFlowObjectElementTypes, leaving 8 items and showing the "not available"
            // label.
            if (radioButtonControlFlow.Checked &&
                listViewElementTypes.Items.Count > 8)
            {
                // Button for Control Flow Numbering was checked and the elements are not already hidden: hide
                nonFlowObjectElementTypes = new ArrayList();
                // Items are copied first and removed in a second pass, because removing by index
                // inside this loop would shift the later items.
                for (int i = 8; i < listViewElementTypes.Items.Count; i++)
                {
                    nonFlowObjectElementTypes.Add(listViewElementTypes.Items[i]);
                }

                foreach (ListViewItem nfoElementType in nonFlowObjectElementTypes)
                {
                    listViewElementTypes.Items.Remove(nfoElementType);
                }

                labelElementsNotAvailable.Visible = true;
            }
            else if (!radioButtonControlFlow.Checked &&
                listViewElementTypes.Items.Count <= 8)
            {
                // The other button was checked and the elements are hidden: show
                foreach (ListViewItem nfoElementType in nonFlowObjectElementTypes)
                {
                    // Appending them in the saved order puts them back at indices 8 to 14, because
                    // exactly 8 items remain at this point.
                    listViewElementTypes.Items.Add(nfoElementType);
                }

                nonFlowObjectElementTypes = new ArrayList();
                labelElementsNotAvailable.Visible = false;
            }
        }

        private void radioButtonControlFlow_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the list in step whenever the control-flow option is checked or unchecked.
            UpdateNonFlowObjectElementTypes();
        }

        private void comboBoxStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The color label, preview panel and button are shown only when the PM4 style is
            // selected.
            labelColor.Visible = comboBoxStyle.SelectedItem.ToString() == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.pm4");
            panelColor.Visible = comboBoxStyle.SelectedItem.ToString() == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.pm4");
            buttonColor.Visible = comboBoxStyle.SelectedItem.ToString() == CoreResourceHelper.Instance.GetStringValue("pm.numbering.style.pm4");
        }
	}
}
