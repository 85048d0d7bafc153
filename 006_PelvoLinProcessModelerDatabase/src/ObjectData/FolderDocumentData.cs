using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Assigns a document to a folder with a grant string; either side can be held as an id or as a
	/// loaded object.
	/// </summary>
	public class FolderDocumentData : CommonMembers, IEquatable<FolderDocumentData>
	{
		#region Private attributes
		protected int folderId;
		protected int documentId;
		private int folderDocumentId;
		protected DocumentData ln_document;
		protected FolderData ln_folder;
		protected DateTime modified_on;
		protected string modified_by;
		protected string folderFullname;
		/// <summary>
		/// Default grants are "RWD" unless a constructor or the Grants setter changes them.
		/// </summary>
		protected string grants = "RWD";
		#endregion

		#region Public members
		public FolderDocumentData()
		{
		
		}

		public FolderDocumentData (int documentId, int folderId)
			:this(documentId,folderId,"RWD")
		{}

		public FolderDocumentData(int documentId, int folderId, string grants)
		{
			this.documentId = documentId;
			this.folderId = folderId;
			this.grants = grants;
		}

		/// <summary>
		/// The chained constructor already sets both links, so these assignments only repeat them.
		/// </summary>
		public FolderDocumentData (DocumentData documentData, FolderData folderData):this(documentData,folderData,"RWD")
		{
			ln_document = documentData;
			ln_folder = folderData;
		}

		public FolderDocumentData (DocumentData documentData, FolderData folderData, string grants)
		{
			this.DocumentData = documentData;
			this.FolderData = folderData;
			this.grants = grants;
		}

		#region Getters and Setters
		/// <summary>
		/// An explicit id wins; the linked folder's id is used only while the stored id is 0.
		/// </summary>
		public int FolderId 
		{
			get 
			{
				if (folderId == 0 && ln_folder != null)
				{
					return ln_folder.FolderId;
				}
				return folderId;
			}

			set
			{
				folderId = value;
				// Setting an id drops the loaded folder so the two cannot disagree, and pushes the
				// id into the linked document.
				ln_folder = null;

				if (ln_document != null)
					ln_document.FolderId = this.folderId;
			}
		}

		public virtual int FolderDocumentId
		{
			get { return folderDocumentId; }
			set { folderDocumentId = value; }
		}

		/// <summary>
		/// Same rule as FolderId: an explicit id wins, otherwise the linked document's id is read.
		/// </summary>
		public int DocumentId
		{
			get
			{
				if (documentId == 0 && ln_document != null)
				{
					return this.ln_document.DocumentId;
				}

				return documentId;
			}
			set
			{
				documentId = value;
				// Setting an id drops the linked document, so DocumentData throws afterwards if
				// the id is positive.
				ln_document = null;
			}
		}

		public virtual string FolderFullname
		{
			get
			{
				// Int32.MaxValue as folder id marks the trash; its name comes from the localized
				// resources instead of a folder.
				if (folderId == Int32.MaxValue)
				{
					return ((ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pmr.trash");
				}

				// A resolvable folder refreshes the cached name; otherwise the last assigned name
				// is returned.
				if (FolderData != null)
				{
					folderFullname = FolderData.FullName;
				}
				return folderFullname;
			}
			set
			{
				folderFullname = value;
			}
		}


		/// <summary>
		/// Represents the grant string associated per user,
		/// Valid values are delete(D), update(U),
		/// read(R), and write(W)
		/// for document the following grants can be specified:
		/// RWUO - read write update folder
		/// RW for folder - it implies read write item, but no 
		/// updates to the folder itself.
		/// </summary>
		public virtual string Grants
		{
			get { return grants; }
			set { grants = value;}
		}

		public FolderData LnFolder
		{
			get { return ln_folder; }
			set { ln_folder = value;}
		}

		/// <summary>
		/// Loads the folder on first read when only a positive id is known, and caches it in
		/// ln_folder.
		/// </summary>
		public FolderData FolderData 
		{
			get 
			{
				if (ln_folder == null && folderId > 0)
				{
					ln_folder = FolderData.GetFolder(folderId);
				}

				return ln_folder;
			}
			set
			{
				ln_folder = value;
				// A null folder leaves the old folderId in place.
				if (ln_folder != null)
				{
					folderId = ln_folder.FolderId;
				}
			}
		}

		public DocumentData LnDocument
		{
			get {return ln_document;}
			set {ln_document = value;}		
		}

		/// <summary>
		/// Unlike FolderData, this never loads the document; a positive id with no linked object
		/// throws.
		/// </summary>
		public DocumentData DocumentData 
		{
			get 
			{
				
				if (ln_document == null && documentId > 0)
				{
					throw new NullReferenceException("The document has not been initialized for the documentId: " + documentId);
				}

				if(ln_document != null)
				{
					// Every read stamps this assignment's folder id onto the linked document.
					ln_document.FolderId = this.FolderId;
				}

				return ln_document;
			}
			set 
			{
				// The folder id is written to the document being replaced, not to the new value.
				if(ln_document != null)
				{
					ln_document.FolderId = this.FolderId;
				}

				this.ln_document = value; 
			}
		}

		public override DateTime ModifiedOn 
		{ 
			get 
			{
				return modified_on;
			}
			set 
			{
				this.modified_on = value;
			}
		}

		public override string ModifiedBy
		{ 
			get 
			{ 
				return modified_by;
			}
			set 
			{
				this.modified_by = value;
			}
		}
		#endregion

		/// <summary>
		/// This method writes a text file with the same name as the newly created document. This text file
		/// contains the IDs of the document, folder and location. Since there is no more information available 
		/// about the document at import time this is the only way of identifying the document.
		/// This method is used by import routines.
		/// </summary>
		public void WriteToFile(string path)
		{
			// One file per folder; a second write in the same directory overwrites the first.
			System.IO.StreamWriter sr = System.IO.File.CreateText(GetExportFileName(path));
			// Line order read back by MakeFromFile: folder-document id, document id, location,
			// folder id.
			sr.WriteLine(folderDocumentId);
		
			if (ln_document != null)
			{
				sr.WriteLine(ln_document.DocumentId);
				sr.WriteLine((int)ln_document.Location);
			}
			else
			{
				sr.WriteLine(documentId);
				// Location 0 is written when no document object is linked.
				sr.WriteLine(0);
			}
			if (ln_folder != null)
			{
				sr.WriteLine(ln_folder.FolderId);
			}
			else
			{
				sr.WriteLine(folderId);
			}

			sr.Close();				
		}

		/// <summary>
		/// Returns null if the file is missing or any step fails; errors are only logged.
		/// </summary>
		public static FolderDocumentData MakeFromFile(string path)
		{
			FolderDocumentData folderDocumentData = null;

			try
			{
				string fileName = GetExportFileName(path);

				if (System.IO.File.Exists(fileName))
				{
					System.IO.StreamReader sr = System.IO.File.OpenText(fileName);
                    // A positive id is looked up first; the remaining lines are read only when
                    // that lookup finds nothing.
                    int folderDocumentId = Convert.ToInt32(sr.ReadLine());

					// Check if FolderDocumentId could be restored from file
					if (folderDocumentId > 0)
						folderDocumentData = LoadFromDB(folderDocumentId);

					//DocumentData does not exist in session so far, 
					//so let's try loading it from the DB:
					if (folderDocumentData == null)
					{
						int documentId = Convert.ToInt32( sr.ReadLine() );
						// The location decides which table the document id belongs to; any other
						// value leaves the document null.
						DocumentLocation location = (DocumentLocation)Convert.ToInt32( sr.ReadLine());
						DocumentData documentData = null;
					
						if (location == DocumentLocation.Repository)
						{
							documentData = (DocumentData)DBAccess.Instance.Get(typeof(TDocument), documentId); 
						}
						else if (location == DocumentLocation.Restore)
						{
							documentData = (DocumentData)DBAccess.Instance.Get(typeof(TDocumentRe), documentId); 
						}
						else if (location == DocumentLocation.History)
						{
							documentData = (DocumentData)DBAccess.Instance.Get(typeof(TDocumentHi), documentId); 					
						}

						FolderData folderData = null;

						int folderId = Convert.ToInt32( sr.ReadLine());
						if (folderId > 0)
						{
							folderData = (FolderData)DBAccess.Instance.Get(typeof(TFolder), folderId); 
						}

						// folderDocument with files info - for files that exist in DB already
						if (location == DocumentLocation.Repository)
							folderDocumentData = LoadFromDB(documentId, folderId);
						// folderDocument with files info - for files that were deleted from DB
						else
							folderDocumentData = new FolderDocumentData(documentData, folderData);
					}
					sr.Close();

					// The file is deleted after a successful read, so each file can restore only
					// once.
					System.IO.File.Delete(fileName);
				}
			}
			catch (Exception ex)
			{
				Common.Logger.PMLogger.Instance.Log(ex);
			}
			return folderDocumentData;
		}

		private static string GetExportFileName(string path)
		{
			// Produces a hidden-style file name, a dot followed by the full type name, inside the
			// given directory.
			return path + System.IO.Path.DirectorySeparatorChar + '.' + typeof(FolderDocumentData);
		}

		/// <summary>
		/// Saves the document and the folder link in one global operation; failures are shown,
		/// logged and rolled back, not rethrown.
		/// </summary>
		public void SaveFileToRepository(bool incrementRevision)
		{
			// Only the mapped subclass can be persisted.
			if (!(this is TFolderDocument)) 
			{
				throw new System.InvalidOperationException("document must be a hibernate object to be saved!");
			}

			try 
			{
				DBAccess.Instance.BeginGlobalOperation();
				
				DocumentData.SaveFileToRepository(incrementRevision);

				SaveFolderDocumentData();
			} 
			catch(Exception e) 
			{
				ExceptionUtil.Instance.ShowException(e);
				Common.Logger.PMLogger.Instance.Log(e);

				DBAccess.Instance.RollbackActiveGlobalOperation();
			} 
			finally 
			{
				DBAccess.Instance.CloseGlobalOperation(); 
			}
		}

		public void SaveBPDToRepository( BPMNDiagram diagram, bool incrementRevision)
		{
			if (!(this is TFolderDocument)) 
			{
				throw new System.InvalidOperationException("document must be a hibernate object to be saved!");
			}

			try 
			{
				DBAccess.Instance.BeginGlobalOperation();
				
				DocumentData.SaveBPDToRepository(diagram, incrementRevision);

				SaveFolderDocumentData();
			} 
			catch(Exception e) 
			{
				ExceptionUtil.Instance.ShowException(e);
				Common.Logger.PMLogger.Instance.Log(e);

				DBAccess.Instance.RollbackActiveGlobalOperation();
			} 
			finally 
			{
				DBAccess.Instance.CloseGlobalOperation(); 
			}
		}

		public void SaveFolderDocumentData()
		{
			if (!(this is TFolderDocument)) 
			{
				throw new System.InvalidOperationException("document must be a hibernate object to be saved!");
			}

			// Skips the save when either id is still 0 or below.
			if (DocumentId > 0 && FolderId > 0)
				DBAccess.Instance.SaveOrUpdate(this);
		}

		/// <summary>
		/// This overload is used by all import methods
		/// </summary>
		/// <param name="folderDocumentId">
		/// folder document identifier
		/// </param>
		public static FolderDocumentData LoadFromDB(int folderDocumentId)
		{
			return (FolderDocumentData) DBAccess.Instance.Get(typeof(TFolderDocument), folderDocumentId);;
		}

		/// <summary>
		/// Prefers an existing row for the exact pair; with no unique match it returns a new,
		/// unsaved assignment.
		/// </summary>
		public static FolderDocumentData LoadFromDB(int documentId, int folderId)
		{
			if (documentId > 0 && folderId > 0)
			{
				string hql = "from " + typeof(TFolderDocument) + " fd where fd.LnFolder.FolderId = " + folderId + " and fd.LnDocument.DocumentId =" + documentId;

				IList result = DBAccess.Instance.ExecuteHibernateQuery(hql);

				// Zero or several matches both fall through to building a new object.
				if( result.Count == 1 )
					return (FolderDocumentData)result[0];
			}
			
			DocumentData ln_document = null;
			if (documentId > 0)
				ln_document = DocumentData.LoadFromDB(documentId);

			FolderData ln_folder = null;
			if (folderId > 0)
				ln_folder = FolderData.GetFolder(folderId);

			return new FolderDocumentData(ln_document, ln_folder);
		}

		/// <summary>
		/// Factory method to crate an empty FolderDocumentData
		/// </summary>
		/// <returns>
		/// Returns FolderDocumentData initialized to a TFolderDocument
		/// hibernate implementation
		/// </returns>
		public static FolderDocumentData CreateEmptyFolderDocumentData()
		{
			// The folder and document arguments arrive as null, but the TFolderDocument
			// constructor replaces them with empty transport objects.
			return new TFolderDocument(null, null, "RWD");
		}

		#endregion
		
		/// <summary>
		/// Serves hash code contract
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Hashes only the effective folder id, which Equals also compares, so a change of the
			// folder after insertion into a hashed collection loses the entry.
			int result = FolderId;
			return result;
		}

	 	/// <summary>
		/// Implements hash code equal contract
		/// </summary>
		public bool Equals(FolderDocumentData folderDocumentData)
		{
            // Equality compares only the document and the effective folder id; the hash uses the
            // folder id alone.
            if (folderDocumentData == null)
            {
                return false;
            }

            // When either side has a positive document id without a loaded document, the document
            // ids are compared instead of the documents.
            bool idOnly = (ln_document == null && documentId > 0) || (folderDocumentData.ln_document == null && folderDocumentData.documentId > 0);
            if (idOnly ? folderDocumentData.DocumentId != DocumentId : !object.Equals(folderDocumentData.DocumentData, this.DocumentData))
            {
                return false;
            }

            if (!folderDocumentData.FolderId.Equals(FolderId))
            {
            	return false;
            }
            
            return true;
		}

		/// <summary>
		/// Used by other comparision routines
		/// </summary>
		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			return Equals(obj as FolderDocumentData);
		}

	}
}
