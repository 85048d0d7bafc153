using System;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;



namespace PelvoLin.ProcessModeler.Database.Transport
{
   /// <summary>
   /// The Serializable attribute is not inherited, so this class needs its own to be serialized.
   /// </summary>
   [Serializable]
	public class TPmgroup : GroupData	
	{
		// -------------------------------------------------------------
		// Members
		// -------------------------------------------------------------
		private static readonly string tableName = "pmgroup";

		// -------------------------------------------------------------
		// Static Properties
		// -------------------------------------------------------------
		public static string TableName 
		{
			get 
			{
				// Resolved again on every access, so it follows the connection that is active at
				// that moment. A schema "pm" gives "pm.pmgroup".
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
		// -------------------------------------------------------------
		// Construction
		// -------------------------------------------------------------
		
		public TPmgroup()
		    
		{
		}

		/// <summary>
		/// Create a group with the given id.
		/// </summary>
		/// <param name="id"></param>
		public TPmgroup(int id)
		{
			// Sets the id field inherited from GroupData.
			this.id = id;
		}

		/// <summary>
		/// Create a group with its parent, name, description and privilege.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="privilege"></param>
		public TPmgroup(TPmgroup parent,string name, string description, string privilege)
		{
			// All four fields are inherited from GroupData and are stored as given.
			this.parent = parent;
			this.name = name;
			this.description = description;
			this.privilege = privilege;
		}
	}
}
