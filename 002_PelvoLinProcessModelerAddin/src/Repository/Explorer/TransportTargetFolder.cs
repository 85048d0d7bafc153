using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Represents a folder as target of a transport operation.
	/// Checks can be done, if a folder is a child of this object or if a folder is in the direct ancestor path.
	/// </summary>
	public class TransportTargetFolder
	{
		/// <summary>
		/// Both tables are filled once, when the object is constructed, so a change in the folder
		/// tree made later is not seen by HasChild or HasAncestor.
		/// </summary>
		private readonly int folderId;
		private readonly object item;
		private readonly Hashtable childFolders = new Hashtable();
		private readonly Hashtable ancestorFolders = new Hashtable();


		public TransportTargetFolder(int folderId, object item)
		{
			this.folderId = folderId;
			this.item = item;

			ICollection folderData = new Code.Folder().GetChildFolderDatas(folderId);
			foreach (FolderData data in folderData)
			{
				// Hashtable.Add throws on a duplicate key, so a folder id returned twice would
				// make construction fail.
				this.childFolders.Add(data.FolderId, data);
			}

			folderData = new Code.Folder().GetPathFolderDatas(folderId);
			foreach (FolderData data in folderData)
			{
				this.ancestorFolders.Add(data.FolderId, data);
			}
		}

		public int FolderId
		{
			get { return this.folderId; }
		}

		/// <summary>
		/// Determines if the given folder is a child of this folder.
		/// </summary>
		/// <param name="childFolderId">The folder to check.</param>
		/// <returns>True if the given folder is a child of this folder.</returns>
		public bool HasChild(int childFolderId)
		{
			return this.childFolders.Contains(childFolderId);
		}

		/// <summary>
		/// Determines if the given folder is in the direct path of this folder.
		/// </summary>
		/// <param name="ancestorFolderId">The folder to check.</param>
		/// <returns>True if the given folder is an ancestor of this folder.</returns>
		public bool HasAncestor(int ancestorFolderId)
		{
			return this.ancestorFolders.Contains(ancestorFolderId);
		}

		/// <summary>
		/// Checks if a <see cref="PelvoLin.ProcessModeler.Addin.Repository.RepositoryFunction"/> is allowed for the current user.
		/// </summary>
		/// <param name="repositoryFunction">The <see cref="PelvoLin.ProcessModeler.Addin.Repository.RepositoryFunction"/> to check.</param>
		/// <returns>True if the given <see cref="PelvoLin.ProcessModeler.Addin.Repository.RepositoryFunction"/> is allowed, or false if not.</returns>
		public bool HasPermission(RepositoryFunction repositoryFunction)
		{
			// A new permission object is created on each call, so the rights are checked against
			// the current state every time rather than cached.
			return new FolderAccessPermission(this.folderId).HasPermission(repositoryFunction);
		}

		public override string ToString()
		{
			// Shows the wrapped display item when there is one; otherwise the type name is
			// returned.
			if (this.item != null)
			{
				return this.item.ToString();
			}

			return base.ToString();
		}
	}

}
