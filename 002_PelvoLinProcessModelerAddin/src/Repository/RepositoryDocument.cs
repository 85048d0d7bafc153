using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
using PelvoLin.ProcessModeler.Addin.Repository.License;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Repository
{
	/// <summary>
	/// Wraps a Visio document and tracks it in a static registry so repository state can be looked
	/// up again from the document alone.
	/// </summary>
	public class RepositoryDocument
	{
        #region Members

		/// <summary>
		/// Shared by every instance; membership is matched by the Visio document reference, not by
		/// the wrapper object.
		/// </summary>
		private static readonly ArrayList repositoryDocuments = new ArrayList();

        private Document document;
    	private FolderDocumentData folderDocumentData;
		//the server location of the doc (can be different to the actual repository server used)
		private string repositoryServer = string.Empty;

		//set to true if the document has been opened readonly
		private bool documentReadOnly;
        private bool isCurrentlyInBackgroundTransaction;

		#endregion

        #region Constructors

        /// <summary>
		/// private constructor
		/// </summary>
		private RepositoryDocument()
		{
		}

		/// <summary>
		/// Make a repository document an fill it with all needed params
		/// </summary>
		public static RepositoryDocument Make(Document document)
		{
			// When the document is already registered, this new wrapper is returned but not
			// stored, so Get later yields the earlier wrapper instead.
			RepositoryDocument repositoryDocument = new RepositoryDocument();

			repositoryDocument.document = document;

			bool docFound = false;
			foreach (RepositoryDocument doc in repositoryDocuments)
			{
                if (doc.Document == repositoryDocument.document)
				{
					docFound = true;
					break;
				}
			}
			if (!docFound)
			{
				repositoryDocuments.Add(repositoryDocument);
			}
			return repositoryDocument;
		}

        #endregion

        #region Static

        public static RepositoryDocument ActiveDocumentInstance
		{
			get
			{
				// Returns null when the active document was never passed to Make.
				return RepositoryDocument.Get(VisioApplication.Instance.ActiveDocument);
			}
		}

		/// <summary>
		/// Get a repository document
		/// </summary>
		public static RepositoryDocument Get(Document document)
		{
			// Exceptions during the scan are logged and the method falls through to return null.
			try
			{
				foreach (RepositoryDocument repositoryDoc in repositoryDocuments)
				{
                    if (repositoryDoc.document == document)
						return repositoryDoc;
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.Log(e);
			}
			return null;
		}

        #endregion

        #region Properties

        public bool IsCurrentlyInBackgroundTransaction
        {
            get { return isCurrentlyInBackgroundTransaction; }
            set { isCurrentlyInBackgroundTransaction = value; }
        }

        #endregion

        #region Methods
        public static void Remove(Document document)
		{
			// The loop breaks right after removing, since changing the list while enumerating it
			// further would throw.
			foreach (RepositoryDocument doc in repositoryDocuments)
			{
                if (doc.document == document)
				{
					repositoryDocuments.Remove(doc);
					break;
				}
			}
		}


		public void Reset()
		{
            RepositoryServer = string.Empty;
            folderDocumentData = null;
		}

		#endregion
        
        #region Properties

        public Document Document
        {
            get { return document; }
        }

		public string RepositoryServer
		{
			get { return repositoryServer; }
			set
			{
				repositoryServer = value;
			}
		}

		public bool ReadOnly
		{
			get { return documentReadOnly; }
		}

        public DocumentData DocumentData
        {
            get
            {
                // Null when no repository folder data is attached.
                if (folderDocumentData != null)
                    return folderDocumentData.DocumentData;
                return null;
            }
        }

        public FolderDocumentData FolderDocumentData
	    {
            get { return folderDocumentData; }
            set { folderDocumentData = value; }
	    }

        /// <summary>
        /// Check if the document is currently checked out
        /// </summary>
        public bool DocumentCheckedOut
        {
            get
            {
                if (folderDocumentData != null)
                {
                    if (folderDocumentData.DocumentData == null)
                        return false;

                    // Documents under the install path are never reported as checked out and skip
                    // the repository lookup.
                    if (folderDocumentData.DocumentData.Location == DocumentLocation.History)
                        return false;
					// Each read queries the checkout user again; an empty user name means not
					// checked out.
					return new Code.Document().GetCheckoutUser(folderDocumentData.DocumentData.DocumentId) != string.Empty;
                }
                return false;
            }
        }

        /// <summary>
        /// Check if the document is currently checked out by the current user
        /// </summary>
        public bool DocumentCheckedOutByCurrentUser
        {
            get
            {
                if (folderDocumentData != null)
                {
                    if (folderDocumentData.DocumentData == null)
                        return false;

                    if (folderDocumentData.DocumentData.Location == DocumentLocation.History)
                        return false;
                    // Compares the checkout user with the licensed user name.
                    return new Code.Document().GetCheckoutUser(folderDocumentData.DocumentData.DocumentId) == License.License.Username;
                }
                return false;
            }
        }

		#endregion

        #region Repository functions
        /// <summary>
        /// Searches every registered document, not only this one; returns true once a window
        /// showing the matching document is activated.
        /// </summary>
        public bool ActivateDocument(DocumentData documentData)
        {
            foreach (RepositoryDocument repositoryDocument in repositoryDocuments)
            {
                // DocumentData is dereferenced without a null check once FolderDocumentData is
                // set.
                if (repositoryDocument.FolderDocumentData != null &&
                    repositoryDocument.FolderDocumentData.DocumentData.Equals(documentData))
                {
                    foreach (Window window in repositoryDocument.document.Application.Windows)
                    { if (window.Document == repositoryDocument.document) { window.Activate(); return true; } }
                }
            }
            return false;
        }
        public void Remove()
        {
            repositoryDocuments.Remove(this);
        }

		/// <summary>
		/// Determines if the the visio window is opened readonly
		/// </summary>
		/// <param name="hasWriteRights"></param>
		public void DetermineAccessMode(bool hasWriteRights)
		{
            // Documents without repository data stay editable.
            if (folderDocumentData == null)
            {
                this.documentReadOnly = false;
                return;
            }
			// Anything not stored in the database, such as install path documents, always opens
			// read-only.
			if (folderDocumentData.DocumentData.Location != DocumentLocation.Repository)
			{
				this.documentReadOnly = true;
				return;
			}

			//check if the document in this window has been checked out
            bool isCheckedOutByOtherUser = false;
            // A checkout by the current user keeps the document editable.
            if (DocumentCheckedOut && !DocumentCheckedOutByCurrentUser)
                isCheckedOutByOtherUser = true;
            
            // Example: write rights with no checkout gives editable; write rights while someone
            // else holds the checkout gives read-only.
            this.documentReadOnly = (!hasWriteRights) || isCheckedOutByOtherUser;
		}

        /// <summary>
        /// Check if the document is still on the repository
        /// </summary>
        public bool IsDocumentStillExisting()
        {
            // Only shows a message when the document is gone; nothing in the repository is changed
            // here.
            if (this.folderDocumentData != null && DocumentData.LoadFromDB(this.folderDocumentData.DocumentId) == null)
            {
                //it seems that this document is no longer on DB => inform the user (we don't do any db changes 
                //(eg. remove the link) at this place -> changes along these lines are done at user-level only)
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.document.lost"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"));
            }
            // Returns true even after the lost-document message.
            return true;
        }

		/// <summary>
        /// Check if the document is currently in a repostiory tranasction
		/// </summary>
        public bool IsCurrentlyInATransaction()
        {
            return TransactionManager.Instance.IsInTransaction(this);
        }
        #endregion
	}
}
