/*
 * A tool window that drives a simulation trace over a Visio document. Start, pause, stop and close
 * raise parameterless events for the owner to handle, and a collapsible log area shows messages
 * from a LogProvider. When a manual choice is needed, a Manual*Decision call fills two lists:
 * outgoing sequence flows and boundary intermediate events. Start, double-click or Enter then
 * raises ControllerDecision, and the owner reads SelectedIndex or SelectedIndices. Selection
 * handlers keep the two lists mutually exclusive, guard against their own selection changes, and
 * mirror the choice onto the original Visio shapes; UdpateControls sets enablement from the
 * simulation state.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.ImageLists;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class ControllerForm : System.Windows.Forms.Form, ILocalizableForm
	{
		/// <summary>
		/// Resource keys for the detail button caption, read through GetFormResourceString, so a
		/// missing resource manager gives an empty caption.
		/// </summary>
		private const string SHOW_DETAIL = "showdetail.text";
		private const string HIDE_DETAIL = "hidedetail.text";

        /// <summary>
        /// None means no decision is pending, which makes the Start button raise ControllerStart
        /// instead of ControllerDecision.
        /// </summary>
        private enum DecisionMode
        {
            And,
            Or,
            Xor,
            None,
        }
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListButtons;
		private DecisionMode decisionMode = DecisionMode.None;
        /// <summary>
        /// Owned by this form; its image indices are stored on decision items, and it is disposed
        /// in Dispose only inside the branch where components is not null.
        /// </summary>
        private BPMNElementImageList elementImageList = new BPMNElementImageList();
		private System.Windows.Forms.Button buttonTraceStop;
		private System.Windows.Forms.Button buttonTraceStart;
		private System.Windows.Forms.Button buttonTracePause;
		private System.Windows.Forms.Button buttonDetail;
		private LogControl logControl;
		/// <summary>
		/// Used by SelectShapes to switch the active page and to select shapes in the Visio window.
		/// </summary>
		private VisibleVisioDocument visibleVisioDocument;
		private FormResourceManager formResourceManager;
        /// <summary>
        /// Set only while a decision is pending; SelectShapes does nothing while it is null.
        /// </summary>
        private SimulationProcess simulationProcess;
		/// <summary>
		/// Whether the log area is shown; it starts false, so the constructor collapses the form.
		/// </summary>
		private bool detail;
        private ListView listViewNormalDecision;
        /// <summary>
        /// Remembered log height, subtracted from the form height on collapse and added back on
        /// expand, so a log resized by the user keeps its size.
        /// </summary>
        private int logControlHeight;
        private ListView listViewErrorDecision;
        private Panel panelDecision;
        private ColumnHeader columnHeaderNormalFlow;
        private ColumnHeader columnHeaderErrorFlow;
        /// <summary>
        /// Each event is backed by an explicit delegate field so the click handlers can null-check
        /// and invoke it without arguments.
        /// </summary>
        private ControllerEventHandler controllerStart;
		public event ControllerEventHandler ControllerStart
		{
			add { controllerStart += value; }
			remove { controllerStart -= value; }
		}
        private ControllerEventHandler controllerPause;
		public event ControllerEventHandler ControllerPause
		{
			add { controllerPause += value; }
			remove { controllerPause -= value; }
		}
        private ControllerEventHandler controllerStop;
		public event ControllerEventHandler ControllerStop
		{
			add { controllerStop += value; }
			remove { controllerStop -= value; }
		}
        private ControllerEventHandler controllerClose;
		public event ControllerEventHandler ControllerClose
		{
			add { controllerClose += value; }
			remove { controllerClose -= value; }
		}
		private ControllerEventHandler controllerDecision;
		public event ControllerEventHandler ControllerDecision
		{
			add { controllerDecision += value; }
			remove { controllerDecision -= value; }
		}
		/// <summary>
		/// Reentrancy guard: while true, the selection handlers ignore the SelectedIndexChanged
		/// events they trigger themselves.
		/// </summary>
		private bool internalDecisionUpdate;

		/// <summary>
		/// Order matters: controls exist only after InitializeComponent, ShowDetail reads its
		/// caption through formResourceManager, and logControlHeight must be captured before
		/// ShowDetail(false) shrinks the form by it.
		/// </summary>
		public ControllerForm(LogProvider logProvider, VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			//
			// Localize Resources
			//
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			// Both lists share the element image list, so the indices passed to
			// DecisionNormalItem.Make and DecisionErrorItem.Make refer to its images.
			listViewNormalDecision.SmallImageList = elementImageList.ImageList;
			listViewErrorDecision.SmallImageList = elementImageList.ImageList;
			//
			// Connect LogControl to LogProvider
			//
			logControl.Connect(logProvider);
			logControlHeight = logControl.Height;
			ShowDetail(detail);
            UpdateColumnSize();
		}

        /// <summary>
        /// And decision: SelectedIndices will report every normal flow, whatever the user selects.
        /// </summary>
        public void ManualAndDecision(ArrayList sequenceFlows, ArrayList borderIntermediateEvents, SimulationProcess simulationProcess)
        {
            InitDecision(sequenceFlows, borderIntermediateEvents, simulationProcess, DecisionMode.And);
        }

        /// <summary>
        /// Xor decision: no boundary events are listed and the flow list is single-select.
        /// </summary>
        public void ManualXorDecision(ArrayList sequenceFlows, SimulationProcess simulationProcess)
        {
            InitDecision(sequenceFlows, null, simulationProcess, DecisionMode.Xor);
        }

        /// <summary>
        /// Or decision: the user may select several flows or a single boundary event.
        /// </summary>
        public void ManualOrDecision(ArrayList sequenceFlows, ArrayList borderIntermediateEvents, SimulationProcess simulationProcess)
        {
            InitDecision(sequenceFlows, borderIntermediateEvents, simulationProcess, DecisionMode.Or);
        }

        /// <summary>
        /// Clears any previous decision first, which also resets the guard, then stores the process
        /// before items are added so selection handlers can map items to shapes. Multi-select is
        /// enabled only for And and Or; the error list is always single-select.
        /// </summary>
        private void InitDecision(ArrayList sequenceFlows, ArrayList borderIntermediateEvents, SimulationProcess simulationProcess, DecisionMode decisionMode)
        {
            ClearDecision();
            this.simulationProcess = simulationProcess;
            this.decisionMode = decisionMode;
            listViewNormalDecision.MultiSelect = (decisionMode == DecisionMode.And || decisionMode == DecisionMode.Or);
            foreach (BPMNSequenceFlow sequenceFlow in sequenceFlows)
            {
                listViewNormalDecision.Items.Add(DecisionNormalItem.Make(sequenceFlow, elementImageList.SequenceFlow));
            }
            if (borderIntermediateEvents != null)
            {
                foreach (BPMNIntermediateEvent borderIntermediateEvent in borderIntermediateEvents)
                {
                    listViewErrorDecision.Items.Add(DecisionErrorItem.Make(borderIntermediateEvent, elementImageList.IntermediateEvent));
                }
            }
            // Preselecting the first flow fires the selection handler. In And mode with three
            // flows, one selected item makes the handler select all three and highlight their
            // shapes.
            if (listViewNormalDecision.Items.Count > 0)
            {
                listViewNormalDecision.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// List items that carry their model element so SelectShapes can find its original shapes
        /// in the simulation process.
        /// </summary>
        private abstract class DecisionItem : ListViewItem
        {
            public abstract BPMNElement Element { get; }
        }

        private class DecisionNormalItem : DecisionItem
        {
            BPMNSequenceFlow sequenceFlow;

            private DecisionNormalItem() {}

            /// <summary>
            /// Factory; Init sets Text from ToString once, so the caption is fixed when the item is
            /// created.
            /// </summary>
            public static DecisionNormalItem Make(BPMNSequenceFlow sequenceFlow, int imageIndex)
            {
                DecisionNormalItem item = new DecisionNormalItem();
                item.Init(sequenceFlow, imageIndex);
                return item;
            }

            private void Init(BPMNSequenceFlow sequenceFlow, int imageIndex)
            {
                this.sequenceFlow = sequenceFlow;
                Text = ToString();
                ImageIndex = imageIndex;
            }

            public override BPMNElement Element
            {
                get { return sequenceFlow; }
            }
    
            /// <summary>
            /// Caption is the flow's display text, plus its target's text when the target exists
            /// and is named, giving "&lt;flow&gt; (-&gt; &lt;target&gt;)".
            /// </summary>
            public override string ToString()
            {
                string result = sequenceFlow.DisplayText;
                if (sequenceFlow.GetTarget() != null && !sequenceFlow.GetTarget().IsUnnamed())
                {
                    result += " (-> " + sequenceFlow.GetTarget().DisplayText + ")";
                }
                return result;
            }
        }

        private class DecisionErrorItem : DecisionItem
        {
            BPMNIntermediateEvent intermediateEvent;

            private DecisionErrorItem() { }

            public static DecisionErrorItem Make(BPMNIntermediateEvent intermediateEvent, int imageIndex)
            {
                DecisionErrorItem item = new DecisionErrorItem();
                item.Init(intermediateEvent, imageIndex);
                return item;
            }

            private void Init(BPMNIntermediateEvent intermediateEvent, int imageIndex)
            {
                this.intermediateEvent = intermediateEvent;
                Text = ToString();
                ImageIndex = imageIndex;
            }

            public override BPMNElement Element
            {
                get { return intermediateEvent; }
            }

            public override string ToString()
            {
                string result = intermediateEvent.DisplayText;
                // Appends the localized name of the event's Trigger attribute, giving "<event>
                // (<trigger>)".
                result += " (" + intermediateEvent.GetAttributeByName("Trigger").LocalizedName + ")";
                return result;
            }
        }

		/// <summary>
		/// Returns the form to its idle state: Start raises ControllerStart again, and the guard is
		/// reset in case a handler was interrupted.
		/// </summary>
		public void ClearDecision()
		{
			decisionMode = DecisionMode.None; 
			simulationProcess = null;
			listViewNormalDecision.Items.Clear();
			listViewErrorDecision.Items.Clear();
			internalDecisionUpdate = false;
		}
		
		public string ResourceManagerBaseName
		{
			get{return "PelvoLin.ProcessModeler.Addin.Simulation.Resources.ControllerForm";}
		}

		public IContainer Components
		{
			get{return components;}
		}

		/// <summary>
		/// Returns an empty string when localization produced no resource manager.
		/// </summary>
		private string GetFormResourceString(string key)
		{
			if (formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrEmpty(key);
			}
			return "";
		}

        /// <summary>
        /// First selected flow index, or int.MinValue when no flow is selected; the error list is
        /// not consulted.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                if (listViewNormalDecision.SelectedIndices.Count > 0)
                {
                    return listViewNormalDecision.SelectedIndices[0];
                }
                else
                {
                    return int.MinValue;
                }
            }
        }

        /// <summary>
        /// Uses one index space: flows take 0..n-1, and boundary events follow at offset n. With 3
        /// flows and the second event selected, the result is [4]. An error selection wins; And
        /// mode returns every flow index; otherwise the selected flows, possibly none.
        /// </summary>
        public ArrayList SelectedIndices
        {
            get
            {
                ArrayList result = new ArrayList();
                if (listViewErrorDecision.SelectedIndices.Count > 0)
                {
                    result.Add(listViewNormalDecision.Items.Count + listViewErrorDecision.SelectedIndices[0]);
                }
                else if (decisionMode == DecisionMode.And)
                {
                    for (int i = 0; i < listViewNormalDecision.Items.Count; ++i)
                    {
                        result.Add(i);
                    }
                }
                else
                {
                    result.AddRange(listViewNormalDecision.SelectedIndices);
                }
                return result;
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// elementImageList is released only on the managed path and only when components was
			// created.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
					elementImageList.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControllerForm));
			this.listViewNormalDecision = new System.Windows.Forms.ListView();
			this.columnHeaderNormalFlow = new System.Windows.Forms.ColumnHeader();
			this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
			this.buttonTraceStop = new System.Windows.Forms.Button();
			this.buttonTraceStart = new System.Windows.Forms.Button();
			this.buttonTracePause = new System.Windows.Forms.Button();
			this.logControl = new PelvoLin.ProcessModeler.Addin.Simulation.LogControl();
			this.buttonDetail = new System.Windows.Forms.Button();
			this.listViewErrorDecision = new System.Windows.Forms.ListView();
			this.columnHeaderErrorFlow = new System.Windows.Forms.ColumnHeader();
			this.panelDecision = new System.Windows.Forms.Panel();
			this.panelDecision.SuspendLayout();
			this.SuspendLayout();
			// 
			// listViewNormalDecision
			// 
			this.listViewNormalDecision.AccessibleDescription = null;
			this.listViewNormalDecision.AccessibleName = null;
			resources.ApplyResources(this.listViewNormalDecision, "listViewNormalDecision");
			this.listViewNormalDecision.BackgroundImage = null;
			this.listViewNormalDecision.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNormalFlow});
			this.listViewNormalDecision.Font = null;
			this.listViewNormalDecision.FullRowSelect = true;
			this.listViewNormalDecision.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewNormalDecision.HideSelection = false;
			this.listViewNormalDecision.Name = "listViewNormalDecision";
			this.listViewNormalDecision.UseCompatibleStateImageBehavior = false;
			this.listViewNormalDecision.View = System.Windows.Forms.View.Details;
			this.listViewNormalDecision.DoubleClick += new System.EventHandler(this.listViewDecision_DoubleClick);
			this.listViewNormalDecision.SelectedIndexChanged += new System.EventHandler(this.listViewNormalDecision_SelectedIndexChanged);
			this.listViewNormalDecision.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewDecision_KeyUp);
			// 
			// columnHeaderNormalFlow
			// 
			resources.ApplyResources(this.columnHeaderNormalFlow, "columnHeaderNormalFlow");
			// 
			// imageListButtons
			// 
			this.imageListButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
			this.imageListButtons.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListButtons.Images.SetKeyName(0, "");
			this.imageListButtons.Images.SetKeyName(1, "");
			this.imageListButtons.Images.SetKeyName(2, "");
			// 
			// buttonTraceStop
			// 
			this.buttonTraceStop.AccessibleDescription = null;
			this.buttonTraceStop.AccessibleName = null;
			resources.ApplyResources(this.buttonTraceStop, "buttonTraceStop");
			this.buttonTraceStop.BackgroundImage = null;
			this.buttonTraceStop.Font = null;
			this.buttonTraceStop.ImageList = this.imageListButtons;
			this.buttonTraceStop.Name = "buttonTraceStop";
			this.buttonTraceStop.Click += new System.EventHandler(this.buttonTraceStop_Click);
			// 
			// buttonTraceStart
			// 
			this.buttonTraceStart.AccessibleDescription = null;
			this.buttonTraceStart.AccessibleName = null;
			resources.ApplyResources(this.buttonTraceStart, "buttonTraceStart");
			this.buttonTraceStart.BackgroundImage = null;
			this.buttonTraceStart.Font = null;
			this.buttonTraceStart.ImageList = this.imageListButtons;
			this.buttonTraceStart.Name = "buttonTraceStart";
			this.buttonTraceStart.Click += new System.EventHandler(this.buttonTraceStart_Click);
			// 
			// buttonTracePause
			// 
			this.buttonTracePause.AccessibleDescription = null;
			this.buttonTracePause.AccessibleName = null;
			resources.ApplyResources(this.buttonTracePause, "buttonTracePause");
			this.buttonTracePause.BackgroundImage = null;
			this.buttonTracePause.Font = null;
			this.buttonTracePause.ImageList = this.imageListButtons;
			this.buttonTracePause.Name = "buttonTracePause";
			this.buttonTracePause.Click += new System.EventHandler(this.buttonTracePause_Click);
			// 
			// logControl
			// 
			this.logControl.AccessibleDescription = null;
			this.logControl.AccessibleName = null;
			resources.ApplyResources(this.logControl, "logControl");
			this.logControl.BackgroundImage = null;
			this.logControl.Font = null;
			this.logControl.Name = "logControl";
			// 
			// buttonDetail
			// 
			this.buttonDetail.AccessibleDescription = null;
			this.buttonDetail.AccessibleName = null;
			resources.ApplyResources(this.buttonDetail, "buttonDetail");
			this.buttonDetail.BackgroundImage = null;
			this.buttonDetail.Font = null;
			this.buttonDetail.Name = "buttonDetail";
			this.buttonDetail.Click += new System.EventHandler(this.buttonDetail_Click);
			// 
			// listViewErrorDecision
			// 
			this.listViewErrorDecision.AccessibleDescription = null;
			this.listViewErrorDecision.AccessibleName = null;
			resources.ApplyResources(this.listViewErrorDecision, "listViewErrorDecision");
			this.listViewErrorDecision.BackgroundImage = null;
			this.listViewErrorDecision.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderErrorFlow});
			this.listViewErrorDecision.Font = null;
			this.listViewErrorDecision.FullRowSelect = true;
			this.listViewErrorDecision.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewErrorDecision.HideSelection = false;
			this.listViewErrorDecision.MultiSelect = false;
			this.listViewErrorDecision.Name = "listViewErrorDecision";
			this.listViewErrorDecision.UseCompatibleStateImageBehavior = false;
			this.listViewErrorDecision.View = System.Windows.Forms.View.Details;
			this.listViewErrorDecision.DoubleClick += new System.EventHandler(this.listViewDecision_DoubleClick);
			this.listViewErrorDecision.SelectedIndexChanged += new System.EventHandler(this.listViewErrorDecision_SelectedIndexChanged);
			this.listViewErrorDecision.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewDecision_KeyUp);
			// 
			// columnHeaderErrorFlow
			// 
			resources.ApplyResources(this.columnHeaderErrorFlow, "columnHeaderErrorFlow");
			// 
			// panelDecision
			// 
			this.panelDecision.AccessibleDescription = null;
			this.panelDecision.AccessibleName = null;
			resources.ApplyResources(this.panelDecision, "panelDecision");
			this.panelDecision.BackgroundImage = null;
			this.panelDecision.Controls.Add(this.listViewNormalDecision);
			this.panelDecision.Controls.Add(this.listViewErrorDecision);
			this.panelDecision.Font = null;
			this.panelDecision.Name = "panelDecision";
			// 
			// ControllerForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.panelDecision);
			this.Controls.Add(this.buttonDetail);
			this.Controls.Add(this.logControl);
			this.Controls.Add(this.buttonTraceStop);
			this.Controls.Add(this.buttonTraceStart);
			this.Controls.Add(this.buttonTracePause);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ControllerForm";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Closed += new System.EventHandler(this.ControllerForm_Closed);
			this.Resize += new System.EventHandler(this.ControllerForm_Resize);
			this.panelDecision.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Double-click on either list confirms the decision, like the Start button.
		/// </summary>
		private void listViewDecision_DoubleClick(object sender, System.EventArgs e)
		{
			OnControllerDecision();
		}

		/// <summary>
		/// Enter in either list also confirms the decision.
		/// </summary>
		private void listViewDecision_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
			{
				OnControllerDecision();
			}
		}

        private void listViewNormalDecision_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //
            // if internalDecisionUpdate is not set,
            // set it to prevent recursion, because
            // we are going to change the selection
            //
            if (internalDecisionUpdate == false)
            {
                internalDecisionUpdate = true;

                //
                // If we have selection, we deselect all items
                // of the error decision
                //
                if (listViewNormalDecision.SelectedItems.Count > 0)
                {
                    SelectListViewItems(listViewErrorDecision.Items, false);
                }
                //
                // If this decision is decision for and and we select
                // one element, so we select all.
                //
                if (decisionMode == DecisionMode.And)
                {
                    // In And mode, exactly one selected item selects all items, and any other
                    // count deselects all. For example, Ctrl-clicking one of three items off
                    // leaves two, so all are cleared.
                    SelectListViewItems(listViewNormalDecision.Items, listViewNormalDecision.SelectedItems.Count == 1);
                }
                // Reads SelectedItems after the adjustments above, so the Visio selection matches
                // the final list state.
                SelectShapes(listViewNormalDecision.SelectedItems);
                //
                // Set internalDecisionUpdate to false, so we can perform
                // further updates by the user
                //
                internalDecisionUpdate = false;
            }
        }

        private void listViewErrorDecision_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //
            // if internalDecisionUpdate is not set,
            // set it to prevent recursion, because
            // we are going to change the selection
            //
            if (internalDecisionUpdate == false)
            {
                internalDecisionUpdate = true;
                //
                // If we have selection, we deselect all items
                // of the normal decision
                //
                if (listViewErrorDecision.SelectedItems.Count > 0)
                {
                    SelectListViewItems(listViewNormalDecision.Items, false);
                }
                SelectShapes(listViewErrorDecision.SelectedItems);
                //
                // Set internalDecisionUpdate to false, so we can perform
                // further updates by the user
                //
                internalDecisionUpdate = false;
            }
        }

        /// <summary>
        /// Maps each selected item's cloned element to its first original shape and skips elements
        /// with none. The first shape replaces the Visio selection and the rest are added to it.
        /// Visio errors are logged, not thrown.
        /// </summary>
        private void SelectShapes(ICollection selectedItems)
        {
            if (simulationProcess == null)
            {
                return;
            }

            ArrayList shapes = new ArrayList();

            foreach (ListViewItem item in selectedItems)
            {
                if (item is DecisionItem)
                {
                    IList originalShapes = simulationProcess.GetOriginalShapesOfClone(((DecisionItem)item).Element);
                    if (originalShapes.Count > 0)
                    {
                        shapes.Add(originalShapes[0]);
                    }
                }
            }
            if (shapes.Count > 0)
            {
                try
				{
					//
					// Select main shape
					//
					if (visibleVisioDocument.ActivePage != ((Microsoft.Office.Interop.Visio.Shape)shapes[0]).ContainingPage)
					{
						// Switches to the page holding the first shape before selecting it; only
						// that shape's page is checked.
						visibleVisioDocument.VisioDocumentHelper.SelectPage(((Microsoft.Office.Interop.Visio.Shape)shapes[0]).ContainingPage, false);
					}
					// Combining visSelect with visDeselectAll drops the previous selection, so
					// only the decision's shapes remain selected.
					visibleVisioDocument.Window.Select((Microsoft.Office.Interop.Visio.Shape)shapes[0], (short)(Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect | Microsoft.Office.Interop.Visio.VisSelectArgs.visDeselectAll));
					//
					// extend Selection
					//
					for (int i = 1; i < shapes.Count; i++)
					{
                        visibleVisioDocument.Window.Select((Microsoft.Office.Interop.Visio.Shape)shapes[i], (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect);	
					}
				}
				catch (System.Exception e)
				{
					PMLogger.Instance.ErrorLog(GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
				}
            }
        }

        /// <summary>
        /// Each Selected assignment fires SelectedIndexChanged, so callers set
        /// internalDecisionUpdate before calling this.
        /// </summary>
        private void SelectListViewItems(ListView.ListViewItemCollection items, bool selected)
        {
            foreach (ListViewItem selectedItem in items)
            {
                selectedItem.Selected = selected;
            }
        }

		/// <summary>
		/// The decision panel is usable only in the TraceManualDecision state, and a Stopped state
		/// discards any pending decision.
		/// </summary>
		public void UdpateControls(SimulationState simulationState, bool startEnabled, bool pauseEnabled, bool stopEnabled)
		{
			buttonTraceStart.Enabled = startEnabled;
			buttonTracePause.Enabled = pauseEnabled;
			buttonTraceStop.Enabled = stopEnabled;
			panelDecision.Enabled = (simulationState == SimulationState.TraceManualDecision);
			if (simulationState == SimulationState.Stopped)
			{
                ClearDecision();
			}
		}

		/// <summary>
		/// While a decision is pending, Start confirms it instead of starting the trace.
		/// </summary>
		private void buttonTraceStart_Click(object sender, System.EventArgs e)
		{
			if (decisionMode == DecisionMode.None)
			{
				if (controllerStart != null)
				{
					controllerStart();
				}
			}
			else
			{
				OnControllerDecision();
			}
		}

		private void buttonTracePause_Click(object sender, System.EventArgs e)
		{
			if (controllerPause != null)
			{
				controllerPause();
			}
		}

		private void buttonTraceStop_Click(object sender, System.EventArgs e)
		{
			if (controllerStop != null)
			{
				controllerStop();
			}
		}

		private void ControllerForm_Closed(object sender, System.EventArgs e)
		{
			if (controllerClose != null)
			{
				controllerClose();
			}
		}

		private void OnControllerDecision()
        {
			if (controllerDecision != null)
			{
				controllerDecision();
			}
        }

        private void buttonDetail_Click(object sender, System.EventArgs e)
        {
            ShowDetail(!detail);
        }

        /// <summary>
        /// Expanding moves the log up, anchors the panel and buttons to the top, and then grows the
        /// form so the log takes the added height. Collapsing saves the log height, shrinks the
        /// form by it, and anchors the controls to the bottom.
        /// </summary>
        private void ShowDetail(bool detail)
        {
            this.detail = detail;
            if (detail)
            {
                //
                // Show log window
                //
                logControl.Visible = true;
                // Grows the log by the distance its top moves. If the top is 120 and the button
                // bottom is 40, the new top is 48 and the height grows by 72, so the bottom edge
                // stays put.
                logControl.Height += logControl.Top - (buttonDetail.Bottom+8);
                logControl.Top = buttonDetail.Bottom+8;
                panelDecision.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
                buttonTraceStart.Anchor = (AnchorStyles.Left | AnchorStyles.Top);
                buttonTracePause.Anchor = (AnchorStyles.Left | AnchorStyles.Top);
                buttonTraceStop.Anchor = (AnchorStyles.Left | AnchorStyles.Top);
                buttonDetail.Anchor = (AnchorStyles.Right | AnchorStyles.Top);
                buttonDetail.Text = GetFormResourceString(HIDE_DETAIL);
                Height += logControlHeight ;
            }
            else
            {
                //
                // Hide log window
                //
                logControl.Visible = false;
                logControlHeight = logControl.Height;
                Height -= logControlHeight;
                panelDecision.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Top);
                buttonTraceStart.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                buttonTracePause.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                buttonTraceStop.Anchor = (AnchorStyles.Left | AnchorStyles.Bottom);
                buttonDetail.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
                buttonDetail.Text = GetFormResourceString(SHOW_DETAIL);
            }
        }

        private void ControllerForm_Resize(object sender, System.EventArgs e)
        {
            UpdateColumnSize();
        }

        /// <summary>
        /// Each list has one header-less column, widened to the list's client width on construction
        /// and on every resize so item text uses the full row.
        /// </summary>
        private void UpdateColumnSize()
        {
            if (listViewNormalDecision.Columns.Count > 0)
            {
                listViewNormalDecision.Columns[0].Width = listViewNormalDecision.ClientSize.Width;
            }
            if (listViewErrorDecision.Columns.Count > 0)
            {
                listViewErrorDecision.Columns[0].Width = listViewErrorDecision.ClientSize.Width;
            }
        }
	}
}
