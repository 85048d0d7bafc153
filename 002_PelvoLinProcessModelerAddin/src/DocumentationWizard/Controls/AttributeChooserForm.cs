/*
 * Shows the report targets in a tree built by TargetTreeNode.CreateTree, with children loaded only
 * when a node is first expanded. The user chooses a SelectableTargetTreeNode either by
 * double-clicking it (leaves only) or with OK. Choose stores the node's root target and sets
 * DialogResult to OK, which closes the modal form. Cancel closes it through CancelButton and
 * leaves the chosen target null.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
	/// <summary>
	/// Lets the user pick an attribute (or element type) of the report targets for a doclet
	/// variable: the tree of the targets as the report definition shows it; a double-click on
	/// an attribute or OK with one selected chooses it.
	/// </summary>
	public class AttributeChooserForm : Form
	{
		private readonly TreeView treeViewTargets = new TreeView();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();
		/// <summary>
		/// The form owns this list and disposes it in Dispose; the tree draws its icons from its
		/// ImageList.
		/// </summary>
		private readonly ReportingImageList reportingImageList = new ReportingImageList();
		private RPRootTarget lastClickedTarget;

		public AttributeChooserForm()
		{
			Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.attributechooser.title");
			ClientSize = new System.Drawing.Size(320, 400);
			ShowInTaskbar = false;
			MinimizeBox = false;

			Panel panelButtons = new Panel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 36;
			buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
			buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonOK.SetBounds(150, 6, 75, 25);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
			buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonCancel.SetBounds(235, 6, 75, 25);
			buttonCancel.DialogResult = DialogResult.Cancel;
			panelButtons.Controls.Add(buttonOK);
			panelButtons.Controls.Add(buttonCancel);

			treeViewTargets.Dock = DockStyle.Fill;
			// Keeps the selected node marked while the focus is on OK.
			treeViewTargets.HideSelection = false;
			treeViewTargets.ImageList = reportingImageList.ImageList;
			treeViewTargets.BeforeExpand += new TreeViewCancelEventHandler(treeViewTargets_BeforeExpand);
			treeViewTargets.DoubleClick += new EventHandler(treeViewTargets_DoubleClick);

			Controls.Add(treeViewTargets);
			// The panel is added after the tree so that docking lays it out first and the filling
			// tree takes only the space above it.
			Controls.Add(panelButtons);
			CancelButton = buttonCancel;

			TargetTreeNode.CreateTree(treeViewTargets, reportingImageList, null, false, UserView.Instance, false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				reportingImageList.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The target chosen, null when the form was closed without a choice.
		/// </summary>
		public RPRootTarget LastClickedTarget
		{
			get { return lastClickedTarget; }
		}

		private void treeViewTargets_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// Only TargetTreeNode nodes load their children here; other nodes expand with what
			// they already hold.
			if (e.Node is TargetTreeNode)
			{
				((TargetTreeNode) e.Node).Load(true);
			}
		}

		private void treeViewTargets_DoubleClick(object sender, EventArgs e)
		{
			// A selectable node that has children is not chosen by a double-click, so the
			// double-click only expands or collapses it; OK still chooses such a node.
			if (treeViewTargets.SelectedNode is SelectableTargetTreeNode && treeViewTargets.SelectedNode.Nodes.Count == 0)
			{
				Choose();
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (treeViewTargets.SelectedNode is SelectableTargetTreeNode)
			{
				Choose();
			}
		}

		private void Choose()
		{
			lastClickedTarget = ((SelectableTargetTreeNode) treeViewTargets.SelectedNode).RootTarget;
			// Setting DialogResult on a modal form closes it, so ShowDialog returns OK with
			// LastClickedTarget set.
			DialogResult = DialogResult.OK;
		}
	}
}
