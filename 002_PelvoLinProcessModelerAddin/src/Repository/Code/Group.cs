using System.Collections;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
    /// <summary>
    /// Class for accessing groups
    /// </summary>
    public class Group
    {
        private readonly GroupQuery groupQuery;

        /// <summary>
        /// Creates a group object.
        /// </summary>
        public Group()
        {
            // A single query object is created per Group instance and shared by all its methods
            // and by GetGroupQuery callers.
            groupQuery = new GroupQuery();
        }

        /// <summary>
        /// Gets the query object
        /// </summary>
        public GroupQuery GetGroupQuery()
        {
            return groupQuery;
        }

        /// <summary>
        /// Gets the group-data-object with the specific id.
        /// </summary>
        /// <param name="groupId">the id of the searched group</param>
        /// <returns>The group-data-object with the specific id</returns>
        public GroupData GetGroup(int groupId)
        {
            return (GroupData) DBAccess.Instance.Get(typeof (TPmgroup), groupId);
        }

        /// <summary>
        /// Gets all group-data-objects as hashtable.
        /// Hashtable: key=groupId, value=group-data-object
        /// </summary>
        /// <returns>all group-data-objects as hashtable.</returns>
        public Hashtable GetGroupDatas()
        {
            var result = new Hashtable();
            var resultsList = DBAccess.Instance.Get(typeof (TPmgroup));
            if (resultsList != null && resultsList.Count > 0)
            {
                foreach (GroupData data in resultsList)
                {
                    // Keying by GroupId means a later row with the same id overwrites an earlier
                    // one. An empty or null query result gives an empty table, not null.
                    result[data.GroupId] = data;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all group-data-objects of a specific folder as hashtable.
        /// Hashtable: key=groupId, value=group-data-object
        /// </summary>
        /// <param name="folderId">id of the specific folder</param>
        /// <returns>All group-data-objects of a specific folder as hashtable.</returns>
        public Hashtable GetGroupDatasOfFolder(int folderId)
        {
            var result = new Hashtable();
            var list = groupQuery.GetGroupDatasOfFolderQuery(folderId);

            // There is no null check on the query result here, unlike in GetGroupDatas.
            if (list.Count > 0)
            {
                TPmgroup theGroup;
                foreach (IList resultCells in list)
                {
                    // Each result row is a list whose first cell holds the group entity; any
                    // further cells are ignored.
                    theGroup = (TPmgroup) resultCells[0];
                    // Keying by GroupId collapses duplicate rows for the same group into one
                    // entry.
                    result[theGroup.GroupId] = theGroup;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all group names and privileges of a specific folder as a string.
        /// </summary>
        /// <param name="folderId">id of the specific folder</param>
        /// <returns>All group names of a specific folder as String.</returns>
        public string GetGroupsOfFolderAsString(int folderId)
        {
            var result = "";
            // Hashtable order is unspecified, so the joined text has no fixed order. For example,
            // two groups give "A (x); B (y)" or the reverse, and no groups give "".
            foreach (GroupData theGroup in GetGroupDatasOfFolder(folderId).Values)
            {
                // The separator goes only between entries, so there is no leading or trailing ";
                // ".
                if (result.Length > 0)
                {
                    result += "; ";
                }
                result += theGroup.NameAndPrivilege;
            }
            return result;
        }

        /// <summary>
        /// Change the relation between folder and their groups.
        /// </summary>
        /// <param name="newFolderGroups">the new groups of the folder</param>
        /// <param name="recursive">Recursively for the child folders?</param>
        /// <param name="noPermissionFolders">list of folders where the user has no user management permission</param>
        /// <param name="hasPermission">Does the user have user management permission for the folders</param>
        public void ChangeFolderGroupRelations(FolderData folderData, Hashtable newFolderGroups, bool recursive,
                                               ref ArrayList noPermissionFolders, bool hasPermission)
        {
            if (recursive)
            {
                var folder = new Folder();
                // Child folders are handled before this folder, depth first. Each child goes
                // through the overload that checks permission, so it gets its own permission check
                // instead of inheriting this folder's hasPermission.
                foreach (FolderData childFolder in folder.GetChildFolderDatas(folderData.FolderId))
                {
                    // The same newFolderGroups table and noPermissionFolders list are shared down
                    // the whole subtree, so every descendant gets the same group set and all
                    // denied folders collect in one list.
                    ChangeFolderGroupRelations(childFolder, newFolderGroups, recursive, ref noPermissionFolders);
                }
            }

            // Without permission the folder's relations are left untouched and only its name is
            // recorded, so the caller can report every skipped folder at once.
            if (hasPermission)
            {
                // Existing relations are removed first so that the insert below replaces the
                // folder's group set rather than adding to it. An empty newFolderGroups therefore
                // leaves the folder with no groups.
                groupQuery.DeleteFolderGroupRelationsQuery(folderData.FolderId);
                InsertFolderGroupRelations(folderData.FolderId, newFolderGroups);
            }
            else
            {
                // This holds names rather than ids, so two folders with the same name appear as
                // two equal entries.
                noPermissionFolders.Add(folderData.Name);
            }
        }

        /// <summary>
        /// Change the relation between folder and their groups.
        /// </summary>
        /// <param name="newFolderGroups">the new groups of the folder</param>
        /// <param name="recursive">Recursively for the child folders?</param>
        /// <param name="noPermissionFolders">list of folders where the user has no user management permission</param>
        public void ChangeFolderGroupRelations(FolderData folderData, Hashtable newFolderGroups, bool recursive,
                                               ref ArrayList noPermissionFolders)
        {
            // Permission is checked against this one folder's id with
            // RepositoryFunction.ChangeProperties.
            var afp = new FolderAccessPermission(folderData.FolderId);
            var hasPermission =
                afp.HasPermission(RepositoryFunction.ChangeProperties);
            ChangeFolderGroupRelations(folderData, newFolderGroups, recursive, ref noPermissionFolders, hasPermission);
        }

        /// <summary>
        /// Inserts the folder group relations.
        /// </summary>
        /// <param name="folderId">the id of the specific folder</param>
        /// <param name="newFolderGroups">the new groups of the folder</param>
        public void InsertFolderGroupRelations(int folderId, Hashtable newFolderGroups)
        {
           
            // Only the keys, the group ids, are used; the values of newFolderGroups are ignored.
            // Keys must be boxed ints or the cast throws.
            foreach (int key in newFolderGroups.Keys)
            {
                // The folder and group are referenced only by id through new TFolder and TPmgroup
                // instances; no existence check is made here.
                var newRelationData = new TFolderPmgroup();
                newRelationData.LnFolder = new TFolder(folderId);
                newRelationData.LnPmgroup = new TPmgroup(key);
                DBAccess.Instance.Insert(newRelationData);
            }
            // One flush after all inserts sends the whole batch together. With no keys it still
            // flushes whatever the session holds.
            DBAccess.Instance.FlushSession();
           
        }

        /// <summary>
        /// Gets all group-data-objects of a specific user as a hashtable.
        /// Hashtable: key=groupId, value=group-data-object
        /// </summary>
        /// <param name="userId">id of the specific user</param>
        /// <returns>All group-data-objects of a specific user as hashtable</returns>
        public Hashtable GetGroupDatasOfUsers(int userId)
        {
            var result = new Hashtable();
            var list = groupQuery.GetGroupDatasOfUsersQuery(userId);
            if (list.Count != 0)
            {
                TPmgroup theGroup;
                foreach (IList resultCells in list)
                {
                    // Each row's first cell holds the group, as in GetGroupDatasOfFolder.
                    theGroup = (TPmgroup) resultCells[0];
                    result[theGroup.GroupId] = theGroup;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all groupnames and privileges of a specific user as a string.
        /// </summary>
        /// <param name="userId"> id of the specific user</param>
        /// <returns>All group-names of a specific user as String</returns>
        public string GetGroupsOfUserAsString(int userId)
        {
            var result = "";
            // The order is unspecified, as in GetGroupsOfFolderAsString, and a user with no groups
            // gets "".
            foreach (GroupData thisGroup in GetGroupDatasOfUsers(userId).Values)
            {
                if (result.Length > 0)
                {
                    result += "; ";
                }
                result += thisGroup.NameAndPrivilege;
            }
            return result;
        }

        /// <summary>
        /// Inserts the group data
        /// </summary>
        public void InsertGroup(GroupData data)
        {
            DBAccess.Instance.Insert(data);
        }

        /// <summary>
        /// Deletes the group.
        /// </summary>
        /// <param name="data">the group to delete</param>
        public void DeleteGroup(GroupData data)
        {
            DBAccess.Instance.Delete(data);
        }

        /// <summary>
        /// Updates the group-attributes
        /// </summary>
        public void UpdateGroup(GroupData data)
        {
            DBAccess.Instance.Update(data);
        }

        /// <summary>
        /// Gets all unused groups as hashtable
        /// key=groupId, value=group-data-object of that group
        /// </summary>
        /// <returns> all unused groups as hashtable </returns>
        public Hashtable GetGroupDatasOfTrashFolder()
        {
            var result = new Hashtable();
            // This loads every group and filters it in memory through IsUnsedFolderGroup, so the
            // cost grows with the total number of groups.
            var allGroupDatas = GetGroupDatas();
            GroupData data;
            foreach (int groupId in allGroupDatas.Keys)
            {
                data = (GroupData) allGroupDatas[groupId];
                if (data.IsUnsedFolderGroup)
                {
                    // Add is used here instead of the indexer, which is fine because keys come
                    // from a Hashtable and cannot repeat.
                    result.Add(groupId, data);
                }
            }
            return result;
        }
    }
}
