using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
    /// <summary>
    /// Select Query for the group related things.
    /// </summary>
    public class GroupQuery
    {
        public GroupQuery()
        {
        }
        #region Group from folder ralation
        /// <summary>
        /// used to retrieve all group of a selected folder by folderId
        /// </summary>
        /// <param name="folderId">folder id</param>
        /// <returns></returns>
        public IList GetGroupDatasOfFolderQuery(int folderId)
        {
            // The folder id is bound as a named parameter rather than concatenated into the query.
            IDictionary parameterList = new Hashtable();
            parameterList.Add("ln_folder", folderId);

            // typeof(TPmgroup) becomes the full type name in the query string. Without a select
            // clause, each result row holds both the group and its folder relation.
            String query = "from " + typeof(TPmgroup) +
                " g inner join g.LazyFolderPmgroupList fg where fg.LnFolder = :ln_folder";

            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameterList);
        }

        /// <summary>
        /// used to delete all group relations from a folder 
        /// </summary>
        public void DeleteFolderGroupRelationsQuery(int folderId)
        {
            // folderId is an int, so concatenating it needs no quoting.
            String query = "from " + typeof(TFolderPmgroup) +
                " fg where fg.LnFolder = " + folderId;

            // Each relation is deleted separately through DBAccess. No matches means nothing is
            // deleted.
            foreach (TFolderPmgroup relation in DBAccess.Instance.ExecuteHibernateQuery(query))
            {
                DBAccess.Instance.Delete(relation);
            }
        }
        #endregion
        #region Groups from user ralation
        /// <summary>
        /// used to retrieve all group that an user is a member of
        /// </summary>
        /// <param name="userId">user id</param>
        /// <returns></returns>
        public IList GetGroupDatasOfUsersQuery(int userId)
        {
            IDictionary parameterList = new Hashtable();
            parameterList.Add("ln_pmuser", userId);

            // As with the folder query, each result row holds both the group and the user
            // relation.
            String query = "from TPmgroup g inner join g.LazyPmgroupPmuserList gu where gu.LnPmuser = :ln_pmuser";

            return DBAccess.Instance.ExecuteParametarizedQuery(query, parameterList);
        }
        #endregion
    }
}
