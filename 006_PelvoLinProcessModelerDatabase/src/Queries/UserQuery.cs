using System.Collections;
using NHibernate;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// Summary description for UserQuery
	/// </summary>
	public class UserQuery
	{
		public IList GetUserDatasQuery()
		{
			string query_string = "from "+typeof(TPmuser);
			return DBAccess.Instance.ExecuteHibernateQuery(query_string);
		}
		/// <summary>
		/// Gets all users belonging to the specified group
		/// </summary>
		/// <param name="groupId">The groups id whose users to get</param>
		/// <returns>IList of TPmuser's</returns>
		public IList GetUserDatasQuery( int groupId )
		{
			// Selecting from a join without a select clause makes each row hold both the user and
			// the membership record.
			string query_string = "from "+typeof(TPmuser)+" u inner join  u.LazyPmgroupPmuserList gu where gu.LnPmgroup = :group_id";
			IDictionary parameters = new Hashtable();
			parameters.Add( "group_id", groupId );
			IList ret_list = DBAccess.Instance.ExecuteParametarizedQuery( query_string, parameters );
			return ret_list;
		}
		/// <summary>
		/// <para>Deletes the relation between pmuser(UserId = userId) and pmgroup(GroupId = groupId) from
		/// the pmgroup_pmuser table.</para>
		/// <para>Result of this operation is that the user userId is no longer longer a member of the
		/// group groupId.</para>
		/// </summary>
		/// <param name="groupId">The groups ID</param>
		/// <param name="userId">The users ID</param>
		public void DeleteGroupUserRelationQuery( int groupId, int userId )
		{
			// The ids are ints and are written into the HQL as number literals. Every matching
			// relation is loaded and then deleted one at a time, so duplicate pairs are all
			// removed.
			string query_string = "from "+typeof(TPmgroupPmuser)+" gu where gu.LnPmgroup = "+groupId+" and gu.LnPmuser = "+userId;
			IList user_group_relations = DBAccess.Instance.ExecuteHibernateQuery(query_string);
			foreach (TPmgroupPmuser group_user_relation in user_group_relations)
			{
				DBAccess.Instance.Delete(group_user_relation);
			}
		}
		/// <summary>
		/// <para>Removes all relations from the pmgroup_pmuser table concerning the pmgroup with
		/// GroupId = groupId.</para>
		/// <para>Result of this operation is that the group groupId has no more users.</para>
		/// </summary>
		/// <param name="groupId">The group ID</param>
		public void DeleteGroupUserRelationsByGroupQuery( int groupId)
		{
			// Same one-by-one delete, keyed on the group only. If no rows match, nothing is
			// deleted.
			string query_string = "from "+typeof(TPmgroupPmuser)+" gu where gu.LnPmgroup = "+groupId;
			IList user_group_relations = DBAccess.Instance.ExecuteHibernateQuery(query_string);
			foreach (TPmgroupPmuser group_user_relation in user_group_relations)
			{
				DBAccess.Instance.Delete(group_user_relation);
			}
		}
		/// <summary>
		/// <para>Removes all relations from the pmgroup_pmuser table concerning the pmuser with
		/// UserId = userId</para>
		/// <para>Result of this operation is that the user userId is no longer a member of any
		/// group.</para>
		/// </summary>
		/// <param name="userId">The user ID</param>
		public void DeleteGroupUserRelationsByUserQuery(int userId)
		{
			// Same one-by-one delete, keyed on the user only.
			string query_string = "from "+typeof(TPmgroupPmuser)+" gu where gu.LnPmuser = "+userId;
			IList user_group_relations = DBAccess.Instance.ExecuteHibernateQuery(query_string);
			foreach (TPmgroupPmuser group_user_relation in user_group_relations)
			{
				DBAccess.Instance.Delete(group_user_relation);
			}
		}
	}
}
