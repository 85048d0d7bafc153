/*
 * Base for KPI readers backed by relational databases. Make chooses the concrete reader from the
 * type of connection configuration. GetTabelNames runs the subclass's table-list command and reads
 * the name and owner columns the subclass names, producing owner-qualified table names where an
 * owner value exists.
 */
using System;
using System.Collections;
using System.Data;
using PelvoLin.ProcessModeler.Database.Configuration;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using System.Data.Odbc;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
	/// <summary>
	/// DbKpiReader retrieves KPIs from a relation database.
	/// </summary>
	public abstract class DbKpiReader : KpiReader
	{
		// abstract members

		protected abstract string GetTableNameCommand { get; }
		/// <summary>
		/// Subclasses give the result columns that hold the table name and owner; a null owner
		/// column leaves every name unqualified.
		/// </summary>
		protected abstract string GetTableNameColumnName( DataTable dataTable );
		protected abstract string GetTableOwnerColumnName( DataTable dataTable );

		// constructors

		public DbKpiReader( string connection, bool isSql, string command )
			: base( connection, isSql ? command : "select * from " + command )// if command isn't actually a sql command, it's the name of a table to select *
		{}

		// static methods

		public static DbKpiReader Make( ConnectionConfig connection, bool isSql, string command )
		{
			// Checked in order: MySQL, Oracle, MS SQL. Oracle picks the ADO or OLE DB reader by
			// UseAdo, and any other configuration type yields null.
			if ( connection is MySqlConnectionConfig )
			{
				return new MySqlKpiReader( connection, isSql, command );
			}
			if ( connection is OracleConnectionConfig )
			{
				if ( ( (OracleConnectionConfig) connection ).UseAdo )
					return new OracleAdoKpiReader( connection, isSql, command );
				else
					return new OracleOleDbKpiReader( connection, isSql, command );
			}
			if ( connection is MsSqlConnectionConfig )
			{
				return new MsSqlKpiReader( connection, isSql, command );
			}
			return null;
		}

		// specific methods

        // Get the list of tables with stored KPIs
        public override ICollection GetTabelNames()
        {
            DataSet dbTableNames = GetDataSet( Connection, GetTableNameCommand );
            // Only a result holding exactly one table is read; a null or multi-table result gives
            // an empty list.
            if ( ( dbTableNames != null ) && ( dbTableNames.Tables.Count == 1 ) )
            {
                return GetTabelNames( dbTableNames.Tables[0] );
            }

            return (ICollection)new ArrayList();
        }

		// shared members
		
		protected ICollection GetTabelNames( DataTable dataTable )
		{
			ArrayList names = new ArrayList();
			if ( dataTable != null )
			{
				String nameColumn = GetTableNameColumnName( dataTable );
				String ownerColumn = GetTableOwnerColumnName( dataTable );
				foreach ( DataRow row in dataTable.Rows )
				{
					// Rows with a null name are skipped. An owner is prefixed only when that
					// column exists and is not null, so owner HR and name KPI_SALES give
					// HR.KPI_SALES.
					if ( !row.IsNull( nameColumn ) )
					{
						string name = row[nameColumn].ToString();
						if ( ( ownerColumn != null ) && !row.IsNull( ownerColumn ) )
							name = row[ownerColumn].ToString() + '.' + name;
						names.Add( name );
					}
				}
			}
			return names;
		}
	}
}
