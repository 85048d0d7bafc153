using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

using NHibernate;
using NHibernate.Cfg;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.License;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.ObjectData;
using NHibernate.Util;

namespace PelvoLin.ProcessModeler.Database
{
    /// <summary>
    /// Singleton entry point for all database work. NHibernate configuration, the active connection
    /// configuration and the server availability status are static, so every caller shares them.
    /// </summary>
    public sealed class DBAccess
    {
        #region Nested types
        /// <summary>
        /// Defines an enumerator for indicating the BPB_Spider server availability status.
        /// </summary>
        /// <remarks>
        /// Possible values are:
        /// <list type="bullet">
        /// <term><c>Undefined</c></term>
        /// <description>The server availability status is undefined because is has not yet been checked.</description>
        /// <term><c>Available</c></term>
        /// <description>The server is available.</description>
        /// <term><c>NotAvailable</c></term>
        /// <description>The server is not available.</description>
        /// </list>
        /// </remarks>
        /// <seealso cref="ServerAvailability"/>
        public enum ServerAvailabilityStatus
        {
            /// <remarks>The server availability status is undefined because is has not yet been checked.</remarks>
            Undefined,
            /// <remarks>The server is available.</remarks>
            Available,
            /// <remarks>The server is not available.</remarks>
            NotAvailable
        }
        #endregion Nested types
        #region Constants
        // NHibernate names its settings without a "hibernate." prefix.
        private const string HIBERNATE_CONNECTION_DIALECT = "dialect";

        private const string HIBERNATE_CONNECTION_DRIVER = "connection.driver_class";

        private const string HIBERNATE_CONNECTION_PROVIDER = "connection.provider";

        private const string HIBERNATE_CONNECTION_STRING = "connection.connection_string";

        private const string HIBERNATE_DEFAULT_SCHEMA = "default_schema";

        private const string HIBERNATE_REFLECTION_OPTIMIZER = "use_reflection_optimizer";

        private const string HIBERNATE_SHOW_SQL = "show_sql";

        /// <summary>
        /// Name given to an unnamed thread the first time the singleton is built.
        /// </summary>
        private const string MAIN_THREAD = "MainThread";

        private const string ORACLE_SCHEMA_TEST_STRING = "select USERNAME from ALL_USERS where USERNAME = :userName";

        private const string ORACLE_SCHEMA_TEST_PARAMETER = "userName";

        private const string PARAM = "param";

        /// <summary>
        /// Placeholder in embedded mapping resources that LoadMappings replaces with the schema
        /// name followed by a dot.
        /// </summary>
        private const string SCHEMA = "%SCHEMA%";

        private const string SCHEMA_NAME_ERROR = "pm.logger.schemanamerror";

        private const string TRANSACTION_ERROR = "pm.logger.transactionerror";
        #endregion
        #region Fields

        private static readonly object padlock = new object();

        private static NHibernate.Cfg.Configuration configuration = null;

        private static ConnectionConfig connectionConfiguration = null;

        private static DBAccess instance = null;

        private static DBAccess.ServerAvailabilityStatus serverAvailabilityStatus =
            DBAccess.ServerAvailabilityStatus.Undefined;

        #endregion

        #region Constructors

        private DBAccess()
        {
            // This sets NHibernate's process-wide environment flag. SetNewConfiguration separately
            // writes "false" into each configuration it builds.
            NHibernate.Cfg.Environment.UseReflectionOptimizer = true;

            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = MAIN_THREAD;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Lazily creates the singleton under a lock. Init replaces the instance without taking the
        /// lock.
        /// </summary>
        public static DBAccess Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new DBAccess();
                    }

