/*
 * Shows the process structure of a visible Visio document in a tool window and keeps it in step
 * with the drawing. The window has a main tree, a detail tree and two grid controls. The host
 * pushes page, shape and process-level changes in through the public methods, and each one updates
 * the affected tree nodes and grids. Tree nodes are found through the static
 * ProcessExplorerMainNode.NodesHashtable, keyed here by logical id strings, PMPage objects or
 * subprocess elements, so adding or removing a node must keep that table and treeViewMain in
 * agreement. Selecting a main node decides whether the detail tree or the process-level grid is
 * shown, and ReloadDetailView rebuilds that pane after most changes. The constructor does not fill
 * the main tree; Reload has to be called for that.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public class ProcessExplorerForm : System.Windows.Forms.Form, ILocalizableForm
	{
		/// <summary>
		/// The three members take the values 0 to 2, the same range as the three images loaded into
		/// imageList by InitializeComponent.
		/// </summary>
		public enum ImageIndex
		{
			VisioSheet,
            ProcessLevel,
			Empty
		}

		/// <summary>
		/// These are resource keys, not display text; GetFormResourceString turns them into
		/// localized menu captions. Within this form only GOTO and REFRESH are looked up.
		/// </summary>
		public const string CONTEXTMENU_GOTO        = "contextmenu.goto";
		public const string CONTEXTMENU_REFRESH     = "contextmenu.refresh";
		public const string CONTEXTMENU_ADDCOLUMN   = "contextmenu.addcolumn";
		public const string CONTEXTMENU_ADDROW      = "contextmenu.addrow";
		public const string CONTEXTMENU_FITGRID     = "contextmenu.fitgrid";
		
		private VisibleVisioDocument                                    visibleVisioDocument;       
		/// <summary>
		/// Created at field initialization, so it already exists when the constructor assigns its
		/// ImageList to treeViewDetail.
		/// </summary>
		private BPMNElementImageList                                    bpmnElementImageList        = new BPMNElementImageList();
        private FormResourceManager                                     formResourceManager;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Splitter splitter;
        private System.Windows.Forms.TreeView treeViewMain;
        private System.Windows.Forms.TreeView treeViewDetail;
        private System.Windows.Forms.TabPage tabPageSheets;
        private System.Windows.Forms.TabPage tabPageProcessLevels;
        private SheetsGridControl sheetsGridControl;
        private ProcessLevelGridControl processLevelGridControl;
        private System.ComponentModel.IContainer components;
         
		/// <summary>
		/// The steps must run in this order: InitializeComponent creates every control the later
		/// steps use, and localization runs before the grids are initialized. Both grids receive
		/// the form itself, which gives them the document, the element image list and the localized
		/// strings.
		/// </summary>
		public ProcessExplorerForm(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument       = visibleVisioDocument;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Until this assignment completes, GetFormResourceString falls back to an empty
            // string.
            formResourceManager = FormHelper.Instance.LocalizeResources(this,
                                      System.Reflection.Assembly.GetExecutingAssembly());

			// Only the detail tree gets the BPMN element images; treeViewMain keeps the designer
			// imageList.
			treeViewDetail.ImageList = bpmnElementImageList.ImageList;

            // init table of page and sheet proceslevels
            processLevelGridControl.Init(visibleVisioDocument, this);
            sheetsGridControl.Init(visibleVisioDocument, this);
		}


        /// <summary>
        /// Base name of the resource set for this form, returned as a fixed string.
        /// </summary>
        public string ResourceManagerBaseName { 
            get { 
                return "PelvoLin.ProcessModeler.Addin.ProcessExplorer.Resources.ProcessExplorerForm";
            } 
        }

        public IContainer Components {
            get {
                return this.components;
            }
        }

        /// <summary>
        /// Returns whatever the resource manager yields for the key, or an empty string when no
        /// manager has been set.
        /// </summary>
        public string GetFormResourceString(string key)
        {
            if (formResourceManager != null) {
                return formResourceManager.GetStringValueOrNull(key);
            }
            return "";
        }

		public VisibleVisioDocument VisibleVisioDocument
		{
			get
			{
				return visibleVisioDocument;
			}
		}

		public BPMNElementImageList BpmnElementImageList
		{
			get
			{
				return bpmnElementImageList;
			}
		}

		/// <summary>
		/// Grid edits are fitted and saved only while the process-level grid is showing; otherwise
		/// the call does nothing.
		/// </summary>
		public void Save()
		{
            if (processLevelGridControl.Visible) {
			    processLevelGridControl.FitGridAndSave();
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here; imageList was created inside components,
			// so disposing the container disposes it too.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessExplorerForm));
            this.treeViewMain = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageProcessLevels = new System.Windows.Forms.TabPage();
            this.processLevelGridControl = new PelvoLin.ProcessModeler.Addin.ProcessExplorer.ProcessLevelGridControl();
            this.treeViewDetail = new System.Windows.Forms.TreeView();
            this.splitter = new System.Windows.Forms.Splitter();
            this.tabPageSheets = new System.Windows.Forms.TabPage();
            this.sheetsGridControl = new PelvoLin.ProcessModeler.Addin.ProcessExplorer.SheetsGridControl();
            this.tabControl.SuspendLayout();
            this.tabPageProcessLevels.SuspendLayout();
            this.tabPageSheets.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewMain
            // 
            resources.ApplyResources(this.treeViewMain, "treeViewMain");
            this.treeViewMain.HideSelection = false;
            this.treeViewMain.ImageList = this.imageList;
            this.treeViewMain.ItemHeight = 16;
            this.treeViewMain.Name = "treeViewMain";
            this.treeViewMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeViewMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageProcessLevels);
            this.tabControl.Controls.Add(this.tabPageSheets);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageProcessLevels
            // 
            this.tabPageProcessLevels.Controls.Add(this.processLevelGridControl);
            this.tabPageProcessLevels.Controls.Add(this.treeViewDetail);
            this.tabPageProcessLevels.Controls.Add(this.splitter);
            this.tabPageProcessLevels.Controls.Add(this.treeViewMain);
            resources.ApplyResources(this.tabPageProcessLevels, "tabPageProcessLevels");
            this.tabPageProcessLevels.Name = "tabPageProcessLevels";
            // 
            // processLevelGridControl
            // 
            resources.ApplyResources(this.processLevelGridControl, "processLevelGridControl");
            this.processLevelGridControl.Name = "processLevelGridControl";
            // 
            // treeViewDetail
            // 
            resources.ApplyResources(this.treeViewDetail, "treeViewDetail");
            this.treeViewDetail.HideSelection = false;
            this.treeViewDetail.ItemHeight = 16;
            this.treeViewDetail.Name = "treeViewDetail";
            this.treeViewDetail.ShowLines = false;
            this.treeViewDetail.DoubleClick += new System.EventHandler(this.treeViewDetail_DoubleClick);
            this.treeViewDetail.MouseUp += new System.Windows.Forms.MouseEventHandler(this.detailTree_MouseUp);
            this.treeViewDetail.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeViewDetail_KeyDown);
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            // 
            // tabPageSheets
            // 
            this.tabPageSheets.Controls.Add(this.sheetsGridControl);
            resources.ApplyResources(this.tabPageSheets, "tabPageSheets");
            this.tabPageSheets.Name = "tabPageSheets";
            // 
            // sheetsGridControl
            // 
            resources.ApplyResources(this.sheetsGridControl, "sheetsGridControl");
            this.sheetsGridControl.Name = "sheetsGridControl";
            // 
            // ProcessExplorerForm
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProcessExplorerForm";
            this.SizeChanged += new System.EventHandler(this.ProcessExplorerForm_SizeChanged);
            this.tabControl.ResumeLayout(false);
            this.tabPageProcessLevels.ResumeLayout(false);
            this.tabPageSheets.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
        /// <summary>
        /// The tree and the shared node table are cleared together, so no stale table entry
        /// outlives its node. One top-level node is added per unreferenced logical id. An empty
        /// document leaves the tree empty and nothing selected.
        /// </summary>
        public void Reload()
		{
			treeViewMain.Nodes.Clear();
			ProcessExplorerMainNode.NodesHashtable.Clear();

            foreach (string logicalId in visibleVisioDocument.VisioDocumentHelper.GetAllUnreferencedLogicalIds())
            {
                ProcessExplorerNode.AddProcessExplorerNode(treeViewMain.Nodes, 
                                                           new TopLevelTreeNode(logicalId, this));
            }

			if (treeViewMain.Nodes.Count > 0)
			{
				// Setting SelectedNode raises AfterSelect, which loads the node and fills the
				// detail pane.
				treeViewMain.SelectedNode = treeViewMain.Nodes[0];
			}
		}

		/// <summary>
		/// Pending grid edits are fitted and saved before the pane may be switched, so they are not
		/// lost when the grid is hidden.
		/// </summary>
		private void ReloadDetailView()
		{
            processLevelGridControl.FitGridAndSave();

            if (treeViewMain.SelectedNode is SheetTreeNode) {
                // we expect ProcessExplorerMainNode here, because only SheetTreeNodes should be selectable
                treeViewDetail.Visible = true;
                processLevelGridControl.Visible = false;
				// AddDetailNodesToTree both fills the detail tree and returns whether root lines
				// should be drawn for it.
				treeViewDetail.ShowRootLines = ((ProcessExplorerMainNode) treeViewMain.SelectedNode).AddDetailNodesToTree(treeViewDetail);
			} else if (treeViewMain.SelectedNode is ProcessLevelTreeNode) {
                treeViewDetail.Visible = false;
                processLevelGridControl.Visible = true;
                processLevelGridControl.CreateTable(((ProcessLevelTreeNode) treeViewMain.SelectedNode).LogicalId,
                                                    visibleVisioDocument.Diagram.PMDrawing);
            }
		}

        /// <summary>
        /// Only grids that are currently visible are rebuilt. The process-level grid is rebuilt for
        /// the logical id of the given page.
        /// </summary>
        private void ReloadImageGrids(Core.ObjectModel.Graphic.PMPage pmPage) {
            // this method is called when the image of a hops and sheets (or page size) has maybe changed

            // explorers
            if (processLevelGridControl.Visible) {
                processLevelGridControl.CreateTable(pmPage.LogicalId,
                                                    visibleVisioDocument.Diagram.PMDrawing);
            }
            
            if (sheetsGridControl.Visible) {
                sheetsGridControl.CreateTable(visibleVisioDocument.Diagram.PMDrawing);
            }
        }

        /// <summary>
        /// Unlike ReloadImageGrids, both grids are refreshed for the single page whether they are
        /// visible or not.
        /// </summary>
        private void ReloadGridPage(Core.ObjectModel.Graphic.PMPage pmPage) {
            // reloads a grids for one single page           
            processLevelGridControl.ReloadPage(pmPage);
            sheetsGridControl.ReloadPage(pmPage);
        }

        private void DeleteGridPage(Core.ObjectModel.Graphic.PMPage pmPage) {
            // deletes all grid data for one page           
            processLevelGridControl.DeletePage(pmPage);
            sheetsGridControl.DeletePage(pmPage);
        }

        private void ProcessExplorerForm_SizeChanged(object sender, System.EventArgs e) {
          // Both dimensions are stored on every size change, so the last size is what remains in
          // the preferences.
          Preferences.Instance.StoreInt(Preferences.EntryId.ProcessExplorerWidth, this.Width);
          Preferences.Instance.StoreInt(Preferences.EntryId.ProcessExplorerHeight, this.Height);
        }

        private void AddTopLevelNode(string logicalId)
        {
            ProcessExplorerNode.AddProcessExplorerNode(treeViewMain.Nodes, new TopLevelTreeNode(logicalId, this));
        }

        /// <summary>
        /// If the id is null, missing from the node table or not mapped to a TopLevelTreeNode,
        /// nothing happens.
        /// </summary>
        private void RemoveTopLevelNode(string logicalId)
        {                        
            if (logicalId != null && ProcessExplorerMainNode.NodesHashtable.ContainsKey(logicalId) &&
                ProcessExplorerMainNode.NodesHashtable[logicalId] is TopLevelTreeNode) {

                RemoveTopLevelNode((TopLevelTreeNode) ProcessExplorerMainNode.NodesHashtable[logicalId]);
            }
        }

        private void RemoveTopLevelNode(TopLevelTreeNode topLevelNode)
        {
            // Children are cleared before the node itself leaves the node table and the tree.
            topLevelNode.ClearChildren();

            ProcessExplorerMainNode.NodesHashtable.Remove(topLevelNode.HashKey);
            treeViewMain.Nodes.Remove(topLevelNode);
        }

        /// <summary>
        /// The node reloads itself. The detail pane is rebuilt only when that node is the current
        /// selection, because otherwise the pane shows another node.
        /// </summary>
        private void ReloadNode(object hashKey)
        {
            if (hashKey != null && ProcessExplorerMainNode.NodesHashtable.ContainsKey(hashKey)
                && ProcessExplorerMainNode.NodesHashtable[hashKey] is ProcessExplorerMainNode)
            {
                ProcessExplorerMainNode node = (ProcessExplorerMainNode) ProcessExplorerMainNode.NodesHashtable[hashKey];
                node.Reload();
                if (treeViewMain.SelectedNode == node)
                    ReloadDetailView();
            }
        }

        private void AddChild(ProcessLevelTreeNode parent, Core.ObjectModel.Graphic.PMPage pmPage)
        {
            parent.AddChild(pmPage);

            if (treeViewMain.SelectedNode == parent)
            {
                ReloadDetailView();
            }
        }

        private void RemoveChild(ProcessLevelTreeNode parent, SheetTreeNode child)
        {
            parent.RemoveChild(child);
            if (treeViewMain.SelectedNode == parent)
            {
                ReloadDetailView();
            }
        }

        /// <summary>
        /// A page with no owning subprocess goes under an existing ProcessLevelTreeNode registered
        /// for its logical id, or else becomes a new top-level node. A page owned by a subprocess
        /// is added only if that subprocess already has a ProcessLevelTreeNode in the table;
        /// otherwise the tree is left unchanged. The visible grids are rebuilt in every case after
        /// a non-null page.
        /// </summary>
        public void PageAdded(Core.ObjectModel.Graphic.PMPage pmPage)
        {
            if (pmPage == null)
                return;

            Core.ObjectModel.BPMNElement subProcess = visibleVisioDocument.ElementModel.GetSubProcessByLogicalId(pmPage.LogicalId);
            if (subProcess == null)
            {
                if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmPage.LogicalId)
                    && ProcessExplorerMainNode.NodesHashtable[pmPage.LogicalId] is ProcessLevelTreeNode)
                {
                    AddChild((ProcessLevelTreeNode) ProcessExplorerMainNode.NodesHashtable[pmPage.LogicalId], pmPage);
                }
                else
                {
                    AddTopLevelNode(pmPage.LogicalId);
                }
            }
            else // subprocess vorhanden
            {
                if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(subProcess)
                    && ProcessExplorerMainNode.NodesHashtable[subProcess] is ProcessLevelTreeNode)
                {
                    AddChild((ProcessLevelTreeNode) ProcessExplorerMainNode.NodesHashtable[subProcess], pmPage);
                }
            }
            ReloadImageGrids(pmPage);
        }

        /// <summary>
        /// Case by case: a sheet that is the only child of a top-level node takes the whole
        /// top-level node with it. A sheet under a process level is removed from that level. A
        /// sheet under a top-level node that has siblings stays in the tree. The page's grid data
        /// is deleted before the visible grids are rebuilt.
        /// </summary>
        public void PageRemoved(Core.ObjectModel.Graphic.PMPage pmPage)
        {
            if (pmPage == null)
                return;

            if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmPage)
                && ProcessExplorerMainNode.NodesHashtable[pmPage] is SheetTreeNode)
            {
                SheetTreeNode node = (SheetTreeNode) ProcessExplorerMainNode.NodesHashtable[pmPage];
                if (node.Parent is TopLevelTreeNode && node.Parent.Nodes.Count == 1)
                {
                    RemoveTopLevelNode((TopLevelTreeNode)node.Parent);
                }
                else if (node.Parent is ProcessLevelTreeNode)
                {
                    RemoveChild((ProcessLevelTreeNode)node.Parent, node);
                }
            }

            DeleteGridPage(pmPage);
            ReloadImageGrids(pmPage);
        }

        public void PageChanged(Core.ObjectModel.Graphic.PMPage pmPage)
        {
            if (pmPage == null)
                return;

            if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmPage)
                && ProcessExplorerMainNode.NodesHashtable[pmPage] is SheetTreeNode)
            {
                ((SheetTreeNode) ProcessExplorerMainNode.NodesHashtable[pmPage]).UpdateText();
            }

            // Only the first level of detail nodes is walked, not their children, and only
            // DetailElementNode entries are updated.
            foreach (TreeNode visibleNode in this.treeViewDetail.Nodes)
            {
                if (visibleNode is DetailElementNode) {
                    ((DetailElementNode) visibleNode).UpdateText(true);
                }
            }

            ReloadGridPage(pmPage);
        }

        /// <summary>
        /// The page now belongs to a subprocess, so its top-level entry is dropped first and the
        /// subprocess node is reloaded to show it as a child.
        /// </summary>
        public void ProcessLevelAttached(Core.ObjectModel.Graphic.PMPage subProcessPmPage,
                                         Core.ObjectModel.FlowObject.BPMNSubProcess subProcess) 
        {
            if (subProcessPmPage == null || subProcess == null)
                return;

            RemoveTopLevelNode(subProcessPmPage.LogicalId);
            ReloadNode(subProcess);
        }

        /// <summary>
        /// This is the reverse of ProcessLevelAttached: the subprocess node is reloaded without the
        /// page, then the page comes back as a top-level node.
        /// </summary>
        public void ProcessLevelDetached(Core.ObjectModel.Graphic.PMPage subProcessPmPage,
                                         Core.ObjectModel.FlowObject.BPMNSubProcess subProcess) 
        {
            if (subProcessPmPage == null || subProcess == null)
                return;

            ReloadNode(subProcess);
            AddTopLevelNode(subProcessPmPage.LogicalId);
        }

        /// <summary>
        /// The sheet node is updated only if it is in the node table, and the detail pane is
        /// rebuilt if that sheet is selected. The grids are then refreshed for the page.
        /// ReloadElement walks the whole tree and rebuilds the detail pane again when the shape has
        /// an element.
        /// </summary>
        public void ShapeAdded(Core.ObjectModel.Graphic.PMShape pmShape)
        {
            if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmShape.PMPage)
                && ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage] is SheetTreeNode)
            {
                ((SheetTreeNode)(ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage])).AddShape(pmShape);
                if (ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage] == treeViewMain.SelectedNode)
                    ReloadDetailView();
            }
            ReloadGridPage(pmShape.PMPage);
            ReloadElement(pmShape.Element);
        }

        public void ShapeRemoved(Core.ObjectModel.Graphic.PMShape pmShape)
        {
            if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmShape.PMPage)
                && ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage] is SheetTreeNode)
            {
                ((SheetTreeNode) (ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage])).RemoveShape(pmShape);
                if (ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage] == treeViewMain.SelectedNode)
                    ReloadDetailView();
            }
            ReloadGridPage(pmShape.PMPage);
            ReloadElement(pmShape.Element);
        }

        /// <summary>
        /// Renaming only relabels the element in its sheet node and refreshes the grids; the detail
        /// pane is not rebuilt here.
        /// </summary>
        public void ShapeRenamed(Core.ObjectModel.Graphic.PMShape pmShape)
        {
            if (ProcessExplorerMainNode.NodesHashtable.ContainsKey(pmShape.PMPage)
                && ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage] is SheetTreeNode)
            {
                ((SheetTreeNode) (ProcessExplorerMainNode.NodesHashtable[pmShape.PMPage])).RenameElement(pmShape.Element);
            }
            ReloadGridPage(pmShape.PMPage);
        }

        /// <summary>
        /// A move changes no tree content, so only the grid rows for the page are refreshed.
        /// </summary>
        public void ShapeMoved(Core.ObjectModel.Graphic.PMShape pmShape) {
            ReloadGridPage(pmShape.PMPage);
        }

        /// <summary>
        /// A null element returns before anything is reloaded. Otherwise every root is searched,
        /// and the detail pane is rebuilt even if no sheet held the element.
        /// </summary>
        private void ReloadElement(Core.ObjectModel.BPMNElement element)
        {
            if (element == null)
                return;

            foreach (TreeNode node in treeViewMain.Nodes)
            {
                ReloadElement(node, element);
            }
            ReloadDetailView();
        }

        /// <summary>
        /// The search goes depth first through every node already created, including nodes under
        /// collapsed parents, and asks each SheetTreeNode to reload the element.
        /// </summary>
        private void ReloadElement(TreeNode node, Core.ObjectModel.BPMNElement element)
        {
            if (node is SheetTreeNode)
            {
                ((SheetTreeNode)node).ReloadElement(element);
            }

            foreach (TreeNode childNode in node.Nodes)
            {
                ReloadElement(childNode, element);
            }
        }

        /// <summary>
        /// Only a visible sheets grid is rebuilt; a hidden grid is rebuilt when its tab is
        /// selected.
        /// </summary>
        public void DocumentChanged() {
            // the document has changed. The only visible effect can be the images in the sheetsGridControl
            if (sheetsGridControl.Visible) {
                sheetsGridControl.CreateTable(visibleVisioDocument.Diagram.PMDrawing);
            }
        }

        #region TreeView Event handling

        #region Main tree event handling

		private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Children are loaded just before expansion, so the tree is filled lazily, one level
			// per expand.
			if (e.Node is ProcessExplorerMainNode)
			{
				((ProcessExplorerMainNode) e.Node).Load();
			}
		}

		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// A node is loaded on selection as well, because a node can be selected without ever
			// having been expanded.
			if ((e.Node is ProcessExplorerMainNode))
			{
                // select one of the levels
				((ProcessExplorerMainNode) e.Node).Load();
				ReloadDetailView();
			}
		}

		private void treeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// This reacts only to a single right-button click; other clicks fall through without a
			// menu.
			if (e.Button == MouseButtons.Right & e.Clicks == 1)
			{
				ContextMenu contextMenu = new ContextMenu();
				
                // what was clicked?
				TreeNode clickedNode = treeViewMain.GetNodeAt(e.X, e.Y);

				// A click on empty space offers only a refresh of the whole tree.
				if (clickedNode == null)
				{
					// Empty area
					MenuItem refreshMenuItem = new MenuItem();
					refreshMenuItem.Click   += new System.EventHandler(this.treeView_Refresh_All_Click);
					refreshMenuItem.Text    = GetFormResourceString(CONTEXTMENU_REFRESH);	
					contextMenu.MenuItems.Add(refreshMenuItem);
				}
				else 
				{
					// Top-level nodes get no Go To entry, only Refresh.
					if (!(clickedNode is TopLevelTreeNode))
					{
						MenuItem gotoMenuItem   = new MenuItem();
						gotoMenuItem.Click      += new System.EventHandler(this.treeView_Node_Goto_Click);
						gotoMenuItem.Text       = GetFormResourceString(CONTEXTMENU_GOTO);	
						contextMenu.MenuItems.Add(gotoMenuItem);
					}

					MenuItem refreshMenuItem    = new MenuItem();
					refreshMenuItem.Click       += new System.EventHandler(this.treeView_Node_Refresh_Click);
					refreshMenuItem.Text        = GetFormResourceString(CONTEXTMENU_REFRESH);

					contextMenu.MenuItems.Add(refreshMenuItem);

					// The menu handlers act on SelectedNode, so the clicked node is selected
					// first; this also raises AfterSelect and refreshes the detail pane.
					if (!clickedNode.IsSelected)
					{
						treeViewMain.SelectedNode = clickedNode;
					}
				}

				contextMenu.Show(treeViewMain, new Point(e.X, e.Y));
			}
		}

        // context menu #1
		private void treeView_Refresh_All_Click(object sender, System.EventArgs e)
		{
			// Rebuilds the whole tree from the document, the same as the initial fill.
			Reload();
		}

        // context menu #2, #3
		private void treeView_Node_Goto_Click(object sender, System.EventArgs e)
        {
			// Acts on the selection, which treeView_MouseUp set to the right-clicked node.
			if (treeViewMain.SelectedNode is ProcessExplorerMainNode)
			{
				((ProcessExplorerMainNode) treeViewMain.SelectedNode).GoTo();
			}
        }

        // context menu #2, #3
        private void treeView_Node_Refresh_Click(object sender, System.EventArgs e)
		{
			if (treeViewMain.SelectedNode is ProcessExplorerMainNode)
			{
				((ProcessExplorerMainNode) treeViewMain.SelectedNode).Reload();
				// The detail pane is rebuilt after the node reloads so it does not show stale
				// children.
				ReloadDetailView();
			}
        }

		#endregion Main tree event handling

		#region Detail tree event handling

		private void detailTree_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// what was clicked?
			TreeNode clickedNode = treeViewDetail.GetNodeAt(e.X, e.Y);

			// The node is hit-tested before the check, so a right click on empty space shows no
			// menu.
			if (e.Button == MouseButtons.Right & e.Clicks == 1 &&  clickedNode != null)
			{
				ContextMenu contextMenu       = new ContextMenu();
				MenuItem gotoMenuItem         = new MenuItem();
				gotoMenuItem.Click            += new System.EventHandler(this.detailTree_Goto_Click);
                gotoMenuItem.Text             = GetFormResourceString(CONTEXTMENU_GOTO);
				
				contextMenu.MenuItems.Add(gotoMenuItem);

				if (!clickedNode.IsSelected)
				{
					// The Go To handler reads SelectedNode, so the clicked node is selected before
					// the menu opens.
					treeViewDetail.SelectedNode = clickedNode;
				}

				contextMenu.Show(treeViewDetail, new Point(e.X, e.Y));
			}
		}

		// context menu #1
		private void detailTree_Goto_Click(object sender, System.EventArgs e)
		{
			// Detail nodes of any other type ignore Go To.
			if (treeViewDetail.SelectedNode is ProcessExplorerDetailNode)
			{
				((ProcessExplorerDetailNode) treeViewDetail.SelectedNode).GoTo();
			}
		}

        // double click goto
		private void treeViewDetail_DoubleClick(object sender, System.EventArgs e)
		{
		    // Only leaf nodes navigate, so a double click on a node with children is left to the
		    // tree's own expand and collapse handling.
		    if (treeViewDetail.SelectedNode != null && treeViewDetail.SelectedNode.Nodes.Count == 0) {
		        detailTree_Goto_Click(sender, e);
		    }
		}

        // enter goto
        private void treeViewDetail_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		    // Keys.Return and Keys.Enter share the same value, so either test matches the same
		    // key. As with a double click, only a leaf node navigates.
		    if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Enter) {
		        if (treeViewDetail.SelectedNode != null && treeViewDetail.SelectedNode.Nodes.Count == 0) {
		            detailTree_Goto_Click(sender, e);
		        }
		    }
		}
		#endregion Detail tree event handling

		#region Sheets grid event handling

        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The sheets grid is rebuilt each time its tab becomes selected. Switching back to the
            // process-level tab does not rebuild anything.
            if (tabControl.SelectedTab == tabPageSheets)
            {
                sheetsGridControl.CreateTable(visibleVisioDocument.Diagram.PMDrawing);
            }
        }
		#endregion Sheets grid event handling

		#endregion TreeView Event handling
    }
}
