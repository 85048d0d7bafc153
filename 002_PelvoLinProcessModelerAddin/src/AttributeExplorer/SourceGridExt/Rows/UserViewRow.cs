/*
 * Defines an attribute row that holds a user view button. Its caption cell is a UserViewCell bound
 * to this row, and it builds no child rows for any attribute node.
 */
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
	public class UserViewRow : AttributeRow
	{
		public UserViewRow(int position, UserViewButton userViewButton, SectionRow parentRow) : base(parentRow.Grid, position, 
			userViewButton, parentRow.AttributeSection, 0, parentRow)
		{
		}

		protected override SourceGrid.Cells.Cell CreateCaptionCell()
		{
			return new UserViewCell(this);
		}

		protected override AttributeRow CreateChildRow(int position, AttributeNode childAttributeNode)
		{
			return null;
		}
	}
}
