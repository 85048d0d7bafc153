/*
 * Modal dialog for editing one attribute of a diagram object. It covers the attribute's text
 * (plain, RTF, or a related Word, Excel or PowerPoint document), a numeric value with format,
 * formula and KPI settings, a description, and an ordered list of hyperlinks. A caller constructs
 * it with a VisioDocument, calls one SetData overload, shows it, and after OK reads AttributeText,
 * AttributeDescription, HyperLinks, UDA or SDA; SetData removes the tab pages that do not fit the
 * attribute type or licence. Numeric edits go to the attribute object produced by Clone in
 * SetData, and the formula editor keeps attributeRefs mapping brace-delimited variable names to
 * attribute reference strings. Office close events and a PowerPoint connection-point sink turn a
 * document opened from this dialog into a RelatedDocumentDO backed by a temporary file, while a
 * timer reapplies control visibility after those callbacks set a flag.
 */
#region using
using System;
using Office = Microsoft.Office.Core;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Text;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.OfficeInterface.Util;
using PelvoLin.ProcessModeler.Addin.Preference;
using System.Threading;
using System.Globalization;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using Word = Interop.Word;
using Excel = Interop.Excel;
using PowerPoint = Interop.PowerPoint;
#endregion

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    /// <summary>
    /// EditTextForm.cs - EditTextForm
    /// The edit dialog for editing / showing attribute texts
    /// </summary>
	public partial class EditTextForm : System.Windows.Forms.Form, ILocalizableForm
	{
		#region member variablemembernames

        /// <summary>
        /// Resource keys resolved through formResourceManager; a key ending in _TITLE supplies the
        /// caption for the message box whose text comes from the matching key without that suffix.
        /// </summary>
        public const string ERROR_HYPERLINK_INVALID = "error.hyperlink.invalid";
        public const string ERROR_HYPERLINK_INVALID_TITLE = "error.hyperlink.invalid.title";
        public const string ERROR_HYPERLINK_NOTDEFINED = "error.hyperlink.notdefined";
        public const string ERROR_HYPERLINK_NOTDEFINED_TITLE = "error.hyperlink.notdefined.title";
        public const string QUESTION_OFFICE_SAVE = "question.office.save";
        public const string QUESTION_OFFICE_SAVE_TITLE = "question.office.save.title";
        public const string ERROR_RTF_LOADFILE = "error.rtf.loadfile";
        public const string ERROR_RTF_LOADFILE_TITLE = "error.rtf.loadfile.title";
        public const string ERROR_MAXRTFSIZE = "error.maxrtfsize";
        public const string ERROR_MAXRTFSIZE_TITLE = "error.maxrtfsize.title";
        public const string QUESTION_LOOSEOFDATA = "question.looseofdata";
        public const string QUESTION_LOOSEOFDATA_TITLE = "question.looseofdata.title";
        public const string WARNING_REPOSITORY_BPD_READONLY = "warning.repository.bpd.readonly";
        public const string WARNING_REPOSITORY_BPD_READONLY_TITLE = "warning.repository.bpd.readonly.title";
        public const string QUESTION_REPOSITORY_CHECKEDOUT_NOT = "question.repository.checkedout.not";
        public const string QUESTION_REPOSITORY_CHECKEDOUT_NOT_TITLE = "question.repository.checkedout.not.title";
        public const string QUESTION_RESET = "question.reset";
        public const string QUESTION_RESET_TITLE = "question.reset.title";
        public const string ERROR_VALUE_VALIDATION_TITLE = "error.value.validation.title";
        public const string ERROR_VALUE_VALIDATION_UNBOUNDVARS = "error.value.validation.unboundvars";
        /// <summary>
        /// The four FORMATTYPE keys fill comboBoxFormatType in the order None, Currency, Percent,
        /// Duration, and comboBoxFormatType_SelectedIndexChanged and UpdateVisibilityOfControls map
        /// the selected text back to a format type by comparing localized strings, so each key must
        /// resolve to a different text.
        /// </summary>
        public const string FORMATTYPE_NONE = "value.formattype.none";
        public const string FORMATTYPE_CURRENCY = "value.formattype.currency";
        public const string FORMATTYPE_PERCENT = "value.formattype.percent";
        public const string FORMATTYPE_DURATION = "value.formattype.duration";
        /// <summary>
        /// The VALUE_CALCULATED texts are templates: CalcValueUpdateUDAInfo fills {0}, {1} and {2}
        /// with element name, element id and page name, or with attribute name and formatted value,
        /// or with the id or name of a reference that no longer resolves.
        /// </summary>
        public const string VALUE_CALCULATED_ELEMENT = "value.calculated.element";
        public const string VALUE_CALCULATED_ELEMENT_NOTFOUND = "value.calculated.element.notfound";
        public const string VALUE_CALCULATED_ATTRIBUTE = "value.calculated.attribute";
        public const string VALUE_CALCULATED_ATTRIBUTE_NOTFOUND = "value.calculated.attribute.notfound";
        public const string VALUE_CALCULATED_CONTEXT_INSERTORASSIGNVALUE = "value.calculated.context.insertorassignvalue";
        public const string VALUE_CALCULATED_CONTEXT_COPYFORMULA = "value.calculated.context.copyformula";
        public const string VALUE_CALCULATED_CONTEXT_PASTEFORMULA = "value.calculated.context.pasteformula";
        /// <summary>
        /// Text and tooltip pairs that textBoxCalculatedValue_SelectionChanged swaps onto
        /// buttonInsertOrAssignValue depending on whether the caret sits in no variable, an unbound
        /// variable or a bound one.
        /// </summary>
        public const string VALUE_BUTTON_INSERTVALUE_TEXT = "value.button.insertvalue.text";
        public const string VALUE_BUTTON_INSERTVALUE_TOOLTIP = "value.button.insertvalue.tooltip";
        public const string VALUE_BUTTON_ASSIGNVALUE_TEXT = "value.button.assignvalue.text";
        public const string VALUE_BUTTON_ASSIGNVALUE_TOOLTIP = "value.button.assignvalue.tooltip";
        public const string VALUE_BUTTON_REASSIGNVALUE_TEXT = "value.button.reassignvalue.text";
        public const string VALUE_BUTTON_REASSIGNVALUE_TOOLTIP = "value.button.reassignvalue.tooltip";

        /// <summary>
        /// Document the dialog edits against; it supplies ReferencedRTFHelper for stored RTF,
        /// ElementModel for resolving formula references, and the target for saving or loading
        /// related documents.
        /// </summary>
        private VisioDocument visioDocument;

		/// <summary>
		/// Set once in the constructor; GetFormResourceString falls back to an empty string while
		/// it is still null.
		/// </summary>
		private FormResourceManager formResourceManager;

		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageDoc;
        private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabPage tabPageDesc;
		private System.Windows.Forms.TabPage tabPageHyperlinks;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxHyperlink;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Label labelDesc;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.ListBox listBoxHyperlinks;
        ///<summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox textBoxAttrDesc;

		private System.Windows.Forms.TextBox textBoxHyperlinkDesc;
		private System.Windows.Forms.Button buttonUp;
		private System.Windows.Forms.Button buttonDown;
		private System.Windows.Forms.ImageList buttonImageList;
		private System.Windows.Forms.Button buttonImport;
		private Button buttonEdit;
    
    /// <summary>
    /// Path of a temporary file owned by the dialog; SetTempFile deletes the previous file before
    /// storing a new path, and closing the form passes null so the last one is deleted.
    /// </summary>
    private String tempfile;

    #region Event Handling

    /// <summary>
    /// Provides the notification mechanism for the external web browser control events. To use
    /// this object initialize it using the Advise method.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_oConnectionPoint;
    /// <summary>
    /// Receives back a cookie representing the advisement when the event sinker connects to the
    /// connection point.
    /// </summary>
    private Int32 m_Cookie;
    /// <summary>
    /// The single instance of a PowerPoint Application.
    /// </summary>
    private PowerPoint.Application powerPointApplication;
    /// <summary>
    /// The single instance of a PowerPoint Presentation.
    /// </summary>
    private PowerPoint.Presentation powerPointPresentation = null;

    /// <summary>
    /// Word and Excel objects tracked while a related document is being edited outside the dialog;
    /// the close handlers act only on the tracked document or workbook, clear these fields in their
    /// finally blocks, and CreateNewPowerPointPresentation refuses to start while any of them is
    /// set.
    /// </summary>
    private Word.Application wordApplication;
    private Word.Document wordDocument;
    private Excel.Application excelApplication;
    private Excel.Workbook excelWorkbook;


    #endregion

    private TabControl tabControlDoc;
    private TabPage tabPagePlainText;
    private TabPage tabPageRTF;
    private TabPage tabPageRelatedDoc;
    private TextBox textBox;
    /// <summary>
    /// Sub-tab of tabControlDoc that was current before the latest switch; UpdateTabsAndButtons
    /// compares it with the new selection to decide whether to warn about losing content and where
    /// to go back on No.
    /// </summary>
    private TabPage lastSelectedDocTab = null;
    /// <summary>
    /// Key of the RTF stored through ReferencedRTFHelper for this attribute, empty when there is
    /// none; it is set when referenced RTF is loaded, passed to SetRTFString so the same entry is
    /// rewritten, and removed when the user saves as plain text or a related document.
    /// </summary>
    private String referencedRTFGuid = String.Empty;
    private Label labelChooseFormat;
    private Button buttonReset;
    /// <summary>
    /// Counter appended to generated hyperlink captions; it starts at 1, increases on every
    /// generated caption and is never reset, so removing a link does not free its number.
    /// </summary>
    private int tempCount = 1;
    private TabPage tabPageValue;
    private Button buttonInsertOrAssignValue;
    private TextBox textBoxSimpleValue;
    private GroupBox groupBoxCalculatedValue;
    private Button buttonValidateCalculatedValue;
    private GroupBox groupBoxSimpleValue;
    private CheckBox checkBoxKPI;
    private ComboBox comboBoxFormatType;
    private Label labelFormatType;

    /// <summary>
    /// Text to edit on entry and the resulting stored value after OK; in the generic SetData a null
    /// value means there is no document tab at all.
    /// </summary>
    private String attributeText = null;
    private String attributeDesc = null;
    /// <summary>
    /// hyperlinks and hyperlinkCaptions are parallel lists: index i in one always belongs to index
    /// i in the other, and listBoxHyperlinks shows the captions in the same order, so every add,
    /// remove or move must change both lists together.
    /// </summary>
    private ArrayList hyperlinks = null;
    private ArrayList hyperlinkCaptions = null;
    /// <summary>
    /// At most one of uda and sda is set, by the matching SetData overload; the generic overload
    /// sets neither, and many handlers branch on which one is non-null.
    /// </summary>
    private UserDefinedAttribute uda = null;
    private SystemDefinedAttribute sda = null;
    private RichTextBox textBoxCalculatedValue;
    private CheckBox checkBoxValueCalculated;
    private Label labelValueSimple;
    private Label labelCalculatedValueInfo;
    private Label labelDecimalDigits;
    private NumericUpDown numericUpDownDecimalDigits;
    private Label labelCriticalValue;
    private TextBox textBoxCriticalValue;
    private ContextMenu calcValueContextMenu;
    private MenuItem menuItemInsertOrAssignValue;
    private MenuItem menuItemCopyFormula;
    /// <summary>
    /// Bindings for the formula editor: each key is a braced variable exactly as it appears in
    /// textBoxCalculatedValue, each value is the attribute reference string it stands for;
    /// CalcValueGetAttributeFormula appends the value to the key when building the formula.
    /// </summary>
    private Hashtable attributeRefs = new Hashtable();
    private RelDocNewControl relDocNewControl;
    private RelDocEditControl relDocEditControl;
    private MenuItem menuItemPasteFormula;
    private System.Windows.Forms.Timer timerUpdateVisibilityOfControls;
    private Button buttonRelate;
    /// <summary>
    /// Set by UpdateVisibilityOfButtons(true) and cleared by UpdateVisibilityOfControls, so code
    /// that re-enables buttons, such as the Office close handlers, leaves the visibility refresh to
    /// the next timer tick on the form's message loop.
    /// </summary>
    private bool updateVisibilityOfControls = false;
    /// <summary>
    /// Object owning the attribute; passed to ReferencedRTFHelper when referenced RTF is read,
    /// written or removed.
    /// </summary>
    private BPMNObject currentlySelectedObject;
    private CheckBox checkBoxStandardDeviation;
    private NumericUpDown numericUpDownStandardDeviation;
    private Label labelPercent;
    private Label labelDeviationInfo;
    private Util.RichTextBoxExtended richTextBoxExtended1;

		#endregion //member variablemembernames

		
		#region construction and destruction

        /// <summary>
        /// The order matters: InitializeComponent creates the controls, localization must then
        /// create formResourceManager before the combo box is filled with localized format names,
        /// and the timer is started last and stopped again in Dispose.
        /// </summary>
        public EditTextForm(VisioDocument visioDocument)
			: base()
		{
		    this.visioDocument = visioDocument;
            InitializeComponent();
            IconHelper.Instance.HandleEditionSensitivity(this);			

            this.formResourceManager =
				FormHelper.Instance.LocalizeResources(
					this,
					Assembly.GetExecutingAssembly());

            // Setting SelectedIndex to 0 raises SelectedIndexChanged, but
            // comboBoxFormatType_SelectedIndexChanged returns at once because no attribute has
            // been set yet; UpdateVisibilityOfControls relies on SelectedItem never being null
            // from here on.
            comboBoxFormatType.Items.Clear();
            comboBoxFormatType.Items.Add(formResourceManager.GetStringValueOrNull(FORMATTYPE_NONE));
            comboBoxFormatType.Items.Add(formResourceManager.GetStringValueOrNull(FORMATTYPE_CURRENCY));
            comboBoxFormatType.Items.Add(formResourceManager.GetStringValueOrNull(FORMATTYPE_PERCENT));
            comboBoxFormatType.Items.Add(formResourceManager.GetStringValueOrNull(FORMATTYPE_DURATION));
            comboBoxFormatType.SelectedIndex = 0;

            // The menu starts empty; calcValueContextMenu_Popup fills it every time it opens.
            calcValueContextMenu = new ContextMenu();
            textBoxCalculatedValue.ContextMenu = calcValueContextMenu;
            calcValueContextMenu.Popup += new System.EventHandler(this.calcValueContextMenu_Popup);				

            // From now on each tick applies a pending visibility refresh flagged through
            // updateVisibilityOfControls.
            timerUpdateVisibilityOfControls.Start();
			}

		#endregion //construction and destruction
		
		
		#region implementation of ILocalizableForm

		/// <summary>
		/// Base name of this form's resource set, reported through ILocalizableForm.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.AttributeExplorer.Resources.EditTextForm"; 
			}
		}

		#endregion	

        #region public methods

        /// <summary>
        /// Exposes the designer container that owns the tooltip, image list and timer.
        /// </summary>
        public IContainer Components
        {
            get
            {
                return this.components;
            }
        }

        /// <summary>
        /// Valid after OK: for RTF it is the value returned by SetRTFString, for a related document
        /// the value returned by SaveRelatedDocument, for plain text the text box content; it is an
        /// empty string when the RTF was emptied.
        /// </summary>
        public string AttributeText
        {
            get
            {
                return this.attributeText;
            }
        }

        /// <summary>
        /// The edited description after OK, or null if SetData was given none, in which case the
        /// description tab was removed.
        /// </summary>
        public string AttributeDescription
        {
            get
            {
                return this.attributeDesc;
            }
        }

        /// <summary>
        /// Hyperlink objects built by SetData from the URI and description of each input link and
        /// edited in place by the dialog; buttonOK_Click refuses to finish while any of them has an
        /// empty URI.
        /// </summary>
        public ArrayList HyperLinks
        {
            get
            {
                return this.hyperlinks;
            }
        }

        /// <summary>
        /// The object SetData obtained from uda.Clone(), with value, type and format edits applied;
        /// the argument reference passed to SetData is not assigned to by the dialog.
        /// </summary>
        public UserDefinedAttribute UDA
        {
            get
            {
                return this.uda;
            }
        }

        public SystemDefinedAttribute SDA
        {
            get
            {
                return this.sda;
            }
        }

        /// <summary>
        /// Same as the three-argument overload with the hyperlink tab not preselected.
        /// </summary>
        public void SetData(BPMNObject obj, UserDefinedAttribute uda)
        {
            SetData(obj, uda, false);
        }

        /// <summary>
        /// Chooses tabs from the attribute type: "String" keeps the document tab and loads the
        /// text, "Integer" and "Float" keep the value tab and copy format, formula, deviation and
        /// KPI data into the controls, any other type leaves only description and hyperlinks.
        /// Hyperlinks are rebuilt as new objects, and UpdateTabsAndButtons runs last so buttons
        /// match the chosen tabs.
        /// </summary>
        public void SetData(BPMNObject obj, UserDefinedAttribute uda, bool showHyperlinks)
        {
            currentlySelectedObject = obj;

            // Edits go to this copy; the branches below read format data from the uda argument and
            // write through the handlers to the copy.
            this.uda = uda.Clone();

            this.attributeDesc = (uda.Description == null) ? "" : uda.Description;

            // The "form.text" resource is a title template whose {0} is replaced by the attribute
            // name.
            this.Text = GetFormResourceString("form.text");
            this.Text = this.Text.Replace("{0}", uda.Name);

            if (uda.Type == "String")
            {
                // PrepareAttributeText classifies this string as inline RTF, related document,
                // referenced RTF or plain text.
                this.attributeText = ((UserDefinedAttribute) (uda)).ToString();
                
                tabControl.TabPages.Remove(tabPageValue);

                PrepareAttributeText();
            }
            else if ((uda.Type == "Integer") || (uda.Type == "Float"))
            {
                tabControl.TabPages.Remove(tabPageDoc);

                // Without a format nothing is copied into the controls and a NONE format is
                // attached to the copy, so the numeric handlers, which all require Format to be
                // set, can work on it.
                if (uda.Format != null)
                {
                    textBoxSimpleValue.Text = ((UserDefinedAttribute)uda).ToString();
                    textBoxSimpleValue.Focus();
                    
                    if (uda.Format.Type == AttributeFormat.FormatType.CURRENCY)
                    {
                        comboBoxFormatType.SelectedItem = formResourceManager.GetStringValueOrNull(FORMATTYPE_CURRENCY);                        
                    }
                    else if (uda.Format.Type == AttributeFormat.FormatType.DURATION)
                    {
                        comboBoxFormatType.SelectedItem = formResourceManager.GetStringValueOrNull(FORMATTYPE_DURATION);
                    }
                    else if (uda.Format.Type == AttributeFormat.FormatType.PERCENT)
                    {
                        comboBoxFormatType.SelectedItem = formResourceManager.GetStringValueOrNull(FORMATTYPE_PERCENT);
                    }

                    if (uda.Format.Formula != null)
                    {
                        checkBoxValueCalculated.Checked = true;
                        // Init turns the stored formula into display text and replaces
                        // attributeRefs with a fresh binding table; the KeyUp call with null
                        // arguments then colours variables because any formula containing braces,
                        // such as "{A.x}+2" with 2 braces, differs from the initial brace count of
                        // 0.
                        textBoxCalculatedValue.Text = AttributeFormula.Init(uda.Format.Formula.ToString(), out attributeRefs);

                        textBoxCalculatedValue_KeyUp(null, null);
                    }

                    // Assigning Value can raise numericUpDownDecimalDigits_ValueChanged, which
                    // switches the copy to Integer for 0 places and Float otherwise.
                    numericUpDownDecimalDigits.Value = uda.Format.DecimalPlaces;
                    checkBoxStandardDeviation.Checked = uda.Format.StandardDeviationInPercent > 0;
                    // Called explicitly because assigning Checked raises CheckedChanged only when
                    // the value actually changes, and the numeric box and deviation label must
                    // match in both cases.
                    checkBoxStandardDeviation_CheckedChanged(null, null);
                    if (uda.Format.StandardDeviationInPercent > 0)
                    {
                        // The format stores the deviation as a fraction and the control shows
                        // percent: 0.05 becomes 5.00.
                        numericUpDownStandardDeviation.Value = Convert.ToDecimal(uda.Format.StandardDeviationInPercent * 100);
                    }

                    checkBoxKPI.Checked = uda.Format.IsKPI;
                    textBoxCriticalValue.Text = uda.Format.CriticalValueAsString;
                }
                else
                {
                    this.uda.Format = new AttributeFormat(uda, AttributeFormat.FormatType.NONE);
                }

                // Without the KPIEditor licence the formula, deviation and KPI controls are hidden
                // and unchecked; unchecking a calculated value runs checkBoxValue_CheckedChanged,
                // which evaluates the formula once and then drops it from the format.
                if (!LicenseManager.GetInstance().IsExecutable(Feature.KPIEditor))
                {
                    checkBoxValueCalculated.Checked = false;
                    checkBoxValueCalculated.Visible = false;
                    groupBoxCalculatedValue.Visible = false;

                    checkBoxStandardDeviation.Checked = false;
                    checkBoxStandardDeviation.Visible = false;
                    numericUpDownStandardDeviation.Visible = false;
                    labelPercent.Visible = false;

                    checkBoxKPI.Checked = false;
                    checkBoxKPI.Visible = false;
                    labelCriticalValue.Visible = false;
                    textBoxCriticalValue.Visible = false;
                }
            }
            else
            {
                tabControl.TabPages.Remove(tabPageValue);
                tabControl.TabPages.Remove(tabPageDoc);
            }

            this.textBoxAttrDesc.Text = this.attributeDesc;

            // Fresh lists so edits and reordering in the dialog work on the dialog's own Hyperlink
            // objects and captions.
            this.hyperlinks = new ArrayList();
            this.hyperlinkCaptions = new ArrayList();
            foreach (Hyperlink h in uda.GetHyperlinksCollection())
            {
                hyperlinks.Add(new Hyperlink(h.URI, h.Description));                
                hyperlinkCaptions.Add(h.ToString());
            }
            // Passing false keeps an attribute without links empty instead of adding a blank
            // entry.
            InitializeHyperlinks(false);
            if (showHyperlinks)
            {
                tabControl.SelectedTab = tabPageHyperlinks;
            }

            // Sets AcceptButton and control visibility for the tabs that survived the removals
            // above.
            UpdateTabsAndButtons();
        }

        /// <summary>
        /// For a system attribute only two shapes are handled: "String" shows just the plain-text
        /// editor, "Float" shows just the value tab, and only when the KPIEditor licence allows it.
        /// The description is forced to an empty string, and the format type and KPI flag are shown
        /// but their controls are disabled.
        /// </summary>
        public void SetData(BPMNObject obj, SystemDefinedAttribute sda)
        {
            currentlySelectedObject = obj;

            this.sda = sda.Clone();

            this.attributeDesc = string.Empty;

            this.Text = GetFormResourceString("form.text");
            this.Text = this.Text.Replace("{0}", sda.LocalizedName);

            if (sda.ValType == "String")
            {
                // Reads from the clone, unlike the user-attribute overload which reads from its
                // argument.
                this.attributeText = ((SystemDefinedAttribute)(this.sda)).ToString();

                tabControl.TabPages.Remove(tabPageValue);
                tabControl.TabPages.Remove(tabPageDesc);
                tabControl.TabPages.Remove(tabPageHyperlinks);
                tabControlDoc.TabPages.Remove(tabPageRTF);
                tabControlDoc.TabPages.Remove(tabPageRelatedDoc);
                this.tabControlDoc.SelectedTab = this.tabPagePlainText;

                PrepareAttributeText();
            }
            else if (sda.ValType == "Float")
            {
                tabControl.TabPages.Remove(tabPageDoc);
                tabControl.TabPages.Remove(tabPageDesc);
                tabControl.TabPages.Remove(tabPageHyperlinks);

                if (!LicenseManager.GetInstance().IsExecutable(Feature.KPIEditor))
                {
                    tabControl.TabPages.Remove(tabPageValue);
                }

                if (sda.Format != null)
                {
                    this.textBoxSimpleValue.Text = ((SystemDefinedAttribute)this.sda).ToString();
                    this.textBoxSimpleValue.Focus();

                    if (this.sda.Format.Type == AttributeFormat.FormatType.CURRENCY)
                    {
                        this.comboBoxFormatType.SelectedItem = this.formResourceManager.GetStringValueOrNull(FORMATTYPE_CURRENCY);                        
                    }
                    else if (this.sda.Format.Type == AttributeFormat.FormatType.DURATION)
                    {
                        this.comboBoxFormatType.SelectedItem = this.formResourceManager.GetStringValueOrNull(FORMATTYPE_DURATION);                        
                    }
                    // Disabled so the user cannot change the type;
                    // comboBoxFormatType_SelectedIndexChanged also returns early when uda is null.
                    this.comboBoxFormatType.Enabled = false;

                    if (this.sda.Format.Formula != null)
                    {
                        this.checkBoxValueCalculated.Checked = true;
                        this.textBoxCalculatedValue.Text = AttributeFormula.Init(this.sda.Format.Formula.ToString(), out attributeRefs);

                        textBoxCalculatedValue_KeyUp(null, null);
                    }

                    this.numericUpDownDecimalDigits.Value = this.sda.Format.DecimalPlaces;
                    this.checkBoxStandardDeviation.Checked = this.sda.Format.StandardDeviationInPercent > 0;
                    checkBoxStandardDeviation_CheckedChanged(null, null);
                    if (this.sda.Format.StandardDeviationInPercent > 0)
                    {
                        this.numericUpDownStandardDeviation.Value =
                            Convert.ToDecimal(this.sda.Format.StandardDeviationInPercent * 100);
                    }
                    
                    this.checkBoxKPI.Checked = this.sda.Format.IsKPI;
                    // Only disabled: the KPI flag is still written back from the checkbox in
                    // buttonOK_Click.
                    checkBoxKPI.Enabled = false;
                    this.textBoxCriticalValue.Text = this.sda.Format.CriticalValueAsString;
                }
            }

            UpdateTabsAndButtons();
        }

        /// <summary>
        /// Overload for attributes without an attribute object: each part is optional, and a null
        /// argument removes its tab (attributeText for the document tab, attributeDesc for
        /// description, hyperlinks for the link list). allowRTForRelatedDoc false limits the
        /// document tab to plain text, and the value tab is removed for "String" or when the
        /// KPIEditor licence is missing.
        /// </summary>
        public void SetData(BPMNObject obj, string attributeName, string attributeText, string attributeDesc, ICollection hyperlinks, bool showHyperlinks, bool allowRTForRelatedDoc, string attributeType)
        {
            currentlySelectedObject = obj;
            this.attributeText = attributeText;
            this.attributeDesc = attributeDesc;

            if (attributeName != null)
            {
                this.Text = GetFormResourceString("form.text");
                this.Text = this.Text.Replace("{0}", attributeName);
            }
            if(attributeType == "String")
            {
                tabControl.TabPages.Remove(tabPageValue);
            }
            else if(!LicenseManager.GetInstance().IsExecutable(Feature.KPIEditor))
            {
                tabControl.TabPages.Remove(tabPageValue);
            }

            if (attributeText == null)
            {
                tabControl.TabPages.Remove(tabPageDoc);
            }
            else if(!allowRTForRelatedDoc)
            {
                tabControlDoc.TabPages.Remove(tabPageRTF);
                tabControlDoc.TabPages.Remove(tabPageRelatedDoc);
                // With only plain text allowed the text goes straight into the box without RTF or
                // related-document detection.
                this.tabControlDoc.SelectedTab = this.tabPagePlainText;
                textBox.Text = this.attributeText;
            }
            else
            {                
                // Without the RelatedDocuments licence that sub-tab is removed before detection,
                // so PrepareAttributeText may still try to select it but nothing is loaded.
                if (!LicenseManager.GetInstance().IsExecutable(Feature.RelatedDocuments))
                {
                    tabControlDoc.TabPages.Remove(tabPageRelatedDoc);
                }
                
                PrepareAttributeText();
            }

            if (attributeDesc == null)
            {
                tabControl.TabPages.Remove(tabPageDesc);
            }
            else
            {
                this.textBoxAttrDesc.Text = this.attributeDesc;
            }

            if (hyperlinks == null)
            {
                tabControl.TabPages.Remove(tabPageHyperlinks);
            }
            else
            {
                this.hyperlinks = new ArrayList();
                this.hyperlinkCaptions = new ArrayList();
                foreach (Hyperlink h in hyperlinks)
                {
                    this.hyperlinks.Add(new Hyperlink(h.URI,h.Description));
                    this.hyperlinkCaptions.Add(h.ToString());
                }
                // Both branches fill the list the same way; showHyperlinks only decides which tab
                // is in front.
                if (showHyperlinks)
                {
                    this.tabControl.SelectedTab = this.tabPageHyperlinks;
                    this.InitializeHyperlinks(false);
                }
                else
                {
                    this.InitializeHyperlinks(false);
                }
            }

            UpdateTabsAndButtons();
        }

        /// <summary>
        /// Decides how attributeText is stored and loads it into the matching sub-tab. The checks
        /// run in a fixed order: inline RTF, related-document reference, referenced RTF held by
        /// ReferencedRTFHelper, then plain text. Each loaded form also puts its plain text into
        /// textBox so the plain-text tab shows the same content, and a failed RTF load falls back
        /// to showing the raw string on the plain-text tab.
        /// </summary>
        private void PrepareAttributeText()
        {
            // rtf format?
            if (BPMNObject.IsRTFValue(attributeText))
            {
                this.tabControlDoc.SelectedTab = this.tabPageRTF;
                try
                {
                    // open filehandling stream to send text to the stream
                    // and then to the rich text box
                    MemoryStream inputStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(this.attributeText));
                    this.richTextBoxExtended1.LoadFromFile(inputStream,RichTextBoxStreamType.RichText);                
                    this.textBox.Text = richTextBoxExtended1.TEXT;
                    inputStream.Close();
                }
                catch
                {
                    this.textBox.Text = this.attributeText;
                    this.tabControlDoc.SelectedTab = this.tabPagePlainText;
                }
            }
            else if (BPMNObject.IsRelatedDocument(attributeText))
            {
                this.tabControlDoc.SelectedTab = this.tabPageRelatedDoc;
                if (LicenseManager.GetInstance().IsExecutable(Feature.RelatedDocuments))
                {
                    // The GUID taken from the attribute value identifies the stored document that
                    // the edit control copies into a temporary file; without the licence the tab
                    // is selected but stays empty.
                    this.relDocEditControl.LoadRelatedDocumentToTemporaryFile(visioDocument,RelatedDocumentHelper.GetGUIDFromAttributeValue(this.attributeText));
                }
            }
            else if (this.visioDocument.ReferencedRTFHelper.IsReferencedRTF(this.attributeText))
            {
                this.tabControlDoc.SelectedTab = this.tabPageRTF;
                try
                {
                    // open filehandling stream to send text to the stream
                    // and then to the rich text box
                    String refedRTF = this.visioDocument.ReferencedRTFHelper.GetRTFString(currentlySelectedObject,this.attributeText);
                    // A null result means the reference cannot be resolved: the user is told, the
                    // plain text is emptied, the RTF tab stays selected, and referencedRTFGuid is
                    // left empty.
                    if (refedRTF == null && visioDocument.ReferencedRTFHelper.IsReferencedRTF(attributeText))
                    {
                        MessageBox.Show(
                            ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.referenced.rtf.reference.error.text"),
                            ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.referenced.rtf.error.caption.text"));
                            textBox.Text = String.Empty;
                            tabControlDoc.SelectedTab = tabPageRTF;
                        return;
                    }

                    MemoryStream inputStream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(refedRTF));
                    this.richTextBoxExtended1.LoadFromFile(inputStream,RichTextBoxStreamType.RichText);                
                    this.textBox.Text = richTextBoxExtended1.TEXT;
                    inputStream.Close();
                    // Remembered so OK rewrites this same entry, or removes it when the user
                    // switches to plain text or a related document.
                    this.referencedRTFGuid = this.visioDocument.ReferencedRTFHelper.GetGUIDFromAttributeValue(this.attributeText);
                }
                catch (Exception e)
                {
                    PMLogger.Instance.Log(e);
                    this.textBox.Text = this.attributeText;
                    this.tabControlDoc.SelectedTab = this.tabPagePlainText;
                }
            }
            else
            {
                this.tabControlDoc.SelectedTab = this.tabPagePlainText;
                this.textBox.Text = this.attributeText;
                // Copies the plain text into the rich text box so switching to the RTF tab starts
                // with the same words.
                richTextBoxExtended1.TEXT = this.textBox.Text;
            }
        }

        /// <summary>
        /// Convenience overload that never adds a blank link.
        /// </summary>
        private void InitializeHyperlinks()
        {
            InitializeHyperlinks(false);
        }

        /// <summary>
        /// Rebuilds listBoxHyperlinks from hyperlinkCaptions and sets the editing controls to
        /// match. Null lists, as left by a reset, are recreated empty; with createEmptyHyperlink
        /// and no links one blank link with a generated caption is added. With links present the
        /// last one ends up selected, which loads it into the text boxes, so callers that need
        /// another selection set SelectedIndex again afterwards.
        /// </summary>
        private void InitializeHyperlinks(bool createEmptyHyperlink)
        {
            // delete listBoxHyperlinks
            this.listBoxHyperlinks.Items.Clear();

            if (hyperlinks == null)
            {
                hyperlinks = new ArrayList();
            }

            if (hyperlinkCaptions == null)
            {
                hyperlinkCaptions = new ArrayList();
            }

            // create empty link ?
            if (hyperlinks.Count == 0)
            {
                if (createEmptyHyperlink)
                {
                    Hyperlink h = new Hyperlink();
                    hyperlinks.Add(h);

                    hyperlinkCaptions.Add(this.GetNextHyperlinkCaption());
                }
            }

            // insert all into the listBoxHyperLinks
            foreach (string hyperlinkCaption in hyperlinkCaptions)
            {
                listBoxHyperlinks.Items.Add(hyperlinkCaption);
            }

            // disable  or enable textBoxHyperlink, textBoxHyperlinkDesc, buttonBrowse, and buttonRemove

            if (hyperlinks.Count == 0)
            {
                textBoxHyperlinkDesc.Text = "";
                textBoxHyperlinkDesc.Enabled = false;
                textBoxHyperlink.Text = "";
                textBoxHyperlink.Enabled = false;
                buttonBrowse.Enabled = false;
                buttonRemove.Enabled = false;
                // Called with the selection already cleared, so up and down both end disabled.
                UpdateUpAndDownButtons();
            }
            else
            {
                textBoxHyperlinkDesc.Enabled = true;
                textBoxHyperlink.Enabled = true;
                buttonBrowse.Enabled = true;
                buttonRemove.Enabled = true;
                // Runs before the selection moves to the last item;
                // listBoxHyperlinks_SelectedIndexChanged updates the buttons again for that item.
                this.UpdateUpAndDownButtons();
                // set selection to last item
                listBoxHyperlinks.SelectedIndex = listBoxHyperlinks.Items.Count - 1;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The timer is stopped first so no tick reaches UpdateVisibilityOfControls while controls
        /// are being torn down.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            this.timerUpdateVisibilityOfControls.Stop();
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region form member initialization

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTextForm));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonRelate = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageDoc = new System.Windows.Forms.TabPage();
            this.labelChooseFormat = new System.Windows.Forms.Label();
            this.tabControlDoc = new System.Windows.Forms.TabControl();
            this.tabPagePlainText = new System.Windows.Forms.TabPage();
            this.textBox = new System.Windows.Forms.TextBox();
            this.tabPageRTF = new System.Windows.Forms.TabPage();
            this.richTextBoxExtended1 = new PelvoLin.ProcessModeler.Addin.Util.RichTextBoxExtended();
            this.tabPageRelatedDoc = new System.Windows.Forms.TabPage();
            this.relDocNewControl = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.RelDocNewControl();
            this.relDocEditControl = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.RelDocEditControl();
            this.tabPageValue = new System.Windows.Forms.TabPage();
            this.checkBoxValueCalculated = new System.Windows.Forms.CheckBox();
            this.labelCriticalValue = new System.Windows.Forms.Label();
            this.textBoxCriticalValue = new System.Windows.Forms.TextBox();
            this.checkBoxKPI = new System.Windows.Forms.CheckBox();
            this.groupBoxSimpleValue = new System.Windows.Forms.GroupBox();
            this.labelDeviationInfo = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.numericUpDownStandardDeviation = new System.Windows.Forms.NumericUpDown();
            this.checkBoxStandardDeviation = new System.Windows.Forms.CheckBox();
            this.labelDecimalDigits = new System.Windows.Forms.Label();
            this.numericUpDownDecimalDigits = new System.Windows.Forms.NumericUpDown();
            this.labelValueSimple = new System.Windows.Forms.Label();
            this.labelFormatType = new System.Windows.Forms.Label();
            this.comboBoxFormatType = new System.Windows.Forms.ComboBox();
            this.textBoxSimpleValue = new System.Windows.Forms.TextBox();
            this.groupBoxCalculatedValue = new System.Windows.Forms.GroupBox();
            this.labelCalculatedValueInfo = new System.Windows.Forms.Label();
            this.textBoxCalculatedValue = new System.Windows.Forms.RichTextBox();
            this.buttonValidateCalculatedValue = new System.Windows.Forms.Button();
            this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
            this.buttonInsertOrAssignValue = new System.Windows.Forms.Button();
            this.tabPageDesc = new System.Windows.Forms.TabPage();
            this.textBoxAttrDesc = new System.Windows.Forms.TextBox();
            this.tabPageHyperlinks = new System.Windows.Forms.TabPage();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxHyperlinkDesc = new System.Windows.Forms.TextBox();
            this.textBoxHyperlink = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelDesc = new System.Windows.Forms.Label();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.listBoxHyperlinks = new System.Windows.Forms.ListBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timerUpdateVisibilityOfControls = new System.Windows.Forms.Timer(this.components);
            this.panelButtons.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageDoc.SuspendLayout();
            this.tabControlDoc.SuspendLayout();
            this.tabPagePlainText.SuspendLayout();
            this.tabPageRTF.SuspendLayout();
            this.tabPageRelatedDoc.SuspendLayout();
            this.tabPageValue.SuspendLayout();
            this.groupBoxSimpleValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStandardDeviation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalDigits)).BeginInit();
            this.groupBoxCalculatedValue.SuspendLayout();
            this.tabPageDesc.SuspendLayout();
            this.tabPageHyperlinks.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonRelate);
            this.panelButtons.Controls.Add(this.buttonReset);
            this.panelButtons.Controls.Add(this.buttonEdit);
            this.panelButtons.Controls.Add(this.buttonImport);
            this.panelButtons.Controls.Add(this.buttonHelp);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // buttonRelate
            // 
            resources.ApplyResources(this.buttonRelate, "buttonRelate");
            this.buttonRelate.Name = "buttonRelate";
            this.toolTip.SetToolTip(this.buttonRelate, resources.GetString("buttonRelate.ToolTip"));
            this.buttonRelate.Click += new System.EventHandler(this.buttonRelate_Click);
            // 
            // buttonReset
            // 
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.Name = "buttonReset";
            this.toolTip.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.toolTip.SetToolTip(this.buttonEdit, resources.GetString("buttonEdit.ToolTip"));
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonImport
            // 
            resources.ApplyResources(this.buttonImport, "buttonImport");
            this.buttonImport.Name = "buttonImport";
            this.toolTip.SetToolTip(this.buttonImport, resources.GetString("buttonImport.ToolTip"));
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageDoc);
            this.tabControl.Controls.Add(this.tabPageValue);
            this.tabControl.Controls.Add(this.tabPageDesc);
            this.tabControl.Controls.Add(this.tabPageHyperlinks);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageDoc
            // 
            this.tabPageDoc.Controls.Add(this.labelChooseFormat);
            this.tabPageDoc.Controls.Add(this.tabControlDoc);
            resources.ApplyResources(this.tabPageDoc, "tabPageDoc");
            this.tabPageDoc.Name = "tabPageDoc";
            // 
            // labelChooseFormat
            // 
            resources.ApplyResources(this.labelChooseFormat, "labelChooseFormat");
            this.labelChooseFormat.Name = "labelChooseFormat";
            // 
            // tabControlDoc
            // 
            resources.ApplyResources(this.tabControlDoc, "tabControlDoc");
            this.tabControlDoc.Controls.Add(this.tabPagePlainText);
            this.tabControlDoc.Controls.Add(this.tabPageRTF);
            this.tabControlDoc.Controls.Add(this.tabPageRelatedDoc);
            this.tabControlDoc.Name = "tabControlDoc";
            this.tabControlDoc.SelectedIndex = 0;
            this.tabControlDoc.SelectedIndexChanged += new System.EventHandler(this.tabControlDoc_SelectedIndexChanged);
            // 
            // tabPagePlainText
            // 
            this.tabPagePlainText.Controls.Add(this.textBox);
            resources.ApplyResources(this.tabPagePlainText, "tabPagePlainText");
            this.tabPagePlainText.Name = "tabPagePlainText";
            this.toolTip.SetToolTip(this.tabPagePlainText, resources.GetString("tabPagePlainText.ToolTip"));
            // 
            // textBox
            // 
            this.textBox.AcceptsReturn = true;
            this.textBox.AllowDrop = true;
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.toolTip.SetToolTip(this.textBox, resources.GetString("textBox.ToolTip"));
            // 
            // tabPageRTF
            // 
            this.tabPageRTF.Controls.Add(this.richTextBoxExtended1);
            resources.ApplyResources(this.tabPageRTF, "tabPageRTF");
            this.tabPageRTF.Name = "tabPageRTF";
            this.toolTip.SetToolTip(this.tabPageRTF, resources.GetString("tabPageRTF.ToolTip"));
            this.tabPageRTF.Click += new System.EventHandler(this.tabPageRTF_Click);
            // 
            // richTextBoxExtended1
            // 
            this.richTextBoxExtended1.AcceptsTab = false;
            resources.ApplyResources(this.richTextBoxExtended1, "richTextBoxExtended1");
            this.richTextBoxExtended1.AutoWordSelection = false;
            this.richTextBoxExtended1.DetectURLs = true;
            this.richTextBoxExtended1.Name = "richTextBoxExtended1";
            this.richTextBoxExtended1.ReadOnly = false;
            // 
            // 
            // 
            this.richTextBoxExtended1.RichTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxExtended1.RichTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBoxExtended1.RichTextBox.Dock")));
            this.richTextBoxExtended1.RichTextBox.Location = ((System.Drawing.Point)(resources.GetObject("richTextBoxExtended1.RichTextBox.Location")));
            this.richTextBoxExtended1.RichTextBox.Name = "rtb1";
            this.richTextBoxExtended1.RichTextBox.Size = ((System.Drawing.Size)(resources.GetObject("richTextBoxExtended1.RichTextBox.Size")));
            this.richTextBoxExtended1.RichTextBox.TabIndex = ((int)(resources.GetObject("richTextBoxExtended1.RichTextBox.TabIndex")));
            this.richTextBoxExtended1.RTF = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2055{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft S" +
                "ans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.richTextBoxExtended1.RtfEnabled = true;
            this.richTextBoxExtended1.TEXT = "";
            // 
            // tabPageRelatedDoc
            // 
            this.tabPageRelatedDoc.Controls.Add(this.relDocNewControl);
            this.tabPageRelatedDoc.Controls.Add(this.relDocEditControl);
            resources.ApplyResources(this.tabPageRelatedDoc, "tabPageRelatedDoc");
            this.tabPageRelatedDoc.Name = "tabPageRelatedDoc";
            this.toolTip.SetToolTip(this.tabPageRelatedDoc, resources.GetString("tabPageRelatedDoc.ToolTip"));
            // 
            // relDocNewControl
            // 
            resources.ApplyResources(this.relDocNewControl, "relDocNewControl");
            this.relDocNewControl.Name = "relDocNewControl";
            // 
            // relDocEditControl
            // 
            this.relDocEditControl.CurrentRelatedDocument = null;
            resources.ApplyResources(this.relDocEditControl, "relDocEditControl");
            this.relDocEditControl.Name = "relDocEditControl";
            // 
            // tabPageValue
            // 
            this.tabPageValue.Controls.Add(this.checkBoxValueCalculated);
            this.tabPageValue.Controls.Add(this.labelCriticalValue);
            this.tabPageValue.Controls.Add(this.textBoxCriticalValue);
            this.tabPageValue.Controls.Add(this.checkBoxKPI);
            this.tabPageValue.Controls.Add(this.groupBoxSimpleValue);
            this.tabPageValue.Controls.Add(this.groupBoxCalculatedValue);
            resources.ApplyResources(this.tabPageValue, "tabPageValue");
            this.tabPageValue.Name = "tabPageValue";
            this.toolTip.SetToolTip(this.tabPageValue, resources.GetString("tabPageValue.ToolTip"));
            // 
            // checkBoxValueCalculated
            // 
            resources.ApplyResources(this.checkBoxValueCalculated, "checkBoxValueCalculated");
            this.checkBoxValueCalculated.Name = "checkBoxValueCalculated";
            this.checkBoxValueCalculated.CheckedChanged += new System.EventHandler(this.checkBoxValue_CheckedChanged);
            // 
            // labelCriticalValue
            // 
            resources.ApplyResources(this.labelCriticalValue, "labelCriticalValue");
            this.labelCriticalValue.Name = "labelCriticalValue";
            // 
            // textBoxCriticalValue
            // 
            resources.ApplyResources(this.textBoxCriticalValue, "textBoxCriticalValue");
            this.textBoxCriticalValue.Name = "textBoxCriticalValue";
            this.toolTip.SetToolTip(this.textBoxCriticalValue, resources.GetString("textBoxCriticalValue.ToolTip"));
            this.textBoxCriticalValue.Enter += new System.EventHandler(this.textBoxCriticalValue_Enter);
            this.textBoxCriticalValue.Leave += new System.EventHandler(this.textBoxCriticalValue_Leave);
            // 
            // checkBoxKPI
            // 
            resources.ApplyResources(this.checkBoxKPI, "checkBoxKPI");
            this.checkBoxKPI.Name = "checkBoxKPI";
            this.toolTip.SetToolTip(this.checkBoxKPI, resources.GetString("checkBoxKPI.ToolTip"));
            this.checkBoxKPI.CheckedChanged += new System.EventHandler(this.checkBoxKPI_CheckedChanged);
            // 
            // groupBoxSimpleValue
            // 
            resources.ApplyResources(this.groupBoxSimpleValue, "groupBoxSimpleValue");
            this.groupBoxSimpleValue.Controls.Add(this.labelDeviationInfo);
            this.groupBoxSimpleValue.Controls.Add(this.labelPercent);
            this.groupBoxSimpleValue.Controls.Add(this.numericUpDownStandardDeviation);
            this.groupBoxSimpleValue.Controls.Add(this.checkBoxStandardDeviation);
            this.groupBoxSimpleValue.Controls.Add(this.labelDecimalDigits);
            this.groupBoxSimpleValue.Controls.Add(this.numericUpDownDecimalDigits);
            this.groupBoxSimpleValue.Controls.Add(this.labelValueSimple);
            this.groupBoxSimpleValue.Controls.Add(this.labelFormatType);
            this.groupBoxSimpleValue.Controls.Add(this.comboBoxFormatType);
            this.groupBoxSimpleValue.Controls.Add(this.textBoxSimpleValue);
            this.groupBoxSimpleValue.Name = "groupBoxSimpleValue";
            this.groupBoxSimpleValue.TabStop = false;
            // 
            // labelDeviationInfo
            // 
            resources.ApplyResources(this.labelDeviationInfo, "labelDeviationInfo");
            this.labelDeviationInfo.Name = "labelDeviationInfo";
            // 
            // labelPercent
            // 
            resources.ApplyResources(this.labelPercent, "labelPercent");
            this.labelPercent.Name = "labelPercent";
            // 
            // numericUpDownStandardDeviation
            // 
            this.numericUpDownStandardDeviation.DecimalPlaces = 2;
            resources.ApplyResources(this.numericUpDownStandardDeviation, "numericUpDownStandardDeviation");
            this.numericUpDownStandardDeviation.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownStandardDeviation.Name = "numericUpDownStandardDeviation";
            this.toolTip.SetToolTip(this.numericUpDownStandardDeviation, resources.GetString("numericUpDownStandardDeviation.ToolTip"));
            this.numericUpDownStandardDeviation.ValueChanged += new System.EventHandler(this.numericUpDownStandardDeviation_ValueChanged);
            this.numericUpDownStandardDeviation.Leave += new System.EventHandler(this.numericUpDownStandardDeviation_Leave);
            // 
            // checkBoxStandardDeviation
            // 
            resources.ApplyResources(this.checkBoxStandardDeviation, "checkBoxStandardDeviation");
            this.checkBoxStandardDeviation.Name = "checkBoxStandardDeviation";
            this.toolTip.SetToolTip(this.checkBoxStandardDeviation, resources.GetString("checkBoxStandardDeviation.ToolTip"));
            this.checkBoxStandardDeviation.CheckedChanged += new System.EventHandler(this.checkBoxStandardDeviation_CheckedChanged);
            // 
            // labelDecimalDigits
            // 
            resources.ApplyResources(this.labelDecimalDigits, "labelDecimalDigits");
            this.labelDecimalDigits.Name = "labelDecimalDigits";
            // 
            // numericUpDownDecimalDigits
            // 
            resources.ApplyResources(this.numericUpDownDecimalDigits, "numericUpDownDecimalDigits");
            this.numericUpDownDecimalDigits.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericUpDownDecimalDigits.Name = "numericUpDownDecimalDigits";
            this.toolTip.SetToolTip(this.numericUpDownDecimalDigits, resources.GetString("numericUpDownDecimalDigits.ToolTip"));
            this.numericUpDownDecimalDigits.ValueChanged += new System.EventHandler(this.numericUpDownDecimalDigits_ValueChanged);
            this.numericUpDownDecimalDigits.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDownDecimalDigits_KeyUp);
            // 
            // labelValueSimple
            // 
            resources.ApplyResources(this.labelValueSimple, "labelValueSimple");
            this.labelValueSimple.Name = "labelValueSimple";
            // 
            // labelFormatType
            // 
            resources.ApplyResources(this.labelFormatType, "labelFormatType");
            this.labelFormatType.Name = "labelFormatType";
            // 
            // comboBoxFormatType
            // 
            resources.ApplyResources(this.comboBoxFormatType, "comboBoxFormatType");
            this.comboBoxFormatType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFormatType.Name = "comboBoxFormatType";
            this.toolTip.SetToolTip(this.comboBoxFormatType, resources.GetString("comboBoxFormatType.ToolTip"));
            this.comboBoxFormatType.SelectedIndexChanged += new System.EventHandler(this.comboBoxFormatType_SelectedIndexChanged);
            // 
            // textBoxSimpleValue
            // 
            resources.ApplyResources(this.textBoxSimpleValue, "textBoxSimpleValue");
            this.textBoxSimpleValue.Name = "textBoxSimpleValue";
            this.toolTip.SetToolTip(this.textBoxSimpleValue, resources.GetString("textBoxSimpleValue.ToolTip"));
            this.textBoxSimpleValue.Enter += new System.EventHandler(this.textBoxSimpleValue_Enter);
            this.textBoxSimpleValue.Leave += new System.EventHandler(this.textBoxSimpleValue_Leave);
            this.textBoxSimpleValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSimpleValue_KeyDown);
            // 
            // groupBoxCalculatedValue
            // 
            resources.ApplyResources(this.groupBoxCalculatedValue, "groupBoxCalculatedValue");
            this.groupBoxCalculatedValue.Controls.Add(this.labelCalculatedValueInfo);
            this.groupBoxCalculatedValue.Controls.Add(this.textBoxCalculatedValue);
            this.groupBoxCalculatedValue.Controls.Add(this.buttonValidateCalculatedValue);
            this.groupBoxCalculatedValue.Controls.Add(this.buttonInsertOrAssignValue);
            this.groupBoxCalculatedValue.Name = "groupBoxCalculatedValue";
            this.groupBoxCalculatedValue.TabStop = false;
            // 
            // labelCalculatedValueInfo
            // 
            resources.ApplyResources(this.labelCalculatedValueInfo, "labelCalculatedValueInfo");
            this.labelCalculatedValueInfo.Name = "labelCalculatedValueInfo";
            // 
            // textBoxCalculatedValue
            // 
            resources.ApplyResources(this.textBoxCalculatedValue, "textBoxCalculatedValue");
            this.textBoxCalculatedValue.DetectUrls = false;
            this.textBoxCalculatedValue.Name = "textBoxCalculatedValue";
            this.toolTip.SetToolTip(this.textBoxCalculatedValue, resources.GetString("textBoxCalculatedValue.ToolTip"));
            this.textBoxCalculatedValue.Leave += new System.EventHandler(this.textBoxCalculatedValue_Leave);
            this.textBoxCalculatedValue.Enter += new System.EventHandler(this.textBoxCalculatedValue_Enter);
            this.textBoxCalculatedValue.SelectionChanged += new System.EventHandler(this.textBoxCalculatedValue_SelectionChanged);
            this.textBoxCalculatedValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxCalculatedValue_KeyUp);
            // 
            // buttonValidateCalculatedValue
            // 
            resources.ApplyResources(this.buttonValidateCalculatedValue, "buttonValidateCalculatedValue");
            this.buttonValidateCalculatedValue.ImageList = this.buttonImageList;
            this.buttonValidateCalculatedValue.Name = "buttonValidateCalculatedValue";
            this.toolTip.SetToolTip(this.buttonValidateCalculatedValue, resources.GetString("buttonValidateCalculatedValue.ToolTip"));
            this.buttonValidateCalculatedValue.Click += new System.EventHandler(this.buttonValidateCalculatedValue_Click);
            // 
            // buttonImageList
            // 
            this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
            this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonImageList.Images.SetKeyName(0, "");
            this.buttonImageList.Images.SetKeyName(1, "");
            this.buttonImageList.Images.SetKeyName(2, "");
            this.buttonImageList.Images.SetKeyName(3, "");
            this.buttonImageList.Images.SetKeyName(4, "");
            // 
            // buttonInsertOrAssignValue
            // 
            resources.ApplyResources(this.buttonInsertOrAssignValue, "buttonInsertOrAssignValue");
            this.buttonInsertOrAssignValue.Name = "buttonInsertOrAssignValue";
            this.toolTip.SetToolTip(this.buttonInsertOrAssignValue, resources.GetString("buttonInsertOrAssignValue.ToolTip"));
            this.buttonInsertOrAssignValue.Click += new System.EventHandler(this.buttonInsertOrAssignValue_Click);
            // 
            // tabPageDesc
            // 
            this.tabPageDesc.Controls.Add(this.textBoxAttrDesc);
            resources.ApplyResources(this.tabPageDesc, "tabPageDesc");
            this.tabPageDesc.Name = "tabPageDesc";
            // 
            // textBoxAttrDesc
            // 
            this.textBoxAttrDesc.AcceptsReturn = true;
            this.textBoxAttrDesc.AllowDrop = true;
            resources.ApplyResources(this.textBoxAttrDesc, "textBoxAttrDesc");
            this.textBoxAttrDesc.Name = "textBoxAttrDesc";
            this.toolTip.SetToolTip(this.textBoxAttrDesc, resources.GetString("textBoxAttrDesc.ToolTip"));
            // 
            // tabPageHyperlinks
            // 
            this.tabPageHyperlinks.Controls.Add(this.buttonDown);
            this.tabPageHyperlinks.Controls.Add(this.buttonUp);
            this.tabPageHyperlinks.Controls.Add(this.label1);
            this.tabPageHyperlinks.Controls.Add(this.textBoxHyperlinkDesc);
            this.tabPageHyperlinks.Controls.Add(this.textBoxHyperlink);
            this.tabPageHyperlinks.Controls.Add(this.buttonBrowse);
            this.tabPageHyperlinks.Controls.Add(this.labelDesc);
            this.tabPageHyperlinks.Controls.Add(this.buttonRemove);
            this.tabPageHyperlinks.Controls.Add(this.buttonNew);
            this.tabPageHyperlinks.Controls.Add(this.listBoxHyperlinks);
            resources.ApplyResources(this.tabPageHyperlinks, "tabPageHyperlinks");
            this.tabPageHyperlinks.Name = "tabPageHyperlinks";
            this.toolTip.SetToolTip(this.tabPageHyperlinks, resources.GetString("tabPageHyperlinks.ToolTip"));
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.ImageList = this.buttonImageList;
            this.buttonDown.Name = "buttonDown";
            this.toolTip.SetToolTip(this.buttonDown, resources.GetString("buttonDown.ToolTip"));
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.ImageList = this.buttonImageList;
            this.buttonUp.Name = "buttonUp";
            this.toolTip.SetToolTip(this.buttonUp, resources.GetString("buttonUp.ToolTip"));
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxHyperlinkDesc
            // 
            resources.ApplyResources(this.textBoxHyperlinkDesc, "textBoxHyperlinkDesc");
            this.textBoxHyperlinkDesc.Name = "textBoxHyperlinkDesc";
            this.toolTip.SetToolTip(this.textBoxHyperlinkDesc, resources.GetString("textBoxHyperlinkDesc.ToolTip"));
            this.textBoxHyperlinkDesc.Leave += new System.EventHandler(this.textBoxDesc_Leave);
            // 
            // textBoxHyperlink
            // 
            resources.ApplyResources(this.textBoxHyperlink, "textBoxHyperlink");
            this.textBoxHyperlink.Name = "textBoxHyperlink";
            this.toolTip.SetToolTip(this.textBoxHyperlink, resources.GetString("textBoxHyperlink.ToolTip"));
            this.textBoxHyperlink.Leave += new System.EventHandler(this.textBoxHyperlink_Leave);
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.toolTip.SetToolTip(this.buttonBrowse, resources.GetString("buttonBrowse.ToolTip"));
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelDesc
            // 
            resources.ApplyResources(this.labelDesc, "labelDesc");
            this.labelDesc.Name = "labelDesc";
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.toolTip.SetToolTip(this.buttonRemove, resources.GetString("buttonRemove.ToolTip"));
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonNew
            // 
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.Name = "buttonNew";
            this.toolTip.SetToolTip(this.buttonNew, resources.GetString("buttonNew.ToolTip"));
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // listBoxHyperlinks
            // 
            resources.ApplyResources(this.listBoxHyperlinks, "listBoxHyperlinks");
            this.listBoxHyperlinks.Name = "listBoxHyperlinks";
            this.toolTip.SetToolTip(this.listBoxHyperlinks, resources.GetString("listBoxHyperlinks.ToolTip"));
            this.listBoxHyperlinks.DoubleClick += new System.EventHandler(this.listBoxHyperlinks_DoubleClick);
            this.listBoxHyperlinks.SelectedIndexChanged += new System.EventHandler(this.listBoxHyperlinks_SelectedIndexChanged);
            this.listBoxHyperlinks.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxHyperlinks_KeyDown);
            // 
            // timerUpdateVisibilityOfControls
            // 
            this.timerUpdateVisibilityOfControls.Tick += new System.EventHandler(this.timerUpdateVisibilityOfControls_Tick);
            // 
            // EditTextForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.panelButtons);
            this.HelpButton = true;
            this.MinimizeBox = false;
            this.Name = "EditTextForm";
            this.Closed += new System.EventHandler(this.EditTextForm_Closed);
            this.Activated += new System.EventHandler(this.EditTextForm_Activated);
            this.Load += new System.EventHandler(this.EditTextForm_Load);
            this.panelButtons.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageDoc.ResumeLayout(false);
            this.tabControlDoc.ResumeLayout(false);
            this.tabPagePlainText.ResumeLayout(false);
            this.tabPagePlainText.PerformLayout();
            this.tabPageRTF.ResumeLayout(false);
            this.tabPageRelatedDoc.ResumeLayout(false);
            this.tabPageValue.ResumeLayout(false);
            this.tabPageValue.PerformLayout();
            this.groupBoxSimpleValue.ResumeLayout(false);
            this.groupBoxSimpleValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStandardDeviation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDecimalDigits)).EndInit();
            this.groupBoxCalculatedValue.ResumeLayout(false);
            this.tabPageDesc.ResumeLayout(false);
            this.tabPageDesc.PerformLayout();
            this.tabPageHyperlinks.ResumeLayout(false);
            this.tabPageHyperlinks.PerformLayout();
            this.ResumeLayout(false);

		#endregion //form member initialization

		}
		
		#region event handling

        /// <summary>
        /// Only drops the dialog's references to Word, Excel and PowerPoint objects without closing
        /// them, so their later close events find a null field and return before touching the
        /// dialog's data; the button's DialogResult of Cancel is what the caller sees.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.wordApplication = null;
            this.wordDocument = null;
            
            this.powerPointApplication = null;
            this.powerPointPresentation = null;
            
            this.excelApplication = null;
            this.excelWorkbook = null;

            this.Close();
        }

        /// <summary>
        /// Writes the edited state back in one of three exclusive branches: numeric user attribute,
        /// system attribute with a format, or document text. Description and hyperlinks follow, and
        /// any hyperlink with an empty URI keeps the dialog open with DialogResult None. Setting
        /// DialogResult to OK at the end closes the modal dialog.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // A user attribute of type "String" does not match here and is handled by the
            // attributeText branch, because SetData filled attributeText for it.
            if (this.uda != null && ((this.uda.Type == "Float") || (this.uda.Type == "Integer")) && this.uda.Format != null)
            {
                uda.Format.IsKPI = checkBoxKPI.Checked;
                if(checkBoxValueCalculated.Checked)
                {
                    // Only written when calculated; when the box was unchecked
                    // checkBoxValue_CheckedChanged has already set the formula to null.
                    uda.Format.Formula = CalcValueGetAttributeFormula();
                }
                if (uda.Format.Type == AttributeFormat.FormatType.CURRENCY)
                {
                    // Currency with no custom format gets the currency symbol of the format's
                    // culture; every other type has its custom format cleared.
                    if (uda.Format.CustomFormat == string.Empty)
                    {
                        uda.Format.CustomFormat = uda.Format.GetCurrencyFormatProvider().CurrencySymbol;
                    }
                }
                else
                {
                    uda.Format.CustomFormat = string.Empty;
                }
            }
            else if (this.sda != null && sda.Format != null)
            {
                sda.Format.IsKPI = checkBoxKPI.Checked;
                if(checkBoxValueCalculated.Checked)
                {
                    sda.Format.Formula = CalcValueGetAttributeFormula();
                }
                if (sda.Format.Type == AttributeFormat.FormatType.CURRENCY)
                {
                    if (sda.Format.CustomFormat == string.Empty)
                    {
                        sda.Format.CustomFormat = sda.Format.GetCurrencyFormatProvider().CurrencySymbol;
                    }
                }
                else
                {
                    sda.Format.CustomFormat = string.Empty;
                }
            }
            else if (this.attributeText != null)
            {
                // The RTF tab wins only while the document tab is still present; the garbage
                // collection calls free memory before the possibly large RTF string is read.
                if(tabControl.TabPages.Contains(tabPageDoc) && (tabControlDoc.SelectedTab == tabPageRTF))
                {                
                    MemoryStream ms = null;
                    try
                    {
                        System.GC.Collect();
                        System.GC.GetTotalMemory(true);
                        System.GC.WaitForPendingFinalizers();
                        ms = new MemoryStream();

                        if(this.richTextBoxExtended1.TEXT != string.Empty)
                        {
                            string rtf = string.Empty;
                            try
                            {
                                // An OutOfMemoryException while reading the RTF is shown and
                                // leaves rtf empty.
                                rtf = this.richTextBoxExtended1.RTF;
                            }
                            catch(OutOfMemoryException oome)
                            {
                                ExceptionUtil.Instance.ShowException(this,oome);
                            }
                            // The size check uses integer kilobytes: 300,000 characters give 292,
                            // and with a preference of 256 the message shows 292 and 256 and the
                            // dialog stays open without saving.
                            if((rtf.Length/1024) > Preferences.Instance.GetInt(Preferences.EntryId.MaximumRTFSize))
                            {
                                string msg = this.formResourceManager.GetStringValueOrEmpty(ERROR_MAXRTFSIZE);
                                msg = msg.Replace("{0}",(rtf.Length/1024).ToString());
                                msg = msg.Replace("{1}",Preferences.Instance.GetInt(Preferences.EntryId.MaximumRTFSize).ToString());
                                MessageBox.Show(msg,GetFormResourceString(ERROR_MAXRTFSIZE_TITLE),MessageBoxButtons.OK,MessageBoxIcon.Stop);
                                return;
                            }
                            Cursor.Current = Cursors.WaitCursor;
                            // SetRTFString stores the RTF for the object under referencedRTFGuid
                            // and returns what the attribute should hold; the wait cursor covers
                            // this call.
                            this.attributeText = this.visioDocument.ReferencedRTFHelper.SetRTFString(currentlySelectedObject,rtf,this.referencedRTFGuid,true);
                            Cursor.Current = Cursors.Default;
                            ms.Close();
                        }
                        else
                        {
                            // Empty RTF text removes the stored entry and leaves the attribute
                            // empty.
                            this.visioDocument.ReferencedRTFHelper.RemoveSingleRTFReference(currentlySelectedObject,this.referencedRTFGuid);
                            if(this.attributeText != string.Empty)
                            {
                                this.attributeText = string.Empty;
                            }
                            this.referencedRTFGuid = string.Empty;
                        }

                    }
                    catch(Exception ex)
                    {
                        PMLogger.Instance.Log(ex);
                        ExceptionUtil.Instance.ShowException(ex);
                        if(ms != null)
                        {
                            ms.Close();
                        }
                        return;
                    }
                }
                else if(tabControl.TabPages.Contains(tabPageDoc) && (tabControlDoc.SelectedTab == this.tabPagePlainText))
                {
                    // Saving as plain text discards any RTF stored for this attribute.
                    if(this.referencedRTFGuid != string.Empty)
                    {
                        this.visioDocument.ReferencedRTFHelper.RemoveSingleRTFReference(currentlySelectedObject,this.referencedRTFGuid);
                    }
                    this.attributeText = this.textBox.Text;
                    this.referencedRTFGuid = string.Empty;
                }
                else if(tabControl.TabPages.Contains(tabPageDoc) && (tabControlDoc.SelectedTab == this.tabPageRelatedDoc))
                {
                    if (this.referencedRTFGuid != string.Empty)
                    {
                        this.visioDocument.ReferencedRTFHelper.RemoveSingleRTFReference(currentlySelectedObject, this.referencedRTFGuid);
                    }
                    // The edit control stores the related document and returns the value that
                    // becomes the attribute text.
                    this.attributeText = this.relDocEditControl.SaveRelatedDocument(visioDocument);
                    this.referencedRTFGuid = string.Empty;
                }
            }

            // Written back only when the description was supplied, which is also when its tab was
            // kept.
            if (null != this.attributeDesc)
            {
                this.attributeDesc = this.textBoxAttrDesc.Text;
            }

            if (null != this.hyperlinks)
            {
                // prepare last unsaved hyperlink data for final saving
                this.textBoxHyperlink.Text = VisioDocumentHelper.GetUniversalName(textBoxHyperlink.Text);
                int temp = this.listBoxHyperlinks.SelectedIndex;
                if (temp != -1)
                {
                    Hyperlink h = (Hyperlink) hyperlinks[temp];
                    h.URI = this.textBoxHyperlink.Text;
                    h.Description = textBoxHyperlinkDesc.Text;
                }
                // check all hyperlinks for validity
                temp = 0;
                // The first link with a null or empty URI is selected, reported, and blocks
                // closing.
                foreach (Hyperlink h in hyperlinks)
                {
                    if ((h.URI == null) || (h.URI.Equals("")))
                    {
                        // select invalid link and show error message
                        this.listBoxHyperlinks.SelectedIndex = temp;
                        MessageBox.Show(GetFormResourceString(ERROR_HYPERLINK_NOTDEFINED), GetFormResourceString(ERROR_HYPERLINK_NOTDEFINED_TITLE),
                            MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        this.DialogResult = DialogResult.None;
                        return;
                    }
                    temp++;
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens the hyperlink help topic from the hyperlink tab and the attribute help topic from
        /// every other tab.
        /// </summary>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (this.tabControl.SelectedTab == this.tabPageHyperlinks)
            {
                VisioDocumentHelper.ShowHelpTopic((int) VisioDocumentHelper.HelpContext.HID_PM_VM_HYPERLINKS);
            }
            else
            {
                VisioDocumentHelper.ShowHelpTopic((int)VisioDocumentHelper.HelpContext.HID_PM_VM_ATTRIBUTE);
            }
        }

        /// <summary>
        /// Refreshes the related document display each time the dialog becomes active again, for
        /// example after returning from an Office window.
        /// </summary>
        private void EditTextForm_Activated(object sender, System.EventArgs e)
        {
            relDocEditControl.UpdateRelatedDocumentInformation();
        }

        /// <summary>
        /// Returns an empty string before the resource manager exists; afterwards a missing key
        /// yields null, as GetStringValueOrNull does.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (this.formResourceManager != null)
            {
                return (formResourceManager.GetStringValueOrNull(key));
            }
            
            return ("");
        }

        /// <summary>
        /// Stores the chosen file in the selected link: the URI is the path from
        /// Preferences.GetFilePath, the description the display name derived from the file's
        /// file-scheme URI. The list is rebuilt and the same index reselected, and any exception,
        /// including one from indexing with no selected link, is ignored.
        /// </summary>
        private void buttonBrowse_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.all")  +  "|*.*";
                openFileDialog.Multiselect = false;
                DialogResult dr = openFileDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    if (openFileDialog.FileName != null)
                    {
                        UriBuilder uriBuilder = new UriBuilder(Uri.UriSchemeFile, null, 0, openFileDialog.FileName);
                        int temp = listBoxHyperlinks.SelectedIndex;
                        Hyperlink h = (Hyperlink) hyperlinks[temp];
                        h.URI = Preferences.Instance.GetFilePath(openFileDialog.FileName);
                        h.Description = VisioDocumentHelper.GetFileNameToShow(uriBuilder.Uri.ToString());
                        // A link whose ToString is empty keeps its previous caption, so the list
                        // never shows a blank entry.
                        if (!h.ToString().Equals(""))
                        {
                            hyperlinkCaptions[temp] = h.ToString();
                        }
                        InitializeHyperlinks();
                        listBoxHyperlinks.SelectedIndex = temp;
                        textBoxHyperlink.SelectAll();
                        textBoxHyperlink.Focus();
                    }
                }
            }
            catch
            {
                // ignore exceptions here...
            }
        }

        /// <summary>
        /// Appends a blank link with a generated caption to both parallel lists and selects it so
        /// its URI can be typed in.
        /// </summary>
        private void buttonNew_Click(object sender, System.EventArgs e)
        {
            Hyperlink h = new Hyperlink();
            hyperlinks.Add(h);
            hyperlinkCaptions.Add(GetNextHyperlinkCaption());
            InitializeHyperlinks();
            listBoxHyperlinks.SelectedIndex = listBoxHyperlinks.Items.Count - 1;
        }

        /// <summary>
        /// After removal the selection stays at the same index, which now holds the next link, or
        /// moves to the new last link; with 3 links, removing index 2 leaves 2 and selects index 1,
        /// and removing the only link leaves index -1.
        /// </summary>
        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            if (temp != -1)
            {
                hyperlinks.RemoveAt(temp);
                hyperlinkCaptions.RemoveAt(temp);

                InitializeHyperlinks(false);

                listBoxHyperlinks.SelectedIndex = (listBoxHyperlinks.Items.Count > temp) ?  temp : listBoxHyperlinks.Items.Count - 1;
            }
        }

        /// <summary>
        /// Localized prefix followed by the counter, giving prefix 1, prefix 2 and so on within one
        /// dialog session.
        /// </summary>
        private string GetNextHyperlinkCaption()
        {
            return ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.attributeexplorer.hyperlink") + this.tempCount++;
        }

        /// <summary>
        /// Loads the selected link into the two text boxes; with no selection the boxes keep their
        /// text and only the up and down buttons change.
        /// </summary>
        private void listBoxHyperlinks_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            if (temp != -1)
            {
                Hyperlink h = (Hyperlink) hyperlinks[temp];
                textBoxHyperlinkDesc.Text = h.Description;
                textBoxHyperlink.Text = h.URI;
            }
            UpdateUpAndDownButtons();
        }

        /// <summary>
        /// Normalizes the typed path with GetUniversalName, stores it as the selected link's URI
        /// and refreshes its caption; the list rebuild selects the last item, so the previous index
        /// is restored afterwards.
        /// </summary>
        private void textBoxHyperlink_Leave(object sender, System.EventArgs e)
        {
            // normalize UNC URIs
            textBoxHyperlink.Text = VisioDocumentHelper.GetUniversalName(textBoxHyperlink.Text);

            int temp = listBoxHyperlinks.SelectedIndex;
            Hyperlink h = (Hyperlink) hyperlinks[temp];
            h.URI = textBoxHyperlink.Text;
            if (!h.ToString().Equals(""))
            {
                hyperlinkCaptions[temp] = h.ToString();
            }
            this.InitializeHyperlinks();
            listBoxHyperlinks.SelectedIndex = temp;
        }

        /// <summary>
        /// Hands the URI to Process.Start, which opens documents and web addresses through the
        /// shell; any start failure is reported as an invalid hyperlink.
        /// </summary>
        private void listBoxHyperlinks_DoubleClick(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            if (temp == -1)
            {
                return;
            }

            Hyperlink h = (Hyperlink) hyperlinks[temp];
            
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = h.URI;

            try
            {
                p.Start();
            }
            catch
            {
                MessageBox.Show(GetFormResourceString(ERROR_HYPERLINK_INVALID), GetFormResourceString(ERROR_HYPERLINK_INVALID_TITLE),
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Delete acts like the remove button, but only while that button is enabled.
        /// </summary>
        private void listBoxHyperlinks_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (buttonRemove.Enabled)
                {
                    buttonRemove_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Same pattern as textBoxHyperlink_Leave, but for the description, which can change the
        /// caption shown in the list.
        /// </summary>
        private void textBoxDesc_Leave(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            Hyperlink h = (Hyperlink) hyperlinks[temp];
            h.Description = textBoxHyperlinkDesc.Text;
            if (!h.ToString().Equals(""))
            {
                hyperlinkCaptions[temp] = h.ToString();
            }
            this.InitializeHyperlinks();
            listBoxHyperlinks.SelectedIndex = temp;
        }

        /// <summary>
        /// Moves the selected link one place up by removing it from both lists and inserting it one
        /// index earlier: selected index 2 becomes 1; the first item and an empty selection are
        /// left alone.
        /// </summary>
        private void buttonUp_Click(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            if ((temp <= 0))
            {
                return;
            }
            // save old entries
            Hyperlink h = (Hyperlink) hyperlinks[temp];
            string cap = (string) hyperlinkCaptions[temp];
            // remove old entries
            hyperlinks.RemoveAt(temp);
            hyperlinkCaptions.RemoveAt(temp);
            // decrement selection and add saved entries at now selected item
            temp--;
            hyperlinks.Insert(temp, h);
            hyperlinkCaptions.Insert(temp, cap);
            InitializeHyperlinks();
            listBoxHyperlinks.SelectedIndex = temp;
            UpdateUpAndDownButtons();
        }

        /// <summary>
        /// The guard stops the last item from moving down: with 3 links, index 2 is greater than
        /// Count - 2 = 1 and returns, while index 1 moves to 2.
        /// </summary>
        private void buttonDown_Click(object sender, System.EventArgs e)
        {
            int temp = listBoxHyperlinks.SelectedIndex;
            if ((temp == -1) || (temp > (hyperlinks.Count -2)))
            {
                return;
            }
            // save old entries
            Hyperlink h = (Hyperlink) hyperlinks[temp];
            string cap = (string) hyperlinkCaptions[temp];
            // remove old entries
            hyperlinks.RemoveAt(temp);
            hyperlinkCaptions.RemoveAt(temp);
            // increment selection and add saved entries at now selected item
            temp++;
            hyperlinks.Insert(temp, h);
            hyperlinkCaptions.Insert(temp, cap);
            InitializeHyperlinks();
            listBoxHyperlinks.SelectedIndex = temp;
            UpdateUpAndDownButtons();
        }

        /// <summary>
        /// Up is disabled on the first item, down on the last, and both when nothing is selected; a
        /// single link disables both.
        /// </summary>
        private void UpdateUpAndDownButtons()
        {
            if (listBoxHyperlinks.SelectedIndex == -1)
            {
                buttonUp.Enabled = false;
                buttonDown.Enabled = false;
            }
            else
            {
                if (listBoxHyperlinks.SelectedIndex == 0)
                {
                    buttonUp.Enabled = false;
                }
                else
                {
                    buttonUp.Enabled = true;
                }

                if (listBoxHyperlinks.SelectedIndex == hyperlinks.Count - 1)
                {
                    buttonDown.Enabled = false;
                }
                else
                {
                    buttonDown.Enabled = true;
                }
            }
        }
        
        /// <summary>
        /// Runs after every tab change and after data load. On the RTF sub-tab AcceptButton is
        /// cleared so Enter adds a line in the rich text box instead of pressing OK. When the user
        /// moves between document sub-tabs with content on the old one, it asks before switching
        /// and switches back on No; lastSelectedDocTab is then updated and control visibility
        /// refreshed.
        /// </summary>
        private void UpdateTabsAndButtons()
        {

            #region AcceptButton

            this.AcceptButton = (tabControlDoc.SelectedTab == this.tabPageRTF) ? null : buttonOK;

            #endregion

            #region TabPage Data Check
            // The first call only records the current sub-tab, so no question can appear before a
            // sub-tab was known.
            if(this.lastSelectedDocTab == null)
            {
                this.lastSelectedDocTab = this.tabControlDoc.SelectedTab;
            }

            if (tabControl.SelectedTab == tabPageDoc && this.lastSelectedDocTab != this.tabControlDoc.SelectedTab)
            {
                bool changeConfirmed = false;

                // Raise confirmation dialog if Data was already inserted!
                if(this.lastSelectedDocTab == tabPagePlainText && textBox.Text != "")
                {
                    // From non-empty plain text only a switch to the related document asks; a
                    // switch to RTF copies the text across without asking. changeConfirmed is true
                    // whenever a question is needed.
                    changeConfirmed = tabControlDoc.SelectedTab == tabPageRelatedDoc;
                    if(this.lastSelectedDocTab == tabPagePlainText && this.tabControlDoc.SelectedTab == this.tabPageRTF)
                    {
                        richTextBoxExtended1.TEXT = this.textBox.Text;
                    }
                }
                else if(this.lastSelectedDocTab == tabPageRTF && this.richTextBoxExtended1.TEXT != "")
                {
                    // From non-empty RTF every switch away asks, and from a related document every
                    // switch away asks as well.
                    changeConfirmed = !(this.tabControlDoc.SelectedTab == this.tabPageRTF);
                }
                else if(this.lastSelectedDocTab == tabPageRelatedDoc && this.relDocEditControl.CurrentRelatedDocument != null)
                {
                    changeConfirmed = !(this.tabControlDoc.SelectedTab == this.tabPageRelatedDoc);
                }

                if(changeConfirmed)
                {
                    DialogResult dr = MessageBox.Show(GetFormResourceString(QUESTION_LOOSEOFDATA),
                        GetFormResourceString(QUESTION_LOOSEOFDATA_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if(dr == DialogResult.No)
                    {
                        // Restoring the old tab raises SelectedIndexChanged again, but
                        // lastSelectedDocTab still equals the selection in that nested call, so no
                        // second question appears.
                        this.tabControlDoc.SelectedTab = this.lastSelectedDocTab;
                    }
                    else
                    {
                        // copy rtf data to plain text
                        if (this.lastSelectedDocTab == this.tabPageRTF && this.tabControlDoc.SelectedTab == this.tabPagePlainText)
                        {
                            // Accepting a switch from RTF to plain text carries the RTF's plain
                            // text over.
                            this.textBox.Text = this.richTextBoxExtended1.TEXT;
                        }
                    }
                }
                this.lastSelectedDocTab = this.tabControlDoc.SelectedTab;
            }

            #endregion

            this.UpdateVisibilityOfControls();
        }

        /// <summary>
        /// Loads an .rtf file into the rich text box, replacing its content; a load error is shown
        /// with the exception message.
        /// </summary>
        private void buttonImport_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.rtf") +"|*.rtf";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    richTextBoxExtended1.LoadFromFile(openFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(GetFormResourceString(ERROR_RTF_LOADFILE) + "\n\n" + ex.Message, GetFormResourceString(ERROR_RTF_LOADFILE_TITLE),
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }

        }

        /// <summary>
        /// Creates or imports a related document only while none is attached, using the action
        /// chosen in relDocNewControl.
        /// </summary>
        private void buttonRelate_Click(object sender, EventArgs e)
        {
            if (relDocEditControl.CurrentRelatedDocument == null)
            {
                switch (this.relDocNewControl.GetAction())
                {
                    case RelDocNewControl.Action.New:
                        NewRelatedDocument();
                        break;
                    case RelDocNewControl.Action.NewFromFileTemplate:
                        NewRelatedDocumentFromTemplate(GetFileTemplate());
                        break;
                    case RelDocNewControl.Action.NewFromRepositoryTemplate:
                        NewRelatedDocumentFromTemplate(GetRepositoryTemplate());
                        break;
                    case RelDocNewControl.Action.ImportFromFile:
                        ImportRelatedDocumentFromFile();
                        break;
                    case RelDocNewControl.Action.ImportFromRepository:
                        ImportRelatedDocumentFromRepository();
                        break;
                }
            }
        }

        /// <summary>
        /// Disables the editing buttons before starting the Office application; the document type
        /// comes from relDocNewControl and the template from the defaults in Preferences.
        /// </summary>
        private void NewRelatedDocument()
        {
            UpdateVisibilityOfButtons(false);
            if (relDocNewControl.IsWordDocument)
            {
                CreateNewWordDocument(Preferences.Instance.GetDefaultWordTemplateFile());
            }
            else if (relDocNewControl.IsExcelDocument)
            {
                CreateNewExcelWorkbook(Preferences.Instance.GetDefaultExcelTemplateFile());
            }
            else if (relDocNewControl.IsPowerpointDocument)
            {
                CreateNewPowerPointPresentation(Preferences.Instance.GetDefaultPowerPointTemplateFile());
            }
        }

        /// <summary>
        /// Lets the user pick a template file matching the chosen document type, for example a
        /// filter of "label|*.dot;*.dotx" for Word; returns null on cancel or when no type is
        /// chosen.
        /// </summary>
        private string GetFileTemplate()
        {
            if (relDocNewControl == null)
            {
                return null;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            if (relDocNewControl.IsWordDocument)
            {
                openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.dot.dotx") 
                    + "|*.dot" + ";*.dotx";
            }
            else if (relDocNewControl.IsExcelDocument)
            {
                openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.xlt.xltx") 
                    + "|*.xlt" + ";*.xltx";
            }
            else if (relDocNewControl.IsPowerpointDocument)
            {
                openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.pot.potx") 
                    + "|*.pot" + ";*.potx";
            }
            else
            {
                return null;
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Picks a template of the chosen type from the repository without opening it and exports
        /// it to a temporary file whose path is returned. A missing Repository licence, no type, a
        /// cancelled dialog, a failed export or an exception, which is shown, all return null.
        /// </summary>
        private string GetRepositoryTemplate()
        {
            if (LicenseManager.GetInstance().IsExecutable(Feature.Repository))
            {
                ArrayList documentTypes = new ArrayList();
                
                if (relDocNewControl.IsWordDocument)
                {
                    documentTypes.Add(PelvoLin.ProcessModeler.Database.Constants.DOCUMENT_TYPE_WORD);
                }
                else if (relDocNewControl.IsExcelDocument)
                {
                    documentTypes.Add(PelvoLin.ProcessModeler.Database.Constants.DOCUMENT_TYPE_EXCEL);
                }
                else if (relDocNewControl.IsPowerpointDocument)
                {
                    documentTypes.Add(PelvoLin.ProcessModeler.Database.Constants.DOCUMENT_TYPE_POWERPOINT);
                }
                else
                {
                    return null;
                }

                OpenForm openForm = new OpenForm();
                openForm.OpenSelectedDocumentImmediately = false;
                openForm.DisableBpdOnly = true;
                openForm.DisableOpenForUpdate = true;
                openForm.DocumentTypes = documentTypes;
                if (openForm.ShowDialog() == DialogResult.OK)
                {
                    if (openForm.FolderDocumentData != null)
                    {
                        try
                        {
                            if (openForm.FolderDocumentData.DocumentData != null)
                            {
                                string tmpFile = FileManagement.GetTemporaryFile(openForm.FolderDocumentData.DocumentData.Filename, true);
                                RepositoryExport export = new RepositoryExport();
                                if (export.Export(tmpFile, openForm.FolderDocumentData.DocumentData))
                                {
                                    return tmpFile;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionUtil.Instance.ShowException(ex);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null template, such as after a cancelled file dialog, does nothing and leaves the
        /// buttons enabled.
        /// </summary>
        private void NewRelatedDocumentFromTemplate(string template)
        {
            if (template != null)
            {
                UpdateVisibilityOfButtons(false);
                if (relDocNewControl.IsWordDocument)
                {
                    CreateNewWordDocument(template);
                }
                else if (relDocNewControl.IsExcelDocument)
                {
                    CreateNewExcelWorkbook(template);
                }
                else if (relDocNewControl.IsPowerpointDocument)
                {
                    CreateNewPowerPointPresentation(template);
                }
            }
        }

        /// <summary>
        /// The imported file becomes the current related document inside relDocEditControl, so
        /// visibility is refreshed to swap in the edit control.
        /// </summary>
        private void ImportRelatedDocumentFromFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.filedialog.filter.all") +"|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                relDocEditControl.Import(openFileDialog.FileName);
                this.UpdateVisibilityOfControls();
            }           
        }

        /// <summary>
        /// Any binary document type from the repository can be imported; RelatedDocumentDO fetches
        /// it into a temporary file and becomes the current related document.
        /// </summary>
        private void ImportRelatedDocumentFromRepository()
        {
            if (LicenseManager.GetInstance().IsExecutable(Feature.Repository))
            {
                OpenForm openForm = new OpenForm();
                openForm.OpenSelectedDocumentImmediately = false;
                openForm.DisableBpdOnly = true;
                openForm.DisableOpenForUpdate = true;
                openForm.DocumentTypes = Document.GetAllBinaryDocumentTypes(true);
                if (openForm.ShowDialog() == DialogResult.OK)
                {
                    if (openForm.FolderDocumentData != null)
                    {
                        FolderDocumentData foDoDat = openForm.FolderDocumentData;
                        RelatedDocumentDO relDoc = new RelatedDocumentDO();
                        relDoc.GetTemporaryFileFromRepository(foDoDat.DocumentData);
                        relDocEditControl.CurrentRelatedDocument = relDoc;
                        this.UpdateVisibilityOfControls();
                    }
                }
            }
        }

        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateTabsAndButtons();
        }

        /// <summary>
        /// Passing null deletes any temporary file still owned by the dialog.
        /// </summary>
        private void EditTextForm_Closed(object sender, System.EventArgs e)
        {
            SetTempFile(null);
        }
        
        /// <summary>
        /// Deletes the previously stored file, ignoring errors such as a file still in use, then
        /// stores the new path and refreshes tabs and buttons.
        /// </summary>
        private void SetTempFile(string tempfile)
        {
            if(this.tempfile != null)
            {
                try
                { // delete file
                    FileInfo fileInfo = new FileInfo(this.tempfile);
                    fileInfo.Delete();
                }
                catch
                {
                    // ignore exceptions on deletion
                }                
            }
            this.tempfile = tempfile;
            UpdateTabsAndButtons();
        }

        /// <summary>
        /// Refreshes once more when the form is shown, after SetData has chosen the tabs.
        /// </summary>
        private void EditTextForm_Load(object sender, System.EventArgs e)
        {
            UpdateTabsAndButtons();
        }

        #endregion

        private void tabControlDoc_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTabsAndButtons();
        }

        /// <summary>
        /// Clears only the content of the visible tab and asks first only when there is something
        /// to clear, except on the value tab, which always asks. A user attribute is reset to 0 as
        /// Integer with a NONE format; a system attribute's value is set to 1, as in the failure
        /// paths of the value handlers. The controls are then reset, which runs their change
        /// handlers.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab == tabPageDoc)
            {
                if (tabControlDoc.SelectedTab == tabPagePlainText)
                {
                    if (this.textBox.Text.Length > 0)
                    {
                        if (ResetConfirmed())
                        {
                            this.textBox.Text = "";
                        }
                    }
                }
                else if (tabControlDoc.SelectedTab == tabPageRTF)
                {
                    if (this.richTextBoxExtended1.TEXT.Length > 0)
                    {
                        if (ResetConfirmed())
                        {
                            this.richTextBoxExtended1.TEXT = "";
                        }
                    }
                }
                else if (tabControlDoc.SelectedTab == tabPageRelatedDoc)
                {
                    if (this.relDocEditControl.CurrentRelatedDocument != null)
                    {
                        if (ResetConfirmed())
                        {
                            this.relDocEditControl.Reset();
                            this.UpdateVisibilityOfControls();
                        }
                    }
                }
            }
            else if (tabControl.SelectedTab == tabPageDesc)
            {
                if (this.textBoxAttrDesc.Text.Length > 0)
                {
                    if (ResetConfirmed())
                    {
                        this.textBoxAttrDesc.Text = "";
                    }
                }
            }
            else if (tabControl.SelectedTab == tabPageHyperlinks)
            {
                if (hyperlinks.Count > 0)
                {
                    if (ResetConfirmed())
                    {
                        // Nulling both lists lets InitializeHyperlinks recreate them empty; the
                        // caption counter keeps counting.
                        this.hyperlinks = null;
                        this.hyperlinkCaptions = null;
                        this.InitializeHyperlinks();
                    }
                }
            }
            else if (tabControl.SelectedTab == tabPageValue)
            {
                if (ResetConfirmed())
                {
                    if (uda != null)
                    {
                        uda.ChangeValue(0);
                        uda.ChangeType("Integer");
                        uda.Format = new AttributeFormat(uda, AttributeFormat.FormatType.NONE);
                    }
                    else
                    {
                        sda.Value = 1;                        
                    }
                    checkBoxValueCalculated.Checked = false;
                    textBoxSimpleValue.Text = "";
                    comboBoxFormatType.SelectedIndex = 0;
                    textBoxCalculatedValue.Text = "";
                    checkBoxKPI.Checked = false;
                    textBoxCriticalValue.Text = "0";
                    numericUpDownDecimalDigits.Value = 0;
                    checkBoxStandardDeviation.Checked = false;
                    numericUpDownStandardDeviation.Value = 0;
                }
            }
        }

        /// <summary>
        /// True only when the user answers Yes.
        /// </summary>
        private bool ResetConfirmed()
        {
            return (MessageBox.Show(GetFormResourceString(QUESTION_RESET),
                GetFormResourceString(QUESTION_RESET_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
        }

        #region RichTextBox Save and Copy-Paste Help

        /// <summary>
        /// The two rich text handlers clear AcceptButton while the box has focus and restore OK
        /// afterwards, so Enter adds a line instead of closing the dialog.
        /// </summary>
        private void richTextBox_Enter(object sender, EventArgs e)
        {
            this.AcceptButton = null;
        }

        private void richTextBox_Leave(object sender, EventArgs e)
        {
            this.AcceptButton = this.buttonOK;
        }

        /// <summary>
        /// When the tracked Word document closes while the dialog is visible, it is saved and the
        /// user is asked, over the Word window, whether to take its content. Yes copies the main
        /// text story through the clipboard into the rich text box and then overwrites the
        /// clipboard with an empty string. Errors are ignored, and the Word references are always
        /// dropped and buttons re-enabled.
        /// </summary>
        private void RTF_DocumentBeforeClose(Word.Document Doc, ref bool Cancel)
        {
            try
            {
                if (wordDocument.FullName == Doc.FullName && Visible == true)
                {
                    Doc.Save();
                    OfficeHWND hWin32 = new OfficeHWND();
                    hWin32.WordApplication = Doc.Application;
                    DialogResult dr = MessageBox.Show(hWin32, formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE),
                        formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                    if (dr == DialogResult.Yes)
                    {
                        Doc.StoryRanges.Item(Word.WdStoryType.wdMainTextStory).Copy();
                        this.richTextBoxExtended1.TEXT = string.Empty;
                        richTextBoxExtended1.Paste();
                        try
                        {
                            Clipboard.SetDataObject(String.Empty, true);
                        }
                        catch
                        {
                            
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.wordDocument = null;
                this.wordApplication = null;
                this.UpdateVisibilityOfButtons(true);
            }
        }

        #endregion //RichTextBox Save and Copy-Paste Help

        #region PowerPoint back-ups

        /// <summary>
        /// Opens PowerPoint, either with a new presentation based on the given template
        /// or as an empty application, and connects to its application events.
        /// </summary>
        /// <param name="powerPointTemplate">The template file to create the new presentation from.</param>
        private void CreateNewPowerPointPresentation(string powerPointTemplate)
        {
            // Only one external document at a time: the call returns if a Word document, Excel
            // workbook or presentation is already tracked. With an existing template file a
            // presentation is created from it; otherwise only the application is started. The
            // dialog then registers itself as sink for the application's event interface, keeping
            // the connection point and cookie for PresentationClose, and any exception re-enables
            // the buttons.
            try
            {
                if (wordDocument != null || excelWorkbook != null || powerPointPresentation != null)
                {
                    return;
                }

                // check if the contents of powerPointTemplate is not null or empty
                FileInfo fileInfo = null;
                if (powerPointTemplate != null && !powerPointTemplate.Equals(""))
                {
                    fileInfo = new FileInfo(powerPointTemplate);
                }

                if (fileInfo != null && fileInfo.Exists)
                {
                    UpdateVisibilityOfButtons(false);
                    powerPointPresentation = OfficeHelper.Instance.CreateNewPowerPointDocument(powerPointTemplate);

                    if (powerPointPresentation == null)
                    {
                        UpdateVisibilityOfButtons(true);
                        MessageBox.Show(((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.install.powerpointnotinstalled"),
                            ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                    else
                    {
                        #region Disable save-dialog

                        // Marks the new presentation as unsaved; PresentationClose later uses
                        // Saved to choose between SaveAs and SaveCopyAs.
                        powerPointPresentation.Saved = Office.MsoTriState.msoFalse;

                        #endregion

                        powerPointApplication = powerPointPresentation.Application;
                    }
                }
                else
                {
                    powerPointApplication = OfficeHelper.Instance.CreatePowerPointApplication(true);

                    if (powerPointApplication == null)
                    {
                        UpdateVisibilityOfButtons(true);
                        MessageBox.Show(((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.install.powerpointnotinstalled"),
                            ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pm.error"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                }

                #region Example from Microsoft

                // Get the reference to the ConnectionPointContainer object. This COM object will later 
                // be used to find the default event interface.
		        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer oContainer = powerPointApplication as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
        		
		        // The IID of the PowerPoint application events interface
		        Guid oGUID = typeof(PowerPoint.EApplication).GUID;

                // Ask the ConnectionPointContainer for the default event interface.
        		oContainer.FindConnectionPoint(ref oGUID, out m_oConnectionPoint);

		        // Set up advise with this class so that the application
		        // can send events to this class.
                m_oConnectionPoint.Advise(this, out m_Cookie);

                #endregion //Example from Microsoft
            }
            catch
            {
                this.UpdateVisibilityOfButtons(true);
            }
        }

        #endregion //PowerPoint

        /// <summary>
        /// Word quitting without a tracked document drops the application reference and re-enables
        /// the buttons.
        /// </summary>
        private void WordApplication_Quit()
        {
            if (this.wordDocument == null)
            {
                this.wordApplication = null;
                this.UpdateVisibilityOfButtons(true);
            }
        }

        /// <summary>
        /// The first new document becomes the tracked one; later documents in the same Word session
        /// are ignored but still keep the buttons disabled.
        /// </summary>
        private void WordApplication_NewDocument(Word.Document document)
        {
            this.UpdateVisibilityOfButtons(false);
            if (this.wordDocument == null)
            {
                this.wordDocument = document;
            }
        }

        /// <summary>
        /// Only the tracked document, matched by FullName, is captured. The related document is a
        /// clone of the current one or a new one with a new GUID and the Word document's name; a
        /// name not recognized as Word gets ".doc", so "Document1" becomes "Document1.doc". The
        /// document is saved into a temporary file, and the user is asked only when no document was
        /// attached or the checksums of the current and new objects differ.
        /// </summary>
        private void WordApplication_DocumentBeforeClose(Word.Document document, ref bool Cancel)
        {
            try
            {
                if (this.wordDocument == null || document.FullName != this.wordDocument.FullName)
                {
                    return;
                }
                
                RelatedDocumentDO rDocDO = null;
                if (this.relDocEditControl.CurrentRelatedDocument != null)
                {
                    rDocDO = (RelatedDocumentDO)this.relDocEditControl.CurrentRelatedDocument.Clone();
                }

                if (rDocDO == null)
                {
                    rDocDO = new RelatedDocumentDO();
                    rDocDO.NewGUID();
                    rDocDO.Filename = document.Name;
                }

                if (!RelatedDocumentHelper.IsWordDocument(rDocDO.Filename))
                {
                    rDocDO.Filename = rDocDO.Filename + ".doc";
                }
                rDocDO.DocumentType = RelatedDocumentHelper.GetDocumentTypeByFilename(rDocDO.Filename);

                string tempFile = FileManagement.GetTemporaryFile(rDocDO.Filename, true);

                // save document to the temporary file
                object fileName = tempFile;
                object missing = System.Reflection.Missing.Value;
                // SaveAs takes the file name and ten optional arguments, passed by reference as
                // Missing so Word uses its defaults.
                document.SaveAs(
                    ref fileName,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing,
                    ref missing);
                rDocDO.TemporaryFilename = tempFile;

                if (this.relDocEditControl.CurrentRelatedDocument == null
                    || this.relDocEditControl.CurrentRelatedDocument.SHA1Checksum != rDocDO.SHA1Checksum)
                {
                    OfficeHWND hWin32 = new OfficeHWND();
                    hWin32.WordApplication = document.Application;
                    DialogResult dr = MessageBox.Show(hWin32, formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE),
                        formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE_TITLE),MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        this.relDocEditControl.CurrentRelatedDocument = rDocDO;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, including errors, which are ignored above.
                this.wordDocument = null;              
                this.wordApplication = null;
                this.UpdateVisibilityOfButtons(true);
            }
        }

        /// <summary>
        /// The first new workbook becomes the tracked one; later workbooks are ignored.
        /// </summary>
        private void ExcelApplication_NewWorkbook(Excel.Workbook workbook)
        {
            UpdateVisibilityOfButtons(false);
            if (this.excelWorkbook == null)
            {
                this.excelWorkbook = workbook;
            }
        }

        /// <summary>
        /// Like the Word close handler, but the workbook is matched by Name, unsaved names get
        /// ".xls", and the user is always asked. The thread culture is set to en-US while Excel is
        /// called and restored to the system culture in the finally block, and errors are only
        /// logged.
        /// </summary>
        private void ExcelApplication_WorkbookBeforeClose(Excel.Workbook workbook, ref bool Cancel)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");

            try
            {
                if (this.excelWorkbook == null || workbook.Name != this.excelWorkbook.Name)
                {
                    return;
                }

                RelatedDocumentDO rDocDO = null;
                if (this.relDocEditControl.CurrentRelatedDocument != null)
                {
                    rDocDO = (RelatedDocumentDO)this.relDocEditControl.CurrentRelatedDocument.Clone();
                }

                if (rDocDO == null)
                {
                    rDocDO = new RelatedDocumentDO();
                    rDocDO.NewGUID();
                    rDocDO.Filename = workbook.Name;
                }

                if (!RelatedDocumentHelper.IsExcelDocument(rDocDO.Filename))
                {
                    rDocDO.Filename = rDocDO.Filename + ".xls";
                }
                rDocDO.DocumentType = RelatedDocumentHelper.GetDocumentTypeByFilename(rDocDO.Filename);

                rDocDO.TemporaryFilename = FileManagement.GetTemporaryFile(rDocDO.Filename, true);

                // save workbook to the temporary file

                ExcelHelper.SaveWorkbook(workbook, rDocDO.TemporaryFilename);

                OfficeHWND hWin32 = new OfficeHWND();
                hWin32.ExcelApplication = workbook.Application;
                DialogResult dr = MessageBox.Show(hWin32, formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE),
                    formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dr == DialogResult.Yes)
                {
                    this.relDocEditControl.CurrentRelatedDocument = rDocDO;
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = CurrentSystemCulture.Instance.CultureInfo;
                
                this.excelWorkbook = null;
                this.excelApplication = null;
                this.UpdateVisibilityOfButtons(true);
            }
        }

        /// <summary>
        /// Sink method for the PowerPoint application events advised in
        /// CreateNewPowerPointPresentation; the DispId must match the event's member in that
        /// interface for the call to arrive here. The first new presentation becomes the tracked
        /// one.
        /// </summary>
        [DispId(2007)]
        public void NewPresentation(PowerPoint.Presentation presentation)
        {
            UpdateVisibilityOfButtons(false);
            if (this.powerPointPresentation == null)
            {
                this.powerPointPresentation = presentation;
            }
        }

        /// <summary>
        /// Captures the tracked presentation, matched by FullName, when it closes. A saved
        /// presentation is copied with SaveCopyAs so its own file stays put; an unsaved one is
        /// saved with SaveAs to the temporary file, and ".ppt" is appended to an unrecognized name.
        /// After the question the event connection is removed, the application COM object released,
        /// and the fields cleared in finally.
        /// </summary>
        [DispId(2004)]
        public void PresentationClose(PowerPoint.Presentation presentation)
        {
            try
            {
                if (this.powerPointPresentation == null || presentation.FullName != this.powerPointPresentation.FullName)
                {
                    return;
                }

                RelatedDocumentDO rDocDO = null;
                if (this.relDocEditControl.CurrentRelatedDocument != null)
                {
                    rDocDO = (RelatedDocumentDO)this.relDocEditControl.CurrentRelatedDocument.Clone();
                }
                if (rDocDO == null)
                {
                    rDocDO = new RelatedDocumentDO();
                    rDocDO.NewGUID();
                    rDocDO.Filename = presentation.Name;
                }

                if (!RelatedDocumentHelper.IsPowerPointDocument(rDocDO.Filename))
                {
                    rDocDO.Filename = rDocDO.Filename + ".ppt";
                }
                rDocDO.DocumentType = RelatedDocumentHelper.GetDocumentTypeByFilename(rDocDO.Filename);

                rDocDO.TemporaryFilename = FileManagement.GetTemporaryFile(rDocDO.Filename, true);

                // save presentation to the temporary file
                if (presentation.Saved == Office.MsoTriState.msoTrue) // presentation was saved -> save copy!
                {
                    presentation.SaveCopyAs(rDocDO.TemporaryFilename, PowerPoint.PpSaveAsFileType.ppSaveAsDefault,
                        Office.MsoTriState.msoTrue);
                }
                else
                {
                    presentation.SaveAs(rDocDO.TemporaryFilename, PowerPoint.PpSaveAsFileType.ppSaveAsDefault,
                        Office.MsoTriState.msoTrue);
                }

                OfficeHWND hWin32 = new OfficeHWND();
                hWin32.PowerPointApplication = presentation.Application;
                DialogResult dr = MessageBox.Show(hWin32, formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE),
                    formResourceManager.GetStringValueOrNull(QUESTION_OFFICE_SAVE_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (dr == DialogResult.Yes)
                {
                    this.relDocEditControl.CurrentRelatedDocument = rDocDO;
                }

                m_oConnectionPoint.Unadvise(m_Cookie);
                Marshal.ReleaseComObject(powerPointApplication);
                GC.Collect();
            }
            catch(Exception ex)
            {
                ExceptionUtil.Instance.ShowException(ex);
            }
            finally
            {
                this.powerPointApplication = null;
                this.powerPointPresentation = null;
                this.UpdateVisibilityOfButtons(true);
            }
        }

        /// <summary>
        /// Disables the editing buttons and OK while an external Office document is open; enabling
        /// them also flags a visibility refresh for the next timer tick.
        /// </summary>
        private void UpdateVisibilityOfButtons(bool enabled)
        {
            this.buttonReset.Enabled = enabled;
            this.buttonEdit.Enabled = enabled;
            this.buttonRelate.Enabled = enabled;
            this.buttonImport.Enabled = enabled;
            this.buttonOK.Enabled = enabled;
            if (enabled)
            {
                this.updateVisibilityOfControls = true;
            }
        }

        /// <summary>
        /// Shows each button or sub-control only where it applies: Import only on the RTF sub-tab,
        /// Edit on RTF or on a related document that exists, Relate and relDocNewControl only on
        /// the related document sub-tab without a document, relDocEditControl only with one.
        /// Decimal places are hidden for currency, whose digits come from the culture.
        /// </summary>
        private void UpdateVisibilityOfControls()
        {
            this.buttonImport.Visible = (tabControl.SelectedTab == tabPageDoc)
                                        && (tabControlDoc.SelectedTab == tabPageRTF);

            this.buttonEdit.Visible = (tabControl.SelectedTab == tabPageDoc)
                                      && ((tabControlDoc.SelectedTab == tabPageRTF)
                                          || ((tabControlDoc.SelectedTab == tabPageRelatedDoc)
                                              && (relDocEditControl.CurrentRelatedDocument != null)));

            this.buttonRelate.Visible = (tabControl.SelectedTab == this.tabPageDoc)
                                        && (tabControlDoc.SelectedTab == this.tabPageRelatedDoc)
                                        && (relDocEditControl.CurrentRelatedDocument == null);
            relDocEditControl.Visible = (tabControl.SelectedTab == tabPageDoc)
                                        && (tabControlDoc.SelectedTab == tabPageRelatedDoc)
                                        && (relDocEditControl.CurrentRelatedDocument != null);
            relDocNewControl.Visible = (tabControl.SelectedTab == this.tabPageDoc)
                                        && (tabControlDoc.SelectedTab == this.tabPageRelatedDoc)
                                        && (relDocEditControl.CurrentRelatedDocument == null);

            if (comboBoxFormatType.SelectedItem.ToString() != this.formResourceManager.GetStringValueOrNull(FORMATTYPE_CURRENCY))
            {
                numericUpDownDecimalDigits.Visible = true;
                labelDecimalDigits.Visible = true;

            }
            else
            {
                numericUpDownDecimalDigits.Visible = false;
                labelDecimalDigits.Visible = false;
            }

            this.updateVisibilityOfControls = false;
        }

        /// <summary>
        /// The critical value can only be edited while the attribute is marked as KPI.
        /// </summary>
        private void checkBoxKPI_CheckedChanged(object sender, EventArgs e)
        {
            labelCriticalValue.Enabled = checkBoxKPI.Checked;
            textBoxCriticalValue.Enabled = checkBoxKPI.Checked;
        }

        /// <summary>
        /// Only for user attributes: maps the localized combo text back to a format type and
        /// applies default decimal places, 2 for Percent, 3 for Duration and the culture's currency
        /// digits for Currency, while None keeps the current count. Changing the count can raise
        /// numericUpDownDecimalDigits_ValueChanged, which switches between Integer and Float;
        /// value, critical value and deviation label are then reformatted.
        /// </summary>
        private void comboBoxFormatType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (uda == null)
            {
                return;
            }

            AttributeFormat.FormatType formatType = AttributeFormat.FormatType.NONE;
            
            if (comboBoxFormatType.SelectedItem.ToString() == formResourceManager.GetStringValueOrNull(FORMATTYPE_NONE))
            {
                formatType = AttributeFormat.FormatType.NONE;
            }
            else if (comboBoxFormatType.SelectedItem.ToString() == formResourceManager.GetStringValueOrNull(FORMATTYPE_CURRENCY))
            {
                formatType = AttributeFormat.FormatType.CURRENCY;
            }
            else if (comboBoxFormatType.SelectedItem.ToString() == formResourceManager.GetStringValueOrNull(FORMATTYPE_PERCENT))
            {
                formatType = AttributeFormat.FormatType.PERCENT;
            }
            else if (comboBoxFormatType.SelectedItem.ToString() == formResourceManager.GetStringValueOrNull(FORMATTYPE_DURATION))
            {
                formatType = AttributeFormat.FormatType.DURATION;
            }

            numericUpDownDecimalDigits.Visible = !(formatType == AttributeFormat.FormatType.CURRENCY);
            labelDecimalDigits.Visible = !(formatType == AttributeFormat.FormatType.CURRENCY);


            if (uda.Format != null)
            {
                uda.Format.Type = formatType;
                if (formatType == AttributeFormat.FormatType.PERCENT)
                {
                    numericUpDownDecimalDigits.Value = 2;
                }
                else if (formatType == AttributeFormat.FormatType.CURRENCY)
                {
                    numericUpDownDecimalDigits.Value = uda.Format.GetCurrencyFormatProvider().CurrencyDecimalDigits;
                }
                else if (formatType == AttributeFormat.FormatType.DURATION)
                {
                    numericUpDownDecimalDigits.Value = 3;
                }
                textBoxCriticalValue.Text = uda.Format.CriticalValueAsString;
            }            

            textBoxSimpleValue.Text = uda.ToString();

            numericUpDownStandardDeviation_ValueChanged(sender, e);
        }

        /// <summary>
        /// Replaces the formatted text with the raw value so it can be edited, except for durations
        /// which keep their formatted text; AcceptButton is cleared so Enter goes to
        /// textBoxSimpleValue_KeyDown.
        /// </summary>
        private void textBoxSimpleValue_Enter(object sender, EventArgs e)
        {
            if (textBoxSimpleValue.ReadOnly)
            {
                return;
            }
            
            if (uda != null)
            {                
                if (uda.Format == null)
                {
                    return;
                }

                if (uda.Format.Type != AttributeFormat.FormatType.DURATION)
                {
                    textBoxSimpleValue.Text = uda.Value.ToString();
                    textBoxSimpleValue.SelectAll();
                }                
            }
            else if (sda != null)
            {
                if (sda.Format == null)
                {
                    return;
                }

                if (sda.Format.Type != AttributeFormat.FormatType.DURATION)
                {
                    textBoxSimpleValue.Text = sda.Value.ToString();
                    textBoxSimpleValue.SelectAll();
                }
            }            
            
            this.AcceptButton = null;
        }

        private void textBoxSimpleValue_Leave(object sender, EventArgs e)
        {
            if (textBoxSimpleValue.ReadOnly)
            {
                return;
            }
            
            if (uda != null && uda.Format != null)
            {
                try
                {
                    if (uda.Format.Type == AttributeFormat.FormatType.DURATION)
                    {
                        uda.ChangeValue(AttributeFormat.ConvertDurationToDouble(textBoxSimpleValue.Text));
                    }
                    else
                    {
                        uda.ChangeValue(Convert.ToDouble(textBoxSimpleValue.Text));
                    }
                }
                catch
                {
                    uda.ChangeValue(0);
                }                
                textBoxSimpleValue.Text = uda.ToString();
            }
            else if (sda != null && sda.Format != null)
            {
                try
                {
                    if (sda.Format.Type == AttributeFormat.FormatType.DURATION)
                    {
                        sda.Value = AttributeFormat.ConvertDurationToDouble(textBoxSimpleValue.Text);
                    }
                    else
                    {
                        sda.Value = Convert.ToDouble(textBoxSimpleValue.Text);
                    }
                }
                catch
                {
                    sda.Value = 1;
                }
                textBoxSimpleValue.Text = sda.ToString();
            }

            numericUpDownStandardDeviation_ValueChanged(sender, e);

            this.AcceptButton = this.buttonOK;
        }

        /// <summary>
        /// Enter commits the typed value first and then runs the OK logic, because AcceptButton was
        /// cleared on entering the box.
        /// </summary>
        private void textBoxSimpleValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                textBoxSimpleValue_Leave(sender, e);
                buttonOK_Click(sender, e);
            }
        }

        /// <summary>
        /// Checking sets the value to the neutral 0 or 1 and validates any formula already typed.
        /// Unchecking evaluates the formula once, keeps the result as a fixed value and removes the
        /// formula from the format, falling back to 0 or 1 if parsing fails. The value box becomes
        /// read-only and the formula group enabled exactly while the box is checked.
        /// </summary>
        private void checkBoxValue_CheckedChanged(object sender, EventArgs e)
        {
            if(checkBoxValueCalculated.Checked)
            {
                if(uda != null)
                {
                    uda.ChangeValue(0);
                }
                else if(sda != null)
                {
                    sda.Value = 1;
                }
                if(textBoxCalculatedValue.Text != string.Empty)
                {
                    buttonValidateCalculatedValue_Click(null,null);
                }
            }
            else
            {
                try 
                {
                    if(textBoxCalculatedValue.Text != string.Empty)
                    {
                        if(uda != null)
                        {
                            uda.Format.Formula = CalcValueGetAttributeFormula();
                            uda.ChangeValue(uda.Format.Formula.Parse());
                        }
                        else if(sda != null)
                        {
                            sda.Format.Formula = CalcValueGetAttributeFormula();
                            sda.Value = sda.Format.Formula.Parse();
                        }
                    }
                }
                catch 
                {
                    if(uda != null)
                    {
                        uda.ChangeValue(0);
                    }
                    else if(sda != null)
                    {
                        sda.Value = 1;
                    }
                }
                if (uda != null && uda.Format != null)
                {
                    uda.Format.Formula = null;
                }
                if (sda != null && sda.Format != null)
                {
                    sda.Format.Formula = null;
                }
            }
            if(uda != null)
            {
                textBoxSimpleValue.Text = uda.ToString();
            }
            else if(sda != null)
            {
                textBoxSimpleValue.Text = sda.ToString();
            }
            textBoxSimpleValue.ReadOnly = checkBoxValueCalculated.Checked;
            groupBoxCalculatedValue.Enabled = checkBoxValueCalculated.Checked;
        }

        /// <summary>
        /// Collects each brace-delimited variable in order of appearance: "{A.x}+{B.y}*2" gives
        /// "{A.x}" and "{B.y}". An opening brace with no closing brace after it ends the scan, and
        /// "{a{b}" yields the single entry "{a{b}" because the closing brace is searched from the
        /// first opening one.
        /// </summary>
        private string[] CalcValueGetAllVariables()
        {
            ArrayList variables = new ArrayList();
            string all = textBoxCalculatedValue.Text;
            for(int i=0; i>=0 && i<all.Length;)
            {
                int index = all.IndexOf("{",i);
                if(index <= -1) break;
                int index2 = all.IndexOf("}",index);
                if(index2 <= -1) break;
                variables.Add(all.Substring(index,index2-index+1));
                i=index2;
            }
            return (string[]) variables.ToArray(typeof(string));
        }

        private void CalcValueRemoveNonExistingAttributeRefs()
        {
            // The keys are copied first because a Hashtable cannot be changed while it is
            // enumerated; a binding is dropped once its variable text no longer occurs in the
            // formula.
            foreach(string key in new ArrayList(attributeRefs.Keys))
            {
                if(textBoxCalculatedValue.Text.IndexOf(key) == -1)
                {
                    attributeRefs.Remove(key);
                }
            }
        }
        
        private AttributeFormula CalcValueGetAttributeFormula()
        {
            string formula = textBoxCalculatedValue.Text;
            foreach(DictionaryEntry entry in attributeRefs)
            {
                formula = formula.Replace((string) entry.Key,(string) entry.Key + "@" + (string) entry.Value);
            }
            return new AttributeFormula(formula);
        }

        /// <summary>
        /// Builds a variable name from the holder's display text without spaces and the attribute's
        /// full name, for example "{Checkorder.Cost}" for holder "Check order"; if taken it tries
        /// "{Checkorder.Cost (2)}", then (3), and so on. Stale bindings are pruned first so names
        /// whose text was deleted can be reused.
        /// </summary>
        private string CalcValueGetFreeVariable(UserDefinedAttribute uda)
        {
            CalcValueRemoveNonExistingAttributeRefs();

            string attrVar = "{" + uda.AttributeHolder.DisplayText.Replace(" ","") + "." + uda.FullQualifiedName + "}";
            int i = 2;
            while(attributeRefs.ContainsKey(attrVar))
            {
                attrVar = "{" + uda.AttributeHolder.DisplayText.Replace(" ","") + "." + uda.FullQualifiedName + " (" + i + ")}";
                i++;
            }
            return attrVar;
        }

        /// <summary>
        /// System-attribute twin of the method above, using the same naming scheme.
        /// </summary>
        private string CalcValueGetFreeVariable(SystemDefinedAttribute sda)
        {
            CalcValueRemoveNonExistingAttributeRefs();

            string attrVar = "{" + sda.AttributeHolder.DisplayText.Replace(" ","") + "." + sda.FullQualifiedName + "}";
            int i = 2;
            while(attributeRefs.ContainsKey(attrVar))
            {
                attrVar = "{" + sda.AttributeHolder.DisplayText.Replace(" ","") + "." + sda.FullQualifiedName + " (" + i + ")}";
                i++;
            }
            return attrVar;
        }

        /// <summary>
        /// Tells textBoxCalculatedValue_SelectionChanged to keep the bindings while the text is
        /// being replaced, so a selection change raised while the box is briefly empty does not
        /// find every variable missing and drop its binding.
        /// </summary>
        private bool doNotRemoveVars = false;
        /// <summary>
        /// Rewrites the formula as plain text with tabs turned into spaces and font and colours
        /// reset, clearing earlier highlighting.
        /// </summary>
        private void CalcValueRemoveFormatting()
        {
            string txtCopy = textBoxCalculatedValue.Text;
            txtCopy = txtCopy.Replace("\t"," "); // remove tab
            doNotRemoveVars = true;
            textBoxCalculatedValue.ResetText();
            doNotRemoveVars = false;
            textBoxCalculatedValue.ResetBackColor();
            textBoxCalculatedValue.ResetFont();
            textBoxCalculatedValue.ResetForeColor();
            textBoxCalculatedValue.Text = txtCopy;
        }

        /// <summary>
        /// Colours each braced variable red when it has no binding or its reference no longer
        /// resolves in ElementModel, dark green otherwise. It moves the selection through the text,
        /// so callers that care save and restore the caret, as textBoxCalculatedValue_KeyUp does.
        /// </summary>
        private void CalcValueHighlightVariables()
        {
            CalcValueRemoveFormatting();
            for(int i=0;i>=0 && i<textBoxCalculatedValue.Text.Length;)
            {
                int begin = textBoxCalculatedValue.Text.IndexOf("{",i);
                if(begin <= -1) break;
                int end = textBoxCalculatedValue.Text.IndexOf("}",begin);
                if(end <= -1) break;
                textBoxCalculatedValue.SelectionStart = begin;
                textBoxCalculatedValue.SelectionLength = end-begin+1;
                string refVar = textBoxCalculatedValue.SelectedText;
                if(!attributeRefs.ContainsKey(refVar))
                {
                    textBoxCalculatedValue.SelectionColor = Color.Red;
                }
                else 
                {
                    if (AttributeFormula.GetAttributeByRef((string) attributeRefs[refVar], visioDocument.ElementModel) == null)
                    {
                        textBoxCalculatedValue.SelectionColor = Color.Red;
                    }
                    else
                    {
                        textBoxCalculatedValue.SelectionColor = Color.DarkGreen;
                    }
                }
                textBoxCalculatedValue.SelectionStart = end+1;
                textBoxCalculatedValue.SelectionLength = 0;
                i=end;
            }
        }

        /// <summary>
        /// Counts opening and closing braces together: "{A}+{B}" gives 4.
        /// textBoxCalculatedValue_KeyUp re-highlights only when this number changes, rather than
        /// after every key.
        /// </summary>
        private int lastNumberOfBraces;
        private int CalcValueGetNumberOfBraces()
        {
            int numberOfBraces = 0;
            for (int i = textBoxCalculatedValue.Text.IndexOf("{"); i >= 0; i = textBoxCalculatedValue.Text.IndexOf("{", i + 1))
            {
                numberOfBraces++;
            }
            for (int i = textBoxCalculatedValue.Text.IndexOf("}"); i >= 0; i = textBoxCalculatedValue.Text.IndexOf("}", i + 1))
            {
                numberOfBraces++;
            }
            return numberOfBraces;
        }

        /// <summary>
        /// Binds a new variable to the chosen attribute and inserts it after the current selection
        /// without replacing the selected text: with "1+" and the caret at 2, "{X.Cost}" gives
        /// "1+{X.Cost}" and the caret moves to 10. Highlighting is refreshed through the KeyUp
        /// handler.
        /// </summary>
        private void CalcValueAdd(UserDefinedAttribute uda)
        {
            string attrRef = uda.ReferenceAsString;
            string attrVar = CalcValueGetFreeVariable(uda);
            attributeRefs.Add(attrVar,attrRef);
            string calc = textBoxCalculatedValue.Text;
            int index = textBoxCalculatedValue.SelectionStart + textBoxCalculatedValue.SelectionLength;
            calc = calc.Insert(index,attrVar);
            doNotRemoveVars = true;
            textBoxCalculatedValue.Text = calc;
            doNotRemoveVars = true;
            textBoxCalculatedValue_KeyUp(null,null);
            textBoxCalculatedValue.Focus();
            textBoxCalculatedValue.SelectionStart = index + attrVar.Length;
            textBoxCalculatedValue.SelectionLength = 0;
        }

        /// <summary>
        /// System-attribute twin of the method above.
        /// </summary>
        private void CalcValueAdd(SystemDefinedAttribute sda)
        {
            string attrRef = sda.ReferenceAsString;
            string attrVar = CalcValueGetFreeVariable(sda);
            attributeRefs.Add(attrVar,attrRef);
            string calc = textBoxCalculatedValue.Text;
            int index = textBoxCalculatedValue.SelectionStart + textBoxCalculatedValue.SelectionLength;
            calc = calc.Insert(index,attrVar);
            doNotRemoveVars = true;
            textBoxCalculatedValue.Text = calc;
            doNotRemoveVars = true;
            textBoxCalculatedValue_KeyUp(null,null);
            textBoxCalculatedValue.Focus();
            textBoxCalculatedValue.SelectionStart = index + attrVar.Length;
            textBoxCalculatedValue.SelectionLength = 0;
        }

        /// <summary>
        /// Re-highlights, then lists every variable that has no binding or whose reference no
        /// longer resolves; returns false after showing that list, true when there is none.
        /// </summary>
        private bool CalcValueCheckForUnboundVars()
        {
            CalcValueHighlightVariables();
            string unboundVars = string.Empty;
            foreach(string var in CalcValueGetAllVariables())
            {
                if(!attributeRefs.ContainsKey(var))
                {
                    unboundVars += "\n" + var;
                }
                else if(AttributeFormula.GetAttributeByRef((string) attributeRefs[var],visioDocument.ElementModel) == null)
                {
                    unboundVars += "\n" + var;
                }
            }
            if(unboundVars.Length > 0)
            {
                MessageBox.Show(this,this.formResourceManager.GetStringValueOrNull(ERROR_VALUE_VALIDATION_UNBOUNDVARS).Replace("{0}","\n" + unboundVars + "\n\n"),
                    this.formResourceManager.GetStringValueOrNull(ERROR_VALUE_VALIDATION_TITLE),MessageBoxButtons.OK,MessageBoxIcon.Stop);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the braced variable containing the caret or selection: in "{A}+1" the braces sit
        /// at 0 and 2, so a caret at 1 or 2 returns "{A}", while a caret at 0, before the brace, or
        /// at 3 returns an empty string.
        /// </summary>
        private string CalcValueGetSelectedVariable()
        {
            string attrVar = string.Empty;
            string all = textBoxCalculatedValue.Text;
            for(int i=0; i>=0 && i<all.Length;)
            {
                int begin = all.IndexOf("{",i);
                if(begin <= -1) break;
                int end = all.IndexOf("}",begin);
                if(end <= -1) break;
                if(textBoxCalculatedValue.SelectionStart > begin && textBoxCalculatedValue.SelectionStart+textBoxCalculatedValue.SelectionLength <= end) //mouse or cursor is inbetween var
                {
                    attrVar = all.Substring(begin,end-begin+1);
                    break;
                }
                i=end;
            }
            return attrVar;
        }

        /// <summary>
        /// Fills the info label for the variable under the caret with the bound element's name, id
        /// and first shape's page plus the attribute's full name and formatted value, or with
        /// not-found texts carrying the element id or attribute name from the reference; the label
        /// is cleared for no variable or an unbound one.
        /// </summary>
        private void CalcValueUpdateUDAInfo()
        {
            string attrVar = CalcValueGetSelectedVariable();
           
            if(attrVar != string.Empty) // selected variable
            {
                string attrRef = (string) attributeRefs[attrVar];
                if(attrRef != null && attrRef != string.Empty) // variable refers to an attribute
                {
                    BPMNElement element = AttributeFormula.GetElementByRef(attrRef,visioDocument.ElementModel);
                    object attr = AttributeFormula.GetAttributeByRef(attrRef,visioDocument.ElementModel);
                    string elementInfo;
                    if(element != null)
                    {
                        elementInfo = this.formResourceManager.GetStringValueOrEmpty(VALUE_CALCULATED_ELEMENT);
                        elementInfo = elementInfo.Replace("{0}",((BPMNObject) element).DisplayText);
                        elementInfo = elementInfo.Replace("{1}",((BPMNObject) element).GetId());
                        elementInfo = elementInfo.Replace("{2}",element.PMShapes[0].PMPage.Name);                       
                    }
                    else
                    {
                        elementInfo = this.formResourceManager.GetStringValueOrEmpty(VALUE_CALCULATED_ELEMENT_NOTFOUND);
                        elementInfo = elementInfo.Replace("{0}",AttributeFormula.GetElementIdByRef(attrRef,visioDocument.ElementModel));
                    }

                    string attrInfo;
                    if(attr != null)
                    {
                        attrInfo = this.formResourceManager.GetStringValueOrEmpty(VALUE_CALCULATED_ATTRIBUTE);
                        if(attr is UserDefinedAttribute)
                        {
                            attrInfo = attrInfo.Replace("{0}",((UserDefinedAttribute) attr).FullQualifiedName);
                            attrInfo = attrInfo.Replace("{1}",((UserDefinedAttribute) attr).ToString());
                        }
                        else
                        {
                            attrInfo = attrInfo.Replace("{0}",((SystemDefinedAttribute) attr).FullQualifiedName);
                            attrInfo = attrInfo.Replace("{1}",((SystemDefinedAttribute) attr).ToString());
                        }
                    }
                    else
                    {
                        attrInfo = this.formResourceManager.GetStringValueOrEmpty(VALUE_CALCULATED_ATTRIBUTE_NOTFOUND);
                        attrInfo = attrInfo.Replace("{0}",AttributeFormula.GetAttributeFullnameByRef(attrRef,visioDocument.ElementModel));
                    }

                    labelCalculatedValueInfo.Text = elementInfo + "\n" + attrInfo;
                }
                else
                {
                    labelCalculatedValueInfo.Text = string.Empty;
                }
            }
            else
            {
                labelCalculatedValueInfo.Text = string.Empty;
            }
        }

        /// <summary>
        /// While the formula box has focus Enter runs validation instead of OK.
        /// </summary>
        private void textBoxCalculatedValue_Enter(object sender, EventArgs e)
        {
            AcceptButton = this.buttonValidateCalculatedValue;
        }

        private void textBoxCalculatedValue_Leave(object sender, EventArgs e)
        {
            AcceptButton = this.buttonOK;
        }

        /// <summary>
        /// Text seen by the previous KeyUp, used to detect edits that make an earlier validation
        /// result stale.
        /// </summary>
        private string lastText;
        /// <summary>
        /// Re-highlights after Ctrl+V, on the Ctrl key itself, or when the brace count changed,
        /// then restores the caret that highlighting moved. Any change to the text clears the
        /// validation icon. Code calls it with null arguments, in which case only the brace-count
        /// test can trigger highlighting.
        /// </summary>
        private void textBoxCalculatedValue_KeyUp(object sender, KeyEventArgs e)
        {
            int textBoxSelStart = textBoxCalculatedValue.SelectionStart;
            int textBoxSelLength = textBoxCalculatedValue.SelectionLength;
            if ((e != null && e.Control && e.KeyCode == Keys.V)
                ||
                (e != null && e.KeyCode == Keys.ControlKey)
                ||
                (CalcValueGetNumberOfBraces() != this.lastNumberOfBraces)
               )
            {
                CalcValueHighlightVariables();
            }
            lastNumberOfBraces = CalcValueGetNumberOfBraces();
            textBoxCalculatedValue.SelectionStart = textBoxSelStart;
            textBoxCalculatedValue.SelectionLength = textBoxSelLength;
            if(lastText != textBoxCalculatedValue.Text)
            {
                buttonValidateCalculatedValue.ImageIndex = -1;
            }
            lastText = textBoxCalculatedValue.Text;
        }

        private void textBoxCalculatedValue_SelectionChanged(object sender, EventArgs e)
        {
            #region Check for referenced Value and default Font

            // With an empty selection the typing style is reset to black and the box font, so new
            // text does not take the colour of a neighbouring variable.
            if (this.textBoxCalculatedValue.SelectionLength == 0)
            {
                this.textBoxCalculatedValue.SelectionColor = Color.Black;
                this.textBoxCalculatedValue.SelectionFont = this.textBoxCalculatedValue.Font;
            }

            #endregion

            #region Update Buttons & Tooltips

            string selectedItem = CalcValueGetSelectedVariable();

            // The button reads reassign for a bound variable, assign for an unbound one and insert
            // when the caret is outside any variable.
            if (selectedItem != string.Empty && attributeRefs.ContainsKey(selectedItem))
            {
                this.buttonInsertOrAssignValue.Text = formResourceManager.GetStringValueOrNull(VALUE_BUTTON_REASSIGNVALUE_TEXT);
                this.toolTip.SetToolTip(this.buttonInsertOrAssignValue,formResourceManager.GetStringValueOrNull(VALUE_BUTTON_REASSIGNVALUE_TOOLTIP));
            }
            else if (selectedItem != string.Empty && !attributeRefs.ContainsKey(selectedItem))
            {
                this.buttonInsertOrAssignValue.Text = formResourceManager.GetStringValueOrNull(VALUE_BUTTON_ASSIGNVALUE_TEXT);
                this.toolTip.SetToolTip(this.buttonInsertOrAssignValue,formResourceManager.GetStringValueOrNull(VALUE_BUTTON_ASSIGNVALUE_TOOLTIP));
            }
            else
            {
                this.buttonInsertOrAssignValue.Text = formResourceManager.GetStringValueOrNull(VALUE_BUTTON_INSERTVALUE_TEXT);
                this.toolTip.SetToolTip(this.buttonInsertOrAssignValue,formResourceManager.GetStringValueOrNull(VALUE_BUTTON_INSERTVALUE_TOOLTIP));
            }

            // Bindings are pruned on every selection change unless a replacement of the text is in
            // progress.
            if (!doNotRemoveVars)
            {
                CalcValueRemoveNonExistingAttributeRefs();
            }
            CalcValueUpdateUDAInfo();

            #endregion
        }

        /// <summary>
        /// With the caret inside a variable the user picks an attribute to bind or rebind that
        /// name; otherwise a picked attribute is inserted as a new variable. The picker is told the
        /// attribute being edited, the system attribute when no user attribute is set.
        /// </summary>
        private void buttonInsertOrAssignValue_Click(object sender, EventArgs e)
        {
            string selectedItem = CalcValueGetSelectedVariable();
            if(selectedItem != string.Empty)
            {
                SheetHandling.SelectAttributeForm form = new PelvoLin.ProcessModeler.Addin.SheetHandling.SelectAttributeForm(visioDocument);
                form.Text = form.Text + " " + selectedItem;
                if(this.uda != null)
                {
                    form.SetCurrentAttribute(this.uda);
                }
                else
                {
                    form.SetCurrentAttribute(this.sda);
                }
                if(form.ShowDialog(this) == DialogResult.OK)
                {
                    string attrRef;
                    if(form.SelectedAttribute is UserDefinedAttribute)
                    {
                        attrRef = ((UserDefinedAttribute) form.SelectedAttribute).ReferenceAsString;
                    }
                    else 
                    {
                        attrRef = ((SystemDefinedAttribute) form.SelectedAttribute).ReferenceAsString;
                    }
                    if(attributeRefs.ContainsKey(selectedItem))
                    {
                        attributeRefs.Remove(selectedItem);
                    }
                    attributeRefs.Add(selectedItem,attrRef);
                    CalcValueHighlightVariables();
                }
            }
            else
            {
                SheetHandling.SelectAttributeForm form = new PelvoLin.ProcessModeler.Addin.SheetHandling.SelectAttributeForm(visioDocument);
                if(this.uda != null)
                {
                    form.SetCurrentAttribute(this.uda);
                }
                else
                {
                    form.SetCurrentAttribute(this.sda);
                }
                if(form.ShowDialog(this) == DialogResult.OK)
                {
                    if(form.SelectedAttribute is UserDefinedAttribute)
                    {
                        CalcValueAdd((UserDefinedAttribute) form.SelectedAttribute);
                    }
                    else if(form.SelectedAttribute is SystemDefinedAttribute)
                    {
                        CalcValueAdd((SystemDefinedAttribute) form.SelectedAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for an attribute for each unbound variable, skipping any the user cancels, then
        /// stores the formula in the format and shows the resulting value. If every variable
        /// resolves, the formula is parsed and the success icon shown; a parse error is shown as a
        /// message. The caret is restored afterwards because highlighting moves it.
        /// </summary>
        private void buttonValidateCalculatedValue_Click(object sender, EventArgs e)
        {
            int oldSelectionStart = textBoxCalculatedValue.SelectionStart;
            int oldSelectionLength = textBoxCalculatedValue.SelectionLength;
            
            foreach(string var in CalcValueGetAllVariables())
            {
                if(!attributeRefs.ContainsKey(var))
                {
                    SheetHandling.SelectAttributeForm form = new PelvoLin.ProcessModeler.Addin.SheetHandling.SelectAttributeForm(visioDocument);
                    form.Text = form.Text + " " + var;
                    if(this.uda != null)
                    {
                        form.SetCurrentAttribute(this.uda);
                    }
                    else
                    {
                        form.SetCurrentAttribute(this.sda);
                    }
                    if(form.ShowDialog(this) == DialogResult.OK)
                    {
                        string attrRef;
                        if(form.SelectedAttribute is UserDefinedAttribute)
                        {
                            attrRef = ((UserDefinedAttribute) form.SelectedAttribute).ReferenceAsString;
                        }
                        else 
                        {
                            attrRef = ((SystemDefinedAttribute) form.SelectedAttribute).ReferenceAsString;
                        }
                        attributeRefs.Add(var,attrRef);
                    }
                }
                CalcValueHighlightVariables();
            }
            textBoxCalculatedValue.SelectionStart = oldSelectionStart;
            textBoxCalculatedValue.SelectionLength = oldSelectionLength;
            if(this.uda != null)
            {
                uda.Format.Formula = CalcValueGetAttributeFormula();
            }
            else
            {
                sda.Format.Formula = CalcValueGetAttributeFormula();
            }
            try    
            {
                if(this.uda != null)
                {
                    textBoxSimpleValue.Text = uda.ToString();
                }
                else
                {
                    textBoxSimpleValue.Text = sda.ToString();
                }
                if(CalcValueCheckForUnboundVars())
                {
                    if(this.uda != null)
                    {
                        uda.Format.Formula.Parse();
                    }
                    else
                    {
                        sda.Format.Formula.Parse();
                    }
                    buttonValidateCalculatedValue.ImageIndex = 5;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message,((ResourceHelper) CoreResourceHelper.Instance).GetStringValue("pm.attribute.parse.error"),MessageBoxButtons.OK,MessageBoxIcon.Stop);
            }
            
            textBoxCalculatedValue.SelectionStart = oldSelectionStart;
            textBoxCalculatedValue.SelectionLength = oldSelectionLength;
        }

        /// <summary>
        /// Same pattern as textBoxSimpleValue_Enter, for the critical value of the format.
        /// </summary>
        private void textBoxCriticalValue_Enter(object sender, EventArgs e)
        {
            if (!textBoxCriticalValue.Enabled || textBoxCriticalValue.ReadOnly)
            {
                return;
            }

            if (uda != null)
            {
                if (uda.Format == null)
                {
                    return;
                }
                if (uda.Format.Type != AttributeFormat.FormatType.DURATION)
                {
                    textBoxCriticalValue.Text = uda.Format.CriticalValue.ToString();
                    textBoxCriticalValue.SelectAll();
                }
            }
            else if (sda != null)
            {
                if (sda.Format == null)
                {
                    return;
                }

                if (sda.Format.Type != AttributeFormat.FormatType.DURATION)
                {
                    textBoxCriticalValue.Text = sda.Format.CriticalValue.ToString();
                    textBoxCriticalValue.SelectAll();
                }
            }

            this.AcceptButton = null;
        }

        /// <summary>
        /// Parses the critical value like the simple value, durations through
        /// ConvertDurationToDouble, and falls back to 0 when parsing fails, then shows it formatted
        /// again.
        /// </summary>
        private void textBoxCriticalValue_Leave(object sender, EventArgs e)
        {
            if (!textBoxCriticalValue.Enabled || textBoxCriticalValue.ReadOnly)
            {
                return;
            }

            AttributeFormat format = null;
            if (uda != null)
            {
                 format = uda.Format;
            }
            else if (sda != null)
            {
                format = sda.Format;
            }

            if (format == null)
            {
                return;
            }

            try
            {
                if (format.Type == AttributeFormat.FormatType.DURATION)
                {
                    format.CriticalValue = AttributeFormat.ConvertDurationToDouble(textBoxCriticalValue.Text);
                }
                else
                {
                    format.CriticalValue = Convert.ToDouble(textBoxCriticalValue.Text);
                }
            }
            catch
            {
                format.CriticalValue = 0;
            }

            textBoxCriticalValue.Text = format.CriticalValueAsString;

            this.AcceptButton = this.buttonOK;
        }

        /// <summary>
        /// For user attributes 0 decimal places means type "Integer" and any other count "Float",
        /// so 2 places makes the attribute Float; value, critical value and deviation label are
        /// then reformatted with the new count.
        /// </summary>
        private void numericUpDownDecimalDigits_ValueChanged(object sender, EventArgs e)
        {
            if (uda != null)
            {
                if (numericUpDownDecimalDigits.Value == 0)
                {
                    uda.ChangeType("Integer");
                }
                else
                {
                    uda.ChangeType("Float");
                }

                if (uda != null && uda.Format != null)
                {
                    uda.Format.DecimalPlaces = Convert.ToInt32(numericUpDownDecimalDigits.Value);
                }

                textBoxSimpleValue.Text = uda.ToString();
                textBoxCriticalValue.Text = uda.Format.CriticalValueAsString;

                numericUpDownStandardDeviation_ValueChanged(sender, e);
            }
            else if (sda != null)
            {
                if (sda != null && sda.Format != null)
                {
                    sda.Format.DecimalPlaces = Convert.ToInt32(numericUpDownDecimalDigits.Value);
                }

                textBoxSimpleValue.Text = sda.ToString();
                textBoxCriticalValue.Text = sda.Format.CriticalValueAsString;

                numericUpDownStandardDeviation_ValueChanged(sender, e);
            }
        }

        /// <summary>
        /// Forwards key presses so the attribute follows digits typed into the box without waiting
        /// for focus to leave.
        /// </summary>
        private void numericUpDownDecimalDigits_KeyUp(object sender, KeyEventArgs e)
        {
            this.numericUpDownDecimalDigits_ValueChanged(sender, e);
        }

        private void menuItemInsertOrAssignValue_Click(object sender, EventArgs e)
        {
            this.buttonInsertOrAssignValue_Click(sender, e);
        }

        private void menuItemCopyFormula_Click(object sender, EventArgs e)
        {
            string formulaText = CalcValueGetAttributeFormula().ToString();
            Clipboard.SetDataObject(formulaText);
        }

        /// <summary>
        /// Splits the clipboard formula into display text and bindings, inserts the text after the
        /// current selection and merges the bindings, overwriting a binding with the same variable
        /// name; any failure, such as clipboard content that is not text, is ignored.
        /// </summary>
        private void menuItemPasteFormula_Click(object sender, EventArgs e)
        {
            try
            {
                string clipboardFormulaText =
                    (String) Clipboard.GetDataObject().GetData(DataFormats.Text);
                Hashtable references;
                string text = PelvoLin.ProcessModeler.Core.ObjectModel.AttributeFormula.Init(clipboardFormulaText, out references);

                this.textBoxCalculatedValue.Text = this.textBoxCalculatedValue.Text.Insert(
                    this.textBoxCalculatedValue.SelectionStart + this.textBoxCalculatedValue.SelectionLength
                    , text);

                foreach (DictionaryEntry entry in references)
                {
                    this.attributeRefs[entry.Key] = entry.Value;                    
                }

                CalcValueHighlightVariables();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Rebuilds the three menu items with fresh MenuItem objects and handlers each time the
        /// menu opens.
        /// </summary>
        private void calcValueContextMenu_Popup(object sender, EventArgs e)
        {
            calcValueContextMenu.MenuItems.Clear();
            
            this.menuItemInsertOrAssignValue = new MenuItem();
            this.menuItemInsertOrAssignValue.Click += new System.EventHandler(this.menuItemInsertOrAssignValue_Click);
            this.menuItemInsertOrAssignValue.Text = formResourceManager.GetStringValueOrNull(VALUE_CALCULATED_CONTEXT_INSERTORASSIGNVALUE);
            this.menuItemInsertOrAssignValue.Enabled = true;
            calcValueContextMenu.MenuItems.Add(this.menuItemInsertOrAssignValue);

            this.menuItemCopyFormula = new MenuItem();
            this.menuItemCopyFormula.Click += new System.EventHandler(this.menuItemCopyFormula_Click);
            this.menuItemCopyFormula.Text = formResourceManager.GetStringValueOrNull(VALUE_CALCULATED_CONTEXT_COPYFORMULA);
            this.menuItemCopyFormula.Enabled = true;
            calcValueContextMenu.MenuItems.Add(this.menuItemCopyFormula);

            this.menuItemPasteFormula = new MenuItem();
            this.menuItemPasteFormula.Click += new System.EventHandler(this.menuItemPasteFormula_Click);
            this.menuItemPasteFormula.Text = formResourceManager.GetStringValueOrNull(VALUE_CALCULATED_CONTEXT_PASTEFORMULA);
            this.menuItemPasteFormula.Enabled = true;
            calcValueContextMenu.MenuItems.Add(this.menuItemPasteFormula);
        }

        /// <summary>
        /// Applies a refresh requested through updateVisibilityOfControls.
        /// </summary>
        private void timerUpdateVisibilityOfControls_Tick(object sender, EventArgs e)
        {
            if (updateVisibilityOfControls)
            {
                this.UpdateVisibilityOfControls();
            }
        }

        /// <summary>
        /// Unchecking sets the deviation to 0, so StandardDeviationInPercent becomes 0 and the
        /// label is hidden.
        /// </summary>
        private void checkBoxStandardDeviation_CheckedChanged(object sender, EventArgs e)
        {
            this.numericUpDownStandardDeviation.Enabled = this.checkBoxStandardDeviation.Checked;
            this.labelDeviationInfo.Visible = this.checkBoxStandardDeviation.Checked;
            if (!this.checkBoxStandardDeviation.Checked)
            {
                this.numericUpDownStandardDeviation.Value = 0;
            }
            numericUpDownStandardDeviation_ValueChanged(sender, e);
        }

        /// <summary>
        /// Stores the deviation fraction in the format and shows value times fraction in the label,
        /// formatted like the attribute: a value of 200 at 5 percent shows 10. A user attribute's
        /// clone is switched to Float before the product is stored.
        /// </summary>
        private void numericUpDownStandardDeviation_ValueChanged(object sender, EventArgs e)
        {
            double devValue = this.GetStandardDeviationValue();

            if (uda != null && uda.Format != null)
            {
                uda.Format.StandardDeviationInPercent = devValue;
                
                UserDefinedAttribute deviationUda = (UserDefinedAttribute) this.uda.Clone();
                deviationUda.ChangeType("Float");
                deviationUda.ChangeValue(Convert.ToDouble(deviationUda.Value) * devValue);
                labelDeviationInfo.Text = "(" + deviationUda.ToString() + ")";
            }
            else if (sda != null && sda.Format != null)
            {
                sda.Format.StandardDeviationInPercent = devValue;

                SystemDefinedAttribute deviationSda = (SystemDefinedAttribute) this.sda.Clone();
                deviationSda.Value = Convert.ToDouble(deviationSda.Value) * devValue;
                labelDeviationInfo.Text = "(" + deviationSda.ToString() + ")";
            }
        }

        /// <summary>
        /// Converts the percent shown to the fraction the format stores: 12.5 becomes 0.125, and
        /// the control's range of 0 to 1000 becomes 0 to 10; unchecked always gives 0.
        /// </summary>
        private double GetStandardDeviationValue()
        {
            if (!this.checkBoxStandardDeviation.Checked)
            {
                return 0;
            }

            return Convert.ToDouble(this.numericUpDownStandardDeviation.Value / 100);
        }

        /// <summary>
        /// Re-applies the deviation when focus leaves, covering a value typed without raising
        /// ValueChanged.
        /// </summary>
        private void numericUpDownStandardDeviation_Leave(object sender, EventArgs e)
        {
            this.numericUpDownStandardDeviation_ValueChanged(sender, e);
        }

        private void richTextBox_Load(object sender, EventArgs e)
        {

        }

        private void tabPageRTF_Click(object sender, EventArgs e)
        {
            
        }
	}
}
