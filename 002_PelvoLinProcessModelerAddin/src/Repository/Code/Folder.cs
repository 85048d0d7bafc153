/*
 * Manages the repository's folder tree and the links between folders and documents, sending reads
 * and writes through the one FolderQuery created in the constructor and, for inserts, through
 * DBAccess. The id int.MaxValue stands for the trash: moving a folder there deletes it, and moving
 * a document there drops its folder link. Copy and move operations walk down the tree recursively
 * through GetChildFolderDatas. Path checks walk upward through GetPathFolderDatas so that a folder
 * never lands in its own subtree. New folders go through InsertFolder, which renames them until no
 * sibling shares the name case-insensitively.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
    public class Folder
    {
        /// <summary>
        /// Created once per instance and handed out by GetFolder, so callers run their queries
        /// against the same object this class uses.
        /// </summary>
        private readonly FolderQuery folderQuery;

        public Folder()
        {
            folderQuery = new FolderQuery();
        }

        public FolderQuery GetFolder()
        {
            return folderQuery;
        }

        /// <summary>
        /// Returns false when nothing may be done: moving onto itself or into its own subtree,
        /// moving the trash, or a same-named sibling already in the target. Otherwise returns
        /// true, even when the folder id is not found.
        /// </summary>
        public bool MoveFolder(int folderId, int moveToFolderId)
        {
            // A folder cannot move onto itself, and the trash itself (id int.MaxValue) is never
            // moved.
            if (folderId == moveToFolderId || folderId == int.MaxValue)
            {
                return false;
            }

            FolderData folderData = FolderData.GetFolder(folderId);

            if (folderData != null)
            {
                // Moving into the trash deletes the folder and its whole subtree instead of
                // re-parenting it.
                if (moveToFolderId == int.MaxValue)
                {
                    DeleteFolder(folderData);
                }
                else
                {
                    // A folder cannot move into its own subtree.
                    if (IsFolderInPath(folderId, moveToFolderId))
                    {
                        return false;
                    }

                    // The name check is case-insensitive, so moving a folder named Plans next to
                    // an existing plans is refused.
                    if (HasChildFolderWithName(moveToFolderId, folderData.Name))
                    {
                        return false;
                    }

                    // Only this folder's parent link changes; its children keep pointing at it and
                    // so move along with it.
                    folderData.LnParent = new TFolder(moveToFolderId);
                    folderQuery.UpdateFolderQuery(folderData);
                }
            }

            return true;
        }

        public void CopyFolder(int folderId, int copyToFolderId)
        {
            // Copies from or into the trash, or onto the same folder, are ignored without any
            // result.
            if (folderId == copyToFolderId || folderId == int.MaxValue || copyToFolderId == int.MaxValue)
            {
                return;
            }

            // A folder cannot be copied into its own subtree.
            if (IsFolderInPath(folderId, copyToFolderId))
            {
                return;
            }

            // An unknown source id gives null, which the private overload skips.
            CopyFolder(FolderData.GetFolder(folderId), copyToFolderId);
        }

        private bool IsFolderInPath(int folderId, int pathFolderId)
        {
            // The path runs from the root down to pathFolderId, so a match means folderId is
            // pathFolderId or one of its ancestors.
            foreach (FolderData pathFolderData in GetPathFolderDatas(pathFolderId))
            {
                if (pathFolderData.FolderId == folderId)
                {
                    return true;
                }
            }

            return false;
        }

        private void CopyFolder(FolderData folderData, int copyToFolderId)
        {
            if (folderData != null)
            {
                // Working on a clone leaves the source object untouched. InsertFolder may still
                // rename the copy if the target already has a child with that name.
                FolderData data = folderData.Clone();
                data.LnParent = new TFolder(copyToFolderId);

                int newFolderId = InsertFolder(data).FolderId;

                // Documents are linked into the new folder under their existing ids and grants
                // rather than duplicated, and the source's group links are repeated for the new
                // id.
                CopyFolderDocuments(folderData.FolderId, newFolderId);
                CopyFolderGroups(folderData.FolderId, newFolderId);

                ICollection folders = GetChildFolderDatas(folderData.FolderId);

                // Each child goes through the public overload with the new folder as target, so
                // its guards run again and the copy is built one level at a time.
                foreach (FolderData subFolderData in folders)
                {
                    CopyFolder(subFolderData.FolderId, newFolderId);
                }
            }
        }

        /// <summary>
        /// Copies only the folder structure. For each document linked to a source folder, it
        /// records in documentsToCopy the id of the folder the document should land in, leaving the
        /// document copies themselves to the caller.
        /// </summary>
        public void CopyFolderAndGetDocuments(FolderData folderData, int copyToFolderId,
                                              ref Hashtable documentsToCopy)
        {
            if (folderData != null && folderData.FolderId != int.MaxValue && copyToFolderId != int.MaxValue)
            {
                int newFolderId;
                // When the source and target ids match, the folder is not inserted again; its own
                // id collects its documents and becomes the parent for its children's copies.
                if (folderData.FolderId != copyToFolderId)
                {
                    // This changes the passed FolderData in place, so the caller's object
                    // afterwards names the target as its parent.
                    folderData.LnParent.FolderId = copyToFolderId;
                    newFolderId = InsertFolder(folderData).FolderId;

                    CopyFolderGroups(folderData.FolderId, newFolderId);
                }
                else
                {
                    newFolderId = folderData.FolderId;
                }

                ICollection documents = GetReferencedDocuments(folderData);
                foreach (DocumentData documentData in documents)
                {
                    // Hashtable.Add throws ArgumentException if an equal document key is already
                    // in the table.
                    documentsToCopy.Add(documentData, newFolderId);
                }

                ICollection folders = GetChildFolderDatas(folderData.FolderId);
                foreach (FolderData subFolderData in folders)
                {
                    CopyFolderAndGetDocuments(subFolderData, newFolderId, ref documentsToCopy);
                }
            }
        }

        /// <summary>
        /// Moves one document link between folders, treating int.MaxValue as the trash on either
        /// side.
        /// </summary>
        public void MoveDocument(int folderId, int documentId, int moveToFolderId)
        {
            if (folderId == moveToFolderId)
            {
                return;
            }

            if (folderId == int.MaxValue)
            {
                // Restoring from the trash creates a fresh link with RWD grants, since there is no
                // source link to move.
                folderQuery.InsertFolderDocumentRelation(moveToFolderId, documentId, "RWD");
            }
            else
            {
                if (moveToFolderId == int.MaxValue)
                {
                    DeleteFolderDocumentRelation(folderId, documentId);
                }
                else
                {
                    // If the target already links the document, only the source link is removed,
                    // so one folder never holds two links to the same document.
                    if (folderQuery.HasFolderDocumentRelation(moveToFolderId, documentId))
                    {
                        DeleteFolderDocumentRelation(folderId, documentId);
                    }
                    else
                    {
                        folderQuery.MoveFolderDocumentRelation(folderId, documentId, moveToFolderId);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a comma-separated id list depth-first. A child is added only if the shared
        /// permission object, re-pointed at it, grants Open, and a child without Open hides its
        /// whole subtree. Example: folder 5 with an openable child 7, whose child 8 is openable,
        /// and a child 9 without Open gives 5,7,8.
        /// </summary>
        private string GetFolderIdsForSearch(int folderId, FolderAccessPermission folderAccessPermission)
        {
            string folderIdsString = folderId.ToString();

            ICollection folders = GetChildFolderDatas(folderId);

            foreach (FolderData subFolderData in folders)
            {
                folderAccessPermission.FolderId = subFolderData.FolderId;
                if (folderAccessPermission.HasPermission(RepositoryFunction.Open))
                {
                    folderIdsString = folderIdsString + "," + GetFolderIdsForSearch(subFolderData.FolderId,
                                                                                    folderAccessPermission);
                }
            }

            return folderIdsString;
        }

        /// <summary>
        /// Resolves a path such as Root\Sales\East or Root/Sales/East from the root down, matching
        /// each segment case-insensitively against the children of the folder found for the segment
        /// before it.
        /// </summary>
        public int GetFolderIdFromFullName(string folderFullname)
        {
            char[] delimiters = {'/', '\\'};
            string[] fullnameParts = folderFullname.Split(delimiters);

            FolderData folderData = GetRootFolderData();

            if (fullnameParts.Length > 0 && folderData != null &&
                folderData.Name.ToLower().Equals(fullnameParts[0].ToLower()))
            {
                int pos = 1;
                for (; pos < fullnameParts.Length; ++pos)
                {
                    // Empty segments from doubled or trailing separators are skipped, so
                    // Root\\Sales\ still resolves to Sales.
                    if (fullnameParts[pos].Length > 0)
                    {
                        folderData = GetChildFolderDataByName(folderData.FolderId, fullnameParts[pos]);

                        if (folderData == null)
                        {
                            break;
                        }
                    }
                }

                // complete path could be resolved 
                if (pos == fullnameParts.Length && folderData != null)
                {
                    return folderData.FolderId;
                }
            }

            // Also reached when the first segment does not name the root folder or no root exists.
            return int.MaxValue; // folder not found
        }

        /// <summary>
        /// Wraps the id list in parentheses, for example (5,7,8) when recursive or (5) when not.
        /// The permission object is created for folderId, but only the subfolders are tested for
        /// Open.
        /// </summary>
        public string GetFolderIdsForSearch(int folderId, bool recursive)
        {
            string folderIdsString;

            if (recursive)
            {
                FolderAccessPermission folderAccessPermission = new FolderAccessPermission(folderId);

                folderIdsString = GetFolderIdsForSearch(folderId, folderAccessPermission);
            }
            else
            {
                folderIdsString = folderId.ToString();
            }

            return "(" + folderIdsString + ")";
        }

        /// <summary>
        /// Without a {0} placeholder the index is appended, so Plans with index 2 gives Plans2.
        /// With a copy string such as Copy {0}of, index 1 gives Copy of Plans and index 2 gives
        /// Copy 2 of Plans.
        /// </summary>
        private string GetCopyFolderName(string folderName, string copyString, int folderCopyIndex)
        {
            if (copyString == null || copyString.IndexOf("{0}") == -1)
            {
                return folderName + folderCopyIndex;
            }

            if (folderCopyIndex == 1)
            {
                return copyString.Replace("{0}", string.Empty) + " " + folderName;
            }

            return copyString.Replace("{0}", folderCopyIndex + " ") + " " + folderName;
        }

        /// <summary>
        /// Joins the names on the path from the root down with backslashes, for example Root\Sales.
        /// An unknown id gives an empty string.
        /// </summary>
        public string GetFolderFullName(int folderId)
        {
            if (folderId == int.MaxValue)
            {
                return CoreResourceHelper.Instance.GetStringValue("pmr.trash");
            }

            string folderFullname = "";

            foreach (FolderData folderData in GetPathFolderDatas(folderId))
            {
                folderFullname = folderFullname + folderData.Name + "\\";
            }

            return folderFullname.TrimEnd("\\".ToCharArray());
        }

        /// <summary>
        /// Walks upward by ParentId, inserting each folder at the front, until it reaches a folder
        /// without a parent link. The list therefore starts at the root and ends with folderId. An
        /// unknown id gives an empty list.
        /// </summary>
        public ArrayList GetPathFolderDatas(int folderId)
        {
            ArrayList folders = new ArrayList();

            FolderData folderData = FolderData.GetFolder(folderId);

            if (folderData != null)
            {
                while (folderData != null && folderData.LnParent != null)
                {
                    folders.Insert(0, folderData);
                    folderData = FolderData.GetFolder(folderData.ParentId);
                }

                if (folderData != null)
                {
                    folders.Insert(0, folderData);
                }
            }

            return folders;
        }

        /// <summary>
        /// Gives the same full name as the other overload but caches names in folderRegistry by
        /// folder id. Each ancestor computed on the way is added too, so repeated calls over one
        /// tree reuse their parents' names. The id must exist unless it is the trash id.
        /// </summary>
        public string GetFolderFullName(int folderId, ref Hashtable folderRegistry)
        {
            if (folderRegistry.Contains(folderId))
            {
                return (string) folderRegistry[folderId];
            }

            string folderFullname;

            if (folderId == int.MaxValue)
            {
                folderFullname = CoreResourceHelper.Instance.GetStringValue("pmr.trash");
            }
            else
            {
                FolderData folderData = FolderData.GetFolder(folderId);

                if (folderData.LnParent == null)
                {
                    folderFullname = folderData.Name;
                }
                else
                {
                    if (folderRegistry.Contains(folderData.ParentId))
                    {
                        folderFullname = (string) folderRegistry[folderData.ParentId] + "\\" + folderData.Name;
                    }
                    else
                    {
                        folderFullname = GetFolderFullName(folderData.ParentId, ref folderRegistry) + "\\" +
                                         folderData.Name;
                    }
                }
            }

            // The cache check at the top keeps Hashtable.Add from meeting an existing key for
            // folderId.
            folderRegistry.Add(folderId, folderFullname);

            return folderFullname;
        }

        /// <summary>
        /// Each query row is a list holding the document at index 0 and its folder link at index 1.
        /// The link's folder id is copied onto the document before the document is returned.
        /// </summary>
        public ArrayList GetReferencedDocuments(FolderData folder)
        {
            ArrayList documentDatas = new ArrayList();

            IList referencedDocuments = folderQuery.GetReferencedDocumentsQuery(folder);

            if (referencedDocuments != null && referencedDocuments.Count > 0)
            {
                foreach (IList documentList in referencedDocuments)
                {
                    TDocument documentTransport = (TDocument) documentList[0];
                    TFolderDocument folderDocumentTransport = (TFolderDocument) documentList[1];
                    documentTransport.FolderId = folderDocumentTransport.FolderId;
                    documentDatas.Add(documentTransport);
                }
            }

            return documentDatas;
        }

        public ICollection GetUnreferencedDocuments()
        {
            ArrayList documentDatas = new ArrayList();

            IList referencedDocuments = folderQuery.GetUnreferencedDocumentsQuery();

            if (referencedDocuments != null && referencedDocuments.Count > 0)
            {
                foreach (IList documentList in referencedDocuments)
                {
                    TDocument documentTransport = (TDocument) documentList[0];
                    // Documents linked to no folder are reported as lying in the trash.
                    documentTransport.FolderId = int.MaxValue;
                    documentDatas.Add(documentTransport);
                }
            }

            return documentDatas;
        }

        public ArrayList GetFolderDatas(int documentId, bool includeFullNames)
        {
            ArrayList folderDatas = new ArrayList();

            IList folders = folderQuery.GetFolderDatasQuery(documentId);

            if (folders != null && folders.Count > 0)
            {
                foreach (IList folderList in folders)
                {
                    folderDatas.Add(folderList[0]);
                }
            }

            // The full-name comparer is applied only when includeFullNames is set; otherwise the
            // query order is kept.
            if (includeFullNames)
            {
                folderDatas.Sort(new FolderData.FolderDataFullnameComparer());
            }

            return folderDatas;
        }

        /// <summary>
        /// Takes the first row of the root query, or returns null when there is none.
        /// </summary>
        public FolderData GetRootFolderData()
        {
            IList rootFolderList = folderQuery.GetRootFolderDataQuery();

            if (rootFolderList != null && rootFolderList.Count > 0)
            {
                return (TFolder) rootFolderList[0];
            }
            else
            {
                return null;
            }
        }

        public ArrayList GetChildFolderDatas(int parentFolderId)
        {
            ArrayList childFolderDatas = new ArrayList();

            IList childFolders = folderQuery.GetChildFolderDatasQuery(parentFolderId);

            if (childFolders != null && childFolders.Count > 0)
            {
                foreach (FolderData folderData in childFolders)
                {
                    childFolderDatas.Add(folderData);
                }
            }

            return childFolderDatas;
        }

        /// <summary>
        /// Deletes the children depth-first before the folder itself. A folder whose parent id is
        /// the trash id is left in place, together with its subtree.
        /// </summary>
        public void DeleteFolder(FolderData folderData)
        {
            if (folderData.ParentId == int.MaxValue)
            {
                return;
            }

            ICollection childFolderDatas = GetChildFolderDatas(folderData.FolderId);
            foreach (FolderData newChildFolderData in childFolderDatas)
            {
                DeleteFolder(newChildFolderData);
            }

            folderQuery.DeleteFolderQuery(folderData);
        }

        /// <summary>
        /// Tries the original name first, then copy names with indexes 1, 2 and so on, until none
        /// of the parent's children has that name case-insensitively. A new FolderData carries the
        /// chosen name, and that object, not the one passed in, is inserted and returned.
        /// </summary>
        public FolderData InsertFolder(FolderData folderData)
        {
            int folderCopyIndex = 1;
            string copyString = CoreResourceHelper.Instance.GetStringValue("pmr.copy.of");

            string folderName = folderData.Name;
            while (HasChildFolderWithName(folderData.ParentId, folderName))
            {
                folderName = GetCopyFolderName(folderData.Name, copyString, folderCopyIndex);
                folderCopyIndex++;
            }

            FolderData data = FolderData.CreateFolderDataFromExisting(folderData);
            data.Name = folderName;

            DBAccess.Instance.Insert(data);

            return data;
        }

        public bool HasChildFolderWithName(int folderId, string childFolderName)
        {
            return (GetChildFolderDataByName(folderId, childFolderName) != null);
        }

        /// <summary>
        /// Searches the children linearly and case-insensitively and returns the first match, or
        /// null.
        /// </summary>
        public FolderData GetChildFolderDataByName(int folderId, string childFolderName)
        {
            childFolderName = childFolderName.ToLower();

            ICollection childFolders = GetChildFolderDatas(folderId);

            foreach (FolderData folderData in childFolders)
            {
                if (folderData.Name.ToLower().Equals(childFolderName))
                {
                    return folderData;
                }
            }

            return null;
        }

        public bool RenameFolder(FolderData folderData, string newFolderName)
        {
            // The folder itself is among its parent's children, so a new name that differs from
            // the current one only in letter case is also refused.
            if (newFolderName == null || newFolderName.Length == 0 || HasChildFolderWithName(folderData.ParentId, newFolderName))
            {
                return false;
            }

            return folderQuery.RenameFolderQuery(folderData, newFolderName);
        }

        /// <summary>
        /// Links every document of the source folder into the target with the same grants; the
        /// documents keep their ids.
        /// </summary>
        public void CopyFolderDocuments(int sourceFolderId, int targetFolderId)
        {
            // doc with grants
            IList documents = folderQuery.CopyFolderDocumentsQuery(sourceFolderId);

            if (documents != null && documents.Count > 0)
            {
                foreach (FolderDocumentData folderDocumentData in documents)
                {
                    folderQuery.InsertFolderDocumentRelation(targetFolderId,
                                                             folderDocumentData.DocumentData.DocumentId,
                                                             folderDocumentData.Grants);
                }
            }
        }

        public void CopyFolderGroups(int sourceFolderId, int targetFolderId)
        {
            IList folderGroups = folderQuery.CopyFolderGroupsQuery(sourceFolderId);

            if (folderGroups != null && folderGroups.Count > 0)
            {
                GroupQuery groupQuery = new GroupQuery();

                // Each group link is re-created for the target folder with the same group id.
                foreach (TFolderPmgroup folderPmgroupTransport in folderGroups)
                {
                    TFolderPmgroup newFolderGroup = new TFolderPmgroup();
                    newFolderGroup.LnFolder = new TFolder(targetFolderId);
                    newFolderGroup.LnPmgroup = new TPmgroup(folderPmgroupTransport.LnPmgroup.GroupId);
                    DBAccess.Instance.Insert(newFolderGroup);
                }
            }
        }

        /// <summary>
        /// Adds a link to the same document in the target folder, using the grants from the first
        /// row for the source link. If there is no row, no link is made.
        /// </summary>
        public void CopyDocument(int folderId, int documentId, int copyToFolderId)
        {
            if (folderId == copyToFolderId || folderId == int.MaxValue || copyToFolderId == int.MaxValue)
            {
                return;
            }

            // get the grants
            IList documentGrants = folderQuery.CopyDocumentQuery(folderId, documentId);

            if (documentGrants != null && documentGrants.Count > 0)
            {
                TFolderDocument documentGrant = (TFolderDocument) documentGrants[0];
                folderQuery.InsertFolderDocumentRelation(copyToFolderId, documentId, documentGrant.Grants);
            }
        }

        /// <summary>
        /// Copies a document and inserts it as a new document into a folder. The method makes sure that if a document
        /// with the same name, revision number and language (and so on) already exists that the copied document becomes
        /// unique.
        /// </summary>
        /// <param name="visApp">Invisible Visio application object the document will be copied with.</param>
        /// <param name="folderId">Folder id from which the document has been read - this is checked to be different
        /// from the folder id the document is copied into</param>
        /// <param name="documentData">Data of document that shall be copied</param>
        /// <param name="copyToFolderId">Folder id the document is copied into</param>
        /// <returns>Document id of newly created document</returns>
        public int UniqueCopyDocument(Microsoft.Office.Interop.Visio.InvisibleAppClass visApp, int folderId,
                                      DocumentData documentData, int copyToFolderId)
        {
            // -1 is returned for a trash source, a failed copy and a rolled-back operation.
            int insertedDocumentId = -1;

            // a trash document cannot be copied
            if (folderId == int.MaxValue)
            {
                return insertedDocumentId;
            }

            DocumentData copiedDocumentData = DocumentData.CreateEmptyDocumentData();
            copiedDocumentData.Copy(documentData);
            copiedDocumentData.DocumentId = documentData.DocumentId;
            copiedDocumentData.DocumentBinaryData =
                DocumentBinaryData.CreateDocumentBinaryDataFromExisting(documentData.DocumentBinaryData);
            // The copy starts on a fresh revision instead of the source's revision.
            copiedDocumentData.RevisionString = new Revision().ToString();

            // copy to same folder means make a copy of that document that is unique
            if (folderId == copyToFolderId)
            {
                // The copy string loses its placeholder and its trailing spaces, so a string such
                // as Copy {0}of gives Copy of Report for a document named Report.
                copiedDocumentData.Name = CoreResourceHelper.Instance.GetStringValue("pmr.copy.of").
                    Replace("{0}", string.Empty).TrimEnd() + " " + documentData.Name;
            }

            // This runs after the same-folder rename, so a history copy made in its own folder
            // gets both the prefix and the revision suffix.
            if (copiedDocumentData.Location == DocumentLocation.History)
            {
                copiedDocumentData.Name = copiedDocumentData.Name + " (" +
                                          documentData.Revision.DisplayRevision + ")";
            }

            // Copying the document and linking it to the folder run as one global operation. On
            // error the operation is rolled back and -1 comes back. The operation is closed in
            // either case.
            DBAccess.Instance.BeginGlobalOperation();

            try
            {
                Document document = new Document();

                // copy document
                insertedDocumentId = document.UniqueCopyDocument(visApp, copiedDocumentData);

                // get the grants to set document to the new folder
                IList documentGrants = folderQuery.CopyDocumentQuery(folderId, documentData.DocumentId);

                // The link is made only when there is exactly one grant row and the copy
                // succeeded; otherwise the new document stays without a folder link.
                if (documentGrants != null && documentGrants.Count == 1 && insertedDocumentId != -1)
                {
                    TFolderDocument documentGrant = (TFolderDocument) documentGrants[0];
                    folderQuery.InsertFolderDocumentRelation(copyToFolderId, insertedDocumentId, documentGrant.Grants);
                }
            }
            catch (Exception exc)
            {
                PMLogger.Instance.Log(exc);
                DBAccess.Instance.RollbackActiveGlobalOperation();
                insertedDocumentId = -1;
            }

            DBAccess.Instance.CloseGlobalOperation();

            return insertedDocumentId;
        }

        /// <summary>
        /// Returns the lesser of two permissions: the folder's own grants, read from the first row,
        /// and the highest privilege among the user's groups, read from index 2 of each row. With
        /// no rows, both are None.
        /// </summary>
        public Permission GetFolderGroupPermission(int folderId, int userId)
        {
            Permission groupPermission = Permission.None();
            Permission folderPermission = Permission.None();

            IList result = folderQuery.GetFolderGroupPermissionQuery(folderId, userId);

            if (result != null && result.Count > 0)
            {
                IList firstRow = (IList) result[0];
                TFolder folderTransport = (TFolder) firstRow[0];
                folderPermission = new Permission(folderTransport.Grants);

                foreach (IList groupList in result)
                {
                    TPmgroup groupTransport = (TPmgroup) groupList[2];
                    groupPermission =
                        Permission.Higher(groupPermission, new Permission(groupTransport.Privilege.ToUpper()));
                }
            }

            return Permission.Lesser(groupPermission, folderPermission);
        }

        public void UpdateFolder(FolderData data)
        {
            folderQuery.UpdateFolderQuery(data);
        }

        public bool IsShared(int id)
        {
            return folderQuery.IsShared(id);
        }

        public string GetFolderDocumentGrants(int id, int documentId)
        {
            return folderQuery.GetFolderDocumentGrantsQuery(id, documentId);
        }

        public void UpdateFolderDocumentGrants(int id, int documentId, string permission)
        {
            folderQuery.UpdateFolderDocumentGrantsQuery(id, documentId, permission);
        }

        public void DeleteFolderDocumentRelation(int id, int documentId)
        {
            folderQuery.DeleteFolderDocumentRelationQuery(id, documentId);
        }
    }
}
