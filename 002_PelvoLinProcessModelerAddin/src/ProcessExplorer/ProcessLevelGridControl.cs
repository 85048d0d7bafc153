/*
 * Shows the process pages that share one logical id as an editable grid of image cells and writes
 * their positions back when asked. CreateTable fills the table from a page matrix and clears the
 * change flag. Context-menu commands add rows or columns or fit the grid, and a drag-drop swaps
 * two cells. Each of these edits sets the change flag. FitGridAndSave trims empty rows and
 * columns, renumbers the cells, and saves positions only when the flag is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
    public class ProcessLevelGridControl : ImageDataGridControl
    {
        private System.ComponentModel.IContainer components = null;
        private string logicalId;
        /// <summary>
        /// Set by every grid edit (add row or column, drop, removal during fitting) and cleared by
        /// CreateTable and SavePositions; it decides whether SavePositions writes anything.
        /// </summary>
        private bool changed;

        public ProcessLevelGridControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the table so that cell (i, j) holds the page the matrix places at column i, row
        /// j; a matrix with no columns or no rows deletes the table instead.
        /// </summary>
        public void CreateTable(string logicalId, PMDrawing pmDrawing)
        {
            Cursor.Current = Cursors.WaitCursor;

            this.logicalId = logicalId;
            ProcessLevelPageMatrix pageMatrix = new ProcessLevelPageMatrix(pmDrawing.GetPMPagesByLogicalId(logicalId));

            if (pageMatrix.Columns > 0 && pageMatrix.Rows > 0)
            {
                InitTable(pageMatrix.Columns, pageMatrix.Rows);
                // Create ProcessLevel Matrix
                for (int i = 0; i < pageMatrix.Columns; i++)
                {
                    for (int j = 0; j < pageMatrix.Rows; j++)
                    {
                        SetPage(i, j, pageMatrix.GetPage(i, j));
                    }
                }
            }
            else
            {
                DeleteTable();
            }

            // A freshly loaded grid counts as unedited, so a later save does nothing until the
            // user changes something.
            changed = false;
            Cursor.Current = Cursors.Default;
        }

        public string LogicalId
        {
            get { return logicalId; }
        }

        /// <summary>
        /// Only public path that persists edits; the context-menu Fit command runs FitGrid without
        /// saving.
        /// </summary>
        public void FitGridAndSave()
        {
            if (ImagesDataTable == null)
            {
                return;
            }

            FitGrid();
            SavePositions();
        }

        /// <summary>
        /// Asks every cell in every row to save its positions, then clears the flag so an unchanged
        /// grid is not saved twice.
        /// </summary>
        private void SavePositions()
        {
            if (changed)
            {
                foreach (DataRow row in ImagesDataTable.Rows)
                {
                    foreach (ImageCell imageCell in row.ItemArray)
                    {
                        imageCell.SavePositions();
                    }
                }
                changed = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProcessLevelGridControl
            // 
            this.Name = "ProcessLevelGridControl";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Decides whether the Fit menu item is offered; true as soon as any row or column has no
        /// cell with data.
        /// </summary>
        private bool CanFitGrid()
        {
            if (ImagesDataTable == null)
            {
                return false;
            }

            for (int row = ImagesDataTable.Rows.Count - 1; row >= 0; row--)
            {
                if (IsEmptyRow(row))
                {
                    return true;
                }
            }
            for (int column = ImagesDataTable.Columns.Count - 1; column >= 0; column--)
            {
                if (IsEmptyColumn(column))
                {
                    return true;
                }
            }
            return false;
        }

        private void FitGrid()
        {
            if (ImagesDataTable == null)
            {
                return;
            }

            // Removal runs from the last index down so that removing a row does not shift the rows
            // still to be checked.
            for (int row = ImagesDataTable.Rows.Count - 1; row >= 0; row--)
            {
                if (IsEmptyRow(row))
                {
                    ImagesDataTable.Rows.RemoveAt(row);
                    changed = true;
                }
            }
            // Emptiness is judged after empty rows are gone; if every row was removed, every
            // column counts as empty and is removed too.
            for (int column = ImagesDataTable.Columns.Count - 1; column >= 0; column--)
            {
                if (IsEmptyColumn(column))
                {
                    ImagesDataTable.Columns.RemoveAt(column);
                    changed = true;
                }
            }

            // Rename columns so that it's possible to access columns by index later
            for (int column = 0; column < ImagesDataTable.Columns.Count; column++) {
                ImagesDataTable.Columns[column].ColumnName = IMAGE_COLUMN_MAPPING_NAME + column;
            }

            // Each cell is told its new coordinates; in a 2x2 grid whose only page sits at row 0,
            // column 1, that cell becomes (0, 0).
            for (int row = 0; row < ImagesDataTable.Rows.Count; row++)
            {
                for (int column = 0; column < ImagesDataTable.Rows[row].ItemArray.Length; column++)
                {
                    ((ImageCell)ImagesDataTable.Rows[row][column]).Update(column, row);
                }
            }

            // Commits the removals before the grid style is rebuilt for the new shape.
            ImagesDataTable.AcceptChanges();
            InitGridStyle();
        }

        private void AddColumn()
        {
            if (ImagesDataTable == null)
            {
                return;
            }

            // Adds the column through the base-class overload, marks the grid as edited and
            // refreshes the grid style.
            AddColumn(true);
            changed = true;

            ImagesDataTable.AcceptChanges();
            InitGridStyle();
        }

        /// <summary>
        /// A column is empty when no row holds a cell with data; with no rows at all it counts as
        /// empty.
        /// </summary>
        private bool IsEmptyColumn(int column)
        {
            foreach (DataRow row in ImagesDataTable.Rows)
            {
                if (((ImageCell)row[column]).HasData)
                {
                    return false;
                }
            }
            return true;
        }

        private void AddRow()
        {
            if (ImagesDataTable == null)
            {
                return;
            }

            // Adds the row through the base-class overload, marks the grid as edited and refreshes
            // the grid style.
            AddRow(true);
            changed = true;

            ImagesDataTable.AcceptChanges();
            InitGridStyle();
        }

        /// <summary>
        /// A row is empty when none of its cells has data.
        /// </summary>
        private bool IsEmptyRow(int row)
        {
            foreach (ImageCell imageCell in ImagesDataTable.Rows[row].ItemArray)
            {
                if (imageCell.HasData)
                {
                    return false;
                }
            }
            return true;
        }

        protected override void ExecuteDrop(ImageCell sourceImageCell, ImageCell targetImageCell)
        {
            // A drop with no source cell is ignored and leaves the change flag as it was.
            if (sourceImageCell != null)
            {
                sourceImageCell.Swap(targetImageCell);
                changed = true;
            }
        }

        #region DataGrid methods

        /// <summary>
        /// Add Column and Add Row are always offered; Fit is added only when CanFitGrid finds an
        /// empty row or column.
        /// </summary>
        protected override void AddContextMenuItems(ContextMenu contextMenu)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Click += new EventHandler(this.dataGrid_AddColumn_Click);
            menuItem.Text = GetResourceString("contextmenu.addcolumn");
            contextMenu.MenuItems.Add(menuItem);

            menuItem = new MenuItem();
            menuItem.Click += new EventHandler(this.dataGrid_AddRow_Click);
            menuItem.Text = GetResourceString("contextmenu.addrow");
            contextMenu.MenuItems.Add(menuItem);

            if (CanFitGrid())
            {
                menuItem = new MenuItem();
                menuItem.Click += new EventHandler(this.dataGrid_FitGrid_Click);
                menuItem.Text = GetResourceString("contextmenu.fitgrid");
                contextMenu.MenuItems.Add(menuItem);
            }
        }

        private void dataGrid_AddColumn_Click(object sender, EventArgs e)
        {
            AddColumn();
        }

        private void dataGrid_AddRow_Click(object sender, EventArgs e)
        {
            AddRow();
        }

        private void dataGrid_FitGrid_Click(object sender, EventArgs e)
        {
            FitGrid();
        }

        #endregion
    }
}
