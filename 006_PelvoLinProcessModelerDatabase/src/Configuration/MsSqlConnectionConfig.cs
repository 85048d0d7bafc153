/*
 * Holds the server, database, login and password of a SQL Server connection and joins them into
 * the connection string that the NHibernate properties also return. Values arrive in one of three
 * ways: through the constructors, from registry values below a base path (Load and Store), or from
 * attributes of an XML element (LoadFromXmlElement and StoreToXmlElement). Each of these four load
 * and store methods calls its base version first and then handles the fields declared here. The
 * password is held decrypted in memory and passes through DecryptPassword and EncryptePassword
 * only at those load and store points.
 */
namespace PelvoLin.ProcessModeler.Database.Configuration {
  using System.Xml;
	using Microsoft.Win32;
	using PelvoLin.ProcessModeler.Common.Util;
  using PelvoLin.ProcessModeler.Core.Util;

	public sealed class MsSqlConnectionConfig : ConnectionConfig {
		
		/// <summary>
		/// Leaves every field at its initial value: empty strings, and "1433" for the port.
		/// </summary>
		public MsSqlConnectionConfig(string id) : base(id, "MSSQL") { }

		/// <summary>
		/// The PM user password settings go to the base constructor; the other values pass through
		/// the property setters, so null arguments become empty strings.
		/// </summary>
		public MsSqlConnectionConfig(string id, string name, string pmUserPassword, bool promptForPmUserPassword, string server, string database,
			string login, string password) : base(id, "MSSQL", name, pmUserPassword, promptForPmUserPassword) {

			Server = server;
			Database = database;
			Login = login;
			Password = password;
		}

    /// <summary>
    /// This overload also sets the port and takes no PM user password settings; Name is assigned
    /// through its property after the base constructor has run.
    /// </summary>
    public MsSqlConnectionConfig(string id, string name, string server, string database, string login, string password, string port) : base(id, "MSSQL") {
      Name = name;
      Server = server;
      Database = database;
      Login = login;
      Password = password;
      Port = port;
    }

    /// <summary>
    /// Host and the XML load and store methods use this field directly instead of going through the
    /// Server property.
    /// </summary>
    private string server = string.Empty;
		public string Server { 
			get { return server; }
			set {
				if(value == null) server = string.Empty;
				else			  server = value;
			}
		}

		private string database = string.Empty;
		public string Database { 
			get { return database; }
			set {
				if(value == null) database = string.Empty;
				else			  database = value;
			}
		}

		private string login = string.Empty;
		public string Login { 
			get { return login; }
			set {
				if(value == null) login = string.Empty;
				else			  login = value;
			}
		}

		private string password = string.Empty;
		public override string Password {
			get { return password; }
			set {
				if(value == null) password = string.Empty;
				else			  password = value;
			}
		}
		
		/// <summary>
		/// For Server "srv", Database "db", Login "u" and Password "p" the result is
		/// "Server=srv;Initial Catalog=db;User ID=u;Password=p;timeout=3;", where timeout=3 is a
		/// three-second connect timeout.
		/// </summary>
		public override string ConnectionString {
			get {
				return "Server=" + Server + ";Initial Catalog=" + Database + ";User ID=" + Login
					+ ";Password=" + Password + ";timeout=3;";
			}
		}

		/// <summary>
		/// Produces the same string as ConnectionString.
		/// </summary>
		public override string ConnectionTestString {
			get {
				return "Server=" + Server + ";Initial Catalog=" + Database + ";User ID=" + Login
					+ ";Password=" + Password + ";timeout=3;";
			}
		}

		public override string UserLogin {
			get {
				return Login;
			}
			set {
				Login = value;
			}
		}

		/// <summary>
		/// Falls back to the server when Name is null or empty, so an unnamed connection to "srv"
		/// shows as "srv".
		/// </summary>
		public override string DisplayName {
			get {
				if (Name != null && Name != string.Empty)
					return Name;
				else
					return Server;
			}
		}
		
		public override string NHIBERNATE_CONNECTION_TEST_STRING {
			get { return ConnectionTestString; }
		}
		
		public override string NHIBERNATE_CONNECTION_STRING {
			get { return ConnectionString; }
		}

    /// <summary>
    /// Fixed NHibernate class names: the SQL Server 2000 dialect here and the SqlClient driver
    /// below.
    /// </summary>
    public override string NHIBERNATE_CONNECTION_DIALECT {
      get { return "NHibernate.Dialect.MsSql2000Dialect"; }
    }

