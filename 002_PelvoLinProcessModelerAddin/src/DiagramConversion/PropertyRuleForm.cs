/*
 * Lets the user edit a MappingRuleEntry's property conditions against a list of Visio shapes, and
 * shows live which of those shapes the entry matches. The constructor renders one preview
 * thumbnail per shape, keeps only the tabs that suit the shape kind, can seed the entry from one
 * sample shape, and then loads the selected tab. Each tab fills itself on first selection: it
 * takes the union of values already in the entry and values read from the shapes, and lists them
 * as checkable items. Checking or unchecking an item, or changing a size range, changes the entry
 * at once and calls UpdateRules. UpdateRules rebuilds the rule list, syncs the preview with
 * IsMatch and updates the captions and the OK button. Only the description waits for OK; every
 * other edit is applied to the passed entry as it is made.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;

using Microsoft.Office.Interop.Visio;
using stdole;
using Color = System.Drawing.Color;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	/// <summary>
	/// Also implements ILocalizableForm: ResourceManagerBaseName, Components and
	/// GetFormResourceString are the members FormHelper's localization works through.
	/// </summary>
	public class PropertyRuleForm : System.Windows.Forms.Form, ILocalizableForm
	{
		#region fields

		/// <summary>
		/// Resource keys read in UpdateRules; the KEY_SHAPES string is used as a format with {0}
		/// for matching shapes and {1} for all shapes.
		/// </summary>
		private const string KEY_FORM = "form.text";
		private const string KEY_RULES = "rules.text";
		private const string KEY_PREVIEW = "preview.text";
		private const string KEY_SHAPES = "shapes.text";

		/// <summary>
		/// Set by LocalizeResources in the constructor; until then GetFormResourceString returns an
		/// empty string.
		/// </summary>
		private FormResourceManager formResourceManager;

		#region components

		private System.Windows.Forms.Panel panelButtons;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBoxLine;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageLine;
		private System.Windows.Forms.TabPage tabPageFill;
		private System.Windows.Forms.TabPage tabPageSize;
		private System.Windows.Forms.ListView listViewLineColor;
		private System.Windows.Forms.ColumnHeader columnLineColor;
		private System.Windows.Forms.ListView listViewLineWeight;
		private System.Windows.Forms.ColumnHeader columnLineWeight;
		private System.Windows.Forms.ListView listViewLinePattern;
		private System.Windows.Forms.ColumnHeader columnLineStyle;
		private System.Windows.Forms.ListBox listBoxRules;
		private System.Windows.Forms.GroupBox groupBoxProperties;
		private System.Windows.Forms.GroupBox groupBoxRules;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ImageList imageListLinePattern;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ListView listViewFillColor;
		private System.Windows.Forms.ImageList imageListFillColor;
		private System.Windows.Forms.ImageList imageListLineColor;
		private System.Windows.Forms.ImageList imageListFillPattern;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ListView listViewFillPattern;
		private System.Windows.Forms.ColumnHeader columnFillPattern;
		private System.Windows.Forms.ColumnHeader columnFillColor;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBoxWidth;
		private System.Windows.Forms.CheckBox checkBoxWidth;
		private System.Windows.Forms.CheckBox checkBoxHeight;
		/// <summary>
		/// The width and height slider controls are kept in step with the From/To up-downs by the
		/// ValueChanged handlers below, in both directions.
		/// </summary>
		private SizePropertyRuleControl sizePropertyRuleControlWidth;
		private System.Windows.Forms.NumericUpDown numericUpDownFromWidth;
		private System.Windows.Forms.NumericUpDown numericUpDownToWidth;
		private System.Windows.Forms.GroupBox groupBoxHeight;
		private System.Windows.Forms.NumericUpDown numericUpDownToHeight;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown numericUpDownFromHeight;
		private SizePropertyRuleControl sizePropertyRuleControlHeight;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ListView listViewPreview;
		private System.Windows.Forms.ImageList imageListPreview;
		private System.Windows.Forms.GroupBox groupBoxPreview;
		private System.Windows.Forms.TabPage tabPageLineEnds;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView listViewLineBegin;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.ListView listViewLineEnd;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ImageList imageListLineEnds;

		#endregion components

		/// <summary>
		/// Maps each Shape to its one preview ListViewItem, built once in the constructor, so
		/// UpdateRules can add and remove the same items without rendering the thumbnails again.
		/// </summary>
		private Hashtable previewListViewItems = new Hashtable();

		/// <summary>
		/// Every element is cast to Shape in foreach loops, so the list must hold only Shape
		/// objects.
		/// </summary>
		private ArrayList shapes;
		/// <summary>
		/// May be null; default rule values are taken from it only when it is set.
		/// </summary>
		private Shape initShape;
		/// <summary>
		/// Edited in place by every handler; the caller sees changes even if the dialog is
		/// cancelled.
		/// </summary>
		private MappingRuleEntry mappingRuleEntry;

		/// <summary>
		/// Used as sets: keys are candidate values and the stored values are always null. Writing
		/// through the indexer rather than Add means a value found twice is simply kept once.
		/// </summary>
		private Hashtable linePatterns = new Hashtable();
		private Hashtable lineWeights = new Hashtable();
		private Hashtable lineColors = new Hashtable();
		private Hashtable fillColors = new Hashtable();
		private Hashtable fillPatterns = new Hashtable();
		/// <summary>
		/// One entry per shape in shapes order, duplicates kept; handed to
		/// SizePropertyRuleControl.Init as the sizes to show.
		/// </summary>
		private ArrayList sizeWidths = new ArrayList();
		private ArrayList sizeHeights = new ArrayList();
		private Hashtable lineBegins = new Hashtable();
		private Hashtable lineEnds = new Hashtable();
			
		/// <summary>
		/// Each flag makes its tab load only once. It also makes the ItemCheck, CheckedChanged and
		/// ValueChanged handlers ignore events raised while the tab is still being filled.
		/// </summary>
		private bool lineTabLoaded;
		private bool fillTabLoaded;
		private bool sizeTabLoaded;
		private bool lineEndsTabLoaded;
		
		/// <summary>
		/// Lower bound for the To up-downs, so negative sizes cannot be entered there.
		/// </summary>
		private const decimal SizeMinimum = 0.0M;
		/// <summary>
		/// Equal to decimal.MaxValue, so the To up-downs have no practical upper limit.
		/// </summary>
		private const decimal SizeMaximum = 79228162514264337593543950335M;
		/// <summary>
		/// Precision of the size up-downs and sliders, and the exponent of the ±tolerance used when
		/// a sample shape seeds the size range.
		/// </summary>
		public const int SizeDecimalPlaces = 4;

		#endregion fields

		/// <summary>
		/// InitializeComponent must run first because every later step touches controls.
		/// Localization must come before UpdateRules, which reads the caption strings.
		/// </summary>
		public PropertyRuleForm(ArrayList shapes, Shape initShape, MappingRuleEntry mappingRuleEntry
			, bool is1DMasterShape)
		{
			this.shapes = shapes;
			this.initShape = initShape;
			this.mappingRuleEntry = mappingRuleEntry;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// apply edition enablement
			IconHelper.Instance.HandleEditionSensitivity(this);

			// Keeps the resource manager so the count captions can be localized later.
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// Only the To up-downs get bounds here; the From up-downs' Maximum follows the To
			// value at run time through the handlers.
			numericUpDownToWidth.Minimum = SizeMinimum;
			numericUpDownToWidth.Maximum = SizeMaximum;

			numericUpDownToHeight.Minimum = SizeMinimum;
			numericUpDownToHeight.Maximum = SizeMaximum;

			// Overrides the designer value with the shared constant so the up-downs, sliders and
			// tolerance all use one precision.
			numericUpDownFromWidth.DecimalPlaces = SizeDecimalPlaces;
			numericUpDownToWidth.DecimalPlaces = SizeDecimalPlaces;

			numericUpDownFromHeight.DecimalPlaces = SizeDecimalPlaces;
			numericUpDownToHeight.DecimalPlaces = SizeDecimalPlaces;

			// init name
			textBoxName.Text = mappingRuleEntry.Description;

			// Pattern and line-end list views use a value as an image index into these designer
			// image strips. The color lists get swatches built at load time.
			listViewLinePattern.SmallImageList = imageListLinePattern;
			listViewLineColor.SmallImageList = imageListLineColor;
			listViewFillColor.SmallImageList = imageListFillColor;
			listViewFillPattern.SmallImageList = imageListFillPattern;
			listViewLineBegin.SmallImageList = imageListLineEnds;
			listViewLineEnd.SmallImageList = imageListLineEnds;

			// Wait cursor while each shape's picture is rendered into a thumbnail.
			Cursor.Current = Cursors.WaitCursor;

			// init preview
			int index = 0;
			// The index counts in step with images added to imageListPreview, so each preview item
			// points at its own thumbnail.
			foreach(Shape shape in shapes)
			{
				imageListPreview.Images.Add(CreateShapeBitmap(shape, imageListPreview.ImageSize));

				// Hashtable.Add throws if the same Shape key is added twice.
				previewListViewItems.Add(shape, new ListViewItem(shape.Text, index));

				index++;
			}

			Cursor.Current = Cursors.Default;

			// A 1D master shape keeps the Line and Line Ends tabs and loses Size and Fill; any
			// other shape loses only Line Ends. Which Init*Tab methods can ever run depends on
			// this.
			if(is1DMasterShape)
			{
				tabControl.TabPages.Remove(tabPageSize);
				tabControl.TabPages.Remove(tabPageFill);

				tabControl.SelectedTab = tabPageLine;
			}
			else
			{
				tabControl.TabPages.Remove(tabPageLineEnds);

				tabControl.SelectedTab = tabPageSize;
			}

			// Seeds the entry from the sample shape before any tab loads, so the tabs show those
			// values checked.
			if(initShape != null)
				InitDefaultRuleProperties(is1DMasterShape);

			// Called here so the selected tab is loaded and the preview built at start.
			UpdateControls();

			// Sizes the single column of each list view to its current width.
			UpdateColumnSize();
		}

		#region properties

		/// <summary>
		/// Base name handed to FormHelper to find this form's localized strings.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get {return "PelvoLin.ProcessModeler.Addin.DiagramConversion.Resources.PropertyRuleForm";}
		}

		public IContainer Components
		{
			get {return components;}
		}

		/// <summary>
		/// Returns whatever the resource manager gives for the key, or an empty string before the
		/// manager is set.
		/// </summary>
		public string GetFormResourceString(string key)
		{
			if(formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}

			return "";
		}

		/// <summary>
		/// The entry being edited, which is the same object passed to the constructor.
		/// </summary>
		public MappingRuleEntry MappingRuleEntry
		{
			get {return mappingRuleEntry;}
		}

		#endregion properties

		/// <summary>
		/// Disposes the designer container, which owns the tooltip and image lists.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyRuleForm));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.numericUpDownToHeight = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownFromHeight = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownToWidth = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownFromWidth = new System.Windows.Forms.NumericUpDown();
			this.listViewLineColor = new System.Windows.Forms.ListView();
			this.columnLineColor = new System.Windows.Forms.ColumnHeader();
			this.listViewLineWeight = new System.Windows.Forms.ListView();
			this.columnLineWeight = new System.Windows.Forms.ColumnHeader();
			this.listViewLinePattern = new System.Windows.Forms.ListView();
			this.columnLineStyle = new System.Windows.Forms.ColumnHeader();
			this.listViewLineBegin = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.listViewLineEnd = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.listViewFillPattern = new System.Windows.Forms.ListView();
			this.columnFillPattern = new System.Windows.Forms.ColumnHeader();
			this.listViewFillColor = new System.Windows.Forms.ListView();
			this.columnFillColor = new System.Windows.Forms.ColumnHeader();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.groupBoxLine = new System.Windows.Forms.GroupBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageSize = new System.Windows.Forms.TabPage();
			this.groupBoxHeight = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.sizePropertyRuleControlHeight = new SizePropertyRuleControl();
			this.label12 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.checkBoxHeight = new System.Windows.Forms.CheckBox();
			this.groupBoxWidth = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.sizePropertyRuleControlWidth = new SizePropertyRuleControl();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.checkBoxWidth = new System.Windows.Forms.CheckBox();
			this.tabPageLine = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPageLineEnds = new System.Windows.Forms.TabPage();
			this.label11 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.tabPageFill = new System.Windows.Forms.TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.listBoxRules = new System.Windows.Forms.ListBox();
			this.groupBoxProperties = new System.Windows.Forms.GroupBox();
			this.groupBoxRules = new System.Windows.Forms.GroupBox();
			this.listViewPreview = new System.Windows.Forms.ListView();
			this.imageListPreview = new System.Windows.Forms.ImageList(this.components);
			this.label4 = new System.Windows.Forms.Label();
			this.groupBoxPreview = new System.Windows.Forms.GroupBox();
			this.imageListLineColor = new System.Windows.Forms.ImageList(this.components);
			this.imageListLinePattern = new System.Windows.Forms.ImageList(this.components);
			this.imageListFillColor = new System.Windows.Forms.ImageList(this.components);
			this.imageListFillPattern = new System.Windows.Forms.ImageList(this.components);
			this.imageListLineEnds = new System.Windows.Forms.ImageList(this.components);
			this.panelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownToHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFromHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownToWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFromWidth)).BeginInit();
			this.tabControl.SuspendLayout();
			this.tabPageSize.SuspendLayout();
			this.groupBoxHeight.SuspendLayout();
			this.groupBoxWidth.SuspendLayout();
			this.tabPageLine.SuspendLayout();
			this.tabPageLineEnds.SuspendLayout();
			this.tabPageFill.SuspendLayout();
			this.groupBoxProperties.SuspendLayout();
			this.groupBoxRules.SuspendLayout();
			this.groupBoxPreview.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Name = "panelButtons";
			this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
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
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			this.toolTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// numericUpDownToHeight
			// 
			resources.ApplyResources(this.numericUpDownToHeight, "numericUpDownToHeight");
			this.numericUpDownToHeight.DecimalPlaces = 4;
			this.numericUpDownToHeight.Name = "numericUpDownToHeight";
			this.toolTip.SetToolTip(this.numericUpDownToHeight, resources.GetString("numericUpDownToHeight.ToolTip"));
			this.numericUpDownToHeight.ValueChanged += new System.EventHandler(this.numericUpDownToHeight_ValueChanged);
			this.numericUpDownToHeight.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownToHeight_Validating);
			// 
			// numericUpDownFromHeight
			// 
			resources.ApplyResources(this.numericUpDownFromHeight, "numericUpDownFromHeight");
			this.numericUpDownFromHeight.DecimalPlaces = 4;
			this.numericUpDownFromHeight.Name = "numericUpDownFromHeight";
			this.toolTip.SetToolTip(this.numericUpDownFromHeight, resources.GetString("numericUpDownFromHeight.ToolTip"));
			this.numericUpDownFromHeight.ValueChanged += new System.EventHandler(this.numericUpDownFromHeight_ValueChanged);
			this.numericUpDownFromHeight.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownFromHeight_Validating);
			// 
			// numericUpDownToWidth
			// 
			resources.ApplyResources(this.numericUpDownToWidth, "numericUpDownToWidth");
			this.numericUpDownToWidth.DecimalPlaces = 4;
			this.numericUpDownToWidth.Name = "numericUpDownToWidth";
			this.toolTip.SetToolTip(this.numericUpDownToWidth, resources.GetString("numericUpDownToWidth.ToolTip"));
			this.numericUpDownToWidth.ValueChanged += new System.EventHandler(this.numericUpDownToWidth_ValueChanged);
			this.numericUpDownToWidth.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownToWidth_Validating);
			// 
			// numericUpDownFromWidth
			// 
			resources.ApplyResources(this.numericUpDownFromWidth, "numericUpDownFromWidth");
			this.numericUpDownFromWidth.DecimalPlaces = 4;
			this.numericUpDownFromWidth.Name = "numericUpDownFromWidth";
			this.toolTip.SetToolTip(this.numericUpDownFromWidth, resources.GetString("numericUpDownFromWidth.ToolTip"));
			this.numericUpDownFromWidth.ValueChanged += new System.EventHandler(this.numericUpDownFromWidth_ValueChanged);
			this.numericUpDownFromWidth.Validating += new System.ComponentModel.CancelEventHandler(this.numericUpDownFromWidth_Validating);
			// 
			// listViewLineColor
			// 
			resources.ApplyResources(this.listViewLineColor, "listViewLineColor");
			this.listViewLineColor.CheckBoxes = true;
			this.listViewLineColor.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnLineColor});
			this.listViewLineColor.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLineColor.Name = "listViewLineColor";
			this.listViewLineColor.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewLineColor, resources.GetString("listViewLineColor.ToolTip"));
			this.listViewLineColor.UseCompatibleStateImageBehavior = false;
			this.listViewLineColor.View = System.Windows.Forms.View.Details;
			this.listViewLineColor.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLineColor_ItemCheck);
			// 
			// columnLineColor
			// 
			resources.ApplyResources(this.columnLineColor, "columnLineColor");
			// 
			// listViewLineWeight
			// 
			resources.ApplyResources(this.listViewLineWeight, "listViewLineWeight");
			this.listViewLineWeight.CheckBoxes = true;
			this.listViewLineWeight.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.columnLineWeight});
			this.listViewLineWeight.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLineWeight.Name = "listViewLineWeight";
			this.listViewLineWeight.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewLineWeight, resources.GetString("listViewLineWeight.ToolTip"));
			this.listViewLineWeight.UseCompatibleStateImageBehavior = false;
			this.listViewLineWeight.View = System.Windows.Forms.View.Details;
			this.listViewLineWeight.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLineWeight_ItemCheck);
			// 
			// columnLineWeight
			// 
			resources.ApplyResources(this.columnLineWeight, "columnLineWeight");
			// 
			// listViewLinePattern
			// 
			resources.ApplyResources(this.listViewLinePattern, "listViewLinePattern");
			this.listViewLinePattern.CheckBoxes = true;
			this.listViewLinePattern.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								   this.columnLineStyle});
			this.listViewLinePattern.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLinePattern.Name = "listViewLinePattern";
			this.listViewLinePattern.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewLinePattern, resources.GetString("listViewLinePattern.ToolTip"));
			this.listViewLinePattern.UseCompatibleStateImageBehavior = false;
			this.listViewLinePattern.View = System.Windows.Forms.View.Details;
			this.listViewLinePattern.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLinePattern_ItemCheck);
			// 
			// columnLineStyle
			// 
			resources.ApplyResources(this.columnLineStyle, "columnLineStyle");
			// 
			// listViewLineBegin
			// 
			resources.ApplyResources(this.listViewLineBegin, "listViewLineBegin");
			this.listViewLineBegin.CheckBoxes = true;
			this.listViewLineBegin.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnHeader1});
			this.listViewLineBegin.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLineBegin.Name = "listViewLineBegin";
			this.listViewLineBegin.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewLineBegin, resources.GetString("listViewLineBegin.ToolTip"));
			this.listViewLineBegin.UseCompatibleStateImageBehavior = false;
			this.listViewLineBegin.View = System.Windows.Forms.View.Details;
			this.listViewLineBegin.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLineBegin_ItemCheck);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// listViewLineEnd
			// 
			resources.ApplyResources(this.listViewLineEnd, "listViewLineEnd");
			this.listViewLineEnd.CheckBoxes = true;
			this.listViewLineEnd.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnHeader2});
			this.listViewLineEnd.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewLineEnd.Name = "listViewLineEnd";
			this.listViewLineEnd.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewLineEnd, resources.GetString("listViewLineEnd.ToolTip"));
			this.listViewLineEnd.UseCompatibleStateImageBehavior = false;
			this.listViewLineEnd.View = System.Windows.Forms.View.Details;
			this.listViewLineEnd.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewLineEnd_ItemCheck);
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// listViewFillPattern
			// 
			resources.ApplyResources(this.listViewFillPattern, "listViewFillPattern");
			this.listViewFillPattern.CheckBoxes = true;
			this.listViewFillPattern.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								   this.columnFillPattern});
			this.listViewFillPattern.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewFillPattern.Name = "listViewFillPattern";
			this.listViewFillPattern.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewFillPattern, resources.GetString("listViewFillPattern.ToolTip"));
			this.listViewFillPattern.UseCompatibleStateImageBehavior = false;
			this.listViewFillPattern.View = System.Windows.Forms.View.Details;
			this.listViewFillPattern.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFillPattern_ItemCheck);
			// 
			// columnFillPattern
			// 
			resources.ApplyResources(this.columnFillPattern, "columnFillPattern");
			// 
			// listViewFillColor
			// 
			resources.ApplyResources(this.listViewFillColor, "listViewFillColor");
			this.listViewFillColor.CheckBoxes = true;
			this.listViewFillColor.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								 this.columnFillColor});
			this.listViewFillColor.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewFillColor.Name = "listViewFillColor";
			this.listViewFillColor.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.toolTip.SetToolTip(this.listViewFillColor, resources.GetString("listViewFillColor.ToolTip"));
			this.listViewFillColor.UseCompatibleStateImageBehavior = false;
			this.listViewFillColor.View = System.Windows.Forms.View.Details;
			this.listViewFillColor.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFillColor_ItemCheck);
			// 
			// columnFillColor
			// 
			resources.ApplyResources(this.columnFillColor, "columnFillColor");
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// groupBoxLine
			// 
			resources.ApplyResources(this.groupBoxLine, "groupBoxLine");
			this.groupBoxLine.Name = "groupBoxLine";
			this.groupBoxLine.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxLine, resources.GetString("groupBoxLine.ToolTip"));
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPageSize);
			this.tabControl.Controls.Add(this.tabPageLine);
			this.tabControl.Controls.Add(this.tabPageLineEnds);
			this.tabControl.Controls.Add(this.tabPageFill);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.toolTip.SetToolTip(this.tabControl, resources.GetString("tabControl.ToolTip"));
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageSize
			// 
			resources.ApplyResources(this.tabPageSize, "tabPageSize");
			this.tabPageSize.Controls.Add(this.groupBoxHeight);
			this.tabPageSize.Controls.Add(this.checkBoxHeight);
			this.tabPageSize.Controls.Add(this.groupBoxWidth);
			this.tabPageSize.Controls.Add(this.checkBoxWidth);
			this.tabPageSize.Name = "tabPageSize";
			this.toolTip.SetToolTip(this.tabPageSize, resources.GetString("tabPageSize.ToolTip"));
			// 
			// groupBoxHeight
			// 
			resources.ApplyResources(this.groupBoxHeight, "groupBoxHeight");
			this.groupBoxHeight.Controls.Add(this.numericUpDownToHeight);
			this.groupBoxHeight.Controls.Add(this.label9);
			this.groupBoxHeight.Controls.Add(this.label10);
			this.groupBoxHeight.Controls.Add(this.numericUpDownFromHeight);
			this.groupBoxHeight.Controls.Add(this.sizePropertyRuleControlHeight);
			this.groupBoxHeight.Controls.Add(this.label12);
			this.groupBoxHeight.Controls.Add(this.label15);
			this.groupBoxHeight.Name = "groupBoxHeight";
			this.groupBoxHeight.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxHeight, resources.GetString("groupBoxHeight.ToolTip"));
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			this.toolTip.SetToolTip(this.label9, resources.GetString("label9.ToolTip"));
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			this.toolTip.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
			// 
			// sizePropertyRuleControlHeight
			// 
			resources.ApplyResources(this.sizePropertyRuleControlHeight, "sizePropertyRuleControlHeight");
			this.sizePropertyRuleControlHeight.BackColor = System.Drawing.SystemColors.Control;
			this.sizePropertyRuleControlHeight.LowerValue = new decimal(new int[] {
																					  0,
																					  0,
																					  0,
																					  65536});
			this.sizePropertyRuleControlHeight.Name = "sizePropertyRuleControlHeight";
			this.toolTip.SetToolTip(this.sizePropertyRuleControlHeight, resources.GetString("sizePropertyRuleControlHeight.ToolTip"));
			this.sizePropertyRuleControlHeight.UpperValue = new decimal(new int[] {
																					  0,
																					  0,
																					  0,
																					  65536});
			this.sizePropertyRuleControlHeight.LowerValueChanged += new PelvoLin.ProcessModeler.Addin.DiagramConversion.ValueChangedEventHandler(this.sizePropertyRuleControlHeight_LowerValueChanged);
			this.sizePropertyRuleControlHeight.UpperValueChanged += new PelvoLin.ProcessModeler.Addin.DiagramConversion.ValueChangedEventHandler(this.sizePropertyRuleControlHeight_UpperValueChanged);
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			this.toolTip.SetToolTip(this.label12, resources.GetString("label12.ToolTip"));
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			this.toolTip.SetToolTip(this.label15, resources.GetString("label15.ToolTip"));
			// 
			// checkBoxHeight
			// 
			resources.ApplyResources(this.checkBoxHeight, "checkBoxHeight");
			this.checkBoxHeight.Name = "checkBoxHeight";
			this.toolTip.SetToolTip(this.checkBoxHeight, resources.GetString("checkBoxHeight.ToolTip"));
			this.checkBoxHeight.CheckedChanged += new System.EventHandler(this.checkBoxHeight_CheckedChanged);
			// 
			// groupBoxWidth
			// 
			resources.ApplyResources(this.groupBoxWidth, "groupBoxWidth");
			this.groupBoxWidth.Controls.Add(this.numericUpDownToWidth);
			this.groupBoxWidth.Controls.Add(this.label7);
			this.groupBoxWidth.Controls.Add(this.label8);
			this.groupBoxWidth.Controls.Add(this.numericUpDownFromWidth);
			this.groupBoxWidth.Controls.Add(this.sizePropertyRuleControlWidth);
			this.groupBoxWidth.Controls.Add(this.label14);
			this.groupBoxWidth.Controls.Add(this.label13);
			this.groupBoxWidth.Name = "groupBoxWidth";
			this.groupBoxWidth.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxWidth, resources.GetString("groupBoxWidth.ToolTip"));
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			this.toolTip.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
			// 
			// sizePropertyRuleControlWidth
			// 
			resources.ApplyResources(this.sizePropertyRuleControlWidth, "sizePropertyRuleControlWidth");
			this.sizePropertyRuleControlWidth.BackColor = System.Drawing.SystemColors.Control;
			this.sizePropertyRuleControlWidth.LowerValue = new decimal(new int[] {
																					 0,
																					 0,
																					 0,
																					 65536});
			this.sizePropertyRuleControlWidth.Name = "sizePropertyRuleControlWidth";
			this.toolTip.SetToolTip(this.sizePropertyRuleControlWidth, resources.GetString("sizePropertyRuleControlWidth.ToolTip"));
			this.sizePropertyRuleControlWidth.UpperValue = new decimal(new int[] {
																					 0,
																					 0,
																					 0,
																					 65536});
			this.sizePropertyRuleControlWidth.LowerValueChanged += new PelvoLin.ProcessModeler.Addin.DiagramConversion.ValueChangedEventHandler(this.sizePropertyRuleControlWidth_LowerValueChanged);
			this.sizePropertyRuleControlWidth.UpperValueChanged += new PelvoLin.ProcessModeler.Addin.DiagramConversion.ValueChangedEventHandler(this.sizePropertyRuleControlWidth_UpperValueChanged);
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			this.toolTip.SetToolTip(this.label14, resources.GetString("label14.ToolTip"));
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			this.toolTip.SetToolTip(this.label13, resources.GetString("label13.ToolTip"));
			// 
			// checkBoxWidth
			// 
			resources.ApplyResources(this.checkBoxWidth, "checkBoxWidth");
			this.checkBoxWidth.Name = "checkBoxWidth";
			this.toolTip.SetToolTip(this.checkBoxWidth, resources.GetString("checkBoxWidth.ToolTip"));
			this.checkBoxWidth.CheckedChanged += new System.EventHandler(this.checkBoxWidth_CheckedChanged);
			// 
			// tabPageLine
			// 
			resources.ApplyResources(this.tabPageLine, "tabPageLine");
			this.tabPageLine.Controls.Add(this.label3);
			this.tabPageLine.Controls.Add(this.label2);
			this.tabPageLine.Controls.Add(this.label1);
			this.tabPageLine.Controls.Add(this.listViewLineColor);
			this.tabPageLine.Controls.Add(this.listViewLineWeight);
			this.tabPageLine.Controls.Add(this.listViewLinePattern);
			this.tabPageLine.Name = "tabPageLine";
			this.toolTip.SetToolTip(this.tabPageLine, resources.GetString("tabPageLine.ToolTip"));
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// tabPageLineEnds
			// 
			resources.ApplyResources(this.tabPageLineEnds, "tabPageLineEnds");
			this.tabPageLineEnds.Controls.Add(this.label11);
			this.tabPageLineEnds.Controls.Add(this.listViewLineBegin);
			this.tabPageLineEnds.Controls.Add(this.label16);
			this.tabPageLineEnds.Controls.Add(this.listViewLineEnd);
			this.tabPageLineEnds.Name = "tabPageLineEnds";
			this.toolTip.SetToolTip(this.tabPageLineEnds, resources.GetString("tabPageLineEnds.ToolTip"));
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			this.toolTip.SetToolTip(this.label11, resources.GetString("label11.ToolTip"));
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			this.toolTip.SetToolTip(this.label16, resources.GetString("label16.ToolTip"));
			// 
			// tabPageFill
			// 
			resources.ApplyResources(this.tabPageFill, "tabPageFill");
			this.tabPageFill.Controls.Add(this.label6);
			this.tabPageFill.Controls.Add(this.listViewFillPattern);
			this.tabPageFill.Controls.Add(this.label5);
			this.tabPageFill.Controls.Add(this.listViewFillColor);
			this.tabPageFill.Name = "tabPageFill";
			this.toolTip.SetToolTip(this.tabPageFill, resources.GetString("tabPageFill.ToolTip"));
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			this.toolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			this.toolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
			// 
			// listBoxRules
			// 
			resources.ApplyResources(this.listBoxRules, "listBoxRules");
			this.listBoxRules.Name = "listBoxRules";
			this.toolTip.SetToolTip(this.listBoxRules, resources.GetString("listBoxRules.ToolTip"));
			// 
			// groupBoxProperties
			// 
			resources.ApplyResources(this.groupBoxProperties, "groupBoxProperties");
			this.groupBoxProperties.Controls.Add(this.tabControl);
			this.groupBoxProperties.Name = "groupBoxProperties";
			this.groupBoxProperties.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxProperties, resources.GetString("groupBoxProperties.ToolTip"));
			// 
			// groupBoxRules
			// 
			resources.ApplyResources(this.groupBoxRules, "groupBoxRules");
			this.groupBoxRules.Controls.Add(this.listBoxRules);
			this.groupBoxRules.Name = "groupBoxRules";
			this.groupBoxRules.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxRules, resources.GetString("groupBoxRules.ToolTip"));
			// 
			// listViewPreview
			// 
			resources.ApplyResources(this.listViewPreview, "listViewPreview");
			this.listViewPreview.LargeImageList = this.imageListPreview;
			this.listViewPreview.MultiSelect = false;
			this.listViewPreview.Name = "listViewPreview";
			this.toolTip.SetToolTip(this.listViewPreview, resources.GetString("listViewPreview.ToolTip"));
			this.listViewPreview.UseCompatibleStateImageBehavior = false;
			// 
			// imageListPreview
			// 
			this.imageListPreview.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.imageListPreview, "imageListPreview");
			this.imageListPreview.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// groupBoxPreview
			// 
			resources.ApplyResources(this.groupBoxPreview, "groupBoxPreview");
			this.groupBoxPreview.Controls.Add(this.listViewPreview);
			this.groupBoxPreview.Name = "groupBoxPreview";
			this.groupBoxPreview.TabStop = false;
			this.toolTip.SetToolTip(this.groupBoxPreview, resources.GetString("groupBoxPreview.ToolTip"));
			// 
			// imageListLineColor
			// 
			this.imageListLineColor.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageListLineColor, "imageListLineColor");
			this.imageListLineColor.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListLinePattern
			// 
			this.imageListLinePattern.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLinePattern.ImageStream")));
			this.imageListLinePattern.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListLinePattern.Images.SetKeyName(0, "");
			this.imageListLinePattern.Images.SetKeyName(1, "");
			this.imageListLinePattern.Images.SetKeyName(2, "");
			this.imageListLinePattern.Images.SetKeyName(3, "");
			this.imageListLinePattern.Images.SetKeyName(4, "");
			this.imageListLinePattern.Images.SetKeyName(5, "");
			this.imageListLinePattern.Images.SetKeyName(6, "");
			this.imageListLinePattern.Images.SetKeyName(7, "");
			this.imageListLinePattern.Images.SetKeyName(8, "");
			this.imageListLinePattern.Images.SetKeyName(9, "");
			this.imageListLinePattern.Images.SetKeyName(10, "");
			this.imageListLinePattern.Images.SetKeyName(11, "");
			this.imageListLinePattern.Images.SetKeyName(12, "");
			this.imageListLinePattern.Images.SetKeyName(13, "");
			this.imageListLinePattern.Images.SetKeyName(14, "");
			this.imageListLinePattern.Images.SetKeyName(15, "");
			this.imageListLinePattern.Images.SetKeyName(16, "");
			this.imageListLinePattern.Images.SetKeyName(17, "");
			this.imageListLinePattern.Images.SetKeyName(18, "");
			this.imageListLinePattern.Images.SetKeyName(19, "");
			this.imageListLinePattern.Images.SetKeyName(20, "");
			this.imageListLinePattern.Images.SetKeyName(21, "");
			this.imageListLinePattern.Images.SetKeyName(22, "");
			this.imageListLinePattern.Images.SetKeyName(23, "");
			// 
			// imageListFillColor
			// 
			this.imageListFillColor.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageListFillColor, "imageListFillColor");
			this.imageListFillColor.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListFillPattern
			// 
			this.imageListFillPattern.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFillPattern.ImageStream")));
			this.imageListFillPattern.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListFillPattern.Images.SetKeyName(0, "");
			this.imageListFillPattern.Images.SetKeyName(1, "");
			this.imageListFillPattern.Images.SetKeyName(2, "");
			this.imageListFillPattern.Images.SetKeyName(3, "");
			this.imageListFillPattern.Images.SetKeyName(4, "");
			this.imageListFillPattern.Images.SetKeyName(5, "");
			this.imageListFillPattern.Images.SetKeyName(6, "");
			this.imageListFillPattern.Images.SetKeyName(7, "");
			this.imageListFillPattern.Images.SetKeyName(8, "");
			this.imageListFillPattern.Images.SetKeyName(9, "");
			this.imageListFillPattern.Images.SetKeyName(10, "");
			this.imageListFillPattern.Images.SetKeyName(11, "");
			this.imageListFillPattern.Images.SetKeyName(12, "");
			this.imageListFillPattern.Images.SetKeyName(13, "");
			this.imageListFillPattern.Images.SetKeyName(14, "");
			this.imageListFillPattern.Images.SetKeyName(15, "");
			this.imageListFillPattern.Images.SetKeyName(16, "");
			this.imageListFillPattern.Images.SetKeyName(17, "");
			this.imageListFillPattern.Images.SetKeyName(18, "");
			this.imageListFillPattern.Images.SetKeyName(19, "");
			this.imageListFillPattern.Images.SetKeyName(20, "");
			this.imageListFillPattern.Images.SetKeyName(21, "");
			this.imageListFillPattern.Images.SetKeyName(22, "");
			this.imageListFillPattern.Images.SetKeyName(23, "");
			this.imageListFillPattern.Images.SetKeyName(24, "");
			this.imageListFillPattern.Images.SetKeyName(25, "");
			this.imageListFillPattern.Images.SetKeyName(26, "");
			this.imageListFillPattern.Images.SetKeyName(27, "");
			this.imageListFillPattern.Images.SetKeyName(28, "");
			this.imageListFillPattern.Images.SetKeyName(29, "");
			this.imageListFillPattern.Images.SetKeyName(30, "");
			this.imageListFillPattern.Images.SetKeyName(31, "");
			this.imageListFillPattern.Images.SetKeyName(32, "");
			this.imageListFillPattern.Images.SetKeyName(33, "");
			this.imageListFillPattern.Images.SetKeyName(34, "");
			this.imageListFillPattern.Images.SetKeyName(35, "");
			this.imageListFillPattern.Images.SetKeyName(36, "");
			this.imageListFillPattern.Images.SetKeyName(37, "");
			this.imageListFillPattern.Images.SetKeyName(38, "");
			this.imageListFillPattern.Images.SetKeyName(39, "");
			this.imageListFillPattern.Images.SetKeyName(40, "");
			// 
			// imageListLineEnds
			// 
			this.imageListLineEnds.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLineEnds.ImageStream")));
			this.imageListLineEnds.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListLineEnds.Images.SetKeyName(0, "");
			this.imageListLineEnds.Images.SetKeyName(1, "");
			this.imageListLineEnds.Images.SetKeyName(2, "");
			this.imageListLineEnds.Images.SetKeyName(3, "");
			this.imageListLineEnds.Images.SetKeyName(4, "");
			this.imageListLineEnds.Images.SetKeyName(5, "");
			this.imageListLineEnds.Images.SetKeyName(6, "");
			this.imageListLineEnds.Images.SetKeyName(7, "");
			this.imageListLineEnds.Images.SetKeyName(8, "");
			this.imageListLineEnds.Images.SetKeyName(9, "");
			this.imageListLineEnds.Images.SetKeyName(10, "");
			this.imageListLineEnds.Images.SetKeyName(11, "");
			this.imageListLineEnds.Images.SetKeyName(12, "");
			this.imageListLineEnds.Images.SetKeyName(13, "");
			this.imageListLineEnds.Images.SetKeyName(14, "");
			this.imageListLineEnds.Images.SetKeyName(15, "");
			this.imageListLineEnds.Images.SetKeyName(16, "");
			this.imageListLineEnds.Images.SetKeyName(17, "");
			this.imageListLineEnds.Images.SetKeyName(18, "");
			this.imageListLineEnds.Images.SetKeyName(19, "");
			this.imageListLineEnds.Images.SetKeyName(20, "");
			this.imageListLineEnds.Images.SetKeyName(21, "");
			this.imageListLineEnds.Images.SetKeyName(22, "");
			this.imageListLineEnds.Images.SetKeyName(23, "");
			this.imageListLineEnds.Images.SetKeyName(24, "");
			this.imageListLineEnds.Images.SetKeyName(25, "");
			this.imageListLineEnds.Images.SetKeyName(26, "");
			this.imageListLineEnds.Images.SetKeyName(27, "");
			this.imageListLineEnds.Images.SetKeyName(28, "");
			this.imageListLineEnds.Images.SetKeyName(29, "");
			this.imageListLineEnds.Images.SetKeyName(30, "");
			this.imageListLineEnds.Images.SetKeyName(31, "");
			this.imageListLineEnds.Images.SetKeyName(32, "");
			this.imageListLineEnds.Images.SetKeyName(33, "");
			this.imageListLineEnds.Images.SetKeyName(34, "");
			this.imageListLineEnds.Images.SetKeyName(35, "");
			this.imageListLineEnds.Images.SetKeyName(36, "");
			this.imageListLineEnds.Images.SetKeyName(37, "");
			this.imageListLineEnds.Images.SetKeyName(38, "");
			this.imageListLineEnds.Images.SetKeyName(39, "");
			this.imageListLineEnds.Images.SetKeyName(40, "");
			this.imageListLineEnds.Images.SetKeyName(41, "");
			this.imageListLineEnds.Images.SetKeyName(42, "");
			this.imageListLineEnds.Images.SetKeyName(43, "");
			this.imageListLineEnds.Images.SetKeyName(44, "");
			this.imageListLineEnds.Images.SetKeyName(45, "");
			// 
			// PropertyRuleForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxPreview);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.groupBoxRules);
			this.Controls.Add(this.groupBoxProperties);
			this.Controls.Add(this.panelButtons);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropertyRuleForm";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Resize += new System.EventHandler(this.PropertyRuleForm_Resize);
			this.panelButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownToHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFromHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownToWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownFromWidth)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.tabPageSize.ResumeLayout(false);
			this.groupBoxHeight.ResumeLayout(false);
			this.groupBoxWidth.ResumeLayout(false);
			this.tabPageLine.ResumeLayout(false);
			this.tabPageLineEnds.ResumeLayout(false);
			this.tabPageFill.ResumeLayout(false);
			this.groupBoxProperties.ResumeLayout(false);
			this.groupBoxRules.ResumeLayout(false);
			this.groupBoxPreview.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion Windows Form Designer generated code

		#region event handling

		/// <summary>
		/// Switching tabs loads that tab on first visit and refreshes the rule list and preview.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		#endregion event handling

		#region helper methods

		/// <summary>
		/// Only the selected tab's Init method runs, and each one returns at once after its first
		/// load, so later calls only refresh the rules.
		/// </summary>
		private void UpdateControls()
		{
			if(tabControl.SelectedTab == tabPageLine)
			{
				InitLineTab();
			}
			else if(tabControl.SelectedTab == tabPageFill)
			{
				InitFillTab();
			}
			else if(tabControl.SelectedTab == tabPageSize)
			{
				InitSizeTab();
			}
			else if(tabControl.SelectedTab == tabPageLineEnds)
			{
				InitLineEndsTab();
			}

			// Runs on every call, even if the tab was already loaded.
			UpdateRules();
		}

		/// <summary>
		/// Copies the sample shape's current values into the entry through the rule property
		/// registry: line values always, then fill and size for 2D shapes or line ends for 1D
		/// shapes.
		/// </summary>
		private void InitDefaultRuleProperties(bool is1DMasterShape)
		{
			if(initShape != null)
			{
				mappingRuleEntry.AddRulePropertyValue("linePattern", 
					RulePropertyDefRegistry.Instance.GetRulePropertyDef("linePattern").GetValue(initShape));
				mappingRuleEntry.AddRulePropertyValue("lineWeight",
					RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineWeight").GetValue(initShape));
				mappingRuleEntry.AddRulePropertyValue("lineColor",
					RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineColor").GetValue(initShape));

				if(!is1DMasterShape)
				{
					mappingRuleEntry.AddRulePropertyValue("fillColor",
						RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillColor").GetValue(initShape));
					mappingRuleEntry.AddRulePropertyValue("fillPattern",
						RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillPattern").GetValue(initShape));

					// The registry returns an object, which is converted to double so the size
					// range can be computed.
					double shapeSheetWidth = Convert.ToDouble(RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeWidth").GetValue(initShape));
					double shapeSheetHeight = Convert.ToDouble(RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeHeight").GetValue(initShape));

					// With 4 decimal places the tolerance is 10^-4 = 0.0001; a width of 2.5
					// becomes the range 2.4999 to 2.5001.
					double accuracy = Math.Pow(10, -SizeDecimalPlaces);

					// This stores Range values under sizeWidth and sizeHeight, so LoadWidth and
					// LoadHeight later find them and tick the size check boxes.
					UpdateWidthProperty(shapeSheetWidth - accuracy, shapeSheetWidth + accuracy);
					UpdateHeightProperty(shapeSheetHeight - accuracy, shapeSheetHeight + accuracy);
				}
				else
				{
					mappingRuleEntry.AddRulePropertyValue("lineBegin",
						RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineBegin").GetValue(initShape));
					mappingRuleEntry.AddRulePropertyValue("lineEnd",
						RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineEnd").GetValue(initShape));
				}
			}
		}

		/// <summary>
		/// Rebuilds the rule text list and syncs the preview with the entry. Each tab and size
		/// handler calls this after changing the entry.
		/// </summary>
		private void UpdateRules()
		{
			Cursor.Current = Cursors.WaitCursor;

			// The rule list is rebuilt from scratch each time, one line per rule property.
			listBoxRules.Items.Clear();

			// add rules
			foreach(RuleProperty ruleProperty in mappingRuleEntry.RuleProperties)
			{
				listBoxRules.Items.Add(ruleProperty.DisplayText);
			}

			// update preview
			listViewPreview.BeginUpdate();

			// Counts the shapes the entry matches, for the captions.
			int counter = 0;
			foreach(Shape shape in shapes)
			{
				ListViewItem listViewItem = (ListViewItem) previewListViewItems[shape];

				// Matching items are added only if absent and others removed only if present, so
				// cached items are reused. A re-added item goes to the end, so preview order can
				// differ from shapes order.
				if(mappingRuleEntry.IsMatch(shape))
				{
					if(!listViewPreview.Items.Contains(listViewItem))
						listViewPreview.Items.Add((ListViewItem) previewListViewItems[shape]);
					counter++;
				}
				else
				{
					if(listViewPreview.Items.Contains(listViewItem))
						listViewPreview.Items.Remove((ListViewItem) previewListViewItems[shape]);
				}
			}

			listViewPreview.EndUpdate();

			// update labels
			string countString = " " + string.Format(this.GetFormResourceString(KEY_SHAPES), counter, shapes.Count);
			// Window title and both group captions get their own text plus the same count; with 3
			// of 10 shapes matching, the format receives 3 and 10.
			Text = this.GetFormResourceString(KEY_FORM) + countString;
			groupBoxRules.Text = this.GetFormResourceString(KEY_RULES) + countString;
			groupBoxPreview.Text = this.GetFormResourceString(KEY_PREVIEW) + countString;

			// Rechecked here because the number of rule properties may have just changed.
			UpdateOKButton();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// OK needs at least one rule property and a non-empty name; a name of only spaces still
		/// counts as non-empty.
		/// </summary>
		private void UpdateOKButton()
		{
			buttonOK.Enabled = mappingRuleEntry.RuleProperties.Count > 0 && textBoxName.Text != string.Empty;
		}

		/// <summary>
		/// Only the name is applied on OK; the property changes were already written to the entry.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// take over name
			mappingRuleEntry.Description = textBoxName.Text;
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(26350);
		}

		/// <summary>
		/// Keeps the list view columns matched to the resized lists.
		/// </summary>
		private void PropertyRuleForm_Resize(object sender, System.EventArgs e)
		{
			UpdateColumnSize();
		}

		#endregion event handling

		#region helper methods

		/// <summary>
		/// Clearing the name disables OK at once.
		/// </summary>
		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
			UpdateOKButton();
		}

		/// <summary>
		/// Also resizes list views on tabs removed in the constructor; they still exist as
		/// controls.
		/// </summary>
		private void UpdateColumnSize()
		{
			UpdateColumnSize(listViewLinePattern);
			UpdateColumnSize(listViewLineWeight);
			UpdateColumnSize(listViewLineColor);
			UpdateColumnSize(listViewFillColor);
			UpdateColumnSize(listViewFillPattern);
			UpdateColumnSize(listViewLineBegin);
			UpdateColumnSize(listViewLineEnd);
		}

		private void UpdateColumnSize(ListView listView)
		{
			// Sets the only column to the list's width less 24 pixels.
			listView.Columns[0].Width = listView.Width - 24;
		}

		/// <summary>
		/// Offers the union of values already in the entry and values found on the shapes. A rule
		/// value that no shape has still appears, checked.
		/// </summary>
		private void InitLineTab()
		{
			if(!lineTabLoaded)
			{
				if(mappingRuleEntry.HasRuleProperty("linePattern"))
				{
					foreach(object lineStyle in mappingRuleEntry.GetRuleProperty("linePattern").Values)
					{
						linePatterns[lineStyle] = null;
					}
				}
				if(mappingRuleEntry.HasRuleProperty("lineWeight"))
				{
					foreach(object lineWeight in mappingRuleEntry.GetRuleProperty("lineWeight").Values)
					{
						lineWeights[lineWeight] = null;
					}
				}
				if(mappingRuleEntry.HasRuleProperty("lineColor"))
				{
					foreach(object lineColor in mappingRuleEntry.GetRuleProperty("lineColor").Values)
					{
						lineColors[lineColor] = null;
					}
				}

				// Reads each shape's line values through the registry; equal values from several
				// shapes collapse into one key.
				foreach(Shape shape in shapes)
				{
					linePatterns[RulePropertyDefRegistry.Instance.GetRulePropertyDef("linePattern").GetValue(shape)] = null;

					lineWeights[RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineWeight").GetValue(shape)] = null;

					lineColors[RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineColor").GetValue(shape)] = null;
				}

				// Hashtable key order is unspecified, but these list views sort ascending, so
				// items appear in text order.
				LoadLinePattern();
				LoadLineWeight();
				LoadLineColor();

				// Set only after all items exist, so ItemCheck events raised during loading do not
				// change the entry.
				lineTabLoaded = true;
			}
		}

		/// <summary>
		/// Each key is cast to int, so line pattern values must be ints; the value is both the
		/// image index and the tag.
		/// </summary>
		private void LoadLinePattern()
		{
			ListViewItem item;
			foreach(int linePattern in linePatterns.Keys)
			{
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("linePattern").DisplayText(linePattern), linePattern);
				item.Tag = linePattern;

				if(mappingRuleEntry.HasRuleProperty("linePattern", linePattern))
					item.Checked = true;

				listViewLinePattern.Items.Add(item);
			}
		}

		/// <summary>
		/// Line weights have no icon, so the item gets display text and a tag only.
		/// </summary>
		private void LoadLineWeight()
		{
			ListViewItem item;
			foreach(object lineWeight in lineWeights.Keys)
			{
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineWeight").DisplayText(lineWeight));
				item.Tag = lineWeight;

				if(mappingRuleEntry.HasRuleProperty("lineWeight", lineWeight))
					item.Checked = true;

				listViewLineWeight.Items.Add(item);
			}
		}

		/// <summary>
		/// Builds one color swatch per color; imageIndex is the position of the swatch just added,
		/// which each item uses. Keys are cast to Color.
		/// </summary>
		private void LoadLineColor()
		{
			imageListLineColor.Images.Clear();
			int imageIndex = 0;
			ListViewItem item;
			foreach(Color lineColor in lineColors.Keys)
			{
				imageListLineColor.Images.Add(CreateColorImage(lineColor, imageListLineColor.ImageSize));
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineColor").DisplayText(lineColor), imageIndex);
				item.Tag = lineColor;

				if(mappingRuleEntry.HasRuleProperty("lineColor", lineColor))
					item.Checked = true;

				listViewLineColor.Items.Add(item);
				imageIndex++;
			}
		}

		/// <summary>
		/// ItemCheck fires before the item's state changes, so e.NewValue rather than item.Checked
		/// tells whether the value is being added or removed. The tag holds the raw value passed to
		/// the entry.
		/// </summary>
		private void listViewLinePattern_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!lineTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("linePattern", listViewLinePattern.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("linePattern", listViewLinePattern.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Same pattern as the line pattern handler, for line weight values.
		/// </summary>
		private void listViewLineWeight_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!lineTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("lineWeight", listViewLineWeight.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("lineWeight", listViewLineWeight.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Same pattern, for line color values.
		/// </summary>
		private void listViewLineColor_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!lineTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("lineColor", listViewLineColor.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("lineColor", listViewLineColor.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Fill counterpart of InitLineTab: values from the entry and from the shapes, then load,
		/// then set the flag.
		/// </summary>
		private void InitFillTab()
		{
			if(!fillTabLoaded)
			{
				if(mappingRuleEntry.HasRuleProperty("fillColor"))
				{
					foreach(object fillColor in mappingRuleEntry.GetRuleProperty("fillColor").Values)
					{
						fillColors[fillColor] = null;
					}
				}
				if(mappingRuleEntry.HasRuleProperty("fillPattern"))
				{
					foreach(object fillPattern in mappingRuleEntry.GetRuleProperty("fillPattern").Values)
					{
						fillPatterns[fillPattern] = null;
					}
				}

				foreach(Shape shape in shapes)
				{
					fillColors[RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillColor").GetValue(shape)] = null;

					fillPatterns[RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillPattern").GetValue(shape)] = null;
				}

				LoadFillColor();
				LoadFillPattern();

				fillTabLoaded = true;
			}
		}

		/// <summary>
		/// Same approach as LoadLineColor, using the fill color image list.
		/// </summary>
		private void LoadFillColor()
		{
			imageListFillColor.Images.Clear();
			int imageIndex = 0;
			ListViewItem item;
			foreach(Color fillColor in fillColors.Keys)
			{
				imageListFillColor.Images.Add(CreateColorImage(fillColor, imageListFillColor.ImageSize));
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillColor").DisplayText(fillColor), imageIndex);
				item.Tag = fillColor;

				if(mappingRuleEntry.HasRuleProperty("fillColor", fillColor))
					item.Checked = true;

				listViewFillColor.Items.Add(item);
				imageIndex++;
			}
		}

		/// <summary>
		/// Fill pattern values are cast to int and used as image indexes into imageListFillPattern.
		/// </summary>
		private void LoadFillPattern()
		{
			ListViewItem item;
			foreach(int fillPattern in fillPatterns.Keys)
			{
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("fillPattern").DisplayText(fillPattern), fillPattern);
				item.Tag = fillPattern;

				if(mappingRuleEntry.HasRuleProperty("fillPattern", fillPattern))
					item.Checked = true;

				listViewFillPattern.Items.Add(item);
			}
		}

		/// <summary>
		/// Adds or removes the checked fill color in the entry, then refreshes.
		/// </summary>
		private void listViewFillColor_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!fillTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("fillColor", listViewFillColor.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("fillColor", listViewFillColor.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Adds or removes the checked fill pattern in the entry, then refreshes.
		/// </summary>
		private void listViewFillPattern_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!fillTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("fillPattern", listViewFillPattern.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("fillPattern", listViewFillPattern.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Collects one width and one height per shape for the sliders. While sizeTabLoaded is
		/// still false, the check box and up-down handlers ignore the events that loading raises.
		/// </summary>
		private void InitSizeTab()
		{
			if(!sizeTabLoaded)
			{
				foreach(Shape shape in shapes)
				{
					sizeWidths.Add(RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeWidth").GetValue(shape));
					sizeHeights.Add(RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeHeight").GetValue(shape));
				}

				LoadWidth();
				LoadHeight();

				sizeTabLoaded = true;
			}
		}

		/// <summary>
		/// If sizeWidth already holds a Range, the slider starts from it and the check box is
		/// ticked. Otherwise the slider is set up from the shape sizes alone.
		/// </summary>
		private void LoadWidth()
		{
			bool rangeRule = false;
			if(mappingRuleEntry.HasRuleProperty("sizeWidth"))
			{
				RuleProperty ruleProperty = mappingRuleEntry.GetRuleProperty("sizeWidth");
				if(ruleProperty.GetValue() is RangeRulePropertyDef.Range)
				{
					RangeRulePropertyDef.Range range = (RangeRulePropertyDef.Range) ruleProperty.GetValue();

					sizePropertyRuleControlWidth.Init(sizeWidths, SizeDecimalPlaces
						, Convert.ToDecimal(range.LowerValue), Convert.ToDecimal(range.UpperValue));

					rangeRule = true;
				}
			}

			if(!rangeRule)
			{
				sizePropertyRuleControlWidth.Init(sizeWidths, SizeDecimalPlaces);
			}

			checkBoxWidth.Checked = rangeRule;
			// Called directly because CheckedChanged is ignored during loading. With rangeRule
			// false it removes sizeWidth, including any sizeWidth property whose value is not a
			// Range.
			UpdateWidth(rangeRule);
		}

		/// <summary>
		/// Rewrites the stored width range from the current From and To up-down values.
		/// </summary>
		private void UpdateWidthProperty()
		{
			UpdateWidthProperty(Convert.ToDouble(numericUpDownFromWidth.Value), Convert.ToDouble(numericUpDownToWidth.Value));
		}

		/// <summary>
		/// Makes sure sizeWidth exists and holds a single Range value, replacing any other values
		/// it had, then sets both bounds on that Range object in place.
		/// </summary>
		private void UpdateWidthProperty(double lowerValue, double upperValue)
		{
			if(!mappingRuleEntry.HasRuleProperty("sizeWidth"))
				mappingRuleEntry.AddRuleProperty("sizeWidth");

			RuleProperty ruleProperty = mappingRuleEntry.GetRuleProperty("sizeWidth");

			if(!(ruleProperty.GetValue() is RangeRulePropertyDef.Range))
			{
				ruleProperty.RemoveValues();
				ruleProperty.AddValue(new RangeRulePropertyDef.Range());
			}

			// Changing the Range object's fields is enough; nothing is added to the entry again.
			RangeRulePropertyDef.Range range = (RangeRulePropertyDef.Range) ruleProperty.GetValue();
			range.LowerValue = lowerValue;
			range.UpperValue = upperValue;
		}

		/// <summary>
		/// Enables or disables the width group to match, and either stores the current range or
		/// drops the width condition entirely.
		/// </summary>
		private void UpdateWidth(bool enabled)
		{
			groupBoxWidth.Enabled = enabled;

			if(enabled)
				UpdateWidthProperty();
			else
				mappingRuleEntry.RemoveRuleProperty("sizeWidth");

			UpdateRules();
		}

		/// <summary>
		/// After loading, ticking the box turns the width range condition on and unticking removes
		/// it.
		/// </summary>
		private void checkBoxWidth_CheckedChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
				UpdateWidth(checkBoxWidth.Checked);
		}

		/// <summary>
		/// Maximum is raised first because NumericUpDown throws if Value is set above Maximum. The
		/// new lower value then becomes the To minimum, so To cannot go below From.
		/// </summary>
		private void sizePropertyRuleControlWidth_LowerValueChanged(decimal value)
		{
			if(numericUpDownFromWidth.Maximum < value)
				numericUpDownFromWidth.Maximum = value;

			numericUpDownFromWidth.Value = value;

			numericUpDownToWidth.Minimum = value;
		}

		/// <summary>
		/// Mirror of the lower handler: raises To's Maximum if needed, sets To, then caps From at
		/// the new upper value.
		/// </summary>
		private void sizePropertyRuleControlWidth_UpperValueChanged(decimal value)
		{
			if(numericUpDownToWidth.Maximum < value)
				numericUpDownToWidth.Maximum = value;

			numericUpDownToWidth.Value = value;

			numericUpDownFromWidth.Maximum = value;
		}

		/// <summary>
		/// Pushes the typed lower bound to the slider, keeps To at or above it, stores the range
		/// and refreshes the preview.
		/// </summary>
		private void numericUpDownFromWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
			{
				sizePropertyRuleControlWidth.LowerValue = numericUpDownFromWidth.Value;

				numericUpDownToWidth.Minimum = numericUpDownFromWidth.Value;

				UpdateWidthProperty();

				UpdateRules();
			}
		}

		/// <summary>
		/// Checking of the typed value is left to FormHelper.
		/// </summary>
		private void numericUpDownFromWidth_Validating(object sender, CancelEventArgs e)
		{
			FormHelper.Instance.ValidateNumericUpDown(numericUpDownFromWidth);
		}

		/// <summary>
		/// Pushes the typed upper bound to the slider, caps From at it, stores the range and
		/// refreshes the preview.
		/// </summary>
		private void numericUpDownToWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
			{
				sizePropertyRuleControlWidth.UpperValue = numericUpDownToWidth.Value;

				numericUpDownFromWidth.Maximum = numericUpDownToWidth.Value;

				UpdateWidthProperty();

				UpdateRules();
			}
		}

		private void numericUpDownToWidth_Validating(object sender, CancelEventArgs e)
		{
			FormHelper.Instance.ValidateNumericUpDown(numericUpDownToWidth);
		}

		/// <summary>
		/// Height counterpart of LoadWidth, using sizeHeight, the height slider and checkBoxHeight.
		/// </summary>
		private void LoadHeight()
		{
			bool rangeRule = false;

			if(mappingRuleEntry.HasRuleProperty("sizeHeight"))
			{
				RuleProperty ruleProperty = mappingRuleEntry.GetRuleProperty("sizeHeight");
				if(ruleProperty.GetValue() is RangeRulePropertyDef.Range)
				{
					RangeRulePropertyDef.Range range = (RangeRulePropertyDef.Range) ruleProperty.GetValue();

					sizePropertyRuleControlHeight.Init(sizeHeights, SizeDecimalPlaces
						, Convert.ToDecimal(range.LowerValue), Convert.ToDecimal(range.UpperValue));

					rangeRule = true;
				}
			}

			if(!rangeRule)
			{
				sizePropertyRuleControlHeight.Init(sizeHeights, SizeDecimalPlaces);
			}

			checkBoxHeight.Checked = rangeRule;
			UpdateHeight(rangeRule);
		}

		/// <summary>
		/// Rewrites the stored height range from the current From and To height up-downs.
		/// </summary>
		private void UpdateHeightProperty()
		{
			UpdateHeightProperty(Convert.ToDouble(numericUpDownFromHeight.Value), Convert.ToDouble(numericUpDownToHeight.Value));
		}

		/// <summary>
		/// Same steps as the width version: ensure sizeHeight holds one Range, then set its bounds
		/// in place.
		/// </summary>
		private void UpdateHeightProperty(double lowerValue, double upperValue)
		{
			if(!mappingRuleEntry.HasRuleProperty("sizeHeight"))
				mappingRuleEntry.AddRuleProperty("sizeHeight");

			RuleProperty ruleProperty = mappingRuleEntry.GetRuleProperty("sizeHeight");

			if(!(ruleProperty.GetValue() is RangeRulePropertyDef.Range))
			{
				ruleProperty.RemoveValues();
				ruleProperty.AddValue(new RangeRulePropertyDef.Range());
			}

			RangeRulePropertyDef.Range range = (RangeRulePropertyDef.Range) ruleProperty.GetValue();
			range.LowerValue = lowerValue;
			range.UpperValue = upperValue;
		}

		/// <summary>
		/// Enables the height group and stores the range, or disables it and removes sizeHeight.
		/// </summary>
		private void UpdateHeight(bool enabled)
		{
			groupBoxHeight.Enabled = enabled;

			if(enabled)
				UpdateHeightProperty();
			else
				mappingRuleEntry.RemoveRuleProperty("sizeHeight");

			UpdateRules();
		}

		/// <summary>
		/// Ignored while the size tab loads; LoadHeight calls UpdateHeight itself.
		/// </summary>
		private void checkBoxHeight_CheckedChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
				UpdateHeight(checkBoxHeight.Checked);
		}

		/// <summary>
		/// Raises the From height Maximum before setting Value, then makes the new value the To
		/// height minimum.
		/// </summary>
		private void sizePropertyRuleControlHeight_LowerValueChanged(decimal value)
		{
			if(numericUpDownFromHeight.Maximum < value)
				numericUpDownFromHeight.Maximum = value;

			numericUpDownFromHeight.Value = value;

			numericUpDownToHeight.Minimum = value;
		}

		/// <summary>
		/// Raises the To height Maximum before setting Value, then caps the From height at it.
		/// </summary>
		private void sizePropertyRuleControlHeight_UpperValueChanged(decimal value)
		{
			if(numericUpDownToHeight.Maximum < value)
				numericUpDownToHeight.Maximum = value;

			numericUpDownToHeight.Value = value;

			numericUpDownFromHeight.Maximum = value;
		}

		/// <summary>
		/// Syncs the height slider and To minimum, stores the range and refreshes.
		/// </summary>
		private void numericUpDownFromHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
			{
				sizePropertyRuleControlHeight.LowerValue = numericUpDownFromHeight.Value;

				numericUpDownToHeight.Minimum = numericUpDownFromHeight.Value;

				UpdateHeightProperty();

				UpdateRules();
			}
		}

		private void numericUpDownFromHeight_Validating(object sender, CancelEventArgs e)
		{
			FormHelper.Instance.ValidateNumericUpDown(numericUpDownFromHeight);
		}

		/// <summary>
		/// Syncs the height slider and From maximum, stores the range and refreshes.
		/// </summary>
		private void numericUpDownToHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if(sizeTabLoaded)
			{
				sizePropertyRuleControlHeight.UpperValue = numericUpDownToHeight.Value;

				numericUpDownFromHeight.Maximum = numericUpDownToHeight.Value;

				UpdateHeightProperty();

				UpdateRules();
			}
		}

		private void numericUpDownToHeight_Validating(object sender, CancelEventArgs e)
		{
			FormHelper.Instance.ValidateNumericUpDown(numericUpDownToHeight);
		}

		/// <summary>
		/// Line-ends counterpart of InitLineTab, for begin and end values, shown only for 1D master
		/// shapes.
		/// </summary>
		private void InitLineEndsTab()
		{
			if(!lineEndsTabLoaded)
			{
				if(mappingRuleEntry.HasRuleProperty("lineBegin"))
				{
					foreach(object lineStyle in mappingRuleEntry.GetRuleProperty("lineBegin").Values)
					{
						lineBegins[lineStyle] = null;
					}
				}
				if(mappingRuleEntry.HasRuleProperty("lineEnd"))
				{
					foreach(object lineWeight in mappingRuleEntry.GetRuleProperty("lineEnd").Values)
					{
						lineEnds[lineWeight] = null;
					}
				}

				foreach(Shape shape in shapes)
				{
					lineBegins[RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineBegin").GetValue(shape)] = null;

					lineEnds[RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineEnd").GetValue(shape)] = null;
				}

				LoadLineBegin();
				LoadLineEnd();

				lineEndsTabLoaded = true;
			}
		}

		/// <summary>
		/// Line begin values are cast to int and used as image indexes into imageListLineEnds.
		/// </summary>
		private void LoadLineBegin()
		{
			ListViewItem item;
			foreach(int lineStyle in lineBegins.Keys)
			{
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineBegin").DisplayText(lineStyle), lineStyle);
				item.Tag = lineStyle;

				if(mappingRuleEntry.HasRuleProperty("lineBegin", lineStyle))
					item.Checked = true;

				listViewLineBegin.Items.Add(item);
			}
		}

		/// <summary>
		/// Line end values share the same image strip as line begins.
		/// </summary>
		private void LoadLineEnd()
		{
			ListViewItem item;
			foreach(int lineWeight in lineEnds.Keys)
			{
				item = new ListViewItem(RulePropertyDefRegistry.Instance.GetRulePropertyDef("lineEnd").DisplayText(lineWeight), lineWeight);
				item.Tag = lineWeight;

				if(mappingRuleEntry.HasRuleProperty("lineEnd", lineWeight))
					item.Checked = true;

				listViewLineEnd.Items.Add(item);
			}
		}

		/// <summary>
		/// Adds or removes the checked begin value, then refreshes.
		/// </summary>
		private void listViewLineBegin_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!lineEndsTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("lineBegin", listViewLineBegin.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("lineBegin", listViewLineBegin.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Adds or removes the checked end value, then refreshes.
		/// </summary>
		private void listViewLineEnd_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(!lineEndsTabLoaded)
				return;

			if(e.NewValue == CheckState.Checked)
				mappingRuleEntry.AddRulePropertyValue("lineEnd", listViewLineEnd.Items[e.Index].Tag);
			else
				mappingRuleEntry.RemoveRuleProperty("lineEnd", listViewLineEnd.Items[e.Index].Tag);

			UpdateRules();
		}

		/// <summary>
		/// Returns a new bitmap filled with the color and outlined in black; the caller owns it.
		/// </summary>
		private static System.Drawing.Bitmap CreateColorImage(Color color, Size size)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(size.Width, size.Height);
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image);
			System.Drawing.Brush brush = new System.Drawing.SolidBrush(color);
			System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black);

			graphics.FillRectangle(brush, 0, 0, size.Width, size.Height);
			// A pen rectangle covers width+1 pixels, so width-1 puts the border on the last column
			// and row: on a 16x16 image it runs from 0 to 15.
			graphics.DrawRectangle(pen, 0, 0, size.Width - 1, size.Height - 1);

			brush.Dispose();
			pen.Dispose();
			graphics.Dispose();

			return image;
		}

		/// <summary>
		/// Renders the shape's picture into a white bitmap of the given size, scaled to fit with
		/// its aspect ratio kept and centered.
		/// </summary>
		private static System.Drawing.Bitmap CreateShapeBitmap(Shape shape, Size size)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(size.Width, size.Height);
			try
			{
				IPictureDisp pic = (IPictureDisp)shape.Picture;
				IntPtr hWmf = new IntPtr(pic.Handle);
				// The true argument makes the Metafile delete the handle when it is disposed.
				System.Drawing.Imaging.Metafile wmf = new System.Drawing.Imaging.Metafile(hWmf, true);

				System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image);

				// The factor is how many times the picture is larger than the image on each axis;
				// the larger factor decides the fit.
				double imageWidth = size.Width, imageHeight = size.Height;
				double xFactor = wmf.Width / imageWidth, yFactor = wmf.Height / imageHeight;

				// For a 32x32 image and a 200x100 picture, the factors are 6.25 and 3.125, so the
				// height becomes 32*100/200 = 16 and the picture is drawn at y = (32-16)/2 = 8.
				if(xFactor > yFactor)
					imageHeight = imageWidth * wmf.Height / wmf.Width;
				else if(xFactor < yFactor)
					imageWidth = imageHeight * wmf.Width / wmf.Height;

				// The white background goes down first, so the unused bands around a non-square
				// picture are white.
				graphics.FillRectangle(new System.Drawing.SolidBrush(Color.White), 0, 0, size.Width, size.Height);
				graphics.DrawImage(wmf, (float) (size.Width - imageWidth) / 2, (float) (size.Height - imageHeight) / 2, (float) imageWidth, (float) imageHeight);

				graphics.Dispose();
				wmf.Dispose();
			}
			catch
			{
			}

			// The empty catch means any failure returns the bitmap as far as it was drawn, so a
			// failed shape still gets a thumbnail slot.
			return image;
		}

		#endregion helper methods
	}
}
