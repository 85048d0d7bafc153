/*
 * Gives static access to the current Windows user name and to a licensee name. The licensee comes
 * from the registry values "License\\Licensee" and "License\\LicenseKey", which are passed to a
 * Core License object. The result is cached in static fields. Any failure is logged and both
 * properties then return an empty string.
 */
using System;

using Microsoft.Win32;

using PelvoLin.ProcessModeler.Common.Logger;


namespace PelvoLin.ProcessModeler.Database.License
{
	public sealed class License
	{
	  private License()
	  {
	  }

		private static string licensee = null;
		private static string key = null;

		private static string username = String.Empty;
		
		public static string Username
		{
			get
			{
				try
				{
					// The username field is overwritten on every read, so the value always
					// reflects the current Environment.UserName.
					username = System.Environment.UserName;
					return username;
				}
				catch(Exception ex)
				{
					PMLogger.Instance.ErrorLog(typeof(License), ex.Message);
					PMLogger.Instance.DebugLog(ex);
				}
				return "";
			}
		}

		public static string Licensee
		{
			get 
			{
				try
				{
					// The registry is read again whenever either cached field is still null, so a
					// null from GetLicensee or GetKey causes another read on the next call.
					if(licensee == null || key == null)
					{
						PelvoLin.ProcessModeler.Core.License.License license = 
							new PelvoLin.ProcessModeler.Core.License.License(PelvoLin.ProcessModeler.Core.Util.RegistryHelper.GetValueData("License\\Licensee").ToString(), PelvoLin.ProcessModeler.Core.Util.RegistryHelper.GetValueData("License\\LicenseKey").ToString());
						licensee = license.GetLicensee();
						key = license.GetKey();
					}
					return licensee;
				}
				catch(Exception ex)
				{
					PMLogger.Instance.ErrorLog(typeof(License), ex.Message);
					PMLogger.Instance.DebugLog(ex);
				}
				return "";
			}
		}
	}
}
