/*
 * Holds the saved view state of an attribute grid: the collapse state of each root node, the grid
 * scroll position and the form size. Reset puts all three back to the values a new instance starts
 * with: a null node list, Point.Empty and Size.Empty.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public class AttributeGridState
    {
        // Store collapse states of root nodes
        private List<AttributeGrid.RootNodeState> nodeStates;
        // Store grid scroll position
        private Point scrollPosition = Point.Empty;
        // Store form size
        private Size formSize = Size.Empty;

        public AttributeGridState()
        {
        }

        public void Reset()
        {
            // Reset sets the list to null, not to an empty list, so a reader of NodeStates must
            // check for null before iterating.
            this.nodeStates = null;
            this.scrollPosition = Point.Empty;
            this.formSize = Size.Empty;
        }

        public List<AttributeGrid.RootNodeState> NodeStates
        {
            set { this.nodeStates = value; }
            get { return this.nodeStates; }
        }

        public Point ScrollPosition
        {
            set { this.scrollPosition = value; }
            get { return this.scrollPosition; }
        }

        public Size FormSize
        {
            set { this.formSize = value; }
            get { return this.formSize; }
        }
    }
}
