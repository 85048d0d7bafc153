/*
 * Provides the shared base for attribute grids built on SourceGrid. A derived grid supplies
 * CanLoad and LoadSections, and Load wraps them: it commits pending edits, resets the selection,
 * sizes the columns, and then either restores saved expand state or expands every section.
 * CreateNodeStates and Load(nodeStates) form a pair, so a rebuild can keep the section tree as it
 * was. The grid also tracks whether an external dialog or a scroll is in progress, which CanClose
 * and the mouse-move handler consult. Dialog, navigation and row-count notifications reach
 * subscribers through its own events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SourceGrid.Selection;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Simulation.Scenario;
using PelvoLin.ProcessModeler.Database.ObjectData;
using System.Diagnostics;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors;
using DevAge.Drawing;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    /// <summary>
    /// Derived classes supply CanLoad and LoadSections; the base never builds rows itself.
    /// </summary>
    public abstract class AttributeGrid : SourceGrid.Grid
    {

        #region Attributes

        /// <summary>
        /// Document whose helpers drive GoToElement and ScenarioHelper; while it is null,
        /// GoToElement does nothing and ScenarioHelper returns null.
        /// </summary>
        private VisibleVisioDocument visibleVisioDocument;
        private UserView userView;
        /// <summary>
        /// Top-level rows added by LoadSections, in display order; Load clears the list before each
        /// rebuild and CreateNodeStates snapshots it by position.
        /// </summary>
        private List<SectionRow> sectionRows = new List<SectionRow>();
        private GridViewModel viewModel;
        /// <summary>
        /// Starts as true, so the first mouse move over a fresh grid already runs the close path
        /// and raises ExternalDialogClose once, with no cursor restore.
        /// </summary>
        private bool externalDialogOpen = true;
        private ExternalDialogOpenEventHandler externalDialogOpenEvent;
        private ExternalDialogCloseEventHandler externalDialogCloseEvent;
        private AfterGoToElementEventHandler afterGoToElementEvent;
        private AfterRowsCountChangedEventHandler afterRowsCountChangedEvent;
        /// <summary>
        /// Set by OnScroll while a scrollbar interaction is in progress; CanClose refuses to close
        /// while it is set.
        /// </summary>
        private bool isScrolling;

        #endregion

        #region Constructors

        /// <summary>
        /// Row-wise selection with copy-only clipboard; both scrollbars feed OnScroll so CanClose
        /// can see an active scroll.
        /// </summary>
        public AttributeGrid()
        {
            OptimizeMode = SourceGrid.CellOptimizeMode.ForColumns;
            SelectionMode = SourceGrid.GridSelectionMode.Row;
            ClipboardMode = SourceGrid.ClipboardMode.Copy;
            VScrollBar.Scroll += new ScrollEventHandler(OnScroll);
            HScrollBar.Scroll += new ScrollEventHandler(OnScroll);
        }

        #endregion

        #region Properties

        public VisibleVisioDocument VisibleVisioDocument
        {
            get { return visibleVisioDocument; }
            set { visibleVisioDocument = value; }
        }
		
        /// <summary>
        /// An explicitly assigned view always wins; otherwise the shared instance is returned only
        /// when a document is attached, and null when none is.
        /// </summary>
        public UserView UserView
        {
	        get 
	        {
                if (userView != null)
                {
                    return userView;
                }

                if (visibleVisioDocument != null)
                {
                    // take instance of last selected UserView (because UserView is static)
                    return UserView.Instance;
                }

                return null;
	        }
	        set { userView = value; }
        }

        public ScenarioHelper ScenarioHelper
        {
            get
            {
                if (visibleVisioDocument != null)
                {
                    return visibleVisioDocument.ScenarioHelper;
                }

                return null;
            }
        }

        /// <summary>
        /// Created lazily on first access and then reused for the grid's lifetime.
        /// </summary>
        public GridViewModel ViewModel
        {
            get 
	        { 
		        if (viewModel == null)
		        {
			        viewModel = new GridViewModel(this);
		        }
		
		        return viewModel;
	        }
        }

        /// <summary>
        /// Returns null when the active position is outside the grid or its cell is not an
        /// AttributeCell; otherwise it asks the owning row. DescriptionText below follows the same
        /// rule.
        /// </summary>
        public string DescriptionHeader
        {
            get
            {
                if (IsValidPosition(Selection.ActivePosition))
                {
                    SourceGrid.Cells.ICellVirtual cell = GetCell(Selection.ActivePosition);
                    if (cell is AttributeCell)
                    {
                        return ((AttributeCell)cell).AttributeRow.DescriptionHeader;
                    }
                }

                return null;
            }
        }

        public string DescriptionText
        {
            get
            {
                if (IsValidPosition(Selection.ActivePosition))
                {
                    SourceGrid.Cells.ICellVirtual cell = GetCell(Selection.ActivePosition);
                    if (cell is AttributeCell)
                    {
                        return ((AttributeCell)cell).AttributeRow.DescriptionText;
                    }
                }

                return null;
            }
        }

		/// <summary>
		/// Looks only at selected cells whose editor is currently editing. An open combo drop-down
		/// or a plain text box keeps the grid open, an AttributeEditor answers with its
		/// ReadOnlyTextBox flag, and any other editor has its edit committed without changing the
		/// answer. Each editing cell overwrites retVal, so the last one examined decides; with no
		/// editing cell the result is true.
		/// </summary>
		public bool CanClose
		{
			get 
			{
                // A scroll in progress blocks closing before any cell is inspected.
                if (isScrolling)
                {
                    return false;
                }
                
                bool retVal = true;
				
				if (Selection != null && Selection.GetSelectionRegion() != null)
                {

					foreach (SourceGrid.Position pos in Selection.GetSelectionRegion().GetCellsPositions())
					{
                        if (IsValidPosition(pos))
                        {
                            SourceGrid.Cells.ICellVirtual cell = GetCell(pos);
                            if (cell is AttributeCell && cell.Editor != null && cell.Editor.IsEditing)
                            {
                                if (cell.Editor is SourceGrid.Cells.Editors.ComboBox && ((System.Windows.Forms.ComboBox)((SourceGrid.Cells.Editors.ComboBox)cell.Editor).Control).DroppedDown)
                                {
                                    // DO NOT CLOSE
                                    retVal = false;
                                }
                                else if (cell.Editor is AttributeEditor)
                                {
                                    retVal = ((AttributeEditor)cell.Editor).ReadOnlyTextBox;
                                }
                                else if (cell.Editor is SourceGrid.Cells.Editors.TextBox)
                                {
                                    // DO NOT CLOSE
                                    retVal = false;
                                }
                                else
                                {
                                    // first commit changes, the calling method is not interested in the result (for closing or not)
                                    ((AttributeCell)cell).GetCellContext().EndEdit(false);
                                }
                            }
                        }
					}
				}

				return retVal;
			}
		}

        #endregion

        /// <summary>
        /// Guards the GetCell calls in this class against positions that lie outside the current
        /// rows and columns.
        /// </summary>
        public bool IsValidPosition(SourceGrid.Position position)
        {
            // Both bounds are checked, so the Position.Empty set in Load is rejected here.
            return position.Row >= 0 && position.Column >= 0 &&
                   position.Row < Rows.Count && position.Column < Columns.Count;
        }

        /// <summary>
        /// Ignores requests for positions outside the current row and column counts, for example
        /// after Load has shrunk the grid.
        /// </summary>
        public override void InvalidateCell(SourceGrid.Position p_Position)
        {
            if (IsValidPosition(p_Position))
            {
                base.InvalidateCell(p_Position);
            }
        }

        protected List<SectionRow> SectionRows
        {
            get { return sectionRows; }
        }

        /// <summary>
        /// Acts only when the grid has exactly AttributeRow.ColumnCount columns, as it does after a
        /// successful Load. Column 0 keeps the fixed section width and the remaining width is split
        /// evenly between columns 1 and 2. With integer division, a width of 401 and a section
        /// width of 20 give 190 each, so the columns end at 400 and the same widths are assigned
        /// again on each later layout.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (Columns.Count == AttributeRow.ColumnCount)
            {
                if (Columns.GetAbsoluteRight(Columns.Count - 1) != DisplayRectangle.Width)
                {
                    Columns[0].Width = AttributeRow.SectionRowWidth;
                    Columns[1].Width = (DisplayRectangle.Width - AttributeRow.SectionRowWidth) / 2;
                    Columns[2].Width = (DisplayRectangle.Width - AttributeRow.SectionRowWidth) / 2;
                }
            }
        }

        /// <summary>
        /// Any scroll event other than EndScroll marks scrolling as active; EndScroll clears the
        /// flag.
        /// </summary>
        private void OnScroll(object sender, ScrollEventArgs se)
        {
            isScrolling = !(se.Type == ScrollEventType.EndScroll);
        }

        /// <summary>
        /// A key that is already handled skips both the row and the base grid. Otherwise the row of
        /// the active AttributeCell sees the key first, and the base grid processes it afterwards
        /// in every case.
        /// </summary>
        public override void ProcessSpecialGridKey(KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (IsValidPosition(Selection.ActivePosition))
            {
                SourceGrid.Cells.ICellVirtual cell = GetCell(Selection.ActivePosition);

                if (cell is AttributeCell)
                {
                    ((AttributeCell)cell).AttributeRow.ProcessSpecialGridKey(e);
                }
            }
            
            base.ProcessSpecialGridKey(e);
        }

        /// <summary>
        /// Supplies the nested RowSelection, so every grid gets its styling and single-row
        /// selection.
        /// </summary>
        protected override SourceGrid.Selection.SelectionBase CreateSelectionObject()
        {
            return new RowSelection();
        }

        protected void Load()
        {
            Load(null);
        }

        /// <summary>
        /// The order of steps matters here. Pending edits in selected cells are committed first so
        /// no typed value is lost. Focus and selection are then cleared because the old cells are
        /// about to disappear. sectionRows is emptied even when CanLoad is false, so an empty load
        /// leaves no stale sections behind.
        /// </summary>
        protected void Load(List<RootNodeState> nodeStates)
        {
            if (Selection != null)
            {
                if (Selection.GetSelectionRegion() != null)
                {
                    // commit changes for selected cells
                    foreach (SourceGrid.Position pos in Selection.GetSelectionRegion().GetCellsPositions())
                    {
                        if (IsValidPosition(pos))
                        {
                            SourceGrid.Cells.ICellVirtual cell = GetCell(pos);
                            if (cell is AttributeCell && cell.Editor != null && cell.Editor.IsEditing)
                            {
                                // first commit changes, the calling method is not interested in the result (for closing or not)
                                ((AttributeCell)cell).GetCellContext().EndEdit(false);
                            }
                        }
                    }
                }
                
                Selection.Focus(SourceGrid.Position.Empty, true);
                Selection.ResetSelection(false);
            }

            sectionRows.Clear();

            if (CanLoad)
            {
                this.SuspendLayout();
                // Redim to zero rows keeps the column count; LoadSections then appends rows and
                // fills SectionRows.
                this.Redim(0, AttributeRow.ColumnCount);
                
                LoadSections();

                // Column 0 stays at the fixed section width, while columns 1 and 2 may autosize
                // and stretch to fill the available width.
                this.Columns[0].AutoSizeMode = SourceGrid.AutoSizeMode.None;
                this.Columns[0].Width = AttributeRow.SectionRowWidth;
                
                this.Columns[1].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize | SourceGrid.AutoSizeMode.EnableStretch | SourceGrid.AutoSizeMode.MinimumSize;
                this.Columns[2].AutoSizeMode = SourceGrid.AutoSizeMode.EnableAutoSize | SourceGrid.AutoSizeMode.EnableStretch | SourceGrid.AutoSizeMode.MinimumSize;

                this.MinimumWidth = 50;
                this.AutoStretchColumnsToFitWidth = true;
                
                this.AutoSizeCells();
                
                this.ResumeLayout();

                // Saved states are applied only when their count matches the new sections exactly,
                // and they are paired by position. For example, 3 saved states for 2 new sections
                // fall back to expanding every section.
                if (nodeStates != null && nodeStates.Count == sectionRows.Count)
                {
                    // if the expand and collapse state should be kept, then apply the old states (expand, collapse and user/system flag for each node)
                    int x = 0;
                    foreach (AttributeGrid.RootNodeState nodeState in nodeStates)
                    {
                        nodeState.ApplyState(sectionRows[x]);
                        x++;
                    }
                }
                else
                {
                    // initially, expand all sections
                    foreach (SectionRow sectionRow in sectionRows)
                    {
                        sectionRow.Expand();
                    }
                }
            }
            else
            {
                // view is empty
                this.Redim(0, 0);
            }
        }

        /// <summary>
        /// Refreshes the existing section rows in place without rebuilding the grid; any failure is
        /// logged at debug level and rethrown to the caller.
        /// </summary>
        public void Reload()
        {
            try
            {
                foreach (SectionRow sectionRow in sectionRows)
                {
                    sectionRow.Reload();
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.DebugLog(ex);
                throw ex;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            ActivateCloseMechanismOnMouseMove();
        }

        /// <summary>
        /// Runs on every mouse move but acts only while the dialog flag is set. It then raises the
        /// close event with no cursor restore and repaints the grid; because the flag is cleared,
        /// later moves do nothing.
        /// </summary>
        public void ActivateCloseMechanismOnMouseMove()
        {
            // external dialog opened
            if (externalDialogOpen)
            {
                // ... close it
                ExternalDialogClosed(false, false);

                Refresh();
            }
        }

        /// <summary>
        /// Public entry point that raises AfterRowsCountChanged for subscribers.
        /// </summary>
        public void RowsCountChanged()
        {
            OnAfterRowsCountChanged();
        }

        public void ExternalDialogOpened()
        {
            OnExternalDialogOpened();
        }

        /// <summary>
        /// Restores the cursor on both axes; the overload below lets the caller choose each axis.
        /// </summary>
        public void ExternalDialogClosed()
        {
            OnExternalDialogClosed(true, true);
        }

        public void ExternalDialogClosed(bool restoreCursorX, bool restoreCursorY)
        {
            OnExternalDialogClosed(restoreCursorX, restoreCursorY);
        }

        /// <summary>
        /// Does nothing without an attached document; otherwise it selects the element's shape and
        /// only then raises AfterGoToElement.
        /// </summary>
        public void GoToElement(BPMNElement bpmnElement, bool isRepositoryReference)
        {
            if (visibleVisioDocument != null)
            {
                visibleVisioDocument.VisioDocumentHelper.SelectShape(bpmnElement, true, isRepositoryReference);

                OnAfterGoToElement(bpmnElement);
            }
        }

        /// <summary>
        /// Passes the URI to the operating system as the file to start, so whatever handler is
        /// registered for it opens it. The dialog flag is set before the start. The close event,
        /// with cursor restore on both axes, always follows in the finally block, even after the
        /// error box. A failure to start shows a localized error taken from the resources of an
        /// EditTextForm created only for that purpose.
        /// </summary>
        public void OpenHyperlink(Hyperlink hyperlink)
        {
            Process process = new Process();
            process.StartInfo.FileName = hyperlink.URI;

            ExternalDialogOpened();
            try
            {
                process.Start(); // opens the hyperlink (trapped by a system software, e.g. any web browser)
            }
            catch
            {
                // "The given hyperlink cannot be opened."
                EditTextForm editTextForm = new EditTextForm(this.VisibleVisioDocument);

                MessageBox.Show(editTextForm.GetFormResourceString("error.hyperlink.invalid"),
                                editTextForm.GetFormResourceString("error.hyperlink.invalid.title"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ExternalDialogClosed();
            }
        }

        #region Events

        protected void OnExternalDialogOpened()
        {
            // Sets the flag that ActivateCloseMechanismOnMouseMove consults, before notifying
            // subscribers.
            externalDialogOpen = true;

            if (externalDialogOpenEvent != null)
            {
                externalDialogOpenEvent();
            }
        }

        protected void OnExternalDialogClosed(bool restoreCursorX, bool restoreCursorY)
        {
            // Clearing the flag first means a repeated mouse move will not raise the close event
            // again.
            externalDialogOpen = false;

            if (externalDialogCloseEvent != null)
            {
                externalDialogCloseEvent(restoreCursorX, restoreCursorY);
            }
        }

        protected void OnAfterGoToElement(BPMNElement bpmnElement)
        {
            if (afterGoToElementEvent != null)
            {
                afterGoToElementEvent(bpmnElement);
            }
        }

        protected void OnAfterRowsCountChanged()
        {
            if (afterRowsCountChangedEvent != null)
            {
                afterRowsCountChangedEvent();
            }
        }

        /// <summary>
        /// Custom accessors store handlers in private delegate fields, so the On methods above can
        /// test them for null before invoking; the other three events work the same way.
        /// </summary>
        public event ExternalDialogOpenEventHandler ExternalDialogOpen
        {
            add
            {
                externalDialogOpenEvent += value;
            }

            remove
            {
                externalDialogOpenEvent -= value;
            }
        }

        public event ExternalDialogCloseEventHandler ExternalDialogClose
        {
            add
            {
                externalDialogCloseEvent += value;
            }

            remove
            {
                externalDialogCloseEvent -= value;
            }
        }

        public event AfterGoToElementEventHandler AfterGoToElement
        {
            add
            {
                afterGoToElementEvent += value;
            }

            remove
            {
                afterGoToElementEvent -= value;
            }
        }

        public event AfterRowsCountChangedEventHandler AfterRowsCountChanged
        {
            add
            {
                afterRowsCountChangedEvent += value;
            }

            remove
            {
                afterRowsCountChangedEvent -= value;
            }
        }

        #endregion

        /// <summary>
        /// Takes a positional snapshot, one RootNodeState per section. Passing it back into Load
        /// lets a rebuild keep each section's user-view flag and expansion, provided the section
        /// count is unchanged.
        /// </summary>
        public List<RootNodeState> CreateNodeStates()
        {
            List<RootNodeState> nodeStates = new List<RootNodeState>();
            foreach (SectionRow sectionRow in sectionRows)
            {
                nodeStates.Add(new RootNodeState(sectionRow));
            }
            return nodeStates;
        }

        /// <summary>
        /// When this is false, Load empties the grid to zero rows and columns instead of calling
        /// LoadSections.
        /// </summary>
        protected abstract bool CanLoad
        {
            get;
        }

        /// <summary>
        /// Must append rows to the grid and add each top-level SectionRow to SectionRows. Load
        /// calls it between SuspendLayout and ResumeLayout, after resizing the grid to zero rows.
        /// </summary>
        protected abstract void LoadSections();

        #region Nested classes

        public class RowSelection : SourceGrid.Selection.RowSelection
        {
            public RowSelection()
            {
            } // RowSelection

            /// <summary>
            /// Uses semi-transparent gray, alpha 32 for the selection and 64 for the focused row.
            /// The selection is dropped when focus leaves the grid, and only one row can be
            /// selected at a time.
            /// </summary>
            public override void BindToGrid(SourceGrid.GridVirtual p_grid)
            {
                base.BindToGrid(p_grid);

                BackColor = System.Drawing.Color.FromArgb(32, System.Drawing.Color.Gray.R,
                    System.Drawing.Color.Gray.G, System.Drawing.Color.Gray.B);
                Border = new RectangleBorder();
                FocusBackColor = System.Drawing.Color.FromArgb(64, System.Drawing.Color.Gray.R,
                    System.Drawing.Color.Gray.G, System.Drawing.Color.Gray.B);
                FocusStyle = SourceGrid.FocusStyle.RemoveSelectionOnLeave;

                this.EnableMultiSelection = false;
            } // BindToGrid

            protected override void OnSelectionChanged(SourceGrid.RangeRegionChangedEventArgs e)
            {
                // Only a BPMNObjectAttributeGrid with a valid active position passes focus on to
                // the active AttributeCell's row; other grids go straight to the base handler.
                if (Grid is BPMNObjectAttributeGrid && ((BPMNObjectAttributeGrid)Grid).IsValidPosition(Grid.Selection.ActivePosition))
                {
                    SourceGrid.Cells.ICellVirtual cell = Grid.GetCell(Grid.Selection.ActivePosition);

                    if (cell is AttributeCell)
                    {
                        ((AttributeCell)cell).AttributeRow.UpdateFocus();
                    }
                }

                base.OnSelectionChanged(e);
            }
        } // RowSelection

        /// <summary>
        /// Captures, recursively, only the shape of a row's child tree, not whether each row was
        /// expanded.
        /// </summary>
        public class NodeState
        {
            private List<NodeState> childNodeStates = new List<NodeState>();
            
            protected NodeState(AttributeRow attributeRow)
            {
                foreach (AttributeRow childRow in attributeRow.ChildRowsCollection)
                {
                    childNodeStates.Add(new NodeState(childRow));
                }
            }

            /// <summary>
            /// A row that had children when captured is expanded, and its children are then matched
            /// by position. Rows beyond the captured count are left as they are, and captured
            /// states beyond the current children are ignored. A row captured with no children is
            /// never touched.
            /// </summary>
            protected void Apply(AttributeRow attributeRow)
            {
                if (childNodeStates.Count > 0)
                {
                    // child grids should expand to get applied the child node states
                    attributeRow.Expand();

                    int x = 0;
                    foreach (AttributeRow childRow in attributeRow.ChildRowsCollection)
                    {
                        if (x < childNodeStates.Count)
                        {
                            childNodeStates[x].Apply(childRow);
                        }
                        x++;
                    }
                }
            }
        } // NodeState

        /// <summary>
        /// Adds the section's IsUserView flag, which is restored before the child tree is expanded
        /// again.
        /// </summary>
        public class RootNodeState : NodeState
        {
            private bool userView;

            public RootNodeState(SectionRow sectionRow)
                : base(sectionRow)
            {
                userView = sectionRow.AttributeSection.IsUserView;
            }

            public void ApplyState(SectionRow sectionRow)
            {
                sectionRow.AttributeSection.IsUserView = userView;

                base.Apply(sectionRow);
            }
        } // RootNodeState

        #endregion
    }
}
