namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	using PelvoLin.ProcessModeler.Addin.Repository.Code;
	using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
	using PelvoLin.ProcessModeler.Addin.Repository.Package;
	using PelvoLin.ProcessModeler.Addin.Repository.Util;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Core.Util;
	using PelvoLin.ProcessModeler.Database;
	using PelvoLin.ProcessModeler.Database.Configuration;
	using PelvoLin.ProcessModeler.Database.ObjectData;

	/// <summary>
	///		Tree control showing the folders of the repository.
	/// </summary>
	public class RepositoryFolderTreeControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		///		The repositoryTreeView.
		/// </summary>
		private RepositoryTreeView treeViewFolders;
		/// <summary>
		///		Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		///		Event delegate when a repository folder is selected (changed).
		/// </summary>
		public event FolderSelectionChangedEventHandler FolderSelectionChanged;
		/// <summary>
		///		Event delegate when context of the repository folder treeview control should be shown outside the control.
		/// </summary>
		public event ShowFolderTreeContextEventHandler ShowFolderTreeContext;
		/// <summary>
		///		Event delegate when treeView was refreshed.
		/// </summary>
		public event AfterRefreshEventHandler AfterRefresh;
		/// <summary>
		///		Event delegate when cut state of items in document list control has changed.
		/// </summary>
		public event CutStateChangedEventHandler CutStateChanged;
		/// <summary>
		///		The RepositoryDocumentListControl to be refreshed when a new folder is selected.
		/// </summary>
		private RepositoryDocumentListControl repositoryDocumentListControl;
		/// <summary>
		///		The background color of a drop target.
		/// </summary>
		private Color dropTargetBackColor = Color.White;
		/// <summary>
		///		The drop target treenode.
		/// </summary>
		private TreeNode dropTarget;
		/// <summary>
		///		Hide Explorer "trash" icon.
		/// </summary>
		private bool hideTrash;
		/// <summary>
		///		True if control is in readonly mode.
		/// </summary>
		private bool readOnly;

		/// <summary>
		///		Creates a RepositoryFolderTreeControl.
		/// </summary>
		public RepositoryFolderTreeControl()
		{
			// The shared image list can only be assigned after InitializeComponent has created the
			// tree view.
			InitializeComponent();

			// Set image list ...
			treeViewFolders.ImageList = RepositoryImageList.Instance.ImageList;
		}

		/// <summary>
		///		Gets or sets the selected node.
		/// </summary>
		public TreeNode SelectedNode
		{
			set
			{
				treeViewFolders.SelectedNode = value;
			}
			get
			{
				return treeViewFolders.SelectedNode;
			}
		}
		/// <summary>
		///		Inits repository folder tree view.
		/// </summary>
		/// <param name="hideTrash">Hide Explorer "trash" icon.</param>
		public void Init(bool hideTrash)
		{
			this.hideTrash = hideTrash;
			// Errors are shown to the user and not rethrown, so callers cannot tell that the load
			// failed.
			try
			{
				InitFolderTreeView();
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Inits repository folder tree view with an optional selected folder id.
		/// </summary>
		/// <param name="selectedFolderId">Optional folder id of selected folder.</param>
		/// <param name="hideTrash">Hide Explorer "trash" icon.</param>
		public void Init(int selectedFolderId, bool hideTrash)
		{
			this.hideTrash = hideTrash;
			try
			{
				InitFolderTreeView();
				// int.MaxValue stands for the trash here, as in SelectedFolderFullName.
				// SelectedFolderId also returns int.MaxValue whenever the selection is not a
				// FolderNode. When no trash node exists, the selection stays on the root set by
				// InitFolderTreeView.
				if (selectedFolderId == int.MaxValue)
				{
					// Trash requested ...
					TrashNode trashNode = GetTrashNode();
					if (trashNode != null)
					{
						SelectedNode = trashNode;
					}
				}
				else
				{
					// Expand selected folder ...
					TreeNodeCollection nodes = treeViewFolders.Nodes;
					// Walks the path from the root down. Each level is searched only among the
					// children of the node matched one level up, and those children are loaded
					// first so they exist. If a level finds no match, nodes is not advanced, so
					// the later levels are searched in the same collection.
					foreach (FolderData folderData in new Folder().GetPathFolderDatas(selectedFolderId))
					{
						foreach (TreeNode treeNode in nodes)
						{
							if (treeNode is FolderNode && ((FolderNode) treeNode).FolderId == folderData.FolderId)
							{
								if (folderData.FolderId != selectedFolderId)
								{
									// Load current folder children and expand node ...
									((FolderNode) treeNode).LoadChildren(false);
									nodes = treeNode.Nodes;
								}
								else
								{
									// The requested folder is selected ...
									SelectedNode = treeNode;
								}
								// The inner search stops at the first node with a matching id on
								// each level.
								break;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Gets the selected folder id. MaxValue if the no child folder is selected.
		/// </summary>
		public int SelectedFolderId
		{
			get
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					return ((FolderNode) treeViewFolders.SelectedNode).FolderId;
				}
				return int.MaxValue;
			}
		}
		/// <summary>
		///		Gets the selected folder name. Empty string if no folder is selected.
		/// </summary>
		public string SelectedFolderName
		{
			get
			{
				// Unlike SelectedFolderId, this returns the text of any explorer node, the trash
				// included.
				if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
				{
					return treeViewFolders.SelectedNode.Text;
				}
				return "";
			}
		}
		/// <summary>
		///		Gets the selected folder fullname. Empty string if no folder is selected.
		/// </summary>
		public string SelectedFolderFullName
		{
			get
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					return FolderData.GetFolder(((FolderNode) treeViewFolders.SelectedNode).FolderId).FullName;
				}
				if (treeViewFolders.SelectedNode is TrashNode)
				{
					return FolderData.GetFolder(int.MaxValue).FullName;
				}
				return "";
			}
		}
		/// <summary>
		///		Gets or sets whether or not folder tree control is readonly.
		/// </summary>
		public bool ReadOnly
		{
			set
			{
				readOnly = value;
				// Read-only mode also turns off dropping onto the tree.
				treeViewFolders.AllowDrop = !readOnly;
			}
			get
			{
				return readOnly;
			}
		}
		/// <summary>
		///		Sets the RepositoryDocumentListControl descendant to be acted upon.
		/// </summary>
		public RepositoryDocumentListControl RepositoryDocumentListControl
		{
			set
			{
				repositoryDocumentListControl = value;
			}
		}
		/// <summary>
		///		Adds empty tree area context menu items to contextMenu.
		/// </summary>
		/// <param name="contextMenu">The ContextMenu to add items to.</param>
		public void AddEmptyAreaContextMenuItems(ContextMenu contextMenu)
		{
			MenuItem menuItem = new MenuItem();
			menuItem.Click += new EventHandler(emptyContext_Refresh);
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			contextMenu.MenuItems.Add(menuItem);
		}
		/// <summary>
		///		Gets the repository id. Null if no repository has been initialized.
		/// </summary>
		public string RepositoryId
		{
			get
			{
				// A repository id exists only when the tree holds exactly one root node and that
				// node is a RepositoryNode.
				if (treeViewFolders.Nodes.Count == 1 && treeViewFolders.Nodes[0] is RepositoryNode)
				{
					return ((RepositoryNode) treeViewFolders.Nodes[0]).RepositoryId;
				}
				return null;
			}
		}
		/// <summary>
		///		Gets an ArrayList with possible RepositoryFunctions for the selected node.
		///		Used to create a context menu outside the repository explorer control.
		///	</summary>
		public ArrayList GetPossibleFunctions()
		{
			if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
			{
				return ((RepositoryExplorerNode) treeViewFolders.SelectedNode).GetPossibleFunctions();
			}
			return new ArrayList();
		}
		/// <summary>
		///		Gets the RepositoryNode.
		/// </summary>
		/// <returns>The RepositoryNode for the current repository.</returns>
		private RepositoryNode GetRepositoryNode()
		{
			if (treeViewFolders.Nodes.Count == 1 && treeViewFolders.Nodes[0] is RepositoryNode)
			{
				return (RepositoryNode) treeViewFolders.Nodes[0];
			}
			return null;
		}
		/// <summary>
		///		Gets the TrashNode.
		/// </summary>
		/// <returns>The TrashNode for the current repository.</returns>
		private TrashNode GetTrashNode()
		{
			RepositoryNode repositoryNode = GetRepositoryNode();
			if (repositoryNode != null)
			{
				return repositoryNode.GetTrashNode();
			}
			return null;
		}
		/// <summary>
		///		Fires event FolderSelectionChanged.
		/// </summary>
		/// <param name="repositoryExplorerNode">Selected node.</param>
		private void OnFolderSelectionChanged(RepositoryExplorerNode repositoryExplorerNode)
		{
			if (FolderSelectionChanged != null)
			{
				FolderSelectionChanged(repositoryExplorerNode);
			}
		}
		/// <summary>
		///		Fires event AfterRefresh.
		/// </summary>
		private void OnAfterRefresh()
		{
			if (AfterRefresh != null)
			{
				AfterRefresh();
			}
		}
		/// <summary>
		///		Fires event ShowFolderTreeContext.
		/// </summary>
		/// <param name="control">The Control object where the context menu should be shown.</param>
		/// <param name="p">Mouse position where the context menu should be shown.</param>
		/// <param name="treeNode">The TreeNode if any at Mouse position p.</param>
		private void OnShowFolderTreeContext(Control control, Point p, TreeNode treeNode)
		{
			if (ShowFolderTreeContext != null)
			{
				ShowFolderTreeContext(control, p, treeNode);
			}
		}
		/// <summary>
		///		Fires event CutStateChanged.
		/// </summary>
		private void OnCutStateChanged()
		{
			if (CutStateChanged != null)
			{
				CutStateChanged();
			}
		}
		/// <summary>
		///		Inits refository tree view with root folder as the root node.
		/// </summary>
		private void InitFolderTreeView()
		{
			// Clearing the nodes first means missing permission or a missing root leaves an empty
			// tree. Cut state and AfterRefresh still run in that case. The content list and shared
			// image list are reset only when a list control is attached.
			treeViewFolders.Nodes.Clear();
			if (repositoryDocumentListControl != null)
			{
				repositoryDocumentListControl.ClearItems();
				RepositoryImageList.Instance.Reset();
			}
			if (new RepositoryAccessPermission().HasPermission(RepositoryFunction.Any))
			{
				FolderData rootFolderData = new Folder().GetRootFolderData();
				if (rootFolderData != null)
				{
					treeViewFolders.Nodes.Add(new RepositoryNode(RepositoryAccessPermission.RepositoryId, rootFolderData, hideTrash, this));
					// Selecting the root raises AfterSelect, which loads its content into the
					// list.
					treeViewFolders.SelectedNode = treeViewFolders.Nodes[0];
				}
			}

			// Update cut state ...
			UpdateCutState(false);

			// Fire event ...
			OnAfterRefresh();
		}
		/// <summary>
		///		Refreshes the repository tree view.
		/// </summary>
		/// <param name="waitCursor">Whether or not to show the wait cursor if it takes some time.</param>
		public void RefreshFolderTreeView(bool waitCursor)
		{
			// Suspend refresh timer ...
			RepositoryExplorerFactory.Instance.StopRefreshTimer();

			// The refresh timer stays stopped for the whole refresh so it cannot start another one
			// midway. The finally block restarts it even after an error.
			try
			{
				bool treeViewRefreshed = false;
				if (waitCursor)
				{
					Cursor.Current = Cursors.WaitCursor;
				}
				if (new RepositoryAccessPermission().HasPermission(RepositoryFunction.Any))
				{
					RepositoryNode repositoryNode = GetRepositoryNode();
					FolderData folderData = new Folder().GetRootFolderData();
					// The tree is refreshed in place only while it shows the same repository and
					// the same root folder. A different repository or root, a missing root or
					// missing permission rebuilds it through InitFolderTreeView.
					if (folderData != null && repositoryNode != null && 
						repositoryNode.RepositoryId == RepositoryAccessPermission.RepositoryId && 
						repositoryNode.FolderId == Convert.ToInt32(folderData.FolderId))
					{
						// Refresh repository node ...
						repositoryNode.Refresh();
						// Refresh content list ...
						RefreshContentList(false, waitCursor, false);
						// Update cut state ...
						UpdateCutState(false);
						treeViewRefreshed = true;
						// Fire event ...
						OnAfterRefresh();
					}
				}
				if (!treeViewRefreshed)
				{
					InitFolderTreeView();
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			finally
			{
				if (waitCursor)
				{
					Cursor.Current = Cursors.Default;
				}
				// Resume refresh timer ...
				RepositoryExplorerFactory.Instance.StartRefreshTimer();
			}
		}
		/// <summary>
		///		Refreshes the selected node.
		/// </summary>
		/// <param name="refreshContentList">Refreshes content list if true.</param>
		public void RefreshSelectedNode(bool refreshContentList)
		{
			// Suspend refresh timer ...
			RepositoryExplorerFactory.Instance.StopRefreshTimer();

			try
			{
				if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
				{
					// When the node's own Refresh returns false, the parent FolderNode reloads its
					// children instead. A node whose parent is not a FolderNode gets no further
					// refresh.
					if (!((RepositoryExplorerNode) treeViewFolders.SelectedNode).Refresh())
					{
						// Might be required to refresh the parent node ...
						if (treeViewFolders.SelectedNode.Parent is FolderNode)
						{
							((FolderNode) treeViewFolders.SelectedNode.Parent).RefreshChildren();
						}
					}
					// Refresh content list ...
					if (refreshContentList)
					{
						RefreshContentList(false, true, false);
					}
					// Update cut state ...
					UpdateCutState(false);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			finally
			{
				// Resume refresh timer ...
				RepositoryExplorerFactory.Instance.StartRefreshTimer();
			}
		}
		/// <summary>
		///		Refreshes content list control if the current selected node has got one.
		/// </summary>
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// <param name="waitCursor">Shows wait cursor if true.</param>
		/// <param name="resetContent">Resets content if true and does not otherwise.</param>
		private void RefreshContentList(bool showMessage, bool waitCursor, bool resetContent)
		{
			try
			{
				if (waitCursor)
				{
					Cursor.Current = Cursors.WaitCursor;
				}
				if (repositoryDocumentListControl != null && treeViewFolders.SelectedNode is RepositoryExplorerNode)
				{
					((RepositoryExplorerNode) treeViewFolders.SelectedNode).LoadContent(repositoryDocumentListControl, showMessage, resetContent);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			finally
			{
				if (waitCursor)
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		/// <summary>
		///		Updates cut state on current tree nodes and maybe on content list items.
		/// </summary>
		/// <param name="includingContentList">True if cut state on content list should be updated.</param>
		public void UpdateCutState(bool includingContentList)
		{
			// In read-only mode cut state is never updated.
			if (readOnly)
			{
				return;
			}
			try
			{
				RepositoryNode node = GetRepositoryNode();
				if (node != null)
				{
					// The nodes marked as cut are derived from the explorer items currently on the
					// clipboard.
					node.UpdateCutState(ExplorerTransportItemCollection.MakeFromClipboard());
					// Update content list if requested ...
					if (includingContentList)
					{
						// Passing true requires a RepositoryDocumentListControl to be set. With
						// false, listeners get CutStateChanged instead and update their list
						// themselves.
						repositoryDocumentListControl.UpdateCutState();
					}
					else
					{
						OnCutStateChanged();
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Clean up any resources being used.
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

		#region Component Designer generated code
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryFolderTreeControl));
			this.treeViewFolders = new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryTreeView();
			this.SuspendLayout();
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.AccessibleDescription = null;
			this.treeViewFolders.AccessibleName = null;
			this.treeViewFolders.AllowDrop = true;
			resources.ApplyResources(this.treeViewFolders, "treeViewFolders");
			this.treeViewFolders.BackgroundImage = null;
			this.treeViewFolders.Font = null;
			this.treeViewFolders.HideSelection = false;
			this.treeViewFolders.ItemHeight = 16;
			this.treeViewFolders.LabelEdit = true;
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.Sorted = true;
			this.treeViewFolders.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewFolders_DragDrop);
			this.treeViewFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFolders_BeforeExpand);
			this.treeViewFolders.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewFolders_DragOver);
			this.treeViewFolders.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewFolders_AfterLabelEdit);
			this.treeViewFolders.DragLeave += new System.EventHandler(this.treeViewFolders_DragLeave);
			this.treeViewFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			this.treeViewFolders.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewFolders_MouseUp);
			this.treeViewFolders.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewFolders_DragEnter);
			this.treeViewFolders.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeViewFolders_KeyUp);
			this.treeViewFolders.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewFolders_BeforeLabelEdit);
			this.treeViewFolders.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewFolders_ItemDrag);
			// 
			// RepositoryFolderTreeControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.treeViewFolders);
			this.Font = null;
			this.Name = "RepositoryFolderTreeControl";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		///		Event after selecting a tree node.
		///	</summary>
		private void treeViewFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Selecting a node resets and reloads the content list and shows a message when access
			// is missing. RefreshContentList handles its own errors.
			try
			{
				// Refresh content list, i.e. package documents ...
				RefreshContentList(true, true, true);
				// Fire event ...
				if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
				{
					OnFolderSelectionChanged((RepositoryExplorerNode) treeViewFolders.SelectedNode);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		#region Tree node editing
		/// <summary>
		///		Event before editing a tree node.
		///	</summary>
		private void treeViewFolders_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Editing starts cancelled and is allowed only outside read-only mode, for a
			// ChildFolderNode with ChangeProperties permission, so no other node type can be
			// renamed. An exception keeps the edit cancelled.
			e.CancelEdit = true;
			try
			{
				if (!readOnly && treeViewFolders.SelectedNode is ChildFolderNode)
				{
					if (((ChildFolderNode) treeViewFolders.SelectedNode).HasPermission(RepositoryFunction.ChangeProperties))
					{
						e.CancelEdit = false;
					}
					else
					{
						RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.ChangeProperties, treeViewFolders.SelectedNode);
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Event after editing a tree node.
		///	</summary>
		private void treeViewFolders_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// The edit stays cancelled unless Rename succeeds, so the node keeps its old text.
			// e.Label is null when the text is left unchanged or the edit is aborted. An empty
			// label is rejected without a message, and a false Rename result is reported as a
			// duplicate name.
			e.CancelEdit = true;
			try
			{
				if (treeViewFolders.SelectedNode is ChildFolderNode && e.Label != null && e.Label.Length > 0)
				{
					ChildFolderNode childFolderNode = (ChildFolderNode) treeViewFolders.SelectedNode;
					if (childFolderNode.HasPermission(RepositoryFunction.ChangeProperties))
					{
						if (childFolderNode.Rename(e.Label))
						{
							e.CancelEdit = false;
						}
						else
						{
							MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folder.duplicate.name"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		#endregion

		/// <summary>
		///		Event before expanding a tree node.
		///	</summary>
		private void treeViewFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// Expansion is cancelled unless LoadChildren(true) succeeds. Nodes that are not
			// FolderNode never expand, and an exception leaves the node collapsed.
			e.Cancel = true;
			try
			{
				if (e.Node is FolderNode)
				{
					if (((FolderNode) e.Node).LoadChildren(true))
					{
						e.Cancel = false;
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Event when mouse up on tree node.
		///	</summary>
		private void treeViewFolders_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				// A right click first selects the node under the mouse so the context functions
				// act on it, which raises AfterSelect and reloads the content list. On an empty
				// area the selection is kept and a null node is passed on.
				if (e.Clicks == 1 && e.Button == MouseButtons.Right)
				{
					TreeNode treeNode = treeViewFolders.GetNodeAt(e.X, e.Y);
					if (treeNode != null)
					{
						treeViewFolders.SelectedNode = treeNode;
					}
					OnShowFolderTreeContext(treeViewFolders, new Point(e.X, e.Y), treeNode);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		#region Keyboard events
		/// <summary>
		///		Event on key up. Invokes different actions.
		/// </summary>
		private void treeViewFolders_KeyUp(object sender, KeyEventArgs e)
		{
			// Read-only mode ignores every key, F5 and F6 included.
			if (readOnly)
			{
				return;
			}
			try
			{
				// Single keys are compared by KeyData, so they do nothing with a modifier held.
				// The Ctrl shortcuts compare KeyCode, so Shift or Alt held along with Ctrl still
				// triggers them.
				if (e.KeyData == Keys.Escape)
				{
					// Clear clipboard ...
					ClearClipboard();
				}
				else if (e.KeyData == Keys.Delete)
				{
					// Delete ...
					DeleteSelectedNode(true);
				}
				else if (e.KeyData == Keys.F2)
				{
					// Rename ...
					if (treeViewFolders.SelectedNode != null)
					{
						treeViewFolders.SelectedNode.BeginEdit();
					}
				}
				else if (e.KeyData == Keys.F5)
				{
					// Refresh ...
					RefreshFolderTreeView(true);
				}
				else if (e.KeyData == Keys.F6)
				{
					// Select content ...
					if (repositoryDocumentListControl != null)
					{
						repositoryDocumentListControl.Focus();
					}
				}
				else if (e.KeyCode == Keys.X && e.Control)
				{
					// Cut ...
					CutSelectedNode(true);
				}
				else if (e.KeyCode == Keys.C && e.Control)
				{
					// Copy ...
					CopySelectedNode(true);
				}
				else if (e.KeyCode == Keys.V && e.Control)
				{
					// Paste ...
					PasteToSelectedNode(true);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Clears Windows clipboard.
		/// </summary>
		private void ClearClipboard()
		{
			// The clipboard is overwritten only when it holds explorer items, so other
			// applications' data is left alone. Passing true keeps the empty string on the
			// clipboard after the application exits. UpdateCutState(true) then removes the cut
			// marks in both tree and list.
			if (Clipboard.GetDataObject().GetDataPresent(typeof(ExplorerTransportItemCollection).FullName))
			{
				Clipboard.SetDataObject("", true);
				UpdateCutState(true);
			}
		}
		#endregion
		#region Public context menu actions (common for general repository GUI menu, local treeview context menu and content listview context menu)
		/// <summary>
		///		Cuts selected node and puts it to clipboard.
		/// </summary>
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		public void CutSelectedNode(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is ChildFolderNode)
			{
				((ChildFolderNode) treeViewFolders.SelectedNode).Cut(showMessage);
			}
		}
		/// <summary>
		///		Copies selected node and puts it to clipboard.
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void CopySelectedNode(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is ChildFolderNode)
			{
				((ChildFolderNode) treeViewFolders.SelectedNode).Copy(showMessage);
			}
		}
		/// <summary>
		///		Deletes selected node temporarily into Trash.
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void DeleteSelectedNode(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is ChildFolderNode)
			{
				((ChildFolderNode) treeViewFolders.SelectedNode).Delete(showMessage);
			}
		}
		/// <summary>
		///		Pastes clipboard content to selected node.
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void PasteToSelectedNode(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
			{
				((RepositoryExplorerNode) treeViewFolders.SelectedNode).Paste(showMessage);
			}
		}
		/// <summary>
		///		Pastes a local copy of clipboard content to selected node.
		/// <param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void PasteUniqueCopyToSelectedNode(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
			{
				((RepositoryExplorerNode) treeViewFolders.SelectedNode).PasteUniqueCopy(showMessage);
			}
		}
		/// <summary>
		///		Shows properties of selected node in a dialog.
		///	<param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void ShowSelectedNodesProperties(bool showMessage)
		{
			if (treeViewFolders.SelectedNode is RepositoryExplorerNode)
			{
				((RepositoryExplorerNode) treeViewFolders.SelectedNode).Properties(showMessage);
			}
		}
		/// <summary>
		///		Shows dialog to create a new folder in selected node.
		///	<param name="showMessage">Shows message if no permission if true (no permission is ignored if false).</param>
		/// </summary>
		public void NewFolder(bool showMessage)
		{
			// The folder and its group relations are inserted inside one global operation, and an
			// exception from either insert rolls it back. CloseGlobalOperation runs on every path.
			// The node is refreshed only after that, and only when a folder was inserted.
			bool folderInserted = false;
			try
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					if (((FolderNode) treeViewFolders.SelectedNode).HasPermission(RepositoryFunction.New))
					{
						// Begin global operation ...
						DBAccess.Instance.BeginGlobalOperation();

						FolderPropertiesForm folderPropertiesForm = new FolderPropertiesForm();
						folderPropertiesForm.New(((FolderNode) treeViewFolders.SelectedNode).FolderId, ((FolderNode) treeViewFolders.SelectedNode).Grants);
						if (folderPropertiesForm.ShowDialog() == DialogResult.OK)
						{
							// Insert folder ...
							int newFolderId = new Folder().InsertFolder(folderPropertiesForm.FolderData).FolderId;
							// Insert folder groups ...
							new Group().InsertFolderGroupRelations(newFolderId, folderPropertiesForm.Groups);

							// Enable refresh ...
							folderInserted = true;
						}
						folderPropertiesForm.Dispose();
					}
					else if (showMessage)
					{
						RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.New, treeViewFolders.SelectedNode);
					}
				}
			}
			catch (Exception exception)
			{
				// Rollback global operation ...
				DBAccess.Instance.RollbackActiveGlobalOperation();
				
				ExceptionUtil.Instance.ShowException(exception);
			}
			finally
			{
				// Close active global operation and all sql commands related to db session ...
				DBAccess.Instance.CloseGlobalOperation();

				// Refresh ...
				if (folderInserted)
				{
					RefreshSelectedNode(true);
				}
			}
		}
		/// <summary>
		///		Shows Visio to create a new BPMN document in selected node.
		/// </summary>
		public void NewBPMN()
		{
			try
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					// Without New permission this returns without a message.
					if (!((FolderNode) treeViewFolders.SelectedNode).HasPermission(RepositoryFunction.New))
					{
						return;
					}
					// The template is opened as a copy with macros disabled.
					string visioTemplateName = VisioDocumentHelper.GetBPMNVisioTemplateName();
					((Microsoft.Office.Interop.Visio.IVDocuments) ((Microsoft.Office.Interop.Visio.IVApplication) VisioApplication.Instance).Documents).OpenEx(visioTemplateName, (short) (Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenCopy | Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenMacrosDisabled));
					// Only non-admin users get the SaveForm, which stores into the selected
					// folder.
					if (!ConnectionConfigurations.IsAdmin)
					{
						// Let the user add attributes ...
						SaveForm saveForm = new SaveForm(RepositoryDocument.ActiveDocumentInstance, (VisioDocument) VisibleVisioDocument.ActiveDocumentInstance, ((FolderNode) treeViewFolders.SelectedNode).FolderId);
						saveForm.ShowDialog();
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Shows dialog to create a new package in selected node.
		/// </summary>
		public void NewPackage()
		{
			try
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					if (!((FolderNode) treeViewFolders.SelectedNode).HasPermission(RepositoryFunction.New))
					{
						return;
					}

					PackageDefinitionForm packageForm = new PackageDefinitionForm();
					packageForm.New(((FolderNode) treeViewFolders.SelectedNode).FolderId);
					// A package shows in the content list, not in the tree, so only the list is
					// reloaded, and only after OK.
					if (packageForm.ShowDialog() == DialogResult.OK)
					{
						// Refresh ...
						RefreshContentList(false, true, false);
					}
					packageForm.Dispose();
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Shows properties of selected node in a dialog.
		/// </summary>
		public void Properties(bool showMessage)
		{
			try
			{
				if (treeViewFolders.SelectedNode is FolderNode)
				{
					// Missing Properties permission returns here without a message. showMessage
					// only reaches the node's own Properties call.
					if (!((FolderNode) treeViewFolders.SelectedNode).HasPermission(RepositoryFunction.Properties))
					{
						return;
					}
					((FolderNode) treeViewFolders.SelectedNode).Properties(showMessage);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		#endregion
		#region Empty area context menu
		/// <summary>
		///		Event when Refresh is chosen in the empty area context menu.
		/// </summary>
		private void emptyContext_Refresh(object sender, EventArgs e)
		{
			RefreshFolderTreeView(true);
		}
		#endregion
		#region Drag and drop methods
		/// <summary>
		///		Gets a TransportTargetFolder object from a tree node if the treenode 
		///		is something to drop, i.e. TrashNode and FolderNode.
		/// </summary>
		private TransportTargetFolder GetTransportTargetFolder(TreeNode treeNode)
		{
			// Any RepositoryExplorerNode is a drop target. An empty area yields null, and the drop
			// is ignored.
			if (treeNode is RepositoryExplorerNode)
			{
				return new TransportTargetFolder(((RepositoryExplorerNode) treeNode).FolderId, treeNode);
			}
			return null;
		}
		/// <summary>
		///		Called when a tree node is dragged.
		/// </summary>
		private void treeViewFolders_ItemDrag(object sender, ItemDragEventArgs e)
		{
			try
			{
				// Only child folders dragged with the left button start a drag. The offered
				// effects come from the Cut and Copy permissions. With neither, the drag runs with
				// None and no target accepts it.
				if (e.Button == MouseButtons.Left && e.Item is ChildFolderNode)
				{
					DragDropEffects dragDropEffects = DragDropEffects.None;
					if (((ChildFolderNode) e.Item).HasPermission(RepositoryFunction.Cut))
					{
						dragDropEffects |= DragDropEffects.Move;
					}
					if (((ChildFolderNode) e.Item).HasPermission(RepositoryFunction.Copy))
					{
						dragDropEffects |= DragDropEffects.Copy;
					}
					treeViewFolders.DoDragDrop(((ChildFolderNode) e.Item).GetTransportDataObject(true), dragDropEffects);
				}
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Called when a dragged tree node is dropped on a treenode.
		/// </summary>
		private void treeViewFolders_DragDrop(object sender, DragEventArgs e)
		{
			// The highlight is removed first so it disappears even when the drop is refused or
			// fails.
			try
			{
				// Restore drop target ...
				RestoreDropTarget();

				if (e.Data.GetDataPresent(typeof(ExplorerTransportItemCollection).FullName) || e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					// DragEventArgs carries screen coordinates, while GetNodeAt needs client
					// coordinates.
					Point point = treeViewFolders.PointToClient(new Point(e.X, e.Y));
					TreeNode treeNode = treeViewFolders.GetNodeAt(point);
					TransportTargetFolder transportTargetFolder = GetTransportTargetFolder(treeNode);
					if (transportTargetFolder != null)
					{
						// Paste permission is checked at drop time. The drag-over check only tests
						// the items against the target.
						if (transportTargetFolder.HasPermission(RepositoryFunction.Paste))
						{
							// Bring RepositoryForm to front ...
							this.ParentForm.BringToFront();
							// Paste to target folder ...
							if (e.Data.GetDataPresent(typeof(ExplorerTransportItemCollection).FullName))
							{
								// Explorer items take precedence over files when both formats are
								// present. e.Effect, as last returned by GetDragDropEffect,
								// decides between move and copy.
								ExplorerTransportItemCollection.MakeFromStringAndPasteTo(e.Data.GetData(typeof(ExplorerTransportItemCollection).FullName).ToString(), e.Effect, transportTargetFolder);
							}
							// Import Windows OS dragged data to Repository ...
							else if (e.Data.GetDataPresent(DataFormats.FileDrop))
							{
								// Dropped file paths are imported into the target folder. The
								// whole tree is refreshed afterwards, since a move changes both
								// the source and the target folder.
								new RepositoryImport(ParentForm).Import((string[]) e.Data.GetData(DataFormats.FileDrop), transportTargetFolder.FolderId);
							}
							// Refresh ...
							RefreshFolderTreeView(true);
						}
						else
						{
							RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Paste, transportTargetFolder);
						}
					}
				}

			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
		}
		/// <summary>
		///		Called when a dragged tree node is entered as allowed to drop, i.e. sets effect.
		/// </summary>
		private void treeViewFolders_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}
		/// <summary>
		///		Called when a dragged tree node is over tree node as allowed to drop, i.e. sets effect.
		/// </summary>
		private void treeViewFolders_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = GetDragDropEffect(e);
		}
		/// <summary>
		///		Called when a dragged tree node is leaves drop as allowed area.
		/// </summary>
		private void treeViewFolders_DragLeave(object sender, EventArgs e)
		{
			RestoreDropTarget();
		}
		/// <summary>
		///		Gets the drag & drop DragDropEffect of a tree node e.
		/// </summary>
		/// <remarks>
		///		DragDropEffect.Copy if 'Ctrl' key is pressed and copying is allowed,
		///		DragDropEffect.Move otherwise if moving is allowed.
		///	</remarks>
		private DragDropEffects GetDragDropEffect(DragEventArgs e)
		{
			try
			{
				// Runs on every DragEnter and DragOver. Each path that ends without an effect
				// passes RestoreDropTarget, so the LightBlue highlight stays only on a node that
				// accepts the drop. An exception skips that restore.
				if (e.Data.GetDataPresent(typeof(ExplorerTransportItemCollection).FullName) || e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					Point point = treeViewFolders.PointToClient(new Point(e.X, e.Y));
					TreeNode treeNode = treeViewFolders.GetNodeAt(point);
					TransportTargetFolder transportTargetFolder = GetTransportTargetFolder(treeNode);
					if (transportTargetFolder != null)
					{
						SetDropTarget(treeNode);
						if (e.Data.GetDataPresent(typeof(ExplorerTransportItemCollection).FullName))
						{
							ExplorerTransportItemCollection dragData = ExplorerTransportItemCollection.MakeFromString(e.Data.GetData(typeof(ExplorerTransportItemCollection).FullName).ToString());
							// In DragEventArgs.KeyState, bit 8 is the Ctrl key. With Ctrl held the
							// items are offered as a copy, otherwise as a move, and each only if
							// the items allow it for this target.
							if (dragData != null)
							{
								// Check allowed drag & drop effects ...
								if ((e.KeyState & 8) == 8)
								{
									if (dragData.CanCopy(transportTargetFolder))
									{
										return DragDropEffects.Copy;
									}
								}
								else
								{
									if (dragData.CanMove(transportTargetFolder))
									{
										return DragDropEffects.Move;
									}
								}
							}
						}
						else if (e.Data.GetDataPresent(DataFormats.FileDrop))
						{
							// Dropped files from the file system are always offered as a copy,
							// with or without Ctrl.
							return DragDropEffects.Copy;
						}
					}
				}
				RestoreDropTarget();
			}
			catch (Exception exception)
			{
				ExceptionUtil.Instance.ShowException(exception);
			}
			return DragDropEffects.None;
		}
		/// <summary>
		///		Sets the drop target background color in tree view.
		/// </summary>
		/// <param name="treeNode">The tree node to become drop target.</param>
		private void SetDropTarget(TreeNode treeNode)
		{
			// Re-highlighting the same node is skipped because its back color is already
			// LightBlue. Saving that color again would make the later restore leave the node
			// highlighted.
			if (treeNode != dropTarget)
			{
				RestoreDropTarget();
				if (treeNode != null)
				{
					// The node's own color is saved so RestoreDropTarget can put it back exactly.
					dropTargetBackColor = treeNode.BackColor;
					dropTarget = treeNode;
					dropTarget.BackColor = Color.LightBlue;
				}
			}
		}
		/// <summary>
		///		Restores the background color of the tree node which has been former drop target.
		/// </summary>
		private void RestoreDropTarget()
		{
			// Without a drop target this does nothing, so repeated calls change nothing.
			if (dropTarget != null)
			{
				dropTarget.BackColor = dropTargetBackColor;
				dropTarget = null;
			}
		}
		#endregion
	}
}
