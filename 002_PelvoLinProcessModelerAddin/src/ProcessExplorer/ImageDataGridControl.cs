/*
 * Shows pages as a grid of image cells. The cells are held in a DataTable that is bound to a
 * WinForms DataGrid. Init creates the page image registry. Derived classes then call InitTable to
 * build the grid of ImageCell objects, and SetPage to attach a page image to a cell. Lookups scan
 * the table row by row, column by column. A single mouse press selects the cell under the pointer.
 * A left press on a cell with data starts a drag, and a right press opens a context menu. Dragging
 * over the grid highlights the target cell, and a drop passes the source and target cells to the
 * virtual ExecuteDrop. Resizing the grid recomputes cell sizes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
public class ImageDataGridControl : UserControl
{
    //
    // Constants
    private const int MINIMUM_CELL_SIZE = 40 ;
    /// <summary>
    /// This must equal the DataTable name, because InitGridStyle gives the same name to its table
    /// style as the MappingName, and the grid matches the two by name.
    /// </summary>
    private const String IMAGE_TABLE_MAPPING_NAME = "ImageTable" ;
    /// <summary>
    /// Column n is named with this prefix followed by n, for example "ImageColumn0", and its column
    /// style uses the same name.
    /// </summary>
    protected const String IMAGE_COLUMN_MAPPING_NAME = "ImageColumn" ;

    //
    // Fields
    private ProcessExplorerForm	processExplorerForm = null ;
	private DataTable		imagesDataTable = null ;
	/// <summary>
	/// Supplies the PageImage for a PMPage. It is created in Init, so Init must run before
	/// ReloadPage, DeletePage, SetPage or Dispose.
	/// </summary>
	private PageImageRegistry	pageImageRegistry = null ;
	
	private DataGrid		dataGrid = null ;
	private ToolTip		toolTip = null ;

	////////////////////////////////////////////////////////////////////////////////
	// Component designed fields
	private System.ComponentModel.IContainer components;
	

	////////////////////////////////////////////////////////////////////////////////
	// Constructors and Destructors ...
	public ImageDataGridControl()
	{
		InitializeComponent();
	}

	public void Init(VisioDocument visioDocument, ProcessExplorerForm processExplorerForm)
	{
		this.processExplorerForm = processExplorerForm ;
		pageImageRegistry = new PageImageRegistry(visioDocument) ;
	}


	protected String GetResourceString(String key)
	{
		return processExplorerForm.GetFormResourceString(key) ;
	}


    //
    // Property definitions
   
	public DataTable ImagesDataTable
	{
		get { return imagesDataTable ; }
	}

	//////////////////////////////////////////////////////////////////////////////
	//
	//		PUBLIC
	//

	public void ReloadPage(PMPage pmPage)
	{
		// 1) Get PageImage for pmPage ;
		// 2) pageImage.Reset() ;
		// 3) Get ImageCell for pageImage and InvalidateData() for grid ;

		PageImage pageImage = pageImageRegistry.GetPageImage(pmPage) ;
		// Pages with no registered image are ignored. Otherwise the image is reset first, so the
		// cell that shows it repaints from fresh data.
		if (pageImage != null)
		{
			pageImage.Reset() ;
			ImageCell imageCell = GetImageCell(pageImage) ;
			if (imageCell != null)
			{
				imageCell.Invalidate();
			}
		}
	}

	public void DeletePage(PMPage pmPage)
	{
		// Fill the grid with background ;
		PageImage pageImage = pageImageRegistry.GetPageImage(pmPage) ;
		if (pageImage != null)
		{
			ImageCell imageCell = GetImageCell(pageImage) ;
			if (imageCell != null)
			{
				// Clearing the cell's data before the registry deletes the page image means no
				// cell still refers to the removed image.
				imageCell.Data = null ;
			}
		}

		pageImageRegistry.DeletePageImage(pmPage) ;
	}


	/////////////////////////////////////////////////////////////////////////////////
	// Dispose...

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}

			pageImageRegistry.Dispose() ;
		}
		base.Dispose( disposing );
	}


	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageDataGridControl));
			this.dataGrid = new DataGrid();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.AccessibleDescription = null;
			this.dataGrid.AccessibleName = null;
			this.dataGrid.AllowDrop = true;
			this.dataGrid.AllowNavigation = false;
			this.dataGrid.AllowSorting = false;
			resources.ApplyResources(this.dataGrid, "dataGrid");
			this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGrid.BackgroundImage = null;
			this.dataGrid.CaptionFont = null;
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.ColumnHeadersVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.Font = null;
			this.dataGrid.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.ParentRowsVisible = false;
			this.dataGrid.PreferredColumnWidth = 20;
			this.dataGrid.PreferredRowHeight = 20;
			this.dataGrid.RowHeadersVisible = false;
			this.dataGrid.RowHeaderWidth = 20;
			toolTip.SetToolTip(this.dataGrid, resources.GetString("dataGrid.ToolTip"));
			this.dataGrid.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGrid_DragEnter);
			this.dataGrid.SizeChanged += new System.EventHandler(this.dataGrid_SizeChanged);
			this.dataGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.dataGrid_DragOver);
			this.dataGrid.DoubleClick += new System.EventHandler(this.dataGrid_Goto_Click);
			this.dataGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGrid_DragDrop);
			this.dataGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseMove);
			this.dataGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGrid_MouseDown);
			// 
			// ImageDataGridControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.dataGrid);
			this.Font = null;
			this.Name = "ImageDataGridControl";
			toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);

	}
	#endregion


	//////////////////////////////////////////////////////////////////////////////////
	//
	//		PROTECTED
	//

	protected void InitTable(int columns, int rows)
	{
		// 1) Connect dataGrid with imagesDataTable ;
		// 2) init imagesDataTable ;
		// 3) init columns and rows count ;


		// 1)
		imagesDataTable = new DataTable(IMAGE_TABLE_MAPPING_NAME) ;
		// AllowNew is false, so the grid shows no blank "new row" and the user cannot add rows;
		// cells exist only through AddRow.
		DataView dataView = new DataView(imagesDataTable) ;
		dataView.AllowNew = false ;
		dataGrid.DataSource = dataView;
		dataGrid.DataMember = "" ;

		// 2)
		InitDataTable(columns, rows) ;

		// 3)
		InitGridStyle() ;
	}

	protected void DeleteTable()
	{
		if (imagesDataTable != null)
		{
			imagesDataTable.Clear() ;
			imagesDataTable = null;
			dataGrid.Invalidate() ;
		}
		
	}

	protected void SetPage(int column, int row, PMPage pmPage)
	{
		if (pmPage == null)
		{
			return ;
		}

		ImageCell imageCell = GetImageCell(column, row);
		if (imageCell != null)
		{
			imageCell.Data = pageImageRegistry.GetPageImage(pmPage);
		}
	}


	/// <summary>
	/// Columns are added without cells while the table has no rows. Each row is then added with a
	/// new ImageCell per column, so every cell holds an ImageCell. The lookups below cast every
	/// item to ImageCell and rely on this.
	/// </summary>
	private void InitDataTable(int columns, int rows)
	{
		if (imagesDataTable == null)
		{
			return ;
		}

		// Make new Table ;
		// Forming imagesDataTable.Columns :
		for (int column = 0; column < columns; column++)
		{
			AddColumn(false);
		}
	
		// Forming imagesDataTable.Rows :
		for (int row = 0; row < rows; row++)
		{
			AddRow(true);
		}

		// Marks the freshly built rows as unchanged, so the table starts with no pending row
		// changes.
		imagesDataTable.AcceptChanges() ;
	}

	protected void InitGridStyle()
	{
		// An empty table returns early, which also prevents the division by the column or row
		// count below.
		if (imagesDataTable == null || imagesDataTable.Columns.Count == 0 || imagesDataTable.Rows.Count == 0)
		{
			return ;
		}

		dataGrid.BeginInit() ;

		int cellWight, cellHight ;

		// Calculation PreferredColumnWidth and PreferredRowHeight

		Size clientSize = dataGrid.ClientSize ;
		// Four pixels are kept back from the client area and the rest is split evenly. For
		// example, a width of 404 with 4 columns gives (404 - 4) / 4 = 100. A width of 100 with 4
		// columns gives 24, which the minimum below raises to 40.
		cellWight = (clientSize.Width - 4) / imagesDataTable.Columns.Count ;
		cellHight = (dataGrid.ClientSize.Height - 4) / imagesDataTable.Rows.Count ;

		// There is restriction to minimal size for cells :

		if (cellWight < MINIMUM_CELL_SIZE)
		{
			cellWight = MINIMUM_CELL_SIZE ;
		}

		if (cellHight < MINIMUM_CELL_SIZE)
		{
			cellHight = MINIMUM_CELL_SIZE ;
		}

		// Make DataGridTableStyle ;
		DataGridTableStyle tableStyle = new DataGridTableStyle();
		tableStyle.MappingName = IMAGE_TABLE_MAPPING_NAME ;
		tableStyle.RowHeadersVisible = false ;
		tableStyle.PreferredColumnWidth = cellWight ;
		tableStyle.PreferredRowHeight = cellHight;
		tableStyle.GridLineStyle = GetDataGridLineStyle();
		// Columns properties ...
		for (int column = 0; column < imagesDataTable.Columns.Count; column++)
		{
			ImageColumnStyle imageColumnStyle = new ImageColumnStyle();
			// Matches the name AddColumn gave the column, so each style binds to its DataColumn.
			imageColumnStyle.MappingName = IMAGE_COLUMN_MAPPING_NAME + column ;
			imageColumnStyle.Width = cellWight ;
			tableStyle.GridColumnStyles.Add(imageColumnStyle); 
		}

		// Clearing first keeps a single table style, even though InitGridStyle runs again on every
		// resize.
		dataGrid.TableStyles.Clear();
		dataGrid.TableStyles.Add(tableStyle) ;

		dataGrid.EndInit() ;
	}


	protected void AddColumn(bool createCells)
	{
		// The new column's index is the current count. With 3 existing columns the new one is
		// index 3, named "ImageColumn3", and its cells are made with column 3.
		int column = ImagesDataTable.Columns.Count ;
		
		// Для каждого столбаца для работы с данными в нём должен 
		// быть сформирован тип данных, работать с которым сможет DataTable.

		// Форммируем тип данных :
		// 1) Пока будем использовать тип данных ImageCell ;
		// 2) DataTable может работать с этим типом ;
		// 3) ImageColumnStyle будет рисовать ImageCell в пределах одной ячейки ;

		// Формируем имя столбца : IMAGE_COLUMN_MAPPING_NAME + номер столбца

		imagesDataTable.Columns.Add(
			new DataColumn(IMAGE_COLUMN_MAPPING_NAME + column, typeof(ImageCell)));

		// Формирование ячеек для каждой строки :
		if (createCells)
		{
			// Fills the new column in each existing row. With createCells false, existing rows get
			// no ImageCell in this column.
			for (int i = 0; i < imagesDataTable.Rows.Count; i++)
			{
				imagesDataTable.Rows[i][column] = ImageCell.Make(column, i, dataGrid, this);
			}
		}
	}

	protected void AddRow(bool createCells)
	{
		// The new row's index is the current row count, and each cell is told its own column and
		// row through ImageCell.Make.
		int row = ImagesDataTable.Rows.Count ;

		// В строку помещаются ImageCell исходя из условий ;

		DataRow dataRow = imagesDataTable.NewRow() ;
		
		// createCells - создавать либо не создавать объекты для ячеек ;
		if (createCells)
		{
			for (int i = 0;  i < imagesDataTable.Columns.Count; i++)
			{
				dataRow[i] = ImageCell.Make(i, row, dataGrid, this);
			}
		}

		imagesDataTable.Rows.Add(dataRow) ;
	}


    //
    // Cell lookup
	protected ImageCell GetImageCell(int column, int row)
	{
		// Out-of-range coordinates or a missing table give null, so SetPage silently ignores bad
		// positions.
		if (imagesDataTable == null ||
			column < 0 || column >= imagesDataTable.Columns.Count ||
			row < 0 || row >= imagesDataTable.Rows.Count)
		{
			return null ;
		}

		// ItemArray is indexed by column position. Because ImageCell is a class, the object
		// returned is the one stored in the row.
		return (ImageCell)imagesDataTable.Rows[row].ItemArray[column] ;
	}

	/// <summary>
	/// clientPoint must be in grid client coordinates. The first cell whose HitTest accepts the
	/// point is returned.
	/// </summary>
	protected virtual ImageCell GetImageCellAt(Point clientPoint)
	{
		if (imagesDataTable == null)
		{
			return null ;
		}

		foreach (DataRow dataRow in imagesDataTable.Rows)
		{
			foreach (ImageCell imageCell in dataRow.ItemArray)
			{
				if (imageCell.HitTest(clientPoint))
				{
					return imageCell ;
				}
			}
		}

		return null ;
	}

	protected ImageCell GetImageCell(PageImage pageImage)
	{
		if (imagesDataTable == null || pageImage == null)
		{
			return null ;
		}

		foreach (DataRow dataRow in imagesDataTable.Rows)
		{
			foreach (ImageCell imageCell in dataRow.ItemArray)
			{
				if (imageCell.Data == pageImage)
				{
					return imageCell ;
				}
			}
		}

		return null ;
	}

	protected ImageCell GetSelectedImageCell()
	{
		if (imagesDataTable == null)
		{
			return null ;
		}

		foreach (DataRow dataRow in imagesDataTable.Rows)
		{
			foreach (ImageCell imageCell in dataRow.ItemArray)
			{
				if (imageCell.Selected)
				{
					return imageCell ;
				}
			}
		}

		return null ;
	}



	/// <summary>
	/// Drag event coordinates are in screen space, so they are converted to the grid's client space
	/// before hit testing.
	/// </summary>
	protected Point GetClientPoint(int x, int y)
	{
		return dataGrid.PointToClient(new Point(x, y));
	}

	/// <summary>
	/// x and y are taken as grid client coordinates, as mouse events supply them. A hit cell also
	/// becomes the grid's current cell.
	/// </summary>
	protected ImageCell SelectImageCellAt(int x, int y)
	{
		if (imagesDataTable == null)
		{
			return null ;
		}

		Point clientPoint = new Point(x, y);
		foreach (DataRow dataRow in imagesDataTable.Rows)
		{
			foreach (ImageCell imageCell in dataRow.ItemArray)
			{
				if (imageCell.HitTest(clientPoint))
				{
					SelectImageCell(imageCell.Column, imageCell.Row);
					return imageCell ;
				}
			}
		}

		return null ;

	}

	protected void SelectImageCell(int column, int row)
	{
		// DataGridCell takes the row first, then the column.
		dataGrid.CurrentCell = new DataGridCell(row, column) ;
	}

	/// <summary>
	/// Only the target cell can be flagged, and only when the effect is Move. Passing None clears
	/// the flag on every cell.
	/// </summary>
	protected void UpdateDropTarget(ImageCell targetImageCell, DragDropEffects dropEffect)
	{
		if (imagesDataTable == null)
		{
			return ;
		}

		foreach (DataRow dataRow in imagesDataTable.Rows)
		{
			foreach (ImageCell imageCell in dataRow.ItemArray)
			{
				if (imageCell == targetImageCell)
				{
					imageCell.DropTarget = dropEffect == DragDropEffects.Move;
				}
				else
				{
					imageCell.DropTarget = false;
				}
			}
		}

	}

	////////////////////////////////////////////////////////////////////////////
	//	Event Handlers...
	private void dataGrid_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
	{
		ImageCell targetImageCell = GetImageCellAt(GetClientPoint(e.X, e.Y));

		// The drop is accepted only when the dragged data has the target cell's own type and the
		// target's CanDrop allows it, the same test GetDragDropEffect uses.
		if (targetImageCell != null && targetImageCell.CanDrop &&
			e.Data.GetDataPresent(targetImageCell.GetType()))
		{
			ImageCell sourceImageCell = (ImageCell)e.Data.GetData(DataFormats.Serializable);
			ExecuteDrop(sourceImageCell, targetImageCell);
			// Clears the drop highlight once the drop has been handled.
			UpdateDropTarget(targetImageCell, DragDropEffects.None);
		}
	}

	private void dataGrid_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
	{
		e.Effect = GetDragDropEffect(e);
	}

	private void dataGrid_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
	{
		e.Effect = GetDragDropEffect(e);
		// Recomputes the effect at each pointer move and highlights only the cell now under the
		// pointer.
		UpdateDropTarget(GetImageCellAt(GetClientPoint(e.X, e.Y)), e.Effect);
	}

	private System.Windows.Forms.DragDropEffects GetDragDropEffect(System.Windows.Forms.DragEventArgs e)
	{
		ImageCell targetImageCell = GetImageCellAt(GetClientPoint(e.X, e.Y));

		if (targetImageCell != null && e.Data.GetDataPresent(targetImageCell.GetType()) &&
			targetImageCell.CanDrop)
	       	{
			return DragDropEffects.Move;
		}

		return DragDropEffects.None;
	}

	
	private void dataGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if (imagesDataTable == null)
		{
			return ;
		}

		// Диаграмма выделена, 
		if (e.Clicks == 1)
		{
			ImageCell imageCell = SelectImageCellAt(e.X, e.Y);

			if (e.Button == MouseButtons.Left)
			{
				if (imageCell != null && imageCell.HasData == true)
				{
					// The cell object itself is the drag data, which the drop handlers later read
					// back and compare by type.
					dataGrid.DoDragDrop(imageCell, DragDropEffects.Move);
					return ;
				}
			}
			else
			if (e.Button == MouseButtons.Right)
			{
				// Invoke contex menu 
				ContextMenu contextMenu = new ContextMenu();
				
				// Если страница присутствует, команда	в контекстное меню Перейти
					if (imageCell != null && imageCell.HasData == true)
					{
						// The "goto" item reuses the double-click handler, which acts on the cell
						// just selected by this press.
						MenuItem menuItem = new MenuItem();
						menuItem.Click += dataGrid_Goto_Click ;
						menuItem.Text = processExplorerForm.GetFormResourceString("contextmenu.goto");
						contextMenu.MenuItems.Add(menuItem);
					}

				// Добавление команд в контекстное меню - деятельность ресурсов в
				// производных классах
				AddContextMenuItems(contextMenu) ;

				contextMenu.Show(dataGrid, new Point(e.X, e.Y)) ;
			}
		}
	}

	private void dataGrid_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		// Mouse event coordinates are already client coordinates, so no conversion is needed here.
		ImageCell imageCell = GetImageCellAt(new Point(e.X, e.Y)) ;

		if (imageCell != null && imageCell.HasData)
		{
			String toolTipText = imageCell.Data.Name ;

			// The tooltip is changed only when the page name differs, rather than being set again
			// on every move.
			if (toolTipText.Equals(toolTip.GetToolTip(dataGrid)) == false)
			{
				toolTip.SetToolTip(dataGrid, toolTipText) ;
			}
		}
		else
		{
			toolTip.SetToolTip(dataGrid, "") ;
		}
	}

	private void dataGrid_SizeChanged(object sender, System.EventArgs e)
	{
		// Keeps the cell size matched to the new client size, never less than the minimum.
		InitGridStyle() ;
	}

	private void dataGrid_Goto_Click(object sender, System.EventArgs e)
	{
		ImageCell selectedImageCell = GetSelectedImageCell();
		if (selectedImageCell != null)
		{
			selectedImageCell.SelectPage();
		}
	}

	//////////////////////////////////////////////////////////////////////////////////
	// PROTECTED VIRTUAL METHODS

	// ExecuteDrop - может быть переопределён в производных классах.

	protected virtual void ExecuteDrop(ImageCell sourceImageCell, ImageCell targetImageCell)
	{
	}

	// AddContextMenuItems - аналогично.

	protected virtual void AddContextMenuItems(ContextMenu contextMenu)
	{
	}

	protected virtual DataGridLineStyle GetDataGridLineStyle() 
	{
		// InitGridStyle uses this value for the table style's grid lines.
		return DataGridLineStyle.Solid ;
	}

}
}
