/*
 * Builds a RepositoryReferenceTree for the document in the constructor, under a wait cursor. It
 * then mirrors the tree's nodes into a TreeView by recursing through MakeTreeNode, and each
 * TreeNode's Tag keeps its reference node. The type chooses the mode. In update mode OK is enabled
 * only when the root reports references behind their head. In hierarchy mode OK is hidden and
 * Cancel reads Close. Double-click opens the tagged node's document. OK asks the same tree to
 * update, and closes only when that succeeded. Since the tree is read in the constructor, creating
 * the form can take time or throw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	/// <summary>
	/// Shows a document with the documents it references, level by level (the hierarchy). Built
	/// for UpdateToHeadRevision, the references that are behind their head revision are shown in
	/// bold and OK moves them to their heads; a double-click opens a document read-only.
	/// </summary>
	public class ReferenceTreeForm : Form
	{
		/// <summary>
		/// Kept so that OK updates the very tree that was displayed.
		/// </summary>
		private readonly RepositoryReferenceTree referenceTree;
		private readonly TreeView treeView;
		private readonly Label labelInfo;
		private readonly Button buttonOK;
		private readonly Button buttonCancel;

		public ReferenceTreeForm(DocumentData documentData, RepositoryReferenceTree.Type type)
		{
			// Every type other than UpdateToHeadRevision shows the plain hierarchy.
			bool update = type == RepositoryReferenceTree.Type.UpdateToHeadRevision;
			Text = CoreResourceHelper.Instance.GetStringValue(update ? "pmr.contextmenu.update.to.head.revisions" : "pmr.contextmenu.hierarchy").Replace("&", string.Empty);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 360);

			labelInfo = new Label();
			labelInfo.Location = new Point(8, 8);
			labelInfo.Size = new Size(404, 30);
			labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			treeView = new TreeView();
			treeView.Location = new Point(8, 42);
			treeView.Size = new Size(404, 276);
			treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Keeps the selected node highlighted when focus moves to the buttons.
			treeView.HideSelection = false;
			treeView.DoubleClick += new EventHandler(treeView_DoubleClick);

			buttonOK = new Button();
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.Location = new Point(256, 328);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// OK has no DialogResult, so its handler can keep the form open when the update fails.
			buttonOK.Click += new EventHandler(buttonOK_Click);

			buttonCancel = new Button();
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue(update ? "pm.button.cancel" : "pm.button.close");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(337, 328);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.Add(labelInfo);
			Controls.Add(treeView);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			CancelButton = buttonCancel;

			// The finally restores the cursor even when reading the tree throws. The exception
			// then leaves the constructor.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				referenceTree = new RepositoryReferenceTree(documentData, type);
				TreeNode rootNode = MakeTreeNode(referenceTree.RootNode, update);
				treeView.Nodes.Add(rootNode);
				// Expands every level, so the whole hierarchy is visible without clicking.
				rootNode.ExpandAll();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

			if (update)
			{
				bool behind = referenceTree.RootNode.ContainsNoneHeadRevisionReferences;
				labelInfo.Text = CoreResourceHelper.Instance.GetStringValue(behind ? "pmr.references.update.info" : "pmr.references.all.head");
				// When every reference is already at its head, OK is disabled and only Cancel can
				// close.
				buttonOK.Enabled = behind;
				AcceptButton = buttonOK;
			}
			else
			{
				labelInfo.Text = CoreResourceHelper.Instance.GetStringValue("pmr.references.hierarchy.info");
				buttonOK.Visible = false;
				// In hierarchy mode, Enter closes the window.
				AcceptButton = buttonCancel;
			}
		}

		/// <summary>
		/// Recurses through ChildNodes. Only BPD reference nodes have children, so every other node
		/// is a leaf. The error check comes first, so an error node is red and never bold. Bold is
		/// used only in update mode, for nodes that can be moved to their head.
		/// </summary>
		private TreeNode MakeTreeNode(RepositoryReferenceNode referenceNode, bool update)
		{
			TreeNode treeNode = new TreeNode(referenceNode.DisplayText);
			// The double-click handler reads the reference node back from this Tag.
			treeNode.Tag = referenceNode;
			if (referenceNode is RepositoryReferenceErrorNode)
				treeNode.ForeColor = Color.Red;
			else if (update && referenceNode.IsUpdateToHeadRevisionPossible)
				treeNode.NodeFont = new Font(treeView.Font, FontStyle.Bold);

			RepositoryBpdReferenceNode bpdReferenceNode = referenceNode as RepositoryBpdReferenceNode;
			if (bpdReferenceNode != null)
			{
				foreach (RepositoryReferenceNode childNode in bpdReferenceNode.ChildNodes)
					treeNode.Nodes.Add(MakeTreeNode(childNode, update));
			}
			return treeNode;
		}

		private void treeView_DoubleClick(object sender, EventArgs e)
		{
			// Nothing happens without a selection, or when the tag is not a reference node.
			RepositoryReferenceNode referenceNode = (treeView.SelectedNode != null) ? treeView.SelectedNode.Tag as RepositoryReferenceNode : null;
			// Error nodes have no document to open.
			if (referenceNode == null || referenceNode is RepositoryReferenceErrorNode)
				return;
			try
			{
				referenceNode.OpenDocument();
			}
			catch (Exception exception)
			{
				// A failure to open is logged and shown, and the form stays open.
				PMLogger.Instance.Log(exception);
				ExceptionUtil.Instance.ShowException(exception);
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			referenceTree.UpdateToHeadRevisions(this);
			// When the update is not successful, the form stays open so the user can retry or
			// cancel.
			if (referenceTree.Successful)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
