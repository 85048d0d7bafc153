/*
 * Shows a checkbox tree of the user defined attributes of the diagram and of each element that has
 * any, and saves the checked ones as a template file. The constructor fills the tree once. Each
 * attribute node gets an integer Tag that keys the udas table, while diagram and element nodes
 * have no Tag. Checking a node recomputes whether Save is enabled, and checking an untagged node
 * cascades to everything below it. Saving gathers the checked tagged nodes into a UserTemplate,
 * appends the user view XML, writes the chosen .atx file and exposes the stored path through
 * NewTemplateFile.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Form for managing standard templates for user defined attributes.
	/// </summary>
	public class UserDefinedAttributesTemplateForm : System.Windows.Forms.Form, ILocalizableForm
	{
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelCenter;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TreeView treeView;
		private System.ComponentModel.IContainer components;
		private VisioDocument visioDocument;
		/// <summary>
		/// Maps an element Name to its top-level node, so elements sharing a name are merged under
		/// one node; the diagram node is not registered here.
		/// </summary>
		private System.Collections.Hashtable treeNodes = new System.Collections.Hashtable();
		/// <summary>
		/// Maps the integer Tag of an attribute node to the UserDefinedAttribute it stands for;
		/// CheckTreeNode reads it back when saving.
		/// </summary>
		private System.Collections.Hashtable udas = new System.Collections.Hashtable();
		private System.Windows.Forms.Button buttonSave;
		private BPMNElementImageList elementImageList = new BPMNElementImageList();
		/// <summary>
		/// Last key handed out; it is pre-incremented, so the first key is 1, and it is never reset
		/// while the form lives.
		/// </summary>
		private int udaIndex;
		/// <summary>
		/// Stays null until a save completes.
		/// </summary>
		private string newTemplateFile;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="visioDocument">The current VisioDocument.</param>
		public UserDefinedAttributesTemplateForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;

			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

			// The image list is attached before filling so that the image indexes given to nodes
			// resolve against it.
			this.treeView.ImageList = this.elementImageList.ImageList;
			FillTreeWithUserDefinedAttributes();
		}

		#region Localizable Form Members
		public string ResourceManagerBaseName
		{
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Preference.Resources.UserDefinedAttributesTemplateForm";
			}
		}
		#endregion

		/// <summary>
		/// Gets the IContainer instance which contains a collection of components.
		/// </summary>
		public IContainer Components
		{
			get
			{
				return this.components;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					components.Dispose();
					elementImageList.Dispose();
				}
			}			
			base.Dispose(disposing);
		}

        /// <summary>
        /// Gets the new template file that was created.
        /// </summary>
        public string NewTemplateFile
        {
            get { return this.newTemplateFile; }
        }

		/// <summary>
		/// Fills the table with all user defined attributes.
		/// </summary>
		private void FillTreeWithUserDefinedAttributes()
		{
			// The diagram node is added first and only when the diagram has attributes.
			if (this.visioDocument.Diagram.GetUserDefinedAttributesCollection().Count > 0)
			{
				TreeNode node = new TreeNode(
					this.visioDocument.Diagram.LocalizedName,
					this.elementImageList.GetImageIndex(this.visioDocument.Diagram, this.visioDocument),
					this.elementImageList.GetImageIndex(this.visioDocument.Diagram, this.visioDocument));
				this.treeView.Nodes.Add(node);
				
				foreach(UserDefinedAttribute uda in this.visioDocument.Diagram.GetUserDefinedAttributesCollection())
					CreateTreeNode(uda, node);

				this.treeView.ExpandAll();
			}

			foreach(BPMNElement element in this.visioDocument.ElementModel.Elements)
			{
				if (element.GetUserDefinedAttributesCollection().Count > 0)
				{
					TreeNode node;
					// Example: two elements both named "Task" share one node, and CreateTreeNode
					// merges their attributes by name beneath it.
					if (this.treeNodes.Contains(element.Name))
					{
						node = (TreeNode) this.treeNodes[element.Name];
					}
					else
					{
						node = new TreeNode(
							element.LocalizedName,
							this.elementImageList.GetImageIndex(element),
							this.elementImageList.GetImageIndex(element));
						this.treeNodes.Add(element.Name, node);
						this.treeView.Nodes.Add(node);
					}
					foreach(UserDefinedAttribute uda in element.GetUserDefinedAttributesCollection())
						CreateTreeNode(uda, node);

					node.ExpandAll();
				}
			}
			// Nothing is checked yet; treeView_AfterCheck turns the button back on.
			this.buttonSave.Enabled = false;
		}

		/// <summary>
		/// Creates a tree node for an UserDefinedAttribute.
		/// </summary>
		/// <param name="uda">The UserDefinedAttribute.</param>
		/// <param name="parent">The parent tree node.</param>
		private void CreateTreeNode(UserDefinedAttribute uda, TreeNode parent)
		{
			TreeNode node = null;
			// Reuses a child with the same text, so a repeated attribute name under one parent
			// yields one node; only the first attribute is recorded in udas, but the children of
			// later ones are merged into that node.
			foreach(TreeNode existingNode in parent.Nodes)
			{
				if (existingNode.Text.Equals(uda.Name))
				{
					node = existingNode;
					break;
				}
			}
			if (node == null)
			{
				node = new TreeNode(uda.Name, parent.ImageIndex, parent.SelectedImageIndex);
				// Example: the first three new nodes get Tags 1, 2 and 3, which are their keys in
				// udas.
				node.Tag = ++this.udaIndex;
				this.udas.Add(this.udaIndex, uda);
				parent.Nodes.Add(node);
			}
			foreach(UserDefinedAttribute childUDA in uda.GetChildsCollection())
				CreateTreeNode(childUDA, node);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserDefinedAttributesTemplateForm));
			this.panelBottom = new System.Windows.Forms.Panel();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.panelCenter = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.treeView = new System.Windows.Forms.TreeView();
			this.panelBottom.SuspendLayout();
			this.panelCenter.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.buttonHelp);
			this.panelBottom.Controls.Add(this.buttonCancel);
			this.panelBottom.Controls.Add(this.buttonSave);
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.Name = "panelBottom";
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// buttonSave
			// 
			resources.ApplyResources(this.buttonSave, "buttonSave");
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// panelCenter
			// 
			this.panelCenter.Controls.Add(this.groupBox1);
			resources.ApplyResources(this.panelCenter, "panelCenter");
			this.panelCenter.Name = "panelCenter";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.treeView);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckBoxes = true;
			this.treeView.ItemHeight = 16;
			this.treeView.Name = "treeView";
			this.treeView.AfterCheck += new TreeViewEventHandler(this.treeView_AfterCheck);
			// 
			// UserDefinedAttributesTemplateForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.panelCenter);
			this.Controls.Add(this.panelBottom);
			this.Name = "UserDefinedAttributesTemplateForm";
			this.panelBottom.ResumeLayout(false);
			this.panelCenter.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			// When the feature is not executable, nothing happens and the form stays open.
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				UserTemplate userTemplate = new UserTemplate(this.visioDocument);
				foreach(TreeNode node in this.treeView.Nodes)
					CheckTreeNode(node, userTemplate);
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.Filter = CoreResourceHelper.Instance.GetStringValue("pm.filedialog.filter.templatexml") + "|*.atx";
				DialogResult res = sfd.ShowDialog();
				if (res == DialogResult.OK)
				{
					XmlDocument document = userTemplate.GetUserTemplateAsXmlDocument(true);
					XmlNode node = UserView.Instance.GetUserViewAsXmlNode();
					// The view node belongs to another XmlDocument, so it must be imported (deep,
					// with children) before it can be appended here.
					node = document.ImportNode(node, true);
					document.DocumentElement.AppendChild(node);
					document.Save(sfd.FileName);

                    // Setting DialogResult closes the modal form, and callers read NewTemplateFile
                    // afterwards.
                    this.newTemplateFile = Preferences.Instance.GetFilePathToStoreInRegistry(sfd.FileName);
                    this.DialogResult = DialogResult.OK;
				}
			}
		}

		private void CheckTreeNode(TreeNode node, UserTemplate userTemplate)
		{
			// Untagged nodes are diagram or element groupings and are never added; the walk still
			// descends into them.
			if (node.Checked && node.Tag != null)
			{
				userTemplate.AddUserDefinedAttribute((UserDefinedAttribute) udas[node.Tag]);
			}
			foreach(TreeNode child in node.Nodes)
				CheckTreeNode(child, userTemplate);
		}

		private void treeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Enablement is recomputed from scratch over all roots on every check change.
			this.buttonSave.Enabled = false;
			foreach (TreeNode node in this.treeView.Nodes)
			{
				if (AtLeastOneSelected(node))
				{
					this.buttonSave.Enabled = true;
					break;
				}
			}

			// Only untagged grouping nodes cascade. Each child set here raises AfterCheck again,
			// which reruns the enable scan, while checking an attribute node leaves its child
			// attributes unchanged.
			if (e.Node.Tag == null)
				foreach (TreeNode node in e.Node.Nodes)
					SelectCheckForWholeTree(node, e.Node.Checked);
		}
		
		/// <summary>
		/// Recursive method for setting a check for the whole tree.
		/// </summary>
		/// <param name="node">The parent node.</param>
		/// <param name="check">The check.</param>
		private void SelectCheckForWholeTree(TreeNode node, bool check)
		{
			node.Checked = check;
			foreach (TreeNode childNode in node.Nodes)
				SelectCheckForWholeTree(childNode, check);
		}

		private bool AtLeastOneSelected(TreeNode node)
		{
			// Returns on the first checked attribute node found, depth first.
			if (node.Checked && node.Tag != null)
				return true;
			foreach (TreeNode childNode in node.Nodes)
			{
				if (AtLeastOneSelected(childNode))
					return true;
			}
			return false;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			VisioDocumentHelper.ShowHelpTopic(21800);
		}
	}
}
