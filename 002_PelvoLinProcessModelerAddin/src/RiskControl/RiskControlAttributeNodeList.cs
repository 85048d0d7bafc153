/*
 * Base for nodes that own an ordered list of named child nodes, turning dotted attribute names
 * into a tree. Add splits a name at its first '.', finds or creates the child for the first part,
 * and passes the rest on to that child's own Add. So "A.B.C" yields node A, B under A and C under
 * B, with the value stored on C. Both the section and each attribute node derive from this class,
 * so any level can hold children.
 */
using System;
using System.Security;
using System.Windows.Forms;

using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.BPMNSpecification;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Database.Queries;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;


namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
    public abstract class RiskControlAttributeNodeList : AttributeNode
    {
        private List<RiskControlAttributeNode> childNodes = new List<RiskControlAttributeNode>();
        private const char ChildAttributeSeparator = '.';
        /// <summary>
        /// Protected so that RiskControlAttributeNode.SetReadOnly can change it after construction.
        /// </summary>
        protected bool readOnly = false;

        public RiskControlAttributeNodeList(bool readOnly)
        {
            this.readOnly = readOnly;
        }

        public List<RiskControlAttributeNode> ChildNodes
        {
            get { return childNodes; }
        }

        protected bool ReadOnly
        {
            get { return this.readOnly; }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive Name; returns the first match, or null.
        /// </summary>
        protected RiskControlAttributeNode GetNodeByName(string name)
        {
            foreach (RiskControlAttributeNode node in childNodes)
            {
                if (node.Name.Equals(name))
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Example: for "Impact.Level", separatorPosition is 6, currentName is "Impact" and the
        /// remainder "Level" goes to the Impact node's own Add. A new node takes its read-only flag
        /// from the section, not from this node. If the name ends here, the value replaces any
        /// value the node already had.
        /// </summary>
        protected RiskControlAttributeNode Add(RiskControlValueData riskControlValueData, string name, RiskControlSection section)
        {
            string currentName = name;
            string remainderChildNodeName = null;
            name.Trim(ChildAttributeSeparator);
            int separatorPosition = name.IndexOf(ChildAttributeSeparator);

            // A separator at position 0 is not greater than 0, so a name starting with '.' is kept
            // whole as one node name.
            if (separatorPosition > 0)
            {
                currentName = name.Substring(0, separatorPosition);
                remainderChildNodeName = name.Substring(separatorPosition + 1, name.Length - separatorPosition - 1);
            }

            RiskControlAttributeNode currentNode = GetNodeByName(currentName);
            if (currentNode == null)
            {
                currentNode = new RiskControlAttributeNode(currentName, section.ReadOnly);
                childNodes.Add(currentNode);
            }

            if (remainderChildNodeName == null)
            {
                currentNode.RiskControlValueData = riskControlValueData;
                return currentNode;
            }
            else
            {
                return currentNode.Add(riskControlValueData, remainderChildNodeName, section);
            }

        }

        #region AttributeNode

        public override bool ANVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a new list on each call, so callers cannot add or remove children through it.
        /// </summary>
        public override List<AttributeNode> ANNodes
        {
            get
            {
                List<AttributeNode> nodes = new List<AttributeNode>();
                foreach (RiskControlAttributeNode node in this.ChildNodes)
                {
                    nodes.Add(node);
                }
                return nodes;
            }
        }


        #endregion
    }
}
