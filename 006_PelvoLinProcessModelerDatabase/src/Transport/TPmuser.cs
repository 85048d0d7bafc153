/*
 * Concrete user type for the pmuser table, keeping the group-membership list in its own field.
 * TableName prefixes the table with the active connection's schema.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TPmuser.
	/// </summary>
	[Serializable]
	public class TPmuser : UserData
	{
		private static readonly string tableName = "pmuser";

		/// <summary>
		/// Sets only the id; the membership list stays null, unlike with the parameterless
		/// constructor.
		/// </summary>
		public TPmuser(int id)
		{
			userId = id;
		}

		public TPmuser()
		{
			lazyPmgroupPmuserList = new ArrayList();
		}

		/// <summary>
		/// Chains to the parameterless constructor for an empty membership list; the password hash
		/// keeps the empty base default.
		/// </summary>
		public TPmuser(string login, string privilege)
			: this()
		{
			this.login = login;
			this.description = String.Empty;
			this.privilege = privilege;
		}

		protected override IList LazyPmgroupPmuserList
		{
			get
			{
				return lazyPmgroupPmuserList;
			}
			set
			{
				lazyPmgroupPmuserList = value;
			}
		}
		private IList lazyPmgroupPmuserList;

		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + '.' + tableName;
			}
		}
	}
}
