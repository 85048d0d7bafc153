/*
 * Package-tree node for one diagram document whose children are its processes, fetched via
 * Document only when the node is loaded. A checked-out document starts Empty and grey with no
 * children, so its state can't be changed. Otherwise the node starts Unchecked with a placeholder
 * child until Load replaces it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	public class PackageDiagramTreeNode : PackageTreeNode
	{
        private DocumentData documentData;

        // constructor
		public PackageDiagramTreeNode(string text, DocumentData documentData, bool checkedOut) : base(checkedOut ? PackageTreeNodeState.Empty : PackageTreeNodeState.Unchecked)
		{
			Text = text;
			
			this.documentData = documentData;

            // only when document is not checked out add dummy node so the plus-sign can be build by the TreeView Control
            if (!checkedOut)
				Nodes.Add(new TreeNode("null"));
            else
				ForeColor = Color.Gray;
		}

        /// <summary>
        /// Collects nothing itself; before Load only the placeholder exists, and it is not a
        /// PackageTreeNode, so nothing is added.
        /// </summary>
        public override void AddProcessDatas( ref ArrayList processDatas )
        {
            foreach ( TreeNode node in Nodes )
                if ( node is PackageTreeNode )
                    ( (PackageTreeNode)node ).AddProcessDatas( ref processDatas );
        }

        public override void Load()
		{
			if (!Loaded)
			{
				// Clearing first drops the placeholder child.
				Nodes.Clear();                    
                try
                {
                    foreach (ProcessData processData in new Document( ).GetBPDDocumentProcessDatas(documentData))
                        Nodes.Add(new PackageProcessTreeNode(processData));

                    // Set only after every process node is added; after a failure Loaded stays
                    // false, so the next check retries.
                    Loaded = true;
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog( this.GetType( ), e.Message );
                    PMLogger.Instance.DebugLog( e );
                    ExceptionUtil.Instance.ShowException( e );
                }
			}
		}
	}
}
