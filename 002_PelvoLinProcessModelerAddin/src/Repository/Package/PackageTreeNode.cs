/*
 * Base for the package tree's nodes, holding a selection state that also picks the node's icon. A
 * click goes through CheckChanged to SetState. SetState stores the state and loads children lazily
 * when the node becomes Checked. It then has the parent recount its children and pushes the state
 * down to the children. Each direction of update passes only onward in that direction, so a change
 * does not bounce back.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
	public abstract class PackageTreeNode : TreeNode
	{
        /// <summary>
        /// Empty marks a node whose state never changes: SetState ignores changes from it or to it.
        /// </summary>
        private PackageTreeNodeState state;
        private bool                 loaded;

        public abstract void Load ( );
        public abstract void AddProcessDatas( ref ArrayList processDatas );

        public PackageTreeNode( PackageTreeNodeState state )
		{
            this.state = state;
            UpdateImage( );
		}

        public void CheckChanged( )
        {
            // Empty has no case, so clicking an Empty node does nothing; an Intermediate node
            // clears rather than fills.
            switch ( state )
            {
                case PackageTreeNodeState.Checked:
                    SetState(PackageTreeNodeState.Unchecked, true, true);
                    break;
                case PackageTreeNodeState.Unchecked:
                    SetState(PackageTreeNodeState.Checked, true, true);
                    break;
                case PackageTreeNodeState.Intermediate:
                    SetState(PackageTreeNodeState.Unchecked, true, true);
                    break;
            }
		}

        public bool IsChecked( )
        {
            return ( state == PackageTreeNodeState.Checked );
        }
		protected void SetState( PackageTreeNodeState newState, bool updateParent, bool updateChildren )
		{
            // Setting the current state again is a no-op, which also ends propagation at nodes
            // already in the target state.
            if ( ( newState != state ) && ( state != PackageTreeNodeState.Empty ) && ( newState != PackageTreeNodeState.Empty ) )
            {
                state = newState;
                UpdateImage( );

                // Load runs before the children are notified, so nodes it adds also receive the
                // Checked state.
                if ( state == PackageTreeNodeState.Checked )
                    Load( );

                if ( updateParent && ( Parent is PackageTreeNode ) )
                    ( (PackageTreeNode)Parent ).ChildStateChanged( state );

                if ( updateChildren )
                    foreach ( TreeNode node in Nodes )
                        if ( node is PackageTreeNode )
                            ((PackageTreeNode)node).ParentStateChanged( state );
            }
        }

        protected virtual void ParentStateChanged(PackageTreeNodeState newState)
        {
            // Children only pass the state further down and do not report back to this parent.
            SetState(newState, false, true);
        }

        /// <summary>
        /// Intermediate counts toward neither total, so with two children, one Intermediate and one
        /// Unchecked, the parent becomes Intermediate and not Unchecked.
        /// </summary>
        protected virtual void ChildStateChanged( PackageTreeNodeState newState )
        {
            int no_checked = 0;
            int no_unchecked = 0;

            foreach ( TreeNode node in Nodes )
                if ( node is PackageTreeNode )
                    switch ( ((PackageTreeNode)node).state )
                    {
                        case PackageTreeNodeState.Checked: no_checked++; break;
                        case PackageTreeNodeState.Intermediate: break;
                        case PackageTreeNodeState.Unchecked: no_unchecked++; break;
                        // Empty children count as unchecked. Children that are not
                        // PackageTreeNodes still count in Nodes.Count: two Checked children beside
                        // one plain node give 2 of 3, so the result is Intermediate.
                        case PackageTreeNodeState.Empty: no_unchecked++; break;
                    }

            if (no_checked == Nodes.Count)
                SetState(PackageTreeNodeState.Checked, true, false);
            else if (no_unchecked == Nodes.Count)
                SetState(PackageTreeNodeState.Unchecked, true, false);
            else
                SetState(PackageTreeNodeState.Intermediate, true, false);
        }

        protected bool Loaded
        {
            get { return loaded; }
            set { loaded = value; }
        }

        private void UpdateImage( )
        {
            // The image list order must follow the integer values of PackageTreeNodeState.
            ImageIndex = (int)state;
            SelectedImageIndex = (int)state;
        }
    }
}
