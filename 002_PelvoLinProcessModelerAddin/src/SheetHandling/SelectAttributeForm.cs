/*
 * Fills a dialog tree with the document's diagram and elements, each holding its system-defined
 * and then user-defined attributes, nested with their children, and lets the user pick one
 * attribute. LoadTree clears and rebuilds the whole tree; the constructor runs it once, and
 * SetCurrentAttribute runs it again so the given attribute is left out, then opens and selects its
 * holder. Selecting a node or double-clicking it goes through SelectedAttribute, which allows OK
 * only for attribute nodes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.SheetHandling
{
	/// <summary>
	/// Chooses an attribute of the document that a calculated value refers to: the diagram and
	/// its elements with their system-defined and user-defined attributes (and the children of
	/// these). The attribute being edited cannot be chosen; its object is opened first.
	/// </summary>
	public class SelectAttributeForm : Form
	{
		private TreeView treeView;
		private Button buttonOK;
		private Button buttonCancel;

		private VisioDocument visioDocument;
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		private object currentAttribute;

		public SelectAttributeForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			InitializeComponent();
			treeView.ImageList = elementImageList.ImageList;
			LoadTree();
		}

		private void InitializeComponent()
		{
			this.treeView = new TreeView();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.treeView.Location = new Point(8, 8);
			this.treeView.Size = new Size(336, 300);
			this.treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.treeView.HideSelection = false;
			this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.DoubleClick += new EventHandler(this.treeView_DoubleClick);

			this.buttonOK.Location = new Point(188, 316);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonCancel.Location = new Point(269, 316);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(352, 347);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.attribute.select.title", false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The chosen attribute (a UserDefinedAttribute or a SystemDefinedAttribute), or null.
		/// </summary>
		public object SelectedAttribute
		{
			// Object nodes carry their BPMNObject as tag, so they give null here unless that tag
			// is itself an AttributeNode.
			get { return treeView.SelectedNode != null ? treeView.SelectedNode.Tag as AttributeNode : null; }
		}

		/// <summary>
		/// The attribute whose value refers to the chosen one: it is not offered, and the object it
		/// belongs to is shown opened.
		/// </summary>
		public void SetCurrentAttribute(object attribute)
		{
			currentAttribute = attribute;
			// The tree must be rebuilt after currentAttribute is set, because AddAttribute
			// compares each attribute with it while building.
			LoadTree();

			BPMNObject holder = attribute is UserDefinedAttribute ? ((UserDefinedAttribute)attribute).AttributeHolder
				: attribute is SystemDefinedAttribute ? ((SystemDefinedAttribute)attribute).AttributeHolder : null;
			// Only top-level nodes are searched, so the holder is found only when it is the
			// diagram or an element that got a node.
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.Tag == holder)
				{
					node.Expand();
					treeView.SelectedNode = node;
					break;
				}
			}
		}

		private void LoadTree()
		{
			treeView.BeginUpdate();
			treeView.Nodes.Clear();
			if (visioDocument.Diagram != null)
			{
				AddObject(visioDocument.Diagram);
			}
			if (visioDocument.ElementModel != null)
			{
				foreach (BPMNElement element in visioDocument.ElementModel.GetElements())
				{
					AddObject(element);
				}
			}
			treeView.EndUpdate();
			// Clearing the nodes drops the selection, so the OK state is refreshed after every
			// rebuild.
			UpdateButtons();
		}

		private void AddObject(BPMNObject bpmnObject)
		{
			TreeNode objectNode = new TreeNode(bpmnObject.IsUnnamed() ? bpmnObject.LocalizedName : bpmnObject.LocalizedName + ": " + bpmnObject.DisplayText);
			objectNode.Tag = bpmnObject;
			if (bpmnObject is BPMNElement)
			{
				objectNode.ImageIndex = elementImageList.GetImageIndex((BPMNElement)bpmnObject);
				objectNode.SelectedImageIndex = objectNode.ImageIndex;
			}

			foreach (SystemDefinedAttribute sda in bpmnObject.GetSystemDefinedAttributesCollection())
			{
				AddAttribute(objectNode.Nodes, sda, sda.LocalizedName, sda.GetChildsCollection());
			}
			foreach (UserDefinedAttribute uda in bpmnObject.GetUserDefinedAttributesCollection())
			{
				AddAttribute(objectNode.Nodes, uda, uda.Name, uda.GetChildsCollection());
			}
			// An object with no attribute left, for example one whose only attribute is the one
			// being edited, gets no node at all.
			if (objectNode.Nodes.Count > 0)
			{
				treeView.Nodes.Add(objectNode);
			}
		}

		private void AddAttribute(TreeNodeCollection nodes, AttributeNode attribute, string name, ICollection children)
		{
			// The check is by reference; returning here also leaves out every child of the edited
			// attribute.
			if (attribute == currentAttribute)
			{
				return;
			}
			TreeNode node = new TreeNode(name);
			node.Tag = attribute;
			node.ImageIndex = elementImageList.Unknown;
			node.SelectedImageIndex = elementImageList.Unknown;
			if (children != null)
			{
				foreach (AttributeNode child in children)
				{
					// Children that are neither user-defined nor system-defined are not shown.
					if (child is UserDefinedAttribute)
					{
						AddAttribute(node.Nodes, child, ((UserDefinedAttribute)child).Name, ((UserDefinedAttribute)child).GetChildsCollection());
					}
					else if (child is SystemDefinedAttribute)
					{
						AddAttribute(node.Nodes, child, ((SystemDefinedAttribute)child).LocalizedName, ((SystemDefinedAttribute)child).GetChildsCollection());
					}
				}
			}
			// The node is added only after its subtree is complete, so the whole branch appears at
			// once.
			nodes.Add(node);
		}

		private void UpdateButtons()
		{
			buttonOK.Enabled = SelectedAttribute != null;
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateButtons();
		}

		private void treeView_DoubleClick(object sender, EventArgs e)
		{
			if (SelectedAttribute != null)
			{
				// In a modal dialog, setting DialogResult closes the form, just as the OK button
				// does.
				DialogResult = DialogResult.OK;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				elementImageList.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
