/*
 * Fills a DataSet through OleDb for a KPI reader. GetDataSet opens a connection from the given
 * connection string, and an adapter runs the command text into a new DataSet. Both are released
 * before the result is returned.
 */
using System.Data;

namespace PelvoLin.ProcessModeler.Database.Simulation
{
    public abstract class OleDbKpiReader : DbKpiReader
    {
        public OleDbKpiReader(string connection, bool isSql, string command)
            : base(connection, isSql, command)
        {
        }

        /// <summary>
        /// Errors from Open or Fill are not caught and reach the caller. The finally block still
        /// runs, and its null checks cover a failure that happens before the connection or adapter
        /// exists.
        /// </summary>
        protected override DataSet GetDataSet(string connection, string command)
        {
            System.Data.OleDb.OleDbConnection oleDbConnection = null;
            System.Data.OleDb.OleDbDataAdapter oleDbDataAdapter = null;

            try
            {
                oleDbConnection = new System.Data.OleDb.OleDbConnection(connection);
                oleDbConnection.Open();

                // Read data from database
                System.Data.OleDb.OleDbCommand dbCommand = new System.Data.OleDb.OleDbCommand(command, oleDbConnection);

                oleDbDataAdapter = new System.Data.OleDb.OleDbDataAdapter();
                oleDbDataAdapter.SelectCommand = dbCommand;

                DataSet dataSet = new DataSet();
                oleDbDataAdapter.Fill(dataSet);

                return dataSet;
            }
            finally
            {
                if (oleDbDataAdapter != null)
                    oleDbDataAdapter.Dispose();

                if (oleDbConnection != null)
                    oleDbConnection.Close();
            }
        }
    }
}
