/*
 * Builds a fingerprint of the connected database and checks activation keys against it. GetDBHash
 * runs identity queries for the given database type, hashes each value to six hex digits, joins
 * them with dashes and repeats the whole string. It caches the result in dbHash on the first call.
 * IsActivationKeyValid rearranges and converts an activation key and a license key into the same
 * six-group shape and compares the two strings.
 */
using System;
using System.Text.RegularExpressions;

using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Database.License
{
	/// <summary>
	/// Generates a DBHash associated with the current DataBase
	/// </summary>
	public class DBHash
	{
		/// <summary>
		/// Null means not yet computed. Once set, even to an empty string, it is returned by every
		/// later call on this instance.
		/// </summary>
		private string dbHash = null;

		public DBHash()
		{
		}

		/// <summary>
		/// The type is matched case-sensitively against "MSSQL", "Oracle" or "MySQL". Any other
		/// value leaves the cached result empty. Later calls ignore type and return the cached
		/// value.
		/// </summary>
		public string GetDBHash(string type)
		{
			if (dbHash == null)
			{
				this.dbHash = string.Empty;

				if (type.Equals("MSSQL"))
				{
					dbHash += this.EncodeString(GetMsSqlServername()) + "-";
					dbHash += this.EncodeString(GetMsSqlDbName()) + "-";
					dbHash += this.EncodeString(type.ToUpper());
					// Repeats the three groups, so "X-Y-Z" becomes "X-Y-Z-X-Y-Z". This gives six
					// groups, matching the six groups built by GetDBHashFromActivationKey.
					dbHash = dbHash + "-" + dbHash;
				}
				else if (type.Equals("Oracle"))
				{
					dbHash += this.EncodeString(GetOracleRowid()) + "-";
					dbHash += this.EncodeString(GetOracleDbName()) + "-";
					dbHash += this.EncodeString(type.ToUpper());
					dbHash = dbHash + "-" + dbHash;
				}
                else if (type.Equals("MySQL"))
                {
                    dbHash += this.EncodeString("to_define") + "-";
                    dbHash += this.EncodeString(GetMySqlDbName()) + "-";
                    dbHash += this.EncodeString(type.ToUpper());
                    dbHash = dbHash + "-" + dbHash;
                }
			}

			return dbHash;
		}

		/// <summary>
		/// The int hash code is cast to ulong and reduced modulo 0xFFFFFF, which keeps it within
		/// six hex digits. It is then padded on the left with zeros; for example, a remainder of
		/// 255 gives "FF", which becomes "0000FF".
		/// </summary>
		private string EncodeString(string str)
		{
			ulong intBuffer = (ulong) str.GetHashCode();

			// cut to six digit string
			intBuffer %= (ulong)16777215;

			string strHash = intBuffer.ToString("x").ToUpper();

			for (int i = strHash.Length; i < 6; i++)
				strHash = "0" + strHash;

			return strHash;
		}

		private string GetMsSqlServername()
		{
			// Each query helper converts the scalar result of ExecuteSimpleQuery to a string
			// before hashing.
			return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select @@servername"));
		}

		private string GetMsSqlDbName()
		{
			return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select DB_NAME()"));
		}

		private string GetOracleRowid()
		{
			// The Oracle fingerprint depends on the rowid read from the license table rather than
			// on a server name.
			return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select rowid from " + TLicense.TableName));
		}

		private string GetOracleDbName()
		{
			return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select SYS_CONTEXT('USERENV','DB_NAME') from dual"));

		}

        private string GetMySqlDbName()
        {
            return Convert.ToString(DBAccess.Instance.ExecuteSimpleQuery("select database()"));
        }

        /// <summary>
        /// Keys of the wrong length return "&lt;INVALID&gt;". That string contains characters a hex
        /// fingerprint never has, so it can never match.
        /// </summary>
        private string GetDBHashFromActivationKey(string activation_key, string license_key)
		{
			string resultKey = string.Empty;

			if (activation_key.Length != 41 || license_key.Length != 27)
			{
				return "<INVALID>";
			}

			string actKeyClean = string.Empty;
			// Takes 36 characters in a fixed order and forms six dash-separated groups of six.
			// Positions 6, 13, 20, 27 and 34 are not read.
			actKeyClean += activation_key[1] + "" + activation_key[5] + "" + activation_key[19] + "" + activation_key[28] + "" + activation_key[36] + "" + activation_key[8] + "-" +
				activation_key[2] + "" + activation_key[22] + "" + activation_key[14] + "" + activation_key[12] + "" + activation_key[35] + "" + activation_key[29] + "-" +
				activation_key[23] + "" + activation_key[39] + "" + activation_key[11] + "" + activation_key[33] + "" + activation_key[25] + "" + activation_key[7] + "-" +
				activation_key[18] + "" + activation_key[37] + "" + activation_key[15] + "" + activation_key[21] + "" + activation_key[32] + "" + activation_key[9] + "-" +
				activation_key[26] + "" + activation_key[3] + "" + activation_key[0] + "" + activation_key[31] + "" + activation_key[16] + "" + activation_key[10] + "-" +
				activation_key[24] + "" + activation_key[30] + "" + activation_key[38] + "" + activation_key[4] + "" + activation_key[17] + "" + activation_key[40];

			Regex regex = new Regex(@"-");

			// Only license groups 0 to 3 are read. A license key with fewer than four
			// dash-separated groups makes the indexing below throw.
			string[] licenseKeyParts = regex.Split(license_key);
			string[] actKeyParts = regex.Split(actKeyClean);

			ulong[] actKeyPartsLong = new ulong[6];

			// Each activation group is read as base 62, and a base-36 license group is subtracted
			// from it. License groups 1 and 2 each serve two activation groups.
			actKeyPartsLong[0] = NumberConverter.ConvertToDecimal(actKeyParts[0], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[2], 36);
			actKeyPartsLong[1] = NumberConverter.ConvertToDecimal(actKeyParts[1], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[2], 36);
			actKeyPartsLong[2] = NumberConverter.ConvertToDecimal(actKeyParts[2], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[3], 36);
			actKeyPartsLong[3] = NumberConverter.ConvertToDecimal(actKeyParts[3], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[1], 36);
			actKeyPartsLong[4] = NumberConverter.ConvertToDecimal(actKeyParts[4], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[0], 36);
			actKeyPartsLong[5] = NumberConverter.ConvertToDecimal(actKeyParts[5], 62) - NumberConverter.ConvertToDecimal(licenseKeyParts[1], 36);

			// Each difference is formatted as uppercase hex padded to six digits, matching
			// EncodeString's output. A value above 0xFFFFFF gives a longer group, which cannot
			// match.
			for (int i = 0; i < actKeyPartsLong.Length; i++)
			{
				string part = actKeyPartsLong[i].ToString("x").ToUpper();

				for (int j = part.Length; j < 6; j++)
					part = "0" + part;

				resultKey = resultKey + part + "-";
			}

			// Removes the dash left after the last group.
			resultKey = resultKey.Substring(0, resultKey.Length - 1);

			return resultKey;
		}

		public bool IsActivationKeyValid(string activation_key, string license_key, string dbType)
		{
			// The dbType argument has an effect only if no fingerprint is cached yet.
			return this.GetDBHashFromActivationKey(activation_key, license_key).Equals(this.GetDBHash(dbType));
		}
    }
}
