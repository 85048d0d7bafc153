using System;
using System.Collections;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Base class for rows in the repository explorer list; subclasses supply their data,
	/// permissions and transport items, while this class keeps the column layout and the normal
	/// image index.
	/// </summary>
	public abstract class RepositoryExplorerItem : ListViewItem
	{
		private RepositoryDocumentListControl documentListControl;
		private int itemImageIndex;

		/// <summary>
		/// The normal image index is stored apart from ImageIndex so UpdateCutState can put back
		/// the normal image after a cut marker is cleared.
		/// </summary>
		public RepositoryExplorerItem(int itemImageIndex, RepositoryDocumentListControl documentListControl):base()
		{
			SetItemImageIndex(itemImageIndex);

			this.documentListControl = documentListControl;
		}

		public abstract void Refresh();

		protected void SetItemImageIndex(int itemImageIndex)
		{
			this.ImageIndex = itemImageIndex;
			this.itemImageIndex = itemImageIndex;
		}

		public abstract ExplorerTransportItem  GetExplorerTransportItem(bool isMove);
		public abstract void UpdateCutState(ExplorerTransportItemCollection cuttedItems);

		/// <summary>
		/// Fills the eight columns in a fixed order: name, revision, type, folder, file name,
		/// modified date, grants and groups.
		/// </summary>
		protected void Refresh(string name, string displayRevision, string type, string folder, string fileName, DateTime modifiedOn, string grants, string groups)
		{
			this.Text = name;
			// Column indexes 1 to 7 are written below, so missing subitems are padded with empty
			// ones first; an item already refreshed keeps its eight.
			while (this.SubItems.Count < 8)
				this.SubItems.Add("");
			this.SubItems[1].Text = displayRevision;
			this.SubItems[2].Text = type;
			this.SubItems[3].Text = folder;
			this.SubItems[4].Text = fileName;
			// DateTime.MaxValue means "no date" and leaves the column empty instead of showing a
			// meaningless date.
			this.SubItems[5].Text = (modifiedOn == DateTime.MaxValue ? null : modifiedOn.ToString()); 
			this.SubItems[6].Text = grants;
			this.SubItems[7].Text = groups;
		}

		protected RepositoryDocumentListControl DocumentListControl
		{
			get { return this.documentListControl; }
		}
		protected int ItemImageIndex
		{
			get { return this.itemImageIndex; }
		}
		
		#region access control

		/// <summary>
		/// Checks if the current user is allowed to use the repository function depending on the item type.
		/// </summary>
		public abstract bool HasPermission(RepositoryFunction repositoryFunction);			

		public abstract ArrayList GetPossibleFunctions();

		#endregion

		/// <summary>
		/// Shows the properties for the item if available.
		/// </summary>
		/// <param name="showMessage">If true, a message is displayed to the user if no properties are available.</param>
		/// <returns>True if properties are available.</returns>
		public virtual bool Properties(bool showMessage)
		{
			// The default reports properties as available without showing anything; subclasses
			// that have a dialog override this.
			return true;
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
