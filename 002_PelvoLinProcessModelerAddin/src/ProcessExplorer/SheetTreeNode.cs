using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    /// <summary>
    /// The sheet node in the process explorer tree .
    /// </summary>
    public class SheetTreeNode : ProcessExplorerMainNode
    {
        /// <summary>
        /// The Default Visio Sheet.
        /// </summary>
        private PMPage pmPage;

        /// <summary>
        /// Contains the elements!
        /// </summary>
        private ArrayList elements = new ArrayList();

        /// <summary>
        /// Contains the Shapes.
        /// </summary>
        private ArrayList shapes = new ArrayList();

        /// <summary>
        /// Contains all ElementNodes.
        /// </summary>
        private ArrayList elementNodes = new ArrayList();

        /// <summary>
        /// The constructor - takes the visio sheet as arguement.
        /// </summary>
        /// <param name="pmPage">The page wrapper.</param>
        /// <param name="processExplorerForm">The Explorer Container.</param>
        public SheetTreeNode(PMPage pmPage, ProcessExplorerForm processExplorerForm)
            : base(pmPage.Name, 0, pmPage, new DetailPartnerNode(pmPage.Name, 0, processExplorerForm), processExplorerForm)
        {
            // The dummy is added only when a collapsed subprocess exists, so only such pages can
            // be expanded before loading.
            this.pmPage = pmPage;

            // Add Dummy explanded to ensure first creation of collapsed subprocess!
            foreach (PMShape pmShape in pmPage.PMShapes)
            {
                if (pmShape.Element is BPMNSubProcess && ((BPMNSubProcess)pmShape.Element).IsCollapsed)
                {
                    AddDummy();
                    break;
                }
            }
        }

        /// <summary>
        /// The page wrapper.
        /// </summary>
        public PMPage PmPage
        {
            get
            {
                return pmPage;
            }
        }
        /// <summary>
        /// Add all children and their children to the tree and returns true if sheet has any child nodes.
        /// </summary>
        /// <param name="detailTree">Detail Tree Control.</param>
        /// <returns>False if no childnodes exist else true.</returns>
        public override bool AddDetailNodesToTree(TreeView detailTree)
        {
            // Detail entries for child main nodes are added first, then the element entries below
            // them.
            bool hasChildren = base.AddDetailNodesToTree(detailTree);
            foreach (ProcessExplorerNode childNode in elementNodes)
            {
                AddProcessExplorerNode(detailTree.Nodes, childNode);
                // The result is true only if some element entry has children of its own; the base
                // result is always false.
                if (childNode.Nodes.Count > 0)
                {
                    hasChildren = true;
                }
            }


            return hasChildren;
        }

        /// <summary>
        /// Clears all child nodes and removes them from the hashtable. Sets the expanded flag to false.
        /// </summary>
        public override void ClearChildren()
        {
            base.ClearChildren();
            // Element entries are kept apart from Nodes, so they must be cleared here as well.
            elementNodes.Clear();
        }

        /// <summary>
        /// Gets the the levelname.
        /// </summary>
        public string ProcessLevelName
        {
            get
            {
                return VisibleVisioDocument.VisioDocumentHelper.GetProcessLevelName(pmPage.LogicalId);
            }
        }

        /// <summary>
        /// Updates the Text. Tries to get the new name of the sheet if the name has been changed by user.
        /// </summary>
        public override void UpdateText()
        {
            Text = pmPage.Name;
            if (PartnerNode != null)
            {
                PartnerNode.UpdateText();
            }
            if (Parent is ProcessLevelTreeNode)
            {
                ((ProcessLevelTreeNode)Parent).UpdateText();
            }
        }

        /// <summary>
        /// Tells the TreeView control to select its sheet.
        /// </summary>
        public override void GoTo()
        {
            VisibleVisioDocument.VisioDocumentHelper.SelectPage((Page)pmPage.Page, true);
        }

        /// <summary>
        /// Creates new instances of sheet tree nodes.
        /// </summary>
        protected override void CreateChildren()
        {
            if (!initialized)
            {
                // Any dummy child is dropped before the real children are built.
                ClearChildren();
                // Both lists are renewed, so shapes seen before a reload do not stop them from
                // being added again.
                shapes = new ArrayList();
                elements = new ArrayList();
                foreach (PMShape pmShape in pmPage.PMShapes)
                {
                    AddShape(pmShape);
                }
                initialized = true;
            }
        }


        /// <summary>
        /// Adds a Visio Shape to this node.
        /// </summary>
        /// <param name="pmShape">The shape to add.</param>
        public void AddShape(PMShape pmShape)
        {
            // A shape is handled once; a second shape of the same element adds no second detail
            // entry.
            if (pmShape != null && pmShape.Element != null && !shapes.Contains(pmShape))
            {
                int imageIndex = BpmnElementImageList.GetImageIndex(pmShape.Element);
                // Collapsed subprocesses become tree children, and all other elements become
                // detail entries only.
                if (pmShape.Element is BPMNSubProcess && ((BPMNSubProcess)pmShape.Element).IsCollapsed)
                {
                    SubProcessTreeNode node = new SubProcessTreeNode((BPMNSubProcess)pmShape.Element, imageIndex, ProcessExplorerForm);
                    AddProcessExplorerNode(Nodes, node);
                }
                else if (!elements.Contains(pmShape.Element))
                {
                    elementNodes.Add(new DetailElementNode(pmShape.Element, imageIndex, ProcessExplorerForm));
                }
                shapes.Add(pmShape);
                // Elements are recorded apart from shapes, so one element drawn several times is
                // listed once.
                if (!elements.Contains(pmShape.Element))
                {
                    elements.Add(pmShape.Element);
                }
            }
        }

        /// <summary>
        /// Removes a Shape and updates the tree.
        /// </summary>
        /// <param name="pmShape">the shape to remove.</param>
        public void RemoveShape(PMShape pmShape)
        {
            if (pmShape != null)
            {
                // The subprocess node is also removed from the shared table, so a lookup cannot
                // find a detached node.
                if (pmShape.Element is BPMNSubProcess && ((BPMNSubProcess)pmShape.Element).IsCollapsed)
                {
                    foreach (TreeNode node in Nodes)
                    {
                        if (node is SubProcessTreeNode && ((SubProcessTreeNode)node).SubProcess == pmShape.Element)
                        {
                            nodesHashtable.Remove(((ProcessExplorerMainNode)node).HashKey);
                            Nodes.Remove(node);
                            break;
                        }
                    }
                }
                else
                {
                    // The detail entry stays while another shape of the same element is on this
                    // page.
                    bool removeNode = true;
                    foreach (PMShape shape in pmShape.Element.PMShapes)
                    {
                        if (shape != pmShape && shape.PMPage == pmShape.PMPage)
                        {
                            removeNode = false;
                            break;
                        }
                    }
                    if (removeNode)
                    {
                        // The detail entry and the element are removed here; the shapes list
                        // keeps the shape.
                        elements.Remove(pmShape.Element);
                        foreach (DetailElementNode elementNode in elementNodes)
                        {
                            if (elementNode.Element == pmShape.Element)
                            {
                                elementNodes.Remove(elementNode);
                                // The loop stops right after removing, so the list is not
                                // enumerated again once changed.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renames a Visio Shape.
        /// </summary>
        /// <param name="element">The element to reload.</param>
        public void RenameElement(BPMNElement element)
        {
            if (element != null)
            {
                if (element is BPMNSubProcess && ((BPMNSubProcess)element).IsCollapsed)
                {
                    foreach (TreeNode node in Nodes)
                    {
                        if (node is SubProcessTreeNode && ((SubProcessTreeNode)node).SubProcess == element)
                        {
                            ((SubProcessTreeNode)node).UpdateText();
                            break;
                        }
                    }
                }
                else
                {
                    foreach (DetailElementNode elementNode in elementNodes)
                    {
                        if (elementNode.Element == element)
                        {
                            elementNode.UpdateText();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads a Visio Shape.
        /// </summary>
        /// <param name="element">The element to reload.</param>
        public void ReloadElement(BPMNElement element)
        {
            if (element != null)
            {
                foreach (DetailElementNode elementNode in elementNodes)
                {
                    if (elementNode.Element == element)
                    {
                        elementNode.Reload();
                        break;
                    }
                }
            }
        }
    }
}
