/*
 * Runs Hibernate-style queries through the DBAccess singleton for folders, documents, the
 * folder-document link rows (TFolderDocument) and the folder-group link rows. Most methods build a
 * query string whose entity name comes from typeof(...), put named parameters in a Hashtable keyed
 * to match the ":name" placeholders, and pass both to ExecuteParametarizedQuery, which returns an
 * IList. Link rows carry a Grants string, and several methods read, update, move or delete those
 * rows by folder and document id. The move and insert helpers call HasFolderDocumentRelation
 * first, and the move also calls GetFolderDocumentGrantsQuery and
 * DeleteFolderDocumentRelationQuery. The class has no fields, so its methods share no state and
 * can be called in any order.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
    /// <summary>
    /// Summary description for FolderQuery.
    /// </summary>
    public class FolderQuery
    {
        #region GetReferencedDocumentsQuery

        /// <summary>
        /// GetReferencedDocumentsQuery
        /// </summary>
        public IList GetReferencedDocumentsQuery(FolderData folder)
        {
            // Concatenating typeof(TDocument) puts the type's full name in the query as the entity
            // name. The inner join keeps only documents that have at least one link row pointing
            // at the given folder.
            string query = "from " + typeof(TDocument) + " d inner join d.LazyFolderDocumentList fd" 
                   + " where fd.LnFolder = :folder";

            IDictionary parameters = new Hashtable();
            parameters.Add("folder", folder);
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }

        #endregion

        #region GetUnreferencedDocumentsQuery

        /// <summary>
        /// GetUnreferencedDocumentsQuery
        /// </summary>
        public IList GetUnreferencedDocumentsQuery()
        {
            // The left outer join keeps documents with no link rows, and the null test on the
            // folder then leaves only those. So the result is every document that sits in no
            // folder at all.
            string query = "from " + typeof(TDocument) + " d left outer join d.LazyFolderDocumentList fd" 
                   + " where fd.LnFolder is null";

            // There are no placeholders, so the query goes to the plain execute method without a
            // parameter table.
            return DBAccess.Instance.ExecuteHibernateQuery(query);
        }

        #endregion

        #region GetFolderDatasQuery

        /// <summary>
        /// GetFolderDatasQuery
        /// </summary>
        public IList GetFolderDatasQuery(int documentId)
        {
            string query = "from " + typeof(TFolder) + " f inner join f.LazyFolderDocumentList fd";
            query += " where fd.LnDocument = :ln_document";

            IDictionary parameters = new Hashtable();
            // The parameter is a TDocument built from the id alone, so the match is made on the
            // link's document reference.
            parameters.Add("ln_document", new TDocument(documentId));
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        #endregion

        #region IsShared
        /// <summary>
        /// Counts the link rows for the document and returns true only for two or more, meaning the
        /// document sits in more than one folder. One row, no rows or a null list all give false.
        /// </summary>
        public bool IsShared(int documentId)
        {
            string query = "from " + typeof(TFolderDocument) + " fd where fd.LnDocument = :document";
            IDictionary parameters = new Hashtable();
            parameters.Add("document", new TDocument(documentId));
            IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
            if (datas != null && datas.Count > 1)
                return true;
            return false;
        }
        #endregion

        #region GetFolderDataQuery

        /// <summary>
        /// GetFolderDataQuery
        /// </summary>
        public FolderData GetFolderDataQuery(int folderId)
        {
            // Loads the folder by primary key. The cast throws if the object returned is not a
            // FolderData.
            return (FolderData)DBAccess.Instance.Get(typeof(TFolder), folderId);        
        }
        
        #endregion

        #region GetRootFolderDataQuery

        /// <summary>
        /// GetRootFolderDataQuery
        /// </summary>
        public IList GetRootFolderDataQuery()
        {
            // Root folders are the ones whose parent reference is null.
            string query = "from " + typeof(TFolder) + " f where f.LnParent is null";

            return  DBAccess.Instance.ExecuteHibernateQuery(query);        
        }
        
        #endregion

        #region GetChildFolderDatasQuery

        /// <summary>
        /// GetChildFolderDatasQuery
        /// </summary>
        public IList GetChildFolderDatasQuery(int parentFolderId)
        {
            // Returns the direct children of one folder only, not deeper descendants.
            string query = "from " + typeof(TFolder) + " f where f.LnParent = :ln_parent";
            IDictionary parameters = new Hashtable();
            parameters.Add("ln_parent", parentFolderId);
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        
        #endregion

        #region DeleteFolderQuery

        /// <summary>
        /// DeleteFolderQuery
        /// </summary>
        public void DeleteFolderQuery(FolderData folderData)
        {
            DBAccess.Instance.Delete(folderData);        
        }
        #endregion

        #region InsertFolderQuery
        /// <summary>
        /// Returns the same instance it was given after the insert, so callers can keep using that
        /// object.
        /// </summary>
        public FolderData InsertFolderQuery(FolderData folderData)
        {
            DBAccess.Instance.Insert(folderData);
            return folderData;
        }
        #endregion

        #region UpdateFolderQuery

        /// <summary>
        /// UpdateFolderQuery
        /// </summary>
        public void UpdateFolderQuery(FolderData folderData)
        {
            DBAccess.Instance.Update(folderData);        
        }
        #endregion

        #region RenameFolderQuery
        /// <summary>
        /// RenameFolderQuery
        /// </summary>
        public bool RenameFolderQuery(FolderData folderData, string newFolderName)
        {
            // The old name is saved before the object is changed, so it can be put back if the
            // update does not succeed.
            string oldFolderName = folderData.Name;
            folderData.Name = newFolderName;
            bool updated = false;
            try
            {
                // If Update throws, the catch below leaves updated false, so the old name is
                // restored just as it is when Update returns false. The stack trace is only
                // written to the console.
                updated = DBAccess.Instance.Update(folderData);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            // When the update fails (Update logs its error and returns false), the old name is
            // set back on the object passed in and false is returned.
            if (!updated)
                folderData.Name = oldFolderName;
            return updated;
        }
        #endregion

        #region CopyFolderDocumentsQuery

        /// <summary>
        /// CopyFolderDocumentsQuery
        /// </summary>
        public IList CopyFolderDocumentsQuery(int sourceFolderId)
        {
            // Builds no copies itself. It returns every link row of the source folder.
            string query = "from " + typeof(TFolderDocument) + " fd where fd.LnFolder = :folder";
            IDictionary parameters = new Hashtable();
            parameters.Add("folder", new TFolder(sourceFolderId));
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        #endregion

        #region CopyFolderGroupsQuery

        /// <summary>
        /// CopyFolderGroupsQuery
        /// </summary>
        public IList CopyFolderGroupsQuery(int sourceFolderId)
        {
            // Like the document version, this returns every folder-group link row of the source
            // folder.
            string query = "from " + typeof(TFolderPmgroup) + " fg where fg.LnFolder = :folder";
            IDictionary parameters = new Hashtable();
            parameters.Add("folder", new TFolder(sourceFolderId));
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        #endregion

        #region CopyDocumentQuery

        /// <summary>
        /// CopyDocumentQuery
        /// </summary>
        public IList CopyDocumentQuery(int folderId, int documentId)
        {
            // Selects the link rows for one folder and document pair.
            string query = "from " + typeof(TFolderDocument) + " fd"
                + " where fd.LnFolder = :folder and fd.LnDocument = :document";

            IDictionary parameters = new Hashtable();
            parameters.Add("folder", folderId);
            parameters.Add("document", documentId);
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        #endregion
    
        #region GetFolderGroupPermissionQuery
        public IList GetFolderGroupPermissionQuery(int folderId, int userId)
        {
            // Walks from the folder to its group links, then to each group, then to that group's
            // user links, and keeps rows for the given folder id and user. A non-empty result
            // means the user belongs to at least one group attached to the folder.
            string query = "from " + typeof(TFolder) + " f"
                          + " inner join f.LazyFolderPmgroupList fg"
                          + " inner join fg.LnPmgroup g"
                          + " inner join g.LazyPmgroupPmuserList gu"
                          + " where f.FolderId = :folder and gu.LnPmuser = :pmuser";

            IDictionary parameters = new Hashtable();
            parameters.Add("folder", folderId);
            parameters.Add("pmuser", userId);
            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
        }
        #endregion

        #region GetFolderDocumentGrantsQuery
        public string GetFolderDocumentGrantsQuery(int folderId, int documentId)
        {
            TFolder folder = new TFolder(folderId);
            TDocument document = new TDocument(documentId);
            string query = "from " + typeof(TFolderDocument) + " fd"
                          + " where fd.LnDocument = :document and fd.LnFolder = :folder";

            IDictionary parameters = new Hashtable();
            parameters.Add("document", document);
            parameters.Add("folder", folder);
            IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
            // The stored grants are returned only when exactly one link row matches. With no rows,
            // a null list or several rows the method falls back to "RWD".
            if (datas != null && datas.Count == 1)
            {
                TFolderDocument rdata = (TFolderDocument) datas[0];
                return rdata.Grants;
            }
            return "RWD";
        }
        #endregion

        #region UpdateFolderDocumentGrantsQuery
        public void UpdateFolderDocumentGrantsQuery(int folderId, int documentId, string grants)
        {
            string query = "from " + typeof(TFolderDocument) + " fd"
                          + " where fd.LnFolder = :folder and fd.LnDocument = :document";

            IDictionary parameters = new Hashtable();
            parameters.Add("folder", new TFolder(folderId));
            parameters.Add("document", new TDocument(documentId));
            IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
            // Each matching link row gets the new grants string and is saved with its own Update.
            // If nothing matches, nothing is written and no link is created.
            foreach (TFolderDocument rdata in datas)
            {
                rdata.Grants = grants;
                DBAccess.Instance.Update(rdata);
            }
        }
        #endregion

        #region MoveFolderDocumentRelation

        /// <summary>
        /// MoveFolderDocumentRelation
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="documentId"></param>
        /// <param name="moveToFolderId"></param>
        public void MoveFolderDocumentRelation(int folderId, int documentId, int moveToFolderId)
        {
            // Moving a document to the folder it is already in does nothing.
            if (folderId == moveToFolderId)
            {
                return;
            }
            // If the target folder already links the document, only the source link is deleted.
            // The document then keeps a single link to the target, and that link keeps its
            // existing grants.
            if (HasFolderDocumentRelation(moveToFolderId, documentId))
            {
                DeleteFolderDocumentRelationQuery(folderId, documentId);
            }
            else
            {
                string query = "from " + typeof(TFolderDocument) + " fd"
                                       + " where fd.LnFolder = :folder and fd.LnDocument = :document";
                IDictionary parameters = new Hashtable();
                parameters.Add("folder", new TFolder(folderId));
                parameters.Add("document", new TDocument(documentId));
                IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

                // Otherwise each source link row is changed in place to point at the target
                // folder, instead of being deleted and inserted again.
                foreach (FolderDocumentData rdata in datas)
                {
                    rdata.FolderData = new TFolder(moveToFolderId);
                    // Grants are read again from the database for the source pair before this
                    // row's Update runs. The moved link therefore carries the grants stored under
                    // the old folder, or "RWD" when that lookup does not find exactly one row.
                    rdata.Grants = GetFolderDocumentGrantsQuery(folderId, documentId);
                    DBAccess.Instance.Update(rdata);
                }
            }
        }
        #endregion

        #region HasFolderDocumentRelation

        /// <summary>
        /// HasFolderDocumentRelation
        /// </summary>
        public bool HasFolderDocumentRelation(int folderId, int documentId)
        {
            string query = "from " + typeof(TFolderDocument) + " fd where fd.LnFolder = :folder and fd.LnDocument = :document";
            IDictionary parameters = new Hashtable();
            parameters.Add("folder", new TFolder(folderId));
            parameters.Add("document", new TDocument(documentId));
            IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);

            // A null list is treated the same as an empty one: no relation.
            return (datas != null && datas.Count > 0);
        }

        #endregion

        #region InsertFolderDocumentRelation
        /// <summary>
        /// InsertFolderDocumentRelation
        /// </summary>
        public void InsertFolderDocumentRelation(int folderId, int documentId, string grants)
        {
            // Checking before inserting means this method never adds a second link for the same
            // pair. When a link already exists, its grants stay as they are and the grants
            // argument is ignored.
            if (!HasFolderDocumentRelation(folderId, documentId))
            {
                TFolderDocument rdata = new TFolderDocument(new TFolder(folderId), new TDocument(documentId), grants);
                DBAccess.Instance.Insert(rdata);
            }
        }
        #endregion
        
        #region DeleteFolderDocumentRelationQuery
        /// <summary>
        /// DeleteFolderDocumentRelationQuery
        /// </summary>
        public void DeleteFolderDocumentRelationQuery(int folderId, int documentId)
        {
            string query = "from " + typeof(TFolderDocument) + " fd where fd.LnFolder = :folder and fd.LnDocument = :document";

            IDictionary parameters = new Hashtable();
            parameters.Add("folder", new TFolder(folderId));
            parameters.Add("document", new TDocument(documentId));
            IList datas = DBAccess.Instance.ExecuteParametarizedQuery(query, parameters);
            // Every matching link row is deleted one at a time. If nothing matches, nothing is
            // deleted.
            foreach (TFolderDocument data in datas)
            {
                DBAccess.Instance.Delete(data);
            }
        }
        #endregion
        
    }
}
