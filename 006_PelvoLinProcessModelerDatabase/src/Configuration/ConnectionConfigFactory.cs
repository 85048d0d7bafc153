/*
 * Builds a database connection configuration from registry data. A lazily created single factory
 * reads the type value stored under the base key plus the id, picks the matching configuration
 * class, and has it load its settings. Unknown types give null, and so does any exception, after
 * it is logged.
 */
using System;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
    public sealed class ConnectionConfigFactory
    {
        private static ConnectionConfigFactory instance = null;

        private ConnectionConfigFactory() { }
        public static ConnectionConfigFactory Instance
        {
            get
            {
                // The instance is created on first access, with no locking.
                if (instance == null)
                {
                    instance = new ConnectionConfigFactory();
                }
                return instance;
            }
        }

        public ConnectionConfig MakeFromRegistry(string registryBase, string id)
        {
            try
            {
                ConnectionConfig cnf = null;
                // For example, base "Conns\\" and id "db1" read "Conns\\db1\\Type". Matching is
                // exact and case-sensitive, so "mssql" yields null.
                string nType = Core.Util.RegistryHelper.GetValueData(registryBase + id + "\\Type").ToString();
                switch (nType)
                {
                    case "MSSQL":
                        cnf = new MsSqlConnectionConfig(id);
                        break;
                    case "Oracle":
                        cnf = new OracleConnectionConfig(id);
                        break;
                    case "MySQL":
                        cnf = new MySqlConnectionConfig(id);
                        break;
                }
                if (cnf != null)
                {
                    // Load receives only the base key, because the configuration was already given
                    // the id in its constructor.
                    cnf.Load(registryBase);
                }
                return cnf;
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
                PMLogger.Instance.DebugLog(e);
            }
            // This is reached only when the try block threw.
            return null;
        }
    }
}
