using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    /// <summary>
    /// The toplevel tree node.
    /// </summary>
    public class TopLevelTreeNode : ProcessLevelTreeNode
    {
        /// <summary>
        /// The logical id.
        /// </summary>
        private string logicalId;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="logicalId">Logical id of the level.</param>
        /// <param name="processExplorerForm">The Explorer Container.</param>
        public TopLevelTreeNode(string logicalId, ProcessExplorerForm processExplorerForm)
            : base(logicalId, logicalId, null, processExplorerForm)
        {
            // Children are built at once, so the top level is filled without waiting for Load.
            this.logicalId = logicalId;
            InternalCreateChildren();
        }

        /// <summary>
        /// Does nothing. Not used for this kind of node.
        /// </summary>
        public override void GoTo()
        {
        }

        /// <summary>
        /// Creates the child node(s).
        /// </summary>
        protected override void CreateChildren()
        {
            InternalCreateChildren();
        }

        /// <summary>
        /// Creates the sheet tree nodes.
        /// </summary>
        private void InternalCreateChildren()
        {
            PMPages pages;

            // The initialized flag stops pages being added twice when both the constructor and
            // CreateChildren run.
            if (!initialized)
            {
                ClearChildren();
                pages = VisibleVisioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId);
                foreach (PMPage page in pages)
                {
                    AddProcessExplorerNode(Nodes, new SheetTreeNode(page, ProcessExplorerForm));
                }
                initialized = true;
            }
        }

        /// <summary>
        /// The logical id.
        /// </summary>
        /// <value>The logical id.</value>
        public override string LogicalId
        {
            get { return logicalId; }
        }
    }
}
