using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells
{
	/// <summary>
	/// A cell that carries the expand/collapse node of its row: the node model (state, level and
	/// the cell's button) and the controller that toggles it.
	/// </summary>
	public class NodeCell : AttributeCell
	{
		private Models.Node nodeModel = new Models.Node();
		private Controllers.Node nodeController = new Controllers.Node();

		public NodeCell(AttributeRow attributeRow) : base(attributeRow)
		{
			Model.AddModel(nodeModel);
			AddController(nodeController);
		}

		public Models.Node NodeModel
		{
			get { return nodeModel; }
		}

		public Controllers.Node NodeController
		{
			get { return nodeController; }
		}
	}
}
