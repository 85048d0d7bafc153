using SourceGrid;
using SourceGrid.Cells;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
	/// <summary>
	/// A cell of an attribute row: it knows its row, and its view is the one the grid's view
	/// model gives cells of its kind in rows of its kind.
	/// </summary>
	public abstract class AttributeCell : Cell
	{
		private AttributeRow attributeRow;

		protected AttributeCell(AttributeRow attributeRow)
		{
			this.attributeRow = attributeRow;
			View = attributeRow.Grid.ViewModel.GetView(this);
		}

		public AttributeRow AttributeRow
		{
			get { return attributeRow; }
		}

		/// <summary>
		/// Shows the attribute's value again after it changed in the model.
		/// </summary>
		public virtual void ReloadValue()
		{
		}

		/// <summary>
		/// The cell in its grid, for editing.
		/// </summary>
		public CellContext GetCellContext()
		{
			return new CellContext(attributeRow.Grid, Range.Start, this);
		}
	}
}
