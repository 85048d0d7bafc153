/*
 * Reads KPI tables from an Access file through OLE DB. The Jet provider is used by default and
 * replaced with ACE for .accdb files. Table names come from the OLE DB schema rather than from a
 * SQL query.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
	public class AccessKpiReader : OleDbKpiReader
	{
		public AccessKpiReader(string fileName, string tableName)
			: base("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";",
					false, '[' + tableName + ']')
		{
			// Lower-casing under a fixed English culture keeps the extension check independent of
			// the current culture, so "Data.ACCDB" selects ACE while ".mdb" keeps Jet.
			if (fileName != null && fileName.ToLower(new CultureInfo("en")).EndsWith(".accdb"))
			{
				Connection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";";
			}
		}

		public override ICollection GetTabelNames()
		{
			OleDbConnection connection = null;
			try
			{
				connection = new OleDbConnection(Connection);
				connection.Open();
				// The fourth restriction is the table type, so only rows of type TABLE are
				// returned.
				return GetTabelNames(connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }));
			}
			finally
			{
				// Runs on both success and exception, so the connection is closed even if Open or
				// the schema read throws.
				if (connection != null)
				{
					connection.Close();
				}

			}
		}

		protected override string GetTableNameCommand
		{
			get
			{
				return null;
			}
		}

		protected override string GetTableNameColumnName(DataTable dataTable)
		{
			return "TABLE_NAME";
		}

		protected override string GetTableOwnerColumnName(DataTable dataTable)
		{
			return null;
		}
	}
}
