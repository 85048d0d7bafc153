/*
 * Keeps the settings for one MySQL database connection and turns them into the connection strings
 * and NHibernate dialect and driver names that the base ConnectionConfig contract asks for. Each
 * stored value is a string whose setter maps null to empty, and the connection strings are built
 * by joining these values on every read. Settings travel in two ways: Load and Store use registry
 * keys under a base path, and LoadFromXmlElement and StoreToXmlElement use attributes on one XML
 * element. In each pair the base class runs first, then the MySQL fields follow, with the password
 * encrypted when written and decrypted when read. Clone rebuilds a copy through the full
 * constructor.
 */
using System.Xml;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
    public sealed class MySqlConnectionConfig : ConnectionConfig
    {
        /// <summary>
        /// Backing fields start empty, and their setters turn null into empty, so building the
        /// connection strings never joins in a null.
        /// </summary>
        private string server = string.Empty;
        private string database = string.Empty;
        private string login = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// 3306 is the standard MySQL port, used when nothing else is set.
        /// </summary>
        private string port = "3306";

        public MySqlConnectionConfig(string id)
            : base(id, "MySQL")
        {
        }

      /// <summary>
      /// Passes the PM user password and its prompt flag on to the base. The values are then set
      /// through the properties, so any null argument is stored as empty.
      /// </summary>
      public MySqlConnectionConfig(string id, string name, 
        string pmUserPassword, bool promptForPmUserPassword, 
        string server,
         string database, string login, string password, string port)
        : base(id, "MySQL", name, pmUserPassword, promptForPmUserPassword)
        {
          Server = server;
         this.Database = database;
          Login = login;
          Password = password;
          Port = port;
        }

        /// <summary>
        /// Uses the two-argument base constructor, so the PM user password and prompt flag are left
        /// as that constructor sets them; only Name is set here on top of the MySQL values.
        /// </summary>
        public MySqlConnectionConfig(string id, string name, 
        string server,
         string database, string login, string password, string port)
        : base(id, "MySQL")
        {
          Name = name;
          Server = server;
         this.Database = database;
          Login = login;
          Password = password;
          Port = port;
        }

        public override string Port
        {
          get 
          { 
            return port; 
          }
          set 
          { 
            if (value == null) 
              port = string.Empty; 
            else 
              port = value; 
          }
        }

        public string Server
        {
            get
            {
                return server;
            }
            set
            {
                if (value == null)
                    server = string.Empty;
                else
                    server = value;
            }
        }

        public string Database
        {
            get
            {
                return database;
            }
            set
            {
                if (value == null)
                    database = string.Empty;
                else
                    database = value;
            }
        }

        public string Login
        {
            get
            {
                return login;
            }
            set
            {
                if (value == null)
                    login = string.Empty;
                else
                    login = value;
            }
        }

        public override string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (value == null)
                    password = string.Empty;
                else
                    password = value;
            }
        }

        public override string ConnectionString
        {
            get 
            {
                // With Server "db1", Database "pm", Login "u", Password "p" and Port "3306", this
                // gives "Data Source=db1;Database=pm;User Id=u;Password=p;Port=3306;".
                return "Data Source=" + Server + ";Database="
                    + this.Database + ";User Id=" + Login
                    + ";Password=" + Password + ";Port=" + Port + ";";
            }
        }

        public override string NHIBERNATE_CONNECTION_TEST_STRING
        {
            get
            {
                return ConnectionTestString;
            }
        }


        public override string ConnectionTestString
        {
          get
          {
            // Same as ConnectionString, plus Connection Timeout=3, so a test against a server that
            // can't be reached gives up quickly.
            return "Data Source=" + Server + ";Database="
                + this.Database + ";User Id=" + Login
                + ";Password=" + Password + ";Port=" + Port + ";Connection Timeout=3;";
            
          }
        }

        public override string UserLogin
        {
            get
            {
                return Login;
            }
            set
            {
                Login = value;
            }
        }

      public override string DisplayName
      {
        get
        {
          // Falls back to Server when Name is null or empty, so a nameless connection is still
          // shown by its host.
          if (Name != null && Name != string.Empty)
            return Name;
          else
            return Server;
        }
      }
  
        public override string NHIBERNATE_CONNECTION_STRING
        {
            get 
            {
                return ConnectionString;
            }
        }

        public override string NHIBERNATE_CONNECTION_DIALECT
        {
            get
            {
                return "NHibernate.Dialect.MySQLDialect";
            }
        }

        public override string NHIBERNATE_CONNECTION_DRIVER
        {
            get 
            {
                return "NHibernate.Driver.MySqlDataDriver";
            }
        }

        public override string DatabaseName
        {
            get
            {
                return this.Database;
            }
            set
            {
                this.Database = value;
            }
        }

        /// <summary>
        /// Reads and writes the same server field as Server, but goes straight to the field without
        /// passing through the Server setter.
        /// </summary>
        public override string Host
        {
            get
            {
                return server;
            }
            set
            {
                server = value;
            }
        }

        public override void Load(string registryBase)
        {
            // The base part is loaded first, and the location and authentication key paths are
            // then taken from the same registryBase.
            base.Load(registryBase);
            string locationBase = GetRegistryLocationBase(registryBase);
            string authenticationBase = GetRegistryAuthenticationBase(registryBase);

            Server = RegistryHelper.GetValueData(locationBase + @"\Server").ToString();
            this.Database = RegistryHelper.GetValueData(locationBase + @"\Database").ToString();
            Port = RegistryHelper.GetValueData(locationBase + @"\Port").ToString();
            SchemaName = RegistryHelper.GetStringValueDataOrEmpty(locationBase + @"\Schema").ToString();

            Login = RegistryHelper.GetValueData(authenticationBase + @"\Login").ToString();
            // The stored value is encrypted, so it is decrypted before it is kept as the plain
            // password used in the connection strings.
            Password = DecryptPassword(RegistryHelper.GetValueData(authenticationBase + @"\Password").ToString());
        }

        public override void Store(string registryBase)
        {
            base.Store(registryBase);
            string locationBase = GetRegistryLocationBase(registryBase);
            string authenticationBase = GetRegistryAuthenticationBase(registryBase);

            RegistryHelper.SetValue(locationBase + @"\Server", Server);
            RegistryHelper.SetValue(locationBase + @"\Database", this.Database);
            RegistryHelper.SetValue(locationBase + @"\Port", Port);
            // The Schema key gets the database name and not SchemaName, so after a Store and Load
            // round trip SchemaName equals Database.
            RegistryHelper.SetValue(locationBase + @"\Schema", this.Database);

            RegistryHelper.SetValue(authenticationBase + @"\Login", Login);
            RegistryHelper.SetValue(authenticationBase + @"\Password", EncryptePassword(Password));
        }

        public override void LoadFromXmlElement(XmlElement connectionElement)
        {
            base.LoadFromXmlElement(connectionElement);

            // These reads write to the backing fields by reference, so they do not pass through
            // the setters' null-to-empty mapping; schemaName is a field from the base class.
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Server", ref server);
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Database", ref database);
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Port", ref port);
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Schema", ref schemaName);
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Login", ref login);
            string enc_pwd = null;
            XmlHelper.Instance.ReadStringAttribute(connectionElement, "Password", ref enc_pwd);
            // The encrypted attribute is read into a local and only assigned through the Password
            // setter after decryption, so a null result is stored as empty.
            Password = DecryptPassword(enc_pwd);
        }

        public override void StoreToXmlElement(XmlElement connectionElement)
        {
            base.StoreToXmlElement(connectionElement);

            connectionElement.SetAttribute("Server", server);
            connectionElement.SetAttribute("Database", database);
            connectionElement.SetAttribute("Port", port);
            // As in Store, the Schema attribute is written from the database name.
            connectionElement.SetAttribute("Schema", database);
            connectionElement.SetAttribute("Login", login);
            connectionElement.SetAttribute("Password", ConnectionConfig.EncryptePassword(password));
        }

        public override ConnectionConfig Clone()
        {
            // The copy goes through the full constructor, so it carries the Id, Name, PM user
            // password settings and all five MySQL values, each run through the setters again.
            var cfg = new MySqlConnectionConfig(this.Id, this.Name, 
                this.PmUserPassword, this.PromptForPmUserPassword, 
                this.Server,
                this.Database, this.Login, this.Password, this.Port);

           return cfg;
        }

    }//MySqlConnectionConfig
}