                    return instance;
                }
            }
        }

        /// <summary>
        /// These three flags live on the current DBSession, not on this object. Setting them here
        /// changes the state seen by every other caller of that session.
        /// </summary>
        public bool GlobalOperationIsRunning
        {
            get { return DBSession.CurrentSession.RunningGlobal; }
            set { DBSession.CurrentSession.RunningGlobal = value; }
        }

        public bool GlobalOperationErrorOccured
        {
            get { return DBSession.CurrentSession.GlobalError; }
            set { DBSession.CurrentSession.GlobalError = value; }
        }

        public bool ErrorOccuredDuringOperation
        {
            get { return DBSession.CurrentSession.TransactionError; }
            set { DBSession.CurrentSession.TransactionError = value; }
        }

        ///<summary>
        ///Gets the BPB_Spider server availability status.
        ///</summary>
        ///<value>
        ///The BPB_Spider server availability status.
        ///</value>
        ///<remarks>
        ///<para>
        ///If the server availability status has not been checked yet, this property invokes the <see cref="RefreshServerAvailability"/> method.
        ///</para>
        ///</remarks>
        public static ServerAvailabilityStatus ServerAvailability
        {
            get
            {
                // Only the first read checks the server. After that the cached status is returned
                // until RefreshServerAvailability runs again or the setter changes it.
                if (serverAvailabilityStatus == ServerAvailabilityStatus.Undefined)
                    RefreshServerAvailability();

                return serverAvailabilityStatus;
            }
            set
            {
                serverAvailabilityStatus = value;
            }
        }

        /// <summary>
        /// Returns a connection configuration that is currently used
        /// </summary>
        public ConnectionConfig ConnectionConfiguration
        {
            get { return connectionConfiguration; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Initializes a new instance of the DBAccess singleton class.
        /// </summary>
        public static void Init()
        {
            //Create new singleton instance of DBAccess class.
            instance = new DBAccess();

            //Creates new instance of NHibernate.Cfg.Configuration class "clean" from any applications hibernate configurations.
            configuration = new NHibernate.Cfg.Configuration();

            //CHANGE to current BPB_Spider database configuration.
            instance.SetNewConfiguration(new ConnectionConfigurations().GetActiveConnectionConfig());
        }

        /// <summary>
        /// Test connection to database. Used for new connection configuration testing.
        /// </summary>
        /// <param name="connectionConfig">A new connection configuration.</param>
        /// <returns>Returns null if the connection to the database is correctly established. Returns exception if the connection fails.</returns>
        public static Exception TestConnection(ConnectionConfig connectionConfig)
        {
            return TestConnection(connectionConfig, true);
        }

        /// <summary>
        /// Test connection to database. Used for new connection configuration testing.
        /// </summary>
        /// <param name="connectionConfig">A new connection configuration.</param>
        /// <returns>Returns null if the connection to the database is correctly established. Returns exception if the connection fails.</returns>
        public static Exception TestConnection(ConnectionConfig connectionConfig, bool testSchema)
        {
            // Builds a separate, throwaway session factory, so the active configuration and
            // DBSession are never touched by a test.
            ISession testSession = null;

            //Create and configure NHibernate session configuration.
            NHibernate.Cfg.Configuration testConfiguration = new NHibernate.Cfg.Configuration();

            testConfiguration.SetProperty(HIBERNATE_CONNECTION_PROVIDER, connectionConfig.NHIBERNATE_CONNECTION_PROVIDER);
            testConfiguration.SetProperty(HIBERNATE_CONNECTION_DIALECT, connectionConfig.NHIBERNATE_CONNECTION_DIALECT);
            testConfiguration.SetProperty(HIBERNATE_CONNECTION_DRIVER, connectionConfig.NHIBERNATE_CONNECTION_DRIVER);
            testConfiguration.SetProperty(HIBERNATE_CONNECTION_STRING, connectionConfig.NHIBERNATE_CONNECTION_STRING);
            testConfiguration.SetProperty(HIBERNATE_SHOW_SQL, "true");

            try
            {
                //Build NHibernate session factory and open a session.
                ISessionFactory sessionFactory = testConfiguration.BuildSessionFactory();
                testSession = sessionFactory.OpenSession();

                // As a side effect, this overwrites connectionConfig.SchemaName: with the
                // connection's database name, or for Oracle with the matched user name in lower
                // case.
                if (testSchema)
                {
                    //Determine schemaName from database configuration.
                    string schemaName = testSession.Connection.Database;

                    //Determine schema for ORACLE DBMS.
                    if (connectionConfig is OracleConnectionConfig)
                    {
                        #region Oracle schema testing
                        IDbCommand schemaTestCommand = testSession.Connection.CreateCommand();
                        schemaTestCommand.CommandText = ORACLE_SCHEMA_TEST_STRING;

                        IDbDataParameter userParameter = schemaTestCommand.CreateParameter();
                        userParameter.ParameterName = ORACLE_SCHEMA_TEST_PARAMETER;
                        // ALL_USERS stores user names in upper case, so the lookup value is
                        // upper-cased. A null SchemaName throws here and is returned as the
                        // exception.
                        userParameter.Value = connectionConfig.SchemaName.ToUpper();
                        schemaTestCommand.Parameters.Add(userParameter);

                        object result = schemaTestCommand.ExecuteScalar();

                        // No matching row means the schema does not exist, and the test fails with
                        // a localized message.
                        if (result != null)
                            schemaName = Convert.ToString(result).ToLower();
                        else
                            throw new Exception((CoreResourceHelper.Instance).GetStringValue(SCHEMA_NAME_ERROR));
                        #endregion
                    }

                    connectionConfig.SchemaName = schemaName;
                }

                if (testSession.Connection != null)
                {
                    IDbCommand dbTime = testSession.Connection.CreateCommand();
                    // A query for an unrecognised Type is an empty string, and that command
                    // throws, so the test fails.
                    dbTime.CommandText = GetDbTimeQuery(connectionConfig.Type);
                    object dbTimeResult = dbTime.ExecuteScalar();
                    // Both branches return null. Success only requires that ExecuteScalar did not
                    // throw.
                    if(dbTimeResult != null)
                    {
                        return null;
                    }
                    
                    return null;
                }
                
                return new Exception("Could not establish connection!");
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
                return e;
            }
            finally
            {
                if (testSession != null)
                    testSession.Close();
            }
        }


        ///<summary>
        ///Check if the Nhibernate session is established with the database.
        ///</summary>
        ///<returns>
        /// True if the connection is available; otherwise false.
        /// </returns>
        private static bool ConnectionAvailable()
        {
            try
            {
                // No factory means SetNewConfiguration never succeeded. This is reported as
                // unavailable rather than throwing.
                if (DBSession.SessionFactory == null)
                    return false;

                // Reopening forces a real connection attempt, so a stale session does not count as
                // available.
                DBSession.ReopenCurrentSession();

                if (DBSession.CurrentSession.SessionInstance.Connection == null)
                    return false;

                return true;
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
                return false;
            }
        }

        ///<summary>
        ///Checks a BPB_Spider database server for availability.
        ///</summary>
        ///<returns>
        ///<c>true</c> if the BPB_Spider database server is available; otherwise, <c>false</c>.
        ///</returns>
        ///<seealso cref="ServerAvailability"/>
        public static bool CheckServerAvailability()
        {
           return ConnectionAvailable();
        }

        ///<summary>
        ///Refreshes the server availability status.
        ///</summary>
        ///<remarks>
        ///The method attempts to connect to a currently defined BPB_Spider database server. If the space can be established, the server is considered available. If the space can not be established, the server is considered unavailable.
        ///</remarks>
        ///<seealso cref="CheckServerAvailability()"/>
        public static void RefreshServerAvailability()
        {
            if (CheckServerAvailability())
            {
                serverAvailabilityStatus = ServerAvailabilityStatus.Available; 
            }
            else
            {
                serverAvailabilityStatus = ServerAvailabilityStatus.NotAvailable;
            }
        }

        /// <summary>
        /// Sets a new NHibernate configuration to the current <see cref="DBAccess"/> singleton instance according to the presented NHibernate configuration.
        /// </summary>
        /// <param name="newConfig">New NHibernate configuration.</param>
        public void SetNewConfiguration(ConnectionConfig newConfig)
        {
            try
            {
                //If the presented connection configuration represents Empty Connection Configuration exit the method.
                if (newConfig is EmptyConnectionConfig)
                    return;

                //Create new NHibernate configuration.
                configuration = new NHibernate.Cfg.Configuration();

                //Set NHibernate configuration properties.
                configuration.SetProperty(HIBERNATE_CONNECTION_PROVIDER, newConfig.NHIBERNATE_CONNECTION_PROVIDER);
                configuration.SetProperty(HIBERNATE_CONNECTION_DIALECT, newConfig.NHIBERNATE_CONNECTION_DIALECT);
                configuration.SetProperty(HIBERNATE_CONNECTION_DRIVER, newConfig.NHIBERNATE_CONNECTION_DRIVER);
                configuration.SetProperty(HIBERNATE_DEFAULT_SCHEMA, newConfig.SchemaName);
                configuration.SetProperty(HIBERNATE_CONNECTION_STRING, newConfig.NHIBERNATE_CONNECTION_STRING);
                // Overrides the process-wide optimizer flag set in the constructor, for this
                // configuration only.
                configuration.SetProperty(HIBERNATE_REFLECTION_OPTIMIZER, "false");

                //Alias name for generic NHibernate connection dialect.
                if (!configuration.Properties.ContainsKey(HIBERNATE_CONNECTION_DIALECT))
                    configuration.Properties.Add(HIBERNATE_CONNECTION_DIALECT, "NHibernate.Dialect.GenericDialect");

                // Mappings must be added before BuildSessionFactory. Each mapping's schema
                // placeholder is bound here, so a schema change needs a full reconfiguration.
                LoadMappings(newConfig.SchemaName);

                //Create new NHibernate session if the new configuration has a name.
                if (newConfig.Name != string.Empty)
                {
                    //Rebuild the NHibernate session factory.
                    DBSession.SessionFactory = configuration.BuildSessionFactory();

                    //Set the new connection configuration as the current configuration;
                    connectionConfiguration = newConfig;

                    //Reopen the current NHibernate session.
                    DBSession.ReopenCurrentSession();
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. Callers cannot tell that the old factory may still be
                // active.
                PMLogger.Instance.Log(e);
            }
        }

        private static void LoadMappings(string schemaName)
        {
            System.Reflection.Assembly assemb = System.Reflection.Assembly.GetExecutingAssembly();
            string[] names = assemb.GetManifestResourceNames();

            // Every manifest resource in this assembly is loaded as XML. A non-XML resource, or
            // one without a "param" element, throws and aborts the whole reconfiguration.
            foreach (string name in names)
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(assemb.GetManifestResourceStream(name));

                System.Xml.XmlNodeList nodes = doc.GetElementsByTagName(PARAM);
                System.Xml.XmlNode node = nodes[0];
                // Only the first "param" element is rewritten. For example, "%SCHEMA%document"
                // with schema "pm" becomes "pm.document".
                node.InnerText = node.InnerText.Replace(SCHEMA, schemaName + ".");

                configuration.AddDocument(doc);
            }
        }

        /// <summary>
        /// Executes NHibernate query.
        /// </summary>
        /// <param name="command">NHibernate query.</param>
        /// <returns>Query result.</returns>
        public IList ExecuteHibernateQuery(string command, int maxResult)
        {
            try
            {
                DBSession.StartCurrentSession();

                IQuery query = DBSession.CurrentSession.SessionInstance.CreateQuery(command);

                // Int32.MaxValue is the "no limit" sentinel, so no row cap is sent to the
                // database.
                if(maxResult != Int32.MaxValue)
                    query.SetMaxResults(maxResult);

                return query.List();
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public IList ExecuteHibernateQuery(string command)
        {
            return ExecuteHibernateQuery(command, Int32.MaxValue);
        }

        #region Parametrized queries
        public IList ExecuteParametarizedQuery(String sqlQuery, IDictionary parameters)
        {
            return ExecuteParametarizedQuery(sqlQuery, parameters, int.MaxValue);
        }

        public IList ExecuteParametarizedQuery(String sqlQuery, IDictionary parameters, int maxResult)
        {
            IQuery query = null;

            try
            {
                DBSession.StartCurrentSession();

                query = DBSession.CurrentSession.SessionInstance.CreateQuery(sqlQuery);

                foreach (object key in parameters.Keys)
                {
                    // The current NHibernate refuses a parameter that the query does not name.
                    if (Array.IndexOf(query.NamedParameters, key.ToString()) >= 0)
                        query.SetParameter(key.ToString(), parameters[key]);
                }

                if(maxResult != Int32.MaxValue)
                    query.SetMaxResults(maxResult);

                return query.List();

            }
            catch (Exception e)
            {
                // Retries the same query once after 100 ms. If the query was never created, the
                // original exception is rethrown into the failure handler.
                try
                {
                    Thread.Sleep(100);
                    if (query != null)
                        return query.List();
                    else
                        throw e;
                }
                catch (Exception e1)
                {
                    HandleTransactionFailure(e1);

                    return null;
                }
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }
        #endregion Parametrized queries

        public bool Delete(object obj)
        {
            try
            {
                if (obj == null)
                    return false;

                DBSession.StartCurrentSession();

                // Deletion takes effect only when the session is flushed or closed. Success here
                // means it was accepted, not yet written.
                DBSession.CurrentSession.SessionInstance.Delete(obj);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }


        /// <summary>
        /// Execute Delete Nhibernate Query query
        /// </summary>
        /// <param name="query">Query that have to be executed</param>
        public bool Delete(string query)
        {
            try
            {
                DBSession.StartCurrentSession();

                DBSession.CurrentSession.SessionInstance.Delete(query);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public object Load(Type type, int id)
        {
            try
            {
                DBSession.StartCurrentSession();

                // Load can return an uninitialized proxy that fails later, after the session
                // closes. Get hits the database and returns null for a missing id.
                object obj = DBSession.CurrentSession.SessionInstance.Load(type, id);

                return obj;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public object Get(Type type, int id)
        {
            try
            {
                DBSession.StartCurrentSession();

                object obj = DBSession.CurrentSession.SessionInstance.Get(type, id);

                return obj;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public IList Get(Type type)
        {
            try
            {
                DBSession.StartCurrentSession();

                // Entity name is the type's full name, e.g. "from PelvoLin...TPmuser".
                IList objs = DBSession.CurrentSession.SessionInstance.CreateQuery("from " + type).List();

                return objs;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public bool Insert(object obj)
        {
            try
            {
                // Stamps run before the session starts. Each stamp runs its own time query on a
                // separate session.
                UpdateCreatedByAndCreatedOn(obj);
                UpdateModifiedByAndModifiedOn(obj);

                DBSession.StartCurrentSession();

                DBSession.CurrentSession.SessionInstance.Save(obj);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public bool SaveOrUpdate(object obj)
        {
            try
            {
                if (!(obj is TDocument) || ((TDocument)obj).CreatedBy == null)
                    UpdateCreatedByAndCreatedOn(obj);
                UpdateModifiedByAndModifiedOn(obj);

                DBSession.StartCurrentSession();

                DBSession.CurrentSession.SessionInstance.SaveOrUpdate(obj);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public bool Save(object obj)
        {
            try
            {
                if (!(obj is TDocument) || ((TDocument)obj).CreatedBy == null)
                    UpdateCreatedByAndCreatedOn(obj);
                UpdateModifiedByAndModifiedOn(obj);

                DBSession.StartCurrentSession();

                // A stored object that an earlier, closed session loaded (a document opened for
                // update) is stored again under its id; NHibernate's Save would insert it as a new
                // row whose collections still carry the old id.
                DBSession.CurrentSession.SessionInstance.SaveOrUpdate(obj);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        public bool Update(object obj)
        {
            return Update(obj, true);
        }

        public bool Lock(object proxy)
        {
            // Locking only makes sense inside a global operation, where the session stays open.
            // Outside one, nothing is locked.
            if (!GlobalOperationIsRunning)
                return false;

            ISession session;
            if (GlobalOperationIsRunning)
                session = DBSession.CurrentSession.SessionInstance;
            else
                return false;

            session.Lock(proxy, LockMode.Read);

            return true;
        }

        public void Refresh(object proxy)
        {
            if (proxy == null)
                return;

            ISession session = null;

            try
            {
                // Inside a global operation the shared session is reused and left open. Otherwise
                // a private session is opened and closed in finally.
                if (GlobalOperationIsRunning)
                    session = DBSession.CurrentSession.SessionInstance;
                else
                    session = DBSession.SessionFactory.OpenSession();
                
                session.Refresh(proxy);
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);
            }
            finally
            {
                if (!GlobalOperationIsRunning && session != null)
                    session.Close();
            }
        }

        /// <param name="obj">
        /// A <see cref="System.Object"/>
        /// </param>
        /// <param name="setModification">
        /// A <see cref="System.Boolean"/>
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/>
        /// </returns>
        public bool Update(object obj, bool setModification)
        {
            try
            {
                if (obj == null)
                    return false;

                if (setModification)
                    UpdateModifiedByAndModifiedOn(obj);

                DBSession.StartCurrentSession();

                DBSession.CurrentSession.SessionInstance.Update(obj);

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        private void UpdateModifiedByAndModifiedOn(object obj)
        {
            // Any object that is not INonUpdatable must derive from CommonMembers, or the cast
            // throws, and callers log this as a transaction failure.
            if (obj is INonUpdatable)
                return;

            ((CommonMembers)obj).ModifiedBy = License.License.Username;
            ((CommonMembers)obj).ModifiedOn = GetDBTime();
        }

        private void UpdateCreatedByAndCreatedOn(Object obj)
        {
            // Only TDocument gets creation stamps. They are rewritten on every Insert and Evict;
            // Save and SaveOrUpdate stamp only when no creator is set yet.
            if (obj is TDocument)
            {
                ((TDocument)obj).CreatedBy = License.License.Username;
                ((TDocument)obj).CreatedOn = GetDBTime();
            }
        }

        public void ExecutePlainSql(string query, Type type)
        {
            try
            {
                DBSession.StartCurrentSession();

                // NHibernate takes no empty alias: the entity's own name is its alias.
                DBSession.CurrentSession.SessionInstance.CreateSQLQuery(query).AddEntity(type).List();
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        /// <summary>
        /// Executes a simple query.
        /// </summary>
        /// <param name="query">A simple query</param>
        /// <returns>Query result value.</returns>
        public object ExecuteSimpleQuery(string query)
        {
            ISession session = null;

            try
            {
                // Uses its own session, independent of the current session and any global
                // operation.
                session = DBSession.SessionFactory.OpenSession();

                IDbConnection connection = session.Connection;

                IDbCommand command = connection.CreateCommand();

                command.Connection = connection;
                command.CommandText = query;

                return command.ExecuteScalar();
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                // Returns the exception itself as the result, so callers must type-check it.
                // GetDBTime's cast to DateTime then throws.
                return e;
            }
            finally
            {
                if (session != null)
                    session.Close();
            }
        }

        public IList ExecuteSqlWithMultiResult(string query)
        {
            IList list = new ArrayList();

            ISession session = null;

            try
            {
                session = DBSession.SessionFactory.OpenSession();

                IDbConnection connection = session.Connection;

                IDbCommand command = connection.CreateCommand();

                command.Connection = connection;
                command.CommandText = query;

                IDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // Only the first column is read, and only as a string. A non-string or null
                    // value throws and the whole call returns null.
                    list.Add(reader.GetString(0));
                }

                return list;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                if (session != null)
                    session.Dispose();
            }
        }

        public void BeginGlobalOperation()
        {
            BeginGlobalOperation(false);
        }

        public void BeginGlobalOperation(bool autoFlush)
        {
            // The global flag must be set before starting the session, so that nested start and
            // close calls reuse it instead of ending it.
            DBSession.CurrentSession.RunningGlobal = true;

            DBSession.StartCurrentSession(autoFlush);
        }

        ///<summary>
        ///Closes the global database operation.
        ///</summary>
        ///<returns>
        ///A <see cref="System.Boolean">boolean</see> value indicating that the error occurred during the BPB_Spider global operation. <c>True</c> indicates that the error occurred. <c>False</c> indicates that no error occurred.
        ///</returns>
        public bool CloseGlobalOperation()
        {
            // The flag must be cleared before CloseCurrentSession so the close really ends the
            // shared session.
            DBSession session = DBSession.CurrentSession;
            session.RunningGlobal = false;

            DBSession.CloseCurrentSession();

            // The error flag is read from the closed session, which CloseCurrentSession removed
            // from the thread, and then reset, so each global operation reports its own errors
            // only once.
            bool globalError = session.GlobalError;

            session.GlobalError = false;

            return globalError;
        }

        /// <summary>
        /// Rolls back database operation that is global and running now
        /// </summary>
        public void RollbackActiveGlobalOperation()
        {
            // Marking a transaction error before closing makes the close roll back rather than
            // commit.
            DBSession.CurrentSession.TransactionError = true;

            CloseGlobalOperation();
        }

        private static void HandleTransactionFailure(Exception e)
        {
            PMLogger.Instance.Log(e);

            DBSession.CurrentSession.TransactionError = true;

            if (DBSession.CurrentSession.RunningGlobal)
                DBSession.CurrentSession.GlobalError = true;
        }

        public bool IsDbAdmin()
        {
            // Probes write rights with a throwaway license row: insert, flush, update, delete.
            // Every change is rolled back in finally.
            TLicense license = new TLicense();
            license.Licensee = Convert.ToString(0);
            license.LicenseKey = Convert.ToString(0);

            BeginGlobalOperation();

            try
            {
                // A null result, not an empty list, signals a failed read.
                if (Get(typeof(TLicense)) == null)
                    return false;

                if (!Insert(license))
                    return false;

                if (!FlushSession())
                    return false;

                if (!Update(license))
                    return false;

                if (!Delete(license))
                    return false;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
            finally
            {
                // This always runs, so the later CloseGlobalOperation acts on an already closed
                // operation.
                RollbackActiveGlobalOperation();
            }

            CloseGlobalOperation();

            return true;
        }

        public string GetServerVersion()
        {
            try
            {
                string version = string.Empty;

                DBSession.StartCurrentSession();

                switch (ConnectionConfiguration.Type)
                {
                    // "-" and unknown types return an empty version.
                    case "-" : 
                        break;
                    case "MSSQL" :
                        // The casts assume the provider's concrete connection class. A different
                        // driver throws, and the method returns an empty string.
                        var conSql = (System.Data.SqlClient.SqlConnection)DBSession.CurrentSession.SessionInstance.Connection;
                        version = conSql.ServerVersion;
                        break;
                    case "MySQL" :
                        var conMySql = (MySql.Data.MySqlClient.MySqlConnection)DBSession.CurrentSession.SessionInstance.Connection;
                        version = conMySql.ServerVersion;
                        break;
                    case "Oracle" :
                        string sql = "SELECT VERSION FROM product_component_version";
                        // Takes only the first row's VERSION through a separate session.
                        version = Convert.ToString(ExecuteSimpleQuery(sql));
                        break;
                }

                return version;
            }
            catch (Exception e)
            {
                PMLogger.Instance.Log(e);

                return string.Empty;
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        /// <summary>
        /// Flushes current NHibernate session. Any errors are written to logger.
        /// </summary>
        /// <remarks>If the current NHibernate session is null no operation is performed.</remarks>
        public bool FlushSession()
        {
            try
            {
                // Flushes only when a session is open. Otherwise it reports success with no work
                // done.
                if (DBSession.CurrentSession != null && DBSession.CurrentSession.SessionInstance.IsOpen)
                    DBSession.CurrentSession.SessionInstance.Flush();

                return true;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return false;
            }
        }

        /// <summary>
        /// Gets data about currently logged user.
        /// </summary>
        /// <value>Currently logged user data. <c>Null</c> if no user is logged or error accured.</value>
        public static UserData CurrentUserData
        {
            get
            {
                ISession session = null;

                try
                {
                    session = DBSession.SessionFactory.OpenSession();

                    IList userList = session.CreateQuery("from " + typeof(TPmuser)).List();

                    UserData currentUserData = null;
                    // Every row is assumed to be UserData; the first Login equal to the licensed
                    // user name wins. The match is evicted, so it leaves the session detached.
                    foreach (UserData userData in userList)
                    {
                        if (userData.Login.Equals(License.License.Username))
                        {
                            currentUserData = userData;
                            session.Evict(userData);
                            break;
                        }
                    }

                    session.Clear();

                    return currentUserData;
                }
                catch (Exception e)
                {
                    PMLogger.Instance.Log(e);

                    return null;
                }
                finally
                {
                    if (session != null)
                        session.Close();
                }
            }
        }
        
        /// <summary>
        /// Initializes collection that are not collections of a class proxy.
        /// </summary>
        /// <param name="proxy">Object that contains non proxy collection.</param>
        /// <param name="collection">Non proxy collection that needs to be initialized.</param>
        public IList Initialize(object proxy, IList collection)
        {
            ISession session = null;

            if (IsInitialized(collection))
                return collection;

            try
            {
                if (GlobalOperationIsRunning)
                    session = DBSession.CurrentSession.SessionInstance;
                else
                    session = DBSession.SessionFactory.OpenSession();

                // Reattaching the owner to the session lets its lazy collection load.
                session.Update(proxy);

                NHibernateUtil.Initialize(collection);

                return collection;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                if (!GlobalOperationIsRunning && session != null)
                    session.Close();
            }
        }

        /// <summary>
        /// Executes user defined query within a new NHibernate session.
        /// </summary>
        public IList ExecuteSessionedHql(string hql)
        {
            ISession session = null;
            try
            {
                session = DBSession.SessionFactory.OpenSession();

                IList list = session.CreateQuery(hql).List();

                return list;
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);

                return null;
            }
            finally
            {
                if (session != null)
                    session.Close();
            }
        }

        private static bool IsInitialized(object proxy)
        {
            return NHibernateUtil.IsInitialized(proxy);
        }

        /// <summary>
        /// Gets database date and time depending on database type
        /// </summary>
        /// <returns> datetime </returns>
        public DateTime GetDBTime()
        {
            // Fails if no configuration was ever activated, because connectionConfiguration is
            // still null.
            string getDbTimeQuery = GetDbTimeQuery(connectionConfiguration.Type);

            return (DateTime)ExecuteSimpleQuery(getDbTimeQuery);
        }

        private static string GetDbTimeQuery(string type)
        {
            switch (type)
            {
                case "MSSQL":
                    return "select getdate()";
                case "MySQL":
                    return "select current_timestamp()";
                case "Oracle":
                    return "select sysdate from dual";
                default:
                    // Unknown types give an empty query, which fails when executed.
                    return string.Empty;
            }
        }

        public void Evict(object proxy)
        {
            try
            {
                // Stamping before eviction changes only the in-memory object. The stamp is not
                // saved.
                UpdateCreatedByAndCreatedOn(proxy);
                UpdateModifiedByAndModifiedOn(proxy);

                DBSession.StartCurrentSession();
                
                DBSession.CurrentSession.SessionInstance.Evict(proxy);
            }
            catch (Exception e)
            {
                HandleTransactionFailure(e);
            }
            finally
            {
                DBSession.CloseCurrentSession();
            }
        }

        #endregion Methods
    }
}