    public override string NHIBERNATE_CONNECTION_DRIVER {
      get { return "NHibernate.Driver.SqlClientDriver"; }
    }

	  public override string DatabaseName {
	    get { return Database; }
	    set { Database = value; }
	  }
    
    /// <summary>
    /// Host is another name for the server value.
    /// </summary>
    public override string Host {
      get { return server; }
      set { server = value; }
    }

    /// <summary>
    /// Starts at "1433", the default SQL Server port; a null value becomes an empty string.
    /// </summary>
    private string port = "1433";
    public override string Port {
      get { return port; }
      set {
        if (value == null) port = string.Empty;
        else port = value;
      }
    }

		/// <summary>
		/// Server, Database and Schema come from the location sub-path, and Login and Password from
		/// the authentication sub-path. Only Schema uses the OrEmpty reader; the others call
		/// ToString directly on what GetValueData returns.
		/// </summary>
		public override void Load(string registryBase) {
			base.Load(registryBase);

			string locationBase = GetRegistryLocationBase(registryBase);
			string authenticationBase = GetRegistryAuthenticationBase(registryBase);

			Server = RegistryHelper.GetValueData(locationBase + "\\Server").ToString();
			Database = RegistryHelper.GetValueData(locationBase + "\\Database").ToString();
      SchemaName = RegistryHelper.GetStringValueDataOrEmpty(locationBase + "\\Schema").ToString();
			Login = RegistryHelper.GetValueData(authenticationBase + "\\Login").ToString();
			// The stored value is encrypted and is decrypted before it reaches the Password
			// property.
			Password = DecryptPassword(RegistryHelper.GetValueData(authenticationBase + "\\Password").ToString());
		}

		/// <summary>
		/// Writes the keys that Load reads under the same sub-paths, with the password encrypted
		/// first; base.Store runs before the fields here.
		/// </summary>
		public override void Store(string registryBase) {

			base.Store(registryBase);

			string locationBase = GetRegistryLocationBase(registryBase);
			string authenticationBase = GetRegistryAuthenticationBase(registryBase);

			RegistryHelper.SetValue(locationBase + "\\Server", Server);
			RegistryHelper.SetValue(locationBase + "\\Database", Database);
			RegistryHelper.SetValue(locationBase + "\\Schema", Database);
			RegistryHelper.SetValue(authenticationBase + "\\Login", Login);
			RegistryHelper.SetValue(authenticationBase + "\\Password", EncryptePassword(Password));
		}

    /// <summary>
    /// The backing fields are passed by reference to ReadStringAttribute, so the property setters
    /// play no part for these four values.
    /// </summary>
    public override void LoadFromXmlElement(XmlElement connectionElement) {
      base.LoadFromXmlElement(connectionElement);
      XmlHelper.Instance.ReadStringAttribute(connectionElement, "Server", ref server);
      XmlHelper.Instance.ReadStringAttribute(connectionElement, "Database", ref database);
      XmlHelper.Instance.ReadStringAttribute(connectionElement, "Schema", ref schemaName);
      XmlHelper.Instance.ReadStringAttribute(connectionElement, "Login", ref login);

      // Whatever DecryptPassword returns goes through the Password setter, which turns null into
      // an empty string.
      string encryptedPassword = null;
      XmlHelper.Instance.ReadStringAttribute(connectionElement, "Password", ref encryptedPassword);
      Password = DecryptPassword(encryptedPassword);
      
    }

    /// <summary>
    /// Writes the fields as attributes under the names that LoadFromXmlElement reads; only the
    /// password is encrypted.
    /// </summary>
    public override void StoreToXmlElement(XmlElement connectionElement) {
      base.StoreToXmlElement(connectionElement);

      connectionElement.SetAttribute("Server", server);
      connectionElement.SetAttribute("Database", database);
      connectionElement.SetAttribute("Schema", database);
      connectionElement.SetAttribute("Login", login);
      connectionElement.SetAttribute("Password", EncryptePassword(password));
    }

    /// <summary>
    /// Copies through the eight-argument constructor, so the id, name, PM user password settings,
    /// server, database, login and password carry over.
    /// </summary>
    public override ConnectionConfig Clone() {
      ConnectionConfig result = new MsSqlConnectionConfig(Id, Name, PmUserPassword, PromptForPmUserPassword, server, Database, Login, Password);
      return result;
    }
	}
}
