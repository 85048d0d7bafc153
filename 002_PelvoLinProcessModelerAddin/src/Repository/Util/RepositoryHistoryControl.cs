/*
 * Shows every stored revision of one document as a tree of branches, with a list view beside it
 * that holds one detail row per visible tree row. Each tree node has a partner list item, and
 * scrolling or selecting in either view moves the other to match. EditHistory or DeleteInfoHistory
 * sets the mode and the base document, then loads and nests the revisions. In Edit mode the
 * context menu plans new branches and head revisions in newDocuments, which SaveChanges writes in
 * one global database operation. The control is also handed to a progress form as the job that
 * makes a unique copy of the selected revision.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// Implements IProgressJob so that context_CreateUniqueCopy can pass the control itself to
	/// AdvancedProgessForm, which then calls RunJob and reads Successful.
	/// </summary>
	public class RepositoryHistoryControl : System.Windows.Forms.UserControl, ILocalizableForm, IProgressJob
	{
		#region internal declarations

		/// <summary>
		/// Edit gives the full context menu and lets the user open documents. DeleteInfo marks the
		/// revisions on the base branch and its sub-branches, and its menu offers only Properties.
		/// </summary>
		private enum Mode
		{
			Edit,
			DeleteInfo
		}

		#endregion

		#region events

		/// <summary>
		/// Gets invoked when the user opens a document.
		/// </summary>
		public event DocumentOpenedEventHandler DocumentOpened;

		#endregion

		#region private fields

		/// <summary>
		/// Both fonts are built from the tree's font after localization and are disposed in
		/// Dispose. The base document's node uses the bold one and all other loaded nodes use the
		/// regular one.
		/// </summary>
		private readonly Font normalDocumentFont;
		private readonly Font baseDocumentFont;
		private readonly Color normalDocumentForeColor;
		/// <summary>
		/// Used in Edit mode for revisions whose folder id is int.MaxValue; see GetColor.
		/// </summary>
		private readonly Color trashDocumentForeColor = Color.Gray;
		private readonly Color deleteInfoDocumentForeColor = Color.Red;

		private RepositoryTreeView treeView;
		/// <summary>
		/// Holds the NewBranchDocument and NewHeadDocument entries planned in this session, in the
		/// order the user made them. Changed reads its count, SaveChanges empties it on success,
		/// and DeleteNewNode removes single entries.
		/// </summary>
		private ArrayList newDocuments = new ArrayList();
		private FolderDocumentData baseFolderDocumentData;
		/// <summary>
		/// Set while loading when a revision equals the base document, so the view can scroll that
		/// node into sight at the end of LoadDocumentHistory.
		/// </summary>
		private RepositoryHistoryNode baseRepositoryHistoryNode;
		private Mode mode;

		private System.Windows.Forms.Label labelRevision;
		private System.Windows.Forms.Button buttonRevision;
		/// <summary>
		/// Records whether each view currently shows a horizontal scroll bar, measured as outer
		/// height differing from client height. The SizeChanged handlers use these to react only
		/// when a bar appears or disappears.
		/// </summary>
		private bool treeHScroll;
		private bool listHScroll;
		/// <summary>
		/// Subtracted from the tree panel's client height when UpdateControlHeight sets the tree's
		/// height.
		/// </summary>
		private readonly int standardHeightOffset = 19;
		/// <summary>
		/// Re-entry guard: changing heights inside UpdateControlHeight raises SizeChanged, which
		/// would call it again.
		/// </summary>
		private bool updatingControlHeight;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageListNodes;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderVersion;
		private System.Windows.Forms.ColumnHeader columnHeaderAuthor;
		private System.Windows.Forms.ColumnHeader columnHeaderFilename;
		private System.Windows.Forms.ColumnHeader columnHeaderModified;
		private System.Windows.Forms.ColumnHeader columnHeaderFolders;
		private RepositoryListView listView;
		private System.Windows.Forms.ImageList imageListItem;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel panelTree;
		private System.Windows.Forms.Panel panelList;
		private System.Windows.Forms.Splitter splitter1;

		/// <summary>
		/// Outcome of the last CreateUniqueCopy run, reported to the progress form through
		/// Successful.
		/// </summary>
		private bool successful = false;

		#endregion

		#region construction and destruction

		public RepositoryHistoryControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Make Localization.
			FormHelper.Instance.LocalizeResources(this, typeof(RepositoryHistoryControl).Assembly);

			// Making the tree's own font bold means node sizes are measured with the wider font,
			// so bold node text is not clipped. Nodes still get their own font.
			normalDocumentFont = new Font(treeView.Font, FontStyle.Regular);
			baseDocumentFont = new Font(treeView.Font, FontStyle.Bold);
			normalDocumentForeColor = treeView.ForeColor;
			treeView.Font = baseDocumentFont;
			// Mouse wheel scrolling does not pass through the VScroll events, so it is wired here
			// to keep the two views in step.
			treeView.MouseWheel += new MouseEventHandler(treeView_MouseWheel);
			listView.MouseWheel += new MouseEventHandler(listView_MouseWheel);
			// Sets the first column widths. The handler ignores its arguments, so nulls are fine.
			listView_Resize(null, null);
			// Takes the starting scroll bar state after layout, so the first SizeChanged compares
			// against real values.
			treeHScroll = treeView.Height != treeView.ClientSize.Height;
			listHScroll = listView.Height != listView.ClientSize.Height;
		}

		#endregion

		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Repository.Util.Resources.RepositoryHistoryControl";
			}
		}
		#endregion

		#region public methods

		public IContainer Components
		{
			get
			{
				return components;
			}
		}

		/// <summary>
		/// Mode must be set before loading, because CreateHistoryTreeNode and GetColor read it for
		/// every node.
		/// </summary>
		public void EditHistory(FolderDocumentData baseFolderDocument)
		{
			mode = Mode.Edit;
			this.baseFolderDocumentData = baseFolderDocument;
			this.LoadDocumentHistory();
		}

		public void DeleteInfoHistory(FolderDocumentData baseFolderDocument)
		{
			mode = Mode.DeleteInfo;
			this.baseFolderDocumentData = baseFolderDocument;
			this.LoadDocumentHistory();
		}

		/// <summary>
		/// Loads the history of a document into the treeView.
		/// </summary>
		private void LoadDocumentHistory()
		{
			// Both views are rebuilt from scratch. Calling this again replaces the displayed
			// history.
			listView.Items.Clear();
			treeView.Nodes.Clear();

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				Document document = new Document();

				// All revisions sharing the base document's guid are fetched. Sorting them by
				// revision lets CreateHistoryTreeNode rely on a revision's parent chain being
				// added before it.
				ArrayList documentDataRevisions = new ArrayList(document.GetDocumentRevisions(this.baseFolderDocumentData.DocumentData.Guid));
				documentDataRevisions.Sort(new DocumentDataRevisionComparer());

				treeView.BeginUpdate();
				foreach (DocumentData upDocumentData in documentDataRevisions)
				{
					// Each revision gets the base entry's folder id before its node is built.
					upDocumentData.FolderId = this.baseFolderDocumentData.FolderId;
					this.CreateHistoryTreeNode(upDocumentData);
				}
				treeView.EndUpdate();

				listView.BeginUpdate();

				// Only root nodes get list rows here, because the tree starts collapsed. Child
				// rows are inserted by treeView_AfterExpand when a node opens.
				foreach (TreeNode treeNode in treeView.Nodes)
				{
					if (treeNode is RepositoryHistoryNode)
					{
						listView.Items.Add((RepositoryHistoryItem)((RepositoryHistoryNode)treeNode).PartnerItem);
					}
				}

				listView.EndUpdate();

				if (listView.Items.Count > 0)
				{
					// Matches tree row height to list row height so that rows line up side by
					// side. It is skipped when nothing was loaded.
					treeView.ItemHeight = listView.Items[0].Bounds.Height;
				}

				if (baseRepositoryHistoryNode != null)
				{
					// EnsureVisible expands the base node's ancestors, and each expansion fires
					// treeView_AfterExpand, which inserts the child rows into the list.
					baseRepositoryHistoryNode.EnsureVisible();
				}
			}
			catch (Exception ex)
			{
				ExceptionUtil.Instance.ShowException(ex);
			}
			// The cursor is restored on both the success path and the error path.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// Null when nothing is selected or the selected node is not a RepositoryHistoryNode. Many
		/// handlers test this before acting.
		/// </summary>
		private HistoryDocument SelectedHistoryDocument
		{
			get
			{
				if (treeView.SelectedNode is RepositoryHistoryNode)
				{
					return (((RepositoryHistoryNode)(treeView.SelectedNode)).HistoryDocument);
				}

				return (null);
			}
		}

		/// <summary>
		/// The fonts were created in the constructor, so this control owns them and frees them
		/// here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				this.normalDocumentFont.Dispose();
				this.baseDocumentFont.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Revision.Level gives the depth. Starting at the root collection, each step moves into
		/// the children of the last node at that depth. With roots A and B, and C and D under B, a
		/// level-3 revision lands under D. If a collection on the way is empty, the walk stays
		/// there and the node ends up higher than its level.
		/// </summary>
		private void CreateHistoryTreeNode(DocumentData documentData)
		{
			int level = 1;
			TreeNodeCollection currentTreeNodeCollection = this.treeView.Nodes;
			int actualDocumentDataLevel = documentData.Revision.Level;
			while (level < actualDocumentDataLevel)
			{
				if (currentTreeNodeCollection.Count > 0)
				{
					currentTreeNodeCollection = currentTreeNodeCollection[currentTreeNodeCollection.Count - 1].Nodes;
				}
				level = level + 1;
			}
			HistoryDocument.RevisionImageIndex revisionImageIndex;
			// Decides both the image in DeleteInfo mode and the color in GetColor.
			bool sameBranchOrSubBranch = this.baseFolderDocumentData.DocumentData.Revision.IsSameBranchOrSubBranch(documentData.Revision);

			// In DeleteInfo mode, revisions on the base revision's branch or its sub-branches get
			// the Delete image. All other revisions take their image from their own data.
			if (mode == Mode.DeleteInfo && sameBranchOrSubBranch)
			{
				revisionImageIndex = HistoryDocument.RevisionImageIndex.Delete;
			}
			else
			{
				revisionImageIndex = HistoryDocument.GetRevisionImageIndex(documentData);
			}
			RepositoryHistoryNode node = new RepositoryHistoryNode(new HistoryDocument(documentData, revisionImageIndex), ((this.baseFolderDocumentData.DocumentData.Equals(documentData)) ? this.baseDocumentFont : this.normalDocumentFont), this.GetColor(documentData, sameBranchOrSubBranch));

			if (this.baseFolderDocumentData.DocumentData.Equals(documentData))
			{
				this.baseRepositoryHistoryNode = node;
			}
			currentTreeNodeCollection.Add(node);
		}

		/// <summary>
		/// In DeleteInfo mode the color depends only on the branch test: red on the base branch or
		/// its sub-branches, normal elsewhere. In Edit mode the gray color is used only when
		/// FolderDocumentData exists and its FolderId equals int.MaxValue. A null
		/// FolderDocumentData counts as normal.
		/// </summary>
		private Color GetColor(DocumentData documentData, bool sameBranchOrSubBranch)
		{
			if (this.mode == Mode.DeleteInfo)
			{
				if (!sameBranchOrSubBranch)
				{
					return this.normalDocumentForeColor;
				}
				else
				{
					return this.deleteInfoDocumentForeColor;
				}
			}
			else
			{
				if ((documentData.FolderDocumentData == null) || (documentData.FolderDocumentData.FolderId != int.MaxValue))
				{
					return this.normalDocumentForeColor;
				}
				else
				{
					return this.trashDocumentForeColor;
				}
			}
		}

		/// <summary>
		/// Returns true if the history file has been changed.
		/// </summary>
		public bool Changed
		{
			get
			{
				// This stays true until the list of planned entries is emptied, which a successful
				// SaveChanges does.
				return newDocuments.Count > 0;
			}
		}

		/// <summary>
		/// Saves all changes.
		/// </summary>
		public void SaveChanges()
		{
			// Every planned entry is written inside one global operation. On failure the operation
			// is rolled back, the error is shown, and newDocuments keeps its entries, so Changed
			// stays true. CloseGlobalOperation runs in the finally block on both paths.
			this.Cursor = Cursors.WaitCursor;
			{
				try
				{
					DBAccess.Instance.BeginGlobalOperation();
					Document document = new Document();
					foreach (NewDocument newDocument in newDocuments)
					{
						if (newDocument is NewBranchDocument)
						{
							// A planned branch is created in the base entry's folder.
							document.CreateBranch(newDocument.DocumentData, newDocument.Revision, this.baseFolderDocumentData.FolderData);
						}
						else
						{
							// A planned head is written from the chosen revision's data and
							// LnDocument, using the revision number computed when it was planned.
							document.CreateNewHead(newDocument.DocumentData, newDocument.DocumentData.LnDocument, newDocument.Revision);
						}
					}
					newDocuments.Clear();
				}
				catch (Exception ex)
				{
					PMLogger.Instance.Log(ex);
					DBAccess.Instance.RollbackActiveGlobalOperation();
					ExceptionUtil.Instance.ShowException(ex);
				}
				finally
				{
					DBAccess.Instance.CloseGlobalOperation();
				}
			}
			this.Cursor = Cursors.Default;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryHistoryControl));
			this.listView = new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAuthor = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFilename = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderModified = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFolders = new System.Windows.Forms.ColumnHeader();
			this.imageListItem = new System.Windows.Forms.ImageList(this.components);
			this.panelTree = new System.Windows.Forms.Panel();
			this.labelRevision = new System.Windows.Forms.Label();
			this.buttonRevision = new System.Windows.Forms.Button();
			this.treeView = new PelvoLin.ProcessModeler.Addin.Repository.Util.RepositoryTreeView();
			this.imageListNodes = new System.Windows.Forms.ImageList(this.components);
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelList = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelTree.SuspendLayout();
			this.panelList.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.AccessibleDescription = null;
			this.listView.AccessibleName = null;
			resources.ApplyResources(this.listView, "listView");
			this.listView.BackgroundImage = null;
			this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderVersion,
            this.columnHeaderAuthor,
            this.columnHeaderFilename,
            this.columnHeaderModified,
            this.columnHeaderFolders});
			this.listView.Font = null;
			this.listView.FullRowSelect = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.SmallImageList = this.imageListItem;
			this.toolTip.SetToolTip(this.listView, resources.GetString("listView.ToolTip"));
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.VScroll += new PelvoLin.ProcessModeler.Addin.Repository.Util.VScrollEventHandler(this.listView_VScroll);
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			this.listView.SizeChanged += new System.EventHandler(this.listView_SizeChanged);
			this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
			this.listView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView_MouseMove);
			this.listView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.control_KeyUp);
			// 
			// columnHeaderName
			// 
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderVersion
			// 
			resources.ApplyResources(this.columnHeaderVersion, "columnHeaderVersion");
			// 
			// columnHeaderAuthor
			// 
			resources.ApplyResources(this.columnHeaderAuthor, "columnHeaderAuthor");
			// 
			// columnHeaderFilename
			// 
			resources.ApplyResources(this.columnHeaderFilename, "columnHeaderFilename");
			// 
			// columnHeaderModified
			// 
			resources.ApplyResources(this.columnHeaderModified, "columnHeaderModified");
			// 
			// columnHeaderFolders
			// 
			resources.ApplyResources(this.columnHeaderFolders, "columnHeaderFolders");
			// 
			// imageListItem
			// 
			this.imageListItem.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageListItem, "imageListItem");
			this.imageListItem.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelTree
			// 
			this.panelTree.AccessibleDescription = null;
			this.panelTree.AccessibleName = null;
			resources.ApplyResources(this.panelTree, "panelTree");
			this.panelTree.BackColor = System.Drawing.SystemColors.Window;
			this.panelTree.BackgroundImage = null;
			this.panelTree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelTree.Controls.Add(this.labelRevision);
			this.panelTree.Controls.Add(this.buttonRevision);
			this.panelTree.Controls.Add(this.treeView);
			this.panelTree.Font = null;
			this.panelTree.Name = "panelTree";
			this.toolTip.SetToolTip(this.panelTree, resources.GetString("panelTree.ToolTip"));
			// 
			// labelRevision
			// 
			this.labelRevision.AccessibleDescription = null;
			this.labelRevision.AccessibleName = null;
			resources.ApplyResources(this.labelRevision, "labelRevision");
			this.labelRevision.BackColor = System.Drawing.SystemColors.Control;
			this.labelRevision.Font = null;
			this.labelRevision.Name = "labelRevision";
			this.toolTip.SetToolTip(this.labelRevision, resources.GetString("labelRevision.ToolTip"));
			// 
			// buttonRevision
			// 
			this.buttonRevision.AccessibleDescription = null;
			this.buttonRevision.AccessibleName = null;
			resources.ApplyResources(this.buttonRevision, "buttonRevision");
			this.buttonRevision.BackColor = System.Drawing.SystemColors.Control;
			this.buttonRevision.BackgroundImage = null;
			this.buttonRevision.Font = null;
			this.buttonRevision.Name = "buttonRevision";
			this.toolTip.SetToolTip(this.buttonRevision, resources.GetString("buttonRevision.ToolTip"));
			this.buttonRevision.UseVisualStyleBackColor = false;
			// 
			// treeView
			// 
			this.treeView.AccessibleDescription = null;
			this.treeView.AccessibleName = null;
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.BackgroundImage = null;
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.Font = null;
			this.treeView.FullRowSelect = true;
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.imageListNodes;
			this.treeView.ItemHeight = 16;
			this.treeView.Name = "treeView";
			this.toolTip.SetToolTip(this.treeView, resources.GetString("treeView.ToolTip"));
			this.treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
			this.treeView.SizeChanged += new System.EventHandler(this.treeView_SizeChanged);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
			this.treeView.VScroll += new PelvoLin.ProcessModeler.Addin.Repository.Util.VScrollEventHandler(this.treeView_VScroll);
			this.treeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.control_KeyUp);
			this.treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterExpand);
			// 
			// imageListNodes
			// 
			this.imageListNodes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListNodes.ImageStream")));
			this.imageListNodes.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListNodes.Images.SetKeyName(0, "");
			this.imageListNodes.Images.SetKeyName(1, "");
			this.imageListNodes.Images.SetKeyName(2, "");
			this.imageListNodes.Images.SetKeyName(3, "");
			this.imageListNodes.Images.SetKeyName(4, "");
			this.imageListNodes.Images.SetKeyName(5, "");
			this.imageListNodes.Images.SetKeyName(6, "");
			// 
			// panelList
			// 
			this.panelList.AccessibleDescription = null;
			this.panelList.AccessibleName = null;
			resources.ApplyResources(this.panelList, "panelList");
			this.panelList.BackColor = System.Drawing.SystemColors.Window;
			this.panelList.BackgroundImage = null;
			this.panelList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelList.Controls.Add(this.listView);
			this.panelList.Font = null;
			this.panelList.Name = "panelList";
			this.toolTip.SetToolTip(this.panelList, resources.GetString("panelList.ToolTip"));
			this.panelList.Resize += new System.EventHandler(this.listView_Resize);
			// 
			// splitter1
			// 
			this.splitter1.AccessibleDescription = null;
			this.splitter1.AccessibleName = null;
			resources.ApplyResources(this.splitter1, "splitter1");
			this.splitter1.BackgroundImage = null;
			this.splitter1.Font = null;
			this.splitter1.Name = "splitter1";
			this.splitter1.TabStop = false;
			this.toolTip.SetToolTip(this.splitter1, resources.GetString("splitter1.ToolTip"));
			// 
			// RepositoryHistoryControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BackgroundImage = null;
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelList);
			this.Controls.Add(this.panelTree);
			this.Font = null;
			this.Name = "RepositoryHistoryControl";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panelTree.ResumeLayout(false);
			this.panelList.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region event handlers

		/// <summary>
		/// Inserts the direct children's rows right after the parent's row, in tree order. The list
		/// then mirrors the visible tree rows, which the scroll sync depends on.
		/// </summary>
		private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
		{
			if (e.Node is RepositoryHistoryNode)
			{
				int index = ((RepositoryHistoryNode)e.Node).PartnerItem.Index + 1;
				foreach (TreeNode i in e.Node.Nodes)
				{
					if (i is RepositoryHistoryNode)
					{
						listView.Items.Insert(index, (RepositoryHistoryItem)((RepositoryHistoryNode)i).PartnerItem);
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Removes the direct children's rows and collapses each child. Collapsing a child fires
		/// this handler again, so rows of deeper levels leave the list as well.
		/// </summary>
		private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
		{
			if (e.Node != null)
			{
				foreach (TreeNode i in e.Node.Nodes)
				{
					if (i is RepositoryHistoryNode)
					{
						((RepositoryHistoryNode)i).PartnerItem.Remove();
						i.Collapse();
					}
				}
			}
		}

		/// <summary>
		/// The list is scrolled to match the tree first, so the partner row is already on screen
		/// when it is selected.
		/// </summary>
		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node is RepositoryHistoryNode)
			{
				this.SynchronizeListView();
				((RepositoryHistoryNode)e.Node).PartnerItem.Selected = true;
			}
		}

		private void treeView_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				// A right-click is handled only if some history node is already selected. The node
				// under the cursor then becomes the selection, because CreateContextMenu reads
				// treeView.SelectedNode.
				if (e.Clicks == 1 && e.Button == MouseButtons.Right && this.SelectedHistoryDocument != null)
				{
					TreeNode node = treeView.GetNodeAt(e.X, e.Y);
					if (node != null)
					{
						treeView.SelectedNode = node;
						this.CreateContextMenu().Show(this.treeView, new System.Drawing.Point(e.X, e.Y));
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Tree scrolling, by wheel or by scroll bar, drives the list to the same top row.
		/// </summary>
		private void treeView_MouseWheel(object sender, MouseEventArgs e)
		{
			this.SynchronizeListView();
		}

		private void treeView_VScroll(int wParam, int lParam)
		{
			this.SynchronizeListView();
		}

		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Reacts only to a single selected history row. It scrolls the tree to match and then
			// selects the partner node.
			if (listView.SelectedItems.Count == 1 && listView.SelectedItems[0] is RepositoryHistoryItem)
			{
				this.SynchronizeTreeView();
				treeView.SelectedNode = (RepositoryHistoryNode)((RepositoryHistoryItem)listView.SelectedItems[0]).PartnerNode;
			}
		}

		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			try
			{
				if (e.Clicks == 1 && e.Button == MouseButtons.Right && this.SelectedHistoryDocument != null)
				{
					this.CreateContextMenu().Show(this.listView, new System.Drawing.Point(e.X, e.Y));
				}
			}
			catch (Exception ex)
			{
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			this.OnDocumentOpened();
		}

		/// <summary>
		/// The tooltip shows the cell under the cursor, found by adding column widths left to right
		/// until they pass e.X. With widths 200 and 75, X = 230 falls in the second column. The
		/// text is set only when it changes, so the tooltip is not reset on every move.
		/// </summary>
		private void listView_MouseMove(object sender, MouseEventArgs e)
		{
			ListViewItem curItem = listView.GetItemAt(e.X, e.Y);
			if (curItem != null)
			{
				string newToolTipText = string.Empty;
				int startX = 0;
				for (int i = 0; i < listView.Columns.Count && i < curItem.SubItems.Count; i++)
				{
					startX += listView.Columns[i].Width;
					if (e.X < startX)
					{
						newToolTipText = curItem.SubItems[i].Text;
						break;
					}
				}

				if (!newToolTipText.Equals(toolTip.GetToolTip(listView)))
				{
					toolTip.SetToolTip(listView, newToolTipText);
				}
			}
			else
			{
				toolTip.SetToolTip(listView, "");
			}
		}

		/// <summary>
		/// Splits the width less 20 pixels into 35 units, with a floor of 25 units, and gives the
		/// columns 8, 3, 4, 6, 6 and 8 units. Width 1420 gives 40, so the columns are 320, 120,
		/// 160, 240, 240 and 320. Width 720 gives 20, which is raised to 25, so the columns total
		/// 875 and the list scrolls sideways.
		/// </summary>
		private void listView_Resize(object sender, EventArgs e)
		{
			double dummy = (listView.Width - 20) / 35.0;
			if (dummy < 25)
			{
				dummy = 25;
			}

			listView.Columns[0].Width = (int)(dummy * 8);
			listView.Columns[1].Width = (int)(dummy * 3);
			listView.Columns[2].Width = (int)(dummy * 4);
			listView.Columns[3].Width = (int)(dummy * 6);
			listView.Columns[4].Width = (int)(dummy * 6);
			listView.Columns[5].Width = (int)(dummy * 8);
		}

		/// <summary>
		/// List scrolling, by wheel or by scroll bar, drives the tree to the same top row.
		/// </summary>
		private void listView_MouseWheel(object sender, MouseEventArgs e)
		{
			this.SynchronizeTreeView();
		}

		private void listView_VScroll(int wParam, int lParam)
		{
			this.SynchronizeTreeView();
		}


		/// <summary>
		/// Synchronizes the list view top item with the top visible node in the treeview.
		/// </summary>
		private void SynchronizeListView()
		{
			// Walks EnsureVisible over successive indices, starting at the target, until the
			// list's top row equals the list index of the tree's top node. Going down brings lower
			// rows in at the bottom and pushes the top forward; going up does the reverse. Errors
			// are only logged, because this runs on every scroll.
			try
			{
				if (listView.TopItem == null || treeView.TopNode == null || listView.TopItem.Index == this.TreeViewTopNodeIndex)
				{
					return;
				}

				int curIdx = this.TreeViewTopNodeIndex;
				if (listView.TopItem.Index < this.TreeViewTopNodeIndex)
				{
					while (listView.TopItem.Index != this.TreeViewTopNodeIndex)
					{
						listView.EnsureVisible(curIdx);
						curIdx++;
					}
				}
				else if (listView.TopItem.Index > this.TreeViewTopNodeIndex)
				{
					while (listView.TopItem.Index != this.TreeViewTopNodeIndex)
					{
						listView.EnsureVisible(curIdx);
						curIdx--;
					}
				}
			}
			catch (Exception ex)
			{
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.ErrorLog(ex.Message);
			}
		}

		/// <summary>
		/// The list index of the tree's top node's partner row. For a top node that is not a
		/// history node, its own index among its siblings is used; -1 means the tree has no top
		/// node.
		/// </summary>
		private int TreeViewTopNodeIndex
		{
			get
			{
				if (treeView.TopNode is RepositoryHistoryNode)
				{
					return ((RepositoryHistoryNode)treeView.TopNode).PartnerItem.Index;
				}

				if (treeView.TopNode != null)
				{
					return treeView.TopNode.Index;
				}

				return -1;
			}
		}

		#region implementation of IProgressJob
		/// <summary>
		/// Creates a unique copy of the selected history document.
		/// </summary>
		/// <param name="progressForm">the progress form showing the job</param>
		public void RunJob(AdvancedProgessForm progressForm)
		{
			// The progress form calls this; all the work and the success flag are in
			// CreateUniqueCopy.
			CreateUniqueCopy(progressForm);
		}

		/// <summary>
		/// Indicates whether this job reports its progress
		/// </summary>
		public bool ReportsProgress
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Indicates whether the job ended successfully
		/// </summary>
		public bool Successful
		{
			get
			{
				return successful;
			}
		}
		#endregion


		/// <summary>
		/// Synchronizes the top visible node in the treeview with the list view top item.
		/// </summary>
		private void SynchronizeTreeView()
		{
			// Steps through the tree one visible node at a time, calling EnsureVisible on each,
			// until the partner index of the top node matches the list's top row.
			if (listView.TopItem == null || treeView.TopNode == null || this.TreeViewTopNodeIndex == listView.TopItem.Index)
			{
				return;
			}

			TreeNode curTreeNode = treeView.TopNode;
			if (this.TreeViewTopNodeIndex < listView.TopItem.Index)
			{
				while (this.TreeViewTopNodeIndex != listView.TopItem.Index)
				{
					curTreeNode = curTreeNode.NextVisibleNode;
					curTreeNode.EnsureVisible();
				}
			}
			else if (this.TreeViewTopNodeIndex > listView.TopItem.Index)
			{
				while (this.TreeViewTopNodeIndex != listView.TopItem.Index)
				{
					curTreeNode = curTreeNode.PrevVisibleNode;
					curTreeNode.EnsureVisible();
				}
			}
		}

		private void control_KeyUp(object sender, KeyEventArgs e)
		{
			// Open DocumentData when the user presses Enter.
			if (e.KeyCode == System.Windows.Forms.Keys.Return || e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				this.OnDocumentOpened();
			}
		}

		private void context_Open(object sender, EventArgs e)
		{
			this.OnDocumentOpened();
		}

		private void context_Delete(object sender, EventArgs e)
		{
			// The menu enables Delete only for a planned entry that has no sibling after it.
			// DeleteNewNode ignores nodes for stored revisions.
			DeleteNewNode(treeView.SelectedNode);
		}

		private void context_Export(object sender, EventArgs e)
		{
			// Repeats the document type and license checks from CreateContextMenu before opening
			// the dialog, which is disposed once it closes.
			if (this.SelectedHistoryDocument != null && this.SelectedHistoryDocument.DocumentData.Type == PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument)
			{
				if (LicenseManager.GetInstance().IsExecutable(Feature.XMLExport) ||
					LicenseManager.GetInstance().IsExecutable(Feature.BPELExport) ||
					LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
				{
					ExportForm exportForm = new ExportForm();
					exportForm.ShowDialog(this, this.SelectedHistoryDocument.DocumentData);
					exportForm.Dispose();
				}
			}
		}

		private void context_NewBranch(object sender, EventArgs e)
		{
			// The planned branch is added as a child of the selected revision. Expanding the node
			// fires treeView_AfterExpand, which inserts the new list row. The menu enables this
			// only for a node without children.
			if (this.SelectedHistoryDocument != null)
			{
				NewBranchDocument newBranchDocument = new NewBranchDocument(this.SelectedHistoryDocument);
				this.newDocuments.Add(newBranchDocument);
				treeView.SelectedNode.Nodes.Add(new RepositoryHistoryNode(newBranchDocument, normalDocumentFont, normalDocumentForeColor));
				treeView.SelectedNode.Expand();
			}
		}

		private void context_UseAsHeadRevision(object sender, EventArgs e)
		{
			// Finds the head on the selected node's level. If a history node follows the head, it
			// is removed and stored in the NewHeadDocument, so DeleteNewNode can put it back. The
			// new entry gets the head's revision incremented and is appended to the head's sibling
			// collection, and the old head becomes a history node.
			if (this.SelectedHistoryDocument != null)
			{
				RepositoryHistoryNode currentHeadNode = this.GetHeadRevisionNode();
				RepositoryHistoryNode newOpenRevisionNode = null;
				if (currentHeadNode.NextNode is RepositoryHistoryNode)
				{
					newOpenRevisionNode = (RepositoryHistoryNode)currentHeadNode.NextNode;
					DeleteNode(newOpenRevisionNode);
				}
				NewHeadDocument newHeadDocument = new NewHeadDocument(this.SelectedHistoryDocument.DocumentData, currentHeadNode.HistoryDocument.Revision.CreateIncrement(), newOpenRevisionNode);
				this.newDocuments.Add(newHeadDocument);
				AddSibling(currentHeadNode, new RepositoryHistoryNode(newHeadDocument, normalDocumentFont, normalDocumentForeColor));
				currentHeadNode.ConvertToHistory();
			}
		}

		private void context_CreateUniqueCopy(object sender, EventArgs e)
		{
			// Shows the progress form modally with this control as its job. The form then calls
			// RunJob.
			AdvancedProgessForm progressForm = new AdvancedProgessForm(this, CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.uniquecopy"), VisioApplication.IsVisio2007OrHigher());
			progressForm.ShowDialog(this);
			progressForm.Dispose();
		}

		private void CreateUniqueCopy(AdvancedProgessForm progress)
		{
			HistoryDocument selDoc = this.SelectedHistoryDocument;
			if (selDoc != null)
			{
				Microsoft.Office.Interop.Visio.InvisibleAppClass visioApplication = null;
				string progressMessage = CoreResourceHelper.Instance.GetStringValue("pmr.createuniquecopy");

				try
				{
					// A cancel before Visio starts is thrown as an exception, so it takes the same
					// path as a failure and leaves successful false.
					if (progress.UserCanceled)
					{
						throw (new Exception(progress.CancelText));
					}

					visioApplication = new Microsoft.Office.Interop.Visio.InvisibleAppClass();

					// The resource text's {0} placeholder is replaced by the file name.
					progress.SetInfo(progressMessage.Replace("{0}", selDoc.DocumentData.Filename));

					Folder folder = new Folder();
					// The copy is made from the selected revision into that revision's own folder;
					// the same folder id is passed as source and target.
					folder.UniqueCopyDocument(visioApplication, selDoc.DocumentData.FolderDocumentData.FolderId, selDoc.DocumentData, selDoc.DocumentData.FolderDocumentData.FolderId);
					successful = true;
				}
				catch (Exception ex)
				{
					PMLogger.Instance.Log(ex);
					successful = false;
					progress.ShowException(CoreResourceHelper.Instance.GetStringValue("pm.error"), ex);
				}
				finally
				{
					// The invisible Visio instance is quit whether the copy worked or not.
					if (visioApplication != null)
					{
						visioApplication.Quit();
					}
				}
			}
		}

		/// <summary>
		/// Moves from the selected node to following siblings while they are history nodes that are
		/// not checked out. For siblings 1.1, 1.2 and 1.3, with 1.3 checked out, selecting 1.1
		/// returns 1.2. The selected node must be a RepositoryHistoryNode or the cast throws.
		/// </summary>
		private RepositoryHistoryNode GetHeadRevisionNode()
		{
			RepositoryHistoryNode currentHeadNode = (RepositoryHistoryNode)treeView.SelectedNode;
			while (currentHeadNode.NextNode is RepositoryHistoryNode && !((RepositoryHistoryNode)currentHeadNode.NextNode).HistoryDocument.DocumentData.CheckedOut)
			{
				currentHeadNode = (RepositoryHistoryNode)currentHeadNode.NextNode;
			}

			return currentHeadNode;
		}

		/// <summary>
		/// The head counts as locked when the node right after it is checked out by another user.
		/// CreateContextMenu then disables Use as head revision.
		/// </summary>
		private bool IsHeadRevisionLocked()
		{
			RepositoryHistoryNode headRevisionNode = GetHeadRevisionNode();
			return (headRevisionNode.NextNode is RepositoryHistoryNode && ((RepositoryHistoryNode)headRevisionNode.NextNode).HistoryDocument.DocumentData.CheckedOutByAnotherUser);
		}

		/// <summary>
		/// Puts the new node in the same collection as the given node and inserts its partner row
		/// into the list at the matching position.
		/// </summary>
		private void AddSibling(RepositoryHistoryNode node, RepositoryHistoryNode sibling)
		{
			if (node.Parent is RepositoryHistoryNode)
			{
				node.Parent.Nodes.Add(sibling);
				// Under a parent, the new row goes right after the last visible row before it in
				// the tree. At root level it is appended to both the tree and the list.
				listView.Items.Insert(((RepositoryHistoryNode)sibling.PrevVisibleNode).PartnerItem.Index + 1, (RepositoryHistoryItem)sibling.PartnerItem);
			}
			else
			{
				treeView.Nodes.Add(sibling);
				listView.Items.Add((RepositoryHistoryItem)sibling.PartnerItem);
			}
		}

		private void context_Properties(object sender, EventArgs e)
		{
			if (this.SelectedHistoryDocument != null)
			{
				// Opens the file information dialog for a stored revision only; the menu disables
				// Properties for planned entries.
				FileInfoForm fileInfoForm = new FileInfoForm(this.SelectedHistoryDocument.DocumentData, false);
				fileInfoForm.ShowDialog();
			}
		}

		/// <summary>
		/// Deletes the specified node and it's child nodes.
		/// </summary>
		private void DeleteNewNode(TreeNode treeNode)
		{
			if (treeNode is RepositoryHistoryNode)
			{
				RepositoryHistoryNode historyNode = (RepositoryHistoryNode)treeNode;
				if (historyNode.HistoryDocument is NewDocument)
				{
					// Planned children of a planned branch are deleted first, so their entries
					// also leave newDocuments.
					if (historyNode.HistoryDocument is NewBranchDocument)
					{
						foreach (TreeNode node in treeNode.Nodes)
						{
							DeleteNewNode(node);
						}
					}
					else if (historyNode.HistoryDocument is NewHeadDocument && historyNode.PrevNode is RepositoryHistoryNode)
					{
						((RepositoryHistoryNode)historyNode.PrevNode).ConvertToHead();
						if (((NewHeadDocument)historyNode.HistoryDocument).DeletedOpenRevisionNode != null)
						{
							AddSibling((RepositoryHistoryNode)historyNode.PrevNode, ((NewHeadDocument)historyNode.HistoryDocument).DeletedOpenRevisionNode);
						}
					}
					DeleteNode(historyNode);
					this.newDocuments.Remove(historyNode.HistoryDocument);
				}
			}
		}

		/// <summary>
		/// When this node is its parent's only child, the parent is collapsed first. Through
		/// treeView_AfterCollapse, that also takes this node's row and its descendants' rows out of
		/// the list.
		/// </summary>
		private static void DeleteNode(RepositoryHistoryNode historyNode)
		{
			if (historyNode.Parent != null && historyNode.Parent.Nodes.Count == 1)
			{
				historyNode.Parent.Collapse();
			}
			historyNode.PartnerItem.Remove();
			historyNode.Remove();
		}

		private void OnDocumentOpened()
		{
			// Opening works only in Edit mode with a history node selected.
			if (this.mode != Mode.Edit || this.SelectedHistoryDocument == null)
			{
				return;
			}

			// With planned changes present, the user must confirm before they are saved. Cancel
			// aborts both the save and the open.
			if (this.Changed && MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.warning.save.newbranches"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
			{
				return;
			}

			this.SaveChanges();
			try
			{
				Document document = new Document();
				DocumentData documentData;
				// A planned entry has no stored data of its own, so after saving it is looked up
				// by guid and its planned revision.
				if (this.SelectedHistoryDocument is NewDocument)
				{
					documentData = document.GetBranchHeadDocumentDataByGuidAndRevision(this.SelectedHistoryDocument.DocumentData.Guid, this.SelectedHistoryDocument.Revision);
				}
				else
				{
					documentData = this.SelectedHistoryDocument.DocumentData;
				}
				document.OpenDocument(documentData, true);
			}
			catch (Exception ex)
			{
				ExceptionUtil.Instance.ShowException(ex);
			}

			// The event is raised after the open attempt, including when it failed and the error
			// was shown.
			if (DocumentOpened != null)
			{
				DocumentOpened();
			}
		}

		private ContextMenu CreateContextMenu()
		{
			// Built from the selected document's permissions, which enable most items. Planned
			// entries disable the items that need stored data.
			DocumentAccessPermission documentAccess = new DocumentAccessPermission(this.SelectedHistoryDocument.DocumentData);
			ContextMenu contextMenu = new ContextMenu();

			MenuItem menuItem;
			if (this.mode == Mode.Edit)
			{
				menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.open"));
				menuItem.Click += new System.EventHandler(this.context_Open);
				menuItem.Enabled = documentAccess.HasPermission(RepositoryFunction.Open);
				contextMenu.MenuItems.Add(menuItem);

				menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.delete"));
				menuItem.Click += new System.EventHandler(this.context_Delete);
				// Only a planned entry that is last among its siblings can be deleted.
				menuItem.Enabled = this.SelectedHistoryDocument is NewDocument && this.treeView.SelectedNode.NextNode == null;
				contextMenu.MenuItems.Add(menuItem);

				// The export item is added only for BPMN documents with at least one export
				// feature licensed.
				if (this.SelectedHistoryDocument.DocumentData.Type == PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument)
				{
					// Add seperator.
					contextMenu.MenuItems.Add(new MenuItem("-"));

					if (LicenseManager.GetInstance().IsExecutable(Feature.XMLExport) ||
						LicenseManager.GetInstance().IsExecutable(Feature.BPELExport) ||
						LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport))
					{
						menuItem = new MenuItem();
						menuItem.Click += new EventHandler(this.context_Export);
						menuItem.Text = CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.export");
						menuItem.Enabled = documentAccess.HasPermission(RepositoryFunction.Export);
						contextMenu.MenuItems.Add(menuItem);
					}
				}

				contextMenu.MenuItems.Add(new MenuItem("-"));

				menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.new.branch"));
				menuItem.Click += new System.EventHandler(this.context_NewBranch);
				// A new branch can be planned only on a node without children.
				menuItem.Enabled = treeView.SelectedNode.Nodes.Count == 0 && documentAccess.HasPermission(RepositoryFunction.NewBranch);
				contextMenu.MenuItems.Add(menuItem);

				menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.useas.headrevision"));
				menuItem.Click += new System.EventHandler(this.context_UseAsHeadRevision);
				// Disabled for planned entries and while another user has the revision after the
				// head checked out.
				menuItem.Enabled = !(this.SelectedHistoryDocument is NewDocument) && documentAccess.HasPermission(RepositoryFunction.UseAsHeadRevision) && !this.IsHeadRevisionLocked();
				contextMenu.MenuItems.Add(menuItem);

				contextMenu.MenuItems.Add(new MenuItem("-"));

				menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.create.unique.copy"));
				menuItem.Click += new System.EventHandler(this.context_CreateUniqueCopy);
				menuItem.Enabled = !(this.SelectedHistoryDocument is NewDocument) && documentAccess.HasPermission(RepositoryFunction.CreateUniqueCopy);
				contextMenu.MenuItems.Add(menuItem);

				contextMenu.MenuItems.Add(new MenuItem("-"));
			}

			// Properties is the only item built in DeleteInfo mode.
			menuItem = new MenuItem(CoreResourceHelper.Instance.GetStringValue("pmr.contextmenu.properties"));
			menuItem.Click += new System.EventHandler(this.context_Properties);
			menuItem.Enabled = !(this.SelectedHistoryDocument is NewDocument) && documentAccess.HasPermission(RepositoryFunction.Properties);
			contextMenu.MenuItems.Add(menuItem);

			return (contextMenu);
		}

		private void listView_SizeChanged(object sender, EventArgs e)
		{
			// Recomputes the layout only when the list's horizontal scroll bar appears or
			// disappears.
			bool newHScroll = listView.Height != listView.ClientSize.Height;
			if (this.listHScroll != newHScroll)
			{
				this.UpdateControlHeight();
				this.listHScroll = newHScroll;
			}
		}

		private void treeView_SizeChanged(object sender, EventArgs e)
		{
			// Same check as for the list, but for the tree's horizontal scroll bar.
			bool newHScroll = treeView.Height != treeView.ClientSize.Height;
			if (this.treeHScroll != newHScroll)
			{
				this.UpdateControlHeight();
				this.treeHScroll = newHScroll;
			}
		}

		private void UpdateControlHeight()
		{
			if (!updatingControlHeight)
			{
				updatingControlHeight = true;

				// A scroll bar's height is the outer height minus the client height, and 0 when
				// there is none.
				int treeViewHScrollHeight = this.treeView.Height - this.treeView.ClientSize.Height;
				int listViewHScrollHeight = this.listView.Height - this.listView.ClientSize.Height;

				// Both heights come from the tree panel. When only one view shows a horizontal
				// bar, the other is shortened by that bar's height. With a client height of 300
				// and a 17-pixel bar only under the list, the tree becomes 300 − 19 − 17 = 264 and
				// the list 300.
				this.treeView.Height = this.panelTree.ClientSize.Height - this.standardHeightOffset;
				if (treeViewHScrollHeight == 0 && listViewHScrollHeight != 0)
				{
					this.treeView.Height -= listViewHScrollHeight;
				}

				this.listView.Height = this.panelTree.ClientSize.Height;
				if (listViewHScrollHeight == 0 && treeViewHScrollHeight != 0)
				{
					this.listView.Height -= treeViewHScrollHeight;
				}

				updatingControlHeight = false;
			}
		}
		#endregion
		#region DocumentDataRevisionComparer

		/// <summary>
		/// Compares DocumentData objects by their revision.
		/// </summary>
		private class DocumentDataRevisionComparer : IComparer
		{
			#region Compare

			/// <summary>
			/// Compares two DocumentData objects by their revision.
			/// </summary>
			/// <param name="x">the first DocumentData</param>
			/// <param name="y">the second DocumentData</param>
			/// <returns>the result of the revision comparison, or 0 if either object is no DocumentData</returns>
			public int Compare(object x, object y)
			{
				// Used by ArrayList.Sort in LoadDocumentHistory. Order comes entirely from
				// CompareRevision, and objects that are not DocumentData compare as equal.
				if (x is DocumentData && y is DocumentData)
				{
					return ((DocumentData)x).CompareRevision((DocumentData)y);
				}
				else
				{
					return (0);
				}
			}
			#endregion
		}
		#endregion

	}
}
