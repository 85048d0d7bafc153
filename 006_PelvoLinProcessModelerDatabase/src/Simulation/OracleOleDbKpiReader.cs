/*
 * OLE DB KPI reader for Oracle. It lists tables by querying ALL_TABLES and reads the TABLE_NAME
 * and OWNER columns.
 */
using PelvoLin.ProcessModeler.Database.Configuration;

using System.Data;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
	public class OracleOleDbKpiReader : OleDbKpiReader
	{
		public OracleOleDbKpiReader(ConnectionConfig connection, bool isSql, string command)
			: base(connection.ConnectionString, isSql, command)
		{}
		protected override string GetTableNameCommand
		{
			get
			{
				// ALL_TABLES covers every schema visible to the connected user, so the same name
				// can appear under several owners.
				return
					"select TABLE_NAME, OWNER from ALL_TABLES";
			}
		}

		protected override string GetTableNameColumnName(DataTable dataTable)
		{
			return "TABLE_NAME";
		}

		protected override string GetTableOwnerColumnName(DataTable dataTable)
		{
			return "OWNER";
		}
	}
}
