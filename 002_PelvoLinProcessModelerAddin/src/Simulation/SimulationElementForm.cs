/*
 * Modal dialog that edits the simulation settings of one BPMN element in a Visio document: KPI
 * cost and duration, the element's own probability, timer date and cycle, and the probabilities of
 * outgoing sequence flows or border intermediate events. The constructor decides per element type
 * which tab pages stay, loads clones or working copies of the relevant attributes, then fills the
 * controls through UpdateValues. Each edit handler changes a working value and calls UpdateValues
 * again, which also recomputes derived figures such as total duration and the calculated share of
 * each outgoing flow. The model is written only when the OK handler copies the working values
 * back. Selecting a list row selects that element's shape in Visio, and closing the dialog selects
 * the edited element again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using Visio=Microsoft.Office.Interop.Visio;


namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class SimulationElementForm : Form, ILocalizableForm
	{
        /// <summary>
        /// Resource keys looked up through GetFormResourceString for the red warning shown when an
        /// XOR gateway's entered probabilities add up to less than or more than 100.
        /// </summary>
        private const string WARNING_PROBABILITY_BELOW100_TEXT = "warning.probability.below100.text";
        private const string WARNING_PROBABILITY_ABOVE100_TEXT = "warning.probability.above100.text";

        #region controls
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ToolTip toolTip;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPageKPIs;
		private System.Windows.Forms.Button buttonEditKPICost;
		private System.Windows.Forms.Button buttonEditKPIWaitTime;
		private System.Windows.Forms.Button buttonEditKPIActiveTime;
		private System.Windows.Forms.TextBox textBoxKPICost;
		private System.Windows.Forms.TextBox textBoxKPIWaitTime;
		private System.Windows.Forms.TextBox textBoxKPIActiveTime;
		private System.Windows.Forms.TextBox textBoxKPIDuration;
		private System.Windows.Forms.Label labelKPICost;
		private System.Windows.Forms.Label labelKPIWaitTime;
		private System.Windows.Forms.Label labelKPIActiveTime;
		private System.Windows.Forms.Label labelKPIDuration;
		private System.Windows.Forms.TabPage tabPageTimer;
		private System.Windows.Forms.Button buttonEditTimeDate;
		private System.Windows.Forms.TextBox textBoxTimeDate;
		private System.Windows.Forms.Label labelTimeCycle;
		private System.Windows.Forms.Label labelTimeDate;
		private System.Windows.Forms.TextBox textBoxTimeCycle;
		private System.Windows.Forms.Button buttonEditTimeCycle;
        private ColumnHeader columnHeaderName;
		private ColumnHeader columnHeaderProbability;
        private ColumnHeader columnHeaderNext;
        private ColumnHeader columnHeaderCalculatedProbability;
        private Label labelInfo;
        private TabPage tabPageSequenceFlows;
        private TabPage tabPageBorderlineEvents;
        private ListView listViewSequenceFlows;
        private ListView listViewEvents;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
		#endregion controls

        /// <summary>
        /// Localized resources for this form, set in the constructor.
        /// </summary>
        private FormResourceManager formResourceManager;
		private VisioDocument visioDocument;

		/// <summary>
		/// The element the dialog was opened for; each write in buttonOK_Click goes to it or, for a
		/// pool, to its process.
		/// </summary>
		private BPMNElement bpmnElement;
        /// <summary>
        /// Element whose shape this form last selected in Visio; it starts as bpmnElement, so
        /// selecting that element again is a no-op.
        /// </summary>
        private BPMNElement selectedElement;
        /// <summary>
        /// Working copies of the timer's date and cycle strings, written to the event detail only
        /// on OK.
        /// </summary>
        private string timeDate = String.Empty;
		private string timeCycle = String.Empty;
        /// <summary>
        /// Clones of the element's KPI and probability attributes, edited by the handlers so the
        /// model stays untouched until OK. They stay null when their tab was removed or the element
        /// has no such attribute. The active and wait time entries are children read from the
        /// duration clone.
        /// </summary>
        private SystemDefinedAttribute sdaKPICost;
        private SystemDefinedAttribute sdaKPIDuration;
        private SystemDefinedAttribute sdaKPIActiveTime;
        private SystemDefinedAttribute sdaKPIWaitTime;
        private SystemDefinedAttribute sdaProbability;

        /// <summary>
        /// Supplies the small icons for the rows of both probability lists.
        /// </summary>
        private BPMNElementImageList elementImageList = new BPMNElementImageList();

		public SimulationElementForm(VisioDocument visioDocument, BPMNElement bpmnElement)
		{
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			this.visioDocument = visioDocument;
			this.bpmnElement = bpmnElement;
            this.selectedElement = bpmnElement;

            // Order matters: InitElement removes unused tabs and loads the working values, and
            // UpdateValues reads both when it fills the controls.
            InitElement();
			UpdateValues();
            // Called with no selection so both probability editors start hidden; the SelectElement
            // call they make is a no-op because selectedElement already equals bpmnElement.
            listViewSequenceFlows_SelectedIndexChanged(null, null);
            listViewEvents_SelectedIndexChanged(null, null);
		}

        #region element initialization

        /// <summary>
        /// Decides per element type which tab pages remain; each Init method either removes its
        /// page or loads its data. Activities keep KPIs, get the flow list only when some outgoing
        /// flow has an expression condition and the event list only when border intermediate events
        /// exist. Timer events keep only the timer tab, other intermediate events get KPIs and
        /// probability, sequence flows only probability, gateways only the flow list. For any other
        /// element type only InitProperties runs, so the remaining designer pages stay.
        /// </summary>
        private void InitElement()
		{
            InitProperties(false);
			if (bpmnElement is BPMNActivity)
			{
				InitTimer(false);
				InitKPIs(true);
				InitProbability(false);
				InitSequenceFlowProbabilities(ShowSequenceFlowProbabilitiesForActivity(bpmnElement));
                InitEventProbabilities(((BPMNActivity)bpmnElement).GetBorderIntermediateEvents(false).Count > 0);
			}
			else if (bpmnElement is BPMNIntermediateEvent)
			{
				bool eventTypeTimer = ((BPMNIntermediateEvent)bpmnElement).IsEventTypeTimer;
				InitTimer(eventTypeTimer);
				InitKPIs(!eventTypeTimer);
				InitProbability(!eventTypeTimer);
				InitSequenceFlowProbabilities(false);
				InitEventProbabilities(false);
			}
			else if (bpmnElement is BPMNSequenceFlow)
			{
				InitTimer(false);
				InitKPIs(false);
				InitProbability(true);
				InitSequenceFlowProbabilities(false);
				InitEventProbabilities(false);
			}
			else if (bpmnElement is BPMNGateway)
			{
				InitTimer(false);
				InitKPIs(false);
				InitProbability(false);
				InitSequenceFlowProbabilities(true);
				InitEventProbabilities(false);
			}
			else if (bpmnElement is BPMNPool)
			{
				InitTimer(false);
				InitKPIs(false);
				InitProbability(false);
				InitSequenceFlowProbabilities(false);
				InitEventProbabilities(false);
			}
			
			// The KPI page opens first whenever it survived the removals.
			if (tabControlMain.TabPages.Contains(tabPageKPIs))
			{
				tabControlMain.SelectedTab = tabPageKPIs;
			}
		}

        /// <summary>
        /// Returns true when at least one outgoing sequence flow has an expression condition, since
        /// only such flows carry an editable probability; with no outgoing flows it returns false.
        /// </summary>
        private bool ShowSequenceFlowProbabilitiesForActivity(BPMNElement bpmnElement)
			{
            bool showProbabilityDefault = false;

            foreach (BPMNSequenceFlow outgoingSequenceFlow in bpmnElement.GetOutgoingSequenceFlows())
			{
                if (outgoingSequenceFlow.IsConditionTypeExpression())
                {
                    showProbabilityDefault = true;
                }
            }
            
            return showProbabilityDefault;
        }

        /// <summary>
        /// Loads clones of the cost and duration attributes so edits stay off the model until OK.
        /// The active and wait time attributes are the named children of the duration clone, so
        /// UpdateValues can sum them into it. Without a duration attribute all three stay null and
        /// the duration boxes are not filled.
        /// </summary>
        private void InitKPIs(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageKPIs);
                return;
			}

            sdaKPICost = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPICost);
            if (sdaKPICost != null)
            {
                sdaKPICost = sdaKPICost.Clone();
			}

            sdaKPIDuration = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
            if (sdaKPIDuration != null)
            {
                sdaKPIDuration = sdaKPIDuration.Clone();
                sdaKPIActiveTime = sdaKPIDuration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationActiveTime);
                sdaKPIWaitTime = sdaKPIDuration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationWaitTime);
            }
		}

        /// <summary>
        /// Loads a clone of the element's own probability into probabilityControl. A missing
        /// attribute shows as Double.MinValue, the value this form uses for "no probability set". A
        /// stored value above 100 is lowered to 100, e.g. 150 shows as 100, and one that cannot be
        /// converted to double becomes 0.
        /// </summary>
        private void InitProbability(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageProbability);
                return;
            }

            // Places the control at a fixed offset from the top of its page, after resources have
            // set its layout.
            probabilityControl.Top = 8;

            sdaProbability = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);

            if (sdaProbability == null)
            {
                probabilityControl.Probability = Double.MinValue;
                return;
            }

            sdaProbability = sdaProbability.Clone();
            try
            {
                double probability = Convert.ToDouble(sdaProbability.Value);
                if (probability > 100)
                {
                    sdaProbability.Value = 100.0;
                }
            }
            catch
            {
                sdaProbability.Value = 0.0;
            }

            probabilityControl.Probability = Convert.ToDouble(sdaProbability.Value);
        }

        /// <summary>
        /// Adds one row per outgoing sequence flow; the calculated column is filled later by
        /// UpdateValues.
        /// </summary>
        private void InitSequenceFlowProbabilities(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageSequenceFlows);
                return;
            }

            listViewSequenceFlows.SmallImageList = elementImageList.ImageList;

            foreach (BPMNSequenceFlow bpmnOutgoingSequenceFlow in bpmnElement.GetOutgoingSequenceFlows())
            {
                AddSequenceFlowToProbabilityList(bpmnOutgoingSequenceFlow);
            }
        }

        /// <summary>
        /// Row layout that UpdateValues relies on: column 0 is the flow's display text, 1 the
        /// target as "DisplayText (LocalizedName)" or empty when the flow has no target, 2 the
        /// entered probability, 3 the calculated probability, left empty here.
        /// </summary>
        private void AddSequenceFlowToProbabilityList(BPMNSequenceFlow sequenceFlow)
        {
            ProbabilitySequenceFlowListViewItem lvi = new ProbabilitySequenceFlowListViewItem(sequenceFlow, elementImageList.SequenceFlow);
            string text = String.Empty;
            if (sequenceFlow.GetTarget() != null)
            {
                text = sequenceFlow.GetTarget().DisplayText + " (" + sequenceFlow.GetTarget().LocalizedName + ")";
            }
            lvi.SubItems.Add(text);

            lvi.SubItems.Add(sequenceFlow.GetSimulationProbabilityString());
            
            lvi.SubItems.Add(String.Empty);
            
            listViewSequenceFlows.Items.Add(lvi);
        }

        /// <summary>
        /// Adds one row per border intermediate event; called with true only for activities, which
        /// the cast needs.
        /// </summary>
        private void InitEventProbabilities(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageBorderlineEvents);
                return;
            }

            listViewEvents.SmallImageList = elementImageList.ImageList;

            foreach (BPMNIntermediateEvent bpmnIntermediateEvent in ((BPMNActivity) bpmnElement).GetBorderIntermediateEvents(false))
            {
                this.AddIntermediateEventToProbabilityList(bpmnIntermediateEvent);
            }
        }

        /// <summary>
        /// Same column layout as the flow rows; the "next" column names the target of the event's
        /// first outgoing flow, and stays empty when there is no flow or no target.
        /// </summary>
        private void AddIntermediateEventToProbabilityList(BPMNIntermediateEvent ie)
        {
            var lvi = new ProbabilityIntermediateEventListViewItem(ie, elementImageList.IntermediateEvent);
            string text = String.Empty;
            if (ie.GetOutgoingSequenceFlows().Count > 0)
            {
                // The outgoing flows are copied into an ArrayList so the first one can be taken by
                // index.
                var sequenceFlow = (BPMNSequenceFlow) new ArrayList(ie.GetOutgoingSequenceFlows())[0];
                if (sequenceFlow.GetTarget() != null)
                {
                    text = sequenceFlow.GetTarget().DisplayText + " (" + sequenceFlow.GetTarget().LocalizedName + ")";
                }
            }
            lvi.SubItems.Add(text);

            lvi.SubItems.Add(ie.GetSimulationProbabilityString());

            lvi.SubItems.Add(String.Empty);

            listViewEvents.Items.Add(lvi);
        }

		/// <summary>
		/// Base name of the embedded resources used to localize this form.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Simulation.Resources.SimulationElementForm";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}

		/// <summary>
		/// Gets the string resource with the given key from the resource manager, or <see cref="String.Empty"/>
		/// if no resource manager is available.
		/// </summary>
		/// <param name="key">The key to lookup</param>
		public string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			return String.Empty;
		}

		/// <summary>
		/// Clean up any resources being used.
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
        /// Called with true only for timer intermediate events, so the casts to BPMNEvent hold.
        /// Reads TimeDate as a date string and TimeCycle as a plain string into the working fields
        /// that UpdateValues shows.
        /// </summary>
        private void InitTimer(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageTimer);
                return;
            }

            BPMNAttribute bpmnAttribute = ((BPMNSupportingType) ((BPMNEvent) bpmnElement).GetEventDetail()).GetAttributeByName("TimeDate");
            timeDate = bpmnAttribute.GetDateAttributeValueAsString();

            BPMNAttribute bpmnAttribute2 = ((BPMNSupportingType) ((BPMNEvent) bpmnElement).GetEventDetail()).GetAttributeByName("TimeCycle");
            timeCycle = bpmnAttribute2.GetStringAttributeValue();
        }

        /// <summary>
        /// Probability editors: one for the selected flow row, one for the selected event row, and
        /// one for the element's own probability.
        /// </summary>
        private ProbabilityControl probabilitySequenceFlowControl;
        private ProbabilityControl probabilityEventsControl;
        private TabPage tabPageProbability;
        private ProbabilityControl probabilityControl;
        private TabPage tabPageProperties;
        private PropertiesControl propertiesControl;

        /// <summary>
        /// Points the properties editor at the element, or at a pool's process, matching where
        /// buttonOK_Click writes the properties back.
        /// </summary>
        private void InitProperties(bool show)
        {
            if (!show)
            {
                tabControlMain.TabPages.Remove(this.tabPageProperties);
                return;
            }

            if (bpmnElement is BPMNPool)
            {
                propertiesControl.Element = ((BPMNPool) bpmnElement).GetProcess();
            }
            else
            {
                propertiesControl.Element = bpmnElement;
            }
        }
        #endregion element initialization

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationElementForm));
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonReset = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonEditKPICost = new System.Windows.Forms.Button();
			this.buttonEditKPIWaitTime = new System.Windows.Forms.Button();
			this.buttonEditKPIActiveTime = new System.Windows.Forms.Button();
			this.textBoxKPICost = new System.Windows.Forms.TextBox();
			this.textBoxKPIWaitTime = new System.Windows.Forms.TextBox();
			this.textBoxKPIActiveTime = new System.Windows.Forms.TextBox();
			this.textBoxKPIDuration = new System.Windows.Forms.TextBox();
			this.buttonEditTimeCycle = new System.Windows.Forms.Button();
			this.textBoxTimeCycle = new System.Windows.Forms.TextBox();
			this.buttonEditTimeDate = new System.Windows.Forms.Button();
			this.textBoxTimeDate = new System.Windows.Forms.TextBox();
			this.tabControlMain = new System.Windows.Forms.TabControl();
			this.tabPageKPIs = new System.Windows.Forms.TabPage();
			this.labelKPICost = new System.Windows.Forms.Label();
			this.labelKPIWaitTime = new System.Windows.Forms.Label();
			this.labelKPIActiveTime = new System.Windows.Forms.Label();
			this.labelKPIDuration = new System.Windows.Forms.Label();
			this.tabPageProbability = new System.Windows.Forms.TabPage();
			this.probabilityControl = new PelvoLin.ProcessModeler.Addin.Simulation.ProbabilityControl();
			this.tabPageBorderlineEvents = new System.Windows.Forms.TabPage();
			this.probabilityEventsControl = new PelvoLin.ProcessModeler.Addin.Simulation.ProbabilityControl();
			this.listViewEvents = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tabPageSequenceFlows = new System.Windows.Forms.TabPage();
			this.labelInfo = new System.Windows.Forms.Label();
			this.listViewSequenceFlows = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderNext = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderProbability = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderCalculatedProbability = new System.Windows.Forms.ColumnHeader();
			this.probabilitySequenceFlowControl = new PelvoLin.ProcessModeler.Addin.Simulation.ProbabilityControl();
			this.tabPageTimer = new System.Windows.Forms.TabPage();
			this.labelTimeCycle = new System.Windows.Forms.Label();
			this.labelTimeDate = new System.Windows.Forms.Label();
			this.tabPageProperties = new System.Windows.Forms.TabPage();
			this.propertiesControl = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.PropertiesControl();
			this.panelButtons.SuspendLayout();
			this.tabControlMain.SuspendLayout();
			this.tabPageKPIs.SuspendLayout();
			this.tabPageProbability.SuspendLayout();
			this.tabPageBorderlineEvents.SuspendLayout();
			this.tabPageSequenceFlows.SuspendLayout();
			this.tabPageTimer.SuspendLayout();
			this.tabPageProperties.SuspendLayout();
			this.SuspendLayout();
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
			// buttonEditKPICost
			// 
			resources.ApplyResources(this.buttonEditKPICost, "buttonEditKPICost");
			this.buttonEditKPICost.Name = "buttonEditKPICost";
			this.toolTip.SetToolTip(this.buttonEditKPICost, resources.GetString("buttonEditKPICost.ToolTip"));
			this.buttonEditKPICost.Click += new System.EventHandler(this.buttonEditKPICost_Click);
			// 
			// buttonEditKPIWaitTime
			// 
			resources.ApplyResources(this.buttonEditKPIWaitTime, "buttonEditKPIWaitTime");
			this.buttonEditKPIWaitTime.Name = "buttonEditKPIWaitTime";
			this.toolTip.SetToolTip(this.buttonEditKPIWaitTime, resources.GetString("buttonEditKPIWaitTime.ToolTip"));
			this.buttonEditKPIWaitTime.Click += new System.EventHandler(this.buttonEditKPIWaitTime_Click);
			// 
			// buttonEditKPIActiveTime
			// 
			resources.ApplyResources(this.buttonEditKPIActiveTime, "buttonEditKPIActiveTime");
			this.buttonEditKPIActiveTime.Name = "buttonEditKPIActiveTime";
			this.toolTip.SetToolTip(this.buttonEditKPIActiveTime, resources.GetString("buttonEditKPIActiveTime.ToolTip"));
			this.buttonEditKPIActiveTime.Click += new System.EventHandler(this.buttonEditKPIActiveTime_Click);
			// 
			// textBoxKPICost
			// 
			resources.ApplyResources(this.textBoxKPICost, "textBoxKPICost");
			this.textBoxKPICost.Name = "textBoxKPICost";
			this.toolTip.SetToolTip(this.textBoxKPICost, resources.GetString("textBoxKPICost.ToolTip"));
			this.textBoxKPICost.Enter += new System.EventHandler(this.textBoxKPICost_Enter);
			this.textBoxKPICost.Leave += new System.EventHandler(this.textBoxKPICost_Leave);
			// 
			// textBoxKPIWaitTime
			// 
			resources.ApplyResources(this.textBoxKPIWaitTime, "textBoxKPIWaitTime");
			this.textBoxKPIWaitTime.Name = "textBoxKPIWaitTime";
			this.toolTip.SetToolTip(this.textBoxKPIWaitTime, resources.GetString("textBoxKPIWaitTime.ToolTip"));
			this.textBoxKPIWaitTime.Leave += new System.EventHandler(this.textBoxKPIWaitTime_Leave);
			// 
			// textBoxKPIActiveTime
			// 
			resources.ApplyResources(this.textBoxKPIActiveTime, "textBoxKPIActiveTime");
			this.textBoxKPIActiveTime.Name = "textBoxKPIActiveTime";
			this.toolTip.SetToolTip(this.textBoxKPIActiveTime, resources.GetString("textBoxKPIActiveTime.ToolTip"));
			this.textBoxKPIActiveTime.Leave += new System.EventHandler(this.textBoxKPIActiveTime_Leave);
			// 
			// textBoxKPIDuration
			// 
			resources.ApplyResources(this.textBoxKPIDuration, "textBoxKPIDuration");
			this.textBoxKPIDuration.Name = "textBoxKPIDuration";
			this.textBoxKPIDuration.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxKPIDuration, resources.GetString("textBoxKPIDuration.ToolTip"));
			// 
			// buttonEditTimeCycle
			// 
			resources.ApplyResources(this.buttonEditTimeCycle, "buttonEditTimeCycle");
			this.buttonEditTimeCycle.Name = "buttonEditTimeCycle";
			this.toolTip.SetToolTip(this.buttonEditTimeCycle, resources.GetString("buttonEditTimeCycle.ToolTip"));
			this.buttonEditTimeCycle.Click += new System.EventHandler(this.buttonEditTimeCycle_Click);
			// 
			// textBoxTimeCycle
			// 
			resources.ApplyResources(this.textBoxTimeCycle, "textBoxTimeCycle");
			this.textBoxTimeCycle.Name = "textBoxTimeCycle";
			this.toolTip.SetToolTip(this.textBoxTimeCycle, resources.GetString("textBoxTimeCycle.ToolTip"));
			this.textBoxTimeCycle.Leave += new System.EventHandler(this.textBoxTimeCycle_Leave);
			// 
			// buttonEditTimeDate
			// 
			resources.ApplyResources(this.buttonEditTimeDate, "buttonEditTimeDate");
			this.buttonEditTimeDate.Name = "buttonEditTimeDate";
			this.toolTip.SetToolTip(this.buttonEditTimeDate, resources.GetString("buttonEditTimeDate.ToolTip"));
			this.buttonEditTimeDate.Click += new System.EventHandler(this.buttonEditTimeDate_Click);
			// 
			// textBoxTimeDate
			// 
			resources.ApplyResources(this.textBoxTimeDate, "textBoxTimeDate");
			this.textBoxTimeDate.Name = "textBoxTimeDate";
			this.toolTip.SetToolTip(this.textBoxTimeDate, resources.GetString("textBoxTimeDate.ToolTip"));
			this.textBoxTimeDate.Leave += new System.EventHandler(this.textBoxTimeDate_Leave);
			// 
			// tabControlMain
			// 
			resources.ApplyResources(this.tabControlMain, "tabControlMain");
			this.tabControlMain.Controls.Add(this.tabPageKPIs);
			this.tabControlMain.Controls.Add(this.tabPageProbability);
			this.tabControlMain.Controls.Add(this.tabPageBorderlineEvents);
			this.tabControlMain.Controls.Add(this.tabPageSequenceFlows);
			this.tabControlMain.Controls.Add(this.tabPageTimer);
			this.tabControlMain.Controls.Add(this.tabPageProperties);
			this.tabControlMain.Name = "tabControlMain";
			this.tabControlMain.SelectedIndex = 0;
			// 
			// tabPageKPIs
			// 
			this.tabPageKPIs.Controls.Add(this.buttonEditKPICost);
			this.tabPageKPIs.Controls.Add(this.buttonEditKPIWaitTime);
			this.tabPageKPIs.Controls.Add(this.buttonEditKPIActiveTime);
			this.tabPageKPIs.Controls.Add(this.textBoxKPICost);
			this.tabPageKPIs.Controls.Add(this.textBoxKPIWaitTime);
			this.tabPageKPIs.Controls.Add(this.textBoxKPIActiveTime);
			this.tabPageKPIs.Controls.Add(this.textBoxKPIDuration);
			this.tabPageKPIs.Controls.Add(this.labelKPICost);
			this.tabPageKPIs.Controls.Add(this.labelKPIWaitTime);
			this.tabPageKPIs.Controls.Add(this.labelKPIActiveTime);
			this.tabPageKPIs.Controls.Add(this.labelKPIDuration);
			resources.ApplyResources(this.tabPageKPIs, "tabPageKPIs");
			this.tabPageKPIs.Name = "tabPageKPIs";
			// 
			// labelKPICost
			// 
			resources.ApplyResources(this.labelKPICost, "labelKPICost");
			this.labelKPICost.Name = "labelKPICost";
			// 
			// labelKPIWaitTime
			// 
			resources.ApplyResources(this.labelKPIWaitTime, "labelKPIWaitTime");
			this.labelKPIWaitTime.Name = "labelKPIWaitTime";
			// 
			// labelKPIActiveTime
			// 
			resources.ApplyResources(this.labelKPIActiveTime, "labelKPIActiveTime");
			this.labelKPIActiveTime.Name = "labelKPIActiveTime";
			// 
			// labelKPIDuration
			// 
			resources.ApplyResources(this.labelKPIDuration, "labelKPIDuration");
			this.labelKPIDuration.Name = "labelKPIDuration";
			// 
			// tabPageProbability
			// 
			this.tabPageProbability.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageProbability.Controls.Add(this.probabilityControl);
			resources.ApplyResources(this.tabPageProbability, "tabPageProbability");
			this.tabPageProbability.Name = "tabPageProbability";
			// 
			// probabilityControl
			// 
			resources.ApplyResources(this.probabilityControl, "probabilityControl");
			this.probabilityControl.Name = "probabilityControl";
			this.probabilityControl.Probability = System.Double.MinValue;
			// 
			// tabPageBorderlineEvents
			// 
			this.tabPageBorderlineEvents.Controls.Add(this.probabilityEventsControl);
			this.tabPageBorderlineEvents.Controls.Add(this.listViewEvents);
			resources.ApplyResources(this.tabPageBorderlineEvents, "tabPageBorderlineEvents");
			this.tabPageBorderlineEvents.Name = "tabPageBorderlineEvents";
			// 
			// probabilityEventsControl
			// 
			resources.ApplyResources(this.probabilityEventsControl, "probabilityEventsControl");
			this.probabilityEventsControl.Name = "probabilityEventsControl";
			this.probabilityEventsControl.Probability = System.Double.MinValue;
			this.probabilityEventsControl.ProbabilityChanged += new System.EventHandler(this.probabilityEventsControl_ProbabilityChanged);
			// 
			// listViewEvents
			// 
			resources.ApplyResources(this.listViewEvents, "listViewEvents");
			this.listViewEvents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
			this.listViewEvents.FullRowSelect = true;
			this.listViewEvents.HideSelection = false;
			this.listViewEvents.MultiSelect = false;
			this.listViewEvents.Name = "listViewEvents";
			this.listViewEvents.UseCompatibleStateImageBehavior = false;
			this.listViewEvents.View = System.Windows.Forms.View.Details;
			this.listViewEvents.SelectedIndexChanged += new System.EventHandler(this.listViewEvents_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// tabPageSequenceFlows
			// 
			this.tabPageSequenceFlows.Controls.Add(this.labelInfo);
			this.tabPageSequenceFlows.Controls.Add(this.listViewSequenceFlows);
			this.tabPageSequenceFlows.Controls.Add(this.probabilitySequenceFlowControl);
			resources.ApplyResources(this.tabPageSequenceFlows, "tabPageSequenceFlows");
			this.tabPageSequenceFlows.Name = "tabPageSequenceFlows";
			// 
			// labelInfo
			// 
			this.labelInfo.ForeColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.labelInfo, "labelInfo");
			this.labelInfo.Name = "labelInfo";
			// 
			// listViewSequenceFlows
			// 
			resources.ApplyResources(this.listViewSequenceFlows, "listViewSequenceFlows");
			this.listViewSequenceFlows.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderNext,
            this.columnHeaderProbability,
            this.columnHeaderCalculatedProbability});
			this.listViewSequenceFlows.FullRowSelect = true;
			this.listViewSequenceFlows.HideSelection = false;
			this.listViewSequenceFlows.MultiSelect = false;
			this.listViewSequenceFlows.Name = "listViewSequenceFlows";
			this.listViewSequenceFlows.UseCompatibleStateImageBehavior = false;
			this.listViewSequenceFlows.View = System.Windows.Forms.View.Details;
			this.listViewSequenceFlows.SelectedIndexChanged += new System.EventHandler(this.listViewSequenceFlows_SelectedIndexChanged);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderNext
			// 
			resources.ApplyResources(this.columnHeaderNext, "columnHeaderNext");
			// 
			// columnHeaderProbability
			// 
			resources.ApplyResources(this.columnHeaderProbability, "columnHeaderProbability");
			// 
			// columnHeaderCalculatedProbability
			// 
			resources.ApplyResources(this.columnHeaderCalculatedProbability, "columnHeaderCalculatedProbability");
			// 
			// probabilitySequenceFlowControl
			// 
			resources.ApplyResources(this.probabilitySequenceFlowControl, "probabilitySequenceFlowControl");
			this.probabilitySequenceFlowControl.Name = "probabilitySequenceFlowControl";
			this.probabilitySequenceFlowControl.Probability = System.Double.MinValue;
			this.probabilitySequenceFlowControl.ProbabilityChanged += new System.EventHandler(this.probabilitySequenceFlowControl_ProbabilityChanged);
			// 
			// tabPageTimer
			// 
			this.tabPageTimer.Controls.Add(this.buttonEditTimeCycle);
			this.tabPageTimer.Controls.Add(this.textBoxTimeCycle);
			this.tabPageTimer.Controls.Add(this.buttonEditTimeDate);
			this.tabPageTimer.Controls.Add(this.textBoxTimeDate);
			this.tabPageTimer.Controls.Add(this.labelTimeCycle);
			this.tabPageTimer.Controls.Add(this.labelTimeDate);
			resources.ApplyResources(this.tabPageTimer, "tabPageTimer");
			this.tabPageTimer.Name = "tabPageTimer";
			// 
			// labelTimeCycle
			// 
			resources.ApplyResources(this.labelTimeCycle, "labelTimeCycle");
			this.labelTimeCycle.Name = "labelTimeCycle";
			// 
			// labelTimeDate
			// 
			resources.ApplyResources(this.labelTimeDate, "labelTimeDate");
			this.labelTimeDate.Name = "labelTimeDate";
			// 
			// tabPageProperties
			// 
			this.tabPageProperties.Controls.Add(this.propertiesControl);
			resources.ApplyResources(this.tabPageProperties, "tabPageProperties");
			this.tabPageProperties.Name = "tabPageProperties";
			this.tabPageProperties.UseVisualStyleBackColor = true;
			// 
			// propertiesControl
			// 
			resources.ApplyResources(this.propertiesControl, "propertiesControl");
			this.propertiesControl.Element = null;
			this.propertiesControl.Name = "propertiesControl";
			this.propertiesControl.Properties = ((System.Collections.ArrayList)(resources.GetObject("propertiesControl.Properties")));
			// 
			// SimulationElementForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.tabControlMain);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimulationElementForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SimulationElementForm_Closing);
			this.panelButtons.ResumeLayout(false);
			this.tabControlMain.ResumeLayout(false);
			this.tabPageKPIs.ResumeLayout(false);
			this.tabPageKPIs.PerformLayout();
			this.tabPageProbability.ResumeLayout(false);
			this.tabPageBorderlineEvents.ResumeLayout(false);
			this.tabPageSequenceFlows.ResumeLayout(false);
			this.tabPageTimer.ResumeLayout(false);
			this.tabPageTimer.PerformLayout();
			this.tabPageProperties.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

        #region update values

        /// <summary>
        /// Refreshes each control from the working values and recomputes derived figures; every
        /// edit handler calls it after changing a value, so it checks which tabs survived before
        /// touching their lists.
        /// </summary>
        private void UpdateValues()
        {
            if (sdaKPICost != null)
            {
                this.textBoxKPICost.Text = sdaKPICost.ToString();
            }

            if (sdaKPIDuration != null)
            {
                // Duration is recomputed as the sum of its two children, e.g. active 2 plus wait 3
                // gives 5; both children must exist whenever the duration clone does.
                sdaKPIDuration.Value = (Convert.ToDouble(sdaKPIActiveTime.Value) + Convert.ToDouble(sdaKPIWaitTime.Value));
                this.textBoxKPIDuration.Text = sdaKPIDuration.ToString();

                this.textBoxKPIActiveTime.Text = sdaKPIActiveTime.ToString();
                this.textBoxKPIWaitTime.Text = sdaKPIWaitTime.ToString();
            }

            if (tabControlMain.TabPages.Contains(tabPageProbability))
            {
                if (sdaProbability != null && sdaProbability.Value is double)
                {
                    probabilitySequenceFlowControl.Probability = Convert.ToDouble(sdaProbability.Value);
                }
                else
                {
                    probabilitySequenceFlowControl.Probability = Double.MinValue;
                }
            }

            // Timer strings are copied even when the timer tab was removed; they are then empty.
            this.textBoxTimeDate.Text = this.timeDate;
            this.textBoxTimeCycle.Text = this.timeCycle;

            if (tabControlMain.TabPages.Contains(tabPageSequenceFlows))
            {
                // Refreshes the entered column and totals the entered values; rows holding
                // Double.MinValue are defaults and are counted rather than summed, e.g. rows 30,
                // 20 and one default give sum 50 and one default.
                if (listViewSequenceFlows.Items.Count > 0)
                {
                    double sumOfProbabilities = 0;
                    int numberOfDefaults = 0;
                    
                    foreach (ProbabilitySequenceFlowListViewItem lvi in listViewSequenceFlows.Items)
                    {
                        lvi.SubItems[2].Text = lvi.BPMNSequenceFlow.GetSimulationProbabilityString(lvi.Probability);

                        if (lvi.Probability != Double.MinValue)
                        {
                            sumOfProbabilities += lvi.Probability;
                        }
                        else
                        {
                            numberOfDefaults++;
                        }
                    }

                    UpdateSequenceFlowProbabilities(sumOfProbabilities, numberOfDefaults);
                }
            }

            if (tabControlMain.TabPages.Contains(tabPageBorderlineEvents))
            {
                if (listViewEvents.Items.Count > 0)
                {
                    // Only the entered column is refreshed here; UpdateEventProbabilities then
                    // fills the calculated one.
                    foreach (ProbabilityIntermediateEventListViewItem lvi in listViewEvents.Items)
                    {
                        lvi.SubItems[2].Text = lvi.BpmnIntermediateEvent.GetSimulationProbabilityString(lvi.Probability);
                    }

                    UpdateEventProbabilities();
                }
            }
        }

        /// <summary>
        /// Fills the calculated column of the flow list. For an XOR data gateway the shares are
        /// scaled to 100 and default rows split what is left. OR gateways and activities show
        /// entered values unchanged and 50 for defaults. Other gateway types leave the column as it
        /// was.
        /// </summary>
        private void UpdateSequenceFlowProbabilities(double sumOfProbabilities, int numberOfDefaults)
        {
            bool isXORGateway = false;
            bool isORGateway = false;
            
            if (bpmnElement is BPMNGateway && ((BPMNGateway)bpmnElement).IsXORDataGateway())
            {
                isXORGateway = true;
            }
            // Activities are handled like OR gateways.
            if ((bpmnElement is BPMNGateway && ((BPMNGateway) bpmnElement).IsORGateway()) || bpmnElement is BPMNActivity)
            {
                isORGateway = true;
            }
            
            // Remainder shared by the default rows, never below 0: with sum 50 and one default
            // that default gets 50; with sum 120 the remainder is 0.
            double defaultProbability = 100 - sumOfProbabilities;
            defaultProbability = defaultProbability < 0 ? 0 : defaultProbability;
            if (defaultProbability > 0)
            {
                defaultProbability /= numberOfDefaults;
            }

            foreach (ProbabilitySequenceFlowListViewItem lvi in listViewSequenceFlows.Items)
            {
                double prob;

                // Cases in order: entered values stand as they are when defaults exist and the sum
                // is at most 100; without defaults they are scaled to 100, e.g. 30 and 20 become
                // 60 and 40; above 100 they are also scaled, e.g. 80 and 40 become 66.67 and
                // 33.33; with no defaults and a sum of 0 each row gets 100 divided by the row
                // count, e.g. 50 for two rows; a row at 0 gets 0; default rows keep
                // defaultProbability.
                if (isXORGateway)
                {
                    prob = defaultProbability;
                    if (lvi.Probability > 0 && sumOfProbabilities <= 100 && numberOfDefaults > 0)
                    {
                        prob = lvi.Probability;
                    }
                    else if (lvi.Probability > 0 && sumOfProbabilities <= 100 && numberOfDefaults == 0)
                    {
                        prob = lvi.Probability / sumOfProbabilities * 100;
                    }
                    else if (lvi.Probability > 0 && sumOfProbabilities > 100)
                    {
                        prob = lvi.Probability / sumOfProbabilities * 100;
                    }
                    else if (numberOfDefaults == 0 && sumOfProbabilities == 0)
                    {
                        prob = 100.0 / listViewSequenceFlows.Items.Count;
                    }
                    else if (lvi.Probability == 0)
                    {
                        prob = 0;
                    }                
                    lvi.SubItems[3].Text = lvi.BPMNSequenceFlow.GetSimulationProbabilityString(prob);
                }
                else if (isORGateway) 
                {
                    // Default rows show 50, other rows copy the entered column.
                    if (lvi.Probability == Double.MinValue)
                    {
                        lvi.SubItems[3].Text = lvi.BpmnElement.GetSimulationProbabilityString(50);
                    }
                    else
                    {
                        lvi.SubItems[3].Text = lvi.SubItems[2].Text;
                    }
                }
            }

            // Warnings apply only to XOR gateways: below 100 only when no default row can take the
            // rest, above 100 whenever the entered sum exceeds it.
            labelInfo.Visible = false;
            if (isXORGateway && numberOfDefaults == 0 && sumOfProbabilities < 100)
            {
                labelInfo.Visible = true;
                labelInfo.Text = "     " + GetFormResourceString(WARNING_PROBABILITY_BELOW100_TEXT);
            }
            else if(isXORGateway && sumOfProbabilities > 100) 
            {
                labelInfo.Visible = true;
                labelInfo.Text = "     " + GetFormResourceString(WARNING_PROBABILITY_ABOVE100_TEXT);
            }
        }

        /// <summary>
        /// Border event rows without a value show 1 as their calculated probability; other rows
        /// copy the entered column.
        /// </summary>
        private void UpdateEventProbabilities()
        {
            foreach (ProbabilityIntermediateEventListViewItem lvi in listViewEvents.Items)
            {
                if (lvi.Probability == Double.MinValue)
                {
                    lvi.SubItems[3].Text = lvi.BpmnIntermediateEvent.GetSimulationProbabilityString(1);
                }
                else
                {
                    lvi.SubItems[3].Text = lvi.SubItems[2].Text;
                }
            }
        }
        #endregion update values

        #region event callbacks
        /// <summary>
        /// Writes the working values back to the model. The focused field may not yet have raised
        /// Leave, e.g. when Enter triggers the accept button, so its handler runs first to store
        /// the last typed text.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (textBoxTimeCycle.Focused)
            {
                textBoxTimeCycle_Leave(null, null);
            }
            else if (textBoxTimeDate.Focused)
            {
                textBoxTimeDate_Leave(null, null);
            }
            else if (textBoxKPIActiveTime.Focused)
            {
                textBoxKPIActiveTime_Leave(null, null);
            }
            else if (textBoxKPIWaitTime.Focused)
            {
                textBoxKPIWaitTime_Leave(null, null);
            }
            else if (textBoxKPICost.Focused)
            {
                textBoxKPICost_Leave(null, null);
            }
            else if (probabilitySequenceFlowControl.Focused)
            {
                probabilitySequenceFlowControl_ProbabilityChanged(null, null);
            }
            else if (probabilityEventsControl.Focused)
            {
                probabilityEventsControl_ProbabilityChanged(null, null);
            }

            // Duration is written by rebuilding the model attribute's children from clones of the
            // edited ones and copying the format, then asking the active-time child to recalculate
            // the total.
            if (sdaKPIDuration != null && sdaKPIActiveTime != null && sdaKPIWaitTime != null)
            {
                SystemDefinedAttribute sdaRef = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
                sdaRef.ClearChilds();
                
                sdaRef.AddChild(sdaKPIActiveTime.Clone());
                sdaRef.AddChild(sdaKPIWaitTime.Clone());

                sdaRef.Format = sdaKPIDuration.Format.Clone();

                sdaRef.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationActiveTime).RecalculateKPIDuration();
            }

            if (sdaKPICost != null)
            {
                // Cost is written by copying format and value onto the model's own attribute
                // rather than replacing it.
                SystemDefinedAttribute sdaRef = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPICost);
                sdaRef.Format = sdaKPICost.Format.Clone();
                sdaRef.Value = sdaKPICost.Value;
            }

            // Own probability applies to sequence flows and non-timer intermediate events, the
            // types whose probability tab was kept. Double.MinValue removes the attribute; any
            // other value creates the attribute when missing and stores the number.
            if (bpmnElement is BPMNSequenceFlow || (bpmnElement is BPMNIntermediateEvent && !((BPMNIntermediateEvent)bpmnElement).IsEventTypeTimer))
            {
                SystemDefinedAttribute sda = bpmnElement.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Simulation_Probability);
                
                if (probabilityControl.Probability == Double.MinValue)
                {
                    bpmnElement.RemoveSystemDefinedAttribute(sda);
                }
                else
                {
                    if (sda == null)
                    {
                        sda = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Simulation_Probability, bpmnElement);
                    }
                    sda.Value = probabilityControl.Probability;
                }
            }

            // Timer strings are written back as typed or as returned by the picker dialogs.
            if (bpmnElement is BPMNIntermediateEvent && ((BPMNIntermediateEvent) bpmnElement).IsEventTypeTimer)
            {
                BPMNAttribute bpmnAttribute = ((BPMNSupportingType) ((BPMNEvent) bpmnElement).GetEventDetail()).GetAttributeByName("TimeDate");
                
                bpmnAttribute.SetStringAttributeValue(timeDate);
                BPMNAttribute bpmnAttribute2 = ((BPMNSupportingType) ((BPMNEvent) bpmnElement).GetEventDetail()).GetAttributeByName("TimeCycle");
                
                bpmnAttribute2.SetStringAttributeValue(timeCycle);
            }

            // Each row's working probability, including Double.MinValue for defaults, is handed to
            // its element; a list is empty when its tab was removed, so nothing is written for it.
            foreach (ProbabilityListViewItem lvi in listViewSequenceFlows.Items)
            {
                lvi.BpmnElement.SetSimulationProbability(lvi.Probability);
            }
            foreach (ProbabilityListViewItem lvi in listViewEvents.Items)
            {
                lvi.BpmnElement.SetSimulationProbability(lvi.Probability);
            }
            
            if(tabControlMain.Contains(tabPageProperties))
            {
                BPMNAttribute propertiesAttribute = null;
                if(bpmnElement is BPMNPool)
                {
                    propertiesAttribute = ((BPMNPool)bpmnElement).GetProcess().GetAttributeByName("Properties");
                }
                else if (bpmnElement is BPMNActivity)
                {
                    propertiesAttribute = bpmnElement.GetAttributeByName("Properties");
                }

                if(propertiesAttribute != null)
                {
                    // Replaces the stored property list with the control's list: existing values
                    // are cleared first, then each property is added in order.
                    propertiesAttribute.ClearAttributeValues(true);
                    foreach(BPMNProperty property in propertiesControl.Properties)
                    {
                        propertiesAttribute.AddAttributeValue(property);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the help topic for the selected tab; the properties tab has none.
        /// </summary>
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            if (tabControlMain.SelectedTab == tabPageKPIs)
            {
                VisioDocumentHelper.ShowHelpTopic(26901);
            }
            else if (tabControlMain.SelectedTab == tabPageProbability)
            {
                VisioDocumentHelper.ShowHelpTopic(26902);
            }
            else if (tabControlMain.SelectedTab == tabPageBorderlineEvents)
            {
                VisioDocumentHelper.ShowHelpTopic(26903);
            }
            else if (tabControlMain.SelectedTab == tabPageSequenceFlows)
            {
                VisioDocumentHelper.ShowHelpTopic(26904);
            }
            else if (tabControlMain.SelectedTab == tabPageTimer)
            {
                VisioDocumentHelper.ShowHelpTopic(26905);
            }
        }

        /// <summary>
        /// The edit dialog's result replaces the working attribute only on OK; the refresh then
        /// recomputes duration.
        /// </summary>
        private void buttonEditKPIActiveTime_Click(object sender, EventArgs e)
        {
            SystemDefinedAttribute sda = ShowEditTextForm(sdaKPIActiveTime);
            if (sda != null)
            {
                sdaKPIActiveTime = sda;
            }

            UpdateValues();
        }

        /// <summary>
        /// Parses the typed duration; a result of -1 is stored as 0, and UpdateValues then rewrites
        /// the box in the attribute's own format and updates the total.
        /// </summary>
        private void textBoxKPIActiveTime_Leave(object sender, EventArgs e)
        {
            double newDouble = AttributeFormat.ConvertDurationToDouble(textBoxKPIActiveTime.Text);
            if (newDouble == -1)
            {
                newDouble = 0;
            }
            sdaKPIActiveTime.Value = newDouble;
            UpdateValues();
        }

        /// <summary>
        /// Same flow as the active time button, for wait time.
        /// </summary>
        private void buttonEditKPIWaitTime_Click(object sender, EventArgs e)
        {
            SystemDefinedAttribute sda = ShowEditTextForm(sdaKPIWaitTime);
            if (sda != null)
            {
                sdaKPIWaitTime = sda;
            }

            UpdateValues();
        }

        /// <summary>
        /// Same parsing rule as active time: -1 becomes 0 before the total is recomputed.
        /// </summary>
        private void textBoxKPIWaitTime_Leave(object sender, EventArgs e)
        {
            double newDouble = AttributeFormat.ConvertDurationToDouble(textBoxKPIWaitTime.Text);
            if (newDouble == -1)
            {
                newDouble = 0;
            }
            sdaKPIWaitTime.Value = newDouble;
            UpdateValues();
        }

        /// <summary>
        /// The edited cost replaces the working copy only when the dialog returns OK.
        /// </summary>
        private void buttonEditKPICost_Click(object sender, EventArgs e)
        {
            SystemDefinedAttribute sda = ShowEditTextForm(sdaKPICost);

            if (sda != null)
            {
                sdaKPICost = sda;
            }

            UpdateValues();
        }

        private void textBoxKPICost_Enter(object sender, EventArgs e)
        {
            textBoxKPICost.Text = Convert.ToDouble(sdaKPICost.Value) + "";
        }

        /// <summary>
        /// Text that cannot be converted stores 0; the refresh then shows the formatted cost again.
        /// </summary>
        private void textBoxKPICost_Leave(object sender, EventArgs e)
        {
            try
            {
                sdaKPICost.Value = (Convert.ToDouble(textBoxKPICost.Text));
            }
            catch
            {
                sdaKPICost.Value = 0.0;
            }
            UpdateValues();
        }

        /// <summary>
        /// Opens EditTextForm on the attribute and its holder; returns the edited attribute on OK
        /// and null otherwise, so callers keep their working copy on cancel. The using block
        /// disposes the dialog in both cases.
        /// </summary>
        private SystemDefinedAttribute ShowEditTextForm(SystemDefinedAttribute sda)
		{
            using (EditTextForm editTextForm = new EditTextForm(visioDocument))
            {
                editTextForm.SetData(sda.AttributeHolder, sda);     
                if (editTextForm.ShowDialog() == DialogResult.OK)
                {
                    return editTextForm.SDA;
                }
            }
            return null;
		}

        /// <summary>
        /// Opens the date and time picker prefilled with the working date; the value changes only
        /// on OK.
        /// </summary>
        private void buttonEditTimeDate_Click(object sender, EventArgs e)
        {
            DateTimeForm dateTimeForm = new DateTimeForm();
            dateTimeForm.StartPosition = FormStartPosition.CenterParent;
            dateTimeForm.SetDateAndOrTime(this.timeDate);
            if (dateTimeForm.ShowDialog(this) == DialogResult.OK)
            {
                timeDate = dateTimeForm.GetDateAndOrTime();
            }

            UpdateValues();
        }

        /// <summary>
        /// Opens the duration dialog on the working cycle; the value changes only on OK.
        /// </summary>
        private void buttonEditTimeCycle_Click(object sender, EventArgs e)
        {
            DurationForm durationForm = new DurationForm(timeCycle);
            durationForm.StartPosition = FormStartPosition.CenterParent;
            if (durationForm.ShowDialog(this) == DialogResult.OK)
            {
                timeCycle = durationForm.Duration;
            }

            UpdateValues();
        }

        /// <summary>
        /// Stores the typed text as it is, without parsing.
        /// </summary>
        private void textBoxTimeDate_Leave(object sender, EventArgs e)
        {
            timeDate = textBoxTimeDate.Text;
        }

        private void textBoxTimeCycle_Leave(object sender, EventArgs e)
        {
            timeCycle = textBoxTimeCycle.Text;
        }

        /// <summary>
        /// Shows the editor only for a single selected row and loads its value; it is enabled only
        /// for flows with an expression condition, since the others are defaults. The row's element
        /// is selected in Visio, or the dialog's own element when nothing is selected.
        /// </summary>
        private void listViewSequenceFlows_SelectedIndexChanged(object sender, EventArgs e)
        {
            probabilitySequenceFlowControl.Visible = listViewSequenceFlows.SelectedItems.Count == 1;
            if (listViewSequenceFlows.SelectedItems.Count == 1)
            {
                ProbabilityListViewItem lvi = (ProbabilityListViewItem) listViewSequenceFlows.SelectedItems[0];
                probabilitySequenceFlowControl.Probability = lvi.Probability;
                probabilitySequenceFlowControl.Enabled = true;
                if (lvi is ProbabilitySequenceFlowListViewItem)
                {
                    probabilitySequenceFlowControl.Enabled = ((ProbabilitySequenceFlowListViewItem) lvi).BPMNSequenceFlow.IsConditionTypeExpression();
                }
                
                this.SelectElement(lvi.BpmnElement);
            }
            else
            {
                this.SelectElement(bpmnElement);
            }
        }

        /// <summary>
        /// Stores the edited value in the selected row and recalculates both columns, which can
        /// change the calculated share of every other row.
        /// </summary>
        private void probabilitySequenceFlowControl_ProbabilityChanged(object sender, EventArgs e)
        {
            if (listViewSequenceFlows.SelectedItems.Count == 1)
            {
                ProbabilityListViewItem lvi = (ProbabilityListViewItem) listViewSequenceFlows.SelectedItems[0];
                lvi.Probability = probabilitySequenceFlowControl.Probability;
                
                UpdateValues();
            }
        }

        /// <summary>
        /// Same as the flow list, except the editor is always enabled for a single selected event
        /// row.
        /// </summary>
        private void listViewEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            probabilityEventsControl.Visible = listViewEvents.SelectedItems.Count == 1;
            if (listViewEvents.SelectedItems.Count == 1)
            {
                ProbabilityListViewItem lvi = (ProbabilityListViewItem) listViewEvents.SelectedItems[0];
                probabilityEventsControl.Probability = lvi.Probability;
                probabilityEventsControl.Enabled = true;
                
                this.SelectElement(lvi.BpmnElement);
            }
            else
            {
                this.SelectElement(bpmnElement);
            }
        }

        /// <summary>
        /// Stores the edited value in the selected event row and refreshes both columns.
        /// </summary>
        private void probabilityEventsControl_ProbabilityChanged(object sender, EventArgs e)
        {
            if (listViewEvents.SelectedItems.Count == 1)
            {
                ProbabilityListViewItem lvi = (ProbabilityListViewItem) listViewEvents.SelectedItems[0];
                lvi.Probability = probabilityEventsControl.Probability;
                
                UpdateValues();
            }
        }
        #endregion event callbacks

        /// <summary>
        /// List row bound to one element, holding the working probability that the probability
        /// editors change and buttonOK_Click writes back; its text is the element's display text.
        /// </summary>
        private class ProbabilityListViewItem : ListViewItem
        {
            protected BPMNElement bpmnElement;
            protected double probability;

            public ProbabilityListViewItem(BPMNElement bpmnElement, int imageIndex)
                : base()
            {
                this.bpmnElement = bpmnElement;
                this.probability = bpmnElement.GetSimulationProbability();
                this.ImageIndex = imageIndex;

                this.Text = bpmnElement.DisplayText;
            }

            public BPMNElement BpmnElement
            {
                get { return bpmnElement; }
            }

            public double Probability
            {
                get { return probability; }
                set { probability = value; }
            }
        }

        /// <summary>
        /// Row for a sequence flow; flows without an expression condition are defaults and hold
        /// Double.MinValue whatever the model stores.
        /// </summary>
        private class ProbabilitySequenceFlowListViewItem : ProbabilityListViewItem
        {
            public ProbabilitySequenceFlowListViewItem(BPMNSequenceFlow bpmnSequenceFlow, int imageIndex)
                : base(bpmnSequenceFlow, imageIndex)
            {
                if (bpmnSequenceFlow.IsConditionTypeExpression())
                {
                    this.probability = bpmnSequenceFlow.GetSimulationProbability();                    
                }
                else
                {
                    this.probability = Double.MinValue;
                }
            }

            public BPMNSequenceFlow BPMNSequenceFlow
            {
                get { return (BPMNSequenceFlow) bpmnElement; }
            }
        }

        /// <summary>
        /// Row for a border intermediate event; keeps the probability read by the base class.
        /// </summary>
        private class ProbabilityIntermediateEventListViewItem : ProbabilityListViewItem
        {
            public ProbabilityIntermediateEventListViewItem(BPMNIntermediateEvent bpmnIntermediateEvent, int imageIndex)
                : base(bpmnIntermediateEvent, imageIndex)
            {
            }

            public BPMNIntermediateEvent BpmnIntermediateEvent
            {
                get { return (BPMNIntermediateEvent) bpmnElement; }
            }
        }
        
        #region internal element selection
        
        /// <summary>
        /// Selects the element's first shape in Visio when it differs from the last element
        /// selected; an element without shapes only updates the tracked selection. The cursor is
        /// then reset to the default.
        /// </summary>
        private void SelectElement(BPMNElement element)
        {
            if (element != selectedElement)
            {
                if (element.Shapes.Count > 0)
                {
                    visioDocument.VisioDocumentHelper.SelectShape((Visio.Shape)element.Shapes[0], false);
                }
                selectedElement = element;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Closing returns the Visio selection to the edited element, replacing any row selection
        /// made while the dialog was open.
        /// </summary>
        private void SimulationElementForm_Closing(object sender, CancelEventArgs e)
        {
            this.SelectElement(bpmnElement);
        }
        #endregion internal element selection
    }
}
