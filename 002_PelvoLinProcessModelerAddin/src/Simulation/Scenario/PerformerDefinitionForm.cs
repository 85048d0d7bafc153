/*
 * Lets the user edit simulation scenarios and their performers in one dialog. The tree on the left
 * holds one node per scenario, each with a resources folder of single performers and a groups
 * folder of group performers and their member nodes, and the tabs on the right show the editor
 * that fits the selected node. A constructor loads Clone results of the given scenarios into a
 * private PMDrawing, and callers read the edited list back through SimulationScenarios. Selecting
 * a node calls SetPerformerToForm to fill the controls, and leaving a field calls
 * GetPerformerFromForm to write them back; the isInSetPerformerToFormMode flag keeps the two from
 * feeding each other. Menu, key, button and drag handlers add, remove, copy, paste and regroup
 * items, then UpdateDefaultPerfomer restores default performers, while a 7-by-24 grid edits a
 * single performer's weekly hours.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;
using PelvoLin.ProcessModeler.Common.Localization;


namespace PelvoLin.ProcessModeler.Addin.Simulation.Scenario
{
	/// <summary>
	/// Most handlers here branch on the runtime type of the selected tree node, using the node
	/// classes declared at the end, to decide which model object they act on.
	/// </summary>
	public class PerformerDefinitionForm : Form, ILocalizableForm
	{
		/// <summary>
		/// Keys into the form's resource strings, read through GetFormResourceString; the menu keys
		/// also identify which context-menu item was clicked, because Menu_Click compares item text
		/// against the same strings.
		/// </summary>
		private const string KEYS_RESOURCES_TEXT = "resources.text";
		private const string KEYS_GROUPS_TEXT = "groups.text";
		
		private const string KEYS_MENU_ADD = "menu.add";
		private const string KEYS_MENU_REMOVE = "menu.remove";
		private const string KEYS_MENU_COPY = "menu.copy";
		private const string KEYS_MENU_PASTE = "menu.paste";
		private const string KEYS_MENU_DEFAULT = "menu.default";

		private const string KEYS_RESOURCE_TEXT = "resource.text";
		private const string KEYS_CONFIRM_RESOURCE_REMOVE = "confirm.resource.remove";
		private const string KEYS_CONFIRM_SCENARIO_REMOVE = "confirm.scenario.remove";
		private const string KEYS_CONFIRM_RESET = "confirm.reset";
		private const string KEYS_ERROR_UNNAMED = "error.unnamed";
		private const string KEYS_ERROR_NAMEEXISTS = "error.nameexists";
		private const string KEYS_ERROR_NOMEMBERS = "error.nomembers";
		private const string KEYS_ERROR_NO_HUMAN_RESOURCE = "error.nohumanresource";
		private const string KEYS_ERROR_NO_NONHUMAN_RESOURCE = "error.nononhumanresource";

		/// <summary>
		/// The pattern keys feed GetAvailabePerformerName and GetAvailabeScenarioName to build new
		/// unique names; the unnamed text is both the placeholder for an emptied name and a value
		/// both name validators reject.
		/// </summary>
		private const string KEYS_UNNAMED_TEXT = "unnamed.text";
		private const string KEYS_GROUPNAME_PATTERN = "groupname.pattern";
		private const string KEYS_RESOURCENAME_PATTERN = "resourcename.pattern";
		private const string KEYS_SCENARIONAME_PATTERN = "scenarioname.pattern";
		private const string KEYS_WORKINGHOURS_TEXT = "workinghours.text";
		
		private TabPage tabPageScenario;
		private TabPage tabPageEdit;
		private TabPage tabPageShift;
		private TabPage tabPageResources;
		private TabPage tabPageGroups;

		/// <summary>
		/// Shift list of the selected performer as last loaded by SetPerformerToForm.
		/// </summary>
		private ArrayList actualShifts = new ArrayList();
		/// <summary>
		/// Editing copy of the shift grid, indexed [day row, hour]: 7 rows by 24 hours, so at most
		/// 168 hours can be set.
		/// </summary>
		private bool[,] shiftArray = new bool[7, 24];
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControlPerformers;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonHelp;
		private ToolTip toolTip;
		private ImageList imageListIcons;
		private CheckBox checkBoxIsHuman;
		private Label labelName;
		private Label labelDesc;
		private TextBox textBoxName;
		private TextBox textBoxDescription;
		private Label labelOrganizationUnit;
		private TextBox textBoxCostPerHour;
		private Label labelCostPerHour;
		private TextBox textBoxCostPerUse;
		private Label labelCostPerUse;
		private ComboBox comboBoxOrganizationUnit;
		private TextBox textBoxCapacity;
		private Label labelCapacity;
		private FormResourceManager formResourceManager;
		
		/// <summary>
		/// Drag-painting state for the shift panel: the last cell changed and the value of the cell
		/// the drag started on; -1 means no drag is under way, and panelShift_MouseUp resets all
		/// three.
		/// </summary>
		private int lastChangedDay = -1;
		private int lastChangedHour = -1;
		private int lastAvailability = -1;

		/// <summary>
		/// Tree node currently highlighted as a drop target, with its original back color so
		/// RestoreDropTarget can put it back.
		/// </summary>
		private TreeNode dropTarget = null;
		private Color dropTargetBackColor;
		
		private TreeView treeViewPerformers;
		private TextBox textBoxOrganizationUnit;
		private Label labelMonday;
		private Label labelTuesday;
		private Label labelWednesday;
		private Label labelThursday;
		private Label labelFriday;
		private Label labelSaturday;
		private Label labelSunday;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label label5;
		private Label label6;
		private Label label7;
		private Label label8;
		private Label label9;
		private Label label10;
		private Label label11;
		private Label label12;
		private Label label13;

		/// <summary>
		/// True while SetPerformerToForm fills the controls; change events raised by that filling
		/// then skip GetPerformerFromForm, so loading a performer never writes half-loaded values
		/// back into it.
		/// </summary>
		private bool isInSetPerformerToFormMode = false;
		
		/// <summary>
		/// Graphics created once for panelShift; all grid drawing goes through it rather than
		/// through the Paint event's own Graphics, which is why paint can be called with null
		/// arguments.
		/// </summary>
		private Graphics shiftGraphics;
		private bool mouseIsDown = false;

		private Panel panelShift;

		/// <summary>
		/// Width of one hour cell in pixels, set by InitShiftPanel; heightRectangle below is the
		/// height of one day row.
		/// </summary>
		private float widthRectangle;
		private Button buttonDefault;
		private Button buttonClear;
		private Label labelSelected;

		private float heightRectangle;
		private Button buttonFill;
		private TextBox textBoxScenarioName;
		private Label labelScenarioName;
		private Button buttonScenarioAddResource;
		private Button buttonScenarioAddGroup;
		private Button buttonAddResource;
		private Button buttonAddGroup;
		private Label labelWorkingHours;

		/// <summary>
		/// True when only the default scenario is edited; then scenarios can't be added, copied or
		/// pasted, and Reset restores a single factory default scenario.
		/// </summary>
		private bool isInUpdateDefaultScenarioMode = false;

		/// <summary>
		/// Holder of the scenarios being edited; its SimulationScenarios list is what the public
		/// property returns.
		/// </summary>
		private PMDrawing pseudoPmDrawing;

		/// <summary>
		/// Clipboard for the context menu: a reference to the copied performer or scenario, never
		/// both at once; Clone is called only when pasting.
		/// </summary>
		private Performer copiedPerformer;
		private SimulationScenario copiedScenerio;
		private Button buttonReset;
		private Addin.Util.EditableListView listViewPerformers;

		private Label labelPerformers;
		private ColumnHeader columnHeaderPerformer;
		private ColumnHeader columnHeaderNumber;
		private TextBox textBoxNumberOfPerformers;

		private RadioButton radioButtonGroupAll;
		private RadioButton radioButtonGroupOne;
		private ColumnHeader columnHeaderTotalNumber;

		/// <summary>
		/// Shared setup for both public constructors. InitShiftPanel must run after
		/// InitializeComponent, because it reads panelShift's final size and writes the localized
		/// day labels.
		/// </summary>
		private PerformerDefinitionForm()
		{
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			InitShiftPanel();
		}

		/// <summary>
		/// Opens the form on a list of scenarios; a null or empty list yields one new scenario.
		/// </summary>
		public PerformerDefinitionForm(ArrayList simulationScenarios) : this()
		{
			this.isInUpdateDefaultScenarioMode = false;
			InitScenarios(simulationScenarios);
		}

		/// <summary>
		/// Opens the form on one default scenario and switches menus and Reset into their
		/// default-scenario behaviour.
		/// </summary>
		public PerformerDefinitionForm(SimulationScenario defaultScenario) : this()
		{
			this.isInUpdateDefaultScenarioMode = true;
			InitDefaultScenario(defaultScenario);
		}

		/// <summary>
		/// Scenarios as edited in the form, meant to be read after the dialog closes with OK.
		/// </summary>
		public ArrayList SimulationScenarios
		{
			get { return pseudoPmDrawing.SimulationScenarios; }
		}

		#region Implementation of ILocalizableForm
		public string ResourceManagerBaseName
		{
			get {return "PelvoLin.ProcessModeler.Addin.Simulation.Scenario.Resources.PerformerDefinitionForm";}
		}

		public System.ComponentModel.IContainer Components
		{
			get {return this.components;}
		}

		/// <summary>
		/// Returns the localized text for a key, or String.Empty when no resource manager was
		/// obtained at construction.
		/// </summary>
		public string GetFormResourceString(String key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return String.Empty;
			}
		}
		#endregion

		/// <summary>
		/// Disposing the components container also disposes the image list and tool tip created
		/// with it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Rebuilds the tree in a new PMDrawing: each scenario's Clone result gets its own node,
		/// the first scenario is selected and shown, and default performers are filled in at the
		/// end. Any exception is logged and swallowed, leaving the form with whatever nodes were
		/// built before the failure.
		/// </summary>
		private void InitScenarios(ArrayList simulationScenarios)
		{
			try
			{
				pseudoPmDrawing = new PMDrawing();
				if (simulationScenarios != null && simulationScenarios.Count > 0)
				{
					foreach (SimulationScenario simulationScenario in simulationScenarios)
					{
						AddScenarioTreeNode(simulationScenario.Clone(true, true));
					}
					// AddScenarioTreeNode selects each node it adds, so selection is moved back to
					// the first scenario here.
					treeViewPerformers.SelectedNode = treeViewPerformers.Nodes[0];
					SetPerformerToForm(false);
				}
				else
				{
					// Without given scenarios a new one is created from the factory default, so
					// the tree never starts empty.
					AddNewScenarioTreeNode();
				}
				UpdateDefaultPerfomer();
			}
			catch (Exception ex)
			{
				Common.Logger.PMLogger.Instance.ErrorLog(ex.Message);
				Common.Logger.PMLogger.Instance.DebugLog(ex);
			}
		}

		/// <summary>
		/// Same as InitScenarios for exactly one scenario; a null defaultScenario throws inside the
		/// try, which logs it and leaves the tree empty.
		/// </summary>
		private void InitDefaultScenario(SimulationScenario defaultScenario)
		{
			try
			{
				this.pseudoPmDrawing = new PMDrawing();
				AddScenarioTreeNode(defaultScenario.Clone(true, true));
				treeViewPerformers.SelectedNode = treeViewPerformers.Nodes[0];
				SetPerformerToForm(false);
				UpdateDefaultPerfomer();
			}
			catch (Exception exception)
			{
				Common.Logger.PMLogger.Instance.ErrorLog(exception.Message);
				Common.Logger.PMLogger.Instance.DebugLog(exception);
			}
		}

		/// <summary>
		/// Labels the seven day rows and sizes the grid cells. Example: a panel 241 pixels wide and
		/// 71 high gives cells 10 by 10, the spare pixel leaving room for the closing grid line on
		/// the right and bottom.
		/// </summary>
		private void InitShiftPanel()
		{
			labelMonday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Monday);
			labelTuesday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Tuesday);
			labelWednesday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Wednesday);
			labelThursday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Thursday);
			labelFriday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Friday);
			labelSaturday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Saturday);
			labelSunday.Text = Shift.GetLocalizedDayOfWeek(DayOfWeek.Sunday);

			// This Graphics is kept for the form's lifetime and reused by every repaint.
			shiftGraphics = panelShift.CreateGraphics();

			widthRectangle = (panelShift.Width - 1) / 24f;
			heightRectangle = (panelShift.Height - 1) / 7f;
		}
		
		/// <summary>
		/// Designer-built layout: creates every control, applies localized texts and positions from
		/// the resource file, and wires the event handlers defined in this class.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformerDefinitionForm));
			this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
			this.tabControlPerformers = new System.Windows.Forms.TabControl();
			this.tabPageScenario = new System.Windows.Forms.TabPage();
			this.textBoxNumberOfPerformers = new System.Windows.Forms.TextBox();
			this.labelPerformers = new System.Windows.Forms.Label();
			this.listViewPerformers = new Addin.Util.EditableListView();
			this.columnHeaderPerformer = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderNumber = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTotalNumber = new System.Windows.Forms.ColumnHeader();
			this.buttonScenarioAddGroup = new System.Windows.Forms.Button();
			this.buttonScenarioAddResource = new System.Windows.Forms.Button();
			this.textBoxScenarioName = new System.Windows.Forms.TextBox();
			this.labelScenarioName = new System.Windows.Forms.Label();
			this.tabPageResources = new System.Windows.Forms.TabPage();
			this.buttonAddResource = new System.Windows.Forms.Button();
			this.tabPageGroups = new System.Windows.Forms.TabPage();
			this.buttonAddGroup = new System.Windows.Forms.Button();
			this.tabPageEdit = new System.Windows.Forms.TabPage();
			this.radioButtonGroupOne = new System.Windows.Forms.RadioButton();
			this.radioButtonGroupAll = new System.Windows.Forms.RadioButton();
			this.textBoxCapacity = new System.Windows.Forms.TextBox();
			this.labelCapacity = new System.Windows.Forms.Label();
			this.comboBoxOrganizationUnit = new System.Windows.Forms.ComboBox();
			this.checkBoxIsHuman = new System.Windows.Forms.CheckBox();
			this.textBoxCostPerUse = new System.Windows.Forms.TextBox();
			this.labelCostPerUse = new System.Windows.Forms.Label();
			this.textBoxCostPerHour = new System.Windows.Forms.TextBox();
			this.labelCostPerHour = new System.Windows.Forms.Label();
			this.labelOrganizationUnit = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelDesc = new System.Windows.Forms.Label();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxOrganizationUnit = new System.Windows.Forms.TextBox();
			this.tabPageShift = new System.Windows.Forms.TabPage();
			this.labelWorkingHours = new System.Windows.Forms.Label();
			this.buttonFill = new System.Windows.Forms.Button();
			this.labelSelected = new System.Windows.Forms.Label();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonDefault = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelSunday = new System.Windows.Forms.Label();
			this.labelSaturday = new System.Windows.Forms.Label();
			this.labelFriday = new System.Windows.Forms.Label();
			this.labelThursday = new System.Windows.Forms.Label();
			this.labelWednesday = new System.Windows.Forms.Label();
			this.labelTuesday = new System.Windows.Forms.Label();
			this.panelShift = new System.Windows.Forms.Panel();
			this.labelMonday = new System.Windows.Forms.Label();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonReset = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.treeViewPerformers = new System.Windows.Forms.TreeView();
			this.tabControlPerformers.SuspendLayout();
			this.tabPageScenario.SuspendLayout();
			this.tabPageResources.SuspendLayout();
			this.tabPageGroups.SuspendLayout();
			this.tabPageEdit.SuspendLayout();
			this.tabPageShift.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageListIcons
			// 
			this.imageListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListIcons.ImageStream")));
			this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListIcons.Images.SetKeyName(0, "");
			this.imageListIcons.Images.SetKeyName(1, "");
			this.imageListIcons.Images.SetKeyName(2, "");
			this.imageListIcons.Images.SetKeyName(3, "");
			this.imageListIcons.Images.SetKeyName(4, "");
			this.imageListIcons.Images.SetKeyName(5, "");
			this.imageListIcons.Images.SetKeyName(6, "");
			this.imageListIcons.Images.SetKeyName(7, "");
			// 
			// tabControlPerformers
			// 
			resources.ApplyResources(this.tabControlPerformers, "tabControlPerformers");
			this.tabControlPerformers.Controls.Add(this.tabPageScenario);
			this.tabControlPerformers.Controls.Add(this.tabPageResources);
			this.tabControlPerformers.Controls.Add(this.tabPageGroups);
			this.tabControlPerformers.Controls.Add(this.tabPageEdit);
			this.tabControlPerformers.Controls.Add(this.tabPageShift);
			this.tabControlPerformers.ImageList = this.imageListIcons;
			this.tabControlPerformers.Name = "tabControlPerformers";
			this.tabControlPerformers.SelectedIndex = 0;
			this.tabControlPerformers.SelectedIndexChanged += new System.EventHandler(this.tabControlPerformers_SelectedIndexChanged);
			// 
			// tabPageScenario
			// 
			this.tabPageScenario.Controls.Add(this.textBoxNumberOfPerformers);
			this.tabPageScenario.Controls.Add(this.labelPerformers);
			this.tabPageScenario.Controls.Add(this.listViewPerformers);
			this.tabPageScenario.Controls.Add(this.buttonScenarioAddGroup);
			this.tabPageScenario.Controls.Add(this.buttonScenarioAddResource);
			this.tabPageScenario.Controls.Add(this.textBoxScenarioName);
			this.tabPageScenario.Controls.Add(this.labelScenarioName);
			resources.ApplyResources(this.tabPageScenario, "tabPageScenario");
			this.tabPageScenario.Name = "tabPageScenario";
			// 
			// textBoxNumberOfPerformers
			// 
			resources.ApplyResources(this.textBoxNumberOfPerformers, "textBoxNumberOfPerformers");
			this.textBoxNumberOfPerformers.Name = "textBoxNumberOfPerformers";
			this.textBoxNumberOfPerformers.Enter += new System.EventHandler(this.textBoxNumberOfPerformers_Enter);
			this.textBoxNumberOfPerformers.Leave += new System.EventHandler(this.textBoxNumberOfPerformers_Leave);
			// 
			// labelPerformers
			// 
			resources.ApplyResources(this.labelPerformers, "labelPerformers");
			this.labelPerformers.Name = "labelPerformers";
			// 
			// listViewPerformers
			// 
			this.listViewPerformers.AllowColumnReorder = true;
			resources.ApplyResources(this.listViewPerformers, "listViewPerformers");
			this.listViewPerformers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderPerformer,
            this.columnHeaderNumber,
            this.columnHeaderTotalNumber});
			this.listViewPerformers.DoubleClickActivation = false;
			this.listViewPerformers.FullRowSelect = true;
			this.listViewPerformers.MultiSelect = false;
			this.listViewPerformers.Name = "listViewPerformers";
			this.listViewPerformers.SmallImageList = this.imageListIcons;
			this.toolTip.SetToolTip(this.listViewPerformers, resources.GetString("listViewPerformers.ToolTip"));
			this.listViewPerformers.UseCompatibleStateImageBehavior = false;
			this.listViewPerformers.View = System.Windows.Forms.View.Details;
			this.listViewPerformers.SubItemClicked += new Addin.Util.SubItemEventHandler(this.listViewPerformers_SubItemClicked);
			this.listViewPerformers.DoubleClick += new System.EventHandler(this.listViewPerformers_DoubleClick);
			this.listViewPerformers.Resize += new System.EventHandler(this.listViewPerformers_Resize);
			this.listViewPerformers.SubItemEndEditing += new Addin.Util.SubItemEndEditingEventHandler(this.listViewPerformers_SubItemEndEditing);
			// 
			// columnHeaderPerformer
			// 
			resources.ApplyResources(this.columnHeaderPerformer, "columnHeaderPerformer");
			// 
			// columnHeaderNumber
			// 
			resources.ApplyResources(this.columnHeaderNumber, "columnHeaderNumber");
			// 
			// columnHeaderTotalNumber
			// 
			resources.ApplyResources(this.columnHeaderTotalNumber, "columnHeaderTotalNumber");
			// 
			// buttonScenarioAddGroup
			// 
			resources.ApplyResources(this.buttonScenarioAddGroup, "buttonScenarioAddGroup");
			this.buttonScenarioAddGroup.Name = "buttonScenarioAddGroup";
			this.toolTip.SetToolTip(this.buttonScenarioAddGroup, resources.GetString("buttonScenarioAddGroup.ToolTip"));
			this.buttonScenarioAddGroup.Click += new System.EventHandler(this.ButtonAddGroup_Click);
			// 
			// buttonScenarioAddResource
			// 
			resources.ApplyResources(this.buttonScenarioAddResource, "buttonScenarioAddResource");
			this.buttonScenarioAddResource.Name = "buttonScenarioAddResource";
			this.toolTip.SetToolTip(this.buttonScenarioAddResource, resources.GetString("buttonScenarioAddResource.ToolTip"));
			this.buttonScenarioAddResource.Click += new System.EventHandler(this.ButtonAddResource_Click);
			// 
			// textBoxScenarioName
			// 
			resources.ApplyResources(this.textBoxScenarioName, "textBoxScenarioName");
			this.textBoxScenarioName.Name = "textBoxScenarioName";
			this.toolTip.SetToolTip(this.textBoxScenarioName, resources.GetString("textBoxScenarioName.ToolTip"));
			this.textBoxScenarioName.Enter += new System.EventHandler(this.textBoxScenarioName_Enter);
			this.textBoxScenarioName.Leave += new System.EventHandler(this.textBoxScenarioName_Leave);
			this.textBoxScenarioName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxScenarioName_KeyDown);
			// 
			// labelScenarioName
			// 
			resources.ApplyResources(this.labelScenarioName, "labelScenarioName");
			this.labelScenarioName.Name = "labelScenarioName";
			// 
			// tabPageResources
			// 
			this.tabPageResources.Controls.Add(this.buttonAddResource);
			resources.ApplyResources(this.tabPageResources, "tabPageResources");
			this.tabPageResources.Name = "tabPageResources";
			// 
			// buttonAddResource
			// 
			resources.ApplyResources(this.buttonAddResource, "buttonAddResource");
			this.buttonAddResource.Name = "buttonAddResource";
			this.toolTip.SetToolTip(this.buttonAddResource, resources.GetString("buttonAddResource.ToolTip"));
			this.buttonAddResource.Click += new System.EventHandler(this.ButtonAddResource_Click);
			// 
			// tabPageGroups
			// 
			this.tabPageGroups.Controls.Add(this.buttonAddGroup);
			resources.ApplyResources(this.tabPageGroups, "tabPageGroups");
			this.tabPageGroups.Name = "tabPageGroups";
			// 
			// buttonAddGroup
			// 
			resources.ApplyResources(this.buttonAddGroup, "buttonAddGroup");
			this.buttonAddGroup.Name = "buttonAddGroup";
			this.toolTip.SetToolTip(this.buttonAddGroup, resources.GetString("buttonAddGroup.ToolTip"));
			this.buttonAddGroup.Click += new System.EventHandler(this.ButtonAddGroup_Click);
			// 
			// tabPageEdit
			// 
			this.tabPageEdit.Controls.Add(this.radioButtonGroupOne);
			this.tabPageEdit.Controls.Add(this.radioButtonGroupAll);
			this.tabPageEdit.Controls.Add(this.textBoxCapacity);
			this.tabPageEdit.Controls.Add(this.labelCapacity);
			this.tabPageEdit.Controls.Add(this.comboBoxOrganizationUnit);
			this.tabPageEdit.Controls.Add(this.checkBoxIsHuman);
			this.tabPageEdit.Controls.Add(this.textBoxCostPerUse);
			this.tabPageEdit.Controls.Add(this.labelCostPerUse);
			this.tabPageEdit.Controls.Add(this.textBoxCostPerHour);
			this.tabPageEdit.Controls.Add(this.labelCostPerHour);
			this.tabPageEdit.Controls.Add(this.labelOrganizationUnit);
			this.tabPageEdit.Controls.Add(this.textBoxDescription);
			this.tabPageEdit.Controls.Add(this.textBoxName);
			this.tabPageEdit.Controls.Add(this.labelDesc);
			this.tabPageEdit.Controls.Add(this.labelName);
			this.tabPageEdit.Controls.Add(this.textBoxOrganizationUnit);
			resources.ApplyResources(this.tabPageEdit, "tabPageEdit");
			this.tabPageEdit.Name = "tabPageEdit";
			// 
			// radioButtonGroupOne
			// 
			resources.ApplyResources(this.radioButtonGroupOne, "radioButtonGroupOne");
			this.radioButtonGroupOne.Name = "radioButtonGroupOne";
			this.toolTip.SetToolTip(this.radioButtonGroupOne, resources.GetString("radioButtonGroupOne.ToolTip"));
			this.radioButtonGroupOne.CheckedChanged += new System.EventHandler(this.radioButtonGroup_CheckedChanged);
			// 
			// radioButtonGroupAll
			// 
			resources.ApplyResources(this.radioButtonGroupAll, "radioButtonGroupAll");
			this.radioButtonGroupAll.Checked = true;
			this.radioButtonGroupAll.Name = "radioButtonGroupAll";
			this.radioButtonGroupAll.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonGroupAll, resources.GetString("radioButtonGroupAll.ToolTip"));
			this.radioButtonGroupAll.CheckedChanged += new System.EventHandler(this.radioButtonGroup_CheckedChanged);
			// 
			// textBoxCapacity
			// 
			resources.ApplyResources(this.textBoxCapacity, "textBoxCapacity");
			this.textBoxCapacity.Name = "textBoxCapacity";
			this.toolTip.SetToolTip(this.textBoxCapacity, resources.GetString("textBoxCapacity.ToolTip"));
			this.textBoxCapacity.Enter += new System.EventHandler(this.TextBox_Enter);
			this.textBoxCapacity.Leave += new System.EventHandler(this.TextBox_Leave);
			// 
			// labelCapacity
			// 
			resources.ApplyResources(this.labelCapacity, "labelCapacity");
			this.labelCapacity.Name = "labelCapacity";
			// 
			// comboBoxOrganizationUnit
			// 
			resources.ApplyResources(this.comboBoxOrganizationUnit, "comboBoxOrganizationUnit");
			this.comboBoxOrganizationUnit.Name = "comboBoxOrganizationUnit";
			this.toolTip.SetToolTip(this.comboBoxOrganizationUnit, resources.GetString("comboBoxOrganizationUnit.ToolTip"));
			this.comboBoxOrganizationUnit.Leave += new System.EventHandler(this.TextBox_Leave);
			this.comboBoxOrganizationUnit.Enter += new System.EventHandler(this.TextBox_Enter);
			this.comboBoxOrganizationUnit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxOrganizationUnit_KeyDown);
			// 
			// checkBoxIsHuman
			// 
			resources.ApplyResources(this.checkBoxIsHuman, "checkBoxIsHuman");
			this.checkBoxIsHuman.ImageList = this.imageListIcons;
			this.checkBoxIsHuman.Name = "checkBoxIsHuman";
			this.toolTip.SetToolTip(this.checkBoxIsHuman, resources.GetString("checkBoxIsHuman.ToolTip"));
			this.checkBoxIsHuman.CheckedChanged += new System.EventHandler(this.checkBoxIsHuman_CheckedChanged);
			// 
			// textBoxCostPerUse
			// 
			resources.ApplyResources(this.textBoxCostPerUse, "textBoxCostPerUse");
			this.textBoxCostPerUse.Name = "textBoxCostPerUse";
			this.toolTip.SetToolTip(this.textBoxCostPerUse, resources.GetString("textBoxCostPerUse.ToolTip"));
			this.textBoxCostPerUse.Enter += new System.EventHandler(this.TextBox_Enter);
			this.textBoxCostPerUse.Leave += new System.EventHandler(this.TextBox_Leave);
			this.textBoxCostPerUse.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxCostPerUse_KeyDown);
			// 
			// labelCostPerUse
			// 
			resources.ApplyResources(this.labelCostPerUse, "labelCostPerUse");
			this.labelCostPerUse.Name = "labelCostPerUse";
			// 
			// textBoxCostPerHour
			// 
			resources.ApplyResources(this.textBoxCostPerHour, "textBoxCostPerHour");
			this.textBoxCostPerHour.Name = "textBoxCostPerHour";
			this.toolTip.SetToolTip(this.textBoxCostPerHour, resources.GetString("textBoxCostPerHour.ToolTip"));
			this.textBoxCostPerHour.Enter += new System.EventHandler(this.TextBox_Enter);
			this.textBoxCostPerHour.Leave += new System.EventHandler(this.TextBox_Leave);
			this.textBoxCostPerHour.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxCostPerHour_KeyDown);
			// 
			// labelCostPerHour
			// 
			resources.ApplyResources(this.labelCostPerHour, "labelCostPerHour");
			this.labelCostPerHour.Name = "labelCostPerHour";
			// 
			// labelOrganizationUnit
			// 
			resources.ApplyResources(this.labelOrganizationUnit, "labelOrganizationUnit");
			this.labelOrganizationUnit.Name = "labelOrganizationUnit";
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.AcceptsReturn = true;
			resources.ApplyResources(this.textBoxDescription, "textBoxDescription");
			this.textBoxDescription.Name = "textBoxDescription";
			this.toolTip.SetToolTip(this.textBoxDescription, resources.GetString("textBoxDescription.ToolTip"));
			this.textBoxDescription.Enter += new System.EventHandler(this.TextBox_Enter);
			this.textBoxDescription.Leave += new System.EventHandler(this.TextBox_Leave);
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
			this.textBoxName.Enter += new System.EventHandler(this.TextBox_Enter);
			this.textBoxName.Leave += new System.EventHandler(this.TextBox_Leave);
			this.textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxName_KeyDown);
			// 
			// labelDesc
			// 
			resources.ApplyResources(this.labelDesc, "labelDesc");
			this.labelDesc.Name = "labelDesc";
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// textBoxOrganizationUnit
			// 
			resources.ApplyResources(this.textBoxOrganizationUnit, "textBoxOrganizationUnit");
			this.textBoxOrganizationUnit.Name = "textBoxOrganizationUnit";
			this.textBoxOrganizationUnit.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxOrganizationUnit, resources.GetString("textBoxOrganizationUnit.ToolTip"));
			// 
			// tabPageShift
			// 
			this.tabPageShift.Controls.Add(this.labelWorkingHours);
			this.tabPageShift.Controls.Add(this.buttonFill);
			this.tabPageShift.Controls.Add(this.labelSelected);
			this.tabPageShift.Controls.Add(this.buttonClear);
			this.tabPageShift.Controls.Add(this.buttonDefault);
			this.tabPageShift.Controls.Add(this.label13);
			this.tabPageShift.Controls.Add(this.label10);
			this.tabPageShift.Controls.Add(this.label11);
			this.tabPageShift.Controls.Add(this.label12);
			this.tabPageShift.Controls.Add(this.label7);
			this.tabPageShift.Controls.Add(this.label8);
			this.tabPageShift.Controls.Add(this.label9);
			this.tabPageShift.Controls.Add(this.label4);
			this.tabPageShift.Controls.Add(this.label5);
			this.tabPageShift.Controls.Add(this.label6);
			this.tabPageShift.Controls.Add(this.label3);
			this.tabPageShift.Controls.Add(this.label2);
			this.tabPageShift.Controls.Add(this.label1);
			this.tabPageShift.Controls.Add(this.labelSunday);
			this.tabPageShift.Controls.Add(this.labelSaturday);
			this.tabPageShift.Controls.Add(this.labelFriday);
			this.tabPageShift.Controls.Add(this.labelThursday);
			this.tabPageShift.Controls.Add(this.labelWednesday);
			this.tabPageShift.Controls.Add(this.labelTuesday);
			this.tabPageShift.Controls.Add(this.panelShift);
			this.tabPageShift.Controls.Add(this.labelMonday);
			resources.ApplyResources(this.tabPageShift, "tabPageShift");
			this.tabPageShift.Name = "tabPageShift";
			// 
			// labelWorkingHours
			// 
			resources.ApplyResources(this.labelWorkingHours, "labelWorkingHours");
			this.labelWorkingHours.Name = "labelWorkingHours";
			// 
			// buttonFill
			// 
			resources.ApplyResources(this.buttonFill, "buttonFill");
			this.buttonFill.Name = "buttonFill";
			this.toolTip.SetToolTip(this.buttonFill, resources.GetString("buttonFill.ToolTip"));
			this.buttonFill.Click += new System.EventHandler(this.buttonFill_Click);
			// 
			// labelSelected
			// 
			resources.ApplyResources(this.labelSelected, "labelSelected");
			this.labelSelected.Name = "labelSelected";
			// 
			// buttonClear
			// 
			resources.ApplyResources(this.buttonClear, "buttonClear");
			this.buttonClear.Name = "buttonClear";
			this.toolTip.SetToolTip(this.buttonClear, resources.GetString("buttonClear.ToolTip"));
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonDefault
			// 
			resources.ApplyResources(this.buttonDefault, "buttonDefault");
			this.buttonDefault.Name = "buttonDefault";
			this.toolTip.SetToolTip(this.buttonDefault, resources.GetString("buttonDefault.ToolTip"));
			this.buttonDefault.Click += new System.EventHandler(this.buttonDefault_Click);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelSunday
			// 
			resources.ApplyResources(this.labelSunday, "labelSunday");
			this.labelSunday.Name = "labelSunday";
			// 
			// labelSaturday
			// 
			resources.ApplyResources(this.labelSaturday, "labelSaturday");
			this.labelSaturday.Name = "labelSaturday";
			// 
			// labelFriday
			// 
			resources.ApplyResources(this.labelFriday, "labelFriday");
			this.labelFriday.Name = "labelFriday";
			// 
			// labelThursday
			// 
			resources.ApplyResources(this.labelThursday, "labelThursday");
			this.labelThursday.Name = "labelThursday";
			// 
			// labelWednesday
			// 
			resources.ApplyResources(this.labelWednesday, "labelWednesday");
			this.labelWednesday.Name = "labelWednesday";
			// 
			// labelTuesday
			// 
			resources.ApplyResources(this.labelTuesday, "labelTuesday");
			this.labelTuesday.Name = "labelTuesday";
			// 
			// panelShift
			// 
			this.panelShift.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.panelShift, "panelShift");
			this.panelShift.Name = "panelShift";
			this.panelShift.MouseLeave += new System.EventHandler(this.panelShift_MouseLeave);
			this.panelShift.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelShift_MouseDown);
			this.panelShift.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelShift_MouseMove);
			this.panelShift.Paint += new System.Windows.Forms.PaintEventHandler(this.panelShift_Paint);
			this.panelShift.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelShift_MouseUp);
			// 
			// labelMonday
			// 
			resources.ApplyResources(this.labelMonday, "labelMonday");
			this.labelMonday.Name = "labelMonday";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonReset);
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.Name = "buttonReset";
			this.toolTip.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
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
			this.buttonOK.Name = "buttonOK";
			this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// treeViewPerformers
			// 
			this.treeViewPerformers.AllowDrop = true;
			resources.ApplyResources(this.treeViewPerformers, "treeViewPerformers");
			this.treeViewPerformers.HideSelection = false;
			this.treeViewPerformers.ImageList = this.imageListIcons;
			this.treeViewPerformers.ItemHeight = 16;
			this.treeViewPerformers.Name = "treeViewPerformers";
			this.toolTip.SetToolTip(this.treeViewPerformers, resources.GetString("treeViewPerformers.ToolTip"));
			this.treeViewPerformers.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewPerformers_DragDrop);
			this.treeViewPerformers.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewPerformers_DragOver);
			this.treeViewPerformers.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewPerformers_AfterSelect);
			this.treeViewPerformers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewPerformers_MouseUp);
			this.treeViewPerformers.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewPerformers_DragEnter);
			this.treeViewPerformers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeViewPerformers_KeyUp);
			this.treeViewPerformers.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewPerformers_ItemDrag);
			// 
			// PerformerDefinitionForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.tabControlPerformers);
			this.Controls.Add(this.treeViewPerformers);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PerformerDefinitionForm";
			this.tabControlPerformers.ResumeLayout(false);
			this.tabPageScenario.ResumeLayout(false);
			this.tabPageScenario.PerformLayout();
			this.tabPageResources.ResumeLayout(false);
			this.tabPageGroups.ResumeLayout(false);
			this.tabPageEdit.ResumeLayout(false);
			this.tabPageEdit.PerformLayout();
			this.tabPageShift.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Validates every scenario before closing: each needs at least one human and one non-human
		/// performer, and each group needs at least one member. On the first failure the offending
		/// node is selected, an error is shown and the dialog stays open; DialogResult is set only
		/// when every check passes.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			foreach (ScenarioTreeNode scenarioTreeNode in this.treeViewPerformers.Nodes)
			{
				SimulationScenario simulationScenario = scenarioTreeNode.SimulationScenario;
				String errorText = string.Empty;
                // The human check runs first, so a scenario lacking both kinds reports only the
                // missing human performer.
                if (!simulationScenario.HasHumanPerformers())
                {
					errorText = String.Format(this.GetFormResourceString(KEYS_ERROR_NO_HUMAN_RESOURCE), simulationScenario.Name);
				}
                else if (!simulationScenario.HasNonHumanPerformers())
				{
					errorText = String.Format(this.GetFormResourceString(KEYS_ERROR_NO_NONHUMAN_RESOURCE), simulationScenario.Name);
				}
				if (errorText != string.Empty)
				{
					this.treeViewPerformers.SelectedNode = scenarioTreeNode;
					ShowErrorMessage(errorText);
					return;
				}
				// Child 1 is the groups folder, as AddScenarioTreeNode builds every scenario node.
				TreeNode grouPsTreeNode = scenarioTreeNode.Nodes[1];
				foreach (GroupPerformerTreeNode groupPerformerTreeNode in grouPsTreeNode.Nodes)
				{
					GroupPerformer groupPerformer = (GroupPerformer)groupPerformerTreeNode.Performer;
					if (groupPerformer.Performers.Count == 0)
					{
						this.treeViewPerformers.SelectedNode = groupPerformerTreeNode;
						this.tabControlPerformers.SelectedTab = tabPageEdit;
						ShowErrorMessage(String.Format(this.GetFormResourceString(KEYS_ERROR_NOMEMBERS), groupPerformer.Name));
						return;
					}
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		private void ShowErrorMessage(string text)
		{
			MessageBox.Show(text, this.GetFormResourceString(KEYS_RESOURCE_TEXT), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(26700);
		}

		/// <summary>
		/// After confirmation, drops every scenario in the tree and starts again from the factory
		/// default; the list returned by SimulationScenarios is replaced too, because both Init
		/// methods create a new PMDrawing.
		/// </summary>
		private void buttonReset_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(GetFormResourceString(KEYS_CONFIRM_RESET), this.GetFormResourceString(KEYS_RESOURCE_TEXT), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Nodes are cleared first because the Init methods only add nodes.
				this.treeViewPerformers.Nodes.Clear();
				if (this.isInUpdateDefaultScenarioMode)
				{
					this.InitDefaultScenario(ScenarioHelper.CreateFactoryDefaultScenario());
				}
				else
				{
					ArrayList simulationScenarios = new ArrayList();
					simulationScenarios.Add(ScenarioHelper.GetFactoryDefaultScenario());
					InitScenarios(simulationScenarios);
				}
			}
		}

		/// <summary>
		/// With a scenario or folder node selected, selection moves to that scenario's resources
		/// folder (child 0) so MenuAdd_Click adds a single performer there; with a performer
		/// selected, MenuAdd_Click uses its parent folder.
		/// </summary>
		private void ButtonAddResource_Click(object sender, System.EventArgs e)
		{
			if ((this.treeViewPerformers.SelectedNode is ScenarioTreeNode) || (this.treeViewPerformers.SelectedNode is FolderTreeNode))
			{
				this.treeViewPerformers.SelectedNode = GetScenarioTreeNode(this.treeViewPerformers.SelectedNode).Nodes[0];
			}
			MenuAdd_Click(this.treeViewPerformers.SelectedNode);
		}

		/// <summary>
		/// Same as ButtonAddResource_Click but redirects to the groups folder at child 1, so a
		/// group is added.
		/// </summary>
		private void ButtonAddGroup_Click(object sender, System.EventArgs e)
		{
			if ((this.treeViewPerformers.SelectedNode is ScenarioTreeNode) || (this.treeViewPerformers.SelectedNode is FolderTreeNode))
			{
				this.treeViewPerformers.SelectedNode = GetScenarioTreeNode(this.treeViewPerformers.SelectedNode).Nodes[1];
			}
			MenuAdd_Click(this.treeViewPerformers.SelectedNode);
		}

		/// <summary>
		/// A single right click opens the context menu at the cursor.
		/// </summary>
		private void treeViewPerformers_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && e.Clicks == 1)
			{
				ShowContextMenu(e.X, e.Y);
			}
		}

		/// <summary>
		/// Builds the context menu for the node under the cursor, selecting it first so Menu_Click
		/// acts on it; clicking empty space falls back to the last scenario node. Each item is
		/// added only where its action applies.
		/// </summary>
		private void ShowContextMenu(int x, int y)
		{
			TreeNode lastNode = this.treeViewPerformers.GetNodeAt(x, y);
			if (lastNode == null)
			{
				lastNode = this.treeViewPerformers.Nodes[this.treeViewPerformers.Nodes.Count - 1];
			}
			this.treeViewPerformers.SelectedNode = lastNode;
			ContextMenu cm = new ContextMenu();
			
			// Add is offered on every node except group members, and on scenario nodes only
			// outside default-scenario mode.
			if (!(lastNode is GroupMemberPerformerTreeNode) 
				&& (!(lastNode is ScenarioTreeNode) || !this.isInUpdateDefaultScenarioMode))
			{
				MenuItem item = new MenuItem();
				item.Click += new EventHandler(Menu_Click);
				item.Text = this.GetFormResourceString(KEYS_MENU_ADD);
				item.Enabled = true;
				cm.MenuItems.Add(item);
			}
			// Because && binds tighter than ||, performer nodes always get Remove, while scenario
			// nodes get it only when more than one scenario exists, matching the guard in
			// MenuRemove_Click.
			if ((lastNode is PerformerTreeNode) || (lastNode is ScenarioTreeNode) && (this.treeViewPerformers.Nodes.Count > 1))
			{
				MenuItem item = new MenuItem();
				item.Click += new EventHandler(Menu_Click);
				item.Text = this.GetFormResourceString(KEYS_MENU_REMOVE);
				item.Enabled = true;
				cm.MenuItems.Add(item);
			}
			
			bool separatorAdded = false;
			// Copy: any performer node, or a scenario node outside default-scenario mode.
			if ((lastNode is PerformerTreeNode) || (lastNode is ScenarioTreeNode) && !this.isInUpdateDefaultScenarioMode)
			{
				if (!separatorAdded)
				{
					// MenuItems.Add returns the new index, so the flag turns true and the paste
					// block below does not add a second separator.
					separatorAdded = cm.MenuItems.Add(new MenuItem("-")) >= 0;
				}
				MenuItem item = new MenuItem();
				item.Click += new EventHandler(Menu_Click);
				item.Text = this.GetFormResourceString(KEYS_MENU_COPY);
				item.Enabled = true;
				cm.MenuItems.Add(item);
			}
			
			// Paste is offered for a copied group on the groups folder or a group node, for a
			// copied single performer on the resources folder, a group or a single performer node,
			// and on any node when a scenario was copied outside default-scenario mode. Example: a
			// single performer copied and the menu opened on a group offers Paste, which makes it
			// a member.
			if (
				((this.copiedPerformer is GroupPerformer) 
				&& ((lastNode is FolderGroupsTreeNode) || (lastNode is GroupPerformerTreeNode)))
				|| ((this.copiedPerformer is SinglePerformer) 
				&& ((lastNode is FolderResourcesTreeNode) || (lastNode is GroupPerformerTreeNode) || (lastNode is SinglePerformerTreeNode)))
				||
				((this.copiedScenerio != null) && !this.isInUpdateDefaultScenarioMode)
				)
			{
				if (!separatorAdded)
				{
					cm.MenuItems.Add(new MenuItem("-"));
				}
				MenuItem item = new MenuItem();
				item.Click += new EventHandler(Menu_Click);
				item.Text = this.GetFormResourceString(KEYS_MENU_PASTE);
				item.Enabled = true;
				cm.MenuItems.Add(item);
			}
			
			// Set as default is offered only for a scenario, single performer or group that isn't
			// already the default; group member nodes never get it.
			if (((lastNode is ScenarioTreeNode) && !((ScenarioTreeNode)lastNode).SimulationScenario.IsDefaultScenario) 
                || (((lastNode is SinglePerformerTreeNode) || (lastNode is GroupPerformerTreeNode)) && !((PerformerTreeNode)lastNode).Performer.IsDefaultPerformer))
			{
				// A separator goes in only after earlier items, so the menu never starts with one.
				if (cm.MenuItems.Count > 0)
				{
					cm.MenuItems.Add(new MenuItem("-"));
				}
				MenuItem item = new MenuItem();
				item.Click += new EventHandler(Menu_Click);
				item.Text = this.GetFormResourceString(KEYS_MENU_DEFAULT);
				item.Enabled = true;
				cm.MenuItems.Add(item);
			}
			cm.Show(this.treeViewPerformers, new System.Drawing.Point(x, y));
		}

		/// <summary>
		/// Dispatches on the clicked item's text, compared with the same localized strings that
		/// built the menu; each action applies to the currently selected node.
		/// </summary>
		private void Menu_Click(object sender, EventArgs e)
		{
			TreeNode selectedTreeNode = this.treeViewPerformers.SelectedNode;
			if (((MenuItem) sender).Text == GetFormResourceString(KEYS_MENU_ADD))
			{
				MenuAdd_Click(selectedTreeNode);
			}
			else if (((MenuItem) sender).Text == GetFormResourceString(KEYS_MENU_REMOVE))
			{
				MenuRemove_Click(selectedTreeNode);
			}
			else if (((MenuItem) sender).Text == GetFormResourceString(KEYS_MENU_COPY))
			{
				MenuCopy_Click(selectedTreeNode);
			}
			else if (((MenuItem) sender).Text == GetFormResourceString(KEYS_MENU_PASTE))
			{
				MenuPaste_Click(selectedTreeNode);
			}
			else if (((MenuItem) sender).Text == GetFormResourceString(KEYS_MENU_DEFAULT))
			{
				MenuDefault_Click(selectedTreeNode);
			}
		}

		/// <summary>
		/// Adds an item under the folder of the selected node: a single performer on the resources
		/// folder or one of its children, a group on the groups folder or one of its children,
		/// otherwise a new scenario. New performers get a unique name from the pattern, are
		/// registered in the scenario with 1, selected and opened for editing with the name field
		/// focused.
		/// </summary>
		private void MenuAdd_Click(TreeNode selectedTreeNode)
		{
			if ((selectedTreeNode is FolderResourcesTreeNode) || ((selectedTreeNode != null) && (selectedTreeNode.Parent != null) && (selectedTreeNode.Parent is FolderResourcesTreeNode)))
			{
				TreeNode resourceTreeNode = (selectedTreeNode is FolderResourcesTreeNode) ? selectedTreeNode : selectedTreeNode.Parent;
				SinglePerformer singlePerformer = new SinglePerformer(this.GetFormResourceString(KEYS_UNNAMED_TEXT));
				// GetScenario walks up from the selected node, so that node must lie inside a
				// scenario subtree.
				singlePerformer.Name = GetScenario(selectedTreeNode).GetAvailabePerformerName(this.GetFormResourceString(KEYS_RESOURCENAME_PATTERN));
				SinglePerformerTreeNode singlePerformerTreeNode = new SinglePerformerTreeNode(singlePerformer);
				resourceTreeNode.Nodes.Add(singlePerformerTreeNode);
				GetScenario(selectedTreeNode).AddPerformer(singlePerformer, 1);
				this.treeViewPerformers.SelectedNode = singlePerformerTreeNode;
				SetPerformerToForm(true);
			}
			else if ((selectedTreeNode is FolderGroupsTreeNode) || ((selectedTreeNode != null) && (selectedTreeNode.Parent != null) && (selectedTreeNode.Parent is FolderGroupsTreeNode)))
			{
				TreeNode groupTreeNode = (selectedTreeNode is FolderGroupsTreeNode) ? selectedTreeNode : selectedTreeNode.Parent;
				GroupPerformer groupPerformer = new GroupPerformer(this.GetFormResourceString(KEYS_UNNAMED_TEXT));
				groupPerformer.Name = GetScenario(selectedTreeNode).GetAvailabePerformerName(this.GetFormResourceString(KEYS_GROUPNAME_PATTERN));
				GroupPerformerTreeNode groupPerformenrTreeNode = new GroupPerformerTreeNode(groupPerformer);
				groupTreeNode.Nodes.Add(groupPerformenrTreeNode);
				GetScenario(selectedTreeNode).AddPerformer(groupPerformer, 1);
				this.treeViewPerformers.SelectedNode = groupPerformenrTreeNode;
				SetPerformerToForm(true);
			}
			else
			{
				AddNewScenarioTreeNode();
			}
			// A new performer may be the first human or non-human one of its scenario, so default
			// performers are refreshed.
			UpdateDefaultPerfomer();
		}

		/// <summary>
		/// Removes the selected performer or scenario after confirmation. A group member leaves
		/// only its group; a single performer or group leaves its scenario and, through
		/// RemovePerformerFromTree, every group that lists it. The last remaining scenario is never
		/// removed.
		/// </summary>
		private void MenuRemove_Click(TreeNode selectedTreeNode)
		{
			if (selectedTreeNode == null)
			{
				return;
			}
			if (selectedTreeNode is PerformerTreeNode)
			{
				string message = this.GetFormResourceString(KEYS_CONFIRM_RESOURCE_REMOVE);
				message = (String.Format(message, ((PerformerTreeNode) selectedTreeNode).Performer.Name));
				if (MessageBox.Show(message, this.GetFormResourceString(KEYS_RESOURCE_TEXT), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
				{
					if (selectedTreeNode is GroupMemberPerformerTreeNode)
					{
						Performer performer = ((PerformerTreeNode) selectedTreeNode).Performer;
						GroupPerformer groupPerformer = (GroupPerformer) ((GroupPerformerTreeNode) selectedTreeNode.Parent).Performer;
						groupPerformer.RemovePerformer(performer);
                        // The group's membership changed, so it loses its default flag;
                        // UpdateDefaultPerfomer at the end chooses a default again if none is
                        // left.
                        groupPerformer.IsDefaultPerformer = false;
						selectedTreeNode.Remove();
					}
					else
					{
						GetScenario(selectedTreeNode).RemovePerformer(((PerformerTreeNode) selectedTreeNode).Performer);
						// Member nodes inside groups are removed before the performer's own node.
						this.RemovePerformerFromTree(((PerformerTreeNode) selectedTreeNode).Performer);
						selectedTreeNode.Remove();
					}
				}
			}
			else if (selectedTreeNode is ScenarioTreeNode)
			{
				if (this.treeViewPerformers.Nodes.Count <= 1)
				{
					return;
				}
				
				string message = this.GetFormResourceString(KEYS_CONFIRM_SCENARIO_REMOVE);
				message = (String.Format(message, ((ScenarioTreeNode) selectedTreeNode).SimulationScenario.Name));
				if (MessageBox.Show(message, this.GetFormResourceString(KEYS_RESOURCE_TEXT), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) 
				{
					this.pseudoPmDrawing.RemoveSimulationScenario(((ScenarioTreeNode) selectedTreeNode).SimulationScenario);
					selectedTreeNode.Remove();
					// Refreshes text and icons of the remaining nodes once the scenario is gone.
					this.UpdateTreeViewNodes();
				}
			}
			UpdateDefaultPerfomer();
		}

		/// <summary>
		/// Stores a reference and clears the other clipboard slot; Copy on a scenario in
		/// default-scenario mode does nothing.
		/// </summary>
		private void MenuCopy_Click(TreeNode selectedTreeNode)
		{
			if (selectedTreeNode == null)
			{
				return;
			}
			if (selectedTreeNode is PerformerTreeNode)
			{
				Performer performer = ((PerformerTreeNode)selectedTreeNode).Performer;
				this.copiedPerformer = performer;
				this.copiedScenerio = null;
			}
			else if ((selectedTreeNode is ScenarioTreeNode) && !this.isInUpdateDefaultScenarioMode)
			{
				SimulationScenario scenario = ((ScenarioTreeNode)selectedTreeNode).SimulationScenario;
				this.copiedScenerio = scenario;
				this.copiedPerformer = null;
			}
		}

		/// <summary>
		/// Pastes the clipboard into the selected node. A copied group or single performer is
		/// cloned into the target folder with " (2)" appended to its name, a copied single
		/// performer pasted on a group becomes one of its members, and a copied scenario is cloned
		/// as a new non-default scenario. The clipboard is emptied after each branch that matches.
		/// </summary>
		private void MenuPaste_Click(TreeNode selectedTreeNode)
		{
			if ((this.copiedPerformer is GroupPerformer) && (selectedTreeNode != null) && ((selectedTreeNode is FolderGroupsTreeNode) || (selectedTreeNode.Parent is FolderGroupsTreeNode)))
			{
				TreeNode parent = (selectedTreeNode is FolderGroupsTreeNode) ? selectedTreeNode : selectedTreeNode.Parent;
				GroupPerformer newGroupPerformer = (GroupPerformer) this.copiedPerformer.Clone();
				// Example: pasting a copy of "Team" adds a group named "Team (2)".
				newGroupPerformer.Name += " (2)";
				GetScenario(selectedTreeNode).AddPerformer(newGroupPerformer, 1d);
				GroupPerformerTreeNode newTreeNode = new GroupPerformerTreeNode(newGroupPerformer);
				parent.Nodes.Add(newTreeNode);
				// Member nodes are built from the clone's own member list.
				foreach (Performer performer in newGroupPerformer.Performers)
				{
					GroupMemberPerformerTreeNode performerNode = new GroupMemberPerformerTreeNode(performer);
					newTreeNode.Nodes.Add(performerNode);
				}
				newTreeNode.ExpandAll();
				this.treeViewPerformers.SelectedNode = newTreeNode;
				SetPerformerToForm(true);
				this.copiedPerformer = null;
				this.copiedScenerio = null;
			}
			else
			{
				if ((this.copiedPerformer is SinglePerformer) && (selectedTreeNode != null) && ((selectedTreeNode is FolderResourcesTreeNode) || (selectedTreeNode.Parent is FolderResourcesTreeNode)))
				{
					TreeNode parent = (selectedTreeNode is FolderResourcesTreeNode) ? selectedTreeNode : selectedTreeNode.Parent;
					SinglePerformer newSinglePerformer = (SinglePerformer) this.copiedPerformer.Clone();
					newSinglePerformer.Name += " (2)";
					SinglePerformerTreeNode newTreeNode = new SinglePerformerTreeNode(newSinglePerformer);
					GetScenario(selectedTreeNode).AddPerformer(newSinglePerformer, 1d);
					parent.Nodes.Add(newTreeNode);
					this.treeViewPerformers.SelectedNode = newTreeNode;
					SetPerformerToForm(true);
					this.copiedPerformer = null;
					this.copiedScenerio = null;
				}
				else
				{
					if ((this.copiedPerformer is SinglePerformer) && (selectedTreeNode != null) && (selectedTreeNode is GroupPerformerTreeNode))
					{
						GroupPerformer groupPerformer = (GroupPerformer) ((GroupPerformerTreeNode) selectedTreeNode).Performer;
						// Membership is added only within the same scenario and only once; when
						// either check fails nothing is added, yet the clipboard is still cleared
						// below.
						if ((this.copiedPerformer.Scenario == this.GetScenario(selectedTreeNode)) && !groupPerformer.ContainsPerformer(this.copiedPerformer))
						{
							// The copied performer itself, not a Clone result, becomes the member.
							groupPerformer.AddPerformer(this.copiedPerformer);
                            groupPerformer.IsDefaultPerformer = false;
							GroupMemberPerformerTreeNode performerNode = new GroupMemberPerformerTreeNode(this.copiedPerformer);
							selectedTreeNode.Nodes.Add(performerNode);
							this.treeViewPerformers.SelectedNode = performerNode;
						}
						this.copiedPerformer = null;
						this.copiedScenerio = null;
					}
					else if ((this.copiedPerformer == null) && (this.copiedScenerio != null) && !this.isInUpdateDefaultScenarioMode)
					{
						SimulationScenario newScenario = this.copiedScenerio.Clone();
						// The default flag is cleared so the pasted scenario doesn't also carry
						// the source's default status.
						newScenario.IsDefaultScenario = false;
						newScenario.Name += " (2)";
						AddScenarioTreeNode(newScenario);
						// AddScenarioTreeNode already selected the new node, so this shows its
						// scenario tab before focusing the name field.
						SetPerformerToForm(false);
						this.textBoxScenarioName.Focus();
						this.copiedScenerio = null;
					}
				}
			}
			this.UpdateDefaultPerfomer();
		}

		/// <summary>
		/// Makes the selected scenario the only default scenario, or makes the selected performer
		/// its scenario's default human or non-human performer according to IsHuman; group member
		/// nodes are ignored.
		/// </summary>
		private void MenuDefault_Click(TreeNode selectedTreeNode)
		{
            Performer performer;
			if (selectedTreeNode is ScenarioTreeNode)
			{
				foreach (SimulationScenario simulationScenario in this.pseudoPmDrawing.SimulationScenarios)
				{
					simulationScenario.IsDefaultScenario = false;
				}
				((ScenarioTreeNode)selectedTreeNode).SimulationScenario.IsDefaultScenario = true;
			}
            else if ((selectedTreeNode is PerformerTreeNode) && !(selectedTreeNode is GroupMemberPerformerTreeNode))
			{
				performer = ((PerformerTreeNode) selectedTreeNode).Performer;
				if (performer.IsHuman)
				{
					GetScenarioTreeNode(selectedTreeNode).SimulationScenario.SetDefaultHumanPerformer(performer);
				}
				else
				{
					GetScenarioTreeNode(selectedTreeNode).SimulationScenario.SetDefaultNonHumanPerformer(performer);
				}
			}
			this.UpdateDefaultPerfomer();
		}

		/// <summary>
		/// Refreshes text and icon of every node in the tree.
		/// </summary>
		private void UpdateTreeViewNodes()
		{
			foreach (TreeNode scenarioTreeNode in this.treeViewPerformers.Nodes)
			{
				UpdateTreeNode(scenarioTreeNode);
			}
		}
		
		/// <summary>
		/// Reassigning a node's own object reruns its property setter, which recomputes text and
		/// icon; the recursion reaches every depth.
		/// </summary>
		private void UpdateTreeNode(TreeNode treeNode)
		{
			if (treeNode is PerformerTreeNode)
			{
				((PerformerTreeNode)treeNode).Performer = ((PerformerTreeNode)treeNode).Performer; // update the node
			}
			else if (treeNode is ScenarioTreeNode)
			{
				((ScenarioTreeNode)treeNode).SimulationScenario = ((ScenarioTreeNode)treeNode).SimulationScenario;
			}
			foreach (TreeNode childNode in treeNode.Nodes)
			{
				UpdateTreeNode(childNode);
			}
		}

		/// <summary>
		/// Removes the performer from every group, in every scenario, that shows it as a member
		/// node.
		/// </summary>
		private void RemovePerformerFromTree(Performer performer)
		{
			foreach (TreeNode scenarioTreeNode in this.treeViewPerformers.Nodes)
			{
				RemovePerformer(scenarioTreeNode, performer);
			}
		}

		/// <summary>
		/// Depth-first search; a matching member node is removed from its group and from the tree,
		/// and its own children are not searched.
		/// </summary>
		private void RemovePerformer(TreeNode treeNode, Performer performer)
		{
			if ((treeNode is GroupMemberPerformerTreeNode) && (((PerformerTreeNode) treeNode).Performer == performer))
			{
				GroupPerformer groupPerformer = 
					(GroupPerformer) ((GroupPerformerTreeNode) treeNode.Parent).Performer;
				groupPerformer.RemovePerformer(performer);
				groupPerformer.IsDefaultPerformer = false;
				treeNode.Remove();
				return;
			}
			foreach (TreeNode childNode in treeNode.Nodes)
			{
				RemovePerformer(childNode, performer);
			}
		}

		/// <summary>
		/// Each selection change reloads the tabs and fields for the new node.
		/// </summary>
		private void treeViewPerformers_AfterSelect(object sender, TreeViewEventArgs e)
		{
			SetPerformerToForm(false);
		}

		/// <summary>
		/// Delete removes the selected performer or scenario after confirmation; F2 jumps to the
		/// name field of a performer that isn't a group member, or to the scenario name field.
		/// </summary>
		private void treeViewPerformers_KeyUp(object sender, KeyEventArgs e)
		{
			if (
				((this.treeViewPerformers.SelectedNode is PerformerTreeNode) 
				&& (e.KeyCode == System.Windows.Forms.Keys.Delete))
				||
				((this.treeViewPerformers.SelectedNode is ScenarioTreeNode) 
				&& (e.KeyCode == System.Windows.Forms.Keys.Delete))
				)
			{
				MenuRemove_Click(this.treeViewPerformers.SelectedNode);
			}
			else if ((this.treeViewPerformers.SelectedNode is PerformerTreeNode) 
				&& !(this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode) 
				&& (e.KeyCode == System.Windows.Forms.Keys.F2))
			{
				this.tabControlPerformers.SelectedTab = tabPageEdit;
				this.textBoxName.Focus();
			}
			else if ((this.treeViewPerformers.SelectedNode is ScenarioTreeNode) 
				&& (e.KeyCode == System.Windows.Forms.Keys.F2))
			{
				this.textBoxScenarioName.Focus();
			}
		}

		/// <summary>
		/// Selects a text box's whole content and turns off the accept button so Enter inside a
		/// field doesn't close the dialog; TextBox_Leave turns it back on.
		/// </summary>
		private void TextBox_Enter(object sender, EventArgs e)
		{
			if (sender is TextBox)
			{
				((TextBox)sender).SelectAll();
			}
			this.AcceptButton = null;
		}

		/// <summary>
		/// Writes the fields back into the selected performer. If the name fails validation, the
		/// write-back is skipped, focus returns to the name field and the accept button stays off.
		/// </summary>
		private void TextBox_Leave(object sender, EventArgs e)
		{
			if (sender == textBoxName)
			{
				if (!ValidatePerformerName(true))
				{
					return;
				}
			}
			GetPerformerFromForm();
			this.AcceptButton = buttonOK;
		}

		/// <summary>
		/// Checks the name field for the selected single performer or group: it must be non-empty,
		/// differ from the unnamed placeholder and, trimmed and lower-cased with the English
		/// culture, differ from every other performer name in the same scenario. Example: "Clerk "
		/// is rejected when "clerk" exists. Other node types pass; on failure the node, edit tab
		/// and name field regain focus.
		/// </summary>
		private bool ValidatePerformerName(bool showErrorMessage)
		{
			if ((!(treeViewPerformers.SelectedNode is PerformerTreeNode)) 
				|| (treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode))
			{
				return true;
			}
			PerformerTreeNode performerTreeNode = (PerformerTreeNode) treeViewPerformers.SelectedNode;
			ScenarioTreeNode scenarioTreeNode = GetScenarioTreeNode(treeViewPerformers.SelectedNode);
			TreeNode resourceTreeNode = scenarioTreeNode.Nodes[0];
			TreeNode groupTreeNode = scenarioTreeNode.Nodes[1];
			string newName = textBoxName.Text;
			ArrayList performerNameList = new ArrayList();
			// These foreach casts rely on the resources folder holding only single-performer nodes
			// and the groups folder only group nodes.
			foreach (SinglePerformerTreeNode singlePerformerTreeNode in resourceTreeNode.Nodes)
			{
				if (singlePerformerTreeNode != treeViewPerformers.SelectedNode)
				{
					SinglePerformer singlePerformer = (SinglePerformer) singlePerformerTreeNode.Performer;
					performerNameList.Add(singlePerformer.Name.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")));
				}
			}
			foreach (GroupPerformerTreeNode grouPerformerTreeNode in groupTreeNode.Nodes)
			{
				if (grouPerformerTreeNode != treeViewPerformers.SelectedNode)
				{
					GroupPerformer groupPerformer = (GroupPerformer) grouPerformerTreeNode.Performer;
					performerNameList.Add(groupPerformer.Name.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")));
				}
			}
			string errorText = string.Empty;
			if ((newName == string.Empty) || (newName == this.GetFormResourceString(KEYS_UNNAMED_TEXT)))
			{
				errorText = this.GetFormResourceString(KEYS_ERROR_UNNAMED);
			}
			else if (performerNameList.Contains(newName.Trim().ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en"))))
			{
				errorText = this.GetFormResourceString(KEYS_ERROR_NAMEEXISTS);
			}
			if (errorText != string.Empty)
			{
				if (showErrorMessage)
				{
					MessageBox.Show(errorText, this.GetFormResourceString(KEYS_RESOURCE_TEXT), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				treeViewPerformers.SelectedNode = performerTreeNode;
				tabControlPerformers.SelectedTab = tabPageEdit;
				textBoxName.Focus();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the new human flag into the performer. When the user changed it on a single
		/// performer, that performer and each group containing it lose their default flag, since
		/// the performer may now fall in the other category; UpdateDefaultPerfomer then reassigns
		/// defaults.
		/// </summary>
		private void checkBoxIsHuman_CheckedChanged(object sender, EventArgs e)
		{
			this.GetPerformerFromForm();
			if (!this.isInSetPerformerToFormMode)
			{
				if (this.treeViewPerformers.SelectedNode is SinglePerformerTreeNode)
				{
                    SinglePerformer singlePerformer = (SinglePerformer)((SinglePerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer;
                    singlePerformer.IsDefaultPerformer = false;
                    foreach (Performer performer in this.GetScenario(this.treeViewPerformers.SelectedNode).Performers)
                    {
                        if ((performer is GroupPerformer) && ((GroupPerformer)performer).ContainsPerformer(singlePerformer))
                        {
                            performer.IsDefaultPerformer = false;
                        }
                    }
				}
			}
			UpdateDefaultPerfomer();
		}

		/// <summary>
		/// Writes the group's choice between using all resources and one resource back into it.
		/// </summary>
		private void radioButtonGroup_CheckedChanged(object sender, EventArgs e)
		{
			this.GetPerformerFromForm();
		}

		/// <summary>
		/// Enter moves focus to the next field instead of confirming the dialog: name to
		/// description, organization unit to cost per hour, cost per hour to cost per use, cost per
		/// use to the human check box.
		/// </summary>
		private void textBoxName_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
			{
				this.textBoxDescription.Focus();
			}
		}

		private void comboBoxOrganizationUnit_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
			{
				this.textBoxCostPerHour.Focus();
			}
		}

		private void textBoxCostPerHour_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
			{
				this.textBoxCostPerUse.Focus();
			}	
		}

		private void textBoxCostPerUse_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
			{
				this.checkBoxIsHuman.Focus();
			}
		}

		/// <summary>
		/// Copies the controls into the selected node's object. For a group member only its
		/// capacity in the parent group changes; for a single performer or group every editable
		/// field is written and the tree refreshed. Both branches reload the form without moving
		/// focus, so the fields show what the model stored, such as a trimmed name.
		/// </summary>
		private void GetPerformerFromForm()
		{
			if (this.isInSetPerformerToFormMode)
			{
				return;
			}
			if (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode)
			{
				Performer performer = ((PerformerTreeNode) this.treeViewPerformers.SelectedNode).Performer;
				GroupPerformer groupPerformer = (GroupPerformer) ((GroupPerformerTreeNode) this.treeViewPerformers.SelectedNode.Parent).Performer;
				
				groupPerformer.UpdateCapacity(performer, this.textBoxCapacity.Text);

				this.SetPerformerToForm(false, false);
			}
			else if (this.treeViewPerformers.SelectedNode is PerformerTreeNode)
			{
				PerformerTreeNode performerTreeNode = (PerformerTreeNode) this.treeViewPerformers.SelectedNode;
				Performer performer = performerTreeNode.Performer;
				// An emptied name becomes the placeholder text, selected so typing replaces it;
				// ValidatePerformerName rejects that placeholder.
				if (this.textBoxName.Text == string.Empty)
				{
					textBoxName.Text = this.GetFormResourceString(KEYS_UNNAMED_TEXT);
					textBoxName.SelectAll();
				}
				performer.Name = this.textBoxName.Text.Trim();
				// The node gets the untrimmed text for now; UpdateTreeViewNodes below resets it
				// from the performer.
				performerTreeNode.Text = this.textBoxName.Text;
				performer.Description = this.textBoxDescription.Text;
				performer.OrganizationUnit = this.comboBoxOrganizationUnit.Text;
				// Both cost strings go through Performer.ConvertToDouble.
				performer.CostPerHour = Performer.ConvertToDouble(this.textBoxCostPerHour.Text);
				performer.CostPerUse = PelvoLin.ProcessModeler.Core.Simulation.Scenario.Performer.ConvertToDouble(this.textBoxCostPerUse.Text);
				performer.IsHuman = this.checkBoxIsHuman.Checked;
				if (performer is GroupPerformer)
				{
					((GroupPerformer) performer).UseAllResources = this.radioButtonGroupAll.Checked;
				}

				this.SetPerformerToForm(false, false);
				this.UpdateTreeViewNodes();
			}
		}

		/// <summary>
		/// Loads the selected node into the form and moves focus.
		/// </summary>
		private void SetPerformerToForm(bool newPerformer)
		{
			SetPerformerToForm(newPerformer, true);
		}

		/// <summary>
		/// Shows the tabs and values that fit the selected node: performer nodes get the edit and
		/// shift tabs, folder nodes the scenario tab plus the matching add tab, scenario nodes the
		/// scenario tab, and non-performer nodes cleared fields. The trailing block sets visibility
		/// and read-only state by node type. The flag set at the start and cleared at the end stops
		/// control events from writing back.
		/// </summary>
		private void SetPerformerToForm(bool newPerformer, bool setFocus)
		{
			this.isInSetPerformerToFormMode = true;
			if (this.treeViewPerformers.SelectedNode is PerformerTreeNode)
			{
				if (!this.tabControlPerformers.TabPages.Contains(this.tabPageEdit))
				{
					this.tabControlPerformers.TabPages.Add(this.tabPageEdit);
				}
				if (!this.tabControlPerformers.TabPages.Contains(this.tabPageShift))
				{
					this.tabControlPerformers.TabPages.Add(this.tabPageShift);
				}
				this.tabControlPerformers.TabPages.Remove(this.tabPageScenario);
				this.tabControlPerformers.TabPages.Remove(this.tabPageResources);
				this.tabControlPerformers.TabPages.Remove(this.tabPageGroups);
				
				Performer performer = ((PerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer;
				this.textBoxName.Text = performer.Name;
				this.textBoxDescription.Text = performer.Description;
				// The organization unit list is rebuilt from Performer.OrganizationUnits on every
				// load.
				this.comboBoxOrganizationUnit.Items.Clear();
				foreach (string item in Performer.OrganizationUnits)
				{
					this.comboBoxOrganizationUnit.Items.Add(item);
				}
				this.comboBoxOrganizationUnit.Text = performer.OrganizationUnit;
				this.comboBoxOrganizationUnit.SelectionLength = 0;
				this.textBoxOrganizationUnit.Text = performer.OrganizationUnit;
				
				this.textBoxCostPerHour.Text = performer.CostPerHour + string.Empty;
				this.textBoxCostPerUse.Text = performer.CostPerUse + string.Empty;

				if (performer is GroupPerformer)
				{
					// Both radio buttons are set from the group's two flags.
					this.radioButtonGroupAll.Checked = 
						((GroupPerformer) performer).UseAllResources;
					this.radioButtonGroupOne.Checked = 
						((GroupPerformer) performer).UseOneResource;
				}

				this.checkBoxIsHuman.Checked = performer.IsHuman;
				// A new performer opens the edit tab with its name selected; otherwise focus
				// returns to the tree so keyboard navigation continues there.
				if (setFocus && (newPerformer))
				{
					this.tabControlPerformers.SelectedTab = this.tabPageEdit;
					this.textBoxName.Focus();
					this.textBoxName.SelectAll();
				}
				else if (setFocus)
				{
					this.treeViewPerformers.Focus();
				}
				// A performer without shifts of its own shows its default shifts.
				this.actualShifts = performer.ShiftsOrDefaultShifts;
				this.shiftArray = Shift.GetShiftBoolArrayByArrayList(this.actualShifts);
				// Paint is called directly so the grid updates at once.
				panelShift_Paint(null, null);
			} 
			else
			{
				this.tabControlPerformers.TabPages.Remove(this.tabPageEdit);
				this.tabControlPerformers.TabPages.Remove(this.tabPageShift);
				
				if (this.treeViewPerformers.SelectedNode is FolderResourcesTreeNode)
				{
					if (!this.tabControlPerformers.TabPages.Contains(this.tabPageScenario))
					{
						this.tabControlPerformers.TabPages.Add(this.tabPageScenario);
					}
					if (!this.tabControlPerformers.TabPages.Contains(this.tabPageResources))
					{
						this.tabControlPerformers.TabPages.Add(this.tabPageResources);
					}
					this.tabControlPerformers.TabPages.Remove(this.tabPageGroups);
					this.tabControlPerformers.SelectedTab = tabPageResources;
				}
				else if ((this.treeViewPerformers.SelectedNode is FolderGroupsTreeNode))
				{
					if (!this.tabControlPerformers.TabPages.Contains(this.tabPageScenario))
					{
						this.tabControlPerformers.TabPages.Add(this.tabPageScenario);
					}
					if (!this.tabControlPerformers.TabPages.Contains(this.tabPageGroups))
					{
						this.tabControlPerformers.TabPages.Add(this.tabPageGroups);
					}
					this.tabControlPerformers.TabPages.Remove(this.tabPageResources);
					this.tabControlPerformers.SelectedTab = tabPageGroups;
				}
				else if (this.treeViewPerformers.SelectedNode is ScenarioTreeNode)
				{
					SetScenarioToForm((ScenarioTreeNode) this.treeViewPerformers.SelectedNode);
				}
				
				this.textBoxName.Text = string.Empty;
				this.textBoxDescription.Text = string.Empty;
				this.comboBoxOrganizationUnit.Items.Clear();
				this.comboBoxOrganizationUnit.Text = string.Empty;
				this.labelCostPerHour.Visible = false;
				this.textBoxCostPerHour.Visible = false;
				this.textBoxCostPerHour.Text = "0";
				this.labelCostPerUse.Visible = false;
				this.textBoxCostPerUse.Visible = false;
				this.textBoxCostPerUse.Text = "0";
				this.checkBoxIsHuman.Visible = false;
				this.checkBoxIsHuman.Checked = false;
				this.treeViewPerformers.Focus();
			}
			// Cost fields are hidden for groups. Further down the shift tab is enabled only for
			// single performers, so group shifts are shown but can't be edited, and the shift
			// handlers that store into the performer act only on single performers.
			this.labelCostPerHour.Visible = !(this.treeViewPerformers.SelectedNode is 
											  GroupPerformerTreeNode);
			this.textBoxCostPerHour.Visible = !(this.treeViewPerformers.SelectedNode is 
											  GroupPerformerTreeNode);
			this.labelCostPerUse.Visible = !(this.treeViewPerformers.SelectedNode is 
											  GroupPerformerTreeNode);
			this.textBoxCostPerUse.Visible = !(this.treeViewPerformers.SelectedNode is 
											  GroupPerformerTreeNode);
			this.checkBoxIsHuman.Visible = this.treeViewPerformers.SelectedNode is PerformerTreeNode;
			// Capacity is edited only on member nodes and shows the value the parent group holds
			// for that member.
			this.labelCapacity.Visible = this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode;
			this.textBoxCapacity.Visible = this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode;
			if (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode)
			{
				Performer performer = ((PerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer;
				GroupPerformer groupPerformer = (GroupPerformer) ((GroupPerformerTreeNode) this.treeViewPerformers.SelectedNode.Parent).Performer;
				this.textBoxCapacity.Text = groupPerformer.GetCapacityAsString(performer);
			}
			this.radioButtonGroupOne.Visible = this.treeViewPerformers.SelectedNode is GroupPerformerTreeNode;
			this.radioButtonGroupAll.Visible = this.treeViewPerformers.SelectedNode is GroupPerformerTreeNode;
			this.textBoxName.ReadOnly = (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode);
			this.textBoxDescription.ReadOnly = (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode);
			// Members show the organization unit in a read-only text box instead of the combo box.
			this.comboBoxOrganizationUnit.Visible = !(this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode);
			this.textBoxOrganizationUnit.Visible = !this.comboBoxOrganizationUnit.Visible;
			this.textBoxCostPerHour.ReadOnly = (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode);
			this.textBoxCostPerUse.ReadOnly = (this.treeViewPerformers.SelectedNode is GroupMemberPerformerTreeNode);
			this.checkBoxIsHuman.Enabled = true;
			this.tabPageShift.Enabled = (this.treeViewPerformers.SelectedNode is SinglePerformerTreeNode);
			this.isInSetPerformerToFormMode = false;
		}

		/// <summary>
		/// Fills the scenario tab: name selected for editing and one list row per performer of the
		/// scenario.
		/// </summary>
		private void SetScenarioToForm(ScenarioTreeNode treeNode)
		{
			SimulationScenario scenario = treeNode.SimulationScenario;
			if (!this.tabControlPerformers.TabPages.Contains(this.tabPageScenario))
			{
				this.tabControlPerformers.TabPages.Add(this.tabPageScenario);
			}
			this.textBoxScenarioName.Text = treeNode.SimulationScenario.Name;
			this.textBoxScenarioName.SelectAll();
			this.listViewPerformers.Items.Clear();
			foreach (Performer performer in scenario.Performers)
			{
                this.listViewPerformers.Items.Add(new PerformerListViewItem(performer));
			}
			this.tabControlPerformers.TabPages.Remove(this.tabPageGroups);
			this.tabControlPerformers.TabPages.Remove(this.tabPageResources);
			this.tabControlPerformers.SelectedTab = tabPageScenario;
		}

		/// <summary>
		/// Only single-performer nodes can be dragged, with the left button; the drag carries the
		/// Performer object, which the drop side reads by type.
		/// </summary>
		private void treeViewPerformers_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) 
				&& (e.Item is SinglePerformerTreeNode))
			{
				this.treeViewPerformers.SelectedNode = (PerformerTreeNode) (e.Item);
				this.treeViewPerformers.DoDragDrop(((PerformerTreeNode) (e.Item)).Performer, DragDropEffects.Move); 
			}
		}

		/// <summary>
		/// Adds the dragged performer to the group under the cursor unless it is already a member;
		/// GetDragDropEffect repeats the same-scenario test, and the highlight is cleared before
		/// anything else.
		/// </summary>
		private void treeViewPerformers_DragDrop(object sender, DragEventArgs e)
		{
			if (GetDragDropEffect(e) == DragDropEffects.Move)
			{
				SinglePerformer singlePerformer = (SinglePerformer) e.Data.GetData(typeof(SinglePerformer));
				RestoreDropTarget();
				Point mousePosition = this.treeViewPerformers.PointToClient(new Point(e.X, e.Y));
				TreeNode targetNode = this.treeViewPerformers.GetNodeAt(mousePosition);
				if (targetNode is GroupPerformerTreeNode)
				{
					GroupPerformer groupPerformer = (GroupPerformer) ((GroupPerformerTreeNode) targetNode).Performer;
					if (!groupPerformer.ContainsPerformer(singlePerformer))
					{
						groupPerformer.AddPerformer(singlePerformer);
                        groupPerformer.IsDefaultPerformer = false;
						GroupMemberPerformerTreeNode performerNode = new GroupMemberPerformerTreeNode(singlePerformer);
						targetNode.Nodes.Add(performerNode);
						this.treeViewPerformers.SelectedNode = performerNode;
						this.UpdateDefaultPerfomer();
					}
				}
			}
		}

		private void treeViewPerformers_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}

		private void treeViewPerformers_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}

		/// <summary>
		/// Allows Move only over a group node of the same scenario as the dragged single performer,
		/// highlighting that node; anywhere else the highlight is cleared and the drop refused. e.X
		/// and e.Y are screen coordinates, hence PointToClient.
		/// </summary>
		private DragDropEffects GetDragDropEffect(DragEventArgs e)
		{
			Point mousePosition = this.treeViewPerformers.PointToClient(new Point(e.X, e.Y));
			TreeNode targetNode = this.treeViewPerformers.GetNodeAt(mousePosition);
			if ((targetNode is GroupPerformerTreeNode) 
				&& (e.Data.GetDataPresent(typeof(SinglePerformer))))
			{
				SinglePerformer singlePerformer = (SinglePerformer) e.Data.GetData(typeof(SinglePerformer));
				if (singlePerformer.Scenario == this.GetScenario(targetNode))
				{
					this.SetDropTarget(targetNode);
					return DragDropEffects.Move;
				}
				else
				{
					RestoreDropTarget();
					return DragDropEffects.None;
				}
			}
			RestoreDropTarget();
			return DragDropEffects.None;
		}

		/// <summary>
		/// Highlights one node at a time, remembering its color for RestoreDropTarget.
		/// </summary>
		private void SetDropTarget(TreeNode treeNode)
		{
			if (treeNode != this.dropTarget)
			{
				this.RestoreDropTarget();
				if (treeNode != null)
				{
					this.dropTargetBackColor = treeNode.BackColor;
					this.dropTarget = treeNode;
					this.dropTarget.BackColor = Color.LightBlue;
				}
			}
		}

		private void RestoreDropTarget()
		{
			if (this.dropTarget != null) 
			{
				this.dropTarget.BackColor = this.dropTargetBackColor;
				this.dropTarget = null;
			}
		}

		/// <summary>
		/// Draws the grid on the stored Graphics: 25 vertical lines for hour borders, 8 horizontal
		/// lines for day borders, then every cell, set cells green for single performers and dark
		/// gray for groups. Cells are inset one pixel so grid lines stay visible. The count of set
		/// cells goes into the working-hours label; eight hours on five days shows 40.
		/// </summary>
		private void panelShift_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			for (int j = 0; j <= 24; j++)
			{
				shiftGraphics.DrawLine(new Pen(System.Drawing.Color.Gray), j * this.widthRectangle, 0, j * this.widthRectangle, panelShift.Height);
			}
			for (int j = 0; j <= 7; j++)
			{
				shiftGraphics.DrawLine(new Pen(System.Drawing.Color.Gray), 0, j * this.heightRectangle, panelShift.Width, j * this.heightRectangle);
			}
			int availability = 0;
			for (int j = 0; j < 7; j++)
			{
				float y1 = j * this.heightRectangle;
				float y2 = (j + 1) * this.heightRectangle;
				float x1, x2;
				
				for (int h = 0; h < 24; h++)
				{
					x1 = h * this.widthRectangle;
					x2 = (h + 1) * this.widthRectangle;
					Brush currentBrush = Brushes.White;
					if (this.shiftArray[j, h])
					{
						if (this.treeViewPerformers.SelectedNode is GroupPerformerTreeNode)
						{
							currentBrush = System.Drawing.Brushes.DarkGray;
						}
						else
						{
							currentBrush = System.Drawing.Brushes.Green;
						}
							
						availability++;
					}
					shiftGraphics.FillRectangle(currentBrush, x1 + 1, y1 + 1, 
						x2 - x1 - 1, y2 - y1 - 1);
				}
			}
			labelWorkingHours.Text =
				String.Format(GetFormResourceString(KEYS_WORKINGHOURS_TEXT), 
				availability + String.Empty);
		}

		/// <summary>
		/// Pressing starts a drag-paint and toggles the cell under the cursor.
		/// </summary>
		private void panelShift_MouseDown(object sender, MouseEventArgs e)
		{
			mouseIsDown = true;
			UpdateShiftArrayByMousePosition(e.X, e.Y);
			UpdateLabelByMousePosition(e.X, e.Y);
		}

		/// <summary>
		/// Ends the drag so the next press samples its starting cell again.
		/// </summary>
		private void panelShift_MouseUp(object sender, MouseEventArgs e)
		{
			mouseIsDown = false;
			lastChangedDay = -1;
			lastChangedHour = -1;
			lastAvailability = -1;
		}

		/// <summary>
		/// Moving paints only while the button is down but always updates the hovered-cell label.
		/// </summary>
		private void panelShift_MouseMove(object sender, MouseEventArgs e)
		{
			if (mouseIsDown)
			{
				UpdateShiftArrayByMousePosition(e.X, e.Y);
			}
			UpdateLabelByMousePosition(e.X, e.Y);
		}

		private void panelShift_MouseLeave(object sender, EventArgs e)
		{
			labelSelected.Text = string.Empty;
		}

		/// <summary>
		/// Maps the cursor to a day row and hour column and shows that hour as a one-hour Shift
		/// with availability 1 or 0. Example: on a 240 by 140 panel, x=100 and y=45 give hour 10
		/// and day row 2. Outside the grid the label is cleared.
		/// </summary>
		private void UpdateLabelByMousePosition(int x, int y)
		{
			Shift currentShift;
			int y1 = (int)((float)y / panelShift.Height * 7f);
			int y2 = (int)((float)x / panelShift.Width * 24f);
			if ((y1 >= 7) || (y1 < 0) || (y2 >= 24) || (y2 < 0))
			{
				currentShift = null;
			}
			else
			{
				currentShift = new Shift(Shift.GetDayOfWeekByDayNumber(y1), new
					Time(y2), new Time(y2 + 1), 
					this.shiftArray[y1, y2] ? 1d : 0d);
			}
			if (currentShift != null)
			{
				this.labelSelected.Text = currentShift.ToString();
			}
			else
			{
				this.labelSelected.Text = string.Empty;
			}
		}

		/// <summary>
		/// Sets the cell under the cursor to the opposite of the drag's starting cell, so one drag
		/// either fills or clears. Example: pressing on a set cell stores 1 in lastAvailability,
		/// and every cell crossed afterwards becomes free. Repeat events on the same cell are
		/// skipped; each change is repainted and stored into the performer.
		/// </summary>
		private void UpdateShiftArrayByMousePosition(int x, int y)
		{
			int y1 = (int)((float)y / panelShift.Height * 7f);
			int y2 = (int)((float)x / panelShift.Width * 24f);
			if ((y1 >= 7) || (y1 < 0) || (y2 >= 24) || (y2 < 0))
			{
				return;
			}
			if ((y1 == lastChangedDay) && (y2 == lastChangedHour))
			{
				return;
			}
			lastChangedDay = y1;
			lastChangedHour = y2;
			if (lastAvailability == -1)
			{
				lastAvailability = this.shiftArray[y1, y2] ? 1 : 0;
			}
			this.shiftArray[y1, y2] = !(lastAvailability == 1);
			this.panelShift_Paint(null, null);
			StoreShiftsToPerformer();
		}

		private void buttonFill_Click(object sender, EventArgs e)
		{
			FillOrClear(true);
		}

		private void buttonClear_Click(object sender, EventArgs e)
		{
			FillOrClear(false);
		}
		
		/// <summary>
		/// Sets all 168 cells to the same value, repaints and stores them into the performer.
		/// </summary>
		private void FillOrClear(bool fill)
		{
			for (int i = 0; i < 7; i++)
			{
				for (int j = 0; j < 24; j++)
				{
					shiftArray[i, j] = fill;
				}
			}
			this.panelShift_Paint(null, null);
			StoreShiftsToPerformer();			
		}

		/// <summary>
		/// Counts set cells, from 0 up to 168.
		/// </summary>
		private int GetAvailability()
		{
			int availability = 0;
			for (int i = 0; i < 7; i++)
			{
				for (int j = 0; j < 24; j++)
				{
					availability = this.shiftArray[i, j] ? availability + 1 : availability;
				}
			}
			return availability;
		}

		/// <summary>
		/// Calls ClearShifts on the performer and shows its DefaultShifts in the grid; the grid
		/// isn't written back to the performer here.
		/// </summary>
		private void buttonDefault_Click(object sender, EventArgs e)
		{
			Performer performer = ((PerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer;
			performer.ClearShifts();
			this.shiftArray = Shift.GetShiftBoolArrayByArrayList(performer.DefaultShifts);
			this.panelShift_Paint(null, null);
			
		}

		/// <summary>
		/// Converts the grid into a Shift list for the selected performer; the selection must be a
		/// performer node.
		/// </summary>
		private void StoreShiftsToPerformer()
		{
			Performer performer = ((PerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer;
			performer.Shifts = Shift.GetShiftArrayListByBoolArray(this.shiftArray);
		}

		/// <summary>
		/// When a tab other than the shift tab is shown and the selected performer's grid is empty,
		/// the grid is reloaded from DefaultShifts for display only; nothing is stored into the
		/// performer.
		/// </summary>
		private void tabControlPerformers_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((this.tabControlPerformers.SelectedTab != this.tabPageShift) 
				&& this.tabPageShift.Enabled
				&& (this.treeViewPerformers.SelectedNode is PerformerTreeNode) 
				&& (GetAvailability() == 0))
			{
				this.shiftArray = Shift.GetShiftBoolArrayByArrayList(((PerformerTreeNode)this.treeViewPerformers.SelectedNode).Performer.DefaultShifts);
				this.panelShift_Paint(null, null);
			}
		}

		/// <summary>
		/// Creates a scenario from a Clone of the factory default, names it with the next free name
		/// from the pattern, adds it and focuses its name field.
		/// </summary>
		private ScenarioTreeNode AddNewScenarioTreeNode()
		{
            SimulationScenario scenario = ScenarioHelper.GetFactoryDefaultScenario().Clone();
			scenario.Name = pseudoPmDrawing.GetAvailabeScenarioName(GetFormResourceString(KEYS_SCENARIONAME_PATTERN));
			ScenarioTreeNode newTreeNode = AddScenarioTreeNode(scenario);
			this.textBoxScenarioName.Focus();
			return newTreeNode;
		}

		/// <summary>
		/// Registers the scenario in pseudoPmDrawing, refreshes defaults, then builds its subtree:
		/// child 0 is the resources folder and child 1 the groups folder, an order many handlers
		/// rely on. Single performers go to the first folder, groups with their member nodes to the
		/// second; the new node is selected and fully expanded.
		/// </summary>
		private ScenarioTreeNode AddScenarioTreeNode(SimulationScenario scenario)
		{
			this.pseudoPmDrawing.AddSimulationScenario(scenario);
			UpdateDefaultPerfomer();
			ScenarioTreeNode treeNode = new ScenarioTreeNode(scenario);
			this.treeViewPerformers.Nodes.Add(treeNode);
			this.treeViewPerformers.SelectedNode = treeNode;
			treeNode.Nodes.Add(new FolderResourcesTreeNode(GetFormResourceString(KEYS_RESOURCES_TEXT)));
			treeNode.Nodes.Add(new FolderGroupsTreeNode(GetFormResourceString(KEYS_GROUPS_TEXT)));
			foreach (Performer performer in treeNode.SimulationScenario.Performers)
			{
				if (performer is SinglePerformer)
				{
					treeNode.Nodes[0].Nodes.Add(new SinglePerformerTreeNode(performer));
				} 
				else if (performer is GroupPerformer)
				{
					GroupPerformer grouperformer = (GroupPerformer) performer;
					GroupPerformerTreeNode grouperformerTreeNode = new GroupPerformerTreeNode(grouperformer);
					treeNode.Nodes[1].Nodes.Add(grouperformerTreeNode);
					foreach(Performer performerInGroup in grouperformer.Performers)
					{
						GroupMemberPerformerTreeNode groupMemberTreeNode = new GroupMemberPerformerTreeNode(performerInGroup);
						grouperformerTreeNode.Nodes.Add(groupMemberTreeNode);
					}
				}
			}
			treeNode.ExpandAll();
			return treeNode;
		}

		/// <summary>
		/// Applies the trimmed scenario name field to the scenario of the selected node; an empty
		/// field is ignored. Reassigning the scenario refreshes the node text.
		/// </summary>
		private void UpdateScenario()
		{
			ScenarioTreeNode scenarioTreeNode = GetScenarioTreeNode(this.treeViewPerformers.SelectedNode);
			if ((scenarioTreeNode != null) && (this.textBoxScenarioName.Text.Length > 0))
			{
				scenarioTreeNode.SimulationScenario.Name = this.textBoxScenarioName.Text.Trim();
				scenarioTreeNode.SimulationScenario = scenarioTreeNode.SimulationScenario;
			}
		}

		private SimulationScenario GetScenario(TreeNode treeNode)
		{
			TreeNode node = GetScenarioTreeNode(treeNode);
			if (node != null)
			{
				return ((ScenarioTreeNode) node).SimulationScenario;
			}
			return null;
		}

		/// <summary>
		/// Walks up the parents until a scenario node; the start node must be non-null and inside a
		/// scenario subtree, since the loop has no other exit.
		/// </summary>
		private ScenarioTreeNode GetScenarioTreeNode(TreeNode treeNode)
		{
			TreeNode parentNode = treeNode;
			while (!(parentNode is ScenarioTreeNode))
			{
				parentNode = parentNode.Parent;
			}
			return (ScenarioTreeNode) parentNode;
		}

		/// <summary>
		/// Depth-first search for the node showing the performer, compared with Equals; null inputs
		/// give null. Because the resources folder comes first, a single performer's own node is
		/// found before any member node for it.
		/// </summary>
		private PerformerTreeNode GetPerformerTreeNode(TreeNode treeNode, Performer performer)
		{
			if ((treeNode == null) || (performer == null))
			{
				return null;
			}
			if ((treeNode is PerformerTreeNode) && 
				(((PerformerTreeNode) treeNode).Performer.Equals(performer)))
			{
				return (PerformerTreeNode) treeNode;
			}
			foreach (TreeNode childNode in treeNode.Nodes)
			{
				PerformerTreeNode performerTreeNode = GetPerformerTreeNode(childNode, performer);
				if (performerTreeNode != null)
				{
					return performerTreeNode;
				}
			}
			return null;
		}

		/// <summary>
		/// Same as TextBox_Enter for the scenario name field.
		/// </summary>
		private void textBoxScenarioName_Enter(object sender, EventArgs e)
		{
			this.textBoxScenarioName.SelectAll();
			this.AcceptButton = null;
		}

		/// <summary>
		/// An invalid name keeps focus in the field and skips the update, and the accept button
		/// stays off.
		/// </summary>
		private void textBoxScenarioName_Leave(object sender, EventArgs e)
		{
			if (!ValidateScenarioName(true))
			{
				return;
			}
			UpdateScenario();
			this.AcceptButton = buttonOK;
		}

		/// <summary>
		/// Same rules as ValidatePerformerName, checked against every other scenario name.
		/// </summary>
		private bool ValidateScenarioName(bool showErrorMessage)
		{
			if (!(this.treeViewPerformers.SelectedNode is ScenarioTreeNode))
			{
				return true;
			}
			ScenarioTreeNode selectScenarioTreeNode = (ScenarioTreeNode) this.treeViewPerformers.SelectedNode;
			ArrayList scenarioNameList = new ArrayList();
			// The cast relies on every root node being a scenario node.
			foreach (ScenarioTreeNode scenarioTreeNode in this.treeViewPerformers.Nodes)
			{
				if (scenarioTreeNode != this.treeViewPerformers.SelectedNode)
				{
					SimulationScenario scenario = scenarioTreeNode.SimulationScenario;
					scenarioNameList.Add(scenario.Name.ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en")));
				}
			}
			string newName = this.textBoxScenarioName.Text;
			string errorText = string.Empty;
			if ((newName == string.Empty) || (newName == this.GetFormResourceString(KEYS_UNNAMED_TEXT)))
			{
				errorText = this.GetFormResourceString(KEYS_ERROR_UNNAMED);
			}
			else if (scenarioNameList.Contains(newName.Trim().ToLower(System.Globalization.CultureInfo.CreateSpecificCulture("en"))))
			{
				errorText = this.GetFormResourceString(KEYS_ERROR_NAMEEXISTS);
			}
			if (errorText != string.Empty)
			{
				if (showErrorMessage)
				{
					MessageBox.Show(
						errorText, 
						this.GetFormResourceString(KEYS_RESOURCE_TEXT), 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
				}
				this.treeViewPerformers.SelectedNode = selectScenarioTreeNode;
				this.tabControlPerformers.SelectedTab = tabPageScenario;
				this.textBoxScenarioName.Focus();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Enter applies the name at once; validation still runs when the field is left.
		/// </summary>
		private void textBoxScenarioName_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
			{
				UpdateScenario();
			}
		}

		/// <summary>
		/// For each scenario without a default human performer, its first human performer becomes
		/// default, and likewise for non-human performers; scenarios lacking such performers are
		/// left alone. The tree is refreshed afterwards so icons and texts match.
		/// </summary>
		private void UpdateDefaultPerfomer()
		{
			foreach (SimulationScenario scenario in this.pseudoPmDrawing.SimulationScenarios)
			{
                if (!scenario.HasDefaultHumanPerformer() && scenario.HasHumanPerformers())
                {
                    ((Performer)scenario.HumanPerformers[0]).IsDefaultPerformer = true;
                }
                if (!scenario.HasDefaultNonHumanPerformer() && scenario.HasNonHumanPerformers())
                {
                    ((Performer)scenario.NonHumanPerformers[0]).IsDefaultPerformer = true;
                }
			}
			UpdateTreeViewNodes();
		}

		/// <summary>
		/// A click on a row starts editing column 1, using the number text box as the in-place
		/// editor.
		/// </summary>
		private void listViewPerformers_SubItemClicked(object sender, Addin.Util.SubItemEventArgs e)
		{
			listViewPerformers.StartEditing(textBoxNumberOfPerformers, e.Item, 1);
		}

		/// <summary>
		/// Parses the edited count, clamps negatives to 0, rounds to a whole number and falls back
		/// to 0 when parsing fails; parsing follows the current culture. Examples: "-3" gives 0,
		/// "2.6" gives 3, "abc" gives 0, and since Math.Round rounds halves to even, "2.5" gives 2.
		/// The value goes to the scenario and every row is refreshed, since totals can change.
		/// </summary>
		private void listViewPerformers_SubItemEndEditing(object sender, Addin.Util.SubItemEndEditingEventArgs e)
		{
			double value = 0;
			try
			{
				value = Convert.ToDouble(e.DisplayText);
				value = (value < 0) ? 0 : value;
				value = System.Math.Round(value);
			}
			catch
			{
			}
			e.DisplayText = value.ToString();
			Performer performer = ((PerformerListViewItem)e.Item).Performer;
			performer.Scenario.UpdateCapacity(performer, value);
			foreach (PerformerListViewItem performerListViewItem in listViewPerformers.Items)
			{
				performerListViewItem.Update();
			}
		}

		/// <summary>
		/// Enter and Escape must reach the in-place editor, so the dialog's accept and cancel
		/// buttons are off while it has focus.
		/// </summary>
		private void textBoxNumberOfPerformers_Enter(object sender, EventArgs e)
		{
			CancelButton = null;
			AcceptButton = null;
		}

		private void textBoxNumberOfPerformers_Leave(object sender, EventArgs e)
		{
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Splits the width minus 24 pixels into fifths: three for the name, one each for the two
		/// counts. Example: width 524 gives 300, 100 and 100.
		/// </summary>
		private void listViewPerformers_Resize(object sender, EventArgs e)
		{
			double oneThird = (listViewPerformers.Width - 24) / 5.0;
			listViewPerformers.Columns[0].Width = (int) (oneThird * 3);
			listViewPerformers.Columns[1].Width = (int) (oneThird * 1);
			listViewPerformers.Columns[2].Width = (int) (oneThird * 1);
		}

		private void listViewPerformers_DoubleClick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Selects the first node showing the given performer, searching scenario by scenario; the
		/// selection fires AfterSelect, which loads it into the form. Nothing changes when no node
		/// matches.
		/// </summary>
		public void SetStartupPerformer(Performer performer)
		{
			foreach (TreeNode scenarioTreeNode in this.treeViewPerformers.Nodes)
			{
				PerformerTreeNode performerTreeNode = GetPerformerTreeNode(scenarioTreeNode, performer);
				if (performerTreeNode != null)
				{
					treeViewPerformers.SelectedNode = performerTreeNode;
					break;
				}
			}
		}

        #region Internal TreeNode Classes
        /// <summary>
        /// Root node wrapping a scenario; setting SimulationScenario updates the node text from the
        /// scenario's ToString.
        /// </summary>
        internal class ScenarioTreeNode : TreeNode
		{
			private SimulationScenario simulationScenario;
			private static int imageIndex = 6;

			public ScenarioTreeNode(SimulationScenario scenario) : base(scenario.Name, imageIndex, imageIndex)
			{
				SimulationScenario = scenario;
			}

			public SimulationScenario SimulationScenario
			{
				get {return simulationScenario;}
				set
				{
					simulationScenario = value;
					this.Text = simulationScenario + string.Empty;
				}
			}
		}

		/// <summary>
		/// Folder nodes wrap no model object; their image index keeps the static default 0.
		/// </summary>
		internal class FolderTreeNode : TreeNode
		{
			private static int imageIndex;
			public FolderTreeNode(string text) : base(text, imageIndex, imageIndex)
			{
			}
		}

		/// <summary>
		/// Resources folder, added as child 0 of each scenario node.
		/// </summary>
		internal class FolderResourcesTreeNode : FolderTreeNode
		{
			public FolderResourcesTreeNode(string text) : base(text)
			{
			}
		}

		internal class FolderGroupsTreeNode : FolderTreeNode
		{
			public FolderGroupsTreeNode(string text) : base(text)
			{
			}
		}

		/// <summary>
		/// Base for nodes wrapping a performer; the setter recomputes text and icon, so assigning
		/// the same performer again refreshes the node.
		/// </summary>
		internal class PerformerTreeNode : TreeNode
		{
			private Performer performer;
			private static int imageIndexHumanResource = 1;
			private static int imageIndexResource = 2;
			private static int imageIndexHumanGroupResource = 3;
			private static int imageIndexGroupResource = 7;
			
			public PerformerTreeNode(Performer performer) : base(performer.Name, imageIndexResource, imageIndexResource)
			{
				this.Performer = performer;
			}

			public Performer Performer
			{
				get {return this.performer;}
				set
				{
					this.performer = value;
					// Member nodes pass true to Performer.ToString(bool), other performer nodes
					// false.
					this.Text = performer.ToString(this is GroupMemberPerformerTreeNode);
					UpdateImageIndex();
				}
			}

			/// <summary>
			/// Picks one of four icons from group-or-single and human-or-not.
			/// </summary>
			private void UpdateImageIndex()
			{
				if ((this.performer is GroupPerformer) && (this.performer.IsHuman))
				{
					this.ImageIndex = imageIndexHumanGroupResource;
					this.SelectedImageIndex = imageIndexHumanGroupResource;
				}
				else if ((this.performer is GroupPerformer) && !(this.performer.IsHuman))
				{
					this.ImageIndex = imageIndexGroupResource;
					this.SelectedImageIndex = imageIndexGroupResource;
				}
				else if (this.performer.IsHuman)
				{
					this.ImageIndex = imageIndexHumanResource;
					this.SelectedImageIndex = imageIndexHumanResource;
				}
				else 
				{
					this.ImageIndex = imageIndexResource;
					this.SelectedImageIndex = imageIndexResource;
				}
			}
		}

		/// <summary>
		/// Node for a single performer inside the resources folder.
		/// </summary>
		internal class SinglePerformerTreeNode : PerformerTreeNode
		{
			public SinglePerformerTreeNode(Performer performer) : base(performer)
			{
			}	
		}

		/// <summary>
		/// Node for a group inside the groups folder; its children are member nodes.
		/// </summary>
		internal class GroupPerformerTreeNode : PerformerTreeNode
		{
			public GroupPerformerTreeNode(Performer performer) : base(performer)
			{
			}
		}
		/// <summary>
		/// Node for a performer listed in a group; it is always created under a
		/// GroupPerformerTreeNode, which handlers cast its parent to in order to reach the group.
		/// </summary>
		internal class GroupMemberPerformerTreeNode : PerformerTreeNode
		{
			public GroupMemberPerformerTreeNode(Performer performer) : base(performer)
			{
			}
		}

		/// <summary>
		/// Row of the scenario tab's list: name, capacity in the scenario, and total capacity for
		/// performers that aren't groups.
		/// </summary>
		internal class PerformerListViewItem : ListViewItem
		{
			private Performer performer;
			private static int imageIndexHumanResource = 1;
			private static int imageIndexResource = 2;
			private static int imageIndexHumanGroupResource = 3;
			private static int imageIndexGroupResource = 7;

			public PerformerListViewItem(Performer performer)
			{
				// Two empty subitems make indexes 1 and 2 valid before the setter writes them.
				SubItems.Add(string.Empty);
				SubItems.Add(string.Empty);
				this.performer = performer;
				Update();
			}

			/// <summary>
			/// Reruns the setter to pull current values from the performer and scenario.
			/// </summary>
			public void Update()
			{
				Performer = this.Performer;
			}

			public Performer Performer
			{
				get {return this.performer;}
				set
				{
					this.performer = value;
					this.Text = performer.ToString(false);
                    this.SubItems[1].Text = this.performer.Scenario.GetCapacityAsDouble(this.performer).ToString();
                    if (!(this.performer is GroupPerformer))
                    {
                        SubItems[2].Text = performer.Scenario.GetTotalCapacityAsDouble(this.performer).ToString();
                    }
					UpdateImageIndex();
				}
			}

			private void UpdateImageIndex()
			{
				if ((this.performer is GroupPerformer) && (this.performer.IsHuman))
				{
					this.ImageIndex = imageIndexHumanGroupResource;
				}
				else if ((this.performer is GroupPerformer) && !(this.performer.IsHuman))
				{
					this.ImageIndex = imageIndexGroupResource;
				}
				else if (this.performer.IsHuman)
				{
					this.ImageIndex = imageIndexHumanResource;
				}
				else 
				{
					this.ImageIndex = imageIndexResource;
				}
			}
		}
        #endregion
	}
}
