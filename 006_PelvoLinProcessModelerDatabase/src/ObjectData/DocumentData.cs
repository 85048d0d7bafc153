/*
 * Persists process-model documents that exist in three locations: repository, history and restore.
 * It implements save, check-out, check-in and revert on top of them. A save or check-out locks a
 * repository row with a user name and the database time. The first plain save during a checkout
 * snapshots the loaded row as a restore document. A check-in that finds changes moves that
 * snapshot to history and increments the revision. Subclasses supply the location, the linked
 * repository document and the mapped collections, and database steps go through the
 * DBAccess.Instance singleton.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Exceptions;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Database.License;
using PelvoLin.ProcessModeler.Core.Exception;
using NHibernate;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    public abstract partial class DocumentData : CommonMembers, IEquatable<DocumentData>
    {
        protected string name = string.Empty;
        protected int documentId;
        protected string guid = string.Empty;
        protected int folderId;
        protected int type;
        protected string author;
        protected string version;
        protected string description;
        protected string keywords;
        protected System.DateTime createdOn;
        protected string createdBy;
        protected System.DateTime modifiedOn;
        protected string modifiedBy;
        protected string lockedBy;
        protected string filename = string.Empty;
        protected string revision_string = string.Empty;

        /// <summary>
        /// int.MaxValue marks "no icon". HasIcon tests this field, and Copy refreshes it from the
        /// source's IconId, which yields int.MaxValue when the source has no LnIcon.
        /// </summary>
        protected int iconId = int.MaxValue;
        protected IconData ln_icon;
        /// <summary>
        /// Cached parse of revision_string. The Revision getter rebuilds it whenever its string
        /// form no longer equals revision_string.
        /// </summary>
        private Revision revision;

        #region Boolean Properties

        /// <summary>
        /// History documents are always read-only. Any other document is read-only only while it is
        /// locked by a name other than the plain current user, and that includes the current user's
        /// own background lock.
        /// </summary>
        public virtual bool ReadOnly
        {
            get
            {
                if (this.Location == DocumentLocation.History)
                {
                    return true;
                }

                if (this.CheckedOut && !this.CheckedOutByCurrentUser)
                {
                    return true;
                }

                return false;
            }
        }

        public virtual bool HasIcon
        {
            get
            {
                return !(this.iconId == int.MaxValue);
            }
        }

        /// <summary>
        /// History rows never count as checked out, even when they carry a copied lockedBy value.
        /// Elsewhere any non-null lockedBy means checked out, whatever lockedOn holds.
        /// </summary>
        public virtual bool CheckedOut
        {
            get
            {
                return (this.Location != DocumentLocation.History) && (this.lockedBy != null);
            }
        }

        /// <summary>
        /// Compares lockedBy with the plain license user name, so a background lock by the same
        /// user, stored under the suffixed name, does not match here.
        /// </summary>
        public virtual bool CheckedOutByCurrentUser
        {
            get
            {
                return CheckedOut &&
                    this.lockedBy == CurrentUser;
            }
        }

        public virtual bool CheckedOutByAnotherUser
        {
            get
            {
                return CheckedOut && !CheckedOutByCurrentUser;
            }
        }


        /// <summary>
        /// True for either of the current user's two lock names. SaveToRepository relies on this so
        /// that a background lock may also save.
        /// </summary>
        public virtual bool CheckedOutByCurrentUserOrBackground
        {
            get
            {
                return CheckedOutByCurrentUserBackground || CheckedOutByCurrentUser;
            }
        }

        public virtual bool CheckedOutByCurrentUserBackground
        {
            get
            {
                return CheckedOut &&
                       this.lockedBy == CurrentUserBackground;
            }
        }

        #endregion

           
        /// <summary>
        /// Starts at DateTime.MaxValue, and the LockedOn setter ignores that value, so assigning
        /// DateTime.MaxValue never overwrites a real lock time. Null means the lock time is
        /// cleared.
        /// </summary>
        protected System.Nullable<System.DateTime> lockedOn = DateTime.MaxValue;
        
        #region Constructors

        public DocumentData()
        {
        }

        public DocumentData(DocumentData other)
        {
            // Copies the scalar fields through Copy. Copy does not touch documentId, folderId or
            // the mapped collections.
            Copy(other);
        }

        #endregion

        /// <summary>
        /// Method to create new document data.
        /// </summary>
        /// <returns></returns>
        public static DocumentData CreateEmptyDocumentData()
        {
            // The new instance is a TDocument, the class LoadFromDB uses for
            // DocumentLocation.Repository, so it fits the repository save methods below.
            return new TDocument();
        }

        public void SavePackageToRepository(bool newRevision)
        {
            // 2000 is the type code that CopyDocument and RevertDocument treat as package content,
            // so the package save forces it before the shared save path.
            this.type = 2000;
            this.SaveToRepository(null, newRevision);
        }

        public void SaveFileToRepository(bool newRevision)
        {
            // Keeps whatever type code is set and writes no diagram XML.
            this.SaveToRepository(null, newRevision);
        }

        public void SaveBPDToRepository(BPMNDiagram diagram, bool newRevision)
        {
            // A diagram is required because this path ends by writing the diagram's XML output.
            // The file and package paths pass null instead.
            if (diagram == null)
            {
                throw new System.InvalidOperationException("Inproper use of the method. BPMNDiagram must be set");
            }

            // Any type other than 1000 or 1001 is reset to 1000. Both values lie in the 1000–1999
            // range that CopyDocument copies as binary content.
            if (this.type != 1000 && this.type != 1001)
            {
                this.type = 1000;
            }
            this.SaveToRepository(diagram, newRevision);
        }

        private void SaveToRepository(BPMNDiagram diagram, bool newRevision)
        {
            // Only repository documents are saved here. History and restore rows are created
            // through CopyDocument.
            if (this.Location != DocumentLocation.Repository)
            {
                throw new System.InvalidOperationException("Inproper use of the method. This applies only for current documents");
            }

            // A document with id 0 or less skips the lock check. An existing one may be saved only
            // when unlocked or locked under one of the current user's two names, otherwise
            // CheckedOutByAnotherUserException is thrown.
            if (this.documentId > 0 && this.CheckedOut && !this.CheckedOutByCurrentUserOrBackground)
            {
                throw new CheckedOutByAnotherUserException();
            }

            // existing document
            if (this.documentId > 0)
            {
                // Creates the history or restore copy from the row loaded by id. It runs before
                // this instance's values are written by SaveOrUpdateDocumentData.
                SaveExistingDocument(newRevision);
            }

            // A new-revision save releases the lock and ends the edit. A plain save takes or
            // renews the lock for the plain current user with the database clock, so the document
            // stays checked out.
            if (newRevision)
            {
                Unlock();
            }
            else
            {
                Lock();
            }

            // Writes the document row together with its binaries, packages and package processes.
            SaveOrUpdateDocumentData();

            if (diagram != null)
            {
                // Diagram XML is written only after the document rows, and only on the BPD path.
                XmlOutputHelper helper = new XmlOutputHelper();
                helper.SaveXmlOutput(this, diagram);
            }
        }

        private void SaveExistingDocument(bool newRevision)
        {
            // For a new revision, the previous state goes to history: the restore snapshot if one
            // exists, which is then deleted, otherwise a copy of the loaded row. A plain save
            // creates a restore snapshot only when none exists, so later saves in the same
            // checkout keep the first snapshot.
            DocumentData existingDoc = DocumentData.LoadFromDB(this.Location, this.DocumentId);
            if (newRevision)
            {
                if (existingDoc.RestoreDocumentData != null)
                {
                    existingDoc.RestoreDocumentData.CopyDocument(DocumentLocation.History);
                    existingDoc.RestoreDocumentData.DeleteDocument();
                }
                else
                {
                    existingDoc.CopyDocument(DocumentLocation.History);
                }
            }
            else if (newRevision == false && existingDoc.RestoreDocumentData == null)
            {
                existingDoc.CopyDocument(DocumentLocation.Restore);
            }
            // clean up old references
            DBAccess.Instance.Evict(existingDoc);
        }

        public void RemoveFromRepository()
        {
            // Finds the current repository documents sharing this Guid, deletes those on this
            // revision's branch or a sub-branch with their history and restore rows, and then
            // deletes this document the same way.
            DocumentQuery mDocumentQuery = new DocumentQuery();
            IList documents = mDocumentQuery.GetCurrentDocumentDatasByGuidQuery(this.Guid);
            foreach (DocumentData document in documents)
            {
                // Documents with the same Guid on unrelated branches are left in place.
                if (this.Revision.IsSameBranchOrSubBranch(document.Revision))
                {
                    DeleteDocument(document);
                }
            }
            DeleteDocument(this);
        }

        private static void DeleteDocument(DocumentData documentData)
        {
            // Children go first: all history rows, then all restore rows, then the document
            // itself.
            foreach (DocumentData history in documentData.HistoryDocuments)
            {
                DBAccess.Instance.Delete(history);
            }
            foreach (DocumentData restore in documentData.RestoreDocuments)
            {
                DBAccess.Instance.Delete(restore);
            }
            DBAccess.Instance.Delete(documentData);
        }

        public void CheckInDocument()
        {
            // A global operation is opened, and later closed or rolled back, only when none is
            // already running. Inside an outer operation, commit and rollback are left to the
            // caller; CheckOutDocument and RevertDocument follow the same rule.
            bool transaction = !DBAccess.Instance.GlobalOperationIsRunning;
            if (transaction)
            {
                DBAccess.Instance.BeginGlobalOperation();
            }
            DocumentData repDocument;
            try
            {
            // Loads the document by this instance's location and id and refreshes it from the
            // database before comparing it with its restore snapshot.
            repDocument = DocumentData.LoadFromDB(this.Location, this.DocumentId);
            repDocument.RefreshDocument();

            // Check for modifications
            if (repDocument.RestoreDocumentData != null)
            {
                // Document has been changed from the original one to there is a restore document
                if (DatabaseHelper.HasDocumentChanged(repDocument, repDocument.RestoreDocumentData))
                {
                    // Change revision data
                    repDocument.IncrementRevision();

                    // copy a new history document 
                    repDocument.RestoreDocumentData.CopyDocument(DocumentLocation.History);
                }

                // delete old restore document to prepare a new one
                foreach (object restoreDocument in repDocument.RestoreDocuments)
                {
                    // Every restore row is deleted, even when no change was found, so the next
                    // checkout starts without a snapshot.
                    DBAccess.Instance.Delete(restoreDocument);
                }
            }

            // Unlock the document to make it available again 
            repDocument.Unlock();

            // A single SaveOrUpdate persists both the cleared lock and any incremented revision.
            DBAccess.Instance.SaveOrUpdate(repDocument);
            }
            catch
            {
                // On any exception, an operation this method opened is rolled back and the
                // original exception is rethrown.
                if (transaction)
                {
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                }
                throw;
            }

            if (transaction)
            {
                // An error recorded on the operation without an exception still rolls it back and
                // surfaces as RepositoryException. On success, the document is refreshed after
                // closing.
                if (DBAccess.Instance.GlobalOperationErrorOccured)
                {
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                    throw new RepositoryException();
                }
                else
                {
                    DBAccess.Instance.CloseGlobalOperation();
                    DBAccess.Instance.Refresh(repDocument);
                }
            }
        }

        private void Lock()
        {
            // Always uses the plain current user name and the database clock rather than the local
            // one.
            this.LockedBy = CurrentUser;
            this.LockedOn = DBAccess.Instance.GetDBTime();
        }

        private void Unlock()
        {
            // Both lock fields are cleared; the LockedOn setter accepts null.
            this.LockedBy = null;
            this.LockedOn = null;
        }

        /// <summary>
        /// Copies relations to corresponding elements and atttributes
        /// </summary>
        /// <param name="sourceDocument"></param>
        public void CopyElementRelation(DocumentData sourceDocument)
        {
            // depending on type of document: target location known
            if (this.Location == DocumentLocation.Repository)
            {
                ((TDocument)this).CopyRelations(sourceDocument);
            }
            // Each location casts to its own concrete class, matching LoadFromDB: TDocument for
            // Repository, TDocumentHi for History and TDocumentRe for Restore. Any other location
            // copies nothing.
            if (this.Location == DocumentLocation.History)
            {
                ((TDocumentHi)this).CopyRelations(sourceDocument);
            }
            if (this.Location == DocumentLocation.Restore)
            {
                ((TDocumentRe)this).CopyRelations(sourceDocument);
            }
        }

        public void CheckOutDocumentByCurrentUser()
        {
            // Foreground lock under the plain license user name.
            CheckOutDocument(CurrentUser);
        }

        public void CheckOutDocumentByCurrentUserBackground()
        {
            // Lock under the suffixed background name. Saving is allowed under it, while ReadOnly
            // still reports true.
            CheckOutDocument(CurrentUserBackground);
        }

        public void CheckOutDocument(string username)
        {
            bool transaction = !DBAccess.Instance.GlobalOperationIsRunning;
            if (transaction)
            {
                DBAccess.Instance.BeginGlobalOperation();
            }

            // Overwrites any existing lock without checking who holds it, so callers must decide
            // whether the document may be taken.
            this.LockedBy = username;
            this.LockedOn = DBAccess.Instance.GetDBTime();
            DBAccess.Instance.Update(this);

            if (transaction)
            {
                // A recorded error rolls back an operation opened here and throws
                // RepositoryException; otherwise the operation is closed.
                if (DBAccess.Instance.GlobalOperationErrorOccured)
                {
                    DBAccess.Instance.RollbackActiveGlobalOperation();
                    throw new RepositoryException();
                }
                else
                {
                    DBAccess.Instance.CloseGlobalOperation();
                }
            }
        }

        public static void CheckOutDocumentByCurrentUser(int documentId)
        {
            CheckOutDocument(documentId, CurrentUser);
        }

        public static void CheckOutDocumentByCurrentUserBackground(int documentId)
        {
            CheckOutDocument(documentId, CurrentUserBackground);
        }

        public static void CheckOutDocument(int documentId, string username)
        {
            // Always loads from the repository table and refreshes before locking. Evict is then
            // called on the loaded instance.
            DocumentData existingDoc = DocumentData.LoadFromDB(documentId);
            existingDoc.CheckOutDocument(username);
            // clean up old references
            DBAccess.Instance.Evict(existingDoc);
        }

        private static string CurrentUser
        {
            get
            {
                // This license user name is the identity stored in lockedBy and compared by every
                // checked-out property.
                return License.License.Username;
            }
        }

        private static string CurrentUserBackground
        {
            get
            {
                // Example: for license user U this yields "U (background)", a distinct lockedBy
                // value. CheckedOutByCurrentUser is therefore false for a background lock, while
                // CheckedOutByCurrentUserBackground is true.
                return CurrentUser + " (background)";
                
            }
        }

        /// <summary>
        /// Reverts a changed repository document.
        /// A changed repository document must be checked out by the current user.
        /// The changes are discarded and the state of the document before the CheckOut command is
        /// recovered by means of the restore document attribute.
        /// In case such an attribute does not exist, due to forming the restore document only
        /// after the first change, the repository document is simply checked back in.
        /// </summary>
        public DocumentData RevertDocument()
        {
            // Read before anything changes. The restore row is the snapshot made by the first
            // plain save during the checkout.
            DocumentData restoredDocument = RestoreDocumentData;

            // Only the current user's foreground lock is reverted. A background lock, another
            // user's lock or an unlocked document returns this instance unchanged.
            if (CheckedOutByCurrentUser)
            {
                bool transaction = !DBAccess.Instance.GlobalOperationIsRunning;
                if (transaction)
                {
                    DBAccess.Instance.BeginGlobalOperation();
                }

                try
                {
                    // document has been changed and there is a restore document available
                    if (restoredDocument != null)
                    {
                        // get rid of depending data to let hibernate handle the saving 
                        // of asssociations properly
                        this.CleanUpDependencies();

                        // restore document data
                        this.Copy(restoredDocument);

                        // restore relations between document and elements
                        this.CopyElementRelation(restoredDocument);

                        // restore content (binary data or package):
                        // Copy data and move instances
                        if (this.Type == 2000)
                        {
                            // Type 2000 takes package content from the restore row onto this
                            // document; every other type takes its binary content.
                            DocumentPackageData binaryData = restoredDocument.DocumentPackageData;
                            binaryData.CopyPackageData(this);
                        }
                        else
                        {
                            DocumentBinaryData binaryData = restoredDocument.DocumentBinaryData;
                            binaryData.CopyBinaryData(this);
                        }
                        // The restore row is deleted and the session flushed before this document
                        // is updated, so no snapshot remains after the revert.
                        DBAccess.Instance.Delete(restoredDocument);
                        DBAccess.Instance.FlushSession();

                        // This return still runs the finally block below, which closes or rolls
                        // back an operation opened here.
                        DBAccess.Instance.Update(this);
                        // document will be checked in by saving it...
                        // between those steps: clean and save
                        return this;
                    }
                    else
                    {
                        // document has not been changed during the checked out phase
                        // check in again, by resetting the lock properties
                        this.LockedBy = null;
                        this.LockedOn = null;

                        // Without a snapshot there is nothing to undo, so only the cleared lock is
                        // written.
                        DBAccess.Instance.Update(this);
                        DBAccess.Instance.FlushSession();
                    }
                }
                finally
                {
                    if (transaction)
                    {
                        // A recorded error rolls back and throws RepositoryException from the
                        // finally block, also on the path that returned early above.
                        if (DBAccess.Instance.GlobalOperationErrorOccured)
                        {
                            DBAccess.Instance.RollbackActiveGlobalOperation();
                            throw new RepositoryException();
                        }
                        else
                        {
                            DBAccess.Instance.CloseGlobalOperation();
                        }
                    }
                }
            }
            return this;
        }


        #region IDatabaseData Member

        /// <summary>
        /// Clean up all references from repository document:
        /// Release all children refers and used binary and package data
        /// </summary>
        private void CleanUpDependencies()
        {
            // only possible if document is in repository
            if (this.Location != DocumentLocation.Repository)
            {
                // History and restore rows keep their dependencies.
                return;
            }

            // Element, attribute and element-reference rows are removed first, then the binary and
            // package content, then every package-process row.
            RemoveElementRelation();

            DBAccess.Instance.Delete(this.DocumentBinaryData);
            DBAccess.Instance.Delete(this.DocumentPackageData);

            foreach (object p in PackageProcesses)
            {
                DBAccess.Instance.Delete(p);
            }

            // Flushes the deletes, then updates and refreshes this instance from the database
            // before RevertDocument copies the snapshot back onto it.
            DBAccess.Instance.FlushSession();
            DBAccess.Instance.Update(this);
            DBAccess.Instance.Refresh(this);
        }

        private void DeleteDocument()
        {
            // Deletes only this row. SaveExistingDocument calls it on a restore snapshot after
            // copying that snapshot to history.
            DBAccess.Instance.Delete(this);
        }

        public void Copy(DocumentData other)
        {
            // Only scalar values are copied; documentId, folderId, the cached Revision and the
            // mapped collections keep their values. Guid, type and creation data come straight
            // from a TDocument source, and from its linked LnDocument for any other source.
            this.name = other.Name;
            this.ln_icon = other.LnIcon;
            this.author = other.Author;
            this.version = other.Version;
            this.filename = other.Filename;
            this.description = other.Description;
            this.keywords = other.Keywords;
            this.iconId = other.IconId;
            this.revision_string = other.RevisionString;
            if (other is TDocument)
            {
                this.guid = other.Guid;
                this.type = other.Type;
                this.createdOn = other.CreatedOn;
                this.createdBy = other.CreatedBy;
            }
            else
            {
                this.type = other.LnDocument.Type;
                this.guid = other.LnDocument.Guid;
                this.createdOn = other.LnDocument.CreatedOn;
                this.createdBy = other.LnDocument.CreatedBy;
            
            }
            this.modifiedOn = other.ModifiedOn;
            this.modifiedBy = other.ModifiedBy;
            // Written to the field directly, bypassing the LockedOn setter, so a source holding
            // DateTime.MaxValue passes that value on.
            this.lockedOn = other.LockedOn;
            this.lockedBy = other.LockedBy;
        }

        public abstract TDocument LnDocument { get; set; }

        public virtual int DocumentId
        {
            get { return documentId; }
            set { documentId = value; }
        }

        public virtual int Type
        {
            get { 
                // Only repository rows report their own type field. Other locations report the
                // linked repository document's type, so a value set there is not what the getter
                // returns.
                if (this.Location == DocumentLocation.Repository) 
                {
                    return type;
                }
                else
                {
                    return this.LnDocument.Type;
                }
            }
            set { type = value; }
        }

        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        public virtual string Guid
        {
            get 
            {
                // Whenever LnDocument is set, at any location, its guid field wins; the local
                // field is used only without a link.
                if (this.LnDocument != null)
                {
                    return this.LnDocument.guid;
                }
                else
                {
                    return this.guid;
                }
            }
            set { guid = value; }
        }

        public virtual string Author
        {
            get { return author; }
            set { author = value; }
        }

        public virtual string Version
        {
            get { return version; }
            set { version = value; }
        }

        public virtual string RevisionString
        {
            get { return revision_string; }
            set { revision_string = value; }
        }

        public virtual string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }

        public virtual string Keywords
        {
            get { return keywords; }
            set { keywords = value; }
        }

        public virtual int IconId
        {
            get
            {
                // Read from the attached icon, not from the iconId field, so it can disagree with
                // HasIcon until Copy runs. Returns int.MaxValue when no icon is attached.
                if (LnIcon == null)
                {
                    return int.MaxValue;
                }
                return this.LnIcon.IconId;
            }
        }

        public virtual System.DateTime CreatedOn
        {
            get { return createdOn; }
            set { createdOn = value; }
        }

        public virtual string CreatedBy
        {
            get { return createdBy; }
            set { createdBy = value; }
        }

        public override System.DateTime ModifiedOn
        {
            get { return modifiedOn; }
            set { modifiedOn = value; }
        }

        public override string ModifiedBy
        {
            get { return modifiedBy; }
            set { modifiedBy = value; }
        }

        public virtual System.Nullable<System.DateTime> LockedOn
        {
            get { return lockedOn; }
            set
            {
                // Null or tmp value:
                if (value == null || value != System.DateTime.MaxValue)
                {
                    lockedOn = value;
                }
            }
        }

        public virtual string LockedBy
        {
            get { return lockedBy; }
            set { lockedBy = value; }
        }

        public IList Elements
        {
            // Each public list passes its mapped lazy collection, supplied by the subclass through
            // the abstract Lazy property, to DBAccess.Instance.Initialize together with this
            // document before returning it.
            get { return DBAccess.Instance.Initialize(this, LazyElementList); }
        }

        protected abstract IList LazyElementList { get; set; }

        public IList Attributes
        {
            get { return DBAccess.Instance.Initialize(this, LazyAttributeList); }
        }

        protected abstract IList LazyAttributeList { get; set; }

        public IList Binaries
        {
            get { return DBAccess.Instance.Initialize(this, LazyBinaryList); }
        }

        protected abstract IList LazyBinaryList { get; set; }

        public IList ElementReferences
        {
            get { return DBAccess.Instance.Initialize(this, LazyElementRefList); }
        }

        protected abstract IList LazyElementRefList { get; set; }


        public IList Packages
        {
            get { return DBAccess.Instance.Initialize(this, LazyPackageList); }
        }

        protected abstract IList LazyPackageList { get; set; }

        public IList FolderDocuments
        {
            get { return DBAccess.Instance.Initialize(this, LazyFolderDocumentList); }
        }

        protected abstract IList LazyFolderDocumentList { get; set; }

        public IList PackageProcesses
        {
            get { return DBAccess.Instance.Initialize(this, LazyPackageProcessList); }
        }

        protected abstract IList LazyPackageProcessList { get; set; }

        public IList HistoryDocuments
        {
            get { return DBAccess.Instance.Initialize(this, LazyHistoryDocumentsList); }
        }

        protected abstract IList LazyHistoryDocumentsList { get; set; }


        public IList RestoreDocuments
        {
            get { return DBAccess.Instance.Initialize(this, LazyRestoreDocumentsList); }
        }

        protected abstract IList LazyRestoreDocumentsList { get; set; }

        public DocumentData RestoreDocumentData
        {
            get
            {
                // Only the first restore row is used; CheckInDocument deletes all of them.
                if (this.RestoreDocuments.Count > 0)
                {
                    return (DocumentData)this.RestoreDocuments[0];
                }
                return null;
            }
        }

        public DocumentBinaryData DocumentBinaryData
        {
            get
            {
                // Zero rows give null, one row gives that row, and more than one throws
                // InvalidOperationException.
                if (this.Binaries.Count > 1)
                {
                    throw new InvalidOperationException("The document has more than one document binary. Check the code!");
                }
                else if (this.Binaries.Count == 1)
                {
                    return (DocumentBinaryData)this.Binaries[0];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                DocumentBinaryData temp = (DocumentBinaryData)value;
                // The back-link is set before the count check, so the passed object points here
                // even when the add is refused. An existing binary must be changed in place rather
                // than replaced.
                temp.LnDocument = this;
                if (Binaries.Count == 0)
                {
                    Binaries.Add(temp);
                }
                else
                {
                    throw new InvalidOperationException("Use the existing binary data, instead of new transistent object!");
                }
            }
        }

        public DocumentPackageData DocumentPackageData
        {
            get
            {
                // Unlike DocumentBinaryData, more than one package row gives null rather than an
                // exception.
                if (this.Packages.Count == 1)
                {
                    return (DocumentPackageData)this.Packages[0];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                DocumentPackageData temp = (DocumentPackageData)value;
                temp.LnDocument = this;
                if (this.Packages.Count == 0)
                {
                    this.Packages.Add(temp);
                }
                else
                {
                    throw new InvalidOperationException("Use the existing package data, instead of new transistent object!");
                }
            }
        }

        public virtual IconData LnIcon
        {
            get
            {
                return ln_icon;
            }
            set
            {
                ln_icon = value;
            }
        }
        #endregion

        /// <summary>
        /// Creates a new instance at the given location and copies all data from this instance to it.
        /// Be carefull this two methods are different:
        /// public DocumentData CopyDocument...
        /// public void Copy..
        /// Creates new instance!!!
        /// </summary>
        /// <param name="destination"></param>
        /// <returns></returns>
        public DocumentData CopyDocument(DocumentLocation destination)
        {
            // The new row is built from the instance loaded by this document's location and id.
            DocumentData source = DocumentData.LoadFromDB(this.Location, this.DocumentId);
            DocumentData target;
            // A repository target gets its icon looked up by IconId. Restore builds a TDocumentRe,
            // and any other destination builds a TDocumentHi.
            if (destination == DocumentLocation.Repository)
            {
                target = new TDocument(source);
                // need to attach it manually, because not a transient 
                // instance of the icon is attached
                target.LnIcon = (new DocumentIcon().GetIconData(this.IconId));
            }
            else if (destination == DocumentLocation.Restore)
            {
                target = new TDocumentRe(source);
            }
            else
            {
                target = new TDocumentHi(source);
            }
            
            // The target is saved before its content is copied onto it.
            DBAccess.Instance.Save(target);

            // Content follows the type code: 1000–1999 copies binary data, 2000 copies package
            // data, and any other type copies no content. Example: a diagram saved by
            // SaveBPDToRepository has type 1000, so its binary is copied.
            if (this.Type >= 1000 && this.Type <= 1999)
            {
                DocumentBinaryData binaryData = source.DocumentBinaryData;
                binaryData.CopyBinaryData(target);
            }
            else if (this.Type == 2000)
            {
                DocumentPackageData packageData = source.DocumentPackageData;
                packageData.CopyPackageData(target);
            }

            // The session is flushed so the copies are written before the source is evicted.
            DBAccess.Instance.FlushSession();
            // clean up old references
            DBAccess.Instance.Evict(source);

            return target;
        }

        public static DocumentData LoadFromDB(DocumentLocation location, int documentId)
        {
            // Stays null for any location other than Repository, History or Restore.
            DocumentData doc = null;

            if (location == DocumentLocation.Repository)
            {
                doc = (DocumentData)DBAccess.Instance.Get(typeof(TDocument), documentId);
            }
            else if (location == DocumentLocation.History)
            {
                doc = (DocumentData)DBAccess.Instance.Get(typeof(TDocumentHi), documentId);
            }
            else if (location == DocumentLocation.Restore)
            {
                doc = (DocumentData)DBAccess.Instance.Get(typeof(TDocumentRe), documentId);
            }

            return doc;

        }

        public int FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }

        public virtual string DisplayLockedOn
        {
            get
            {
                // Empty only when lockedOn is null. A document still holding the initial
                // DateTime.MaxValue shows that date, and any value ends with ", " for use as a
                // prefix.
                if (!lockedOn.HasValue)
                {
                    return string.Empty;
                }

                return lockedOn.Value.ToShortDateString() + " " + lockedOn.Value.ToShortTimeString() + ", ";
            }
        }

        #region Additional properties

        public virtual int CompareRevision(DocumentData other)
        {
            // Convert.ToInt16('9') is 57, so a checked-out side gets ".58" appended. When both
            // revisions print the same, the checked-out one compares greater because the other
            // string is its prefix. The comparison is culture-aware string ordering, not numeric.
            string thisRevString = new Revision(this.RevisionString).ToString();
            if (this.CheckedOut)
            {
                // make sure that always the checked out document is the highest revision
                thisRevString = thisRevString + "." + (Convert.ToInt16('9') + 1);
            }
            string otherRevString = new Revision(other.RevisionString).ToString();
            if (other.CheckedOut)
            {
                // make sure that always the checked out document is the highest revision
                otherRevString = otherRevString + "." + (Convert.ToInt16('9') + 1);
            }
            return string.Compare(thisRevString, otherRevString);
        }

        public virtual string RevisionAsString
        {
            get
            {
                // The open form applies only to a repository document that is checked out and is
                // not a ReferencingDocumentData; every other case uses the closed form.
                Revision revision = new Revision(this.RevisionString);
                bool checkedOut = false;
                // templates are not checked out (and thus the revision won't be incremented)
                // the edit link must be subtracted, else it will be doubled
                if (!(this is ReferencingDocumentData) && 
                    this.Location == DocumentLocation.Repository &&
                    this.CheckedOut)
                {
                    checkedOut = true;
                }

                return GetRevisionAsString(revision, checkedOut);
            }
        }

        public Revision Revision 
        { 
            get 
            {
                // Rebuilds the cached Revision whenever its ToString no longer equals
                // revision_string, so a direct write to RevisionString takes effect on the next
                // read.
                if (this.revision == null || this.revision.ToString() != this.revision_string)
                {
                    this.revision = new Revision(this.revision_string);
                }
                return this.revision;
            } 
            set
            {
                this.revision = value;

                // Assigning null clears revision_string as well.
                if (this.revision != null)
                {
                    this.revision_string = this.revision.ToString();
                }
                else
                {
                    this.revision_string = null;
                }
            }
        }

        public void IncrementRevision()
        {
            // Creates the cache only when none exists, then increments it and writes the new
            // string back. CheckInDocument calls this only when the restore snapshot differs from
            // the repository row.
            if (this.revision == null)
            {
                this.revision = new Revision(revision_string);
            }
            this.revision.Increment();
            this.revision_string = revision.ToString();
        }

        /// <summary>
        /// Returns the FolderDocumentData object for the document either corresponding
        /// to the document in which the folder id matches the property FolderId or if null
        /// the first one available.
        /// </summary>
        public FolderDocumentData FolderDocumentData
        {
            get 
            {
                // Branches in order: FolderId 0 or below throws. A positive FolderId other than
                // int.MaxValue with no links builds a new link to the folder loaded by id, and
                // int.MaxValue builds a link without a folder. Otherwise the matching link is
                // returned, or null. Example: FolderId 7 with links for folders 3 and 7 returns
                // the second.
                if (this.FolderId <= 0)
                {
                    throw new NullReferenceException("FolderDocumentData has not been initialized, make sure the FolderId property is set!");
                }
                else if (this.FolderId != int.MaxValue && this.FolderDocuments.Count == 0)
                {
                    return new FolderDocumentData(this, FolderData.GetFolder(this.FolderId));
                }
                else if (this.FolderId == int.MaxValue)
                {
                    // no folder is available: zero item
                    return new FolderDocumentData(this, (FolderData)null);
                }
                else
                {
                    foreach (FolderDocumentData item in this.FolderDocuments)
                    {
                        if (item.FolderId == this.FolderId)
                        {
                            return item;
                        }
                    }
                    return null;
                }
            }
        }

        public bool IsShared
        {
            // More than one folder link means the document is listed in several folders.
            get { return FolderDocuments.Count > 1; }
        }

        #endregion




        public static string GetRevisionAsString(Revision revision, bool openRevision)
        {
            string checkInfo;
            if (openRevision)
            {
                // The localized template's "{0}" is replaced by the revision's display form. The
                // open and closed cases differ only in the resource key.
                checkInfo = ((PelvoLin.ProcessModeler.Common.Localization.ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pmr.filename.information.open").Replace("{0}", revision.DisplayRevision);
            }
            else
            {
                checkInfo = ((PelvoLin.ProcessModeler.Common.Localization.ResourceHelper)CoreResourceHelper.Instance).GetStringValue("pmr.filename.information.closed").Replace("{0}", revision.DisplayRevision);
            }
            return checkInfo;
        }

        public override string ToString()
        {
            // Location is included because equality also depends on it; the same id can denote
            // different rows in different locations.
            return this.Name + ", Revision: " + this.RevisionAsString + ", Location: " + this.Location + ", LocalId: " + this.documentId;
        }

        public virtual void SaveDocumentData()
        {
            // Saves the document before its binaries and packages, each of which saves itself.
            // Package processes are not saved here, unlike in SaveOrUpdateDocumentData.
            DBAccess.Instance.Save(this);
            foreach (DocumentBinaryData item in this.Binaries)
            {
                item.Save();
            }
            foreach (DocumentPackageData item in this.Packages)
            {
                item.Save();
            }
        }

        public virtual void SaveOrUpdateDocumentData()
        {
            // The document goes first, then its binaries, packages and package processes, all
            // through SaveOrUpdate so new and existing rows share one path.
            DBAccess.Instance.SaveOrUpdate(this);
            foreach (DocumentBinaryData item in this.Binaries)
            {
                DBAccess.Instance.SaveOrUpdate(item);
            }
            foreach (DocumentPackageData item in this.Packages)
            {
                DBAccess.Instance.SaveOrUpdate(item);
            }
            foreach (PackageProcessData item in this.PackageProcesses)
            {
                DBAccess.Instance.SaveOrUpdate(item);
            }
        }

        /// <summary>
        /// Return all folders as a List object.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAllFolders()
        {
            ArrayList folders = new ArrayList();
            // Folders are returned in the order of the FolderDocuments links.
            foreach (FolderDocumentData folderDocumentData in this.FolderDocuments)
            {
                folders.Add(folderDocumentData.FolderData);
            }
            return folders;
        }

        /// <summary>
        /// Return a list of the full name of all folders this document belongs to.
        /// </summary>
        /// <returns></returns>
        public ArrayList GetAllFoldersFullName()
        {
            ArrayList folderNames = new ArrayList();
            foreach (FolderData folderData in GetAllFolders())
            {
                folderNames.Add(folderData.FullName);
            }
            return folderNames;
        }

        /// <summary>Reloads the document by its document ID to make sure all data is up-to-date.
        /// This method can be used to work around NHibernate optimisation issues that create object
        /// references without any data being loaded. The document is reloaded and any references to 
        /// it are updated accordingly. This method can be used to avoid entirely flushing the session.</summary>
        public static DocumentData LoadFromDB(int documentId)
        {
            // Always reads the repository table, whatever location the caller has in mind, and
            // refreshes the result from the database.
            DocumentData doc = (DocumentData)DBAccess.Instance.Get(typeof(TDocument), documentId);
            DBAccess.Instance.Refresh(doc);
            return doc;
        }

        public abstract DocumentLocation Location { get; }

        /// <summary>Deletes the rows of the document's elements, attributes and element references.</summary>
        public abstract void RemoveElementRelation();

        public abstract int LocalId { get; }

        public abstract int ForeignId { get; }

        /// <summary>Overridden GetHashCode method.</summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Uses the same fields as Equals, documentId and Location, so equal documents have
            // equal hash codes.
            int hash = this.documentId;
            
            // Example: documentId 5 gives 145 plus the numeric value of Location, so rows with id
            // 5 at two locations hash apart whenever their Location values differ.
            hash = 29 * hash + (int)this.Location;
            return hash;
        }

        /// <summary>Test object for equality. Two document data instances are equal if they have the same documentId and location.</summary>
        /// <param name="documentData">The document data to test.</param>
        /// <returns>true if the instances are equal, false otherwise.</returns>
        public bool Equals(DocumentData documentData)
        {
            if (documentData == null)
            {
                return false;
            }

            // Only id and location count. Two unsaved documents with id 0 at the same location are
            // equal, whatever their names or Guids.
            if (documentId == documentData.documentId &&
                this.Location == documentData.Location)
            {
                return true;
            }

            return false;
        }

        /// <summary>Overridden Equals method.</summary>
        /// <param name="obj">Object to test for equality.</param>
        /// <returns>The test result.</returns>
        public override bool Equals(object obj)
        {
            // Reference equality short-circuits. Anything that is not a DocumentData, null
            // included, reaches the typed Equals as null and gives false.
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as DocumentData);
        }

        /// <summary>Reloads the state of the document instance from the database.</summary>
        public void RefreshDocument()
        {
            DBAccess.Instance.Refresh(this);
        }

        /// <summary>Tests whether the document exists in the database.</summary>
        /// <returns>true if it exists, false otherwise.</returns>
        public bool Exists()
        {
            // Builds the SQL from the location's table name and the id, and treats any non-null
            // result as an existing row.
            string s = "select id_document from " + TableNames.GetDocumentTableName(this.Location) + " where id_document = " + documentId;
            return (DBAccess.Instance.ExecuteSimpleQuery(s) != null);
        }
    }
}
