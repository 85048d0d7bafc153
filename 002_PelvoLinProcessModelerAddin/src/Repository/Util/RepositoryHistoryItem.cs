/*
 * Builds the list view row that mirrors a history tree node, filling the label and five sub-items
 * from a HistoryDocument and keeping a reference back to that node.
 */
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public class RepositoryHistoryItem : ListViewItem
	{
		private readonly RepositoryHistoryNode partnerNode;

		public RepositoryHistoryItem(HistoryDocument historyDocument,
		                             RepositoryHistoryNode partnerNode)
			: base(historyDocument.GetItemText(0))
		{
			this.partnerNode = partnerNode;

			// Sub-items are added in column order 1 to 5, so they must match the list view's
			// column layout.
			base.SubItems.Add(historyDocument.GetItemText(1));
			base.SubItems.Add(historyDocument.GetItemText(2));
			base.SubItems.Add(historyDocument.GetItemText(3));
			base.SubItems.Add(historyDocument.GetItemText(4));
			base.SubItems.Add(historyDocument.GetItemText(5));
		}

		public RepositoryHistoryNode PartnerNode
		{
			get
			{
				return this.partnerNode;
			}
		}
	}
}
