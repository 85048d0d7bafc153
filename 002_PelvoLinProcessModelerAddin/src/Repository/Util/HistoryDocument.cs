/*
 * Wraps a DocumentData record for display in a revision history view, supplying the tree-node
 * text, the column texts and an image index that selects the icon. GetRevisionImageIndex picks the
 * starting icon from the record's folder link, location and checkout state. NewDocument and its
 * subclasses stand for revisions not yet stored: they carry their own Revision, start with the
 * HeadNew icon and show the current user and time in the modification column.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public class HistoryDocument
	{
		/// <summary>
		/// Values are cast to int and used directly as image list indices by RepositoryHistoryNode,
		/// so their numbers must match the order of the images.
		/// </summary>
		public enum RevisionImageIndex
		{
			Head = 0,
			Histroy = 1,
			Open = 2,
			Trash = 3,
			HeadNew = 4,
			HistoryNew = 5,
			Delete = 6
		}

		private readonly DocumentData documentData;
		/// <summary>
		/// Not readonly, so a node can later switch this document between head and history icons.
		/// </summary>
		private RevisionImageIndex imageIndex;


		public HistoryDocument(DocumentData documentData, RevisionImageIndex imageIndex)
		{
			this.documentData = documentData;
			this.imageIndex = imageIndex;
		}

		public DocumentData DocumentData
		{
			get
			{
				return this.documentData;
			}
		}

		public virtual Revision Revision
		{
			get
			{
				return this.documentData.Revision;
			}
		}

		public RevisionImageIndex ImageIndex
		{
			get
			{
				return this.imageIndex;
			}
			set
			{
				this.imageIndex = value;
			}
		}

		public virtual string NodeText
		{
			get
			{
				return this.documentData.RevisionAsString;
			}
		}

		/// <summary>
		/// Returns the text for column index 0 to 5, in order: name, version, author, file name,
		/// modifier with date and time, and folders; any other index gives an empty string.
		/// </summary>
		public virtual string GetItemText(int index)
		{
			switch (index) {
				case 0:
					return this.documentData.Name;
				case 1:
					return this.documentData.Version;
				case 2:
					return this.documentData.Author;
				case 3:
					return this.documentData.Filename;
				case 4:
					// Short date and time formats follow the current culture.
					return this.documentData.ModifiedBy + " (" + this.documentData.ModifiedOn.ToShortDateString() +
					       " " + this.documentData.ModifiedOn.ToShortTimeString() +
					       ")";
				case 5:
					return this.Folders;
				default:
					return string.Empty;
			}
		}

		public virtual string Folders
		{
			get
			{
				// Only repository documents list folders; any other location returns the empty
				// string at once.
				string folders = string.Empty;

				if (this.documentData.Location != DocumentLocation.Repository) {
					return folders;
				}

				ArrayList folderDatas = new Folder().GetFolderDatas(this.documentData.DocumentId, true);
				// Each folder's full name is appended with "; " before all but the first, so
				// folders A and B give "A; B", and no folders give an empty string.
				foreach (FolderData folderData in folderDatas) {
					if (folders.Length > 0) {
						folders += "; ";
					}
					folders += folderData.FullName;
				}
				return folders;
			}
		}

		/// <summary>
		/// Checks run in order: a folder link with id int.MaxValue wins over every location, then
		/// History, then Repository; any other location shows Head unless the document is checked
		/// out, which shows Open. HeadNew, HistoryNew and Delete are never returned here.
		/// </summary>
		public static RevisionImageIndex GetRevisionImageIndex(DocumentData documentData)
		{
			if (documentData.FolderDocumentData != null &&
			    documentData.FolderDocumentData.FolderId == int.MaxValue) {
				return RevisionImageIndex.Trash;
			}

			if (documentData.Location == DocumentLocation.History) {
				return RevisionImageIndex.Histroy;
			} else if (documentData.Location == DocumentLocation.Repository) {
				return RevisionImageIndex.Head;
			} else if (documentData.CheckedOut == false) {
				return RevisionImageIndex.Head;
			}

			return RevisionImageIndex.Open;
		}
	}

	/// <summary>
	/// Base for revisions that exist only in the view: the revision is passed in rather than read
	/// from the document data, and the icon starts as HeadNew.
	/// </summary>
	public abstract class NewDocument : HistoryDocument
	{
		private readonly Revision revision;

		public NewDocument(DocumentData documentData, Revision revision)
			: base(documentData, RevisionImageIndex.HeadNew)
		{
			this.revision = revision;
		}

		public override Revision Revision
		{
			get
			{
				return this.revision;
			}
		}

		public override string NodeText
		{
			get
			{
				return this.revision.DisplayRevision;
			}
		}

		public override string GetItemText(int index)
		{
			// Column 4 shows the licensed user name and the current time, since the revision has
			// no stored modification yet.
			if (index == 4) {
				return License.License.Username + " (" + DateTime.Now.ToShortDateString() + " " +
				       DateTime.Now.ToShortTimeString() + ")";
			}
			return base.GetItemText(index);
		}

		public override string Folders
		{
			get
			{
				if (base.DocumentData.Location != DocumentLocation.Repository) {
					return string.Empty;
				}

				// Reads the one folder attached to the document data instead of looking up every
				// folder of the document, as the base class does.
				return base.DocumentData.FolderDocumentData.FolderData.FullName;
			}
		}
	}

	public class NewBranchDocument : NewDocument
	{
		/// <summary>
		/// Shares the source's document data but uses a new branch created from the source's
		/// revision.
		/// </summary>
		public NewBranchDocument(HistoryDocument sourceDocument)
			: base(sourceDocument.DocumentData, sourceDocument.Revision.CreateBranch())
		{
		}
	}

	public class NewHeadDocument : NewDocument
	{
		/// <summary>
		/// Only stored and returned by this class; the constructor keeps it unchanged.
		/// </summary>
		private readonly RepositoryHistoryNode deletedOpenRevisionNode;

		public NewHeadDocument(DocumentData documentData,
		                       Revision revision,
		                       RepositoryHistoryNode deletedOpenRevisionNode)
			: base(documentData, revision)
		{
			this.deletedOpenRevisionNode = deletedOpenRevisionNode;
		}

		public RepositoryHistoryNode DeletedOpenRevisionNode
		{
			get
			{
				return this.deletedOpenRevisionNode;
			}
		}
	}
}
