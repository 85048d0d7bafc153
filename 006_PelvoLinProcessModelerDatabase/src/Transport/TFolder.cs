/*
 * Concrete persistent folder type. Its constructors set the id, the parent and name, or all
 * fields. TableName prefixes "folder" with the active connection's schema name and reads the
 * configuration on each access.
 */
using System;

using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	[Serializable]
	public class TFolder : FolderData
	{
		public TFolder()
		{}

		/// <summary>
		/// This id-only stub is used by FolderData.GetFolder for the trash and by
		/// CreateFolderDataFromExisting for the parent.
		/// </summary>
		public TFolder( int id )
		{
			FolderId = id;
		}
		
		public TFolder( TFolder parent, string name )
		{
			LnParent = parent;
			Name = name;
		}
		
		public TFolder( int folderId, FolderData parent, string name, string grants )
		{
			FolderId = folderId;
			LnParent = parent;
			Name = name;
			Grants = grants;
		}
		
		public static string TableName {
            get { return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName; }
		}
		
		private static readonly string tableName = "folder";
	}
}
