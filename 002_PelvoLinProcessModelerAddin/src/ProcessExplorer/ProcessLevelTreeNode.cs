using Microsoft.Office.Interop.Visio;


namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    /// <summary>
    /// The process level node.
    /// </summary>
    public abstract class ProcessLevelTreeNode : ProcessExplorerMainNode
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="text">The node text.</param>
        /// <param name="hashKey">A Unique Key.</param>
        /// <param name="partnerNode">Detail Node Partner.</param>
        /// <param name="processExplorerForm">The Explorer Container.</param>
        public ProcessLevelTreeNode(string text, object hashKey, DetailPartnerNode partnerNode,
                                    ProcessExplorerForm processExplorerForm)
            : base(text, 1, hashKey, partnerNode, processExplorerForm)
        {
        }

        /// <summary>
        /// The logical id.
        /// </summary>
        /// <value>The logical id.</value>
        public abstract  string LogicalId { get; }

        /// <summary>
        /// Adds a child node.
        /// </summary>
        /// <param name="pmPage">The page to add.</param>
        public void AddChild(PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMPage pmPage)
        {
            // The text is renewed after adding, since a first page can give the level its name.
            AddProcessExplorerNode(Nodes, new SheetTreeNode(pmPage, ProcessExplorerForm));
            UpdateText();
        }

        /// <summary>
        /// Removes the child node from the tree and hashtable.
        /// </summary>
        /// <param name="childNode">The Node to remove.</param>
        public override void RemoveChild(ProcessExplorerMainNode childNode)
        {
            // The text is renewed after removing, as the first page, and so the name, may change.
            base.RemoveChild(childNode);
            UpdateText();
        }

        /// <summary>
        /// Updates the text - tried to get the name of the first child node to give a more detailed name.
        /// </summary>
        public override void UpdateText()
        {
            // The level takes its name from its first page; without a page child the text stays as
            // it was.
            if (Nodes.Count > 0 && Nodes[0] is SheetTreeNode)
            {
                Text = ((SheetTreeNode)Nodes[0]).ProcessLevelName;
                // Colour and font are copied only once the node is in a tree, since TreeView is
                // null before that.
                if (TreeView != null)
                {
                    ForeColor = TreeView.ForeColor;
                    NodeFont = TreeView.Font;
                }
            }
        }
    }
}
