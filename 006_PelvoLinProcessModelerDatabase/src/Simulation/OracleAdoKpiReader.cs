/*
 * Gives DbKpiReader an Oracle back end. The constructor passes the configured connection string on
 * to the base class. GetDataSet runs one command per call on a new connection and returns the
 * filled DataSet. The table-name query lists ALL_TABLES, and the two column-name overrides return
 * the columns that query selects.
 */
using System.Data;
using System.Data.OracleClient;

using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Simulation
{
	/// <summary>
	/// Supplies an Oracle implementation of DbKpiReader
	/// </summary>
	public class OracleAdoKpiReader : DbKpiReader
	{
		public OracleAdoKpiReader( ConnectionConfig connection,
            bool isSql, string command ) : base( connection.ConnectionString, isSql,
			command ) {}

		/// <summary>
		/// Each call opens its own connection; the finally block disposes the adapter and closes
		/// the connection whether Fill succeeds or throws.
		/// </summary>
		protected override DataSet GetDataSet( string connection, string command )
		{
			OracleConnection oraConnection = null;
			OracleDataAdapter oraAdapter = null;
			try
			{
				oraConnection = new OracleConnection( connection );
				oraConnection.Open();
				OracleCommand oraCommand = new OracleCommand( command, oraConnection );
				oraAdapter = new OracleDataAdapter();
				oraAdapter.SelectCommand = oraCommand;
				DataSet result = new DataSet();
				// Fill adds one DataTable per result set that the command returns.
				oraAdapter.Fill( result );

				return result;
			}
			finally
			{
				if ( oraAdapter != null )
				{
					oraAdapter.Dispose();
				}
				if ( oraConnection != null )
				{
					oraConnection.Close();
				}
			}
		}

		protected override string GetTableNameCommand
		{
			get { return "select TABLE_NAME, OWNER from ALL_TABLES"; }
		}
        
		/// <summary>
		/// Returns the fixed column name selected by GetTableNameCommand, whatever table is passed.
		/// </summary>
		protected override string GetTableNameColumnName( DataTable dataTable )
		{
			return "TABLE_NAME";
		}

		protected override string GetTableOwnerColumnName( DataTable dataTable )
		{
			return "OWNER";
		}
	}
}
