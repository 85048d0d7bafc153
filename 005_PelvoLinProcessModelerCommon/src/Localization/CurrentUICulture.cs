/*
 * Works out, once per process, the culture the application's user interface should use. The first
 * read of Instance builds the single object. Its constructor reads a "Culture" name from a
 * machine-wide registry key and turns it into a CultureInfo. A missing key, a missing value or an
 * unsupported name falls back to the calling thread's current culture.
 */
namespace PelvoLin.ProcessModeler.Common.Localization
{
	using System;
   using System.Globalization;
   using System.Threading;
   using Microsoft.Win32;
   using PelvoLin.ProcessModeler.Common.Logger;
   using PelvoLin.ProcessModeler.Common.Util;

	public sealed class CurrentUICulture
	{
      private static CurrentUICulture instance;

      private CurrentUICulture()
		{
         SetCultureInfo();
		}

      public static CurrentUICulture Instance 
      {
         get 
         { 
            // The object is created on first access, so the registry is read once; later registry
            // changes are not seen until the process restarts.
            if (instance == null)
		      {
			      instance = new CurrentUICulture();
		      }
            return instance;
         }
      }

      private CultureInfo cultureInfo;
      public CultureInfo CultureInfo  { get { return cultureInfo; } }





      private void SetCultureInfo()
      {
         string cultureName = null;
         try
         {
            // The subkey opened depends on whether Product.ProductId is zero. OpenSubKey returns
            // null rather than throwing when the key is absent, which the next check handles.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey
               ((int)Product.ProductId == 0 ? "Software\\itp commerce Ltd.\\Process Modeler" : "Software\\itp commerce Ltd.\\Team Repository\\");
            if (registryKey == null) // registry key not set
            {
               PMLogger.Instance.ErrorLog("THE REGISTRY KEY IS NOT SET! SET CULTURE TO DEFAULT");
               cultureInfo = Thread.CurrentThread.CurrentCulture;
            }
            else
            {
			      cultureName = (string) registryKey.GetValue("Culture");
			      if (cultureName == null) // culture not set
               {
				      PMLogger.Instance.ErrorLog ("THE CULTURE IS NOT SET IN THE REGISTRY! SET TO DEFAULT");
                  cultureInfo = Thread.CurrentThread.CurrentCulture;
               }
               else
               {    
				      // The CultureInfo constructor throws an ArgumentException for a name it does
				      // not recognise, which the catch below turns into the default culture.
				      cultureInfo = new CultureInfo(cultureName);
               }
            }
         }
         catch (ArgumentException e)
         {
            PMLogger.Instance.ErrorLog(GetType(), e.Message);
            PMLogger.Instance.DebugLog(e);
            PMLogger.Instance.InfoLog("CULTURE NAME " + cultureName + " IS NOT SUPPORTED! SET TO DEFAULT");
            cultureInfo = Thread.CurrentThread.CurrentCulture;
         }
      }

	}
}
