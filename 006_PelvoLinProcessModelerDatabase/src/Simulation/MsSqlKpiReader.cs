/*
 * Supplies the SQL Server parts of the KPI reader. The base gets the connection string of the
 * given configuration. Tables are listed with the sp_tables system procedure, whose result columns
 * are TABLE_NAME and TABLE_OWNER, and commands run through GetDataSet.
 */
using System.Data;
using System.Data.SqlClient;
using PelvoLin.ProcessModeler.Database.Configuration;

namespace PelvoLin.ProcessModeler.Database.Simulation {
  public class MsSqlKpiReader : DbKpiReader {

    public MsSqlKpiReader(ConnectionConfig connection, bool isSql, string command) : base(connection.ConnectionString, isSql, command) { }

    protected override string GetTableNameCommand {
      get {
        return "EXEC sp_tables";
      }
    }

    /// <summary>
    /// The column name is fixed, so the table argument is not examined.
    /// </summary>
    protected override string GetTableNameColumnName(DataTable dataTable) {
      return "TABLE_NAME";
    }

    protected override string GetTableOwnerColumnName(DataTable dataTable) {
      return "TABLE_OWNER";
    }

    /// <summary>
    /// Opens a new connection for each call and fills a fresh DataSet with the result sets the
    /// command returns. The finally block disposes the adapter and closes the connection whether or
    /// not Open or Fill throws.
    /// </summary>
    protected override DataSet GetDataSet(string connection, string command) {
      SqlConnection conn = null;
      SqlDataAdapter dataAdapter = null;
      try {
        conn = new SqlConnection(connection);
        conn.Open();
        SqlCommand comm = new SqlCommand(command, conn);
        dataAdapter = new SqlDataAdapter();
        dataAdapter.SelectCommand = comm;
        DataSet result = new DataSet();
        dataAdapter.Fill(result);
        return result;
      }
      finally {
        if (dataAdapter != null) {
          dataAdapter.Dispose();
        }
        if (conn != null) {
          conn.Close();
        }
      }
    }
  }
}
