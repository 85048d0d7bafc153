/*
 * Reads KPI data from MySQL through the MySql.Data client. The constructor passes the connection
 * string, the isSql flag and the command to DbKpiReader. GetDataSet opens a new connection for
 * each call, fills a DataSet and closes the connection. The overrides supply "SHOW TABLES" and
 * describe its result columns for table listing, with no owner column.
 */
using System.Data;
using System.Data.Odbc;

using PelvoLin.ProcessModeler.Database.Configuration;
using MySql.Data.MySqlClient;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
	/// <summary>
	/// Reads KPI data from a MySQL database.
	/// </summary>
	public class MySqlKpiReader : DbKpiReader
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="T:MySqlKpiReader"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="isSql">if set to <c>true</c> [is SQL].</param>
        /// <param name="command">The command.</param>
        public MySqlKpiReader(ConnectionConfig connection, bool isSql, string command)
            : base(connection.ConnectionString, isSql, command)
		{
		}

        /// <summary>
        /// Follows the same open, fill and close pattern as the ODBC reader. The finally block
        /// releases the adapter and connection even when Open or Fill throws.
        /// </summary>
        protected override DataSet GetDataSet(string connection, string command)
        {
            MySqlConnection conn = null;
            MySqlDataAdapter adapter = null;
            try
            {
                conn = new MySqlConnection(connection);
                conn.Open();

                MySqlCommand mySqlCommand = new MySqlCommand(command, conn);
                adapter = new MySqlDataAdapter();
                adapter.SelectCommand = mySqlCommand;

                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
            finally
            {
                if (adapter != null)
                    adapter.Dispose();
                if (conn != null)
                    conn.Close();
            }
        }

        protected override string GetTableNameCommand
        {
            get { return "SHOW TABLES"; }
        }

        /// <summary>
        /// SHOW TABLES returns a single column whose name contains the database name, so the column
        /// is taken by position rather than by a fixed name.
        /// </summary>
        protected override string GetTableNameColumnName(DataTable dataTable)
        {
            return dataTable.Columns[0].ColumnName;
        }

        /// <summary>
        /// The SHOW TABLES result has no owner column, so null is returned.
        /// </summary>
        protected override string GetTableOwnerColumnName(DataTable dataTable)
        {
            return null;
        }
    }
}
