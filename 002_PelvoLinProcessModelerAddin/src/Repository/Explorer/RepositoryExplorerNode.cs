/*
 * Tree nodes for a repository explorer, built on the WinForms TreeNode. RepositoryExplorerNode
 * checks folder permissions and runs search and clipboard paste. It also merges folder and
 * document data into a RepositoryDocumentListControl, updating, adding and removing entries in
 * place. FolderNode keeps a FolderData and its child folder list, and shows a "null" placeholder
 * node until LoadChildNodes builds the real child nodes. After that, RefreshChildren syncs the
 * children in place. RepositoryNode is the top node: it adds or removes a trash node, and a trash
 * list entry, depending on a permission check.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Base node: each action first checks permissions for the folder given by the abstract
	/// FolderId.
	/// </summary>
	public abstract class RepositoryExplorerNode : TreeNode
	{
		/// <summary>
		/// Set once LoadChildNodes has built the real child nodes in place of the placeholder.
		/// </summary>
		private bool loaded;

		private readonly RepositoryFolderTreeControl folderTreeControl;

		public RepositoryExplorerNode(string text, int nodeImageIndex, int nodeSelectedImageIndex, RepositoryFolderTreeControl folderTreeControl) :
			base(text, nodeImageIndex, nodeSelectedImageIndex)
		{
			this.folderTreeControl = folderTreeControl;
		}

		public RepositoryExplorerNode(string text, int imageIndex, RepositoryFolderTreeControl folderTreeControl) :
			base(text, imageIndex, imageIndex)
		{
			this.folderTreeControl = folderTreeControl;
		}

        /// <summary>
        /// Reloads this node's data; returns false when the data can no longer be found.
        /// </summary>
        public abstract bool Refresh();

        /// <summary>
        /// Default for nodes without a properties dialog: does nothing and reports success.
        /// </summary>
        public virtual bool Properties(bool showMessage)
        {
            return true;
        }

        /// <summary>
        /// A new FolderAccessPermission is built on each call, so every check uses the current
        /// FolderId.
        /// </summary>
        protected FolderAccessPermission GetFolderAccessPermission()
        {
            return new FolderAccessPermission(FolderId);
        }

        public bool HasPermission(RepositoryFunction repositoryFunction)
        {
            return GetFolderAccessPermission().HasPermission(repositoryFunction);
        }
        
        /// <summary>
        /// Only walks down through RepositoryExplorerNode children; the base version changes
        /// nothing on this node itself.
        /// </summary>
        public virtual void UpdateCutState(ExplorerTransportItemCollection cuttedItems)
        {
            foreach (TreeNode node in Nodes)
            {
                if (node is RepositoryExplorerNode)
                {
                    ((RepositoryExplorerNode)node).UpdateCutState(cuttedItems);
                }
            }
        }

		protected bool Loaded
		{
			get { return loaded; }
			set { loaded = value; }
		}

		/// <summary>
		/// Adds a plain TreeNode with the text "null" so the tree shows an expand glyph before the
		/// real children are loaded; it is not a FolderNode, so the FolderId lookups below skip it.
		/// </summary>
		protected void AddDummy()
		{
			Nodes.Add("null");
		}

		protected RepositoryFolderTreeControl FolderTreeControl
		{
			get { return folderTreeControl; }
		}

		protected abstract void LoadContentList(RepositoryDocumentListControl repositoryDocumentListControl);

		/// <summary>
		/// Merges by folder id instead of clearing the list. Example: the list holds folders 3 and
		/// 5 and the data has 5 and 7; 5 is refreshed, 7 is added, and 3 is left in the table and
		/// removed at the end.
		/// </summary>
		protected void LoadFolders(RepositoryDocumentListControl repositoryDocumentListControl, ICollection childFolderDatas)
		{
			// load new folders, delete other folders
			Hashtable loadedChildFolders = new Hashtable();
			foreach (object obj in repositoryDocumentListControl.Items)
			{
				if (obj is FolderItem)
				{
					// Hashtable.Add throws if two list items share a FolderId.
					loadedChildFolders.Add(((FolderItem) obj).FolderId, obj);
				}
			}

			foreach (FolderData folderData in childFolderDatas)
			{
				if (loadedChildFolders.Contains(folderData.FolderId))
				{
					((FolderItem) loadedChildFolders[folderData.FolderId]).Refresh(folderData);
					loadedChildFolders.Remove(folderData.FolderId);
				}
				else
				{
					// Ids not yet in the list get a new FolderItem.
					repositoryDocumentListControl.AddItem(new FolderItem(folderData, repositoryDocumentListControl));
				}
			}

			// Whatever is still in the table no longer exists in the data, so it is removed from
			// the list.
			foreach (FolderItem folderListItem in loadedChildFolders.Values)
			{
				repositoryDocumentListControl.Items.Remove(folderListItem);
			}
		}

		/// <summary>
		/// Same merge as LoadFolders, keyed by DocumentId; the folder's group string is fetched
		/// once and given to every item.
		/// </summary>
		protected void LoadDocuments(RepositoryDocumentListControl repositoryDocumentListControl, ICollection documentDatas, int folderId)
		{
			var groups = new Code.Group().GetGroupsOfFolderAsString(folderId);
			Hashtable loadedDocuments = new Hashtable();
			foreach (object obj in repositoryDocumentListControl.Items)
			{
				if (obj is DocumentItem)
				{
					// A DocumentItem with no DocumentData has no key to match, so it is removed
					// from the list instead of kept.
					if (((DocumentItem) obj).DocumentData != null)
					{
						loadedDocuments.Add(((DocumentItem)obj).DocumentData.DocumentId, obj);
					}
					else
					{
						repositoryDocumentListControl.Items.Remove((ListViewItem)obj);
					}
				}
			}

			var isShared = false;
			foreach (DocumentData documentData in documentDatas)
			{
				// Sharing is queried again for each document, one call per document.
				isShared = new Folder().IsShared(documentData.DocumentId);
				if (loadedDocuments.Contains(documentData.DocumentId))
				{
					((DocumentItem) loadedDocuments[documentData.DocumentId]).Refresh(documentData, groups, isShared);
					loadedDocuments.Remove(documentData.DocumentId);
				}
				else
				{
					repositoryDocumentListControl.AddItem(new DocumentItem(documentData, groups, isShared, repositoryDocumentListControl));
				}
			}

			foreach (DocumentItem documentListItem in loadedDocuments.Values)
			{
				repositoryDocumentListControl.Items.Remove(documentListItem);
			}
		}

		/// <summary>
		/// Opens a non-modal search form scoped to this folder. Returns false without any message
		/// when permission is missing, and false after showing the error if an exception is thrown.
		/// </summary>
		public bool Search()
		{
			bool ok = false;
			try
			{
				if (HasPermission(RepositoryFunction.Search))
				{
					RepositorySearchForm form = new RepositorySearchForm();
					form.Init(FolderId);
					form.Show();
					
					ok = true;
				}
			}
			catch (Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
			}

			return ok;
		}

		protected void context_Search(object sender, EventArgs e)
		{
			Search();
		}

		/// <summary>
		/// Returns true whenever Paste permission is present, even if the clipboard holds neither
		/// supported format and nothing is pasted.
		/// </summary>
		public bool Paste(bool showMessage)
		{
			bool ok = false;
			try
			{
				if (HasPermission(RepositoryFunction.Paste))
				{
					IDataObject dataObject = Clipboard.GetDataObject();
					// Explorer items are stored on the clipboard as a string under a format named
					// after the ExplorerTransportItemCollection type.
					if (dataObject.GetDataPresent(typeof(ExplorerTransportItemCollection).ToString()))
					{
						ExplorerTransportItemCollection.MakeFromStringAndPasteTo(dataObject.GetData(typeof(ExplorerTransportItemCollection).ToString()).ToString(), new TransportTargetFolder(FolderId, this));
						// The whole folder tree is refreshed after pasting, since pasted items can
						// change other folders besides this one.
						FolderTreeControl.RefreshFolderTreeView(true);
					}
					else if (dataObject.GetDataPresent(DataFormats.FileDrop))
					{
						new RepositoryImport(FolderTreeControl.ParentForm).Import((string[]) dataObject.GetData(DataFormats.FileDrop), FolderId);
						FolderTreeControl.RefreshFolderTreeView(true);
					}

					ok = true;
				}
				else if (showMessage)
				{
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Paste, this);
				}
			}
			catch (Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
			}

			return ok;
		}

		/// <summary>
		/// Same pattern as Paste, but it handles only explorer items, not file drops.
		/// </summary>
		public bool PasteUniqueCopy(bool showMessage)
		{
			bool ok = false;
			try
			{
				if (HasPermission(RepositoryFunction.PasteUniqueCopy))
				{
					IDataObject dataObject = Clipboard.GetDataObject();
					if (dataObject.GetDataPresent(typeof(ExplorerTransportItemCollection).ToString()))
					{
						ExplorerTransportItemCollection.MakeFromStringAndPasteUniqueCopyTo(dataObject.GetData(typeof(ExplorerTransportItemCollection).ToString()).ToString(), new TransportTargetFolder(FolderId, this));
						FolderTreeControl.RefreshFolderTreeView(true);
					}

					ok = true;
				}
				else if (showMessage)
				{
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.PasteUniqueCopy, this);
				}
			}
			catch (Exception e)
			{
				ExceptionUtil.Instance.ShowException(e);
			}

			return ok;
		}

		protected void context_Refresh(object sender, EventArgs e)
		{
			FolderTreeControl.RefreshSelectedNode(true);
		}

		protected void context_Paste(object sender, EventArgs e)
		{
			// Menu clicks pass false, so a missing permission gives no message here.
			Paste(false);
		}

		/// <summary>
		/// With resetContent false, the list is merged in place by LoadFolders and LoadDocuments,
		/// so unchanged items stay. Without Open permission, the list is cleared whatever
		/// resetContent is.
		/// </summary>
		public bool LoadContent(RepositoryDocumentListControl repositoryDocumentListControl, bool showMessage, bool resetContent)
		{
			if (HasPermission(RepositoryFunction.Open))
			{
				if (resetContent)
				{
					repositoryDocumentListControl.ClearItems();
				}

				LoadContentList(repositoryDocumentListControl);
				// Runs after loading so newly added items also show their cut state.
				repositoryDocumentListControl.UpdateCutState();
				return true;
			}

			repositoryDocumentListControl.ClearItems();
			if (showMessage)
			{
				RepositoryAccessPermission.FolderAccessDeniedMessage(this);
			}
			return false;
		}

		public abstract void AddContextMenuItems(ContextMenu contextMenu);

		public abstract ArrayList GetPossibleFunctions();

		public abstract int FolderId { get; }

		/// <summary>
		/// Returns the node's display text; RepositoryNode's Text also includes the connection
		/// configuration.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}
	}
	//===================================================================================

	public abstract class FolderNode : RepositoryExplorerNode
	{
		private FolderData folderData;
		/// <summary>
		/// Cached by RefreshChildren and reused by LoadChildNodes and LoadContentList, so the list
		/// shows the child folders as of the last refresh.
		/// </summary>
		private ICollection childFolderDatas;

		public FolderNode(FolderData folderData, int nodeImageIndex, int nodeSelectedImageIndex, RepositoryFolderTreeControl folderTreeControl) :
			base(folderData.Name, nodeImageIndex, nodeSelectedImageIndex, folderTreeControl)
		{
			// In the constructor, RefreshFolder runs while Loaded is still false, so only the
			// placeholder is added, and only if the folder has children.
			RefreshFolder(folderData);
		}

		public FolderNode(FolderData folderData, int imageIndex, RepositoryFolderTreeControl folderTreeControl) :
			base(folderData.Name, imageIndex, folderTreeControl)
		{
			RefreshFolder(folderData);
		}

		/// <summary>
		/// Always queries the child folders again. Once the children are loaded, the tree nodes are
		/// synced in place so expanded subtrees are kept; before that, the children are just reset
		/// to the placeholder.
		/// </summary>
		public virtual void RefreshChildren()
		{
			childFolderDatas = new Folder().GetChildFolderDatas(folderData.FolderId);

			if (Loaded)
			{
				var loadedChildFolders = new Hashtable();
				foreach (FolderData data in childFolderDatas)
				{
					loadedChildFolders.Add(data.FolderId, data);
				}
                // Walks backward so RemoveAt(i) does not shift nodes that have not yet been
                // checked.
                for (var i = Nodes.Count - 1; i >= 0; i--)
				{
                    if (Nodes[i] is FolderNode)
					{
                        var folderId = ((FolderNode) Nodes[i]).FolderId;
                        if (loadedChildFolders.Contains(folderId))
						{
							((FolderNode) Nodes[i]).Refresh((FolderData) loadedChildFolders[folderId]);
							loadedChildFolders.Remove(folderId);
						}
						else
						{
						    Nodes.RemoveAt(i);
						}
					}
				}
				foreach (FolderData data in loadedChildFolders.Values)
				{
					// New folders are added after the existing nodes, not in data order.
					Nodes.Add(new ChildFolderNode(data, FolderTreeControl));
				}
			}
			else
			{
				Nodes.Clear();
				if (childFolderDatas.Count > 0)
				{
					AddDummy();
				}
			}
		}

        public override bool Refresh()
		{
			// Reloads by id; null means the folder is gone, and then this node is left unchanged.
			FolderData refreshedFolder = FolderData.GetFolder(FolderId);
			if (refreshedFolder != null)
			{
				RefreshFolder(refreshedFolder);
				return true;
			}
			return false;
		}

		public bool Rename(string name)
		{
			if (new Folder().RenameFolder(folderData, name))
			{
				// The parent is refreshed so its child sync updates this node's text from the
				// renamed data.
				if (Parent is RepositoryExplorerNode)
				{
					((RepositoryExplorerNode) Parent).Refresh();
				}
				return true;
			}

			return false;
		}

		protected virtual void Refresh(FolderData data)
		{
			RefreshFolder(data);
		}

		/// <summary>
		/// Private and non-virtual so the constructors can call it; it still reaches the virtual
		/// RefreshChildren.
		/// </summary>
		private void RefreshFolder(FolderData data)
		{
			folderData = data;
			Text = data.Name;
			RefreshChildren();
		}

		protected override void LoadContentList(RepositoryDocumentListControl repositoryDocumentListControl)
		{
			LoadFolders(repositoryDocumentListControl, childFolderDatas);
			LoadDocuments(repositoryDocumentListControl, new Folder().GetReferencedDocuments(folderData), folderData.FolderId);
		}

		/// <summary>
		/// Runs only once: it replaces the placeholder with one ChildFolderNode per cached child.
		/// Later changes come through RefreshChildren's in-place sync.
		/// </summary>
		protected virtual void LoadChildNodes()
		{
			if (!Loaded)
			{
				Nodes.Clear();
				foreach (FolderData data in childFolderDatas)
				{
					Nodes.Add(new ChildFolderNode(data, FolderTreeControl));
				}

				Loaded = true;
			}
		}

		/// <summary>
		/// Loads the children first so the lookup never sees only the placeholder; returns null if
		/// no child has the id.
		/// </summary>
		public FolderNode GetChildFolderNode(int folderId)
		{
			LoadChildNodes();

			foreach (TreeNode node in Nodes)
			{
				if ((node is FolderNode) && (((FolderNode) node).FolderId == folderId))
				{
					return((FolderNode) node);
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike GetChildFolderNode, this does not load the children, so before loading it returns
		/// false.
		/// </summary>
		public bool HasChild(int folderId)
		{
			foreach (TreeNode node in Nodes)
			{
				if ((node is FolderNode) && (((FolderNode) node).FolderId == folderId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Walks up the FolderNode parents recursively; this node's own id does not count.
		/// </summary>
		public bool HasAncestors(int folderId)
		{
			if (Parent is FolderNode)
			{
				if ((((FolderNode) Parent).FolderId == folderId) ||
					(((FolderNode) Parent).HasAncestors(folderId)))
				{
					return true;
				}
			}

			return false;
		}

        public override int FolderId
		{
			get { return folderData.FolderId; }
		}

		public string Grants
		{
			get { return folderData.Grants; }
		}

		protected FolderData FolderData
		{
			get { return folderData; }
			set { folderData = value; }
		}

		public bool LoadChildren(bool showMessage)
		{
			if (HasPermission(RepositoryFunction.Open))
			{
				LoadChildNodes();
				return true;
			}
			else if (showMessage)
			{
				RepositoryAccessPermission.FolderAccessDeniedMessage(this);
			}
			return false;
		}

		/// <summary>
		/// Returns true when permission is present, whether the dialog is confirmed or cancelled.
		/// </summary>
		public override bool Properties(bool showMessage)
		{
			bool ok = false;

			try
			{
				// The global operation wraps the folder update and the group changes. It is rolled
				// back on an exception and closed in every case.
				DBAccess.Instance.BeginGlobalOperation();

				if (HasPermission(RepositoryFunction.Properties))
				{

					FolderTreeControl.RefreshSelectedNode(false);
					
					FolderPropertiesForm form = new FolderPropertiesForm();
					form.Edit(FolderData);
					if (form.ShowDialog() == DialogResult.OK)
					{
						new Folder().UpdateFolder(form.FolderData);

						ArrayList groupChangeErrors = new ArrayList();
						// Group changes that fail are collected in groupChangeErrors and shown
						// together, without stopping the rest.
						new Group().ChangeFolderGroupRelations(form.FolderData, form.Groups, form.RecursiveGroupChanges, ref groupChangeErrors);

						if (groupChangeErrors.Count > 0)
						{
							RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.ChangeProperties, groupChangeErrors);
						}

						// Keeps the edited data before the refresh so the node shows it.
						FolderData = form.FolderData;
						FolderTreeControl.RefreshSelectedNode(true);
					}
					form.Dispose();

					ok = true;
				}
				else if (showMessage)
				{
					RepositoryAccessPermission.NoPermissionMessage(RepositoryFunction.Properties, this);
				}
			}
			catch (Exception e)
			{
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(e);
			}
			finally
			{
				DBAccess.Instance.CloseGlobalOperation();
			}

			return ok;
		}

		protected void context_Collapse(object sender, EventArgs e)
		{
			Collapse();
		}

		protected void context_Expand(object sender, EventArgs e)
		{
			Expand();
		}

		protected void context_Properties(object sender, EventArgs e)
		{
			Properties(false);
		}
	}

	//===================================================================================

	public class RepositoryNode : FolderNode
	{
		/// <summary>
		/// Kept only to be exposed through RepositoryId.
		/// </summary>
		private readonly string repositoryId;
		private TrashNode trashNode;
		private readonly bool hideTrash;

		public RepositoryNode(string repositoryId, FolderData folderData, bool hideTrash, RepositoryFolderTreeControl folderTreeControl) :
			base(folderData, RepositoryImageList.Instance.GetRepositoryImageIndex(), folderTreeControl)
		{
			this.repositoryId = repositoryId;
			this.hideTrash = hideTrash;
			// Runs again because the base constructor's RefreshChildren call reaches the override
			// before hideTrash is set. This call applies the real hideTrash value.
			UpdateTrash();

			// Adds the placeholder if no trash node was added and trash is not hidden by the
			// constructor flag; the node is then expanded.
			if ((Nodes.Count == 0) && !hideTrash)
			{
				AddDummy();
			}
			Expand();
		}

		public string RepositoryId
		{
			get { return repositoryId; }
		}

		protected override void Refresh(FolderData data)
		{
			base.Refresh(data);
			UpdateTrash();

			if (trashNode != null)
			{
				trashNode.Refresh();
			}

			// The base call has just set Text to the folder name, so the active connection
			// configuration is added to the name each time.
			Text = Text + " " + new ConnectionConfigurations().GetActiveConnectionConfig();
		}

		public override void RefreshChildren()
		{
			base.RefreshChildren();
			// Runs after the base call, which may have cleared Nodes and so removed the trash
			// node.
			UpdateTrash();
		}

		protected override void LoadChildNodes()
		{
			if (!Loaded)
			{
				// The base LoadChildNodes clears Nodes, which drops the trash node, so UpdateTrash
				// adds it back.
				base.LoadChildNodes();
				UpdateTrash();
			}
		}

		private bool TrashVisible
		{
			// Trash permission is checked on a FolderAccessPermission built for int.MaxValue, not
			// this folder's id.
			get { return (!hideTrash && new FolderAccessPermission(int.MaxValue).HasPermission(RepositoryFunction.CanSeeTrash)); }
		}

		private void UpdateTrash()
		{
			if (TrashVisible)
			{
				// A trash node that was removed from the tree, for example by Nodes.Clear, has a
				// null TreeView and is replaced.
				if ((trashNode == null) || (trashNode.TreeView == null))
				{
					trashNode = new TrashNode(FolderTreeControl);
					Nodes.Add(trashNode);
				}
			}
			else
			{
				if ((trashNode != null) && (trashNode.TreeView != null))
				{
					trashNode.Remove();
				}
				trashNode = null;
			}
		}

		/// <summary>
		/// After the base merge, it adds or removes a TrashItem in the list to match TrashVisible,
		/// and adds one only if none is there.
		/// </summary>
		protected override void LoadContentList(RepositoryDocumentListControl repositoryDocumentListControl)
		{
			base.LoadContentList(repositoryDocumentListControl);

			TrashItem trashListItem = null;
			foreach (object item in repositoryDocumentListControl.Items)
			{
				if (item is TrashItem)
				{
					trashListItem = (TrashItem) item;
					break;
				}
			}

			if (TrashVisible)
			{
				if (trashListItem == null)
				{
					repositoryDocumentListControl.AddItem(new TrashItem(repositoryDocumentListControl));
				}
			}
			else if (trashListItem != null)
			{
				trashListItem.Remove();
			}
		}

		/// <summary>
		/// If no trash node exists yet, it loads the children, which runs UpdateTrash. It still
		/// returns null when trash is not visible.
		/// </summary>
		public TrashNode GetTrashNode()
		{
			if (trashNode == null)
			{
				LoadChildNodes();
			}
			return trashNode;
		}

		public override void AddContextMenuItems(ContextMenu contextMenu)
		{
			FolderAccessPermission folderAccessPermission = GetFolderAccessPermission();

			MenuItem menuItem;
			// Shows either Collapse or Expand, depending on the current state.
			if (IsExpanded)
			{
				menuItem = new MenuItem();
				menuItem.Click += context_Collapse;
				menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.collapse");
				contextMenu.MenuItems.Add(menuItem);
			}
			else
			{
				menuItem = new MenuItem();
				menuItem.Click += context_Expand;
				menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.expand");
				// Expand is enabled only if there are child nodes, the placeholder included, and
				// Open permission.
				menuItem.Enabled = ((Nodes.Count > 0) && folderAccessPermission.HasPermission(RepositoryFunction.Open));
				contextMenu.MenuItems.Add(menuItem);
			}

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += context_Search;
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.search");
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Search);
			contextMenu.MenuItems.Add(menuItem);

			menuItem = new MenuItem();
			menuItem.Click += context_Refresh;
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.refresh");
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += context_Paste;
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.paste");
			// Paste is enabled only with permission and either explorer items or dropped files on
			// the clipboard.
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Paste) &&
				((ExplorerTransportItemCollection.MakeFromClipboard() != null) || Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop));
			contextMenu.MenuItems.Add(menuItem);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			menuItem = new MenuItem();
			menuItem.Click += context_Properties;
			menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties");
			menuItem.Enabled = folderAccessPermission.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);
		}

		/// <summary>
		/// Reads the clipboard once and uses it for both paste checks.
		/// </summary>
		public override ArrayList GetPossibleFunctions()
		{
			ArrayList functions = new ArrayList();

			FolderAccessPermission folderAccessPermission = GetFolderAccessPermission();
			ExplorerTransportItemCollection transportItemCollection = ExplorerTransportItemCollection.MakeFromClipboard();

			if (folderAccessPermission.HasPermission(RepositoryFunction.New))
			{
				functions.Add(RepositoryFunction.New);
			}
			if (folderAccessPermission.HasPermission(RepositoryFunction.Paste))
			{
				if ((transportItemCollection != null) || Clipboard.GetDataObject().GetDataPresent(DataFormats.FileDrop))
				{
					functions.Add(RepositoryFunction.Paste);
				}
			}
			// A unique copy is offered only for explorer items marked as a copy, not a move, and
			// never for file drops.
			if (folderAccessPermission.HasPermission(RepositoryFunction.PasteUniqueCopy) && (transportItemCollection != null) && !transportItemCollection.IsMove)
			{
				functions.Add(RepositoryFunction.PasteUniqueCopy);
			}
			if (folderAccessPermission.HasPermission(RepositoryFunction.Properties))
			{
				functions.Add(RepositoryFunction.Properties);
			}

			return functions;
		}
	}
}
