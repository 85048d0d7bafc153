/*
 * Reads KPI rows from an Excel sheet over ODBC. The constructor gives the base class a connection
 * string for the .xls driver and a SELECT over the named sheet. It then switches to the
 * multi-format driver when the file ends in .xlsx. GetDataSet opens a connection, fills a DataSet
 * and closes the connection again. Table names are never listed for workbooks.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Simulation
{
	/// <summary>
	/// Summary description for ExcelKPI.
	/// </summary>
	public class ExcelKpiReader : KpiReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelKpiReader"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="tableName">Name of the table.</param>
        public ExcelKpiReader(string fileName, string tableName)
            : base("Driver={Microsoft Excel Driver (*.xls)};" + "DriverId=790;" + "DBQ=" + fileName,
                   "SELECT * " + "from [" + SanitizeSheetName(tableName) + "$]")
		{
            // The base constructor has already stored the .xls driver string. Only a name ending
            // in .xlsx, in any case, replaces it. A null name keeps the .xls string with an empty
            // DBQ value.
            if (fileName != null)
            {
                if (fileName.ToLower(new CultureInfo("en")).EndsWith(".xlsx"))
                {
                    Connection = "Driver={Microsoft Excel Driver (*.xls, *.xlsx, *.xlsm, *.xlsb)};" + "DriverId=790;" + "DBQ=" + fileName;
                }
            }
		}

        /// <summary>
        /// For example, "Data]x" becomes "Datax", so the query reads "[Datax$]". A null name leaves
        /// the brackets holding only "$".
        /// </summary>
        private static string SanitizeSheetName(string tableName)
        {
            if (tableName == null)
                return null;
            // Excel sheet names cannot contain ']', so it can never close the identifier legitimately
            return tableName.Replace("]", string.Empty);
        }

        /// <summary>
        /// The finally block disposes the adapter and closes the connection even when Open or Fill
        /// throws. The returned DataSet holds its rows after the connection closes.
        /// </summary>
        protected override DataSet GetDataSet(string connection, string command)
        {
            OdbcConnection conn = null;
            OdbcDataAdapter adapter = null;
            try
            {
                conn = new OdbcConnection(connection);
                conn.Open();

                OdbcCommand odbcCommand = new OdbcCommand(command, conn);
                adapter = new OdbcDataAdapter();
                adapter.SelectCommand = odbcCommand;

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

        /// <summary>
        /// Always empty, so no sheet names are reported.
        /// </summary>
        public override ICollection GetTabelNames()
        {
            return new ArrayList();
        }
	}
}
