/*
 * Runs single-value SQL queries through DBAccess.Instance that return server, database or row
 * identifiers, converting each result to a string. Each statement is written for one database
 * server type (MS SQL, Oracle or MySQL), so only the methods that match the active connection will
 * run.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.Queries
{
  public  class  DBHashQuery
    {
        public string  GetMsSqlServernameQuery()
        {
            return System.Convert.ToString (DBAccess.Instance.ExecuteSimpleQuery ("select @@servername"));
        }

        public string GetMsSqlDbNameQuery()
        {
            return System.Convert.ToString (DBAccess.Instance.ExecuteSimpleQuery ("select DB_NAME()"));
        }

        public string GetOracleRowidQuery()
        {
            // The license table name comes from TLicense.TableName, so it is qualified with the
            // active schema.
            return System.Convert.ToString (DBAccess.Instance.ExecuteSimpleQuery ("select rowid from " + Transport.TLicense.TableName));
        }
        
        public string GetOracleDbNameQuery()
        {
            return System.Convert.ToString (DBAccess.Instance.ExecuteSimpleQuery ("select SYS_CONTEXT('USERENV','DB_NAME') from dual"));
        }
        
        public string GetMySqlDbNameQuery()
        {
            return System.Convert.ToString (DBAccess.Instance.ExecuteSimpleQuery ("select database()"));
        }
    }
}
