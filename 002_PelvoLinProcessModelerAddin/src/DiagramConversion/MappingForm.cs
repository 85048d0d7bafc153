/*
 * Dialog that maps each master used in a Visio drawing to one of the BPMN shape types in
 * listViewBPMN, optionally refined by property rules, before the drawing is converted. The
 * constructor opens the stencil and indexes the drawing's masters and shapes by master BaseID. It
 * then loads the default mapping definitions, which rebuilds the tree of MappingRootNode items
 * from the DiagramConverter. Selecting a tree node drives the shape preview and the list and combo
 * selections, and choosing a list item or combo value writes back into that node's MappingEntry.
 * The assignDisabled flag blocks those write-backs while combos are refilled in code, and
 * MappingsSaved tracks unsaved edits and the Save button state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Layout;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	#region class MappingForm
	/// <summary>
	/// Interaction description of MappingForm
	/// </summary>
	public class MappingForm : Form, ILocalizableForm, IMappingImageIndexUpdater
	{
		/// <summary>
		/// Keys looked up through GetFormResourceString in the form's own resource set, named by
		/// ResourceManagerBaseName. The KEYS_CONTEXT_* keys label the items of the context menus
		/// built on right click.
		/// </summary>
		private const string KEYS_REMOVE_TEXT = "remove.text";
		private const string KEYS_QUESTION_RESET_ALL = "question.resetall";
		private const string KEYS_QUESTION_RESET_ALL_TITLE = "question.resetall.title";
		private const string KEYS_QUESTION_SAVEMAPPINGS = "question.savemappings";
		private const string KEYS_QUESTION_SAVEMAPPINGS_TO = "question.savemappings.to";
		private const string KEYS_QUESTION_SAVEMAPPINGS_TITLE = "question.savemappings.title";
		private const string KEYS_QUESTION_LOOSECHANGES = "question.loosechanges";
		private const string KEYS_PREVEIW_SIZE_TEXT = "preview.size.text";
		private const string KEYS_MAPPINGFILE_TEXT = "mappingfile.text";
		private const string KEYS_CONTEXT_ADD_PROPERTY_RULE_TEXT = "context.addpropertyrule.text";
		private const string KEYS_CONTEXT_EDIT_PROPERTY_RULE_TEXT = "context.editpropertyrule.text";
		private const string KEYS_CONTEXT_REMOVE_PROPERTY_RULE_TEXT = "context.removepropertyrule.text";
		private const string KEYS_CONTEXT_REMOVE_ALL_PROPERTY_RULES_TEXT = "context.removeallpropertyrules.text";
		private const string KEYS_CONTEXT_RESET_TEXT = "context.reset.text";
		private const string KEYS_CONTEXT_PROPERTY_RULE_UP_TEXT = "context.propertyruleup.text";
		private const string KEYS_CONTEXT_PROPERTY_RULE_DOWN_TEXT = "context.propertyruledown.text";
		private const string KEYS_CONTEXT_CREATE_PROPERTY_RULE_FROM_SHAPE = "context.createpropertyrulefromshape.text";
		private const string KEYS_CONTEXT_GOTO = "context.goto.text";

		#region Member variables

		/// <summary>
		/// Container released in Dispose; the tooltip created in InitializeComponent is owned by
		/// it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.GroupBox groupBoxMapping;
		private System.Windows.Forms.PictureBox pictureBoxBPMN;
		private System.Windows.Forms.PictureBox pictureBoxDrawing;
		private System.Windows.Forms.ListView listViewBPMN;
		private System.Windows.Forms.ColumnHeader columnHeaderBPMNTitle;
		private FormResourceManager formResourceManager;
		private System.Windows.Forms.Label labelBlank2;
		private System.Windows.Forms.Label labelBlank;
		/// <summary>
		/// Picture of the shape currently previewed. UpdatePictureBoxDrawing wraps its Handle in a
		/// Metafile. It is null when no shape is previewed or when reading shape.Picture threw.
		/// </summary>
		private stdole.IPictureDisp pictureDrawing;
		/// <summary>
		/// Visio document whose masters and page shapes are listed for mapping.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Document drawing;
		private System.Windows.Forms.Button buttonConvert;
		private System.Windows.Forms.Label labelProp1;
		private System.Windows.Forms.Label labelProp2;
		private System.Windows.Forms.ComboBox comboBoxCustomProp1;
		private System.Windows.Forms.ComboBox comboBoxCustomProp2;
		private System.Windows.Forms.Button buttonResetAllMappings;
		private System.Windows.Forms.GroupBox groupBoxMappingFile;
		private System.Windows.Forms.RadioButton radioButtonCreateNew;
		private System.Windows.Forms.TextBox textBoxMappingFile;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.RadioButton radioButtonUseDefault;
		private System.Windows.Forms.RadioButton radioButtonLoadFile;
		private System.Windows.Forms.TreeView treeViewDrawing;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelPreview;
		private PelvoLin.ProcessModeler.Addin.Layout.LayoutControl layoutControl;
		private System.Windows.Forms.GroupBox groupBoxLayout;
		// members
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		/// <summary>
		/// Universal names (NameU) of stencil masters 1 to 15, collected in OpenStencil.
		/// </summary>
		private ArrayList bpmnMasters = new ArrayList();
		/// <summary>
		/// Keyed by master BaseID. Each value is the Master with the shortest Name among the
		/// drawing's masters sharing that BaseID; see LoadDrawing.
		/// </summary>
		private Hashtable drawingMasters = new Hashtable();
		/// <summary>
		/// Keyed by master BaseID. Each value is an ArrayList of the page shapes whose master has
		/// that BaseID. A master with no placed shape has no key here, so lookups can return null.
		/// </summary>
		private Hashtable drawingShapes = new Hashtable();
		private DiagramConverter diagramConverter;
		/// <summary>
		/// Initial size and position of pictureBoxBPMN, captured in the constructor. Both previews
		/// are fitted and centred inside this box; only their left edges differ.
		/// </summary>
		private int pictureBoxWidth;
		private int pictureBoxHeight;
		private int pictureBoxTop;
		private int pictureBoxLeftDrawing;
		private int pictureBoxLeftBpmn;
		/// <summary>
		/// Set when the first stencil lookup in OpenStencil throws; CloseStencil then closes the
		/// stencil when the form closes.
		/// </summary>
		private bool closeStencilAfterCloseForm = false;
		/// <summary>
		/// Image list index of the remove icon. It is used for list item 0 and for tree nodes whose
		/// ShapeTypeId is 0.
		/// </summary>
		private int removeIconIndex = 0;
		/// <summary>
		/// While true, AssignMapping and both combo SelectedIndexChanged handlers do nothing. It is
		/// set around SelectedIndex changes made in code, so refilling a combo does not overwrite
		/// the selected entry's custom properties.
		/// </summary>
		private bool assignDisabled = false;
		/// <summary>
		/// Position in the selected node's Shapes of the shape being previewed.
		/// ShowNextDrawingPreview advances it, and UpdatePictureBoxDrawing wraps it to 0 once it
		/// reaches Shapes.Count.
		/// </summary>
		private int previewDrawingShapeIndex = 0;
		/// <summary>
		/// Rule node whose tooltip text was built last, so MouseMove rebuilds the text only when
		/// the hovered node changes.
		/// </summary>
		private TreeNode lastNode = null;
		/// <summary>
		/// Shape shown in the drawing preview. It is the target of the Goto and
		/// create-rule-from-shape menu items, and null when nothing is previewed.
		/// </summary>
		private Microsoft.Office.Interop.Visio.Shape currentPreviewShape = null;
		/// <summary>
		/// Backing field of MappingsSaved; change it only through that property so the Save button
		/// stays in step.
		/// </summary>
		private bool mappingsSaved = false;
		/// <summary>
		/// Source the current mappings came from. UpdateMappingDefinitionsControls mirrors it in
		/// the three radio buttons.
		/// </summary>
		private MappingDefinitionsType currentMappingDefinitionsType = MappingDefinitionsType.Default;
		private enum MappingDefinitionsType {Default, CreateNew, LoadFile};

		#endregion

		#region Constructor

		/// <summary>
		/// Builds the form for one drawing. The mapping state is read from and written to the given
		/// converter.
		/// </summary>
		public MappingForm(Microsoft.Office.Interop.Visio.Document drawing, DiagramConverter diagramConverter)
		{
			// member variables set
			this.drawing = drawing;
			this.diagramConverter = diagramConverter;

			// Required for Windows Form Designer support
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			// Localization must run before GetFormResourceString is used for the remove item text
			// below; until then the resource manager is null and empty strings are returned.
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

			// Add remove icon manually
			this.removeIconIndex = this.elementImageList.AddIcon(new Icon(this.GetType(), "Icons.remove.ico"));

			// Initialize list view of supported BPMN shapes
			this.listViewBPMN.SmallImageList = this.elementImageList.ImageList;
			// List positions double as ShapeTypeId values. Item 0 is the remove entry (ShapeTypeId
			// 0) and items 1 to 15 follow the order below. The switch cases in both
			// UpdateCustomProperties methods (1-3 events, 4 task, 5-6 subprocesses, 7 gateway, 14
			// pool, 15 lane) and the Elements.<index>.png preview resources depend on this order.
			this.listViewBPMN.Items.Clear();
			this.listViewBPMN.Items.Add(new ListViewItem(GetFormResourceString(KEYS_REMOVE_TEXT), this.removeIconIndex));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.start"), this.elementImageList.StartEvent));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.intermediate"), this.elementImageList.IntermediateEvent));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.event.end"), this.elementImageList.EndEvent));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.task"), this.elementImageList.Task));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.collapsed"), this.elementImageList.SubProcessCollapsed));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.subprocess.expanded"), this.elementImageList.SubProcessExpanded));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.flow.activity.gateway"), this.elementImageList.Gateway));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.connecting.sequence"), this.elementImageList.SequenceFlow));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.connecting.message"), this.elementImageList.MessageFlow));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.annotation"), this.elementImageList.TextAnnotation));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.association"), this.elementImageList.Association));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.dataobject"), this.elementImageList.DataObject));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.artifact.group"), this.elementImageList.Group));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.pool"), this.elementImageList.Pool));
			this.listViewBPMN.Items.Add(new ListViewItem(CoreResourceHelper.Instance.GetStringValue("shape.swimlane.lane"), this.elementImageList.Lane));

			// Initialize mapping treeview with imagelist
			this.treeViewDrawing.ImageList = this.elementImageList.ImageList;

			// Other initial values
			this.pictureBoxWidth = this.pictureBoxBPMN.Width;
			this.pictureBoxHeight = this.pictureBoxBPMN.Height;
			this.pictureBoxTop = this.pictureBoxBPMN.Top;
			// The sizes are captured before any preview resizes the picture boxes, because later
			// fitting always starts from these original bounds.
			this.pictureBoxLeftDrawing = this.pictureBoxDrawing.Left;
			this.pictureBoxLeftBpmn = this.pictureBoxBPMN.Left;

			// Order matters: LoadDrawing fills drawingMasters and drawingShapes, which
			// SetMappingDefinitionsType reads when it rebuilds the tree via UpdateMappings.
			this.OpenStencil();
			this.LoadDrawing();
			// force is true so the default mappings load without the unsaved changes prompt. This
			// also builds the tree and marks the mappings saved.
			this.SetMappingDefinitionsType(MappingDefinitionsType.Default, true);

			if (this.treeViewDrawing.Nodes.Count > 0)
			{
				this.treeViewDrawing.SelectedNode = this.treeViewDrawing.Nodes[0];
			}

			// The layout group is shown only when the license allows the Convenience feature.
			this.groupBoxLayout.Visible = LicenseManager.GetInstance().IsExecutable(Feature.Convenience);
		}

		#endregion

		#region Properties

		public string ResourceManagerBaseName
		{
			get {return "PelvoLin.ProcessModeler.Addin.DiagramConversion.Resources.MappingForm";}
		}

		public IContainer Components
		{
			get {return this.components;}
		}

		/// <summary>
		/// Provides a resource string from the form-owned FormResourceManager instance 
		/// </summary>
		/// <param name="key">Resource key string</param>
		/// <returns>Resource string value</returns>
		public string GetFormResourceString(string key)
		{
			// Gives an empty string when localization produced no resource manager; otherwise
			// gives whatever GetStringValueOrNull returns for the key.
			if (this.formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrNull(key);
			}
			else
			{
				return "";
			}
		}

		public LayoutControl LayoutControl
		{
			get {return this.layoutControl;}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing == true && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Indexes the drawing in two tables keyed by master BaseID. When masters share a BaseID,
		/// the one with the shorter Name wins: for example, masters named "Process" and
		/// "Process.12" keep "Process", because 7 is less than 10. Shapes are taken from each
		/// page's Shapes collection, and shapes without a master are skipped.
		/// </summary>
		private void LoadDrawing()
		{
			// get masters used in drawing
			this.drawingMasters.Clear();
			foreach (Microsoft.Office.Interop.Visio.Master master in this.drawing.Masters)
			{
				if ( ! this.drawingMasters.Contains(master.BaseID)
					|| master.Name.Length < ((Microsoft.Office.Interop.Visio.Master)this.drawingMasters[master.BaseID]).Name.Length)
				{
					// use the shortest name for each master
					this.drawingMasters[master.BaseID] = master;
				}
			}

			// get shapes used in drawing
			this.drawingShapes.Clear();
			foreach (Microsoft.Office.Interop.Visio.Page page in this.drawing.Pages)
			{
				foreach (Microsoft.Office.Interop.Visio.Shape shape in page.Shapes)
				{
					if (shape.Master != null)
					{
						string baseId = shape.Master.BaseID;
						if ( ! this.drawingShapes.Contains(baseId))
						{
							this.drawingShapes.Add(baseId, new ArrayList());
						}
						((ArrayList)this.drawingShapes[baseId]).Add(shape);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree with one MappingRootNode per drawingMasters value, in Hashtable
		/// enumeration order. With reset set, every node gets a null entry and the converter's
		/// stored mappings are ignored. Otherwise the converter's entry for the master is used. The
		/// shape list may be null for masters with no placed shape. The form passes itself as the
		/// image index updater.
		/// </summary>
		private void UpdateMappings(bool reset)
		{
			this.treeViewDrawing.Nodes.Clear();

			foreach (Microsoft.Office.Interop.Visio.Master master in this.drawingMasters.Values)
			{
				// load mappings
				MappingRootEntry entry = reset ? null : this.diagramConverter.GetMapping(master);
				MappingNode node = new MappingRootNode(master, entry, (ArrayList)this.drawingShapes[master.BaseID], this);
				this.treeViewDrawing.Nodes.Add(node);
			}

			if (this.treeViewDrawing.Nodes.Count > 0)
			{
				this.treeViewDrawing.SelectedNode = this.treeViewDrawing.Nodes[0];
			}

			// The layout control is reloaded from the converter so it matches the mapping source
			// just loaded.
			this.layoutControl.LayoutSetting = this.diagramConverter.LayoutSetting;
		}

		/// <summary>
		/// Chooses the node icon from ShapeTypeId: -1 means unmapped and shows Unknown, and 0 means
		/// remove. Any other value goes through the image list; for example, ShapeTypeId 4 (the
		/// Task list item) shows GetImageIndex(4). The same index is used for the selected state so
		/// the icon does not change on selection.
		/// </summary>
		public void UpdateMappingNodeImageIndex(MappingNode mappingNode)
		{
			int index;
			if (mappingNode.MappingEntry.ShapeTypeId == -1)
			{
				index = this.elementImageList.Unknown;
			}
			else if (mappingNode.MappingEntry.ShapeTypeId == 0)
			{
				index = this.removeIconIndex;
			}
			else
			{
				index = this.elementImageList.GetImageIndex(mappingNode.MappingEntry.ShapeTypeId);
			}
			mappingNode.ImageIndex = index;
			mappingNode.SelectedImageIndex = index;
		}

		/// <summary>
		/// Sends each root node's entry to the converter, then the layout setting. Returns true if
		/// any UpdateMapping call or the layout comparison reports a change.
		/// </summary>
		private bool UpdateMappingsToConverter()
		{
			bool mappingsChanged = false;
			foreach (TreeNode node in this.treeViewDrawing.Nodes)
			{
				if (node is MappingRootNode)
				{
					// The call stands left of || so every root entry is still sent after an
					// earlier change was found.
					mappingsChanged = this.diagramConverter.UpdateMapping(((MappingRootNode)node).MappingRootEntry) || mappingsChanged;
				}
			}

			if ( ! this.diagramConverter.LayoutSetting.Equals(this.layoutControl.LayoutSetting))
			{
				this.diagramConverter.LayoutSetting = this.layoutControl.LayoutSetting;
				mappingsChanged = true;
			}

			return mappingsChanged;
		}

		// calculate proportional BPMN-image size
		private void UpdatePictureBoxBPMN()
		{
			// Cleared first, so having no selection or selecting the remove item (index 0) leaves
			// the BPMN preview empty.
			this.pictureBoxBPMN.Image = null;
			if (this.listViewBPMN.SelectedIndices.Count == 1)
			{
				int index = this.listViewBPMN.SelectedIndices[0];
				if (index == 0)
				{
					return;
				}
				this.pictureBoxBPMN.Image = new Bitmap(this.GetType(), "Elements." + index + ".png");
				// Images smaller than the box in both directions are shown at natural size.
				// Otherwise the box goes back to full size and the side with the larger overflow
				// ratio is fitted. For example, a 100x80 box and a 200x80 image give ratios 2.0
				// and 1.0, so the width stays 100 and the height becomes 100*80/200 = 40. Equal
				// ratios keep the full box.
				if (this.pictureBoxBPMN.Image.Width < this.pictureBoxWidth && this.pictureBoxBPMN.Image.Height < this.pictureBoxHeight)
				{
					this.pictureBoxBPMN.Width = this.pictureBoxBPMN.Image.Width;
					this.pictureBoxBPMN.Height = this.pictureBoxBPMN.Image.Height;
				}
				else
				{
					this.pictureBoxBPMN.Width = this.pictureBoxWidth;
					this.pictureBoxBPMN.Height = this.pictureBoxHeight;
					double ratioWidth = (double)this.pictureBoxBPMN.Image.Width / (double)this.pictureBoxBPMN.Width;
					double ratioHeight = (double)this.pictureBoxBPMN.Image.Height / (double)this.pictureBoxBPMN.Height;
					if (ratioWidth > ratioHeight)
					{
						this.pictureBoxBPMN.Height = this.pictureBoxBPMN.Width * this.pictureBoxBPMN.Image.Height / this.pictureBoxBPMN.Image.Width;
					}
					else if (ratioWidth < ratioHeight)
					{
						this.pictureBoxBPMN.Width = this.pictureBoxBPMN.Height * this.pictureBoxBPMN.Image.Width / this.pictureBoxBPMN.Image.Height;
					}
				}
				// Centres the resized box within the original box area, using integer division.
				this.pictureBoxBPMN.Left = this.pictureBoxLeftBpmn + (this.pictureBoxWidth - this.pictureBoxBPMN.Width) / 2;
				this.pictureBoxBPMN.Top = this.pictureBoxTop + (this.pictureBoxHeight - this.pictureBoxBPMN.Height) / 2;
			}
		}

		// calculate proportional Drawing-image size
		private void UpdatePictureBoxDrawing()
		{
			// All preview state is reset first. A selection that is not a MappingNode, or a node
			// without shapes, therefore leaves an empty preview and an empty size label.
			this.currentPreviewShape = null;
			this.pictureDrawing = null;
			this.pictureBoxDrawing.Image = null;
			this.labelPreview.Text = string.Empty;
			if (this.treeViewDrawing.SelectedNode is MappingNode)
			{
				MappingNode selectedMappingNode = (MappingNode)this.treeViewDrawing.SelectedNode;
				if (selectedMappingNode.Shapes.Count > 0)
				{
					Microsoft.Office.Interop.Visio.Shape shape;
					// Wraps past the last shape. For example, with 3 shapes, index 3 becomes 0, so
					// repeated clicks cycle through them.
					if (this.previewDrawingShapeIndex >= selectedMappingNode.Shapes.Count)
					{
						this.previewDrawingShapeIndex = 0;
					}
					shape = (Microsoft.Office.Interop.Visio.Shape)selectedMappingNode.Shapes[this.previewDrawingShapeIndex];
					// Set before the Picture read, so a shape whose picture cannot be read still
					// counts as previewed for the size label and the context menu.
					this.currentPreviewShape = shape;
					try
					{
						this.pictureDrawing = shape.Picture;
					}
					catch
					{
						this.pictureDrawing = null;
					}

					// update size label or hide it for 1D shapes
					if (Is1DMaster(selectedMappingNode.Master))
					{
						this.labelPreview.Text = string.Empty;
					}
					else
					{
						// Size is read through the registry's sizeWidth and sizeHeight rule
						// property definitions and rounded to four decimals for the label.
						double sizeWidth = (double)RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeWidth").GetValue(this.currentPreviewShape);
						double sizeHeight = (double)RulePropertyDefRegistry.Instance.GetRulePropertyDef("sizeHeight").GetValue(this.currentPreviewShape);
						this.labelPreview.Text = string.Format(GetFormResourceString(KEYS_PREVEIW_SIZE_TEXT), Math.Round(sizeWidth, 4), Math.Round(sizeHeight, 4));
					}
				}
			}
			if (this.pictureDrawing != null)
			{
				// The picture handle is wrapped as a Metafile with deleteEmf false, so disposing
				// the Metafile does not delete the handle.
				IntPtr myHandle = new IntPtr(this.pictureDrawing.Handle);
				Metafile newMetafile = new Metafile(myHandle, false);
				this.pictureBoxDrawing.Image = newMetafile;
				if (newMetafile.Width < this.pictureBoxWidth && newMetafile.Height < this.pictureBoxHeight)
				{
					this.pictureBoxDrawing.Width = newMetafile.Width;
					this.pictureBoxDrawing.Height = newMetafile.Height;
				}
				else
				{
					this.pictureBoxDrawing.Width = this.pictureBoxWidth;
					this.pictureBoxDrawing.Height = this.pictureBoxHeight;
					double ratioWidth = (double)newMetafile.Width / (double)this.pictureBoxDrawing.Width;
					double ratioHeight = (double)newMetafile.Height / (double)this.pictureBoxDrawing.Height;
					if (ratioWidth > ratioHeight)
					{
						// Same fit as the BPMN preview, but the computed side is kept at 2 pixels
						// or more so that very flat shapes stay visible. For example, a 100x80 box
						// and a 500x2 metafile give height Max(2, 100*2/500 = 0) = 2.
						this.pictureBoxDrawing.Height = Math.Max(2, this.pictureBoxDrawing.Width * newMetafile.Height / newMetafile.Width);
					}
					else if (ratioWidth < ratioHeight)
					{
						this.pictureBoxDrawing.Width = Math.Max(2, this.pictureBoxDrawing.Height * newMetafile.Width / newMetafile.Height);
					}
				}
				this.pictureBoxDrawing.Left = this.pictureBoxLeftDrawing + (this.pictureBoxWidth - this.pictureBoxDrawing.Width) / 2;
				this.pictureBoxDrawing.Top = this.pictureBoxTop + (this.pictureBoxHeight - this.pictureBoxDrawing.Height) / 2;

			}
		}

		/// <summary>
		/// Moves to the next shape of the same mapping; UpdatePictureBoxDrawing handles the wrap
		/// back to 0.
		/// </summary>
		private void ShowNextDrawingPreview()
		{
			this.previewDrawingShapeIndex++;
			this.UpdatePictureBoxDrawing();
		}

		#endregion

		#region InitializeComponent
		/// <summary>
		/// Creates and wires the controls; texts, sizes and positions come from the form resources
		/// through ApplyResources. The three radio buttons have AutoCheck off, so only
		/// UpdateMappingDefinitionsControls changes their checked state. labelBlank shares the
		/// drawing preview's click handlers. Convert and Close carry DialogResult OK and Cancel, so
		/// the form closes after their handlers run.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingForm));
			LayoutSetting ls1 = new PelvoLin.ProcessModeler.Addin.LayoutSetting();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonResetAllMappings = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonConvert = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.labelProp1 = new System.Windows.Forms.Label();
			this.labelProp2 = new System.Windows.Forms.Label();
			this.radioButtonCreateNew = new System.Windows.Forms.RadioButton();
			this.radioButtonUseDefault = new System.Windows.Forms.RadioButton();
			this.radioButtonLoadFile = new System.Windows.Forms.RadioButton();
			this.textBoxMappingFile = new System.Windows.Forms.TextBox();
			this.buttonSave = new System.Windows.Forms.Button();
			this.pictureBoxDrawing = new System.Windows.Forms.PictureBox();
			this.groupBoxMapping = new System.Windows.Forms.GroupBox();
			this.labelPreview = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.treeViewDrawing = new System.Windows.Forms.TreeView();
			this.comboBoxCustomProp2 = new System.Windows.Forms.ComboBox();
			this.comboBoxCustomProp1 = new System.Windows.Forms.ComboBox();
			this.listViewBPMN = new System.Windows.Forms.ListView();
			this.columnHeaderBPMNTitle = new System.Windows.Forms.ColumnHeader();
			this.pictureBoxBPMN = new System.Windows.Forms.PictureBox();
			this.labelBlank2 = new System.Windows.Forms.Label();
			this.labelBlank = new System.Windows.Forms.Label();
			this.groupBoxMappingFile = new System.Windows.Forms.GroupBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.layoutControl = new PelvoLin.ProcessModeler.Addin.Layout.LayoutControl();
			this.groupBoxLayout = new System.Windows.Forms.GroupBox();
			this.panelButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDrawing)).BeginInit();
			this.groupBoxMapping.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBPMN)).BeginInit();
			this.groupBoxMappingFile.SuspendLayout();
			this.groupBoxLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonResetAllMappings);
			this.panelButtons.Controls.Add(this.buttonHelp);
			this.panelButtons.Controls.Add(this.buttonClose);
			this.panelButtons.Controls.Add(this.buttonConvert);
			resources.ApplyResources(this.panelButtons, "panelButtons");
			this.panelButtons.Name = "panelButtons";
			// 
			// buttonResetAllMappings
			// 
			resources.ApplyResources(this.buttonResetAllMappings, "buttonResetAllMappings");
			this.buttonResetAllMappings.Name = "buttonResetAllMappings";
			this.toolTip.SetToolTip(this.buttonResetAllMappings, resources.GetString("buttonResetAllMappings.ToolTip"));
			this.buttonResetAllMappings.Click += new System.EventHandler(this.buttonResetAllMappings_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.toolTip.SetToolTip(this.buttonHelp, resources.GetString("buttonHelp.ToolTip"));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Name = "buttonClose";
			this.toolTip.SetToolTip(this.buttonClose, resources.GetString("buttonClose.ToolTip"));
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonConvert
			// 
			resources.ApplyResources(this.buttonConvert, "buttonConvert");
			this.buttonConvert.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonConvert.Name = "buttonConvert";
			this.toolTip.SetToolTip(this.buttonConvert, resources.GetString("buttonConvert.ToolTip"));
			this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// labelProp1
			// 
			resources.ApplyResources(this.labelProp1, "labelProp1");
			this.labelProp1.Name = "labelProp1";
			this.toolTip.SetToolTip(this.labelProp1, resources.GetString("labelProp1.ToolTip"));
			// 
			// labelProp2
			// 
			resources.ApplyResources(this.labelProp2, "labelProp2");
			this.labelProp2.Name = "labelProp2";
			this.toolTip.SetToolTip(this.labelProp2, resources.GetString("labelProp2.ToolTip"));
			// 
			// radioButtonCreateNew
			// 
			this.radioButtonCreateNew.AutoCheck = false;
			resources.ApplyResources(this.radioButtonCreateNew, "radioButtonCreateNew");
			this.radioButtonCreateNew.Name = "radioButtonCreateNew";
			this.toolTip.SetToolTip(this.radioButtonCreateNew, resources.GetString("radioButtonCreateNew.ToolTip"));
			this.radioButtonCreateNew.Click += new System.EventHandler(this.radioButtonCreateNew_Click);
			// 
			// radioButtonUseDefault
			// 
			this.radioButtonUseDefault.AutoCheck = false;
			resources.ApplyResources(this.radioButtonUseDefault, "radioButtonUseDefault");
			this.radioButtonUseDefault.Name = "radioButtonUseDefault";
			this.radioButtonUseDefault.TabStop = true;
			this.toolTip.SetToolTip(this.radioButtonUseDefault, resources.GetString("radioButtonUseDefault.ToolTip"));
			this.radioButtonUseDefault.Click += new System.EventHandler(this.radioButtonUseDefault_Click);
			// 
			// radioButtonLoadFile
			// 
			this.radioButtonLoadFile.AutoCheck = false;
			resources.ApplyResources(this.radioButtonLoadFile, "radioButtonLoadFile");
			this.radioButtonLoadFile.Name = "radioButtonLoadFile";
			this.toolTip.SetToolTip(this.radioButtonLoadFile, resources.GetString("radioButtonLoadFile.ToolTip"));
			this.radioButtonLoadFile.Click += new System.EventHandler(this.radioButtonLoadFile_Click);
			// 
			// textBoxMappingFile
			// 
			resources.ApplyResources(this.textBoxMappingFile, "textBoxMappingFile");
			this.textBoxMappingFile.Name = "textBoxMappingFile";
			this.textBoxMappingFile.ReadOnly = true;
			this.toolTip.SetToolTip(this.textBoxMappingFile, resources.GetString("textBoxMappingFile.ToolTip"));
			// 
			// buttonSave
			// 
			resources.ApplyResources(this.buttonSave, "buttonSave");
			this.buttonSave.Name = "buttonSave";
			this.toolTip.SetToolTip(this.buttonSave, resources.GetString("buttonSave.ToolTip"));
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// pictureBoxDrawing
			// 
			this.pictureBoxDrawing.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pictureBoxDrawing, "pictureBoxDrawing");
			this.pictureBoxDrawing.Name = "pictureBoxDrawing";
			this.pictureBoxDrawing.TabStop = false;
			this.toolTip.SetToolTip(this.pictureBoxDrawing, resources.GetString("pictureBoxDrawing.ToolTip"));
			this.pictureBoxDrawing.DoubleClick += new System.EventHandler(this.pictureBoxDrawing_DoubleClick);
			this.pictureBoxDrawing.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxDrawing_MouseUp);
			// 
			// groupBoxMapping
			// 
			resources.ApplyResources(this.groupBoxMapping, "groupBoxMapping");
			this.groupBoxMapping.Controls.Add(this.labelPreview);
			this.groupBoxMapping.Controls.Add(this.label2);
			this.groupBoxMapping.Controls.Add(this.label1);
			this.groupBoxMapping.Controls.Add(this.treeViewDrawing);
			this.groupBoxMapping.Controls.Add(this.comboBoxCustomProp2);
			this.groupBoxMapping.Controls.Add(this.comboBoxCustomProp1);
			this.groupBoxMapping.Controls.Add(this.labelProp2);
			this.groupBoxMapping.Controls.Add(this.labelProp1);
			this.groupBoxMapping.Controls.Add(this.listViewBPMN);
			this.groupBoxMapping.Controls.Add(this.pictureBoxBPMN);
			this.groupBoxMapping.Controls.Add(this.pictureBoxDrawing);
			this.groupBoxMapping.Controls.Add(this.labelBlank2);
			this.groupBoxMapping.Controls.Add(this.labelBlank);
			this.groupBoxMapping.Name = "groupBoxMapping";
			this.groupBoxMapping.TabStop = false;
			// 
			// labelPreview
			// 
			this.labelPreview.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.labelPreview, "labelPreview");
			this.labelPreview.Name = "labelPreview";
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
			// treeViewDrawing
			// 
			this.treeViewDrawing.HideSelection = false;
			resources.ApplyResources(this.treeViewDrawing, "treeViewDrawing");
			this.treeViewDrawing.ItemHeight = 16;
			this.treeViewDrawing.Name = "treeViewDrawing";
			this.treeViewDrawing.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewDrawing_AfterSelect);
			this.treeViewDrawing.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewDrawing_MouseUp);
			this.treeViewDrawing.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeViewDrawing_MouseMove);
			// 
			// comboBoxCustomProp2
			// 
			this.comboBoxCustomProp2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxCustomProp2, "comboBoxCustomProp2");
			this.comboBoxCustomProp2.Name = "comboBoxCustomProp2";
			this.comboBoxCustomProp2.SelectedIndexChanged += new System.EventHandler(this.comboBoxCustomProp2_SelectedIndexChanged);
			// 
			// comboBoxCustomProp1
			// 
			this.comboBoxCustomProp1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxCustomProp1, "comboBoxCustomProp1");
			this.comboBoxCustomProp1.Name = "comboBoxCustomProp1";
			this.comboBoxCustomProp1.SelectedIndexChanged += new System.EventHandler(this.comboBoxCustomProp1_SelectedIndexChanged);
			// 
			// listViewBPMN
			// 
			this.listViewBPMN.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderBPMNTitle});
			this.listViewBPMN.FullRowSelect = true;
			this.listViewBPMN.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewBPMN.HideSelection = false;
			resources.ApplyResources(this.listViewBPMN, "listViewBPMN");
			this.listViewBPMN.MultiSelect = false;
			this.listViewBPMN.Name = "listViewBPMN";
			this.listViewBPMN.UseCompatibleStateImageBehavior = false;
			this.listViewBPMN.View = System.Windows.Forms.View.Details;
			this.listViewBPMN.SelectedIndexChanged += new System.EventHandler(this.listViewBPMN_SelectedIndexChanged);
			// 
			// columnHeaderBPMNTitle
			// 
			resources.ApplyResources(this.columnHeaderBPMNTitle, "columnHeaderBPMNTitle");
			// 
			// pictureBoxBPMN
			// 
			this.pictureBoxBPMN.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pictureBoxBPMN, "pictureBoxBPMN");
			this.pictureBoxBPMN.Name = "pictureBoxBPMN";
			this.pictureBoxBPMN.TabStop = false;
			// 
			// labelBlank2
			// 
			this.labelBlank2.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.labelBlank2, "labelBlank2");
			this.labelBlank2.Name = "labelBlank2";
			// 
			// labelBlank
			// 
			this.labelBlank.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.labelBlank, "labelBlank");
			this.labelBlank.Name = "labelBlank";
			this.labelBlank.DoubleClick += new System.EventHandler(this.pictureBoxDrawing_DoubleClick);
			this.labelBlank.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxDrawing_MouseUp);
			// 
			// groupBoxMappingFile
			// 
			this.groupBoxMappingFile.Controls.Add(this.buttonSave);
			this.groupBoxMappingFile.Controls.Add(this.buttonBrowse);
			this.groupBoxMappingFile.Controls.Add(this.textBoxMappingFile);
			this.groupBoxMappingFile.Controls.Add(this.radioButtonLoadFile);
			this.groupBoxMappingFile.Controls.Add(this.radioButtonUseDefault);
			this.groupBoxMappingFile.Controls.Add(this.radioButtonCreateNew);
			resources.ApplyResources(this.groupBoxMappingFile, "groupBoxMappingFile");
			this.groupBoxMappingFile.Name = "groupBoxMappingFile";
			this.groupBoxMappingFile.TabStop = false;
			// 
			// buttonBrowse
			// 
			resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// layoutControl
			// 
			resources.ApplyResources(this.layoutControl, "layoutControl");
			this.layoutControl.ChangeOrientation = false;
			ls1.ChangeOrientation = false;
			ls1.Stretch = false;
			ls1.StretchX = 1F;
			ls1.StretchY = 1F;
			this.layoutControl.LayoutSetting = ls1;
			this.layoutControl.Name = "layoutControl";
			this.layoutControl.StretchX = 1F;
			this.layoutControl.StretchY = 1F;
			this.layoutControl.LayoutChanged += new System.EventHandler(this.layoutControl_LayoutChanged);
			// 
			// groupBoxLayout
			// 
			this.groupBoxLayout.Controls.Add(this.layoutControl);
			resources.ApplyResources(this.groupBoxLayout, "groupBoxLayout");
			this.groupBoxLayout.Name = "groupBoxLayout";
			this.groupBoxLayout.TabStop = false;
			// 
			// MappingForm
			// 
			this.AcceptButton = this.buttonConvert;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonClose;
			this.Controls.Add(this.groupBoxLayout);
			this.Controls.Add(this.groupBoxMappingFile);
			this.Controls.Add(this.groupBoxMapping);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MappingForm";
			this.panelButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDrawing)).EndInit();
			this.groupBoxMapping.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxBPMN)).EndInit();
			this.groupBoxMappingFile.ResumeLayout(false);
			this.groupBoxMappingFile.PerformLayout();
			this.groupBoxLayout.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event-Handlers

		/// <summary>
		/// Refreshes the preview and combos for the chosen type. The type is written to the
		/// selected entry only when it differs from the stored ShapeTypeId. This keeps
		/// treeViewDrawing_AfterSelect, which selects the stored type, from reassigning it and
		/// marking the mappings unsaved.
		/// </summary>
		private void listViewBPMN_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdatePictureBoxBPMN();
			this.UpdateCustomProperties();

			if (this.listViewBPMN.SelectedIndices.Count > 0 && this.GetSelectedMappingEntry() != null && this.GetSelectedMappingEntry().ShapeTypeId != this.listViewBPMN.SelectedIndices[0])
			{
				this.AssignMapping();
			}
		}

		/// <summary>
		/// Handles both the preview picture and labelBlank. A single right click opens a menu for
		/// the previewed shape; any other single click moves to the next preview.
		/// </summary>
		private void pictureBoxDrawing_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Clicks == 1)
			{
				if(e.Button == MouseButtons.Right)
				{
					if(this.currentPreviewShape != null)
					{
						ContextMenu contextMenu = new ContextMenu();
						MenuItem menuItem;

						menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_CREATE_PROPERTY_RULE_FROM_SHAPE));
						menuItem.Click += new EventHandler(context_CreatePropertyRuleFromShape);
						// Creating a rule from the shape is offered only while a root node is
						// selected, because rules belong to root entries.
						menuItem.Enabled = this.treeViewDrawing.SelectedNode is MappingRootNode;
						contextMenu.MenuItems.Add(menuItem);

						menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_GOTO));
						menuItem.Click += new EventHandler(context_Goto);
						contextMenu.MenuItems.Add(menuItem);
					
						// The menu is shown on whichever control was clicked, since the event
						// coordinates are relative to that control.
						if (sender == this.pictureBoxDrawing)
						{
							contextMenu.Show(this.pictureBoxDrawing, new Point(e.X, e.Y));
						}
						else
						{
							contextMenu.Show(this.labelBlank, new Point(e.X, e.Y));
						}
					}
				}
				else
				{
					this.ShowNextDrawingPreview();
				}
			}
		}

		private void pictureBoxDrawing_DoubleClick(object sender, System.EventArgs e)
		{
			this.ShowNextDrawingPreview();
		}

		/// <summary>
		/// Resets the preview to the first shape. For a mapped entry, selecting its list item fires
		/// listViewBPMN_SelectedIndexChanged, which sets labelProp1 and labelProp2 and refills the
		/// combos with defaults. Only after that are the stored values, looked up by those label
		/// texts, selected, so this order is needed.
		/// </summary>
		private void treeViewDrawing_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.previewDrawingShapeIndex = 0;
			this.UpdatePictureBoxDrawing();

			MappingEntry entry = this.GetSelectedMappingEntry();
			if (entry != null && entry.ShapeTypeId >= 0)
			{
				this.listViewBPMN.Items[entry.ShapeTypeId].Selected = true;
				this.comboBoxCustomProp1.SelectedItem = this.GetPropertyValue(entry, this.labelProp1.Text);
				this.comboBoxCustomProp2.SelectedItem = this.GetPropertyValue(entry, this.labelProp2.Text);
			}
			else
			{
				// The explicit calls also cover the case where the list had no selection, in which
				// case clearing raises no change event.
				this.listViewBPMN.SelectedItems.Clear();
				this.UpdatePictureBoxBPMN();
				this.UpdateCustomProperties();
			}
		}

		/// <summary>
		/// A right click first selects the node under the cursor, because every menu handler acts
		/// on SelectedNode. A left click on the node that is already selected cycles the preview.
		/// Clicks on empty space give a null hitNode and do nothing.
		/// </summary>
		private void treeViewDrawing_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode hitNode = this.treeViewDrawing.GetNodeAt(e.X, e.Y);
			if(e.Clicks == 1)
			{
				if(e.Button == MouseButtons.Right)
				{
					if(hitNode is MappingNode)
					{
						this.treeViewDrawing.SelectedNode = hitNode;

						ContextMenu contextMenu = new ContextMenu();

						if (hitNode is MappingRootNode)
						{
							this.UpdateContext(contextMenu, ((MappingRootNode)hitNode).MappingRootEntry);
						}
						else if (hitNode is MappingRuleNode)
						{
							this.UpdateContext(contextMenu, ((MappingRuleNode)hitNode).MappingRuleEntry);
						}

						contextMenu.Show(this.treeViewDrawing, new Point(e.X, e.Y));
					}
				}
				else if(e.Button == MouseButtons.Left)
				{
					if(hitNode == this.treeViewDrawing.SelectedNode)
					{
						this.ShowNextDrawingPreview();
					}
				}
			}
		}

		/// <summary>
		/// The tooltip lists the DisplayText of each RuleProperty of the hovered rule node,
		/// separated by spaces. It is rebuilt only when the hovered node changes and cleared when
		/// the pointer leaves rule nodes.
		/// </summary>
		private void treeViewDrawing_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode hitNode = this.treeViewDrawing.GetNodeAt(e.X, e.Y);
			if(hitNode is MappingRuleNode)
			{
				if(this.lastNode != hitNode)
				{
					string propText = string.Empty;
					foreach(RuleProperty property in ((MappingRuleNode)hitNode).MappingRuleEntry.RuleProperties)
					{	
						propText += property.DisplayText + " ";	
					}
					this.toolTip.SetToolTip(this.treeViewDrawing, propText);
					this.lastNode = hitNode;
				}
			}
			else
			{
				this.toolTip.SetToolTip(this.treeViewDrawing, string.Empty);
				this.lastNode = null;
			}
		}

		/// <summary>
		/// Any layout change counts as an unsaved edit; UpdateMappingsToConverter later compares
		/// the layout setting with the converter's.
		/// </summary>
		private void layoutControl_LayoutChanged(object sender, System.EventArgs e)
		{
			MappingsSaved = false;
		}

		#region Context-Menu

		/// <summary>
		/// Menu for a root node. Adding a rule needs shapes of this master in the drawing, removing
		/// all rules needs at least one rule, and reset needs a mapped entry (ShapeTypeId not -1).
		/// </summary>
		private void UpdateContext(ContextMenu contextMenu, MappingRootEntry mappingRootEntry)
		{
			MenuItem menuItem;
		
			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_ADD_PROPERTY_RULE_TEXT));
			menuItem.Click += new EventHandler(context_AddPropertyRule);
			menuItem.Enabled = this.drawingShapes.Contains(mappingRootEntry.MasterBaseId);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_REMOVE_ALL_PROPERTY_RULES_TEXT));
			menuItem.Click += new EventHandler(context_RemoveAllPropertyRules);
			menuItem.Enabled = mappingRootEntry.MappingRules.Count > 0;
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_RESET_TEXT));
			menuItem.Click += new EventHandler(context_Reset);
			menuItem.Enabled = mappingRootEntry.ShapeTypeId != -1;
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// Menu for a rule node. Moving up or down is enabled as the owning root entry allows;
		/// reset again needs a mapped rule.
		/// </summary>
		private void UpdateContext(ContextMenu contextMenu, MappingRuleEntry mappingRuleEntry)
		{
			MenuItem menuItem;

			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_EDIT_PROPERTY_RULE_TEXT));
			menuItem.Click += new EventHandler(context_EditPropertyRule);
			menuItem.Enabled = true;
			contextMenu.MenuItems.Add(menuItem);
			
			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_REMOVE_PROPERTY_RULE_TEXT));
			menuItem.Click += new EventHandler(context_RemovePropertyRule);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_PROPERTY_RULE_UP_TEXT));
			menuItem.Click += new EventHandler(context_MovePropertyRuleUp);
			menuItem.Enabled = mappingRuleEntry.MappingRootEntry.CanMoveMappingRuleUp(mappingRuleEntry);
			contextMenu.MenuItems.Add(menuItem);
			
			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_PROPERTY_RULE_DOWN_TEXT));
			menuItem.Click += new EventHandler(context_MovePropertyRuleDown);
			menuItem.Enabled = mappingRuleEntry.MappingRootEntry.CanMoveMappingRuleDown(mappingRuleEntry);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem(GetFormResourceString(KEYS_CONTEXT_RESET_TEXT));
			menuItem.Click += new EventHandler(context_Reset);
			menuItem.Enabled = mappingRuleEntry.ShapeTypeId != -1;
			contextMenu.MenuItems.Add(menuItem);
		}

		private void context_AddPropertyRule(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRootNode)
			{
				this.AddPropertyRule((MappingRootNode)this.treeViewDrawing.SelectedNode, null);
			}
		}

		/// <summary>
		/// The rule editor gets the root node's shapes plus those of this rule node and every
		/// following sibling rule node. It edits a clone, so cancelling leaves the entry untouched.
		/// On OK, the edited entry replaces the old one in the root entry, the rule nodes are
		/// reloaded, and the mappings are marked unsaved.
		/// </summary>
		private void context_EditPropertyRule(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRuleNode && this.treeViewDrawing.SelectedNode.Parent is MappingRootNode)
			{
				MappingRootNode rootNode = (MappingRootNode)this.treeViewDrawing.SelectedNode.Parent;
				MappingRuleNode node = (MappingRuleNode)this.treeViewDrawing.SelectedNode;
				MappingRuleEntry entry = node.MappingRuleEntry;

				// collect shapes of all corresponding nodes
				ArrayList shapes = new ArrayList(rootNode.Shapes);
				for (MappingRuleNode n = node; n != null; n = (n.NextNode is MappingRuleNode) ? (MappingRuleNode)n.NextNode : null)
				{
					shapes.AddRange(n.Shapes);
				}

				PropertyRuleForm propertyRuleForm = new PropertyRuleForm(shapes, null, entry.Clone(), Is1DMaster(rootNode.Master));
				if (propertyRuleForm.ShowDialog(this) == DialogResult.OK)
				{
					entry.MappingRootEntry.ReplaceMappingRule(entry, propertyRuleForm.MappingRuleEntry);
					((MappingRootNode)this.treeViewDrawing.SelectedNode.Parent).LoadRuleNodes(entry);
					this.MappingsSaved = false;
				}
			}
		}

		/// <summary>
		/// Removes the rule from its root entry and reloads the parent's rule nodes, passing null.
		/// </summary>
		private void context_RemovePropertyRule(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRuleNode && this.treeViewDrawing.SelectedNode.Parent is MappingRootNode)
			{
				MappingRuleNode node = (MappingRuleNode)this.treeViewDrawing.SelectedNode;
				MappingRuleEntry entry = node.MappingRuleEntry;

				entry.MappingRootEntry.RemoveMappingRule(entry);
				((MappingRootNode)this.treeViewDrawing.SelectedNode.Parent).LoadRuleNodes(null);
				this.MappingsSaved = false;
			}
		}

		/// <summary>
		/// Reorders the rule within its root entry, then reloads the parent's rule nodes, passing
		/// the moved entry.
		/// </summary>
		private void context_MovePropertyRuleUp(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRuleNode && this.treeViewDrawing.SelectedNode.Parent is MappingRootNode)
			{
				MappingRuleNode node = (MappingRuleNode)this.treeViewDrawing.SelectedNode;
				MappingRuleEntry entry = node.MappingRuleEntry;

				entry.MappingRootEntry.MoveMappingRuleUp(entry);
				((MappingRootNode)this.treeViewDrawing.SelectedNode.Parent).LoadRuleNodes(entry);
				this.MappingsSaved = false;
			}
		}
		
		/// <summary>
		/// Same as moving up, in the other direction.
		/// </summary>
		private void context_MovePropertyRuleDown(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRuleNode && this.treeViewDrawing.SelectedNode.Parent is MappingRootNode)
			{
				MappingRuleNode node = (MappingRuleNode)this.treeViewDrawing.SelectedNode;
				MappingRuleEntry entry = node.MappingRuleEntry;

				entry.MappingRootEntry.MoveMappingRuleDown(entry);
				((MappingRootNode)this.treeViewDrawing.SelectedNode.Parent).LoadRuleNodes(entry);
				this.MappingsSaved = false;
			}
		}
		
		/// <summary>
		/// Clears every rule of the selected root entry; the menu item is enabled only when rules
		/// exist.
		/// </summary>
		private void context_RemoveAllPropertyRules(object sender, System.EventArgs e)
		{
			if (this.treeViewDrawing.SelectedNode is MappingRootNode)
			{
				MappingRootNode mappingRootNode = (MappingRootNode)this.treeViewDrawing.SelectedNode;
				MappingRootEntry mappingRootEntry = mappingRootNode.MappingRootEntry;

				mappingRootEntry.RemoveAllMappingRules();
				mappingRootNode.LoadRuleNodes(null);
				this.MappingsSaved = false;
			}
		}

		/// <summary>
		/// Selects the previewed shape in the Visio drawing through
		/// VisioDocumentHelper.SelectShapeEx.
		/// </summary>
		private void context_Goto(object sender, System.EventArgs e)
		{
			if(this.currentPreviewShape != null)
			{
				VisioDocumentHelper.SelectShapeEx(this.currentPreviewShape, true);
			}
		}

		private void context_CreatePropertyRuleFromShape(object sender, System.EventArgs e)
		{
			if(this.currentPreviewShape != null && this.treeViewDrawing.SelectedNode is MappingRootNode)
			{
				this.AddPropertyRule((MappingRootNode)this.treeViewDrawing.SelectedNode, this.currentPreviewShape);
			}
		}

		/// <summary>
		/// A new rule starts from the root entry's default description, with the shape list copied
		/// into a new ArrayList. selectedShape is null when the rule is added from the tree menu.
		/// On OK, the rule is appended, the nodes are reloaded and the mappings marked unsaved;
		/// cancelling changes nothing.
		/// </summary>
		private void AddPropertyRule(MappingRootNode mappingRootNode, Microsoft.Office.Interop.Visio.Shape selectedShape)
		{
			MappingRootEntry mappingRootEntry = mappingRootNode.MappingRootEntry;
			ArrayList shapes = new ArrayList(mappingRootNode.Shapes);
			PropertyRuleForm propertyRuleForm = new PropertyRuleForm(shapes, selectedShape, new MappingRuleEntry(mappingRootEntry.GetDefaultRuleEntryDescription()), Is1DMaster(mappingRootNode.Master));
			if (propertyRuleForm.ShowDialog(this) == DialogResult.OK)
			{
				mappingRootEntry.AddMappingRule(propertyRuleForm.MappingRuleEntry);
				mappingRootNode.LoadRuleNodes(propertyRuleForm.MappingRuleEntry);
				this.MappingsSaved = false;
			}
		}

		/// <summary>
		/// Deselecting the list makes AssignMapping write -1, which marks the selected entry
		/// unmapped. UpdateCustomProperties with no selection hides both combos.
		/// </summary>
		private void context_Reset(object sender, System.EventArgs e)
		{
			if(this.listViewBPMN.SelectedItems.Count > 0)
			{
				this.listViewBPMN.SelectedItems[0].Selected = false;
				this.pictureBoxBPMN.Image = null;
			}
			this.UpdateCustomProperties();
			AssignMapping();
		}

		#endregion

		#endregion

		#region Custom code

		/// <summary>
		/// Entry of the selected node, or null when the selection is not a MappingNode, for example
		/// when nothing is selected.
		/// </summary>
		private MappingEntry GetSelectedMappingEntry()
		{
			if (this.treeViewDrawing.SelectedNode is MappingNode)
			{
				return ((MappingNode)this.treeViewDrawing.SelectedNode).MappingEntry;
			}
			return null;
		}

		// assign choosen mapping
		private void AssignMapping()
		{
			// Writes the list selection into the selected entry: no selection gives -1, and
			// otherwise the list index, where 0 means remove. Then the custom properties are
			// copied from the combos, the node icon is updated, and the mappings are marked
			// unsaved.
			if (assignDisabled) 
				return;
			if (this.treeViewDrawing.SelectedNode is MappingNode)
			{
				int index;
				if (this.listViewBPMN.SelectedIndices.Count == 0)
				{
					index = -1;
				}
				else if (this.listViewBPMN.SelectedIndices[0] == 0)
				{
					index = 0;
				}
				else
				{
					index = this.listViewBPMN.SelectedIndices[0];
				}

				MappingNode node = (MappingNode)this.treeViewDrawing.SelectedNode;
				node.MappingEntry.ShapeTypeId = index;
				this.UpdateCustomProperties(node.MappingEntry);
				node.UpdateImageIndex();
				this.treeViewDrawing.Refresh();
				this.MappingsSaved = false;
			}
		}

		/// <summary>
		/// Rebuilds the entry's custom properties from the combos, keyed by the current label
		/// texts. Cases follow the list order. Pool and lane values pass through a bool and are
		/// stored under HorizontalLabel. All other types keep no custom properties. The matching
		/// combos need a selected item, which the refill methods set to the first item.
		/// </summary>
		private void UpdateCustomProperties(MappingEntry mappingEntry)
		{
			mappingEntry.ClearCustomProperties();

			switch (mappingEntry.ShapeTypeId)
			{
				case 1:
				case 2:
				case 3:
				case 5:
				case 6:
				case 7:
					mappingEntry.AddCustomProperty(this.labelProp1.Text, this.comboBoxCustomProp1.SelectedItem.ToString());
					break;
				case 4:
					mappingEntry.AddCustomProperty(this.labelProp1.Text, this.comboBoxCustomProp1.SelectedItem.ToString());
					mappingEntry.AddCustomProperty(this.labelProp2.Text, this.comboBoxCustomProp2.SelectedItem.ToString());
					break;
				case 14:
				case 15:
					// Round trip through bool, so "True" is stored as "True" and "False" as
					// "False".
					bool attLabels = Convert.ToBoolean(this.comboBoxCustomProp1.SelectedItem.ToString());
					mappingEntry.AddCustomProperty("HorizontalLabel", attLabels.ToString());
					break;
				default:
					break;
			}
		}

		// Changed one of the custom props then set BPMN-Master accordingly
		private void comboBoxCustomProp1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Combo edits are copied into the selected entry unless the combo is being refilled in
			// code.
			if (!this.assignDisabled && this.GetSelectedMappingEntry() != null)
				this.UpdateCustomProperties(this.GetSelectedMappingEntry());
		}

		private void comboBoxCustomProp2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!this.assignDisabled && this.GetSelectedMappingEntry() != null)
				this.UpdateCustomProperties(this.GetSelectedMappingEntry());
		}

		/// <summary>
		/// The stencil lookup is tried first; if it throws, the stencil is marked to be closed when
		/// the form closes. Masters 1 to 15 are then fetched by number and their universal names
		/// collected.
		/// </summary>
		private void OpenStencil()
		{
			this.closeStencilAfterCloseForm = false;
			try
			{
				VisioDocumentHelper.GetStencil(
					VisioApplication.Instance.Documents,
					false);
			}
			catch
			{
				this.closeStencilAfterCloseForm = true;
			}

			// this masters are needed when searching for bpmn-masters
			for (int ix = 0; ix < 15; ix++)
			{
				Microsoft.Office.Interop.Visio.Master objTmpMaster = VisioDocumentHelper.GetMaster(ix + 1);
				bpmnMasters.Add(objTmpMaster.NameU);
			}
		}

		/// <summary>
		/// Closes the stencil only when OpenStencil marked it, and swallows any failure. It can run
		/// more than once: the Convert button calls it before ConvertDiagram, which calls it again.
		/// </summary>
		private void CloseStencil()
		{
			if (this.closeStencilAfterCloseForm)
			{
				try
				{
					Microsoft.Office.Interop.Visio.Document stencil;
					stencil = VisioDocumentHelper.GetStencil(VisioApplication.Instance.Documents, false);
					if (stencil != null)
					{
						stencil.Close();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// A missing or empty value gives an empty string. HorizontalLabel values are normalised
		/// through Convert.ToBoolean, so a stored "true" matches the combo item "True".
		/// </summary>
		private string GetPropertyValue(MappingEntry mappingEntry, string propertyName)
		{
			string value = (string)mappingEntry.CustomProperties[propertyName];
			if (value == null || value.Equals(string.Empty))
			{
				return string.Empty;
			}
			if (propertyName.Equals("HorizontalLabel"))
			{
				if (Convert.ToBoolean(value))
				{
					value = "True";
				}
				else
				{
					value = "False";
				}
			}
			return value;
		}

		// will be updated, when user chooses different shape to apply
		private void UpdateCustomProperties()
		{
			// Stays -1 when nothing is selected. That case, the remove item 0 and types 8 to 13
			// fall to the default branch, which hides both combos.
			int selectedIndex = -1;

			// Nothing is selected (Reset or Remove)
			if (this.listViewBPMN.SelectedIndices.Count > 0)
			{
				selectedIndex = this.listViewBPMN.SelectedIndices[0];
			}

			switch(selectedIndex)
			{
					// start event
				case 1:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					// EventDetailType
					this.UpdateCustomProperty1("EventDetailType",
						BPMNEventDetail.GetAllStartEventDetailTypesIncludingMultipleAndNone());
					break;

					// intermediate event
				case 2:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					// EventDetailType
					this.UpdateCustomProperty1("EventDetailType",
						BPMNEventDetail.GetAllIntermediateEventDetailTypesIncludingMultipleAndNone());
					break;

					// end event
				case 3:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					// EventDetailType
					this.UpdateCustomProperty1("EventDetailType", 
						BPMNEventDetail.GetAllEndEventDetailTypesIncludingMultipleAndNone());
					break;

					// Task
				case 4:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, true);

					// A fresh task element supplies the attribute names and allowed values offered
					// in the two combos.
					BPMNTask task = BPMNElementFactory.GetInstance().CreateTask();

					// Tasktype
					BPMNAttribute taskType = task.GetAttributeByName("TaskType");
					this.UpdateCustomProperty1(taskType);

					// LoopType
					BPMNAttribute loopType = task.GetAttributeByName("LoopType");
					this.UpdateCustomProperty2(loopType);
					break;

					// SubProcess, collapsed
				case 5:
					// SubProcess, expanded
				case 6:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					BPMNSubProcess supro = BPMNElementFactory.GetInstance().CreateSubProcess();

					// LoopType
					BPMNAttribute loopType1 = supro.GetAttributeByName("LoopType");
					this.UpdateCustomProperty1(loopType1);
					break;

					// Gateway
				case 7:
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					BPMNGateway gw = BPMNElementFactory.GetInstance().CreateGateway();

					// GatewayType
					BPMNAttribute gwType = gw.GetAttributeByName("GatewayType");
					this.UpdateCustomProperty1(gwType);
					break;

				case 14: // Pool
				case 15: // Lane
					// make custom property comboboxes visible for this BPMN master
					this.UpdateVisibilityOfCustomProperties(true, false);

					// attachLabelsToPoolBoundary
					this.labelProp1.Text = "HorizontalLabel";
					this.comboBoxCustomProp1.Items.Clear();
					this.comboBoxCustomProp1.Items.Add("True");
					this.comboBoxCustomProp1.Items.Add("False");
					// Suppresses the combo handler while selecting the default, so the refill does
					// not rewrite the selected entry.
					this.assignDisabled = true;
					this.comboBoxCustomProp1.SelectedIndex = 0;
					this.assignDisabled = false;
					break;
					
					// No master with customprops selected
				default:
					this.UpdateVisibilityOfCustomProperties(false, false);
					break;
			}
		}

		/// <summary>
		/// The attribute name becomes the label text, which UpdateCustomProperties(MappingEntry)
		/// and GetPropertyValue later use as the custom property key. The first allowed value is
		/// preselected with write-back suppressed.
		/// </summary>
		private void UpdateCustomProperty1(BPMNAttribute attribute)
		{
			this.labelProp1.Text = attribute.Name;
			this.comboBoxCustomProp1.Items.Clear();
			foreach (string value in attribute.GetAllowedValuesCollection())
			{
				this.comboBoxCustomProp1.Items.Add(value);
			}
			this.assignDisabled = true;
			this.comboBoxCustomProp1.SelectedIndex = 0;
			this.assignDisabled = false;
		}

		/// <summary>
		/// Same as the attribute overload, but takes a name and value list directly; it is used for
		/// the event detail types.
		/// </summary>
		private void UpdateCustomProperty1(string attrName, IEnumerable<string> allowedValues)
		{
			this.labelProp1.Text = attrName;
			this.comboBoxCustomProp1.Items.Clear();
			foreach (string value in allowedValues)
			{
				this.comboBoxCustomProp1.Items.Add(value);
			}
			this.assignDisabled = true;
			this.comboBoxCustomProp1.SelectedIndex = 0;
			this.assignDisabled = false;
		}

		/// <summary>
		/// Second-combo counterpart of UpdateCustomProperty1, used only for the task LoopType.
		/// </summary>
		private void UpdateCustomProperty2(BPMNAttribute attribute)
		{
			this.labelProp2.Text = attribute.Name;
			this.comboBoxCustomProp2.Items.Clear();
			foreach (string value in attribute.GetAllowedValuesCollection())
			{
				this.comboBoxCustomProp2.Items.Add(value);
			}
			this.assignDisabled = true;
			this.comboBoxCustomProp2.SelectedIndex = 0;
			this.assignDisabled = false;
		}

		private void UpdateVisibilityOfCustomProperties(bool prop1, bool prop2)
		{
			this.labelProp1.Visible = prop1;
			this.comboBoxCustomProp1.Visible = prop1;
			this.labelProp2.Visible = prop2;
			this.comboBoxCustomProp2.Visible = prop2;
		}

		/// <summary>
		/// The form closes afterwards because the button's DialogResult is OK.
		/// </summary>
		private void buttonConvert_Click(object sender, System.EventArgs e)
		{
			this.CloseStencil();
			this.ConvertDiagram();
		}

		/// <summary>
		/// Sends the edits to the converter and asks to save only when something changed. The
		/// question names the actual mapping file unless a new set is being created, in which case
		/// SaveMappings asks for a path.
		/// </summary>
		public void ConvertDiagram()
		{
			bool mappingsChanged = this.UpdateMappingsToConverter();
			string question;
			if (this.radioButtonCreateNew.Checked)
			{
				question = GetFormResourceString(KEYS_QUESTION_SAVEMAPPINGS);
			}
			else
			{
				question = GetFormResourceString(KEYS_QUESTION_SAVEMAPPINGS_TO).Replace("{0}", "'" + this.diagramConverter.GetActualMappingFileName() + "'");
			}
			if (mappingsChanged
				&& System.Windows.Forms.MessageBox.Show(question, GetFormResourceString(KEYS_QUESTION_SAVEMAPPINGS_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.SaveMappings();
			}
			this.CloseStencil();
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.CloseStencil();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(26300);
		}

		/// <summary>
		/// After confirmation, rebuilds the tree with every node unmapped. The converter keeps its
		/// stored mappings until UpdateMappingsToConverter sends the new state.
		/// </summary>
		private void buttonResetAllMappings_Click(object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.MessageBox.Show(GetFormResourceString(KEYS_QUESTION_RESET_ALL), GetFormResourceString(KEYS_QUESTION_RESET_ALL_TITLE), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if(this.listViewBPMN.SelectedItems.Count > 0)
				{
					this.listViewBPMN.SelectedItems[0].Selected = false;
					this.pictureBoxBPMN.Image = null;
				}
				this.UpdateMappings(true);
			}
		}

		private void radioButtonUseDefault_Click(object sender, System.EventArgs e)
		{
			this.SetMappingDefinitionsType(MappingDefinitionsType.Default, false);
		}

		private void radioButtonCreateNew_Click(object sender, System.EventArgs e)
		{
			this.SetMappingDefinitionsType(MappingDefinitionsType.CreateNew, false);
		}

		private void radioButtonLoadFile_Click(object sender, System.EventArgs e)
		{
			this.SetMappingDefinitionsType(MappingDefinitionsType.LoadFile, false);
		}
			
		/// <summary>
		/// Switches only when forced, or when the type differs and the user accepts losing unsaved
		/// edits, so clicking the checked radio does nothing. The controls are updated before
		/// loading, so the radios show the new type even if the file dialog is cancelled. LoadFile
		/// with no file chosen clears the converter's mappings.
		/// </summary>
		private void SetMappingDefinitionsType(MappingDefinitionsType newMappingDefinitionType, bool force)
		{
			if (force || 
				(this.currentMappingDefinitionsType != newMappingDefinitionType
				&& this.ConfirmLossOfCurrentMappings()))
			{
				this.currentMappingDefinitionsType = newMappingDefinitionType;
				this.UpdateMappingDefinitionsControls();
				switch (this.currentMappingDefinitionsType)
				{
					case MappingDefinitionsType.Default:
					{
						this.diagramConverter.LoadMappings();
						break;
					}
					case MappingDefinitionsType.CreateNew:
					{
						this.diagramConverter.CreateNewMappings();
						break;
					}
					case MappingDefinitionsType.LoadFile:
					{
						if (this.textBoxMappingFile.Text == string.Empty)
						{
							this.BrowseForMappingDefinitionsFile();
						}
						if (this.textBoxMappingFile.Text != string.Empty)
						{
							this.diagramConverter.LoadMappings(this.textBoxMappingFile.Text);
						}
						else
						{
							this.diagramConverter.ClearMappings();
						}
						break;
					}
				}
				this.MappingDefinitionsChanged();
			}
		}

		private void UpdateMappingDefinitionsControls()
		{
			// The radios have AutoCheck off, so these assignments keep exactly one checked,
			// matching currentMappingDefinitionsType.
			this.radioButtonUseDefault.Checked = this.currentMappingDefinitionsType == MappingDefinitionsType.Default;
			this.radioButtonCreateNew.Checked = this.currentMappingDefinitionsType == MappingDefinitionsType.CreateNew;
			this.radioButtonLoadFile.Checked = this.currentMappingDefinitionsType == MappingDefinitionsType.LoadFile;
			this.textBoxMappingFile.Enabled = this.currentMappingDefinitionsType == MappingDefinitionsType.LoadFile;
			this.buttonBrowse.Enabled  = this.currentMappingDefinitionsType == MappingDefinitionsType.LoadFile;
		}

		/// <summary>
		/// Rebuilds the tree from the mappings just loaded, marks them saved and shows the entry
		/// count in the group caption.
		/// </summary>
		private void MappingDefinitionsChanged()
		{
			this.UpdateMappings(false);
			this.MappingsSaved = true;
			this.UpdateMappingFileDescription();
		}

		/// <summary>
		/// Returns true without asking when nothing is unsaved; otherwise the user must press OK to
		/// continue.
		/// </summary>
		private bool ConfirmLossOfCurrentMappings()
		{
			return this.MappingsSaved || System.Windows.Forms.MessageBox.Show(GetFormResourceString(KEYS_QUESTION_LOOSECHANGES), this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
		}

		/// <summary>
		/// Offers *.mdx files. The text box is updated only when the user confirms. Returns whether
		/// a file was chosen.
		/// </summary>
		private bool BrowseForMappingDefinitionsFile()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Multiselect = false;
			openFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.mdx") + "|*.mdx";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.textBoxMappingFile.Text = openFileDialog.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Asks about unsaved edits before the file dialog, and loads only if a file was picked.
		/// Browsing is enabled only in LoadFile mode.
		/// </summary>
		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if (this.ConfirmLossOfCurrentMappings() && this.BrowseForMappingDefinitionsFile())
			{
				this.ChangeMappings(this.textBoxMappingFile.Text);
			}
		}

		/// <summary>
		/// Loads the given file into the converter and refreshes the tree, caption and saved state.
		/// </summary>
		public void ChangeMappings(string fileName)
		{
			this.diagramConverter.LoadMappings(fileName);
			this.MappingDefinitionsChanged();
		}

		/// <summary>
		/// Saves only when sending the edits to the converter reports a change.
		/// </summary>
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			if (!this.UpdateMappingsToConverter())
			{
				return;
			}
			this.SaveMappings();
		}

		private void UpdateMappingFileDescription()
		{
			// The caption format receives the number of the converter's mapping entries.
			this.groupBoxMappingFile.Text = string.Format(GetFormResourceString(KEYS_MAPPINGFILE_TEXT), this.diagramConverter.MappingEntries.Count);
		}

		private bool MappingsSaved
		{
			get {return this.mappingsSaved;}
			// The Save button is refreshed only when the value actually changes.
			set
			{
				if (this.mappingsSaved != value)
				{ 
					this.mappingsSaved = value;
					UpdateSaveButton();
				}
			}
		}
		
		private void UpdateSaveButton()
		{
			// In LoadFile mode Save stays disabled while the path is empty or names no existing
			// file. In the other modes it is enabled exactly when there are unsaved edits.
			if (this.radioButtonLoadFile.Checked)
			{
				if (this.textBoxMappingFile.Text == string.Empty
					|| ! File.Exists(this.textBoxMappingFile.Text))
				{
					this.buttonSave.Enabled = false;
					return;
				}
			}
			this.buttonSave.Enabled = ! this.MappingsSaved;
		}

		/// <summary>
		/// In CreateNew mode it asks for a path, saves there, and switches to LoadFile mode with
		/// that path so later saves go to the same file; cancelling returns without marking saved.
		/// Default mode saves to the default location, and LoadFile mode saves to the path in the
		/// text box when one is set.
		/// </summary>
		private void SaveMappings()
		{
			if (this.radioButtonCreateNew.Checked)
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.mdx") + "|*.mdx";
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				this.diagramConverter.SaveMappings(saveFileDialog.FileName);
				this.textBoxMappingFile.Text = saveFileDialog.FileName;
				this.currentMappingDefinitionsType = MappingDefinitionsType.LoadFile;
				this.UpdateMappingDefinitionsControls();
			}
			else if (this.radioButtonUseDefault.Checked)
			{
				this.diagramConverter.SaveMappingsToDefault();
			}
			else if (this.radioButtonLoadFile.Checked)
			{
				if (this.textBoxMappingFile.Text != string.Empty)
				{
					this.diagramConverter.SaveMappings(this.textBoxMappingFile.Text);
				}
			}
			this.MappingsSaved = true;
			this.UpdateMappingFileDescription();
		}

		/// <summary>
		/// OneD is nonzero for one-dimensional masters. This result hides the preview size label
		/// and is passed to PropertyRuleForm.
		/// </summary>
		private static bool Is1DMaster(Microsoft.Office.Interop.Visio.Master master)
		{
			return master.OneD != 0;
		}

		#endregion
	}

	#endregion
}
