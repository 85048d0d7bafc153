/*
 * Link record that ties a TPmgroup to a TPmuser, with an int id and a modification stamp.
 * TableName qualifies "pmgroup_pmuser" with the active connection's schema.
 */
namespace PelvoLin.ProcessModeler.Database.Transport {

	using System;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Database.Configuration;

	[Serializable]
	public class TPmgroupPmuser : CommonMembers {

		private int id_pmgroup_pmuser;
		private TPmgroup ln_pmgroup;
		private TPmuser ln_pmuser;
		private DateTime modified_on;
		private string modified_by;

		private static readonly string tableName = "pmgroup_pmuser";

		/// <summary>
		/// The user link gets a new TPmuser and the group link stays null. The modification time
		/// starts at DateTime.MinValue and the modifier at an empty string.
		/// </summary>
		public TPmgroupPmuser() {
			id_pmgroup_pmuser = 0;
			ln_pmgroup = null;
			ln_pmuser = new TPmuser();
			modified_on = DateTime.MinValue;
			modified_by = string.Empty;
		}
	
		/// <summary>
		/// Takes only the two links; the id, ModifiedOn and ModifiedBy keep the defaults set by
		/// this().
		/// </summary>
		public TPmgroupPmuser(TPmgroup ln_pmgroup, TPmuser ln_pmuser) : this() {
			this.ln_pmgroup = ln_pmgroup;
			this.ln_pmuser = ln_pmuser;
		}

		public virtual int PmgroupPmuserId {
			get { return id_pmgroup_pmuser; }
			set { id_pmgroup_pmuser = value; }
		}

		public virtual TPmgroup LnPmgroup {
			get { return ln_pmgroup; }
			set { ln_pmgroup = value; }
		}

		public virtual TPmuser LnPmuser {
			get { return ln_pmuser; }
			set { ln_pmuser = value; }
		}

		public override DateTime ModifiedOn {
			get { return modified_on; }
			set { modified_on = value; }
		}
			
		public override string ModifiedBy {
			get { return modified_by; }
			set { modified_by = value; }
		}

		/// <summary>
		/// Rebuilt on every call, so schema "dbo" gives "dbo.pmgroup_pmuser".
		/// </summary>
		public static string TableName {
			get {
				ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();
				ConnectionConfig activeConnectionConfig = connectionConfigurations.GetActiveConnectionConfig();
				return activeConnectionConfig.SchemaName + "." + tableName;
			}
		}
	}
}
