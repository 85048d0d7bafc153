/*
 * Transport object for the repository_info row, holding an id, a version string and EULA text, and
 * marked INonUpdatable. The empty constructor gives every field an empty string. Each read of
 * TableName resolves the schema from the active connection by reloading the registry.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;


namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Transport class for TRepositoryInfo.
	/// </summary>
	[System.Serializable]
    public class TRepositoryInfo : INonUpdatable
    {
        private static readonly string tableName = "repository_info";		
		
		private string id;
		private string version;
		private string eula;

		#region Properties

		public static string TableName
		{
            get
            {
                ConnectionConfig connection = new ConnectionConfigurations().GetActiveConnectionConfig();				
                return connection.SchemaName + "."+ tableName;
            }
        }

		#endregion

		#region Constructors

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public TRepositoryInfo() 
		{
            this.id = string.Empty;
            this.version = string.Empty;
            this.eula = string.Empty;
		}
		
		/// <summary>
		/// Constructor for new object.
		/// </summary>
		public TRepositoryInfo(string version, string eula) : this()
		{    
            // Overwrites the empty id set by this() with null, so a newly built object carries no
            // id.
            this.id = null;
            this.version = version;
            this.eula = eula;		
        }
		#endregion

        /// <summary>
        /// Id.
        /// </summary>
        public virtual string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Version.
        /// </summary>
        public virtual string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Eula.
        /// </summary>
        public virtual string Eula
        {
            get
            {
                return this.eula;
            }
            set
            {
                this.eula = value;
            }
        }
    }
}
