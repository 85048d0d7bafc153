using System;
using System.Collections;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    /// <summary>
    /// The process level node.
    /// </summary>
    public abstract class ProcessExplorerMainNode : ProcessExplorerNode
    {
        /// <summary>
        /// A Hashtable containing all Nodes.
        /// </summary>
        protected static Hashtable nodesHashtable = new Hashtable();

        /// <summary>
        /// Flag set to true if child nodes have been initialized
        /// </summary>
        protected bool initialized;

        /// <summary>
        /// A hash key for the node.
        /// </summary>
        private object hashKey;

        /// <summary>
        /// Detail Partner Node.
        /// </summary>
        private DetailPartnerNode partnerNode;

        /// <summary>
        /// Creates new instances of sheet tree nodes.
        /// </summary>
        protected abstract void CreateChildren();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="text">The node text.</param>
        /// <param name="imageIndex">The Image Index.</param>
        /// <param name="hashKey">A Unique Key.</param>
        /// <param name="partnerNode">Detail Node Partner.</param>
        /// <param name="processExplorerForm">The Explorer Container.</param>
        public ProcessExplorerMainNode(string text, int imageIndex, object hashKey, DetailPartnerNode partnerNode,
                                       ProcessExplorerForm processExplorerForm)
            : base(text, imageIndex, processExplorerForm)
        {
            // Registering in the shared static table lets any node be found by its key; a second
            // node with the same key replaces the first entry.
            this.hashKey = hashKey;
            // Going through the property also links the partner back to this node, keeping both
            // directions in step.
            PartnerNode = partnerNode;
            nodesHashtable[hashKey] = this;
        }

        /// <summary>
        /// Sets and Gets the Detail Partner Node.
        /// </summary>
        public DetailPartnerNode PartnerNode
        {
            get
            {
                return partnerNode;
            }
            set
            {
                partnerNode = value;
                if (partnerNode != null)
                {
                    partnerNode.PartnerNode = this;
                }
            }
        }

        /// <summary>
        /// Gets the Hash Key.
        /// </summary>
        public object HashKey
        {
            get
            {
                return hashKey;
            }
        }

        /// <summary>
        /// Loads the Node.
        /// </summary>
        public virtual void Load()
        {
            CreateChildren();
        }

        /// <summary>
        /// Reloads the Node.
        /// </summary>
        public virtual void Reload()
        {
            // Clearing first lets CreateChildren rebuild, since it only builds while initialized
            // is false.
            ClearChildren();
            CreateChildren();
            UpdateText();
        }

        /// <summary>
        /// Clears all child nodes and removes them from the hashtable. Sets the expanded flag to false.
        /// </summary>
        public virtual void ClearChildren()
        {
            // Child main nodes are removed from the table recursively, so no stale entries stay
            // behind once their subtree goes.
            foreach (TreeNode treeNode in Nodes)
            {
                if (treeNode is ProcessExplorerMainNode)
                {
                    nodesHashtable.Remove(((ProcessExplorerMainNode)treeNode).hashKey);
                    ((ProcessExplorerMainNode)treeNode).ClearChildren();
                }
            }
            Nodes.Clear();
            initialized = false;
        }

        /// <summary>
        /// Add all children and their children to the tree and returns true if sheet has any child nodes.
        /// </summary>
        /// <param name="detailTree">Detail Tree Control.</param>
        /// <returns>False if no childnodes exist else true.</returns>
        public virtual bool AddDetailNodesToTree(TreeView detailTree)
        {
            // The detail tree is emptied first, so it only ever shows this node's current
            // partners.
            detailTree.Nodes.Clear();
            // This cast assumes every child is a main node; a plain dummy child added by AddDummy
            // would throw here.
            foreach (ProcessExplorerMainNode childNode in Nodes)
            {
                if (childNode.partnerNode != null)
                {
                    AddProcessExplorerNode(detailTree.Nodes, childNode.partnerNode);
                }
            }
            // The base always returns false; overrides use it only to fill the tree and work out
            // the result themselves.
            return false;
        }

        /// <summary>
        /// Removes the child node from the tree and hashtable.
        /// </summary>
        /// <param name="childNode">The Node to remove.</param>
        public virtual void RemoveChild(ProcessExplorerMainNode childNode)
        {
            foreach (TreeNode node in Nodes)
            {
                if (node == childNode)
                {
                    if (node is ProcessExplorerMainNode)
                    {
                        ((ProcessExplorerMainNode)node).ClearChildren();
                        nodesHashtable.Remove(((ProcessExplorerMainNode)node).hashKey);
                    }
                    // The loop breaks right after removing, so the collection is not enumerated
                    // again once changed.
                    Nodes.Remove(node);
                    break;
                }
            }
        }

        /// <summary>
        /// Adds a dummy child to show plus sign.
        /// </summary>
        protected void AddDummy()
        {
            // The placeholder child makes the tree show a plus sign before the real children are
            // built.
            Nodes.Add("null");
            Collapse();
        }

        /// <summary>
        /// Gets the hashtable with all Nodes.
        /// </summary>
        public static Hashtable NodesHashtable
        {
            get
            {
                return nodesHashtable;
            }
        }
    }
}
