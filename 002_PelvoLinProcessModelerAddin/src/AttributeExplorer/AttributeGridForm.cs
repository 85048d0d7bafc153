/*
 * Shows the attributes of the active Visio document in a tool window with three tabs: the diagram,
 * the selected element, and the process of a selected pool. Refresh reads the Visio selection,
 * reloads the diagram grid, and decides what the element tab shows: one BPMN element, the
 * invisible pool, a risk or control shape, or nothing. It then adds or removes the process tab and
 * redraws the header and description labels. The element tab's ImageIndex doubles as state that
 * UpdateHeader reads back, so UpdateElementTab must run before UpdateHeader. Key presses on the
 * tab control are forwarded to all three grids, and grid selection changes refresh the description
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GlacialComponents.Controls;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Addin.ImageLists;

using PelvoLin.ProcessModeler.Addin.RiskControl;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public class AttributeGridForm : Form
	{
		private VisibleVisioDocument visibleVisioDocument;
		/// <summary>
		/// Null whenever the element tab shows no single BPMN element, for example with several
		/// shapes, a non-BPMN shape, or a risk or control shape. Refresh compares it by reference
		/// to decide whether to switch tabs.
		/// </summary>
		private BPMNElement currentlySelectedElement = null;
		/// <summary>
		/// Besides supplying tab icons, its Risk, Control, SingleShape and MultipleShape indices
		/// act as markers of the element tab's state, which UpdateHeader checks.
		/// </summary>
		private BPMNElementImageList elementImageList = new BPMNElementImageList();

		private System.ComponentModel.IContainer components = null;
		private Label labelHeader2;
		private Label labelHeader;
		private TabControl tabControl;
		private TabPage tabPageDiagram;
		private TabPage tabPageElement;
		private TabPage tabPageProcess;
		private BPMNObjectAttributeGrid attributeGridDiagram;
		private BPMNObjectAttributeGrid attributeGridElement;
		private BPMNObjectAttributeGrid attributeGridProcess;
		private Panel panelDesc;
		private Splitter splitter;
		private Panel panelMain;
		private Label labelDescText;
		private Label labelDescHeader;
		private TextBox textBoxDesc;
		/// <summary>
		/// Shares tabPageElement with attributeGridElement; UpdateElementTab makes exactly one of
		/// the two visible.
		/// </summary>
		private RiskControlAttributeGrid riskControlAttributeGrid;

		//------------------------------------------------------------------------------------------
		// Constructor
		//------------------------------------------------------------------------------------------
		public AttributeGridForm(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;

			// Creates the grids, so it must run before they are touched; it also sets their
			// VisibleVisioDocument to null, which is why the assignments below come after it.
			InitializeComponent();

			this.attributeGridDiagram.VisibleVisioDocument = visibleVisioDocument;
			this.attributeGridElement.VisibleVisioDocument = visibleVisioDocument;
			this.attributeGridProcess.VisibleVisioDocument = visibleVisioDocument;

			attributeGridDiagram.Selection.SelectionChanged += new SourceGrid.RangeRegionChangedEventHandler(GridSelectionChanged);
			attributeGridElement.Selection.SelectionChanged += new SourceGrid.RangeRegionChangedEventHandler(GridSelectionChanged);
			attributeGridProcess.Selection.SelectionChanged += new SourceGrid.RangeRegionChangedEventHandler(GridSelectionChanged);

			tabPageDiagram.Text = CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.diagram");
			tabPageElement.Text = CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.element");
			tabPageProcess.Text = CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.process");

			// The designer's fixed ImageIndex values on the diagram and element tabs are replaced
			// by the Update*Tab methods on each Refresh.
			tabControl.ImageList = elementImageList.ImageList;

			labelDescHeader.Font = new Font(labelDescHeader.Font, FontStyle.Bold);
		}

		//------------------------------------------------------------------------------------------
		// CurrentlySelectedElement property
		//------------------------------------------------------------------------------------------
		public BPMNElement CurrentlySelectedElement
		{
			get { return currentlySelectedElement; }
		}

		//------------------------------------------------------------------------------------------
		// Refresh
		//------------------------------------------------------------------------------------------
		public void Refresh(bool showIfNotVisible, bool forceUpdate)
		{
			// Kept so that, after UpdateElementTab has replaced currentlySelectedElement, a change
			// of selection can be detected.
			BPMNElement oldSelectedElement = currentlySelectedElement;

			UpdateDiagramTab(forceUpdate);

			ArrayList selectedPMShapes = visibleVisioDocument.VisioDocumentHelper.GetSelectedPMShapes();
			// Example: one BPMN task gives counts 1 and 1, so that element is shown. An empty
			// selection gives 0 and 0, so the invisible pool is shown. One risk shape gives 0 and
			// 1, so null is passed and UpdateElementTab inspects the raw selection itself.
			ArrayList selectedShapes = visibleVisioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes(true);

			if (selectedPMShapes.Count == 1)
				UpdateElementTab(((PMShape)selectedPMShapes[0]).Element, forceUpdate);
			else if (selectedShapes.Count == 0)			// must be an invisible pool
				UpdateElementTab(visibleVisioDocument.Diagram.GetInvisiblePool(), forceUpdate);
			else
				UpdateElementTab(null, forceUpdate);

			// The process tab exists only while a pool is the current element; the Contains checks
			// keep it from being added twice.
			if (currentlySelectedElement is BPMNPool)
			{
				if (!this.tabControl.TabPages.Contains(tabPageProcess))
					this.tabControl.TabPages.Add(tabPageProcess);
			}
			else
			{
				if (this.tabControl.TabPages.Contains(tabPageProcess))
					this.tabControl.TabPages.Remove(tabPageProcess);
			}
			
			// Tabs are switched only when the element changes, so the user's tab choice survives
			// repeated refreshes of the same selection. With an empty selection the diagram tab is
			// chosen even though the element tab now holds the invisible pool.
			if (oldSelectedElement != currentlySelectedElement)
			{
				// select diagram tab if nothing is selected, element tab otherwise
				this.Enabled = false;
				if (selectedShapes.Count == 0)
					this.tabControl.SelectedTab = tabPageDiagram;
				else
					this.tabControl.SelectedTab = tabPageElement;
				this.Enabled = true;
				// otherwise forms stays unchanged after Enabled has been set to false and true again
				this.tabControl.SelectedTab.Refresh();
			}

			UpdateHeader();
			UpdateDescription();
			// Calls the parameterless Control.Refresh to repaint; it is not a recursive call to
			// this two-argument overload.
			this.Refresh();
		}

		//------------------------------------------------------------------------------------------
		// Reload
		//------------------------------------------------------------------------------------------
		public void Reload()
		{
			// Reloads each grid's current object without re-reading the Visio selection, then
			// redraws the header for whichever tab is selected.
			attributeGridDiagram.Reload();
			attributeGridElement.Reload();
			attributeGridProcess.Reload();
			UpdateHeader();
		}

		//------------------------------------------------------------------------------------------
		// UpdateDiagramTab
		//------------------------------------------------------------------------------------------
		private void UpdateDiagramTab(bool force)
		{
			// The icon and header are updated on every call; only the grid reload is skipped when
			// the same diagram object, compared by reference, is already loaded and force is
			// false.
			this.tabPageDiagram.ImageIndex = elementImageList.GetImageIndex(visibleVisioDocument.Diagram, visibleVisioDocument);
			UpdateHeader(visibleVisioDocument.Diagram);

			if (!force && attributeGridDiagram.BpmnObject == visibleVisioDocument.Diagram)
				return;

			attributeGridDiagram.Load(visibleVisioDocument.Diagram);
		}

		//------------------------------------------------------------------------------------------
		// UpdateElementTab
		//------------------------------------------------------------------------------------------
		private void UpdateElementTab(BPMNElement element, bool force)
		{
			// Both stay null unless no BPMN element is passed, exactly one shape is selected, the
			// RiskControl feature is licensed, and that shape's category is Risk or Control.
			Microsoft.Office.Interop.Visio.Shape riskShape = null;
			Microsoft.Office.Interop.Visio.Shape controlShape = null;

			if (element == null)
			{
				ArrayList selectedShapes = visibleVisioDocument.VisioDocumentHelper.GetSelectedShapesIncludingNonBpmnShapes(true);

				if (selectedShapes.Count == 1)
				{
					if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl) && VisioDocumentHelper.GetShapeTypeByShape((Microsoft.Office.Interop.Visio.Shape)selectedShapes[0]) == (int)PMShapeCategories.Risk)
					{
						riskShape = (Microsoft.Office.Interop.Visio.Shape)selectedShapes[0];
						tabPageElement.ImageIndex = elementImageList.Risk;
					}
					else if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl) && VisioDocumentHelper.GetShapeTypeByShape((Microsoft.Office.Interop.Visio.Shape)selectedShapes[0]) == (int)PMShapeCategories.Control)
					{
						controlShape = (Microsoft.Office.Interop.Visio.Shape)selectedShapes[0];
						tabPageElement.ImageIndex = elementImageList.Control;
					}
					else
					{
						tabPageElement.ImageIndex = elementImageList.SingleShape;
					}
				}
				else
				{
					// Reached for zero or several selected shapes when no element is given.
					tabPageElement.ImageIndex = elementImageList.MultipleShape;
				}
			}
			else
			{
				tabPageElement.ImageIndex = elementImageList.GetImageIndex(element);
			}

			// A risk or control shape hides the BPMN grid and shows the risk/control grid instead.
			this.attributeGridElement.Visible = (riskShape == null && controlShape == null);
			this.riskControlAttributeGrid.Visible = (riskShape != null || controlShape != null);

			// Risk and control shapes always reload, because currentlySelectedElement stays null
			// for them and cannot tell one risk shape from another.
			if (force || currentlySelectedElement != element || riskShape != null || controlShape != null)
			{
				currentlySelectedElement = element;  // currentlySelectedElement can not be modified by the grid activation below

				if (element == null)
				{
					if (riskShape != null)
						riskControlAttributeGrid.LoadRiskAttributes(visibleVisioDocument.RiskControlHelper.GetRiskId(riskShape), true);
					else if (controlShape != null)
						riskControlAttributeGrid.LoadControlsAttributes(visibleVisioDocument.RiskControlHelper.GetControlIds(controlShape), true);
					else
						attributeGridElement.Load(null);
				}
				else
				{
					attributeGridElement.Load(element);

					// The process grid is loaded only for pools; otherwise it keeps its old
					// content, and Refresh removes the tab.
					if (element is BPMNPool)
					{
						tabPageProcess.ImageIndex = elementImageList.GetImageIndex(((BPMNPool)element).GetProcess());
						attributeGridProcess.Load(((BPMNPool)element).GetProcess());
					}
				}
			}
			UpdateHeader();
		}

		private void tabControl_KeyUp(object sender, KeyEventArgs e)
		{
			// Escape and F2 go to all three grids, whichever tab is visible.
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.F2)
			{
				attributeGridDiagram.ProcessSpecialGridKey(e);
				attributeGridElement.ProcessSpecialGridKey(e);
				attributeGridProcess.ProcessSpecialGridKey(e);
			}
		}

		private void tabControl_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter arrives here as the character '\r' and is turned into a Keys.Return event, so
			// the grids handle it through the same ProcessSpecialGridKey path as Escape and F2.
			if (e.KeyChar == '\r')
			{
				KeyEventArgs kea = new KeyEventArgs(Keys.Return);
				attributeGridDiagram.ProcessSpecialGridKey(kea);
				attributeGridElement.ProcessSpecialGridKey(kea);
				attributeGridProcess.ProcessSpecialGridKey(kea);
			}
		}

		private void GridSelectionChanged(object sender, EventArgs e)
		{
			UpdateDescription();			
		}


		//------------------------------------------------------------------------------------------
		// UpdateHeader
		//------------------------------------------------------------------------------------------
		private void UpdateHeader(string elementType, string elementName, bool unnamedElement)
		{
			// Unnamed objects are drawn in gray italics; a new Font is built on each call, based
			// on the label's current font.
			labelHeader.Text = elementType;
			labelHeader2.Text = elementName;
			if (unnamedElement)
			{
				labelHeader2.Font = new Font(labelHeader2.Font, FontStyle.Italic);
				labelHeader2.ForeColor = Color.Gray;
			}
			else
			{
				labelHeader2.Font = new Font(labelHeader2.Font, FontStyle.Regular);
				labelHeader2.ForeColor = Color.Black;
			}
		}

		//------------------------------------------------------------------------------------------
		// UpdateHeader
		//------------------------------------------------------------------------------------------
		private void UpdateHeader(BPMNObject bpmnObject)
		{
			// The localized type name goes in the upper label and the display text in the lower
			// one.
			UpdateHeader(bpmnObject.LocalizedName, bpmnObject.DisplayText, bpmnObject.IsUnnamed());
		}

		//------------------------------------------------------------------------------------------
		// UpdateHeader
		//------------------------------------------------------------------------------------------
		private void UpdateHeader()
		{
			if (tabControl.SelectedTab == tabPageDiagram)
			{
				UpdateHeader(attributeGridDiagram.BpmnObject);
			}
			else if (tabControl.SelectedTab == tabPageElement)
			{
				// The ImageIndex set by UpdateElementTab tells which case the element tab is in;
				// any index other than the four markers means a BPMN element is loaded.
				if (tabPageElement.ImageIndex == elementImageList.Risk)
					UpdateHeader(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk"), string.Empty, false);
				else if (tabPageElement.ImageIndex == elementImageList.Control)
					UpdateHeader(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.control"), string.Empty, false);
				else if (tabPageElement.ImageIndex == elementImageList.SingleShape)
					UpdateHeader(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.no.bpmn.element"), string.Empty, false);
				else if (tabPageElement.ImageIndex == elementImageList.MultipleShape)
					UpdateHeader(CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.multiple.selection"), string.Empty, false);
				else
					UpdateHeader(attributeGridElement.BpmnObject);
			}
			else if (tabControl.SelectedTab == tabPageProcess)
			{
				UpdateHeader(attributeGridProcess.BpmnObject);
			}
			else
				UpdateHeader(null, null, false);
		}

		//------------------------------------------------------------------------------------------
		// UpdateDescription
		//------------------------------------------------------------------------------------------
		private void UpdateDescription()
		{
			// The element tab always reads the description from attributeGridElement, even while
			// riskControlAttributeGrid is the visible grid.
			if (tabControl.SelectedTab == tabPageDiagram)
			{
				labelDescHeader.Text = attributeGridDiagram.DescriptionHeader;
				labelDescText.Text = attributeGridDiagram.DescriptionText;
			}
			else if (tabControl.SelectedTab == tabPageElement)
			{
				labelDescHeader.Text = attributeGridElement.DescriptionHeader;
				labelDescText.Text = attributeGridElement.DescriptionText;
			}
			else if (tabControl.SelectedTab == tabPageProcess)
			{
				labelDescHeader.Text = attributeGridProcess.DescriptionHeader;
				labelDescText.Text = attributeGridProcess.DescriptionText;
			}
			else
			{
				labelDescHeader.Text = null;
				labelDescText.Text = null;
			}
		}

		/// <summary>
		/// Switching tabs changes which grid supplies the header and description, so both are
		/// redrawn.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateDescription();
			UpdateHeader();
		}


		/// <summary>
		/// Disposes the designer container along with the form; the child controls are disposed
		/// through the form's Controls collection by the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code

		//------------------------------------------------------------------------------------------
		// Windows Form Designer generated code
		//------------------------------------------------------------------------------------------
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeGridForm));
            this.labelHeader2 = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageDiagram = new System.Windows.Forms.TabPage();
            this.attributeGridDiagram = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.BPMNObjectAttributeGrid();
            this.tabPageElement = new System.Windows.Forms.TabPage();
            this.attributeGridElement = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.BPMNObjectAttributeGrid();
            this.riskControlAttributeGrid = new PelvoLin.ProcessModeler.Addin.RiskControl.RiskControlAttributeGrid();
            this.tabPageProcess = new System.Windows.Forms.TabPage();
            this.attributeGridProcess = new PelvoLin.ProcessModeler.Addin.AttributeExplorer.BPMNObjectAttributeGrid();
            this.panelDesc = new System.Windows.Forms.Panel();
            this.labelDescHeader = new System.Windows.Forms.Label();
            this.labelDescText = new System.Windows.Forms.Label();
            this.textBoxDesc = new System.Windows.Forms.TextBox();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelMain = new System.Windows.Forms.Panel();
            this.tabControl.SuspendLayout();
            this.tabPageDiagram.SuspendLayout();
            this.tabPageElement.SuspendLayout();
            this.tabPageProcess.SuspendLayout();
            this.panelDesc.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelHeader2
            // 
            this.labelHeader2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader2.Location = new System.Drawing.Point(8, 32);
            this.labelHeader2.Name = "labelHeader2";
            this.labelHeader2.Size = new System.Drawing.Size(264, 32);
            this.labelHeader2.TabIndex = 5;
            // 
            // labelHeader
            // 
            this.labelHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.Location = new System.Drawing.Point(8, 8);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(264, 24);
            this.labelHeader.TabIndex = 4;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageDiagram);
            this.tabControl.Controls.Add(this.tabPageElement);
            this.tabControl.Controls.Add(this.tabPageProcess);
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.Location = new System.Drawing.Point(1, 64);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(279, 349);
            this.tabControl.TabIndex = 6;
            this.tabControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tabControl_KeyUp);
            this.tabControl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tabControl_KeyPress);
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageDiagram
            // 
            this.tabPageDiagram.BackColor = System.Drawing.Color.Transparent;
            this.tabPageDiagram.Controls.Add(this.attributeGridDiagram);
            this.tabPageDiagram.ImageIndex = 21;
            this.tabPageDiagram.Location = new System.Drawing.Point(4, 22);
            this.tabPageDiagram.Name = "tabPageDiagram";
            this.tabPageDiagram.Size = new System.Drawing.Size(271, 323);
            this.tabPageDiagram.TabIndex = 0;
            this.tabPageDiagram.UseVisualStyleBackColor = true;
            // 
            // attributeGridDiagram
            // 
            this.attributeGridDiagram.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            this.attributeGridDiagram.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributeGridDiagram.Location = new System.Drawing.Point(0, 0);
            this.attributeGridDiagram.Name = "attributeGridDiagram";
            this.attributeGridDiagram.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.attributeGridDiagram.SelectionMode = SourceGrid.GridSelectionMode.Column;
            this.attributeGridDiagram.Size = new System.Drawing.Size(271, 323);
            this.attributeGridDiagram.TabIndex = 0;
            this.attributeGridDiagram.TabStop = true;
            this.attributeGridDiagram.ToolTipText = "";
            this.attributeGridDiagram.UserView = null;
            this.attributeGridDiagram.VisibleVisioDocument = null;
            // 
            // tabPageElement
            // 
            this.tabPageElement.Controls.Add(this.attributeGridElement);
            this.tabPageElement.Controls.Add(this.riskControlAttributeGrid);
            this.tabPageElement.ImageIndex = 20;
            this.tabPageElement.Location = new System.Drawing.Point(4, 22);
            this.tabPageElement.Name = "tabPageElement";
            this.tabPageElement.Size = new System.Drawing.Size(271, 323);
            this.tabPageElement.TabIndex = 1;
            this.tabPageElement.UseVisualStyleBackColor = true;
            // 
            // attributeGridElement
            // 
            this.attributeGridElement.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            this.attributeGridElement.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributeGridElement.Location = new System.Drawing.Point(0, 0);
            this.attributeGridElement.Name = "attributeGridElement";
            this.attributeGridElement.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.attributeGridElement.SelectionMode = SourceGrid.GridSelectionMode.Column;
            this.attributeGridElement.Size = new System.Drawing.Size(271, 323);
            this.attributeGridElement.TabIndex = 0;
            this.attributeGridElement.TabStop = true;
            this.attributeGridElement.ToolTipText = "";
            this.attributeGridElement.UserView = null;
            this.attributeGridElement.VisibleVisioDocument = null;
            // 
            // riskControlAttributeGrid
            // 
            this.riskControlAttributeGrid.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            this.riskControlAttributeGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.riskControlAttributeGrid.Location = new System.Drawing.Point(0, 0);
            this.riskControlAttributeGrid.Name = "riskControlAttributeGrid";
            this.riskControlAttributeGrid.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.riskControlAttributeGrid.SelectionMode = SourceGrid.GridSelectionMode.Column;
            this.riskControlAttributeGrid.Size = new System.Drawing.Size(271, 323);
            this.riskControlAttributeGrid.TabIndex = 4;
            this.riskControlAttributeGrid.TabStop = true;
            this.riskControlAttributeGrid.ToolTipText = "";
            this.riskControlAttributeGrid.UserView = null;
            this.riskControlAttributeGrid.VisibleVisioDocument = null;
            // 
            // tabPageProcess
            // 
            this.tabPageProcess.Controls.Add(this.attributeGridProcess);
            this.tabPageProcess.ImageIndex = 23;
            this.tabPageProcess.Location = new System.Drawing.Point(4, 22);
            this.tabPageProcess.Name = "tabPageProcess";
            this.tabPageProcess.Size = new System.Drawing.Size(271, 323);
            this.tabPageProcess.TabIndex = 2;
            this.tabPageProcess.UseVisualStyleBackColor = true;
            // 
            // attributeGridProcess
            // 
            this.attributeGridProcess.ClipboardMode = SourceGrid.ClipboardMode.Copy;
            this.attributeGridProcess.Dock = System.Windows.Forms.DockStyle.Fill;
            this.attributeGridProcess.Location = new System.Drawing.Point(0, 0);
            this.attributeGridProcess.Name = "attributeGridProcess";
            this.attributeGridProcess.OptimizeMode = SourceGrid.CellOptimizeMode.ForRows;
            this.attributeGridProcess.SelectionMode = SourceGrid.GridSelectionMode.Column;
            this.attributeGridProcess.Size = new System.Drawing.Size(271, 323);
            this.attributeGridProcess.TabIndex = 0;
            this.attributeGridProcess.TabStop = true;
            this.attributeGridProcess.ToolTipText = "";
            this.attributeGridProcess.UserView = null;
            this.attributeGridProcess.VisibleVisioDocument = null;
            // 
            // panelDesc
            // 
            this.panelDesc.Controls.Add(this.labelDescHeader);
            this.panelDesc.Controls.Add(this.labelDescText);
            this.panelDesc.Controls.Add(this.textBoxDesc);
            this.panelDesc.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelDesc.Location = new System.Drawing.Point(0, 415);
            this.panelDesc.Name = "panelDesc";
            this.panelDesc.Size = new System.Drawing.Size(280, 150);
            this.panelDesc.TabIndex = 7;
            // 
            // labelDescHeader
            // 
            this.labelDescHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDescHeader.Location = new System.Drawing.Point(2, 1);
            this.labelDescHeader.Name = "labelDescHeader";
            this.labelDescHeader.Size = new System.Drawing.Size(276, 19);
            this.labelDescHeader.TabIndex = 1;
            // 
            // labelDescText
            // 
            this.labelDescText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDescText.Location = new System.Drawing.Point(2, 21);
            this.labelDescText.Name = "labelDescText";
            this.labelDescText.Size = new System.Drawing.Size(276, 128);
            this.labelDescText.TabIndex = 0;
            // 
            // textBoxDesc
            // 
            this.textBoxDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDesc.Location = new System.Drawing.Point(1, 0);
            this.textBoxDesc.Multiline = true;
            this.textBoxDesc.Name = "textBoxDesc";
            this.textBoxDesc.ReadOnly = true;
            this.textBoxDesc.Size = new System.Drawing.Size(278, 150);
            this.textBoxDesc.TabIndex = 2;
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter.Location = new System.Drawing.Point(0, 411);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(280, 4);
            this.splitter.TabIndex = 4;
            this.splitter.TabStop = false;
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.tabControl);
            this.panelMain.Controls.Add(this.labelHeader2);
            this.panelMain.Controls.Add(this.labelHeader);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(280, 411);
            this.panelMain.TabIndex = 8;
            // 
            // AttributeGridForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 565);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeGridForm";
            this.Text = "AttributeGridForm";
            this.tabControl.ResumeLayout(false);
            this.tabPageDiagram.ResumeLayout(false);
            this.tabPageElement.ResumeLayout(false);
            this.tabPageProcess.ResumeLayout(false);
            this.panelDesc.ResumeLayout(false);
            this.panelDesc.PerformLayout();
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
