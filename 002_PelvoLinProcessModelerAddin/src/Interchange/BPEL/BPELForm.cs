/*
 * Shows a dialog that links one BPMN element to a WSDL operation or fault, or sets the BPEL
 * process name, type and target namespace of pools, along with WSDL imports, implementations and
 * mapping. The constructor clones the document's WSDL suite, and Init picks a FormState from the
 * element's type. That state decides which tab pages stay. Edits collect in the cloned suite, in
 * PoolItem copies and in a CurrentlyAssigned object, and reach the document only in
 * buttonOK_Click. Trees fill when their tab is selected, and three static flags carry the detail
 * panel visibility from one dialog to the next.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
	/// <summary>
	/// Needs the element to edit and its Visio document; the constructor runs InitializeComponent
	/// before any control is used.
	/// </summary>
	public class BPELForm : Form, ILocalizableForm
	{
		/// <summary>
		/// Builds every control from the form's resources and wires its events. Both trees share
		/// webServiceTree_BeforeExpand and both unassign buttons share buttonUnassign_Click.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BPELForm));
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonOperationAssign = new System.Windows.Forms.Button();
			this.faultTree = new System.Windows.Forms.TreeView();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageOperation = new System.Windows.Forms.TabPage();
			this.panelOperationMain = new System.Windows.Forms.Panel();
			this.panelOperationDetail = new System.Windows.Forms.Panel();
			this.wsdlDetailControlOperation = new PelvoLin.ProcessModeler.Addin.Interchange.BPEL.WSDLDetailControl();
			this.splitterOperation = new System.Windows.Forms.Splitter();
			this.panelOperationTree = new System.Windows.Forms.Panel();
			this.operationTree = new System.Windows.Forms.TreeView();
			this.buttonOperationUnassign = new System.Windows.Forms.Button();
			this.tabPageFault = new System.Windows.Forms.TabPage();
			this.panelFaultMain = new System.Windows.Forms.Panel();
			this.panelFaultDetail = new System.Windows.Forms.Panel();
			this.wsdlDetailControlFault = new PelvoLin.ProcessModeler.Addin.Interchange.BPEL.WSDLDetailControl();
			this.splitterFault = new System.Windows.Forms.Splitter();
			this.panelFaultTree = new System.Windows.Forms.Panel();
			this.buttonFaultAssign = new System.Windows.Forms.Button();
			this.buttonFaultUnassign = new System.Windows.Forms.Button();
			this.tabPageImport = new System.Windows.Forms.TabPage();
			this.wsdlSuiteControl = new PelvoLin.ProcessModeler.Addin.Interchange.BPEL.WSDLSuiteControl();
			this.tabPageProcessConfig = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.targetNamespaceTextBox = new System.Windows.Forms.TextBox();
			this.targetNamespaceLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.processTypeLabel = new System.Windows.Forms.Label();
			this.processTypeComboBox = new System.Windows.Forms.ComboBox();
			this.processNameLabel = new System.Windows.Forms.Label();
			this.processNameTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.processComboBox = new System.Windows.Forms.ComboBox();
			this.tabPageProcessImpl = new System.Windows.Forms.TabPage();
			this.implementationsControl = new PelvoLin.ProcessModeler.Addin.Interchange.ImplementationsControl();
			this.tabPageMapping = new System.Windows.Forms.TabPage();
			this.mappingControl = new PelvoLin.ProcessModeler.Addin.Interchange.MappingControl();
			this.currentAssignTextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPageOperation.SuspendLayout();
			this.panelOperationMain.SuspendLayout();
			this.panelOperationDetail.SuspendLayout();
			this.panelOperationTree.SuspendLayout();
			this.tabPageFault.SuspendLayout();
			this.panelFaultMain.SuspendLayout();
			this.panelFaultDetail.SuspendLayout();
			this.panelFaultTree.SuspendLayout();
			this.tabPageImport.SuspendLayout();
			this.tabPageProcessConfig.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabPageProcessImpl.SuspendLayout();
			this.tabPageMapping.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonOperationAssign
			// 
			resources.ApplyResources(this.buttonOperationAssign, "buttonOperationAssign");
			this.buttonOperationAssign.Name = "buttonOperationAssign";
			this.toolTip.SetToolTip(this.buttonOperationAssign, resources.GetString("buttonOperationAssign.ToolTip"));
			this.buttonOperationAssign.Click += new System.EventHandler(this.buttonOperationAssign_Click);
			// 
			// faultTree
			// 
			resources.ApplyResources(this.faultTree, "faultTree");
			this.faultTree.HideSelection = false;
			this.faultTree.ItemHeight = 16;
			this.faultTree.Name = "faultTree";
			this.faultTree.Sorted = true;
			this.toolTip.SetToolTip(this.faultTree, resources.GetString("faultTree.ToolTip"));
			this.faultTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.webServiceTree_BeforeExpand);
			this.faultTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.faultTree_AfterSelect);
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPageOperation);
			this.tabControl.Controls.Add(this.tabPageFault);
			this.tabControl.Controls.Add(this.tabPageImport);
			this.tabControl.Controls.Add(this.tabPageProcessConfig);
			this.tabControl.Controls.Add(this.tabPageProcessImpl);
			this.tabControl.Controls.Add(this.tabPageMapping);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageOperation
			// 
			this.tabPageOperation.Controls.Add(this.panelOperationMain);
			this.tabPageOperation.Controls.Add(this.buttonOperationUnassign);
			this.tabPageOperation.Controls.Add(this.buttonOperationAssign);
			resources.ApplyResources(this.tabPageOperation, "tabPageOperation");
			this.tabPageOperation.Name = "tabPageOperation";
			// 
			// panelOperationMain
			// 
			resources.ApplyResources(this.panelOperationMain, "panelOperationMain");
			this.panelOperationMain.Controls.Add(this.panelOperationDetail);
			this.panelOperationMain.Controls.Add(this.splitterOperation);
			this.panelOperationMain.Controls.Add(this.panelOperationTree);
			this.panelOperationMain.Name = "panelOperationMain";
			// 
			// panelOperationDetail
			// 
			this.panelOperationDetail.Controls.Add(this.wsdlDetailControlOperation);
			resources.ApplyResources(this.panelOperationDetail, "panelOperationDetail");
			this.panelOperationDetail.Name = "panelOperationDetail";
			// 
			// wsdlDetailControlOperation
			// 
			resources.ApplyResources(this.wsdlDetailControlOperation, "wsdlDetailControlOperation");
			this.wsdlDetailControlOperation.Name = "wsdlDetailControlOperation";
			this.wsdlDetailControlOperation.ShowDetail = false;
			// 
			// splitterOperation
			// 
			resources.ApplyResources(this.splitterOperation, "splitterOperation");
			this.splitterOperation.Name = "splitterOperation";
			this.splitterOperation.TabStop = false;
			// 
			// panelOperationTree
			// 
			this.panelOperationTree.Controls.Add(this.operationTree);
			resources.ApplyResources(this.panelOperationTree, "panelOperationTree");
			this.panelOperationTree.Name = "panelOperationTree";
			// 
			// operationTree
			// 
			resources.ApplyResources(this.operationTree, "operationTree");
			this.operationTree.HideSelection = false;
			this.operationTree.ItemHeight = 16;
			this.operationTree.Name = "operationTree";
			this.operationTree.Sorted = true;
			this.toolTip.SetToolTip(this.operationTree, resources.GetString("operationTree.ToolTip"));
			this.operationTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.webServiceTree_BeforeExpand);
			this.operationTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.operationTree_AfterSelect);
			// 
			// buttonOperationUnassign
			// 
			resources.ApplyResources(this.buttonOperationUnassign, "buttonOperationUnassign");
			this.buttonOperationUnassign.Name = "buttonOperationUnassign";
			this.toolTip.SetToolTip(this.buttonOperationUnassign, resources.GetString("buttonOperationUnassign.ToolTip"));
			this.buttonOperationUnassign.Click += new System.EventHandler(this.buttonUnassign_Click);
			// 
			// tabPageFault
			// 
			this.tabPageFault.Controls.Add(this.panelFaultMain);
			this.tabPageFault.Controls.Add(this.buttonFaultAssign);
			this.tabPageFault.Controls.Add(this.buttonFaultUnassign);
			resources.ApplyResources(this.tabPageFault, "tabPageFault");
			this.tabPageFault.Name = "tabPageFault";
			// 
			// panelFaultMain
			// 
			resources.ApplyResources(this.panelFaultMain, "panelFaultMain");
			this.panelFaultMain.Controls.Add(this.panelFaultDetail);
			this.panelFaultMain.Controls.Add(this.splitterFault);
			this.panelFaultMain.Controls.Add(this.panelFaultTree);
			this.panelFaultMain.Name = "panelFaultMain";
			// 
			// panelFaultDetail
			// 
			this.panelFaultDetail.Controls.Add(this.wsdlDetailControlFault);
			resources.ApplyResources(this.panelFaultDetail, "panelFaultDetail");
			this.panelFaultDetail.Name = "panelFaultDetail";
			// 
			// wsdlDetailControlFault
			// 
			resources.ApplyResources(this.wsdlDetailControlFault, "wsdlDetailControlFault");
			this.wsdlDetailControlFault.Name = "wsdlDetailControlFault";
			this.wsdlDetailControlFault.ShowDetail = false;
			// 
			// splitterFault
			// 
			resources.ApplyResources(this.splitterFault, "splitterFault");
			this.splitterFault.Name = "splitterFault";
			this.splitterFault.TabStop = false;
			// 
			// panelFaultTree
			// 
			this.panelFaultTree.Controls.Add(this.faultTree);
			resources.ApplyResources(this.panelFaultTree, "panelFaultTree");
			this.panelFaultTree.Name = "panelFaultTree";
			// 
			// buttonFaultAssign
			// 
			resources.ApplyResources(this.buttonFaultAssign, "buttonFaultAssign");
			this.buttonFaultAssign.Name = "buttonFaultAssign";
			this.toolTip.SetToolTip(this.buttonFaultAssign, resources.GetString("buttonFaultAssign.ToolTip"));
			this.buttonFaultAssign.Click += new System.EventHandler(this.buttonFaultAssign_Click);
			// 
			// buttonFaultUnassign
			// 
			resources.ApplyResources(this.buttonFaultUnassign, "buttonFaultUnassign");
			this.buttonFaultUnassign.Name = "buttonFaultUnassign";
			this.toolTip.SetToolTip(this.buttonFaultUnassign, resources.GetString("buttonFaultUnassign.ToolTip"));
			this.buttonFaultUnassign.Click += new System.EventHandler(this.buttonUnassign_Click);
			// 
			// tabPageImport
			// 
			this.tabPageImport.Controls.Add(this.wsdlSuiteControl);
			resources.ApplyResources(this.tabPageImport, "tabPageImport");
			this.tabPageImport.Name = "tabPageImport";
			// 
			// wsdlSuiteControl
			// 
			resources.ApplyResources(this.wsdlSuiteControl, "wsdlSuiteControl");
			this.wsdlSuiteControl.Name = "wsdlSuiteControl";
			this.wsdlSuiteControl.ShowDetail = false;
			this.wsdlSuiteControl.WsdlSuiteChanged += new PelvoLin.ProcessModeler.Addin.Interchange.BPEL.WsdlSuiteChangedEventHandler(this.wsdlSuiteControl_WsdlSuiteChanged);
			// 
			// tabPageProcessConfig
			// 
			this.tabPageProcessConfig.Controls.Add(this.groupBox3);
			this.tabPageProcessConfig.Controls.Add(this.groupBox1);
			this.tabPageProcessConfig.Controls.Add(this.label1);
			this.tabPageProcessConfig.Controls.Add(this.processComboBox);
			resources.ApplyResources(this.tabPageProcessConfig, "tabPageProcessConfig");
			this.tabPageProcessConfig.Name = "tabPageProcessConfig";
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.targetNamespaceTextBox);
			this.groupBox3.Controls.Add(this.targetNamespaceLabel);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// targetNamespaceTextBox
			// 
			resources.ApplyResources(this.targetNamespaceTextBox, "targetNamespaceTextBox");
			this.targetNamespaceTextBox.Name = "targetNamespaceTextBox";
			this.toolTip.SetToolTip(this.targetNamespaceTextBox, resources.GetString("targetNamespaceTextBox.ToolTip"));
			this.targetNamespaceTextBox.TextChanged += new System.EventHandler(this.targetNamespaceTextBox_TextChanged);
			// 
			// targetNamespaceLabel
			// 
			resources.ApplyResources(this.targetNamespaceLabel, "targetNamespaceLabel");
			this.targetNamespaceLabel.Name = "targetNamespaceLabel";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.processTypeLabel);
			this.groupBox1.Controls.Add(this.processTypeComboBox);
			this.groupBox1.Controls.Add(this.processNameLabel);
			this.groupBox1.Controls.Add(this.processNameTextBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// processTypeLabel
			// 
			resources.ApplyResources(this.processTypeLabel, "processTypeLabel");
			this.processTypeLabel.Name = "processTypeLabel";
			// 
			// processTypeComboBox
			// 
			resources.ApplyResources(this.processTypeComboBox, "processTypeComboBox");
			this.processTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.processTypeComboBox.Name = "processTypeComboBox";
			this.toolTip.SetToolTip(this.processTypeComboBox, resources.GetString("processTypeComboBox.ToolTip"));
			this.processTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.processTypeComboBox_SelectedIndexChanged);
			// 
			// processNameLabel
			// 
			resources.ApplyResources(this.processNameLabel, "processNameLabel");
			this.processNameLabel.Name = "processNameLabel";
			// 
			// processNameTextBox
			// 
			resources.ApplyResources(this.processNameTextBox, "processNameTextBox");
			this.processNameTextBox.Name = "processNameTextBox";
			this.toolTip.SetToolTip(this.processNameTextBox, resources.GetString("processNameTextBox.ToolTip"));
			this.processNameTextBox.TextChanged += new System.EventHandler(this.processNameTextBox_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// processComboBox
			// 
			resources.ApplyResources(this.processComboBox, "processComboBox");
			this.processComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.processComboBox.Name = "processComboBox";
			this.processComboBox.Sorted = true;
			this.toolTip.SetToolTip(this.processComboBox, resources.GetString("processComboBox.ToolTip"));
			this.processComboBox.SelectedIndexChanged += new System.EventHandler(this.processComboBox_SelectedIndexChanged);
			// 
			// tabPageProcessImpl
			// 
			this.tabPageProcessImpl.Controls.Add(this.implementationsControl);
			resources.ApplyResources(this.tabPageProcessImpl, "tabPageProcessImpl");
			this.tabPageProcessImpl.Name = "tabPageProcessImpl";
			// 
			// implementationsControl
			// 
			resources.ApplyResources(this.implementationsControl, "implementationsControl");
			this.implementationsControl.Name = "implementationsControl";
			this.implementationsControl.SelectedImplementationChanged += new PelvoLin.ProcessModeler.Addin.Interchange.SelectedImplementationChangedEventHandler(this.implementationsControl_SelectedImplementationChanged);
			// 
			// tabPageMapping
			// 
			this.tabPageMapping.Controls.Add(this.mappingControl);
			resources.ApplyResources(this.tabPageMapping, "tabPageMapping");
			this.tabPageMapping.Name = "tabPageMapping";
			// 
			// mappingControl
			// 
			resources.ApplyResources(this.mappingControl, "mappingControl");
			this.mappingControl.Name = "mappingControl";
			this.mappingControl.SelectedImplementationChanged += new PelvoLin.ProcessModeler.Addin.Interchange.SelectedImplementationChangedEventHandler(this.mappingControl_SelectedImplementationChanged);
			// 
			// currentAssignTextBox
			// 
			resources.ApplyResources(this.currentAssignTextBox, "currentAssignTextBox");
			this.currentAssignTextBox.Name = "currentAssignTextBox";
			this.currentAssignTextBox.ReadOnly = true;
			this.currentAssignTextBox.TabStop = false;
			this.toolTip.SetToolTip(this.currentAssignTextBox, resources.GetString("currentAssignTextBox.ToolTip"));
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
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
			// BPELForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.currentAssignTextBox);
			this.Controls.Add(this.label7);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BPELForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BPELForm_Closing);
			this.tabControl.ResumeLayout(false);
			this.tabPageOperation.ResumeLayout(false);
			this.panelOperationMain.ResumeLayout(false);
			this.panelOperationDetail.ResumeLayout(false);
			this.panelOperationTree.ResumeLayout(false);
			this.tabPageFault.ResumeLayout(false);
			this.panelFaultMain.ResumeLayout(false);
			this.panelFaultDetail.ResumeLayout(false);
			this.panelFaultTree.ResumeLayout(false);
			this.tabPageImport.ResumeLayout(false);
			this.tabPageProcessConfig.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tabPageProcessImpl.ResumeLayout(false);
			this.tabPageMapping.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Set once by InitState from the element's type; it decides which tab pages InitTabPages
		/// removes and whether UpdateTabs may load the fault tree.
		/// </summary>
		private enum FormState
		{
			/// <summary>
			/// Used for any element that is neither a pool nor a flow object: every pool of the
			/// document is listed for configuration.
			/// </summary>
			MultipleProcessConfig,
			/// <summary>
			/// A pool was given, so only that pool is listed.
			/// </summary>
			SingleProcessConfig,
			/// <summary>
			/// A flow object that matches none of the fault cases, so only the operation tab stays.
			/// </summary>
			AssignOperation,
			/// <summary>
			/// An intermediate event of error type, so only the fault tab stays.
			/// </summary>
			AssignFault,
			/// <summary>
			/// An end event, or an intermediate event with no incoming sequence flow, so both the
			/// operation and fault tabs stay.
			/// </summary>
			AssignOperationAndFault
		}

		/// <summary>
		/// Resource keys for the two display strings offered in processTypeComboBox; UpdateProcess
		/// selects a pool's type only if its stored string equals one of them.
		/// </summary>
		private const string KEYS_SPEC_XML_PROCESS_PROCESSTYPE_PRIVATE = @"spec.xml.process.processtype.private";
		private const string KEYS_SPEC_XML_PROCESS_PROCESSTYPE_ABSTRACT = @"spec.xml.process.processtype.abstract";

		/// <summary>
		/// Assigned in InitState before any tab or assignment logic runs.
		/// </summary>
		private FormState formState;
		private BPMNElement element;
		/// <summary>
		/// Clone of the document's suite; imports changed in this dialog touch only this copy until
		/// OK writes it back.
		/// </summary>
		private WSDLSuite wsdlSuite;
		/// <summary>
		/// Stays null unless the element is a flow object, so every handler checks it before use.
		/// </summary>
		private CurrentlyAssigned currentlyAssigned;

		/// <summary>
		/// Working copy of one pool's process name, process type and target namespace. Edits land
		/// in these fields and reach the pool only when Save runs on OK. ToString supplies the text
		/// shown in processComboBox.
		/// </summary>
		private class PoolItem
		{
			private BPMNPool bpmnPool;
			private string processName;
			private string processType;
			/// <summary>
			/// Starts empty so a pool without a TargetNamespace attribute shows an empty text box.
			/// </summary>
			private string targetNamespace = string.Empty;

			public PoolItem(BPMNPool bpmnPool)
			{
				this.bpmnPool = bpmnPool;
				Load();
			}

			/// <summary>
			/// Reads the name, the ProcessType attribute and the optional TargetNamespace system
			/// attribute from the pool.
			/// </summary>
			private void Load()
			{
				processName = bpmnPool.GetProcess().GetName();
				processType = bpmnPool.GetProcess().GetAttributeByName(@"ProcessType").GetStringAttributeValue();
				SystemDefinedAttribute systemDefinedAttribute = bpmnPool.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TargetNamespace);
				if (systemDefinedAttribute != null)
				{
					targetNamespace = (string)systemDefinedAttribute.Value;
				}
			}

			/// <summary>
			/// Writes the name and type back. A null or empty namespace removes an existing
			/// TargetNamespace attribute; any other value creates the attribute if it is missing
			/// and sets it. For example, clearing the text box of a pool that had a namespace
			/// deletes the attribute.
			/// </summary>
			public void Save()
			{
				bpmnPool.GetProcess().GetAttributeByName(@"Name").SetStringAttributeValue(processName);
				bpmnPool.GetProcess().GetAttributeByName(@"ProcessType").SetStringAttributeValue(processType);

				SystemDefinedAttribute systemDefinedAttribute = bpmnPool.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.TargetNamespace);
				if (targetNamespace == null || targetNamespace.Length == 0)
				{
					if (systemDefinedAttribute != null)
					{
						bpmnPool.RemoveSystemDefinedAttribute(systemDefinedAttribute);
					}
				}
				else
				{
					if (systemDefinedAttribute == null)
					{
						systemDefinedAttribute = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.TargetNamespace, bpmnPool);
					}

					systemDefinedAttribute.Value = targetNamespace;
				}
			}

			public BPMNPool Pool
			{
				get { return bpmnPool; }
			}

			public string ProcessName
			{
				get { return processName; }
				set { processName = value; }
			}

			public string ProcessType
			{
				get { return processType; }
				set { processType = value; }
			}

			public string TargetNamespace
			{
				get { return targetNamespace; }
				set { targetNamespace = value; }
			}

			public override string ToString()
			{
				return bpmnPool.DisplayText;
			}
		}

		/// <summary>
		/// Holds the web service link being edited for one flow object as prefix, operation, port
		/// type and fault strings, plus the tree node picked in this dialog. Init fills the strings
		/// from the element, Assigne and Unassigne change only this object, and Save applies it on
		/// OK.
		/// </summary>
		public class CurrentlyAssigned
		{
			private BPMNFlowObject bpmnFlowObject;
			/// <summary>
			/// Null until a node is picked here; Save uses it to tell a new choice apart from
			/// strings that Init read.
			/// </summary>
			public WSDLNode assigned;
			public string prefix = string.Empty;
			public string operation = string.Empty;
			public string portType = string.Empty;
			public string fault = string.Empty;

			public CurrentlyAssigned(BPMNFlowObject bpmnFlowObject, bool operationAndFault, WSDLSuite wsdlSuite)
			{
				this.bpmnFlowObject = bpmnFlowObject;
				Init(operationAndFault, wsdlSuite);
			}

			/// <summary>
			/// Clears the link first so no value from an earlier link survives. An operation node
			/// sets operation, port type and prefix. On an error intermediate event a fault node
			/// sets only the fault name and prefix. On other elements it sets the fault message and
			/// the owning operation's port type and prefix.
			/// </summary>
			public void Assigne(WSDLNode assigned)
			{
				Unassigne();
				this.assigned = assigned;

				if (assigned is WSDLOperationNode)
				{
					operation = ((WSDLOperationNode)assigned).Operation.GetIdentifier();
					portType = ((WSDLOperationNode)assigned).Operation.PortType.GetIdentifier();
					prefix = ((WSDLOperationNode)assigned).Operation.WsdlDocument.PrefixForBpel;
				}
				else if (assigned is WSDLFaultNode)
				{
					if (bpmnFlowObject is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnFlowObject).IsEventTypeError)
					{
						fault = ((WSDLFaultNode)assigned).Fault.GetAttrName();	// According to the Specification, not the message.
						prefix = ((WSDLFaultNode)assigned).Fault.WsdlDocument.PrefixForBpel;
					}
					else
					{
						fault = ((WSDLFaultNode)assigned).Fault.GetAttrMessage();
						operation = ((WSDLFaultNode)assigned).Operation.GetIdentifier();
						portType = ((WSDLFaultNode)assigned).Operation.PortType.GetIdentifier();
						prefix = ((WSDLFaultNode)assigned).Operation.WsdlDocument.PrefixForBpel;
					}
				}
				else
				{
					Unassigne();
				}
			}

			/// <summary>
			/// Resets every field to empty, so ToString returns an empty string and UpdateButtons
			/// then disables both unassign buttons.
			/// </summary>
			public void Unassigne()
			{
				assigned = null;
				prefix = string.Empty;
				operation = string.Empty;
				portType = string.Empty;
				fault = string.Empty;
			}

			/// <summary>
			/// This writes to the flow object only here, on OK. If nothing was picked in this
			/// dialog, the flow object is cleared only when operation and fault are both empty. An
			/// operation or fault that Init read from the element leaves the existing link untouched.
			/// </summary>
			public void Save(WSDLSuite wsdlSuite)
			{
				if (assigned is WSDLOperationNode)
				{
					WSDL2BPMN.Instance.InitFlowObject(wsdlSuite, bpmnFlowObject, ((WSDLOperationNode)assigned).Operation);
				}
				else if (assigned is WSDLFaultNode)
				{
					WSDL2BPMN.Instance.InitFlowObject(wsdlSuite, bpmnFlowObject, ((WSDLFaultNode)assigned).Operation, ((WSDLFaultNode)assigned).Fault);
				}
				else if (operation == string.Empty && fault == string.Empty)
				{
					WSDL2BPMN.Instance.ClearFlowObject(bpmnFlowObject);
				}
			}

			/// <summary>
			/// For an error intermediate event, the ErrorCode attribute is split into prefix and
			/// local name, which becomes the fault, and nothing more is read. Otherwise the web
			/// service attribute, if present, gives the operation and an interface name that is
			/// split into prefix and port type. The fault is looked up only when operationAndFault
			/// is true.
			/// </summary>
			private void Init(bool operationAndFault, WSDLSuite wsdlSuite)
			{
				if (bpmnFlowObject is BPMNIntermediateEvent && ((BPMNIntermediateEvent)bpmnFlowObject).IsEventTypeError)
				{
						string errorCode = ((BPMNSupportingType)((BPMNEvent)bpmnFlowObject).GetEventDetail()).GetAttributeByName(@"ErrorCode").GetStringAttributeValue();
						prefix = XmlNameUtil.Instance.Prefix(errorCode);
						fault = XmlNameUtil.Instance.LocalName(errorCode);
						return;
				}

				BPMNAttribute webServiceAttribute = bpmnFlowObject.GetWebService();
				if (webServiceAttribute != null)
				{
					operation = SupportingTypeUtil.Instance.GetWebServiceOperation(webServiceAttribute);

					string iwebservice = SupportingTypeUtil.Instance.GetWebServiceInterface(webServiceAttribute);
					prefix = XmlNameUtil.Instance.Prefix(iwebservice);
					portType = XmlNameUtil.Instance.LocalName(iwebservice);

					if (operationAndFault)
					{
						BPMNAttribute messageRefAttribute = null;
						// Only end and intermediate events have a MessageRef to read; for any
						// other flow object GetFault receives null.
						if (bpmnFlowObject is BPMNEndEvent || bpmnFlowObject is BPMNIntermediateEvent)
						{
							messageRefAttribute = ((BPMNSupportingType)((BPMNEvent)bpmnFlowObject).GetEventDetail()).GetAttributeByNameIfConditionsFulfilled(@"MessageRef");
						}

						WSDLFault wsdlFault = wsdlSuite.GetFault(webServiceAttribute, messageRefAttribute);
						if (wsdlFault != null)
						{
							fault = wsdlFault.GetAttrName();
						}
					}
				}
			}

			public string Prefix
			{
				get { return prefix; }
			}

			public string Operation
			{
				get { return operation; }
			}

			public string PortType
			{
				get { return portType; }
			}

			public string Fault
			{
				get { return fault; }
			}

			/// <summary>
			/// Joins the non-empty parts as operation@prefix:portType (fault). With operation Op,
			/// prefix p, port type PT and fault F the result is Op@p:PT (F). An error event with
			/// prefix p and fault F gives p:F, because with no port type the fault follows the
			/// prefix directly.
			/// </summary>
			public override string ToString()
			{
				string s = string.Empty;

				if (operation != string.Empty)
				{
					s += operation + @"@";
				}

				if (prefix != string.Empty)
				{
					s += prefix + @":";
				}

				if (portType != string.Empty)
				{
					s += portType;
				}

				if (fault != string.Empty)
				{
					if (portType == string.Empty)
					{
						s += fault;
					}
					else
					{
						s += " (" + fault + @")";
					}
				}

				return s;
			}
		}

		/// <summary>
		/// visioDocument must be set before Init, because InitProcess reads its element model.
		/// Implementations and mapping share one ImplementationItems list. Cloning the suite means
		/// Cancel leaves the document's suite unchanged. Detail visibility comes from the static
		/// flags saved at the last close.
		/// </summary>
		public BPELForm(BPMNElement element, VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;

			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			operationTree.ImageList = WSDLImageList.Instance.ImageList;
			faultTree.ImageList = WSDLImageList.Instance.ImageList;

			implementationsControl.Init(visioDocument.DiagramImplementations, visioDocument.Diagram);
			mappingControl.Init(implementationsControl.ImplementationItems, visioDocument);

			this.wsdlSuite = visioDocument.DiagramImplementations.WsdlSuite.Clone();

			wsdlSuiteControl.Init(wsdlSuite, ((Microsoft.Office.Interop.Visio.IVDocument)visioDocument.Document).Path);
			wsdlSuiteControl.ShowDetail = showImportDetail;
			
			wsdlDetailControlOperation.ShowDetail = showOperationDetail;
			wsdlDetailControlFault.ShowDetail = showFaultDetail;
			
			Init(element);
		}

		/// <summary>
		/// Order matters here. InitState must run before CurrentlyAssigned is built, since the
		/// fault lookup depends on formState. CurrentlyAssigned must exist before InitTabPages,
		/// which opens the fault tab when a fault is already linked. A failed load only shows a
		/// message box; the dialog still opens.
		/// </summary>
		private void Init(BPMNElement element)
		{
			this.element = element;

			InitState();

			if (element is BPMNFlowObject)
			{
				currentlyAssigned = new CurrentlyAssigned((BPMNFlowObject)element, formState == FormState.AssignOperationAndFault, wsdlSuite);
			}

			InitTabPages();

			if (!UpdateTabs())
			{
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue(@"pm.webservice.error.load.failed.text"),
					CoreResourceHelper.Instance.GetStringValue(@"pm.webservice.error.load.failed.caption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}

			UpdateCurrentAssign();
		}

		/// <summary>
		/// The checks run in this order, so an error intermediate event becomes AssignFault before
		/// the no-incoming-flow rule is tested.
		/// </summary>
		private void InitState()
		{
			if (element is BPMNPool)
			{
				formState = FormState.SingleProcessConfig;
				return;
			}

			if ((element is BPMNIntermediateEvent) && ((BPMNIntermediateEvent)element).IsEventTypeError)
			{
				formState = FormState.AssignFault;
				return;
			}

			if ((element is BPMNEndEvent) || ((element is BPMNIntermediateEvent) && element.CountIncomingSequenceFlows() == 0))
			{
				formState = FormState.AssignOperationAndFault;
				return;
			}

			if (element is BPMNFlowObject)
			{
				formState = FormState.AssignOperation;
				return;
			}

			formState = FormState.MultipleProcessConfig;
		}

		/// <summary>
		/// In multiple mode every pool is listed. The first pool is preselected and is replaced by
		/// a later pool only while the current choice has no graphical elements and the later one
		/// has some. With no pools, no type entries are added and nothing is selected. Setting
		/// SelectedItem raises processComboBox_SelectedIndexChanged, which fills the edit fields.
		/// </summary>
		private void InitProcess()
		{
			PoolItem selectedPoolItem = null;

			if (formState == FormState.SingleProcessConfig)
			{
				selectedPoolItem = new PoolItem((BPMNPool)element);
				processComboBox.Items.Add(selectedPoolItem);
			}
			else if (formState == FormState.MultipleProcessConfig)
			{
				foreach (BPMNElement bpmnElement in visioDocument.ElementModel.Elements)
				{
					if (bpmnElement is BPMNPool)
					{
						PoolItem poolItem = new PoolItem((BPMNPool)bpmnElement);
						if ((selectedPoolItem == null) || (selectedPoolItem.Pool.GetProcess().GraphicalElementsCount == 0 && poolItem.Pool.GetProcess().GraphicalElementsCount > 0))
						{
							selectedPoolItem = poolItem;
						}
						processComboBox.Items.Add(poolItem);
					}
				}
			}

			if (selectedPoolItem != null)
			{
				processTypeComboBox.Items.Add(CoreResourceHelper.Instance.GetStringValue(KEYS_SPEC_XML_PROCESS_PROCESSTYPE_PRIVATE));
				processTypeComboBox.Items.Add(CoreResourceHelper.Instance.GetStringValue(KEYS_SPEC_XML_PROCESS_PROCESSTYPE_ABSTRACT));

				processNameLabel.Text = selectedPoolItem.Pool.GetProcess().GetAttributeByName(@"Name").LocalizedName;
				processTypeLabel.Text = selectedPoolItem.Pool.GetProcess().GetAttributeByName(@"ProcessType").LocalizedName;
				targetNamespaceLabel.Text = SystemDefinedAttribute.LocalizedNameByType(SystemDefinedAttribute.AttributeType.TargetNamespace);

				processComboBox.SelectedItem = selectedPoolItem;
			}
		}

		/// <summary>
		/// Removes the tabs this state does not use. In the configuration states the import tab is
		/// opened, and the tab control grows upward over the assignment text box. With the tab
		/// control's top at 60 and the text box's top at 20, the adjustment is 40: the top moves to
		/// 20 and the height gains 40.
		/// </summary>
		private void InitTabPages()
		{
			switch (formState)
			{
				case FormState.MultipleProcessConfig:
				case FormState.SingleProcessConfig:
					tabControl.TabPages.Remove(tabPageOperation);
					tabControl.TabPages.Remove(tabPageFault);
					tabControl.SelectedTab = tabPageImport;

					int heightAdjustment = tabControl.Top - currentAssignTextBox.Top;
					tabControl.Top -= heightAdjustment;
					tabControl.Height += heightAdjustment;

					InitProcess();
					break;

				case FormState.AssignOperation:
					tabControl.TabPages.Remove(tabPageProcessConfig);
					tabControl.TabPages.Remove(tabPageFault);
					tabControl.SelectedTab = tabPageOperation;
					break;

				case FormState.AssignFault:
					tabControl.TabPages.Remove(tabPageProcessConfig);
					tabControl.TabPages.Remove(tabPageOperation);
					tabControl.SelectedTab = tabPageFault;
					break;

				case FormState.AssignOperationAndFault:
					tabControl.TabPages.Remove(tabPageProcessConfig);
					tabControl.SelectedTab = ((currentlyAssigned != null) && (currentlyAssigned.Fault != string.Empty)) ? tabPageFault : tabPageOperation;
					break;
			}
		}

		/// <summary>
		/// Shows the link text, refreshes the look of the top-level nodes in the visible tree, and
		/// then updates the buttons, which read the text set here.
		/// </summary>
		private void UpdateCurrentAssign()
		{
			if (currentlyAssigned != null)
			{
				currentAssignTextBox.Text = currentlyAssigned.ToString();
			}

			if (CurrentTreeView != null)
			{
				foreach (TreeNode node in CurrentTreeView.Nodes)
				{
					if (node is WSDLNode)
					{
						((WSDLNode)node).UpdateAppearance(currentlyAssigned);
					}
				}
			}

			UpdateButtons();
		}

		/// <summary>
		/// Loads only what the selected tab needs. The trees fill once while they are empty, but
		/// the import list reloads on every visit. The result is false when some WSDL document
		/// failed to load.
		/// </summary>
		private bool UpdateTabs()
		{
			bool success = true;

			if (tabControl.SelectedTab == tabPageProcessConfig)
			{
				UpdateProcess();
			}
			else if (tabControl.SelectedTab == tabPageOperation)
			{
				if (operationTree.Nodes.Count == 0)
				{
					success = LoadTree(operationTree, WSDLDocumentNode.ViewType.Opeartions);
				}
			}
			else if (tabControl.SelectedTab == tabPageFault)
			{
				// The fault tree loads only in the two states that keep the fault tab.
				if (faultTree.Nodes.Count == 0 && formState == FormState.AssignOperationAndFault)
				{
					success = LoadTree(faultTree, WSDLDocumentNode.ViewType.Faults);
				}
				else if (faultTree.Nodes.Count == 0 && formState == FormState.AssignFault)
				{
					success = LoadTree(faultTree, WSDLDocumentNode.ViewType.Faults);
				}
			}
			else if (tabControl.SelectedTab == tabPageImport)
			{
				success = wsdlSuiteControl.LoadWsdlList();
			}

			return success;
		}

		/// <summary>
		/// Returns null on any tab other than operation and fault, so UpdateCurrentAssign then
		/// skips the node refresh.
		/// </summary>
		private TreeView CurrentTreeView
		{
			get
			{
				if (tabControl.SelectedTab == tabPageOperation)
				{
					return operationTree;
				}

				if (tabControl.SelectedTab == tabPageFault)
				{
					return faultTree;
				}

				return null;
			}
		}

		/// <summary>
		/// Each assign button needs a node of its own kind selected. The unassign buttons are
		/// enabled whenever the link text is non-empty, including a link that was read from the
		/// element.
		/// </summary>
		private void UpdateButtons()
		{
			buttonOperationAssign.Enabled = (operationTree.SelectedNode is WSDLOperationNode);
			buttonOperationUnassign.Enabled = (currentAssignTextBox.Text != null && currentAssignTextBox.Text != string.Empty);
			buttonFaultAssign.Enabled = (faultTree.SelectedNode is WSDLFaultNode);
			buttonFaultUnassign.Enabled = (currentAssignTextBox.Text != null && currentAssignTextBox.Text != string.Empty);
		}

		/// <summary>
		/// Copies the selected pool item into the edit fields. A stored type that matches neither
		/// offered string leaves the type unselected. Setting the texts raises the TextChanged
		/// handlers, which write the same values back into the item.
		/// </summary>
		private void UpdateProcess()
		{
			if (processComboBox.SelectedItem is PoolItem)
			{
				PoolItem poolItem = (PoolItem)processComboBox.SelectedItem;
				processNameTextBox.Text = poolItem.ProcessName;
				if (processTypeComboBox.Items.Contains(poolItem.ProcessType))
				{
					processTypeComboBox.SelectedItem = (object)poolItem.ProcessType;
				}
				else
				{
					processTypeComboBox.SelectedItem = null;
				}
				targetNamespaceTextBox.Text = poolItem.TargetNamespace;
			}
		}

		/// <summary>
		/// Rebuilds the tree with one document node for each document in the working suite and
		/// selects the first node. A document that failed to load still gets a node, but it makes
		/// the result false.
		/// </summary>
		private bool LoadTree(TreeView treeView, WSDLDocumentNode.ViewType viewType)
		{
			treeView.Nodes.Clear();

			bool loaded = true;
			foreach (WSDLDocument wsdlDocument in wsdlSuite.WsdlDocuments)
			{
				LoadDocumentNode(wsdlDocument, treeView, viewType);
				loaded &= wsdlDocument.Loaded;
			}

			if (treeView.Nodes.Count > 0)
			{
				treeView.SelectedNode = treeView.Nodes[0];
			}

			return loaded;
		}

		/// <summary>
		/// Shows the wait cursor while the node is built, and styles it against the current
		/// assignment so linked entries stand out from the start.
		/// </summary>
		private WSDLDocumentNode LoadDocumentNode(WSDLDocument wsdlDocument, TreeView treeView, WSDLDocumentNode.ViewType viewType)
		{
			Cursor.Current = Cursors.WaitCursor;

			WSDLDocumentNode wsdlDocumentNode = WSDLDocumentNode.Make(wsdlDocument, viewType,	true);

			treeView.Font = new Font(treeView.Font, FontStyle.Bold);
			treeView.Nodes.Add(wsdlDocumentNode);

			wsdlDocumentNode.UpdateAppearance(currentlyAssigned);

			Cursor.Current = Cursors.Default;

			return wsdlDocumentNode;
		}

		#region Event handlers

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateTabs();
			UpdateButtons();
		}

		/// <summary>
		/// Loads a node's children on expand, passing the current assignment so the new nodes are
		/// styled against it.
		/// </summary>
		private void webServiceTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node is WSDLNode)
			{
				((WSDLNode)e.Node).Load(currentlyAssigned);
			}
		}

		/// <summary>
		/// Looks for the implementation whose ExternalProcessId equals the selected pool's external
		/// id. If several match, the last one wins; if none match, both controls receive null.
		/// </summary>
		private void processComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ImplementationItem selectedImplementationItem = null;

			if (processComboBox.SelectedItem is PoolItem)
			{
				foreach (ImplementationItem implementationItem in implementationsControl.ImplementationItems)
				{
					if (implementationItem.HasImplementation && implementationItem.Implementation.ExternalProcessId == ((PoolItem)processComboBox.SelectedItem).Pool.GetProcess().GetExternalId())
					{
						selectedImplementationItem = implementationItem;
					}
				}
			}

			implementationsControl.SelectedImplementationItem = selectedImplementationItem;
			mappingControl.SelectedImplementationItem = selectedImplementationItem;

			UpdateProcess();
		}

		/// <summary>
		/// Shows the details of the selected node and then refreshes the buttons; the fault tree
		/// handler below does the same.
		/// </summary>
		private void operationTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (operationTree.SelectedNode is WSDLNode)
			{
				wsdlDetailControlOperation.LoadDetail((WSDLNode)operationTree.SelectedNode);
			}

			UpdateButtons();
		}

		private void faultTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (faultTree.SelectedNode is WSDLNode)
			{
				wsdlDetailControlFault.LoadDetail((WSDLNode)faultTree.SelectedNode);
			}

			UpdateButtons();
		}

		/// <summary>
		/// Works only for a flow object with an operation node selected; the change stays in
		/// currentlyAssigned until OK.
		/// </summary>
		private void buttonOperationAssign_Click(object sender, EventArgs e)
		{
			if (currentlyAssigned != null && operationTree.SelectedNode is WSDLOperationNode)
			{
				currentlyAssigned.Assigne((WSDLOperationNode)operationTree.SelectedNode);
				UpdateCurrentAssign();
			}
		}

		private void buttonFaultAssign_Click(object sender, EventArgs e)
		{
			if (currentlyAssigned != null && faultTree.SelectedNode is WSDLFaultNode)
			{
				currentlyAssigned.Assigne((WSDLFaultNode)faultTree.SelectedNode);
				UpdateCurrentAssign();
			}
		}

		private void buttonUnassign_Click(object sender, EventArgs e)
		{
			if (currentlyAssigned != null)
			{
				currentlyAssigned.Unassigne();
				UpdateCurrentAssign();
			}
		}

		/// <summary>
		/// buttonOK carries DialogResult.OK, so the dialog closes after this handler returns. It
		/// writes back the cloned suite, every listed pool, the link and the implementation
		/// changes. It then marks the Visio document as unsaved and rebuilds the menu and toolbar.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			visioDocument.DiagramImplementations.WsdlSuite = wsdlSuite;

			foreach (PoolItem poolItem in processComboBox.Items)
			{
				poolItem.Save();
			}

			if (currentlyAssigned != null)
			{
				currentlyAssigned.Save(wsdlSuite);
			}

			implementationsControl.SaveChanges();

			((Microsoft.Office.Interop.Visio.IVDocument)visioDocument.Document).Saved = false;
			VisioMenu.Instance.CreateRepositoryMainMenuAndToolbar();
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(22100);
		}

		/// <summary>
		/// Keeps the mapping control and the process selection in step with the chosen
		/// implementation; the next handler does the same from the mapping side.
		/// </summary>
		private void implementationsControl_SelectedImplementationChanged(ImplementationItem implementationItem)
		{
			mappingControl.SelectedImplementationItem = implementationItem;
			SelectProcess(implementationItem);
		}

		private void mappingControl_SelectedImplementationChanged(ImplementationItem implementationItem)
		{
			implementationsControl.SelectedImplementationItem = implementationItem;
			SelectProcess(implementationItem);
		}

		/// <summary>
		/// Selects the pool whose external id matches the implementation's process id and refreshes
		/// the fields. With no match, or no implementation, the selection stays as it is.
		/// </summary>
		private void SelectProcess(ImplementationItem implementationItem)
		{
			if (implementationItem != null && implementationItem.HasImplementation)
			{
				foreach (PoolItem poolItem in processComboBox.Items)
				{
					if (poolItem.Pool.GetProcess().GetExternalId() == implementationItem.Implementation.ExternalProcessId)
					{
						processComboBox.SelectedItem = poolItem;
						UpdateProcess();
					}
				}
			}
		}

		/// <summary>
		/// Runs on both OK and Cancel and saves the detail panel visibility into the static flags
		/// for the next dialog.
		/// </summary>
		private void BPELForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			showImportDetail = wsdlSuiteControl.ShowDetail;
			showOperationDetail = wsdlDetailControlOperation.ShowDetail;
			showFaultDetail = wsdlDetailControlFault.ShowDetail;
		}

		/// <summary>
		/// Empties both trees so UpdateTabs rebuilds them from the changed suite the next time
		/// their tab is selected.
		/// </summary>
		private void wsdlSuiteControl_WsdlSuiteChanged()
		{
			operationTree.Nodes.Clear();
			faultTree.Nodes.Clear();
		}

		/// <summary>
		/// Writes each keystroke into the selected pool item; nothing reaches the pool itself
		/// before OK.
		/// </summary>
		private void processNameTextBox_TextChanged(object sender, EventArgs e)
		{
			if (processComboBox.SelectedItem is PoolItem)
			{
				((PoolItem)processComboBox.SelectedItem).ProcessName = processNameTextBox.Text;
			}
		}

		/// <summary>
		/// A cleared type selection, which is null rather than a string, leaves the item's stored
		/// type unchanged.
		/// </summary>
		private void processTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (processComboBox.SelectedItem is PoolItem && processTypeComboBox.SelectedItem is System.String)
			{
				((PoolItem)processComboBox.SelectedItem).ProcessType = (string)processTypeComboBox.SelectedItem;
			}
		}

		private void targetNamespaceTextBox_TextChanged(object sender, EventArgs e)
		{
			if (processComboBox.SelectedItem is PoolItem)
			{
				((PoolItem)processComboBox.SelectedItem).TargetNamespace = targetNamespaceTextBox.Text;
			}
		}

		#endregion Event handlers

		#region ILocalizableForm implementation

		public string ResourceManagerBaseName
		{
			get { return @"PelvoLin.ProcessModeler.Addin.Interchange.BPEL.Resources.BPELForm"; }

		}

		public System.ComponentModel.IContainer Components
		{
			get { return components; }
		}

		#endregion ILocalizableForm implementation

		#region Component code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Static, so they are shared by every instance of this form and outlive each dialog.
		/// </summary>
		private static bool showImportDetail;
		private static bool showOperationDetail;
		private static bool showFaultDetail;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.TreeView faultTree;
		private System.Windows.Forms.TreeView operationTree;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOperationAssign;
		private System.Windows.Forms.Button buttonFaultAssign;
		private System.Windows.Forms.ComboBox processComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox processTypeComboBox;
		private System.Windows.Forms.TextBox processNameTextBox;
		private System.Windows.Forms.TextBox targetNamespaceTextBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox currentAssignTextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label processTypeLabel;
		private System.Windows.Forms.Label processNameLabel;
		private System.Windows.Forms.Label targetNamespaceLabel;
		private System.Windows.Forms.Button buttonOperationUnassign;
		private System.Windows.Forms.Button buttonFaultUnassign;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.TabPage tabPageMapping;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TabPage tabPageOperation;
		private System.Windows.Forms.TabPage tabPageFault;
		private System.Windows.Forms.TabPage tabPageImport;
		private System.Windows.Forms.TabPage tabPageProcessConfig;
		private System.Windows.Forms.TabPage tabPageProcessImpl;
		private ImplementationsControl implementationsControl;
		private MappingControl mappingControl;
		private WSDLSuiteControl wsdlSuiteControl;
		private System.Windows.Forms.Panel panelFaultMain;
		private System.Windows.Forms.Panel panelFaultTree;
		private System.Windows.Forms.Splitter splitterFault;
		private System.Windows.Forms.Panel panelFaultDetail;
		private WSDLDetailControl wsdlDetailControlFault;
		private System.Windows.Forms.Panel panelOperationMain;
		private System.Windows.Forms.Panel panelOperationTree;
		private System.Windows.Forms.Splitter splitterOperation;
		private System.Windows.Forms.Panel panelOperationDetail;
		private WSDLDetailControl wsdlDetailControlOperation;
		private System.Windows.Forms.TabControl tabControl;

		/// <summary>
		/// Source of the diagram implementations, the element model and the Visio document that OK
		/// updates.
		/// </summary>
		private VisioDocument visioDocument;

		#endregion Component code
	}
}
