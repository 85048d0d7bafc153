using System.Threading;

using NHibernate;

using PelvoLin.ProcessModeler.Common.Logger;
using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Database
{
    /// <summary>
    /// Possiblity for managing thread related sessions and transactions.
    /// 
    /// Example:
    /// 
    /// DBAccess.CurrentSession.StartTransaction();
    /// try
    /// {
    ///    // call hibernate methods
    ///    DBAccess.CurrentSession.CommitTransaction();
    /// }
    /// catch (System.DataException ex)
    /// {
    ///    DBAccess.CurrentSession.RollbackTransaction();
    ///    throw ex;
    /// }
    /// finally
    /// {
    ///    DBAccess.CurrentSession.CloseSession();
    /// }
    /// 
    /// </summary>
    public class DBSession
    {
        //We need sessionbound transactions, because NHibernate does not
        // support multiple simultanious transaction on one session.

        /// <summary>
        /// constant for the oracle ora-01031 error
        /// </summary>
        private const string ORA_01031 = "ORA-01031";
			
		#region Creating sessions

        /// <summary>
        /// Sessions are bound to threads
        /// </summary>
        private static readonly System.Collections.Hashtable sessionContainer = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Shared by every thread. It must be assigned before the first CurrentSession access,
        /// because creating a DBSession opens a session from this factory.
        /// </summary>
        private static ISessionFactory sessionFactory = null;
        private ISession sessionInstance = null;
        private bool runningGlobal = false;
        private bool transactionError = false;
        private bool globalError = false;

        /// <summary>
        /// Private, so instances only come from CreateNewDBSession. Each instance wraps exactly one
        /// NHibernate session.
        /// </summary>
        private DBSession(ISession session)
        {
            this.sessionInstance = session;
        }

        /// <summary>
        /// Use this for setting the sessionfactory during application initialization.
        /// </summary>
        public static ISessionFactory SessionFactory
        {
            get { return sessionFactory; }
            set { sessionFactory = value; }
        }

        /// <summary>
        /// Creates a new session without binding it to any thread.
        /// This method is used by the CurrentSession property.
        /// </summary>
        /// <returns>A new DBSession object</returns>
        public static DBSession CreateNewDBSession()
        {
            // Opens a new NHibernate session on every call. The result is not registered in
            // sessionContainer here; only CurrentSession does that.
            return new DBSession(SessionFactory.OpenSession());
        }


        /// <summary>
        /// Retrieves the NHibernate session object.
        /// Only for internal use.
        /// </summary>
        public ISession SessionInstance
        {
            get
            {
                return this.sessionInstance;
            }
        }

        #endregion



        #region Session Adjusting and opening/closing

        /// <summary>
        /// Returns the current session object valid for the calling thread.
        /// If no session is created, a new one is created automatically.
        /// Sessions are thread-bound.
        /// </summary>
        public static DBSession CurrentSession
        {
            //Generate new Thread-Name
            get
            {
                // Unnamed threads get a GUID as their name. A thread's Name can only be assigned
                // once, so a thread that already has a name keeps it.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = System.Guid.NewGuid().ToString();
                }
                //Generate new Session for new Thread-Name
                if (!sessionContainer.Contains(Thread.CurrentThread))
                {
                    // The key is the Thread object, not its name. Each thread gets its own
                    // DBSession on first access and reuses it until CloseSession removes the
                    // entry.
                    sessionContainer.Add(Thread.CurrentThread, CreateNewDBSession());
                }
                return (DBSession)sessionContainer[Thread.CurrentThread];
            }
        }

        /// <summary>
        /// opens and starts the current session 
        /// with autoflush and a read-committed transaction
        /// </summary>
        public static void StartCurrentSession()
        {
            StartCurrentSession(true);
        }

    /// <summary>
    /// opens and starts the current session with sprecified autoflush
    /// and a read-committed transaction
    /// </summary>
    /// <param name="autoFlush">true if the session should autoflush</param>
    public static void StartCurrentSession(bool autoFlush)
    {
      // Only a closed session is reopened. The flush mode is set when no transaction runs yet, so
      // the starts nested in a global operation keep the mode that it began with. A transaction is
      // begun in both cases.
      if (CurrentSession.SessionInstance.IsOpen == false)
      {
        ReopenCurrentSession();
      }

      // With FlushMode.Never, changes reach the database only on an explicit Flush.
      // CloseCurrentSession does that flush before committing.
      if (!CurrentSession.HasOpenTransaction)
        CurrentSession.SessionInstance.FlushMode = autoFlush ? FlushMode.Auto : FlushMode.Never;

      CurrentSession.StartTransaction();
    }

        /// <summary>
        /// reopens a current session
        /// </summary>
        public static void ReopenCurrentSession()
        {
            //if NHSession is opened close it first
            if (CurrentSession.SessionInstance.IsOpen == true)
            {
                // CloseSession also removes this thread's entry, so the following CurrentSession
                // access creates a new DBSession, and that one is opened.
                CurrentSession.CloseSession();
            }

            if (CurrentSession.SessionInstance.IsOpen == false)
                CurrentSession.OpenSession();
        }

        /// <summary>
        /// Closes the session, rolls-back or commits if any transaction is open.
        /// </summary>
        public static void CloseCurrentSession()
        {
            // While RunningGlobal is set, closing is skipped entirely. The session and its
            // transaction stay alive for the caller that owns the global run.
            if (!CurrentSession.RunningGlobal)
            {
                try
                {
                    // committtransaction

                    CurrentSession.GlobalError = CurrentSession.TransactionError;
                    // A recorded TransactionError leads to rollback instead of commit. GlobalError
                    // keeps that value after TransactionError is reset below.
                    if (CurrentSession.SessionInstance.Transaction != null)
                    {
                        if (CurrentSession.TransactionError == true)
                        {
                            CurrentSession.SessionInstance.Transaction.Rollback();
                        }
                        else
                        {
                            // If the commit fails and the inner message starts with ORA-01031,
                            // nothing is logged or rolled back here. Any other failure is logged,
                            // rolled back and reported as the operation's error.
                            try
                            {
                                //if in manual flush mode
                                if (CurrentSession.SessionInstance.FlushMode == FlushMode.Never)
                                {
                                    //flushing the changes
                                    CurrentSession.SessionInstance.Flush();
                                }
                                CurrentSession.CommitTransaction();
                            }
                            catch (Exception ex)
                            {
                                //if is not oracle no grants
                                bool isNoGrantsError = (ex.InnerException != null
                                    && ex.InnerException.Message.IndexOf(ORA_01031) == 0);
                                //the error will arise next time
                                if (!isNoGrantsError)
                                {
                                    //we have to log this!
                                    //Else everything happen silently and the client gets a strange error...
                                    PMLogger.Instance.Log(ex);
                                    CurrentSession.GlobalError = true;
                                    CurrentSession.SessionInstance.Transaction.Rollback();
                                }
                            }
                        }
                    }

                    // After the first CloseSession the thread's entry is gone, so later
                    // CurrentSession calls in this method obtain a fresh DBSession. The finally
                    // block acts on that fresh instance.
                    if (CurrentSession != null)
                        CurrentSession.CloseSession();
                }
                catch (Exception exc)
                {
                    // Failures while committing or closing are logged and not rethrown to the
                    // caller.
                    PMLogger.Instance.Log(exc);
                }
                finally
                {
                    CurrentSession.TransactionError = false;
                    // close session
                    CurrentSession.CloseSession();
                }
            }
        }
        #endregion


        public bool GlobalError
        {
            get
            {
                return this.globalError;
            }
            set
            {
                this.globalError = value;
            }
        }

        public bool RunningGlobal
        {
            get
            {
                return this.runningGlobal;
            }
            set
            {
                this.runningGlobal = value;
            }
        }

        public void OpenSession()
        {
            this.OpenSession(SessionFactory);
        }

        public void OpenSession(ISessionFactory factory)
        {
            this.sessionInstance = factory.OpenSession();
        }

        /// <summary>
        /// Removes the entry of the calling thread, which need not be the thread this session was
        /// registered for.
        /// </summary>
        public void CloseSession()
        {
            sessionInstance.Close();
            sessionContainer.Remove(System.Threading.Thread.CurrentThread);
        }
        public bool HasOpenTransaction
        {
            get { return sessionInstance.Transaction.IsActive; }

        }

        public bool TransactionError
        {
            get { return this.transactionError; }
            set
            {
                this.transactionError = value;
            }
        }

        public void StartTransaction()
        {
            this.sessionInstance.BeginTransaction();
        }

        /// <summary>
        /// A failing commit sets transactionError, is logged and is thrown on to the caller. A
        /// missing or inactive transaction is left untouched.
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                if (this.sessionInstance.Transaction != null)
                    if (this.sessionInstance.Transaction.IsActive == true)
                    {
                        this.sessionInstance.Transaction.Commit();
                    }
            }
            catch (Exception exc)
            {
                this.transactionError = true;
                PMLogger.Instance.Log(exc);
                throw;
            }
        }

        /// <summary>
        /// A failing rollback is only logged; the error flag is not changed.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                if (this.sessionInstance.Transaction != null)
                    if (this.sessionInstance.Transaction.IsActive == true)
                    {
                        this.sessionInstance.Transaction.Rollback();
                    }
            }
            catch (Exception exc)
            {
                PMLogger.Instance.Log(exc);
            }
        }
    }
}
