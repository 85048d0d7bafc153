/*
 * Holds the shared part of a database connection setting: id, type tag, name, version text, a
 * stored user password and a prompt flag. Subclasses supply the connection strings, credentials
 * and host details for each database kind. Settings are saved and read either under a registry
 * path made of base plus id plus value name, or as XML attributes. MakeFromXmlElement reads the
 * Type attribute to pick a subclass, and that subclass then loads the remaining attributes.
 * Passwords become Base64 text through DES after the current license user name is put in front,
 * and decryption returns a password only when that prefix comes back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
	public abstract class ConnectionConfig
	{
		private string id;
		private string type;
		private bool promptForPmUserPassword;

		private string version = string.Empty;
		private string name = string.Empty;
		private string pmUserPassword = string.Empty;
		protected string schemaName = "pmrep";

	    public abstract string ConnectionString { get; }
		public abstract string ConnectionTestString { get; }

		public abstract string UserLogin { get; set; }
		public abstract string Password { get; set; }
		public abstract string DatabaseName { get; set; }
		public abstract string DisplayName { get; }

		public abstract string Host { get; set; }
		public abstract string Port { get; set; }

		public abstract ConnectionConfig Clone();

		#region NHibernateConnectio support
        public abstract string NHIBERNATE_CONNECTION_STRING { get; }
        public abstract string NHIBERNATE_CONNECTION_TEST_STRING { get; }
        public abstract string NHIBERNATE_CONNECTION_DIALECT { get; }
        public abstract string NHIBERNATE_CONNECTION_DRIVER { get; }
        #endregion

		protected ConnectionConfig(string id, string type)
		{
			// A null or empty id is replaced by a new GUID string, so every instance has a
			// non-empty key for its registry path and its XML Id attribute.
			this.id = (id == null || id.Length == 0) ? Guid.NewGuid().ToString() : id;
			this.type = type;
		}

		protected ConnectionConfig(string id, string type, string name, string pmUserPassword, bool promptForPmUserPassword)
		{
			this.id = (id == null || id.Length == 0) ? Guid.NewGuid().ToString() : id;
			this.type = type;
			// The version starts as localized "unknown" text, while the two-argument constructor
			// leaves it empty.
			this.version = CoreResourceHelper.Instance.GetStringValue("pmr.version.unknown.short");
			this.name = name;
			this.pmUserPassword = pmUserPassword;
			this.promptForPmUserPassword = promptForPmUserPassword;
		}

		public string Id
		{
			get { return id; }
			set { id = value; }
		}
		public string Type
		{
			get { return type; }
		}
		public string Version
		{
			get { return version; }
			// Setting null stores an empty string, so these values read back as empty rather than
			// null when set through the property.
			set { version = (value == null) ? string.Empty : value; }
		}
		public string Name
		{
			get { return name; }
			set { name = (value == null) ? string.Empty : value; }
		}
		public string PmUserPassword
		{
			get { return pmUserPassword; }
			set { pmUserPassword = (value == null) ? string.Empty : value; }
		}
		public bool PromptForPmUserPassword
		{
			get { return promptForPmUserPassword; }
			set { promptForPmUserPassword = value; }
		}
		public string NHIBERNATE_CONNECTION_PROVIDER { get { return "NHibernate.Connection.DriverConnectionProvider"; } }
		public string SchemaName
		{
			get { return schemaName; }
			// Unlike the setters above, this one stores null as given; the default is "pmrep".
			set { schemaName = value; }
		}

		#region Object Oveerride Methods
		public override string ToString()
		{
			// For type "MSSQL" the result is "[MSSQL@", then the subclass's DisplayName, then "]".
			return "[" + Type + "@" + DisplayName + "]";
		}
		#endregion
		#region Storage
		/// <summary>
		/// Paths are built by plain concatenation, so registryBase must end with a backslash: base
		/// "X\" and id "abc" read "X\abc\Name". Type is not read here and keeps its constructor
		/// value.
		/// </summary>
		public virtual void Load(string registryBase)
		{
			name = RegistryHelper.GetStringValueDataOrEmpty(registryBase + id + @"\Name");
			version = RegistryHelper.GetStringValueDataOrEmpty(registryBase + id + @"\Version");
			pmUserPassword = RegistryHelper.GetStringValueDataOrEmpty(registryBase + id + @"\PmUserPassword");
			// A failed conversion is logged and leaves the prompt flag unchanged, so the values
			// read before it stay loaded.
			try {
				promptForPmUserPassword = Convert.ToBoolean(RegistryHelper.GetValueData(registryBase + id + @"\PromptForPmUserPassword"));
			} catch (Exception ex) {
				Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				Common.Logger.PMLogger.Instance.DebugLog(ex);
			}
		}

		public virtual void Store(string registryBase)
		{
			// Type is written even though Load does not read it back.
			RegistryHelper.SetValue(registryBase + id + @"\Type", type);
			RegistryHelper.SetValue(registryBase + id + @"\Name", name);
			RegistryHelper.SetValue(registryBase + id + @"\Version", version);
			RegistryHelper.SetValue(registryBase + id + @"\PmUserPassword", pmUserPassword);
			RegistryHelper.SetValue(registryBase + id + @"\PromptForPmUserPassword", promptForPmUserPassword);
		}

		public static ConnectionConfig MakeFromXmlElement(XmlElement connectionElement)
		{
			ConnectionConfig workingCopy = null;
			string type = null;
			// Trimming the leading backslash gives the attribute name "Type", so attribute names
			// match the registry value names without the separator.
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Type".Trim('\\'), ref type);
			switch (type)
			{
				case "MSSQL": workingCopy = new MsSqlConnectionConfig(null); break;
				case "Oracle": workingCopy = new OracleConnectionConfig(null); break;
				case "MySQL": workingCopy = new MySqlConnectionConfig(null); break;
				// A missing or unrecognised type leaves workingCopy null, and null is returned, so
				// callers must check the result.
				default: break;
			}
			if (workingCopy != null) workingCopy.LoadFromXmlElement(connectionElement);
			return workingCopy;
		}

		public virtual void LoadFromXmlElement(XmlElement connectionElement)
		{
			// Fields are passed by ref, so the helper writes straight into them and bypasses the
			// null-to-empty setters.
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"Id", ref id);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Type".Trim('\\'), ref type);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Name".Trim('\\'), ref name);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\Version".Trim('\\'), ref version);
			XmlHelper.Instance.ReadStringAttribute(connectionElement, @"\PmUserPassword".Trim('\\'), ref pmUserPassword);
			XmlHelper.Instance.ReadBoolAttribute(connectionElement, @"\PromptForPmUserPassword".Trim('\\'), ref promptForPmUserPassword);
		}

		public virtual void StoreToXmlElement(XmlElement connectionElement)
		{
			connectionElement.SetAttribute(@"Id", id);
			connectionElement.SetAttribute(@"\Type".Trim('\\'), type);
			connectionElement.SetAttribute(@"\Name".Trim('\\'), name);
			connectionElement.SetAttribute(@"\Version".Trim('\\'), version);
			connectionElement.SetAttribute(@"\PmUserPassword".Trim('\\'), pmUserPassword);
			// The flag is written as "True" or "False" through bool.ToString.
			connectionElement.SetAttribute(@"\PromptForPmUserPassword".Trim('\\'), promptForPmUserPassword.ToString());
		}
		#endregion

		#region Registry helpers
		protected string GetRegistryLocationBase(string registryBase)
		{
			// Subclasses keep their location and authentication values in subkeys under the same
			// id path.
			return registryBase + id + @"\Location";
		}

		protected string GetRegistryAuthenticationBase(string registryBase)
		{
			return registryBase + id + @"\Authentication";
		}
		#endregion


        #region Licensed based Encryption
        private static byte[] desKey = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
        private static byte[] desIV = { 0x10, 0x32, 0x54, 0x76, 0x98, 0xBA, 0xDC, 0xFE };

        public static string EncryptePassword(string decryptedPassword)
        {
            // Null or empty input returns an empty string without encrypting.
            if (decryptedPassword == null || decryptedPassword == "") return String.Empty;
            // The license user name goes in front of the password, and DecryptPassword checks for
            // it; user "u1" with password "pw" encrypts the UTF-16 bytes of "u1pw".
            string clearString = Database.License.License.Username + decryptedPassword;
            byte[] buffer = Encoding.Unicode.GetBytes(clearString);
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, desCryptoServiceProvider.CreateEncryptor(desKey, desIV), System.Security.Cryptography.CryptoStreamMode.Write);
            cryptoStream.Write(buffer, 0, buffer.Length);
            // FlushFinalBlock writes the padded last block to the memory stream; reading the array
            // before this call would leave out the final block.
            cryptoStream.FlushFinalBlock();
            string encrypted = Convert.ToBase64String(memoryStream.ToArray());
            cryptoStream.Close();
            memoryStream.Close();
            return encrypted;
        }

        protected string DecryptPassword(string encryptedPassword)
        {
            if (encryptedPassword == null || encryptedPassword == "") return String.Empty;
            // Text that is not valid Base64 makes FromBase64String throw, and the exception is not
            // caught here.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(Convert.FromBase64String(encryptedPassword));
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, desCryptoServiceProvider.CreateDecryptor(desKey, desIV), System.Security.Cryptography.CryptoStreamMode.Read);
            StreamReader streamReader = new System.IO.StreamReader(cryptoStream, Encoding.Unicode);
            string decrypted = streamReader.ReadToEnd();
            streamReader.Close();
            cryptoStream.Close();
            memoryStream.Close();

            // When the current license user name differs from the one used to encrypt, the prefix
            // check fails and an empty string is returned, as for empty input. With user "u1",
            // decrypted "u1pw" returns "pw".
            if (decrypted.StartsWith(Database.License.License.Username))
            {
                return decrypted.Substring(Database.License.License.Username.Length, decrypted.Length - Database.License.License.Username.Length);
            }
            return String.Empty;
        }
        #endregion

    }
}
