/*
 * A dialog that assigns simulation settings to a set of flow objects for one scenario at a time.
 * The settings are a performer, a priority, a max capacity and a critical capacity. The caller
 * passes in flow objects, and all of them start out selected. Picking a scenario fills the
 * performer list and loads the stored assignment of a single selected object into the edit fields.
 * Apply or OK writes every non-empty field to each selected object, then rebuilds the list and
 * fields. Empty fields and the blank priority entry mean "leave unchanged". The Apply and OK
 * buttons are enabled only while at least one object is selected and at least one field holds a
 * value.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Scenario;

namespace PelvoLin.ProcessModeler.Addin.Simulation.Scenario
{
    /// <summary>
    /// Holds the scenario combo box and the list of flow objects in the top panel, and the
    /// performer list and capacity and priority fields in the scenario group box below them.
    /// </summary>
    public class PerformerAssignForm : Form, ILocalizableForm
    {
        #region FlowObjectListViewItem
        /// <summary>
        /// List row for one flow object. It keeps a reference to the object so that selected rows
        /// can be mapped back for reading and saving assignments.
        /// </summary>
        private class FlowObjectListViewItem : ListViewItem
        {
            private BPMNFlowObject bpmnFlowObject;

            public FlowObjectListViewItem(string text, int imageIndex, BPMNFlowObject bpmnFlowObject)
                : base(text, imageIndex)
            {
                this.bpmnFlowObject = bpmnFlowObject;
            }

            public BPMNFlowObject BpmnFlowObject
            {
                get
                {
                    return this.bpmnFlowObject;
                }
            }
        }
        #endregion

        #region PerformerListViewItem
        /// <summary>
        /// List row for a performer, or for the "use default" entry when the performer is null. The
        /// icon is picked from the performer's kind and its human flag.
        /// </summary>
        private class PerformerListViewItem : ListViewItem
        {
            /// <summary>
            /// These four indices must match the order of the images in imageListPerformer, which
            /// InitializeComponent loads from resources at positions 0 to 3.
            /// </summary>
            private static int imageIndexHumanResource = 0;
            private static int imageIndexResource = 1;
            private static int imageIndexHumanGroupResource = 2;
            private static int imageIndexGroupResource = 3;

            private Performer performer;

            public PerformerListViewItem(Performer performer)
            {
                // A null performer leaves the text empty, so the caller sets the "use default"
                // caption itself.
                if (performer != null)
                {
                    this.Text = performer.ToString();
                }

                this.Performer = performer;
            }

            public Performer Performer
            {
                get
                {
                    return this.performer;
                }
                set
                {
                    // Setting a performer always refreshes the icon, so replacing the performer
                    // keeps the image in step.
                    this.performer = value;
                    UpdateImageIndex();
                }
            }

            private void UpdateImageIndex()
            {
                // For a null performer, or a type that is neither GroupPerformer nor
                // SinglePerformer, no branch matches and ImageIndex keeps its previous value.
                if (this.performer is GroupPerformer && this.performer.IsHuman)
                {
                    this.ImageIndex = imageIndexHumanGroupResource;
                }
                else if (this.performer is GroupPerformer && !this.performer.IsHuman)
                {
                    this.ImageIndex = imageIndexGroupResource;
                }
                else if (this.performer is SinglePerformer && this.performer.IsHuman)
                {
                    this.ImageIndex = imageIndexHumanResource;
                }
                else if (this.performer is SinglePerformer && !this.performer.IsHuman)
                {
                    this.ImageIndex = imageIndexResource;
                }
            }
        }
        #endregion

        #region FormResourceKeys
        /// <summary>
        /// Keys into the form's localized resources, read through GetFormResourceString.
        /// </summary>
        private const string KEYS_GROUP_SCENARIO_TEXT = "group.scenario.text";
        private const string KEYS_USEDEFAULT_TEXT = "usedefault.text";
        private const string KEYS_USEDEFAULT_DESCRIPTION = "usedefault.description";
        private const string KEYS_WARNING_TITLE = "warning.title";
        private const string KEYS_WARNING_USERTASK_NONHUMANPERFORMER = "warning.usertask.nonhumanperformer";
        private const string KEYS_WARNING_NONUSERTASK_HUMANPERFORMER = "warning.nonusertask.humanperformer";
        private const string KEYS_QUESTION_RESET_TITLE = "question.reset.title";
        private const string KEYS_QUESTION_RESET_TEXT = "question.reset.text";
        #endregion

        #region Members
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Flow objects handed in by the caller. Each one is cast to BPMNFlowObject, and its first
        /// shape is used to find its page.
        /// </summary>
        private System.Collections.ArrayList canHaveKPIElements;
        private System.Windows.Forms.GroupBox groupBoxScenario;
        private System.Windows.Forms.TextBox textBoxCriticalCapacity;
        private System.Windows.Forms.TextBox textBoxMaxCapacity;
        private System.Windows.Forms.ComboBox comboBoxPriority;
        private FormResourceManager formResourceManager;
        private System.Windows.Forms.ImageList imageListPerformer;
        private System.Windows.Forms.ListView listViewPerformers;
        private System.Windows.Forms.ColumnHeader columnHeaderPerformer;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Button buttonEditScenario;
        private System.Windows.Forms.Label labelTasks;
        private System.Windows.Forms.ComboBox comboBoxScenario;
        private System.Windows.Forms.Label labelScenario;
        private System.Windows.Forms.ColumnHeader columnHeaderTask;
        private System.Windows.Forms.ColumnHeader columnHeaderPL;
        private System.Windows.Forms.ColumnHeader columnHeaderSheet;
        private System.Windows.Forms.ColumnHeader columnHeaderTaskType;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListView listViewActivities;

        /// <summary>
        /// Supplies the icons for the activity list, with one index per element kind.
        /// </summary>
        private PelvoLin.ProcessModeler.Addin.ImageLists.BPMNElementImageList elementImageList = new BPMNElementImageList();
        /// <summary>
        /// Gives access to the scenario helper and the process-level lookup used for display and
        /// for editing scenarios.
        /// </summary>
        private VisioDocument visioDocument;
        #endregion

        public PerformerAssignForm(ArrayList canHaveKPIElements, VisioDocument visioDocument)
        {
            // Required for Windows Form Designer support
            this.InitializeComponent();

            // Localization must run after InitializeComponent, because it works on controls that
            // already exist. Init then needs the stored objects and document.
            IconHelper.Instance.HandleEditionSensitivity(this);

            formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

            this.canHaveKPIElements = canHaveKPIElements;
            this.visioDocument = visioDocument;

            this.Init();
        }

        /// <summary>
        /// Rebuilds the whole dialog state and is run again after the scenarios are edited.
        /// Selecting the default scenario in InitScenarios raises SelectedIndexChanged, which fills
        /// the performer list through ScenarioChanged. That is why InitListViewFlowObjects has to
        /// run first: UpdateEditFields reads the activity selection.
        /// </summary>
        private void Init()
        {
            InitEditFields();

            // Calls the resize handlers directly with null arguments so the column widths match
            // the designer size before any Resize event fires.
            listViewActivities_Resize(null, null);
            listViewPerformers_Resize(null, null);

            comboBoxPriority.Items.Clear();
            // The empty string at index 0 is the "no priority entered" state. Saving skips any
            // selection that is not a SimulationPriority, and the button-enable rule does the
            // same.
            comboBoxPriority.Items.Add(string.Empty);
            comboBoxPriority.Items.Add(SimulationPriority.Lowest);
            comboBoxPriority.Items.Add(SimulationPriority.Low);
            comboBoxPriority.Items.Add(SimulationPriority.Normal);
            comboBoxPriority.Items.Add(SimulationPriority.High);
            comboBoxPriority.Items.Add(SimulationPriority.Highest);
            comboBoxPriority.SelectedItem = string.Empty;

            InitListViewFlowObjects();
            InitScenarios();

            EnableDisableApplyAndOkButton();
        }

        private void InitEditFields()
        {
            // Clears the performer selection and blanks the capacity and priority fields. Blank
            // fields are treated as "unchanged" when saving.
            foreach (ListViewItem item in listViewPerformers.Items)
            {
                item.Selected = false;
            }

            textBoxCriticalCapacity.Text = string.Empty;
            textBoxMaxCapacity.Text = string.Empty;
            comboBoxPriority.SelectedItem = string.Empty;
        }

        private void InitListViewFlowObjects()
        {
            listViewActivities.Items.Clear();
            // All rows are added selected, so by default an Apply touches every object passed in.
            // Subitems are added in the same order as the columns: task type, process level, page.
            listViewActivities.SmallImageList = elementImageList.ImageList;

            ListViewItem listViewItem;
            Microsoft.Office.Interop.Visio.Shape shape;
            string taskType;
            int imageIndex;
            foreach (BPMNFlowObject bpmnFlowObject in canHaveKPIElements)
            {
                shape = (Microsoft.Office.Interop.Visio.Shape)bpmnFlowObject.Shapes[0];

                taskType = string.Empty;
                // An object that is not a task, subprocess or intermediate event gets no icon (-1)
                // and an empty task-type cell.
                imageIndex = -1;
                if (bpmnFlowObject is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNTask)
                {
                    imageIndex = elementImageList.Task;

                    PelvoLin.ProcessModeler.Core.ObjectModel.BPMNAttribute attribute = bpmnFlowObject.GetAttributeByName("TaskType");
                    // Only tasks show a real task type: the localized value of their "TaskType"
                    // attribute. Subprocesses and events show "-".
                    taskType = attribute.GetLocalizedStringAttributeValue();
                }
                else if (bpmnFlowObject is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNSubProcess)
                {
                    if (((BPMNSubProcess)bpmnFlowObject).IsCollapsed)
                    {
                        imageIndex = elementImageList.SubProcessCollapsed;
                    }
                    else
                    {
                        imageIndex = elementImageList.SubProcessExpanded;
                    }

                    taskType = "-";
                }
                else if (bpmnFlowObject is PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNIntermediateEvent)
                {
                    imageIndex = elementImageList.IntermediateEvent;
                    taskType = "-";
                }

                listViewItem = new FlowObjectListViewItem(bpmnFlowObject.DisplayText, imageIndex, bpmnFlowObject);
                listViewItem.SubItems.Add(taskType);
                listViewItem.SubItems.Add(visioDocument.VisioDocumentHelper.GetProcessLevelName(shape.ContainingPage.PageSheet));
                listViewItem.SubItems.Add(shape.ContainingPage.Name);
                listViewItem.Selected = true;
                listViewActivities.Items.Add(listViewItem);
            }
        }

        private void InitScenarios()
        {
            comboBoxScenario.Items.Clear();
            // Falls back to the first scenario when none is marked as default. If several are
            // marked, the last one wins, because the index is overwritten on each match.
            int defaultScenarioIndexToSelect = 0;

            foreach (SimulationScenario scenario in visioDocument.ScenarioHelper.GetSimulationScenarios(true))
            {
                comboBoxScenario.Items.Add(scenario);
                if (scenario.IsDefaultScenario)
                {
                    defaultScenarioIndexToSelect = comboBoxScenario.Items.Count - 1;
                }
            }
            // With no scenarios the count is 0, so nothing is selected and the performer list
            // stays empty.
            if (defaultScenarioIndexToSelect < comboBoxScenario.Items.Count)
            {
                comboBoxScenario.SelectedIndex = defaultScenarioIndexToSelect;
            }
        }

        #region Localization
        public string ResourceManagerBaseName
        {
            get { return "PelvoLin.ProcessModeler.Addin.Simulation.Scenario.Resources.PerformerAssignForm"; }
        }

        public System.ComponentModel.IContainer Components
        {
            get { return components; }
        }

        /// <summary>
        /// Returns an empty string when no resource manager was created, instead of calling into
        /// it.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null)
            {
                return formResourceManager.GetStringValueOrNull(key);
            }
            return string.Empty;
        }
        #endregion

        #region Windows Form Designer generated code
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
        /// Designer-generated layout. Besides building the controls, it wires every event handler
        /// below and makes OK the accept button and Cancel the cancel button, which closes through
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformerAssignForm));
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.textBoxCriticalCapacity = new System.Windows.Forms.TextBox();
            this.textBoxMaxCapacity = new System.Windows.Forms.TextBox();
            this.comboBoxPriority = new System.Windows.Forms.ComboBox();
            this.buttonEditScenario = new System.Windows.Forms.Button();
            this.comboBoxScenario = new System.Windows.Forms.ComboBox();
            this.listViewActivities = new System.Windows.Forms.ListView();
            this.columnHeaderTask = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderTaskType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPL = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSheet = new System.Windows.Forms.ColumnHeader();
            this.groupBoxScenario = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.listViewPerformers = new System.Windows.Forms.ListView();
            this.columnHeaderPerformer = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.imageListPerformer = new System.Windows.Forms.ImageList(this.components);
            this.panelTop = new System.Windows.Forms.Panel();
            this.labelTasks = new System.Windows.Forms.Label();
            this.labelScenario = new System.Windows.Forms.Label();
            this.panelButtons.SuspendLayout();
            this.groupBoxScenario.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.AccessibleDescription = null;
            this.panelButtons.AccessibleName = null;
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.BackgroundImage = null;
            this.panelButtons.Controls.Add(this.buttonApply);
            this.panelButtons.Controls.Add(this.buttonReset);
            this.panelButtons.Controls.Add(this.buttonHelp);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            this.panelButtons.Font = null;
            this.panelButtons.Name = "panelButtons";
            this.toolTip.SetToolTip(this.panelButtons, resources.GetString("panelButtons.ToolTip"));
            // 
            // buttonApply
            // 
            this.buttonApply.AccessibleDescription = null;
            this.buttonApply.AccessibleName = null;
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.BackgroundImage = null;
            this.buttonApply.Font = null;
            this.buttonApply.Name = "buttonApply";
            this.toolTip.SetToolTip(this.buttonApply, resources.GetString("buttonApply.ToolTip"));
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.AccessibleDescription = null;
            this.buttonReset.AccessibleName = null;
            resources.ApplyResources(this.buttonReset, "buttonReset");
            this.buttonReset.BackgroundImage = null;
            this.buttonReset.Font = null;
            this.buttonReset.Name = "buttonReset";
            this.toolTip.SetToolTip(this.buttonReset, resources.GetString("buttonReset.ToolTip"));
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.AccessibleDescription = null;
            this.buttonHelp.AccessibleName = null;
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.BackgroundImage = null;
            this.buttonHelp.Font = null;
            this.buttonHelp.Name = "buttonHelp";
            this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.AccessibleDescription = null;
            this.buttonCancel.AccessibleName = null;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.BackgroundImage = null;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Font = null;
            this.buttonCancel.Name = "buttonCancel";
            this.toolTip.SetToolTip(this.buttonCancel, resources.GetString("buttonCancel.ToolTip"));
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = null;
            this.buttonOK.AccessibleName = null;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.BackgroundImage = null;
            this.buttonOK.Font = null;
            this.buttonOK.Name = "buttonOK";
            this.toolTip.SetToolTip(this.buttonOK, resources.GetString("buttonOK.ToolTip"));
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // textBoxCriticalCapacity
            // 
            this.textBoxCriticalCapacity.AccessibleDescription = null;
            this.textBoxCriticalCapacity.AccessibleName = null;
            resources.ApplyResources(this.textBoxCriticalCapacity, "textBoxCriticalCapacity");
            this.textBoxCriticalCapacity.BackgroundImage = null;
            this.textBoxCriticalCapacity.Font = null;
            this.textBoxCriticalCapacity.Name = "textBoxCriticalCapacity";
            this.toolTip.SetToolTip(this.textBoxCriticalCapacity, resources.GetString("textBoxCriticalCapacity.ToolTip"));
            this.textBoxCriticalCapacity.Leave += new System.EventHandler(this.textBoxCriticalCapacity_Leave);
            this.textBoxCriticalCapacity.TextChanged += new System.EventHandler(this.textBoxCriticalCapacity_TextChanged);
            // 
            // textBoxMaxCapacity
            // 
            this.textBoxMaxCapacity.AccessibleDescription = null;
            this.textBoxMaxCapacity.AccessibleName = null;
            resources.ApplyResources(this.textBoxMaxCapacity, "textBoxMaxCapacity");
            this.textBoxMaxCapacity.BackgroundImage = null;
            this.textBoxMaxCapacity.Font = null;
            this.textBoxMaxCapacity.Name = "textBoxMaxCapacity";
            this.toolTip.SetToolTip(this.textBoxMaxCapacity, resources.GetString("textBoxMaxCapacity.ToolTip"));
            this.textBoxMaxCapacity.Leave += new System.EventHandler(this.textBoxMaxCapacity_Leave);
            this.textBoxMaxCapacity.TextChanged += new System.EventHandler(this.textBoxMaxCapacity_TextChanged);
            // 
            // comboBoxPriority
            // 
            this.comboBoxPriority.AccessibleDescription = null;
            this.comboBoxPriority.AccessibleName = null;
            resources.ApplyResources(this.comboBoxPriority, "comboBoxPriority");
            this.comboBoxPriority.BackgroundImage = null;
            this.comboBoxPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPriority.Font = null;
            this.comboBoxPriority.Name = "comboBoxPriority";
            this.toolTip.SetToolTip(this.comboBoxPriority, resources.GetString("comboBoxPriority.ToolTip"));
            this.comboBoxPriority.SelectedIndexChanged += new System.EventHandler(this.comboBoxPriority_SelectedIndexChanged);
            // 
            // buttonEditScenario
            // 
            this.buttonEditScenario.AccessibleDescription = null;
            this.buttonEditScenario.AccessibleName = null;
            resources.ApplyResources(this.buttonEditScenario, "buttonEditScenario");
            this.buttonEditScenario.BackgroundImage = null;
            this.buttonEditScenario.Font = null;
            this.buttonEditScenario.Name = "buttonEditScenario";
            this.toolTip.SetToolTip(this.buttonEditScenario, resources.GetString("buttonEditScenario.ToolTip"));
            this.buttonEditScenario.Click += new System.EventHandler(this.buttonEditScenario_Click);
            // 
            // comboBoxScenario
            // 
            this.comboBoxScenario.AccessibleDescription = null;
            this.comboBoxScenario.AccessibleName = null;
            resources.ApplyResources(this.comboBoxScenario, "comboBoxScenario");
            this.comboBoxScenario.BackgroundImage = null;
            this.comboBoxScenario.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScenario.Font = null;
            this.comboBoxScenario.Name = "comboBoxScenario";
            this.toolTip.SetToolTip(this.comboBoxScenario, resources.GetString("comboBoxScenario.ToolTip"));
            this.comboBoxScenario.SelectedIndexChanged += new System.EventHandler(this.comboBoxScenario_SelectedIndexChanged);
            // 
            // listViewActivities
            // 
            this.listViewActivities.AccessibleDescription = null;
            this.listViewActivities.AccessibleName = null;
            resources.ApplyResources(this.listViewActivities, "listViewActivities");
            this.listViewActivities.BackgroundImage = null;
            this.listViewActivities.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderTask,
            this.columnHeaderTaskType,
            this.columnHeaderPL,
            this.columnHeaderSheet});
            this.listViewActivities.Font = null;
            this.listViewActivities.FullRowSelect = true;
            this.listViewActivities.HideSelection = false;
            this.listViewActivities.Name = "listViewActivities";
            this.toolTip.SetToolTip(this.listViewActivities, resources.GetString("listViewActivities.ToolTip"));
            this.listViewActivities.UseCompatibleStateImageBehavior = false;
            this.listViewActivities.View = System.Windows.Forms.View.Details;
            this.listViewActivities.Resize += new System.EventHandler(this.listViewActivities_Resize);
            this.listViewActivities.SelectedIndexChanged += new System.EventHandler(this.listViewActivities_SelectedIndexChanged);
            // 
            // columnHeaderTask
            // 
            resources.ApplyResources(this.columnHeaderTask, "columnHeaderTask");
            // 
            // columnHeaderTaskType
            // 
            resources.ApplyResources(this.columnHeaderTaskType, "columnHeaderTaskType");
            // 
            // columnHeaderPL
            // 
            resources.ApplyResources(this.columnHeaderPL, "columnHeaderPL");
            // 
            // columnHeaderSheet
            // 
            resources.ApplyResources(this.columnHeaderSheet, "columnHeaderSheet");
            // 
            // groupBoxScenario
            // 
            this.groupBoxScenario.AccessibleDescription = null;
            this.groupBoxScenario.AccessibleName = null;
            resources.ApplyResources(this.groupBoxScenario, "groupBoxScenario");
            this.groupBoxScenario.BackgroundImage = null;
            this.groupBoxScenario.Controls.Add(this.label4);
            this.groupBoxScenario.Controls.Add(this.label3);
            this.groupBoxScenario.Controls.Add(this.label2);
            this.groupBoxScenario.Controls.Add(this.label1);
            this.groupBoxScenario.Controls.Add(this.listViewPerformers);
            this.groupBoxScenario.Controls.Add(this.textBoxCriticalCapacity);
            this.groupBoxScenario.Controls.Add(this.textBoxMaxCapacity);
            this.groupBoxScenario.Controls.Add(this.comboBoxPriority);
            this.groupBoxScenario.Font = null;
            this.groupBoxScenario.Name = "groupBoxScenario";
            this.groupBoxScenario.TabStop = false;
            this.toolTip.SetToolTip(this.groupBoxScenario, resources.GetString("groupBoxScenario.ToolTip"));
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            this.toolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            this.toolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            this.toolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            this.toolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // listViewPerformers
            // 
            this.listViewPerformers.AccessibleDescription = null;
            this.listViewPerformers.AccessibleName = null;
            resources.ApplyResources(this.listViewPerformers, "listViewPerformers");
            this.listViewPerformers.BackgroundImage = null;
            this.listViewPerformers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderPerformer,
            this.columnHeaderDescription});
            this.listViewPerformers.Font = null;
            this.listViewPerformers.FullRowSelect = true;
            this.listViewPerformers.HideSelection = false;
            this.listViewPerformers.MultiSelect = false;
            this.listViewPerformers.Name = "listViewPerformers";
            this.listViewPerformers.SmallImageList = this.imageListPerformer;
            this.toolTip.SetToolTip(this.listViewPerformers, resources.GetString("listViewPerformers.ToolTip"));
            this.listViewPerformers.UseCompatibleStateImageBehavior = false;
            this.listViewPerformers.View = System.Windows.Forms.View.Details;
            this.listViewPerformers.Resize += new System.EventHandler(this.listViewPerformers_Resize);
            this.listViewPerformers.SelectedIndexChanged += new System.EventHandler(this.listViewPerformers_SelectedIndexChanged);
            // 
            // columnHeaderPerformer
            // 
            resources.ApplyResources(this.columnHeaderPerformer, "columnHeaderPerformer");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // imageListPerformer
            // 
            this.imageListPerformer.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListPerformer.ImageStream")));
            this.imageListPerformer.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListPerformer.Images.SetKeyName(0, "");
            this.imageListPerformer.Images.SetKeyName(1, "");
            this.imageListPerformer.Images.SetKeyName(2, "");
            this.imageListPerformer.Images.SetKeyName(3, "");
            // 
            // panelTop
            // 
            this.panelTop.AccessibleDescription = null;
            this.panelTop.AccessibleName = null;
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.BackgroundImage = null;
            this.panelTop.Controls.Add(this.buttonEditScenario);
            this.panelTop.Controls.Add(this.labelTasks);
            this.panelTop.Controls.Add(this.comboBoxScenario);
            this.panelTop.Controls.Add(this.labelScenario);
            this.panelTop.Controls.Add(this.listViewActivities);
            this.panelTop.Font = null;
            this.panelTop.Name = "panelTop";
            this.toolTip.SetToolTip(this.panelTop, resources.GetString("panelTop.ToolTip"));
            // 
            // labelTasks
            // 
            this.labelTasks.AccessibleDescription = null;
            this.labelTasks.AccessibleName = null;
            resources.ApplyResources(this.labelTasks, "labelTasks");
            this.labelTasks.Font = null;
            this.labelTasks.Name = "labelTasks";
            this.toolTip.SetToolTip(this.labelTasks, resources.GetString("labelTasks.ToolTip"));
            // 
            // labelScenario
            // 
            this.labelScenario.AccessibleDescription = null;
            this.labelScenario.AccessibleName = null;
            resources.ApplyResources(this.labelScenario, "labelScenario");
            this.labelScenario.Font = null;
            this.labelScenario.Name = "labelScenario";
            this.toolTip.SetToolTip(this.labelScenario, resources.GetString("labelScenario.ToolTip"));
            // 
            // PerformerAssignForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.groupBoxScenario);
            this.Controls.Add(this.panelButtons);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PerformerAssignForm";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Resize += new System.EventHandler(this.PerformerAssignForm_Resize);
            this.Activated += new System.EventHandler(this.PerformerAssignForm_Activated);
            this.panelButtons.ResumeLayout(false);
            this.groupBoxScenario.ResumeLayout(false);
            this.groupBoxScenario.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Event handling
        private void comboBoxScenario_SelectedIndexChanged(object sender, EventArgs e)
        {
            ScenarioChanged();
        }

        private void ScenarioChanged()
        {
            // Returns early when no scenario is selected, which happens while the combo box is
            // empty.
            SimulationScenario scenario = (SimulationScenario)comboBoxScenario.SelectedItem;
            if (scenario == null)
            {
                return;
            }

            // The scenario object is passed as the format argument, so the group box caption is
            // built from its string form.
            groupBoxScenario.Text = string.Format(GetFormResourceString(KEYS_GROUP_SCENARIO_TEXT), scenario);

            listViewPerformers.Items.Clear();

            // Row 0 is always the "use default" entry with a null performer. Scenario performers
            // follow from row 1 in their enumeration order, and UpdateEditFields relies on that
            // offset of one.
            PerformerListViewItem listViewItem = new PerformerListViewItem(null);
            listViewItem.Text = GetFormResourceString(KEYS_USEDEFAULT_TEXT);
            listViewItem.SubItems.Add(GetFormResourceString(KEYS_USEDEFAULT_DESCRIPTION));
            listViewPerformers.Items.Add(listViewItem);

            foreach (Performer performer in scenario.Performers)
            {
                listViewItem = new PerformerListViewItem(performer);
                listViewItem.SubItems.Add(performer.Description);
                listViewPerformers.Items.Add(listViewItem);
            }

            // Runs after the rows are rebuilt so the stored performer of a single selected object
            // can be selected by index.
            UpdateEditFields();

            if (listViewPerformers.SelectedIndices.Count > 0)
            {
                listViewPerformers.EnsureVisible(listViewPerformers.SelectedIndices[0]);
            }
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            // Reset does nothing without a selected object. After a Yes, it removes the current
            // scenario's assignment from every selected object and rebuilds the fields from what
            // is now stored.
            ArrayList selectedFlowObjects = GetSelectedFlowObjects();
            if (selectedFlowObjects.Count == 0)
            {
                return;
            }

            if (MessageBox.Show(GetFormResourceString(KEYS_QUESTION_RESET_TEXT), GetFormResourceString(KEYS_QUESTION_RESET_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SimulationScenario scenario = (SimulationScenario)comboBoxScenario.SelectedItem;
                foreach (BPMNFlowObject bpmnFlowObject in selectedFlowObjects)
                {
                    bpmnFlowObject.RemovePerformerAssignmentByScenario(scenario);
                }

                InitEditFields();
                ScenarioChanged();
            }
        }

        /// <summary>
        /// The dialog closes with OK only once there is something to save; otherwise it stays open.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The enable state is checked again before saving. If Apply would be disabled, the
            // click does nothing and the dialog stays open.
            EnableDisableApplyAndOkButton();
            if (!buttonOK.Enabled)
            {
                return;
            }

            SavePerformerAssignments();

            // Setting DialogResult closes the dialog when it is shown modally, after the
            // assignments are saved.
            this.DialogResult = DialogResult.OK;
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            VisioDocumentHelper.ShowHelpTopic(26800);
        }

        private void buttonEditScenario_Click(object sender, EventArgs e)
        {
            // Only when the performer definition dialog reports true does Init rebuild everything.
            // That discards unsaved field edits and selects all objects again.
            if (visioDocument.ScenarioHelper.ShowPerformerDefinitionForm())
            {
                Init();
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            EnableDisableApplyAndOkButton();
            if (!buttonApply.Enabled)
            {
                return;
            }

            SavePerformerAssignments();
        }

        private void UpdateEditFields()
        {
            // Stored values are shown only when exactly one object is selected. With zero or
            // several selected, all fields are blanked so that a save changes only what the user
            // enters.
            if (listViewActivities.SelectedItems.Count == 1)
            {
                SimulationScenario scenario = (SimulationScenario)comboBoxScenario.SelectedItem;
                BPMNFlowObject bpmnFlowObject = ((FlowObjectListViewItem)listViewActivities.SelectedItems[0]).BpmnFlowObject;

                PerformerAssignment assignment = bpmnFlowObject.GetPerformerAssignmentByScenario(scenario);
                if (assignment != null)
                {
                    if (assignment.Performer != null)
                    {
                        // i starts at 1 to skip the "use default" row. Example: a stored performer
                        // that is the third in scenario.Performers gives i = 3, so row 3 is
                        // selected. If it is not found, i ends at Performers.Count + 1, which
                        // equals Items.Count, and nothing is selected.
                        int i = 1;
                        foreach (Performer performer in scenario.Performers)
                        {
                            if (performer.Equals(assignment.Performer))
                            {
                                break;
                            }
                            i++;
                        }
                        if (i < listViewPerformers.Items.Count)
                        {
                            listViewPerformers.Items[i].Selected = true;
                        }
                    }
                    else
                    {
                        // A stored assignment with a null performer means "use default", which is
                        // row 0.
                        listViewPerformers.Items[0].Selected = true;
                    }

                    comboBoxPriority.SelectedItem = assignment.Priority;
                    textBoxMaxCapacity.Text = assignment.MaxCapacity.ToString();
                    textBoxCriticalCapacity.Text = assignment.CriticalCapacity.ToString();
                }
                else // default behaviour
                {
                    // An object without an assignment for this scenario shows the defaults: the
                    // "use default" row, Normal priority, max capacity 100 and critical capacity
                    // 80.
                    listViewPerformers.Items[0].Selected = true;
                    comboBoxPriority.SelectedItem = SimulationPriority.Normal;
                    textBoxMaxCapacity.Text = "100";
                    textBoxCriticalCapacity.Text = "80";
                }
            }
            else
            {
                comboBoxPriority.SelectedItem = string.Empty;
                textBoxMaxCapacity.Text = string.Empty;
                textBoxCriticalCapacity.Text = string.Empty;
                foreach (ListViewItem item in listViewPerformers.Items)
                {
                    item.Selected = false;
                }
            }

            EnableDisableApplyAndOkButton();
        }

        private ArrayList GetSelectedFlowObjects()
        {
            ArrayList flowObjects = new ArrayList();

            // Returns the selected objects in list order, as an empty list when none are selected.
            foreach (FlowObjectListViewItem listViewItem in listViewActivities.Items)
            {
                if (listViewItem.Selected)
                {
                    flowObjects.Add(listViewItem.BpmnFlowObject);
                }
            }
            return flowObjects;
        }

        private void SavePerformerAssignments()
        {
            SimulationScenario scenario = (SimulationScenario)comboBoxScenario.SelectedItem;
            ArrayList bpmnFlowObjects = GetSelectedFlowObjects();
            
            // Declared outside the loop, so after the loop it holds the performer from the last
            // iteration. It stays null if no objects are selected or no performer row is selected,
            // and then no warning is shown.
            Performer performer = null;
            string taskNamesForWarning = string.Empty;
            PerformerAssignment assignment;
            foreach (BPMNFlowObject bpmnFlowObject in bpmnFlowObjects)
            {
                assignment = bpmnFlowObject.GetPerformerAssignmentByScenario(scenario);
                // Objects with no assignment for the scenario get a new one, which is then stored
                // through UpdatePerformerAssignmentByScenario.
                if (assignment == null)
                {
                    assignment = new PerformerAssignment(scenario);
                }

                // The performer changes only when a performer row is selected. Row 0 yields null,
                // which stores "use default".
                if (listViewPerformers.SelectedItems.Count > 0)
                {
                    performer = ((PerformerListViewItem)listViewPerformers.SelectedItems[0]).Performer;

                    // A non-human performer on a user task, or a human performer on a non-user
                    // task, is not assigned. The performer is cleared to null instead, and the
                    // task name is collected for the warning. Objects that are not tasks take any
                    // performer.
                    if (bpmnFlowObject is BPMNTask && performer != null
                        && !performer.IsHuman && ((BPMNTask)bpmnFlowObject).IsUserTask(true))
                    {
                        taskNamesForWarning += bpmnFlowObject.DisplayText + "\n";
                        assignment.Performer = null;
                    }
                    else if (bpmnFlowObject is BPMNTask && performer != null
                        && performer.IsHuman && !((BPMNTask)bpmnFlowObject).IsUserTask(true))
                    {
                        taskNamesForWarning += bpmnFlowObject.DisplayText + "\n";
                        assignment.Performer = null;
                    }
                    else
                    {
                        assignment.Performer = performer;
                    }
                }

                // The blank priority entry is a string, not a SimulationPriority, so it leaves the
                // stored priority as it is.
                if (comboBoxPriority.SelectedItem is SimulationPriority)
                {
                    assignment.Priority = (SimulationPriority)comboBoxPriority.SelectedItem;
                }

                // Capacities are written only when their boxes are not empty. They are parsed with
                // the same fallback and clamping that the Leave handlers use.
                if (textBoxMaxCapacity.Text != string.Empty)
                {
                    assignment.MaxCapacity = GetMaxCapacity();
                }

                if (textBoxCriticalCapacity.Text != string.Empty)
                {
                    assignment.CriticalCapacity = GetCriticalCapacity();
                }

                bpmnFlowObject.UpdatePerformerAssignmentByScenario(assignment);
            }

            // Only one performer is selected at a time, so its human flag tells which mismatch
            // caused the collected names. The matching warning lists them, one per line.
            if (performer != null && performer.IsHuman && taskNamesForWarning.Length > 0)
            {
                MessageBox.Show(string.Format(GetFormResourceString(KEYS_WARNING_NONUSERTASK_HUMANPERFORMER), taskNamesForWarning), GetFormResourceString(KEYS_WARNING_TITLE), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (performer != null && !performer.IsHuman && taskNamesForWarning.Length > 0)
            {
                MessageBox.Show(string.Format(GetFormResourceString(KEYS_WARNING_USERTASK_NONHUMANPERFORMER), taskNamesForWarning), GetFormResourceString(KEYS_WARNING_TITLE), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Blanks the fields and rebuilds the performer list, so the display reflects what was
            // just stored.
            InitEditFields();
            ScenarioChanged();
        }

        private void EnableDisableApplyAndOkButton()
        {
            ArrayList selectedFlowObjects = GetSelectedFlowObjects();
            // Apply is enabled only if at least one object is selected and at least one edit field
            // holds a value: a critical or max capacity, a selected performer row, or a real
            // priority. OK always mirrors Apply.
            buttonApply.Enabled = (selectedFlowObjects.Count > 0) && (textBoxCriticalCapacity.Text != string.Empty || listViewPerformers.SelectedIndices.Count == 1
                || textBoxMaxCapacity.Text != string.Empty || comboBoxPriority.SelectedItem is SimulationPriority);
            buttonOK.Enabled = buttonApply.Enabled;
        }

        private void listViewPerformers_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableDisableApplyAndOkButton();
        }

        private void listViewActivities_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateEditFields();
        }

        private void textBoxMaxCapacity_Leave(object sender, EventArgs e)
        {
            // Leaving the box rewrites its text as the parsed value. Example: "abc" becomes "100".
            if (textBoxMaxCapacity.Text != string.Empty)
            {
                textBoxMaxCapacity.Text = GetMaxCapacity().ToString();
            }
            EnableDisableApplyAndOkButton();
        }

        private void textBoxCriticalCapacity_Leave(object sender, EventArgs e)
        {
            if (textBoxCriticalCapacity.Text != string.Empty)
            {
                // Rewrites the text as the parsed and clamped value. Example: "120" with max
                // capacity "100" becomes "100".
                textBoxCriticalCapacity.Text = GetCriticalCapacity().ToString();
            }
            EnableDisableApplyAndOkButton();
        }

        private void textBoxMaxCapacity_TextChanged(object sender, EventArgs e)
        {
            EnableDisableApplyAndOkButton();
        }

        private void textBoxCriticalCapacity_TextChanged(object sender, EventArgs e)
        {
            EnableDisableApplyAndOkButton();
        }

        private void comboBoxPriority_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableDisableApplyAndOkButton();
        }

        private int GetMaxCapacity()
        {
            try
            {
                // Convert.ToInt32 throws on non-numeric or out-of-range text, so those fall back
                // to 100. Negative numbers are returned as they are.
                return Convert.ToInt32(textBoxMaxCapacity.Text);
            }
            catch
            {
                return 100;
            }
        }

        private int GetCriticalCapacity()
        {
            try
            {
                // The result is capped at the max capacity. Example: 90 with max capacity 50
                // returns 50. If the max box is empty or invalid, the cap is 100.
                int criticalCapacity = Convert.ToInt32(textBoxCriticalCapacity.Text);
                return criticalCapacity > GetMaxCapacity() ? GetMaxCapacity() : criticalCapacity;
            }
            catch
            {
                // Unparsable text falls back to 80, still capped at the max capacity. Example:
                // with max capacity 60 this returns 60.
                return 80 > GetMaxCapacity() ? GetMaxCapacity() : 80;
            }
        }

        private void PerformerAssignForm_Activated(object sender, EventArgs e)
        {
            // Scrolls the selected performer into view each time the form is activated, then gives
            // focus to the object list.
            if (listViewPerformers.SelectedIndices.Count > 0)
            {
                listViewPerformers.EnsureVisible(listViewPerformers.SelectedIndices[0]);
            }
            this.listViewActivities.Focus();
        }

        private void listViewActivities_Resize(object sender, EventArgs e)
        {
            // Splits the list width, minus 24 pixels, into four equal columns. Example: a width of
            // 424 gives columns of 100 each.
            double columnWidth = (listViewActivities.Width - 24) / 4d;
            listViewActivities.Columns[0].Width = (int)columnWidth;
            listViewActivities.Columns[1].Width = (int)columnWidth;
            listViewActivities.Columns[2].Width = (int)columnWidth;
            listViewActivities.Columns[3].Width = (int)columnWidth;
        }

        private void listViewPerformers_Resize(object sender, EventArgs e)
        {
            // Splits the width, minus 24 pixels, into thirds: one third for the performer name and
            // two thirds for the description. Example: a width of 324 gives 100 and 200.
            double columnWidth = (listViewPerformers.Width - 24) / 3d;
            listViewPerformers.Columns[0].Width = (int)(1 * columnWidth);
            listViewPerformers.Columns[1].Width = (int)(2 * columnWidth);
        }

        private void PerformerAssignForm_Resize(object sender, EventArgs e)
        {
            // Shares the height above a fixed 268 pixels between the top panel and the group box.
            // Example: a height of 668 gives topHeight 200, a panel of 250, and a group box
            // starting at 258 with a height of 330.
            int topHeight = (this.Height - 268) / 2;
            panelTop.Height = topHeight + 50;
            groupBoxScenario.Top = panelTop.Height + 8;
            groupBoxScenario.Height = topHeight + 130;
        }
        #endregion
    }
}
