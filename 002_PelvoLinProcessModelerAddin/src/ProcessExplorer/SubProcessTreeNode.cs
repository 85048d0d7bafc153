using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    /// <summary>
    /// The sub process tree node.
    /// </summary>
    public class SubProcessTreeNode : ProcessLevelTreeNode
    {
        /// <summary>
        /// The sub process that is wrapped by this node.
        /// </summary>
        private BPMNSubProcess subProcess;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="subProcess">The sub process to wrap.</param>
        /// <param name="imageIndex">The Image Index.</param>
        /// <param name="processExplorerForm">The Explorer Container.</param>
        public SubProcessTreeNode(BPMNSubProcess subProcess, int imageIndex, ProcessExplorerForm processExplorerForm)
            : base(subProcess.DisplayText, subProcess, new DetailSubProcessPartnerNode(subProcess, imageIndex, processExplorerForm), processExplorerForm)
        {
            this.subProcess = subProcess;
            // The page under the subprocess is added at once when it exists, so it shows without
            // expanding first.
            if (subProcess.PMShapes.Count > 0)
            {
                PMPage pmPage = VisibleVisioDocument.PMDrawing.GetPMPageByCollSubProcess(subProcess.PMShapes[0]);
                if (pmPage != null)
                {
                    AddChild(pmPage);
                }
            }
        }

        /// <summary>
        /// The sub process that is wrapped by this node.
        /// </summary>
        public BPMNSubProcess SubProcess
        {
            get
            {
                return subProcess;
            }
        }

        /// <summary>
        /// Updates the Text to display the name of the sub process.
        /// </summary>
        public override void UpdateText()
        {
            // With a page child the name comes from its level; otherwise the subprocess element
            // gives the name.
            if (Nodes.Count > 0)
            {
                base.UpdateText();
            }
            else
            {
                UpdateElementNodeName(subProcess, this);
            }
            // The partner is updated in both cases, so the detail tree matches this node.
            if (PartnerNode != null)
            {
                PartnerNode.UpdateText();
            }
        }

        /// <summary>
        /// Tells the TreeView control to select this node's sub process' visio shape.
        /// </summary>
        public override void GoTo()
        {
            // GoTo does nothing while the subprocess has no shape.
            if (SubProcess.Shapes.Count > 0)
            {
                VisibleVisioDocument.VisioDocumentHelper.SelectShape((Microsoft.Office.Interop.Visio.Shape)SubProcess.Shapes[0], true);
            }
        }

        /// <summary>
        ///  Creates new instances of sheet tree nodes based on the PMPages in the pmSubProcess.
        /// </summary>
        protected override void CreateChildren()
        {
            PMPages pages;

            if (!initialized)
            {
                ClearChildren();
                // Pages are found by the subprocess's logical sheet id, so all of its pages appear
                // as children.
                pages = VisibleVisioDocument.PMDrawing.GetPMPagesByLogicalId(subProcess.LogicalSheetId);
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
            get { return subProcess.LogicalSheetId; }
        }
    }
}
