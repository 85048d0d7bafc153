/*
 * Shows a WSDL document as a tree inside a user control, with a check box that turns the tree on
 * or off. LoadDetail with a node rebuilds the document tree only when the node belongs to a
 * different document than the one held, then records the node's element. UpdateDetail then either
 * puts the document node into the tree view and selects that element's node, or clears the tree
 * and greys it when the box is unchecked or nothing is loaded. Children are loaded just before a
 * node expands, and a right-click menu offers to view a loaded node's XML.
 */
using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
	/// <summary>
	/// Summary description for WSDLDetailControl.
	/// </summary>
	public class WSDLDetailControl : System.Windows.Forms.UserControl, ILocalizableForm
	{
		/// <summary>
		/// Resource key for the text of the context menu item that shows a node's XML.
		/// </summary>
		private const string CONTEXT_VIEWXML = "context.viewxml";
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TreeView treeViewWsdlDetail;
        private System.Windows.Forms.CheckBox checkBoxDetail;
		private System.Windows.Forms.ImageList imageList;
		private PelvoLin.ProcessModeler.Common.Localization.FormResourceManager formResourceManager;

		/// <summary>
		/// Root node built for the document currently shown; null after Clear or a null load.
		/// LoadDetail compares its document so that picking another element of the same document
		/// keeps the existing tree.
		/// </summary>
		private WSDLDocumentNode wsdlDocumentNode;
		/// <summary>
		/// Element to select on the next UpdateDetail; set to null when a whole document is loaded.
		/// </summary>
		private PelvoLin.ProcessModeler.Interchange.WSDL.WSDLElement selectedWsdlElement;


		public WSDLDetailControl()
		{
			InitializeComponent();
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			treeViewWsdlDetail.ImageList = WSDLImageList.Instance.ImageList;
		}

		#region ILocalizableForm Members

		public string ResourceManagerBaseName
		{ 
			get
			{
				return "PelvoLin.ProcessModeler.Addin.Interchange.BPEL.Resources.WSDLDetailControl";
			}
		}

		public System.ComponentModel.IContainer Components
		{
			get
			{
				return components;
			}
		}

		#endregion

		/// <summary>
		/// Falls back to an empty string when the constructor obtained no resource manager.
		/// </summary>
		private string GetFormResourceString(string key)
		{
			if (this.formResourceManager != null)
				return this.formResourceManager.GetStringValueOrNull(key);
			
			return "";
		}

		/// <summary>
		/// Mirrors the check box; changing it raises CheckedChanged, which rebuilds or clears the
		/// tree through UpdateDetail.
		/// </summary>
		public bool ShowDetail
		{
			get
			{
				return this.checkBoxDetail.Checked;
			}
			set
			{
				this.checkBoxDetail.Checked = value;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WSDLDetailControl));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.checkBoxDetail = new System.Windows.Forms.CheckBox();
			this.treeViewWsdlDetail = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// checkBoxDetail
			// 
			this.checkBoxDetail.AccessibleDescription = null;
			this.checkBoxDetail.AccessibleName = null;
			resources.ApplyResources(this.checkBoxDetail, "checkBoxDetail");
			this.checkBoxDetail.BackgroundImage = null;
			this.checkBoxDetail.Font = null;
			this.checkBoxDetail.Name = "checkBoxDetail";
			this.toolTip.SetToolTip(this.checkBoxDetail, resources.GetString("checkBoxDetail.ToolTip"));
			this.checkBoxDetail.CheckedChanged += new System.EventHandler(this.checkBoxDetail_CheckedChanged);
			// 
			// treeViewWsdlDetail
			// 
			this.treeViewWsdlDetail.AccessibleDescription = null;
			this.treeViewWsdlDetail.AccessibleName = null;
			resources.ApplyResources(this.treeViewWsdlDetail, "treeViewWsdlDetail");
			this.treeViewWsdlDetail.BackColor = System.Drawing.SystemColors.Window;
			this.treeViewWsdlDetail.BackgroundImage = null;
			this.treeViewWsdlDetail.Font = null;
			this.treeViewWsdlDetail.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.treeViewWsdlDetail.HideSelection = false;
			this.treeViewWsdlDetail.ItemHeight = 16;
			this.treeViewWsdlDetail.Name = "treeViewWsdlDetail";
			this.treeViewWsdlDetail.Sorted = true;
			this.toolTip.SetToolTip(this.treeViewWsdlDetail, resources.GetString("treeViewWsdlDetail.ToolTip"));
			this.treeViewWsdlDetail.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewWsdlDetail_BeforeExpand);
			this.treeViewWsdlDetail.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewWsdlDetail_MouseUp);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			// 
			// WSDLDetailControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.checkBoxDetail);
			this.Controls.Add(this.treeViewWsdlDetail);
			this.Font = null;
			this.Name = "WSDLDetailControl";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// With no document node held, UpdateDetail takes its clearing branch.
		/// </summary>
		public void Clear()
		{
	        wsdlDocumentNode = null;
	        selectedWsdlElement = null;
			UpdateDetail();		
		}

		/// <summary>
		/// A null node clears the control instead of loading.
		/// </summary>
		public void LoadDetail(WSDLNode wsdlNode)
		{
			if (wsdlNode == null) 
			{
				this.Clear();
				return;
			}
			
			// The document overload sets selectedWsdlElement to null and updates, so the node's
			// element is assigned after that call and the second UpdateDetail selects it.
			if ((this.wsdlDocumentNode == null) || (this.wsdlDocumentNode.WsdlDocument != wsdlNode.Definitions.WsdlDocument))
					this.LoadDetail(wsdlNode.Definitions.WsdlDocument);
			selectedWsdlElement = wsdlNode.WSDLElement;
			this.UpdateDetail();		
		}

        public void LoadDetail(WSDLDocument wsdlDocument) 
		{
			if (wsdlDocument == null) 
			{
				this.Clear();
				return;
			}
			// Builds a fresh grouped view of the document, replacing any previous tree.
			wsdlDocumentNode = WSDLDocumentNode.Make(wsdlDocument, WSDLDocumentNode.ViewType.AllGrouped, true);
			selectedWsdlElement = null;
			this.UpdateDetail();		
		}

		/// <summary>
		/// Shows the tree only when the box is checked and a document is loaded; otherwise it
		/// empties the tree and switches to the Control background.
		/// </summary>
		private void UpdateDetail()
		{
			if (this.checkBoxDetail.Checked && (this.wsdlDocumentNode != null)) 
			{
				this.treeViewWsdlDetail.BackColor = System.Drawing.SystemColors.Window;
				// The document node is added again only when it is not already in this tree view,
				// so choosing another element of the same document does not rebuild the nodes.
				if (this.wsdlDocumentNode.TreeView != this.treeViewWsdlDetail) 
				{			 
					this.treeViewWsdlDetail.Nodes.Clear();
					this.treeViewWsdlDetail.Nodes.Add(this.wsdlDocumentNode);
				}
				this.treeViewWsdlDetail.SelectedNode = this.wsdlDocumentNode.GetElementNode(this.selectedWsdlElement);
			} 
			else 
			{
				this.treeViewWsdlDetail.BackColor = System.Drawing.SystemColors.Control;
				this.treeViewWsdlDetail.Nodes.Clear();
			}
		}


		private void checkBoxDetail_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateDetail();
		}

		/// <summary>
		/// Loads a WSDL node's content on demand just before it expands; other nodes are left
		/// alone.
		/// </summary>
		private void treeViewWsdlDetail_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			if (e.Node is WSDLNode) 
			{
				((WSDLNode)e.Node).Load(null);
			}
		}

		private void treeViewWsdlDetail_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a single right-click opens the menu.
			if ((e.Button == System.Windows.Forms.MouseButtons.Right) && (e.Clicks == 1)) 
			{
				System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
				System.Windows.Forms.MenuItem menuItem;

				TreeNode nodeHit = treeViewWsdlDetail.GetNodeAt(e.X, e.Y);
				// A click on a plain child of a WSDL node is treated as a click on that parent.
				if ((nodeHit != null) && !(nodeHit is WSDLNode) && (nodeHit.Parent is WSDLNode)) nodeHit = nodeHit.Parent;
				if (nodeHit is WSDLNode)
				{
					// The view-XML item is offered only when the node's document is loaded; the
					// hit node becomes selected so the click handler can find it.
					if (((WSDLNode)nodeHit).Definitions.WsdlDocument.Loaded)
					{
						menuItem = new System.Windows.Forms.MenuItem();
						menuItem.Click += new System.EventHandler(context_viewxml);
						menuItem.Text = this.GetFormResourceString(CONTEXT_VIEWXML);
						contextMenu.MenuItems.Add(menuItem);
						treeViewWsdlDetail.SelectedNode = nodeHit;
					}
				}
				
				// The menu is shown even with no items, for example on a right-click over empty
				// space.
				contextMenu.Show(treeViewWsdlDetail, new System.Drawing.Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// Acts on the selected node, which the right-click handler set to the node that was hit.
		/// </summary>
		private void context_viewxml(object sender, System.EventArgs e)
		{
			if (treeViewWsdlDetail.SelectedNode is WSDLNode) ((WSDLNode)treeViewWsdlDetail.SelectedNode).ShowDetail(this);
		}

	}
}
