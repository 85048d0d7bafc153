/*
 * Tree node for one revision in the history view, paired with a list view row built from the same
 * HistoryDocument. The node creates its row and passes itself in, so each can reach the other. The
 * Convert methods switch the icon between head and history forms, keeping the new-revision form
 * for NewDocument instances.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public class RepositoryHistoryNode : TreeNode
	{
		private readonly HistoryDocument historyDocument;
		private readonly RepositoryHistoryItem partnerItem;
		private readonly int level;

		public RepositoryHistoryNode(HistoryDocument historyDocument,
		                             Font font,
		                             Color foreColor)
			: base(historyDocument.NodeText,
			       (int) historyDocument.ImageIndex,
			       (int) historyDocument.ImageIndex)
		{
			this.historyDocument = historyDocument;
			this.partnerItem = new RepositoryHistoryItem(historyDocument, this);
			// The level is copied once here; the readonly field keeps this value even if the
			// revision changes.
			this.level = historyDocument.Revision.Level;

			this.NodeFont = font;
			this.ForeColor = foreColor;

			this.partnerItem.Font = font;
			this.partnerItem.ForeColor = foreColor;
		}

		public HistoryDocument HistoryDocument
		{
			get
			{
				return this.historyDocument;
			}
		}

		public RepositoryHistoryItem PartnerItem
		{
			get
			{
				return this.partnerItem;
			}
		}

		public int Level
		{
			get
			{
				return this.level;
			}
		}

		public void ConvertToHistory()
		{
			if (this.historyDocument is NewDocument) {
				this.UpdateImageIndex(HistoryDocument.RevisionImageIndex.HistoryNew);
			} else {
				this.UpdateImageIndex(HistoryDocument.RevisionImageIndex.Histroy);
			}
		}

		public void ConvertToHead()
		{
			if (this.historyDocument is NewDocument) {
				this.UpdateImageIndex(HistoryDocument.RevisionImageIndex.HeadNew);
			} else {
				this.UpdateImageIndex(HistoryDocument.RevisionImageIndex.Head);
			}
		}

		/// <summary>
		/// Sets the document's stored index and the node's normal and selected images together, so
		/// the tree shows the same icon whether or not the node is selected.
		/// </summary>
		protected void UpdateImageIndex(HistoryDocument.RevisionImageIndex imageIndex)
		{
			this.historyDocument.ImageIndex = imageIndex;
			this.ImageIndex = (int) imageIndex;
			this.SelectedImageIndex = (int) imageIndex;
		}
	}
}
