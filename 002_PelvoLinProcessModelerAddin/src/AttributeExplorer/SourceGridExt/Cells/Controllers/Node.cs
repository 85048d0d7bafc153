namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers
{
    using System;
    using System.Windows.Forms;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Views;
    using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
    using INode = PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models.INode;
    using SourceGrid;

    /// <summary>
    /// Node controller handle cell Event for node view
    /// </summary>
    public class Node : Button
    {
        #region Events

        /// <summary>
        /// Event for expanded node cell
        /// </summary>
        public event EventHandler Expanded;

        /// <summary>
        /// Event for collapsed node cell
        /// </summary>
        public event EventHandler Collapsed;

        /// <summary>
        /// Event for lazy edit
        /// </summary>
        public event EventHandler LazyEdit;

        #endregion

        #region Fields

        /// <summary>
        /// Lazy edit support (https://msdn.microsoft.com/en-us/library/hh920409.aspx)
        /// </summary>
        private Timer lazyEditTimer = new Timer();

        /// <summary>
        /// Lazy edit enabled when mousedown
        /// </summary>
        private bool lazyEditEnabled;

        #endregion

        #region Ctor

        /// <summary>
        /// Init lazy edit timer
        /// </summary>
        public Node()
        {
            // The pause before lazy edit equals the system double-click time, so a second click
            // inside that window counts as a double-click and stops the timer before it fires.
            this.lazyEditTimer.Interval = SystemInformation.DoubleClickTime;
            this.lazyEditTimer.Tick += new System.EventHandler(this.LazyEditStart);
        }

        #endregion

        #region SourceGrid.Cells.Controllers.Button [override]

        /// <summary>
        /// Handle click on node and find node visual hit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnClick(CellContext sender, EventArgs e)
        {
            base.OnClick(sender, e);

            // Only a node view can hit-test its expand glyph; on other views a click never
            // toggles.
            if (sender.Cell.View is Views.Node)
            {
                MouseEventArgs mea = e as MouseEventArgs;

                if (mea != null)
                {
                    // A single click toggles only when it lands on the node glyph. A click
                    // elsewhere in the cell leaves the node as it is.
                    if (((Views.Node)sender.Cell.View).NodeHitTest(sender, mea))
                    {
                        this.OnNodeClick(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Handle double click on node
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnDoubleClick(CellContext sender, EventArgs e)
        {
            if (sender.Cell.View is Views.Node)
            {
                // The double-click toggles only if the mouse went down inside this cell's range,
                // so a double-click that started in another cell does nothing here.
                if (sender.CellRange.Contains(sender.Grid.MouseDownPosition))
                {
                    this.OnNodeClick(sender, e);
                }
            }

            base.OnDoubleClick(sender, e);
        }

        /// <summary>
        /// Starts lazy edit timer when left button down for caption cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnCellClick(CellContext sender, EventArgs e)
        {
            MouseEventArgs mea = e as MouseEventArgs;
            // The timer starts only on a left click on a cell that was already active at
            // mouse-down. The first click on a cell only selects it; a later click starts the
            // edit.
            if (this.lazyEditEnabled && mea != null && mea.Button == MouseButtons.Left)
            {
                this.lazyEditTimer.Start();
            }

            base.OnCellClick(sender, e);
        }

        /// <summary>
        /// Stop lazy edit timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnCellDoubleClick(CellContext sender, EventArgs e)
        {
            // A double-click cancels the lazy edit started by its first click, so a double-click
            // toggles the node and never also opens the editor.
            this.lazyEditTimer.Stop();

            base.OnCellDoubleClick(sender, e);
        }

        /// <summary>
        /// Enable/disable cell for lazy edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnMouseDown(CellContext sender, MouseEventArgs e)
        {
            // This check runs before base.OnMouseDown, so it sees the selection as it was before
            // this press. That is how a click on an already selected cell can be told apart from
            // the click that selects it.
            if (sender.Grid.Selection.ActivePosition == sender.Position)
            {
                this.lazyEditEnabled = true;
            }

            base.OnMouseDown(sender, e);
        }

        /// <summary>
        /// Disable cell for lazy edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnFocusLeft(CellContext sender, EventArgs e)
        {
            // Once focus leaves, the flag is cleared, so a later single click on this cell first
            // has to select it again before lazy edit can start.
            this.lazyEditEnabled = false;
            base.OnFocusLeft(sender, e);
        }

        #endregion

        #region Core Methods

        /// <summary>
        /// Handle click on node cell to toggle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNodeClick(CellContext sender, EventArgs e)
        {
            // GetNodeModel throws when the cell has no INode model, so the null check below never
            // fails. Any state other than Expanded or Collapsed is left as it is.
            INode node = GetNodeModel(sender);
            if (node != null)
            {
                if (node.NodeState == NodeState.Expanded)
                {
                    this.Collapse(sender, e);
                }
                else if (node.NodeState == NodeState.Collapsed)
                {
                    this.Expand(sender, e);
                }
            }
        }

        /// <summary>
        /// Expand node with event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Expand(CellContext sender, EventArgs e)
        {
            // The state is set before the Expanded event is raised, so handlers that add rows can
            // already read the new state. The cell is then redrawn to update the glyph.
            GetNodeModel(sender).NodeState = NodeState.Expanded;
            this.OnExpandNode(sender, e);
            sender.Grid.InvalidateCell(sender.Position);
        }

        /// <summary>
        /// Collapse node with event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Collapse(CellContext sender, EventArgs e)
        {
            // Same order as in Expand: state first, then the event, then the redraw.
            GetNodeModel(sender).NodeState = NodeState.Collapsed;
            this.OnCollapsedNode(sender, e);
            sender.Grid.InvalidateCell(sender.Position);
        }

        /// <summary>
        /// Found node model
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private static INode GetNodeModel(CellContext sender)
        {
            // Failing early with a SourceGridException makes a cell set up without a node model
            // show up at the first toggle.
            INode node = (INode)sender.Cell.Model.FindModel(typeof(INode));

            if (node == null)
            {
                throw new SourceGridException("Models.INode not found");
            }

            return node;
        }

        #endregion

        #region Lazy Edit

        /// <summary>
        /// Stop lazy edit timer and calling lazy edit event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LazyEditStart(object sender, EventArgs e)
        {
            // The timer is stopped first so the event fires once per click rather than repeating
            // at every interval.
            this.lazyEditTimer.Stop();
            this.OnLazyEdit(sender, e);
        }

        #endregion

        #region Expaned event handlers

        /// <summary>
        /// Calling event handler when node is expanded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExpandNode(CellContext sender, EventArgs e)
        {
            if (this.Expanded != null)
            {
                this.Expanded(sender, e);
            }
        }

        /// <summary>
        /// Calling event handler when node is collapsed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCollapsedNode(CellContext sender, EventArgs e)
        {
            if (this.Collapsed != null)
            {
                this.Collapsed(sender, e);
            }
        }

        /// <summary>
        /// Calling event handle when lazy edit timer expired
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLazyEdit(object sender, EventArgs e)
        {
            if (this.LazyEdit != null)
            {
                this.LazyEdit(sender, e);
            }
        }
        #endregion
    }
}
