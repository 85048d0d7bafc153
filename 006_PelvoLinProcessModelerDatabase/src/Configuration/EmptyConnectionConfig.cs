/*
 * Acts as a placeholder connection configuration that carries no connection data. It passes null
 * and "-" to the base constructor, and every connection string, NHibernate setting and server
 * field reads as an empty string. Load and Store do nothing, so nothing is read from or written to
 * the given registry base. Clone returns a fresh instance because there is no state to copy.
 */
using System;


namespace PelvoLin.ProcessModeler.Database.Configuration
{
    public sealed class EmptyConnectionConfig : ConnectionConfig
    {
        public EmptyConnectionConfig()
            : base(null, "-")
        {
        }

        public override string ConnectionString
        {
            // Returns string.Empty rather than null, like every other string getter in this class.
            get { return string.Empty; }
        }

        public override string ConnectionTestString
        {
            // Forwards to ConnectionString, so the test string is empty as well.
            get { return this.ConnectionString; }
        }

        /// <summary>
        /// Mit BATSO193 kann von ausserhalb noch unter Verwendung von ConnectionString nach UserLogin gefragt werden,
        /// ohne dass diese Information vorhanden ist.
        /// </summary>
        public override string UserLogin
        {
            get
            {
                return string.Empty;
            }
            // Assigned logins are discarded, so a later read still returns an empty string.
            set { }
        }

        public override string DisplayName
        {
            // Shows the base Name in place of any connection details.
            get { return Name; }
        }

        public override string NHIBERNATE_CONNECTION_STRING
        {
            get { return string.Empty; }
        }

        public override String NHIBERNATE_CONNECTION_DIALECT
        {
            get { return string.Empty; }
        }
        public override String NHIBERNATE_CONNECTION_DRIVER
        {
            get
            {
                return string.Empty;
            }
        }

        public override String Password
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override String NHIBERNATE_CONNECTION_TEST_STRING
        {
            get { return string.Empty; }
        }

        public override String DatabaseName
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override String Host
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override String Port
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override void Load(String registryBase)
        {
        }

        public override void Store(String registryBase)
        {
        }

        public override ConnectionConfig Clone()
        {
            return new EmptyConnectionConfig();
        }
    }
}
