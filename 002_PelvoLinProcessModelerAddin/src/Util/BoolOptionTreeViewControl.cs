/*
 * A Windows Forms control that shows boolean options as a checkbox tree. AddOptions replaces the
 * tree's nodes with those from the provider. Checking a node that has children expands it, and
 * unchecking it collapses it. BeforeExpand and BeforeCollapse cancel any other expand or collapse,
 * so children show only under checked parents. Each check change on an OptionItemNode raises
 * OptionChanged with the node's Id and its new state, and mouse movement sets one shared tooltip
 * from the hovered node.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    public class BoolOptionTreeViewControl : UserControl
    {
        private TreeView treeViewOptions;
        private IContainer components;
        private ToolTip toolTip;

        public event OptionChangedEventHandler OptionChanged;

        public BoolOptionTreeViewControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BoolOptionTreeViewControl));
            treeViewOptions = new TreeView();
            toolTip = new ToolTip(components);
            this.SuspendLayout();
            // 
            // treeViewOptions
            // 
            treeViewOptions.CheckBoxes = true;
            resources.ApplyResources(treeViewOptions, "treeViewOptions");
            treeViewOptions.ItemHeight = 16;
            treeViewOptions.Name = "treeViewOptions";
            treeViewOptions.ShowLines = false;
            treeViewOptions.ShowPlusMinus = false;
            treeViewOptions.ShowRootLines = false;
            treeViewOptions.AfterCheck += new TreeViewEventHandler(treeViewOptions_AfterCheck);
            treeViewOptions.BeforeExpand += new TreeViewCancelEventHandler(treeViewOptions_BeforeExpand);
            treeViewOptions.BeforeCollapse += new TreeViewCancelEventHandler(treeViewOptions_BeforeCollapse);
            treeViewOptions.MouseMove += new MouseEventHandler(treeViewOptions_MouseMove);
            // 
            // BoolOptionTreeViewControl
            // 
            this.Controls.Add(treeViewOptions);
            this.Name = "BoolOptionTreeViewControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }


        ///<summary>
        /// Add already built Options
        ///</summary>
        public void AddOptions(OptionItemProvider optionItemProvider)
        {
            // Redrawing is suspended while the nodes are replaced, and the old nodes are cleared
            // first so that repeated calls do not duplicate entries.
            treeViewOptions.BeginUpdate();
            treeViewOptions.Nodes.Clear();
            foreach (OptionItemNode newNode in optionItemProvider)
            {
                treeViewOptions.Nodes.Add(newNode);
            }
            treeViewOptions.EndUpdate();
        }

        ///<summary>
        /// Clear Options
        ///</summary>
        public void ClearOptions()
        {
            treeViewOptions.BeginUpdate();
            treeViewOptions.Nodes.Clear();
            treeViewOptions.EndUpdate();
        }

        //Only expand if node is checked
        private void treeViewOptions_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (!e.Node.Checked)
            {                
                e.Cancel = true;
            }
        }


        //Only collapse if node is not ticked (root nodes) so all its child nodes become invisible
        private void treeViewOptions_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Checked)
            {
                e.Cancel = true;
            }
        }


        private void treeViewOptions_AfterCheck(object sender, TreeViewEventArgs e)
        {
            //Expand/ collapse only root node (child nodes has no children)
            if (e.Node.Nodes.Count > 0)
            {
                // Checked is already updated here, so Expand passes the BeforeExpand test and
                // Collapse passes the BeforeCollapse test.
                if (e.Node.Checked)
                {
                    e.Node.Expand();
                }
                else
                {
                    e.Node.Collapse();
                }
            }
            
            //Execute handler
            if (e.Node is OptionItemNode && OptionChanged != null)
            {
                // Plain TreeNodes raise no event; only OptionItemNode carries an Id.
                OptionChanged(((OptionItemNode)e.Node).Id, e.Node.Checked);
            }
        }


        /// <summary>
        /// The last hovered OptionItemNode, so the tooltip is reset only when the pointer reaches a
        /// different node.
        /// </summary>
        private TreeNode lastNode;

        private void treeViewOptions_MouseMove(object sender, MouseEventArgs e)
        {
            TreeNode curNode = treeViewOptions.GetNodeAt(e.X, e.Y);
            if (curNode is OptionItemNode)
            {
                if (lastNode != curNode)
                {
                    toolTip.SetToolTip(treeViewOptions, ((OptionItemNode)curNode).Tooltip);
                    lastNode = curNode;
                }
            }
            else
            {
                toolTip.SetToolTip(treeViewOptions, "");
                // Resetting to null makes a return to the same node set its tooltip again.
                lastNode = null;
            }
        }


    }
}
