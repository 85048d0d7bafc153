/*
 * Holds the settings for one Oracle connection in one of two forms: a named net service, or a
 * host, port and SID. The setters keep the two forms apart: setting NetService clears host, port
 * and sid, and setting Host, Port or SID clears netService and resets useAdo to false.
 * ConnectionString and ConnectionTestString are built from whichever form is filled. The settings
 * are saved to the registry or to XML attributes, with the password encrypted, and Clone rebuilds
 * the object through the constructor that matches the form in use.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
	public sealed class OracleConnectionConfig : ConnectionConfig
	{
		/// <summary>
		/// When true, the OLE DB provider prefix is left out of the connection strings and
		/// NHibernate uses OracleDataClientDriver instead of OleDbDriver.
		/// </summary>
		private bool useAdo = false;

		/// <summary>
		/// The string fields are never null: each setter turns null into an empty string, and the
		/// connection string and DisplayName logic chooses the form by testing for empty.
		/// </summary>
		private string netService = String.Empty;
		private string host = String.Empty;
		private string port = String.Empty;
		private string sid = String.Empty;
		private string user = String.Empty;
		private string password = String.Empty;

		public OracleConnectionConfig(string id) : base(id, "Oracle") {}

		public OracleConnectionConfig(string id, string name, string pmUserPassword, bool promptForPmUserPassword,
		                              string netService, string user, string password, bool useAdo)
			: base(id, "Oracle", name, pmUserPassword, promptForPmUserPassword)
		{
			NetService = netService;
			User = user;
			Password = password;
			// This comes after the setters so it keeps the value that was passed in.
			this.useAdo = useAdo;
		}

		public OracleConnectionConfig(string id, string name, string pmUserPassword, bool promptForPmUserPassword,
		                              string host, string port, string sid, string user, string password, bool useAdo)
			: base(id, "Oracle", name, pmUserPassword, promptForPmUserPassword)
		{
			Host = host;
			Port = port;
			SID = sid;
			User = user;
			Password = password;
			// This must come after the Host, Port and SID setters, because each of them resets
			// useAdo to false.
			this.useAdo = useAdo;
		}

		/// <summary>
		/// The address fields are written directly, bypassing the setters, so netService stays
		/// empty and useAdo is not reset. The base gets only the id and type, so the name is
		/// assigned separately.
		/// </summary>
		public OracleConnectionConfig(string id, string name, string host, string port, string sid, string user, string password, bool useAdo)
			: base(id, "Oracle")
		{
			this.Name = name;
			this.host = host;
			this.port = port;
			this.sid = sid;
			User = user;
			Password = password;
			this.useAdo = useAdo;
		}

		public string NetService
		{
			get { return netService; }
			set {
				// Only the address fields are cleared here; useAdo stays as it was.
				if (value == null) netService = String.Empty; else netService = value;
				host = String.Empty;
				port = String.Empty;
				sid = String.Empty;
			}
		}

		public bool UseAdo
		{
			get { return useAdo; }
			set { useAdo = value; }
		}

		public override string Host
		{
			get { return host; }
			set {
				if (value == null) host = String.Empty; else host = value;
				// Switching to the host form drops the net service and turns ADO off, so set
				// UseAdo after the address.
				netService = String.Empty;
				useAdo = false;
			}
		}

		public override string Port
		{
			get { return port; }
			set {
				if (value == null) port = String.Empty; else port = value;
				netService = String.Empty;
				useAdo = false;
			}
		}

		public string SID
		{
			get { return sid; }
			set {
				if (value == null) sid = String.Empty; else sid = value;
				netService = String.Empty;
				useAdo = false;
			}
		}

		public string User
		{
			get { return user; }
			set { if (value == null) user = String.Empty; else user = value; }
		}
		public override string Password
		{
			get { return password; }
			set { if (value == null) password = String.Empty; else password = value; }
		}

		public override string ConnectionString
		{
			get {
				// For example, with NetService "ORCL", user "u", password "p" and useAdo false,
				// this gives "Provider=OraOLEDB.Oracle;Data Source=ORCL;User Id=u;Password=p;".
				if (NetService != String.Empty) {
					return (useAdo ? String.Empty : "Provider=OraOLEDB.Oracle;") +
						"Data Source=" + NetService + ";User Id=" + User + ";" + "Password=" + Password + ";";
				} else {
					// Builds an inline descriptor from the address fields, with SID placed as
					// SERVICE_NAME.
					return (useAdo ? String.Empty : "Provider=OraOLEDB.Oracle;") +
						"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=" + Host + ")(PORT=" + Port + ")))(CONNECT_DATA=(SERVICE_NAME=" + SID + ")(SERVER=DEDICATED)))" +
						";User Id=" + User + ";Password=" + Password + ";";
				}

			}
		}
		/// <summary>
		/// This is the same string as ConnectionString with "Connection Timeout=3;" added at the
		/// end.
		/// </summary>
		public override string ConnectionTestString
		{
			get {
                if (NetService != String.Empty)
                {
                    return (useAdo ? String.Empty : "Provider=OraOLEDB.Oracle;") +
                        "Data Source=" + NetService + ";User Id=" + User + ";" + "Password=" + Password + ";Connection Timeout=3;";
                } else {
					return (useAdo ? String.Empty : "Provider=OraOLEDB.Oracle;") +
						"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=" +
						Host + ")(PORT=" + Port + ")))(CONNECT_DATA=(SERVICE_NAME=" + SID + ")(SERVER=DEDICATED)))" +
						";User Id=" + User + ";" + "Password=" + Password + ";Connection Timeout=3;";
                }

            }
		}

        public override string UserLogin { 
			get { return User; }
			set { User = value; }
		}
		public override string DisplayName
		{
			get {
				// The fallback order is the name, then the net service, then the host.
				if (Name != null && Name != String.Empty) return Name;
				if (NetService != String.Empty) return NetService;
				return Host;
			}
		}

		#region NHibernateConnnection support
		public override string NHIBERNATE_CONNECTION_STRING
		{
            get { return ConnectionString; }
		}

		public override string NHIBERNATE_CONNECTION_TEST_STRING
		{
            get { return ConnectionTestString; }
        }

		public override string NHIBERNATE_CONNECTION_DIALECT
		{
            get { return "NHibernate.Dialect.OracleDialect"; }
        }

		public override string NHIBERNATE_CONNECTION_DRIVER
		{
			get { 
                if (!useAdo) return "NHibernate.Driver.OleDbDriver";
                return "NHibernate.Driver.OracleDataClientDriver";
            }
		}

        public override string DatabaseName
        {
            get { return SID; }
            // This goes through the SID setter, so it also clears netService and turns useAdo off.
            set { SID = value; }
        }
        #endregion

        #region Storage
        public override void Load(string registryBase)
		{
			base.Load(registryBase);
			string l = GetRegistryLocationBase(registryBase);
			string a = GetRegistryAuthenticationBase(registryBase);
			string ns = RegistryHelper.GetValueData(l + @"\NetService").ToString();
			// The flag is held in a local because the Host, Port and SID setters below reset
			// useAdo. Convert.ToBoolean throws if the stored text is not "True" or "False".
			bool useAdo = Convert.ToBoolean(RegistryHelper.GetValueData(l + @"\UseAdo").ToString());
			// An empty stored NetService means the host form; the setter for the chosen form
			// clears the other one.
			if (ns != String.Empty) {
				NetService = ns;
			} else {
				Host = RegistryHelper.GetValueData(l + @"\Host").ToString();
				Port = RegistryHelper.GetValueData(l + @"\Port").ToString();
				SID = RegistryHelper.GetValueData(l + @"\SID").ToString();

            }
			// This is assigned after the address setters so the value read from the registry is
			// kept.
			this.useAdo = useAdo;
			this.SchemaName = RegistryHelper.GetStringValueDataOrEmpty(l + @"\Schema").ToString();
			User = RegistryHelper.GetValueData(a + @"\User").ToString();
			Password = DecryptPassword(RegistryHelper.GetValueData(a + @"\Password").ToString());
		}

		public override void Store(string registryBase)
		{
			base.Store(registryBase);
			string l = GetRegistryLocationBase(registryBase);
			string a = GetRegistryAuthenticationBase(registryBase);
			// Both forms are always written, and Load tells them apart only by whether NetService
			// is empty.
			RegistryHelper.SetValue(l + @"\NetService", NetService);
			RegistryHelper.SetValue(l + @"\UseAdo", useAdo);
			RegistryHelper.SetValue(l + @"\Host", Host);
			RegistryHelper.SetValue(l + @"\Port", Port);
			RegistryHelper.SetValue(l + @"\SID", SID);
			RegistryHelper.SetValue(l + @"\Schema", schemaName);
			RegistryHelper.SetValue(a + @"\User", User);
			// Only the password is encrypted; every other value is stored as plain text.
			RegistryHelper.SetValue(a + @"\Password", EncryptePassword(Password));
		}

		#region XmlElement StoreRetrieve
		public override void LoadFromXmlElement(XmlElement connectionElement)
		{
			base.LoadFromXmlElement(connectionElement);
			// Trim strips the leading backslash, so the attribute names are "NetService", "Host"
			// and so on. The values are read straight into the fields through ref, so the setters'
			// clearing does not happen here.
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\NetService".Trim('\\'), ref netService);
			if (netService != String.Empty) {
				XmlHelper.Instance.ReadBoolAttribute(connectionElement, @"\UseAdo".Trim('\\'), ref useAdo); ;
			} else {
				XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Host".Trim('\\'), ref host);
				XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Port".Trim('\\'), ref port);
				XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\SID".Trim('\\'), ref sid);
			}
			// UseAdo is read again whatever form was found above.
			XmlHelper.Instance.ReadBoolAttribute(connectionElement, @"\UseAdo".Trim('\\'), ref useAdo);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Schema".Trim('\\'), ref schemaName);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\User".Trim('\\'), ref user);
			string pwd = null;
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Password".Trim('\\'), ref pwd);
			// The decrypted value goes through the Password setter, which turns null into an empty
			// string.
			Password = DecryptPassword(pwd);
		}

		public override void StoreToXmlElement(XmlElement connectionElement)
		{
			base.StoreToXmlElement(connectionElement);
			// All attributes are written whatever form is in use; only the password is encrypted.
			connectionElement.SetAttribute(@"\NetService".Trim('\\'), netService);
			connectionElement.SetAttribute(@"\UseAdo".Trim('\\'), useAdo.ToString());
			connectionElement.SetAttribute(@"\Host".Trim('\\'), host);
			connectionElement.SetAttribute(@"\Port".Trim('\\'), port);
			connectionElement.SetAttribute(@"\SID".Trim('\\'), sid);
			connectionElement.SetAttribute(@"\Schema".Trim('\\'), schemaName);
			connectionElement.SetAttribute(@"\User".Trim('\\'), user);
			connectionElement.SetAttribute(@"\Password".Trim('\\'), EncryptePassword(password));
		}
		#endregion
		#endregion
		public override ConnectionConfig Clone()
		{			
			ConnectionConfig workingCopy;
			// The constructor is chosen by form, so the copy's setters clear the same fields, and
			// UseAdo is assigned after the address setters so it is kept.
			if (NetService != String.Empty)
				workingCopy = new OracleConnectionConfig(Id, Name, PmUserPassword, PromptForPmUserPassword, NetService, UserLogin, Password, UseAdo);
			else
				workingCopy = new OracleConnectionConfig(Id, Name, PmUserPassword, PromptForPmUserPassword, Host, Port, SID, UserLogin, Password, UseAdo);
			// SchemaName is copied separately because no constructor takes it.
			workingCopy.SchemaName = SchemaName;
			return workingCopy;
		}
	}
}
