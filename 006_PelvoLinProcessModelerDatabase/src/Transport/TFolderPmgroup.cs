/*
 * Link record that ties one TFolder to one TPmgroup, with an int id and a record of who changed it
 * and when. TableName qualifies "folder_pmgroup" with the schema of the active connection.
 */
namespace PelvoLin.ProcessModeler.Database.Transport {

	using System;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Database.Configuration;

	[Serializable]
	public class TFolderPmgroup : CommonMembers {
		
		private static readonly string tableName = "folder_pmgroup";

		private int id_folder_pmgroup;
		private TFolder ln_folder;
		private TPmgroup ln_pmgroup;
		private DateTime modified_on;
		private string modified_by;

		/// <summary>
		/// The id starts at 0 and the modification time at DateTime.MinValue. The folder link gets
		/// a new TFolder, while the group link stays null.
		/// </summary>
		public TFolderPmgroup() {
			id_folder_pmgroup = 0;
			ln_folder = new TFolder();
			ln_pmgroup = null;
			modified_on = DateTime.MinValue;
			modified_by = string.Empty;
		}
		
		/// <summary>
		/// Chains to the default constructor first, so the id keeps 0 and the four arguments
		/// replace the other defaults.
		/// </summary>
		public TFolderPmgroup(TFolder ln_folder, TPmgroup ln_pmgroup, DateTime modified_on, string modified_by) : this() {
			this.ln_folder = ln_folder;
			this.ln_pmgroup = ln_pmgroup;
			this.modified_on = modified_on;
			this.modified_by = modified_by;
		}

		public virtual int FolderPmgroupId {
			get { return id_folder_pmgroup; }
			set { id_folder_pmgroup = value; }
		}

		public virtual TFolder LnFolder {
			get { return ln_folder; }
			set { ln_folder = value; }
		}

		public virtual TPmgroup LnPmgroup {
			get { return ln_pmgroup; }
			set { ln_pmgroup = value; }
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
		/// Reads the active configuration on every call; with schema "dbo" it returns
		/// "dbo.folder_pmgroup".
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
