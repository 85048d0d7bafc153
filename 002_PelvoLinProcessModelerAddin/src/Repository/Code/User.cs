using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
    /// <summary>
    /// App logic class for user, group and role operations
    /// </summary>
    public class User
    {
        private readonly UserQuery userQuery;

        public User()
        {
            userQuery = new UserQuery();
        }

        /// <summary>
        /// Returns the user query object.
        /// </summary>
        /// <returns>Instance of <see cref="UserQuery"/></returns>
        public UserQuery GetUserQuery()
        {
            return userQuery;
        }

        /// <summary>
        /// Returns one <code>UserData</code> object, searched by the given user id.
        /// </summary>
        /// <returns>A <code>UserData</code> object</returns>
        public UserData GetUserData(int userId)
        {
            return (UserData)DBAccess.Instance.Get(typeof(TPmuser), userId);
        }

        /// <summary>
        /// Returns the shared user data held by DBAccess rather than loading it from the
        /// repository, so it reflects whatever DBAccess has set as the current user.
        /// </summary>
        public UserData GetCurrentUserData()
        {
            return DBAccess.CurrentUserData;
        }

        /// <summary>
        /// Builds a table keyed by user id over every TPmuser row. An empty or null result yields
        /// an empty table, never null. A repeated id keeps the last row seen.
        /// </summary>
        public Hashtable GetUserDatas()
        {
            Hashtable userDatas = new Hashtable();
            IList userList = DBAccess.Instance.Get(typeof(PelvoLin.ProcessModeler.Database.Transport.TPmuser));
            if (userList != null && userList.Count > 0)
            {
                foreach(Object user in userList)
                {
                    // The stored value is the TPmuser row itself, while the keyed overload stores
                    // UserData objects, so callers must not assume one value type across both
                    // overloads.
                    userDatas[((TPmuser)user).UserId] = user;
                }
            }
            return userDatas;
        }
        /// <summary>
        /// The query returns a list of rows, each row itself a list of columns. Only the UserData
        /// entries are kept, keyed by user id, and other columns in each row are ignored.
        /// </summary>
        public Hashtable GetUserDatas(int groupId)
        {
            Hashtable userDatas = new Hashtable();
            IList userList = userQuery.GetUserDatasQuery(groupId);
                       
            if (userList != null && userList.Count > 0)
            {
                foreach(IList userListLowLevelMeta in userList)
                {
                    foreach(Object user in userListLowLevelMeta)
                    {
                        if(user is UserData)
                        {
                            userDatas[((UserData)user).UserId] = user;
                        }
                    }
                }
            }
            return userDatas;
        }

        /// <summary>
        /// Inserts a UserData object into the repository
        /// </summary>
        /// <param name="data">The user data object</param>
        public void InsertUser(UserData data)
        {
            DBAccess.Instance.Insert(data);
        }

        /// <summary>
        /// Deletes a user object from the repository
        /// </summary>
        /// <param name="data">The user data object</param>
        public void DeleteUser(UserData data)
        {
            DBAccess.Instance.Delete(data);
        }

        /// <summary>
        /// Updates a UserData object into the repository
        /// </summary>
        /// <param name="data">The user data object</param>
        public void UpdateUser(UserData data)
        {
            DBAccess.Instance.Update(data);
        }

        /// <summary>
        /// Adds a new group-user relation
        /// </summary>
        /// <param name="groupId">the group id</param>
        /// <param name="userId">the user id</param>
        public void AddGroupUserRelation(int groupId, int userId)
        {
            // The relation is built from id-only TPmgroup and TPmuser instances, so no group or
            // user is loaded before the insert.
            TPmgroupPmuser groupUserRelation = new TPmgroupPmuser();
            groupUserRelation.LnPmgroup = new TPmgroup(groupId);
            groupUserRelation.LnPmuser = new TPmuser(userId);

            DBAccess.Instance.Insert(groupUserRelation);
        }

        /// <summary>
        /// Deletes the group-user relation for a specific user.
        /// </summary>
        /// <param name="id">the id of the user whose group-user relations will be deleted.</param>
        public void DeleteGroupUserRelationsByUser(int id)
        {
            userQuery.DeleteGroupUserRelationsByUserQuery(id);
        }

        /// <summary>
        /// Deletes the group-user relation for a specific group.
        /// </summary>
        /// <param name="id">the id of the group whose group-user relations will be deleted.</param>
        public void DeleteGroupUserRelationsByGroup(int id)
        {
            userQuery.DeleteGroupUserRelationsByGroupQuery(id);
        }
    }
}
