using System;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Base class for the folder and document rows of the explorer list: rows that can be renamed
	/// and deleted, and whose cut, copy, copy-to-file-system and delete menu entries act on the
	/// list's whole selection.
	/// </summary>
	public abstract class DocumentOrFolderItem : RepositoryExplorerItem
	{
		protected DocumentOrFolderItem(int itemImageIndex, RepositoryDocumentListControl documentListControl)
			: base(itemImageIndex, documentListControl)
		{
		}

		/// <summary>
		/// Deletes this item.
		/// </summary>
		/// <param name="showMessage">If true, a message is shown to the user if no deletion is allowed.</param>
		/// <returns>True if successfully deleted.</returns>
		public abstract bool Delete(bool showMessage);

		/// <summary>
		/// Gives the item a new name; false if the name could not be given.
		/// </summary>
		public abstract bool Rename(string name);

		// The menu entries are enabled only with the right, so no denial message is requested.
		protected void context_Cut(object sender, EventArgs e)
		{
			DocumentListControl.CutSelection(false);
		}

		protected void context_Copy(object sender, EventArgs e)
		{
			DocumentListControl.CopySelection(false);
		}

		protected void context_CopyToFileSystem(object sender, EventArgs e)
		{
			DocumentListControl.CopySelectionToFileSystem(false);
		}

		protected void context_Delete(object sender, EventArgs e)
		{
			DocumentListControl.DeleteSelection(false);
		}
	}
}
