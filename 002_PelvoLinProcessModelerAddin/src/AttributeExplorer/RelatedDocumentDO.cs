/*
 * Holds a related document's metadata together with a temporary working copy of its content. The
 * content reaches the temporary file in one of two ways: GetTemporaryFileFromLocal copies the
 * local file, and UpdateInformationFromRepository writes the repository's binary content when
 * updateContent is true. Both paths then recompute an SHA-1 checksum of the temporary file so that
 * later changes can be detected. Setting TemporaryFilename to an existing file also recomputes the
 * checksum, and the checksum getter computes it lazily when none is stored.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

using System.Collections;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public class RelatedDocumentDO
    {
        // The GUID of the document
        private String guid;

		private Revision revision;

		private String description = "";

        // The document type
        private int documentType;

        // The filename
        private String filename;

        // The localFilename
        private String localFilename;
	
        // The temporary filename, used to store the document
        // locally, between opening and closing
        // the attribute editor
        private String temporaryFilename;

        // The sha1checksum, used to verify, if changes has happend to the document
        private string sha1CheckSum;

		private ArrayList folders;

		private DocumentData documentData;	

        public String GUID
        {
            set 
			{
				guid = value;
			}
            get 
			{
				return guid;
			}
        }

		public Revision Revision
		{
			set 
			{
				revision = value;
			}
			get 
			{
				return revision;
			}
		}

        public int DocumentType
        {
            set 
            {
				documentType = value;
			}
            get 
			{
				return documentType;
			}
        }

        public String Filename
        {
            set 
            {
				filename = value;
			}
            get 
			{
				return filename;
			}
        }

        public String LocalFilename
        {
            set 
            {
				localFilename = value;
			}
            get 
			{
				return localFilename;
			}
        }


        public String TemporaryFilename
        {
            set 
            {
				temporaryFilename = value;
				// When the file does not exist, the checksum stored earlier is kept rather than
				// cleared.
				if(temporaryFilename != null && File.Exists(temporaryFilename))
				{
					// Calculate a new checksum, when the temporary filename has been set
					CalculateSHA1ChecksumFromTemporaryFile();
				}
			}
            get 
			{
				return temporaryFilename;
			}
        }

		public DocumentData DocumentData
		{
			set 
			{
				documentData = value;
			}
			get 
			{
				return documentData;
			}
		}
		
        public string SHA1Checksum
		{
            set
            {
                sha1CheckSum = value;
            }
			get 
			{
                // If the temporary file is missing, the calculation stores null, so every later
                // read tries the calculation again.
                if(sha1CheckSum == null)
                {
                    CalculateSHA1ChecksumFromTemporaryFile();
                }
                return sha1CheckSum;
			}
		}

		public String Description
		{
			set 
			{
				description = value;
			}
			get 
			{
				return description;
			}
		}

		public ArrayList Folders
		{
			// The list is sorted in place, so the caller's ArrayList is reordered too. The value
			// must not be null.
			set {
				folders = value;
				folders.Sort();
			}
			get {
				return folders;
			}
		}

        public void NewGUID()
		{
            GUID = Guid.NewGuid().ToString();
		}
        
        /// <summary>
        /// Only the revision is cloned. documentData and folders are shared with the original, so
        /// changing the folder list affects both objects.
        /// </summary>
        public RelatedDocumentDO Clone() 
        {
			RelatedDocumentDO copy = new RelatedDocumentDO();
            copy.documentType = documentType;
            copy.filename = filename;
            copy.guid = guid;
            copy.localFilename = localFilename;
            copy.temporaryFilename = temporaryFilename;
            copy.description = description;
			
			if(revision != null)
			{
				copy.revision = (Revision) revision.Clone();
			}

            copy.sha1CheckSum = sha1CheckSum;
            copy.documentData = documentData;
            copy.folders = folders;
            return copy;
        }

		public bool GetTemporaryFileFromLocal()
		{
            // Clearing documentData makes UpdateInformationFromRepository(bool) do nothing for a
            // document taken from a local file.
            documentData = null;

            // Setting the property before the copy takes the checksum from whatever already exists
            // at that path; it is taken again once the copy is in place.
            TemporaryFilename = FileManagement.GetTemporaryFile(Filename, true);

            //Add to Temporary Folder
            try 
			{
				// File.Copy is called without overwrite, so it throws if the destination already
				// exists. Any failure is logged and false is returned, and TemporaryFilename stays
				// set.
				File.Copy(LocalFilename, TemporaryFilename);
				CalculateSHA1ChecksumFromTemporaryFile();
			} 
			catch(Exception ex) 
			{
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
				return false;
			}
			return true;
		}

		public bool GetTemporaryFileFromRepository(RepositoryDocument repositoryDocument)
		{
            try
            {
                // If the document or its FolderDocumentData is null, nothing is fetched and the
                // method still returns true.
                if (repositoryDocument != null && repositoryDocument.FolderDocumentData != null)
                {
                    Repository.Code.Document doc = new Repository.Code.Document();

                    // Whether the current user has the document checked out is passed to
                    // GetDocumentData along with this document's GUID and Revision.
                    bool isLatest = repositoryDocument.DocumentCheckedOutByCurrentUser;

                    DocumentData docIdentifier = doc.GetDocumentData(GUID, Revision, isLatest);
                    return GetTemporaryFileFromRepository(docIdentifier);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                return false;
            }
            return true;
		}

        public bool GetTemporaryFileFromRepository(DocumentData docIdentifier)
        {
            try
            {
                // A null docIdentifier returns true without doing any work, while an exception
                // during the update returns false.
                if (docIdentifier != null)
                {
                    UpdateInformationFromRepository(docIdentifier, true);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reuses the DocumentData stored by the last repository update. Nothing happens if none is
        /// stored.
        /// </summary>
        public void UpdateInformationFromRepository(bool updateContent)
        {
            if(this.documentData != null)
            {
                UpdateInformationFromRepository(this.documentData, updateContent);
            }
        }
		
        public void UpdateInformationFromRepository(DocumentData data, bool updateContent)
		{
			if (data == null)
			{
				return;
			}
			
			// Refresh the data value
            DBAccess.Instance.Refresh(data);

			// The data is refreshed first, so the fields copied below are read after the refresh.
			documentData = data;
			folders = data.GetAllFoldersFullName();
			
			// Set values
			if (documentData != null) 
			{
				guid = documentData.Guid;
				revision = documentData.Revision;
				description = documentData.Description;
                filename = documentData.Filename;
                documentType = documentData.Type;
			}
			
			// Content is written only when requested and binary data is present. Otherwise the
			// temporary file and the checksum are left as they were.
			if (updateContent && documentData != null && data.DocumentBinaryData != null)
			{
				// Opening with Create truncates, so a file that already exists does not keep
				// trailing bytes from earlier content.
				TemporaryFilename = FileManagement.GetTemporaryFile(Filename,true);

				FileInfo fig = new FileInfo (TemporaryFilename);
				Stream stg = fig.Open (FileMode.Create);	             
				BinaryWriter srg = new BinaryWriter (stg);  
				srg.Write (data.DocumentBinaryData.Content); 
				srg.Close ();  
				stg.Close (); 
				// The checksum is recomputed after writing, because the setter above ran before
				// the new content existed.
				CalculateSHA1ChecksumFromTemporaryFile();
			}
		}
		
        ///
        /// Calculates the checksum from the SHA1 hash class
        ///
        public void CalculateSHA1ChecksumFromTemporaryFile()
        {
            // Only calculate the hash sum, if a file is present
            if(TemporaryFilename != null && File.Exists(TemporaryFilename))
            {
                SHA1Checksum = RelatedDocumentHelper.GetSHA1CheckSum(TemporaryFilename);
            }
            else
            {
                // Storing null lets the SHA1Checksum getter try the calculation again later.
                SHA1Checksum = null;
            }
        }
    }
}
