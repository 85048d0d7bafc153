/*
 * Immutable record of one element that references a document revision, as built by Element from
 * reference rows; the constructor sets each value once and the properties only read them back.
 */
using System;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
	/// <summary>
	/// Summary description for ReferencingElement.
	/// </summary>
	public class ReferencingElement
	{
		/// <summary>
		/// These initial values never survive construction, because the constructor assigns all
		/// eleven fields.
		/// </summary>
		private readonly string elementName = string.Empty;
		/// <summary>
		/// Element.CreateReferencingElement fills this from the reference row's ReferenceGuid, not
		/// from the element data.
		/// </summary>
		private readonly string elementGuid = string.Empty;
		/// <summary>
		/// For a document outside the repository location, Element fills the guid, name, version,
		/// author, file name and date from the linked document, while the revision comes from the
		/// row's own document.
		/// </summary>
		private readonly string documentGuid = string.Empty;
		private readonly string documentRevision = string.Empty;
		/// <summary>
		/// Element sets this only for a repository-located document whose LockedBy is set.
		/// </summary>
		private readonly bool isOpenRevision;
		private readonly string documentName = string.Empty;
		private readonly string documentVersion = string.Empty;
		private readonly string documentAuthor = string.Empty;
		private readonly string folderFullName = string.Empty;
		private readonly string fileName = string.Empty;
		private readonly DateTime modifiedOn = DateTime.MaxValue;
		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="elementName"></param>
		/// <param name="elementGuid"></param>
		/// <param name="documentGuid"></param>
		/// <param name="documentRevision"></param>
		/// <param name="isOpenRevision"></param>
		/// <param name="documentName"></param>
		/// <param name="documentVersion"></param>
		/// <param name="documentAuthor"></param>
		/// <param name="folderFullName"></param>
		/// <param name="fileName"></param>
		/// <param name="modifiedOn"></param>
		public ReferencingElement(string elementName,
			string elementGuid,
			string documentGuid,
			string documentRevision,
			bool isOpenRevision,
			string documentName,
			string documentVersion,
			string documentAuthor,
			string folderFullName,
			string fileName,
		    DateTime modifiedOn)			
		{
			this.elementName =  elementName;
			this.elementGuid =  elementGuid;
			this.documentGuid =  documentGuid;
			this.documentRevision =  documentRevision;
			this.isOpenRevision =  isOpenRevision;
			this.documentName =  documentName;
			this.documentVersion = documentVersion;
			this.documentAuthor =  documentAuthor;
			this.folderFullName = folderFullName;
			this.fileName = fileName;
			this.modifiedOn = modifiedOn;  
		}
		#endregion
		#region Public properties
		/// <summary>
		/// ElementName.
		/// </summary>
		public string ElementName
		{
			get
			{
				return elementName;
			}
		}
		/// <summary>
		/// ElementGuid.
		/// </summary>
		public string ElementGuid
		{
			get
			{
				return elementGuid;
			}
		}
		/// <summary>
		/// DocumentGuid.
		/// </summary>
		public string DocumentGuid
		{
			get
			{
				return documentGuid;
			}
		}
		/// <summary>
		/// DocumentRevision.
		/// </summary>
		public string DocumentRevision
		{
			get
			{
				return documentRevision;
			}
		}
		/// <summary>
		/// IsOpenRevision.
		/// </summary>
		public bool IsOpenRevision
		{
			// Stays false for documents in the restore or history locations, whatever their lock
			// state.
			get
			{
				return isOpenRevision;
			}
		}
		/// <summary>
		/// DocumentName.
		/// </summary>
		public string DocumentName
		{
			get
			{
				return documentName;
			}
		}
		/// <summary>
		/// DocumentVersion.
		/// </summary>
		public string DocumentVersion
		{
			get
			{
				return documentVersion;
			}
		}
		/// <summary>
		/// DocumentAuthor.
		/// </summary>
		public string DocumentAuthor
		{
			get
			{
				return documentAuthor;
			}
		}
		/// <summary>
		/// FolderFullName.
		/// </summary>
		public string FolderFullName
		{
			get
			{
				return folderFullName;
			}
		}
		/// <summary>
		/// FileName.
		/// </summary>
		public string FileName
		{
			get
			{
				return fileName;
			}
		}
		/// <summary>
		/// ModifiedOn.
		/// </summary>
		public DateTime ModifiedOn
		{
			get
			{
				return modifiedOn;
			}
		}
		#endregion
	}
}
