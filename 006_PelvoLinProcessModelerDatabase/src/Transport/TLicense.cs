/*
 * License table record with an int id, the licensee, a license key and an activation key; it
 * implements INonUpdatable. TableName qualifies "license" with the active connection's schema.
 */
namespace PelvoLin.ProcessModeler.Database.Transport {

	using System;
	using PelvoLin.ProcessModeler.Database.ObjectData;
	using PelvoLin.ProcessModeler.Database.Configuration;

	[Serializable]
	public class TLicense : INonUpdatable {

		private static readonly string tableName = "license";

		private int id_license;
		private string licensee;
		private string license_key;
		private string activation_key;

		/// <summary>
		/// The strings start empty rather than null, and the id keeps the int default of 0.
		/// </summary>
		public TLicense() {
			licensee = string.Empty;
			license_key = string.Empty;
			activation_key = string.Empty;
		}

		/// <summary>
		/// The activation key is empty after both constructors; only its setter fills it.
		/// </summary>
		public TLicense(string licensee, string license_key) : this() {
			this.licensee = licensee;
			this.license_key = license_key;
			activation_key = string.Empty;
		}

		public virtual int LicenseId {
			get { return id_license; }
			set { id_license = value; }
		}

		public virtual string Licensee {
			get { return licensee; }
			set { licensee = value; }
		}

		public virtual string LicenseKey {
			get { return license_key; }
			set { license_key = value; }
		}

		public virtual string ActivationKey {
			get { return activation_key; }
			set { activation_key = value; }
		}
		
		/// <summary>
		/// Looks up the active configuration on each call, so schema "dbo" gives "dbo.license".
		/// </summary>
		public static string TableName {
			get {
				ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();
				ConnectionConfig activeConnectionConfig = connectionConfigurations.GetActiveConnectionConfig();
				return activeConnectionConfig.SchemaName + "." + tableName;
			}
		}
	}
}
