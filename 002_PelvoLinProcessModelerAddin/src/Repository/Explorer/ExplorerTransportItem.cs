#region Using directives

using System;
using PelvoLin.ProcessModeler.Common.Logger;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// This class can transport informations from a folder in the 
	/// repository explorer.
	/// </summary>
	public class ExplorerTransportItem
	{
		/// <summary>This is the separator for creating a prefix</summary>
		private const char separator = ',';
		
		/// <summary>This is the id of the folder</summary>
		private readonly int folderId = int.MaxValue;

		/// <summary>This is the id of the document</summary>
		private readonly int documentId = int.MaxValue;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ExplorerTransportItem"/> class.
		/// </summary>
		/// <param name="folderId">Sets the <see cref="FolderId"/> property.</param>
		/// <param name="documentId">Sets the <see cref="DocumentId"/> property.
		/// </param>
		public ExplorerTransportItem(int folderId, int documentId)
		{
			// A folder ID of 0 is stored as int.MaxValue, the same marker CanMove and CanCopy
			// compare the target folder against.
			if (folderId == 0)
			{
				this.folderId = int.MaxValue;
			}
			else
			{
				this.folderId = folderId;
			}
			this.documentId = documentId;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExplorerTransportItem"/> class.
		/// </summary>
		/// <param name="folderId">Sets the <see cref="FolderId"/> property.
		/// </param>
		public ExplorerTransportItem(int folderId)
		{
			if (folderId == 0)
			{
				this.folderId = int.MaxValue;
			}
			else
			{
				this.folderId = folderId;
			}
			// A document ID of int.MaxValue marks the item as a folder rather than a document.
			documentId = int.MaxValue;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills the object's string representation.
		/// </summary>
		/// <returns>fills the object's string representation</returns>
		public override string ToString()
		{
			// Folder 5 with document 12 gives "5,12". A folder-only item 5 gives "5,2147483647".
			return (folderId.ToString() + separator + documentId);
		}

		/// <summary>
		/// Creates an <see cref="ExplorerTransportItem"/> instance from a given string.
		/// </summary>
		/// <param name="dragDropContentAsString">The given string.</param>
		/// <returns>an <see cref="ExplorerTransportItem"/> instance from a given string
		/// </returns>
		public static ExplorerTransportItem MakeFromString(String dragDropContentAsString)
		{
			char[] demlimiters = {separator};
			String[] multipleValues;
			ExplorerTransportItem transportItem;
			
			if (dragDropContentAsString != null)
			{
				// Only a string with exactly two comma-separated parts is parsed. Null or any
				// other count returns null.
				multipleValues = dragDropContentAsString.Split(demlimiters);
				if (multipleValues.Length == 2)
				{
					try
					{
						// Convert throws on non-numeric or out-of-range text. The error is logged
						// and null is returned. The second value becomes the document ID.
						int folderId = Convert.ToInt32(multipleValues[0]);
						int elementTypeId = Convert.ToInt32(multipleValues[1]);
						// A folder value of 0 in the string is stored as int.MaxValue again by the
						// constructor.
						transportItem = new ExplorerTransportItem(folderId, elementTypeId);
						return transportItem;
					}
					catch (Exception ex)
					{
						PMLogger.Instance.Log(ex);
					}
				}
			}
			return null;
		}

		#endregion

		#region Properties

		/// <summary>Contains the folder ID.</summary>
		public int FolderId
		{
			get
			{
				return folderId;
			}
		}

		/// <summary>Contains the document ID.</summary>
		public int DocumentId
		{
			get
			{
				return documentId;
			}
		}

		#endregion

		/// <summary>
		/// Decides if a <see cref="ExplorerTransportItem"/> instance can be moved to a given
		/// target folder.
		/// 
		/// ExplorerFolderItems can be moved if the target folder is not the given folder.
		/// 
		/// ExplorerDocumentItems can be moved if the target folder is not the root folder and
		/// the target folder is not the folder where they are actually located.
		/// </summary>
		/// <param name="targetFolder">Then given target folder.</param>
		/// <returns><c>true</c> if the item can be moved to the given folder.</returns>
		public bool CanMove(TransportTargetFolder targetFolder)
		{
			// A folder item may move anywhere except onto itself, or onto a target that has this
			// folder as a child or as an ancestor.
			if (DocumentId == int.MaxValue && 
				FolderId != targetFolder.FolderId && 
				!targetFolder.HasChild(FolderId) && 
				!targetFolder.HasAncestor(FolderId))
			{
				return true;
			}
			// A document item may move only to a folder other than its current one, and not to the
			// int.MaxValue folder.
			if (DocumentId != int.MaxValue && 
				FolderId != targetFolder.FolderId &&
				targetFolder.FolderId != int.MaxValue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides if a <see cref="ExplorerTransportItem"/> instance can be copied to a given
		/// target folder.
		/// 
		/// ExplorerFolderItems can always be copied.
		/// 
		/// ExplorerDocumentItems can be copied if the target folder is not the root folder.
		/// </summary>
		/// <param name="targetFolder">Then given target folder.</param>
		/// <returns><c>true</c> if the item can be copied to the given folder.</returns>
		public bool CanCopy(TransportTargetFolder targetFolder)
		{
			// Folder items can be copied to any target.
			if (DocumentId == int.MaxValue)
			{
				return true;
			}
			if (DocumentId != int.MaxValue && 
				targetFolder.FolderId != int.MaxValue)
			{
				return true;
			}
			return false;
		}
	}
}
