/*
 * Builds a fingerprint of the connected database and checks an activation key against it.
 * GetDBHash asks DBHashQuery for database-specific values, turns each into a six-digit hex group
 * and caches the joined result. GetDBHashFromActivationKey rebuilds a string of the same six-group
 * dashed shape from an activation key and a license key, and IsActivationKeyValid compares the
 * two.
 */
using System;
using System.Text.RegularExpressions;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.Queries;

namespace PelvoLin.ProcessModeler.Addin.Repository.License
{
	public class DBHash
	{
		/// <summary>
		/// Cached result of GetDBHash; null until the first call, after which every later call
		/// returns it unchanged, whatever type is passed.
		/// </summary>
		private string dbHash;
		private DBHashQuery dbHashQuery = new DBHashQuery();

		public DBHash()
		{
		}

		public string GetDBHash(string type)
		{
			if(dbHash == null)
			{			
				// An unrecognised type leaves this empty, and the empty string is what stays
				// cached.
				dbHash = string.Empty;
				// Type matching is exact and case-sensitive, so "mssql" matches no branch.
				if(type.Equals("MSSQL"))
				{
					dbHash += EncodeString(GetMsSqlServername()) + "-";
					dbHash += EncodeString(GetMsSqlDbName()) + "-";
					dbHash += EncodeString(type.ToUpper());
					// Appends a dash and a copy of the three groups built so far, so "A-B-C"
					// becomes "A-B-C-A-B-C", six groups like the decoded key.
					dbHash += "-" + dbHash;
				}
				else if(type.Equals("Oracle"))
				{
					dbHash += EncodeString(GetOracleRowid()) + "-";
					dbHash += EncodeString(GetOracleDbName()) + "-";
					dbHash += EncodeString(type.ToUpper());
					dbHash += "-" + dbHash;
				}
				else if(type.Equals("MySQL"))
				{
					// MySQL uses a fixed literal where the other types use a value queried from
					// the server.
					dbHash += EncodeString("to_define") + "-";
					dbHash += EncodeString(GetMySqlDbName()) + "-";
					dbHash += EncodeString(type.ToUpper());
					dbHash += "-" + dbHash;
				}
			}
			return dbHash; 
		}

		private string EncodeString(string str)
		{
			// calculate hashcode more than 6 digits
			UInt64 hashcode = ((UInt64) str.GetHashCode());
			hashcode = hashcode % 0xffffff; // limit it to 6 hex digits

			// Upper-case hex so groups can equal the uppercase output of
			// GetDBHashFromActivationKey; for example 0xAB12 is padded below to "00AB12".
			string hashstring = hashcode.ToString("x").ToUpper();

			// zero fill hash code to make it six chars
			for(int i = hashstring.Length ; i < 6; i++)
				hashstring = "0" + hashstring;

			return hashstring;
		}

		private string GetMsSqlServername()
		{
			return dbHashQuery.GetMsSqlServernameQuery();
		}
	
		private string GetMsSqlDbName()
		{
			return dbHashQuery.GetMsSqlDbNameQuery();
		}

		private string GetOracleRowid()
		{
			return dbHashQuery.GetOracleRowidQuery();
		}
	
		private string GetOracleDbName()
		{
			return dbHashQuery.GetOracleDbNameQuery();
		}

        private string GetMySqlDbName()
        {
			return dbHashQuery.GetMySqlDbNameQuery();
		}

		private string GetDBHashFromActivationKey(string activation_key, string license_key)
		{		
			string dbHash = string.Empty;

			// Keys of any other length give a marker with no hex groups, which cannot equal what
			// GetDBHash builds.
			if(activation_key.Length != 41 || license_key.Length != 27)
			{
				return "<INVALID>";
			}

			string parse = string.Empty;
			// Picks 36 characters in a fixed order into six dash-separated groups of six;
			// positions 6, 13, 20, 27 and 34 are never read.
			parse = parse + activation_key[1]
				+  activation_key[5]
				+  activation_key[19]
				+  activation_key[28]
				+  activation_key[36]
				+  activation_key[8]
				+ "-"
				+  activation_key[2]
				+  activation_key[22]
				+  activation_key[14]
				+  activation_key[12]
				+  activation_key[35]
				+  activation_key[29]
				+ "-"
				+  activation_key[23]
				+  activation_key[39]
				+  activation_key[11]
				+  activation_key[33]
				+  activation_key[25]
				+  activation_key[7]
				+ "-"
				+  activation_key[18]
				+  activation_key[37]
				+  activation_key[15]
				+  activation_key[21]
				+  activation_key[32]
				+  activation_key[9]
				+ "-"
				+  activation_key[26]
				+  activation_key[3]
				+  activation_key[0]
				+  activation_key[31]
				+  activation_key[16]
				+  activation_key[10]
				+ "-"
				+  activation_key[24]
				+  activation_key[30]
				+  activation_key[38]
				+  activation_key[4]
				+  activation_key[17]
				+  activation_key[40];

			Regex r = new Regex("-");
			// The license key must split into at least four parts, because indexes up to 3 are
			// read below.
			string[] license_key_parts = r.Split(license_key);

			string[] activation_key_parts = r.Split(parse);
			// Each group is read as base 62 minus a license part read as base 36; a negative
			// difference wraps around as unsigned arithmetic in the default unchecked context.
			UInt64[] higherlower = new UInt64[6];
			// 0-PartOf1 of Activationkey
			higherlower[0] = NumberConverter.ConvertToDecimal(activation_key_parts[0], 62) - NumberConverter.ConvertToDecimal(license_key_parts[2], 36);
			// 1-PartOf2 of Activationkey
			higherlower[1] = NumberConverter.ConvertToDecimal(activation_key_parts[1], 62) - NumberConverter.ConvertToDecimal(license_key_parts[2], 36);
			// 2-PartOf3 of Activationkey
			higherlower[2] = NumberConverter.ConvertToDecimal(activation_key_parts[2], 62) - NumberConverter.ConvertToDecimal(license_key_parts[3], 36);
			// 3-PartOf4 of Activationkey
			higherlower[3] = NumberConverter.ConvertToDecimal(activation_key_parts[3], 62) - NumberConverter.ConvertToDecimal(license_key_parts[1], 36);
			// 4-PartOf5 of Activationkey
			higherlower[4] = NumberConverter.ConvertToDecimal(activation_key_parts[4], 62) - NumberConverter.ConvertToDecimal(license_key_parts[0], 36);
			// 5-PartOf6 of Activationkey
			higherlower[5] = NumberConverter.ConvertToDecimal(activation_key_parts[5], 62) - NumberConverter.ConvertToDecimal(license_key_parts[1], 36);

			for(int i = 0 ; i < higherlower.Length ; i++)
			{
				// Padding only lengthens short values; a difference above 0xFFFFFF keeps more than
				// six digits and then cannot match a six-digit group.
				string hashstring = higherlower[i].ToString("x").ToUpper();

				// zero fill hash code to make it six chars
				for(int j = hashstring.Length; j < 6; j++)
					hashstring = "0" + hashstring;

				dbHash = dbHash + hashstring + "-";
			}

			// get rid of trailing dash
			dbHash = dbHash.Substring(0, dbHash.Length - 1);

			return dbHash;
		}

		public bool IsActivationKeyValid(string activation_key, string license_key, string dbType)
		{
			// Both sides are uppercase dashed hex, so the ordinal Equals compares them character
			// for character.
			string dec = GetDBHashFromActivationKey(activation_key, license_key);
			string enc = GetDBHash(dbType);
			return dec.Equals(enc);
		}
	}
}
