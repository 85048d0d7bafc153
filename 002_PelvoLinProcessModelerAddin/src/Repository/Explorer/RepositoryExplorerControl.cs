/*
 * Combines a repository folder tree, a document list and a toolbar into one explorer control. The
 * constructor links the tree and the list to each other and subscribes to their events. Those
 * handlers build context menus, refresh the selected tree node after list changes, and re-evaluate
 * the toolbar. The toolbar works in one of two modes held in isFolderToolBar: folder mode enables
 * buttons from the tree's possible functions and sends clicks to the tree, and document mode does
 * the same with the list. Document mode is chosen only while the list has selected items, while
 * Refresh and Help ignore the mode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
    /// <summary>
    /// Summary description for RepositoryExplorerControl.
    /// </summary>
    public class RepositoryExplorerControl : UserControl, ILocalizableForm
    {
        /// <summary>
        /// Designer container that owns imageListToolbar, because the image list is created with
        /// it. It is disposed in Dispose and exposed through Components.
        /// </summary>
        private IContainer components;
        private RepositoryFolderTreeControl repositoryFolderTreeControl;
        private RepositoryDocumentListControl repositoryDocumentListControl;
        private Panel panelExplorer;
        private Panel panelTree;
        private Splitter splitter;
        private Panel panelList;
        private ToolBar toolBar;
        private ToolBarButton toolBarButtonCopy;
        private ToolBarButton toolBarButtonCut;
        private ToolBarButton toolBarButtonPaste;
        private ToolBarButton toolBarButtonCheckout;
        private ToolBarButton toolBarButtonCheckin;
        private ToolBarButton toolBarButtonRevert;
        private ToolBarButton toolBarButtonOpen;
        private ToolBarButton toolBarButtonDelete;
        private ToolBarButton toolBarButtonHistory;
        private ToolBarButton toolBarButtonProperties;
        private ToolBarButton toolBarButtonRefresh;
        private ToolBarButton toolBarSeparator1;
        private ToolBarButton toolBarSeparator2;
        private ToolBarButton toolBarSeparator3;
        private ToolBarButton toolBarSeparator4;
        private ImageList imageListToolbar;
        private ToolBarButton toolBarButtonNewFolder;
        /// <summary>
        /// Set in the constructor after InitializeComponent, and read by GetResourceString for
        /// localized strings.
        /// </summary>
        private FormResourceManager formResourceManager;
        private ToolBarButton toolBarButtonHelp;
        private ToolBarButton toolBarButtonPasteUniqueCopy;

        /// <summary>
        /// Raised only through OnUpdateStatusBar, which runs after every tree refresh.
        /// </summary>
        public event UpdateStatusBarEventHandler UpdateStatusBar;

        /// <summary>
        /// Constructor
        /// </summary>
        public RepositoryExplorerControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Localization runs after InitializeComponent because it works on the child controls,
            // which must exist first.
            this.formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());

            // 
            // repositoryFolderTreeControl
            // 
            this.repositoryFolderTreeControl.RepositoryDocumentListControl = this.repositoryDocumentListControl;
            // The tree receives a reference to the list above, and its handlers are attached here
            // so they are in place before Init runs.
            this.repositoryFolderTreeControl.ShowFolderTreeContext += new ShowFolderTreeContextEventHandler(this.repositoryFolderTreeControl_ShowFolderTreeContext);
            this.repositoryFolderTreeControl.AfterRefresh += new AfterRefreshEventHandler(repositoryFolderTreeControl_AfterRefresh);
            this.repositoryFolderTreeControl.FolderSelectionChanged += new FolderSelectionChangedEventHandler(this.repositoryFolderTreeControl_FolderSelectionChanged);
            this.repositoryFolderTreeControl.CutStateChanged += new CutStateChangedEventHandler(this.repositoryFolderTreeControl_CutStateChanged);

            // don't localize, explorer window initialized from repository explorer, after control is completely loaded
            this.repositoryFolderTreeControl.Init(false);

            // The list holds a back reference to the tree, so each child control can reach the
            // other.
            this.repositoryDocumentListControl.RepositoryFolderTreeControl = this.repositoryFolderTreeControl;
            this.repositoryDocumentListControl.ShowDocumentListContext += new ShowDocumentListContextEventHandler(this.repositoryDocumentListControl_ShowDocumentListContext);
            this.repositoryDocumentListControl.ItemChanged += new ItemChangedEventHandler(this.repositoryDocumentListControl_ItemChanged);
            this.repositoryDocumentListControl.ItemDeleted += new ItemDeletedEventHandler(this.repositoryDocumentListControl_ItemDeleted);
            this.repositoryDocumentListControl.RefreshItems += new RefreshItemsEventHandler(this.repositoryDocumentListControl_RefreshItems);
            this.repositoryDocumentListControl.SelectionChanged += new SelectionChangedEventHandler(this.repositoryDocumentListControl_SelectionChanged);
            this.repositoryDocumentListControl.CutStateChanged += new CutStateChangedEventHandler(this.repositoryDocumentListControl_CutStateChanged);

            // Starts in folder mode, with buttons enabled from the tree's possible functions.
            UpdateFolderToolBar();
        }

        /// <summary>
        /// Part of ILocalizableForm; names the resource set that holds this control's strings.
        /// </summary>
        public string ResourceManagerBaseName
        {
            get
            {
                return "PelvoLin.ProcessModeler.Addin.Repository.Explorer.Resources.RepositoryExplorerControl";
            }
        }

        public IContainer Components
        {
            get { return this.components; }
        }

        /// <summary>
        /// Looks up the key through the static helper, using the manager created in the
        /// constructor.
        /// </summary>
        public string GetResourceString(string key)
        {
            return FormResourceManager.GetString(this.formResourceManager, key);
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void OnUpdateStatusBar()
        {
            if (this.UpdateStatusBar != null)
            {
                this.UpdateStatusBar();
            }
        }

        /// <summary>
        /// The repository id is taken from the tree control; this control stores none of its own.
        /// </summary>
        public string RepositoryId
        {
            get { return this.repositoryFolderTreeControl.RepositoryId;}
        }

        /// <summary>
        /// Refreshes only the tree. The toolbar's Refresh button passes true for waitCursor.
        /// </summary>
        public void RefreshExplorer(bool waitCursor)
        {
            this.repositoryFolderTreeControl.RefreshFolderTreeView(waitCursor);
        }

        /// <summary>
        /// Can only disable Cut and never enables it. It disables Cut when no global operation is
        /// running, the clipboard holds no explorer transport items and it has no file-drop data;
        /// otherwise Cut keeps its current state. The next toolbar update sets Cut again from the
        /// possible functions.
        /// </summary>
        public void UpdateCutToolBarButton()
        {
            if (!DBAccess.Instance.GlobalOperationIsRunning &&
                ExplorerTransportItemCollection.MakeFromClipboard() == null &&
                !Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop))
            {
                toolBarButtonCut.Enabled = false;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, and the image list with it, only when called with
            // disposing true.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. The Enter handlers and the toolbar's ButtonClick handler are
        /// attached here, not in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryExplorerControl));
            this.repositoryFolderTreeControl = new RepositoryFolderTreeControl();
            this.repositoryDocumentListControl = new RepositoryDocumentListControl();
            this.panelExplorer = new System.Windows.Forms.Panel();
            this.panelList = new System.Windows.Forms.Panel();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelTree = new System.Windows.Forms.Panel();
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonNewFolder = new System.Windows.Forms.ToolBarButton();
            this.toolBarSeparator1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCheckout = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCheckin = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonRevert = new System.Windows.Forms.ToolBarButton();
            this.toolBarSeparator2 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCut = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCopy = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPaste = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPasteUniqueCopy = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonDelete = new System.Windows.Forms.ToolBarButton();
            this.toolBarSeparator3 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonHistory = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonProperties = new System.Windows.Forms.ToolBarButton();
            this.toolBarSeparator4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonRefresh = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
            this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
            this.panelExplorer.SuspendLayout();
            this.panelList.SuspendLayout();
            this.panelTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // repositoryFolderTreeControl
            // 
            this.repositoryFolderTreeControl.AccessibleDescription = null;
            this.repositoryFolderTreeControl.AccessibleName = null;
            resources.ApplyResources(this.repositoryFolderTreeControl, "repositoryFolderTreeControl");
            this.repositoryFolderTreeControl.BackgroundImage = null;
            this.repositoryFolderTreeControl.Font = null;
            this.repositoryFolderTreeControl.Name = "repositoryFolderTreeControl";
            this.repositoryFolderTreeControl.ReadOnly = false;
            this.repositoryFolderTreeControl.SelectedNode = null;
            this.repositoryFolderTreeControl.Enter += new System.EventHandler(this.repositoryFolderTreeControl_Enter);
            // 
            // repositoryDocumentListControl
            // 
            this.repositoryDocumentListControl.AccessibleDescription = null;
            this.repositoryDocumentListControl.AccessibleName = null;
            resources.ApplyResources(this.repositoryDocumentListControl, "repositoryDocumentListControl");
            this.repositoryDocumentListControl.BackgroundImage = null;
            this.repositoryDocumentListControl.Font = null;
            this.repositoryDocumentListControl.Name = "repositoryDocumentListControl";
            this.repositoryDocumentListControl.ReadOnly = false;
            this.repositoryDocumentListControl.Enter += new System.EventHandler(this.repositoryDocumentListControl_Enter);
            // 
            // panelExplorer
            // 
            this.panelExplorer.AccessibleDescription = null;
            this.panelExplorer.AccessibleName = null;
            resources.ApplyResources(this.panelExplorer, "panelExplorer");
            this.panelExplorer.BackgroundImage = null;
            this.panelExplorer.Controls.Add(this.panelList);
            this.panelExplorer.Controls.Add(this.splitter);
            this.panelExplorer.Controls.Add(this.panelTree);
            this.panelExplorer.Font = null;
            this.panelExplorer.Name = "panelExplorer";
            // 
            // panelList
            // 
            this.panelList.AccessibleDescription = null;
            this.panelList.AccessibleName = null;
            resources.ApplyResources(this.panelList, "panelList");
            this.panelList.BackgroundImage = null;
            this.panelList.Controls.Add(this.repositoryDocumentListControl);
            this.panelList.Font = null;
            this.panelList.Name = "panelList";
            // 
            // splitter
            // 
            this.splitter.AccessibleDescription = null;
            this.splitter.AccessibleName = null;
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.BackgroundImage = null;
            this.splitter.Font = null;
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            // 
            // panelTree
            // 
            this.panelTree.AccessibleDescription = null;
            this.panelTree.AccessibleName = null;
            resources.ApplyResources(this.panelTree, "panelTree");
            this.panelTree.BackgroundImage = null;
            this.panelTree.Controls.Add(this.repositoryFolderTreeControl);
            this.panelTree.Font = null;
            this.panelTree.Name = "panelTree";
            // 
            // toolBar
            // 
            this.toolBar.AccessibleDescription = null;
            this.toolBar.AccessibleName = null;
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.BackgroundImage = null;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonOpen,
            this.toolBarButtonNewFolder,
            this.toolBarSeparator1,
            this.toolBarButtonCheckout,
            this.toolBarButtonCheckin,
            this.toolBarButtonRevert,
            this.toolBarSeparator2,
            this.toolBarButtonCut,
            this.toolBarButtonCopy,
            this.toolBarButtonPaste,
            this.toolBarButtonPasteUniqueCopy,
            this.toolBarButtonDelete,
            this.toolBarSeparator3,
            this.toolBarButtonHistory,
            this.toolBarButtonProperties,
            this.toolBarSeparator4,
            this.toolBarButtonRefresh,
            this.toolBarButtonHelp});
            this.toolBar.Font = null;
            this.toolBar.ImageList = this.imageListToolbar;
            this.toolBar.Name = "toolBar";
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButtonOpen
            // 
            resources.ApplyResources(this.toolBarButtonOpen, "toolBarButtonOpen");
            // 
            // toolBarButtonNewFolder
            // 
            resources.ApplyResources(this.toolBarButtonNewFolder, "toolBarButtonNewFolder");
            // 
            // toolBarSeparator1
            // 
            resources.ApplyResources(this.toolBarSeparator1, "toolBarSeparator1");
            // 
            // toolBarButtonCheckout
            // 
            resources.ApplyResources(this.toolBarButtonCheckout, "toolBarButtonCheckout");
            // 
            // toolBarButtonCheckin
            // 
            resources.ApplyResources(this.toolBarButtonCheckin, "toolBarButtonCheckin");
            // 
            // toolBarButtonRevert
            // 
            resources.ApplyResources(this.toolBarButtonRevert, "toolBarButtonRevert");
            // 
            // toolBarSeparator2
            // 
            resources.ApplyResources(this.toolBarSeparator2, "toolBarSeparator2");
            // 
            // toolBarButtonCut
            // 
            resources.ApplyResources(this.toolBarButtonCut, "toolBarButtonCut");
            // 
            // toolBarButtonCopy
            // 
            resources.ApplyResources(this.toolBarButtonCopy, "toolBarButtonCopy");
            // 
            // toolBarButtonPaste
            // 
            resources.ApplyResources(this.toolBarButtonPaste, "toolBarButtonPaste");
            // 
            // toolBarButtonPasteUniqueCopy
            // 
            resources.ApplyResources(this.toolBarButtonPasteUniqueCopy, "toolBarButtonPasteUniqueCopy");
            // 
            // toolBarButtonDelete
            // 
            resources.ApplyResources(this.toolBarButtonDelete, "toolBarButtonDelete");
            // 
            // toolBarSeparator3
            // 
            resources.ApplyResources(this.toolBarSeparator3, "toolBarSeparator3");
            // 
            // toolBarButtonHistory
            // 
            resources.ApplyResources(this.toolBarButtonHistory, "toolBarButtonHistory");
            // 
            // toolBarButtonProperties
            // 
            resources.ApplyResources(this.toolBarButtonProperties, "toolBarButtonProperties");
            // 
            // toolBarSeparator4
            // 
            resources.ApplyResources(this.toolBarSeparator4, "toolBarSeparator4");
            // 
            // toolBarButtonRefresh
            // 
            resources.ApplyResources(this.toolBarButtonRefresh, "toolBarButtonRefresh");
            // 
            // toolBarButtonHelp
            // 
            resources.ApplyResources(this.toolBarButtonHelp, "toolBarButtonHelp");
            // 
            // imageListToolbar
            // 
            this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
            this.imageListToolbar.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListToolbar.Images.SetKeyName(0, "");
            this.imageListToolbar.Images.SetKeyName(1, "");
            this.imageListToolbar.Images.SetKeyName(2, "");
            this.imageListToolbar.Images.SetKeyName(3, "");
            this.imageListToolbar.Images.SetKeyName(4, "");
            this.imageListToolbar.Images.SetKeyName(5, "");
            this.imageListToolbar.Images.SetKeyName(6, "");
            this.imageListToolbar.Images.SetKeyName(7, "");
            this.imageListToolbar.Images.SetKeyName(8, "");
            this.imageListToolbar.Images.SetKeyName(9, "");
            this.imageListToolbar.Images.SetKeyName(10, "");
            this.imageListToolbar.Images.SetKeyName(11, "");
            this.imageListToolbar.Images.SetKeyName(12, "");
            this.imageListToolbar.Images.SetKeyName(13, "");
            // 
            // RepositoryExplorerControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.panelExplorer);
            this.Font = null;
            this.Name = "RepositoryExplorerControl";
            this.panelExplorer.ResumeLayout(false);
            this.panelList.ResumeLayout(false);
            this.panelTree.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Events
        /// <summary>
        /// Chooses menu items by the number of selected list items. One item adds its own items if
        /// it is a FolderItem or DocumentItem, and two or more add the list's multiple-selection
        /// items. With none selected, the choice depends on the tree's selected node: a FolderNode
        /// adds folder items and a TrashNode adds trash items.
        /// </summary>
        private void repositoryDocumentListControl_ShowDocumentListContext(Control control, System.Drawing.Point p, ListView.SelectedListViewItemCollection selectedItems)
        {
            ContextMenu contextMenu = new ContextMenu();
            if (selectedItems.Count == 1)
            {
                // one item per folder or document selected
                if (selectedItems[0] is FolderItem)
                    ((FolderItem)selectedItems[0]).AddContextMenuItems(contextMenu);
                // Checked separately from the FolderItem test. An item of neither type adds
                // nothing, so the menu stays empty and is not shown.
                if (selectedItems[0] is DocumentItem)
                    ((DocumentItem)selectedItems[0]).AddContextMenuItems(contextMenu);
            }
            else if (selectedItems.Count > 1)
            {
                // multiple items per folder selected
                this.repositoryDocumentListControl.AddMultipleSelectionContextMenuItems(contextMenu);
            }
            else if (this.repositoryFolderTreeControl.SelectedNode is FolderNode)
            {
                // no item per folder selected
                this.repositoryDocumentListControl.AddFolderContextMenuItems(contextMenu);
            }
            else if (this.repositoryFolderTreeControl.SelectedNode is TrashNode)
            {
                // Reached only with an empty list selection while the trash node is selected in
                // the tree.
                this.repositoryDocumentListControl.AddTrashContextMenuItems(contextMenu);
            }

            // An empty menu is never shown, for example when the tree's selection is neither a
            // folder nor the trash.
            if (contextMenu.MenuItems.Count > 0)
            {
                contextMenu.Show(control, p);
            }
        }

        /// <summary>
        /// Only a changed folder needs the tree's selected node refreshed, since folders also
        /// appear in the tree. Every change, folders included, then re-evaluates the toolbar in
        /// document mode.
        /// </summary>
        private void repositoryDocumentListControl_ItemChanged(RepositoryExplorerItem repositoryExplorerItem)
        {
            if (repositoryExplorerItem is FolderItem)
            {
                if (this.repositoryFolderTreeControl != null)
                {
                    this.repositoryFolderTreeControl.RefreshSelectedNode(false);
                }
            }

            UpdateDocumentToolBar();
        }

        /// <summary>
        /// Same refresh as for a changed item, but the toolbar is not updated here.
        /// </summary>
        private void repositoryDocumentListControl_ItemDeleted(RepositoryExplorerItem repositoryExplorerItem)
        {
            if (repositoryExplorerItem is FolderItem)
            {
                if (this.repositoryFolderTreeControl != null)
                {
                    this.repositoryFolderTreeControl.RefreshSelectedNode(false);
                }
            }
        }

        /// <summary>
        /// The tree's selected node is refreshed, with true passed, rather than the list reloading
        /// itself.
        /// </summary>
        private void repositoryDocumentListControl_RefreshItems()
        {
            if (this.repositoryFolderTreeControl != null)
            {
                this.repositoryFolderTreeControl.RefreshSelectedNode(true);
            }
        }

        private void repositoryDocumentListControl_SelectionChanged(ListView.SelectedListViewItemCollection selectedItems)
        {
            UpdateDocumentToolBar();
        }

        /// <summary>
        /// Keeps the current mode and only re-evaluates the enabled buttons.
        /// </summary>
        private void repositoryDocumentListControl_CutStateChanged()
        {
            UpdateToolBar();
        }

        /// <summary>
        /// Entering the list switches to document mode only if items are selected; otherwise the
        /// toolbar stays in folder mode.
        /// </summary>
        private void repositoryDocumentListControl_Enter(object sender, EventArgs e)
        {
            UpdateDocumentToolBar();
        }

        /// <summary>
        /// A click that is not on a RepositoryExplorerNode, including a null node, gets the
        /// empty-area menu items instead.
        /// </summary>
        private void repositoryFolderTreeControl_ShowFolderTreeContext(Control control, System.Drawing.Point p, TreeNode treeNode)
        {
            ContextMenu contextMenu = new ContextMenu();
            if (treeNode is RepositoryExplorerNode)
            {
                ((RepositoryExplorerNode)treeNode).AddContextMenuItems(contextMenu);
            }
            else
            {
                this.repositoryFolderTreeControl.AddEmptyAreaContextMenuItems(contextMenu);
            }

            if (contextMenu.MenuItems.Count > 0)
            {
                contextMenu.Show(control, p);
            }
        }

        /// <summary>
        /// Lets the host update its status bar after every tree refresh.
        /// </summary>
        private void repositoryFolderTreeControl_AfterRefresh()
        {
            OnUpdateStatusBar();
        }

        /// <summary>
        /// Selecting a folder always forces folder mode, even if list items are still selected.
        /// </summary>
        private void repositoryFolderTreeControl_FolderSelectionChanged(RepositoryExplorerNode repositoryExplorerNode)
        {
            UpdateFolderToolBar();
        }

        private void repositoryFolderTreeControl_CutStateChanged()
        {
            UpdateToolBar();
        }

        private void repositoryFolderTreeControl_Enter(object sender, EventArgs e)
        {
            UpdateFolderToolBar();
        }
        #endregion

        #region ToolBar
        /// <summary>
        /// True means buttons and clicks follow the tree, false means they follow the list. The
        /// constructor sets it to true through UpdateFolderToolBar.
        /// </summary>
        private bool isFolderToolBar;
        /// <summary>
        /// Re-reads the possible functions for the current mode without changing the mode.
        /// </summary>
        private void UpdateToolBar()
        {
            if (isFolderToolBar)
            {
                UdateToolBar(this.repositoryFolderTreeControl.GetPossibleFunctions());
            }
            else
            {
                UdateToolBar(this.repositoryDocumentListControl.GetPossibleFunctions());
            }
        }

        private void UpdateFolderToolBar()
        {
            isFolderToolBar = true;
            UpdateToolBar();
        }

        /// <summary>
        /// For example, with two list items selected the toolbar switches to document mode; with
        /// none it falls back to folder mode.
        /// </summary>
        private void UpdateDocumentToolBar()
        {
            if (this.repositoryDocumentListControl.SelectedItems.Count > 0)
            {
                isFolderToolBar = false;
                UpdateToolBar();
            }
            else
            {
                UpdateFolderToolBar();
            }
        }

        /// <summary>
        /// Sets Enabled on every action button on each call, so earlier changes such as
        /// UpdateCutToolBarButton's are overwritten. ArrayList.Contains compares with Equals, so
        /// boxed enum values match. For example, a list holding only Open and Copy leaves Open,
        /// Copy, Refresh and Help enabled; separators are never touched.
        /// </summary>
        private void UdateToolBar(System.Collections.ArrayList possibleFunctions)
        {
            toolBarButtonOpen.Enabled = possibleFunctions.Contains(RepositoryFunction.Open);
            toolBarButtonNewFolder.Enabled = possibleFunctions.Contains(RepositoryFunction.New);
            toolBarButtonCheckout.Enabled = possibleFunctions.Contains(RepositoryFunction.OpenRevision);
            toolBarButtonCheckin.Enabled = possibleFunctions.Contains(RepositoryFunction.CloseRevision);
            toolBarButtonRevert.Enabled = possibleFunctions.Contains(RepositoryFunction.Revert);
            toolBarButtonCut.Enabled = possibleFunctions.Contains(RepositoryFunction.Cut);
            toolBarButtonCopy.Enabled = possibleFunctions.Contains(RepositoryFunction.Copy);
            toolBarButtonPaste.Enabled = possibleFunctions.Contains(RepositoryFunction.Paste);
            toolBarButtonPasteUniqueCopy.Enabled = possibleFunctions.Contains(RepositoryFunction.PasteUniqueCopy);
            toolBarButtonDelete.Enabled = possibleFunctions.Contains(RepositoryFunction.Delete);
            toolBarButtonHistory.Enabled = possibleFunctions.Contains(RepositoryFunction.History);
            toolBarButtonProperties.Enabled = possibleFunctions.Contains(RepositoryFunction.Properties);
            toolBarButtonRefresh.Enabled = true;
            toolBarButtonHelp.Enabled = true;
        }

        /// <summary>
        /// Refresh and Help are handled before the mode check and behave the same in both modes.
        /// Every other button goes to the handler for the current mode.
        /// </summary>
        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == toolBarButtonRefresh)
            {
                this.RefreshExplorer(true);
            }
            else if (e.Button == toolBarButtonHelp)
            {
                VisioDocumentHelper.ShowHelpTopic(25400);
            }
            else
            {
                if (isFolderToolBar)
                {
                    FolderToolBarEventHandler(e.Button);
                }
                else
                {
                    DocumentToolBarEventHandler(e.Button);
                }
            }
        }

        /// <summary>
        /// Open, Checkout, Checkin, Revert and History have no folder action, so clicking them in
        /// folder mode does nothing. Every call passes true.
        /// </summary>
        private void FolderToolBarEventHandler(ToolBarButton button)
        {
            if (button == toolBarButtonNewFolder)
            {
                this.repositoryFolderTreeControl.NewFolder(true);
            }
            else if (button == toolBarButtonCut)
            {
                this.repositoryFolderTreeControl.CutSelectedNode(true);
            }
            else if (button == toolBarButtonCopy)
            {
                this.repositoryFolderTreeControl.CopySelectedNode(true);
            }
            else if (button == toolBarButtonPaste)
            {
                this.repositoryFolderTreeControl.PasteToSelectedNode(true);
            }
            else if (button == toolBarButtonPasteUniqueCopy)
            {
                this.repositoryFolderTreeControl.PasteUniqueCopyToSelectedNode(true);
            }
            else if (button == toolBarButtonDelete)
            {
                this.repositoryFolderTreeControl.DeleteSelectedNode(true);
            }
            else if (button == toolBarButtonProperties)
            {
                this.repositoryFolderTreeControl.ShowSelectedNodesProperties(true);
            }
        }

        /// <summary>
        /// NewFolder, Paste and PasteUniqueCopy have no document action, so clicking them in
        /// document mode does nothing even when enabled. Every call passes true.
        /// </summary>
        private void DocumentToolBarEventHandler(ToolBarButton button)
        {
            if (button == toolBarButtonOpen)
            {
                this.repositoryDocumentListControl.OpenSelection(true);
            }
            else if (button == toolBarButtonCheckout)
            {
                this.repositoryDocumentListControl.OpenRevisionSelection(true);
            }
            else if (button == toolBarButtonCheckin)
            {
                this.repositoryDocumentListControl.CloseRevisionSelection(true);
            }
            else if (button == toolBarButtonRevert)
            {
                this.repositoryDocumentListControl.RevertSelection(true);
            }
            else if (button == toolBarButtonCut)
            {
                this.repositoryDocumentListControl.CutSelection(true);
            }
            else if (button == toolBarButtonCopy)
            {
                this.repositoryDocumentListControl.CopySelection(true);
            }
            else if (button == toolBarButtonDelete)
            {
                this.repositoryDocumentListControl.DeleteSelection(true);
            }
            else if (button == toolBarButtonHistory)
            {
                this.repositoryDocumentListControl.ShowSelectionHistory(true);
            }
            else if (button == toolBarButtonProperties)
            {
                this.repositoryDocumentListControl.ShowSelectionProperties(true);
            }
        }
        #endregion
    }
}
