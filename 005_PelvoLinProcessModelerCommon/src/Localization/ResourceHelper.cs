/*
 * Looks up localized strings for an assembly's resources. It prefers a satellite assembly for the
 * current UI culture and falls back to the main resource manager queried with that culture. The
 * constructor loads the satellite once, and UpdateSatelliteAssembly can be called again to switch
 * it to another culture. Lookups treat null or whitespace-only values as missing and report them
 * by message box and logging, returning null or an empty string depending on the method.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	public class ResourceHelper
	{
		#region Fields

		private Assembly		assembly;
		private ResourceManager	resourceManager;
		private ResourceManager	satelliteResourceManager;
		private bool			useSatelliteResourceManager;

		#endregion

		#region Construction

		public ResourceHelper(String baseName, Assembly assembly)
		{
			this.assembly			= assembly;
			this.resourceManager	= new ResourceManager(baseName, assembly);

			// Uses the culture held by CurrentUICulture at construction time; the main lookups
			// re-read the culture on every call, but the satellite changes only when this method
			// is called again.
			this.UpdateSatelliteAssembly(GetCultureInfo());
		}

		#endregion

		#region Access methods

		public void UpdateSatelliteAssembly(CultureInfo cultureInfo)
		{
			try
			{
				// GetSatelliteAssembly throws when no satellite exists for the culture, which
				// lands in the catch and turns satellite lookup off.
				Assembly assembly = this.assembly.GetSatelliteAssembly(cultureInfo);
				
				// When the result is null, the previous satellite settings are left as they were.
				if( assembly != null )
				{
					this.satelliteResourceManager = new ResourceManager
						(this.resourceManager.BaseName, assembly);

					// Forces the resource set to load now, so a satellite without resources under
					// this base name fails here rather than on a later lookup.
					this.satelliteResourceManager.GetString("dummy");

					this.useSatelliteResourceManager = true;
				}
			}
			catch
			{
				this.satelliteResourceManager		= null;
				this.useSatelliteResourceManager	= false;
			}
		}

		public String GetStringValue(String aKey)
		{
			String s = null;

			try
			{
				if (useSatelliteResourceManager && (satelliteResourceManager != null))
				{
					s = this.satelliteResourceManager.GetString(aKey);
				}

				// A whitespace-only value counts as missing; for example, a satellite entry of "
				// " falls through to the main resources.
				if ((s == null)
					|| s.Trim().Equals(string.Empty))
				{
					s = this.resourceManager.GetString(aKey, GetCultureInfo());
				}

				if ((s == null)
					|| s.Trim().Equals(string.Empty))
				{
					// A missing key yields null after the key name is shown to the user.
					s = null;
					MessageBox.Show("The value of key '" + aKey + "' could not be found!");
				}
			}
			catch(Exception ex)
			{
				// Any exception is logged with key and culture and shown in full; s is returned as
				// it stood, which may be null or an already found value.
				PMLogger.Instance.ErrorLog(typeof(ResourceHelper), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.DebugLog("Key: " + aKey);
				PMLogger.Instance.DebugLog("CultureInfo: " + GetCultureInfo().EnglishName);
				PMLogger.Instance.DebugLog(s);

				MessageBox.Show(ex.ToString());
			}

			return s;
		}

		public String GetStringValueOrEmpty(String aKey)
		{
			return GetStringValueOrEmpty(aKey, true);
		}

		/// <summary>
		/// Returns a localized string.
		/// </summary>
		/// <param name="aKey">The key, which is to localizie.</param>
		/// <param name="showErrorMessage">If true, an error message is shown, should a key not be found.</param>
		/// <returns>The localized value.</returns>
		public String GetStringValueOrEmpty(String aKey, bool showErrorMessage)
		{
			// Starts as empty so that a failure before any lookup still returns empty rather than
			// null.
			String s = String.Empty;

			try
			{
				if (useSatelliteResourceManager && satelliteResourceManager != null)
				{
					s = this.satelliteResourceManager.GetString(aKey);
				}

				if ((s == null)
					|| s.Trim().Equals(string.Empty))
				{
					s = this.resourceManager.GetString(aKey, GetCultureInfo());
				}

				if ((s == null)
					|| s.Trim().Equals(string.Empty))
				{
					s = string.Empty;
					if (showErrorMessage)
					{
						MessageBox.Show("The value of key '" + aKey + "' could not be found!");
					}
				}
			}
			catch(Exception ex)
			{
				PMLogger.Instance.ErrorLog(typeof(ResourceHelper), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.DebugLog("Key: " + aKey);
				PMLogger.Instance.DebugLog("CultureInfo: " + GetCultureInfo().EnglishName);
				PMLogger.Instance.DebugLog(s);

				// Logging above happens regardless of the flag; only the dialog is suppressed.
				if (showErrorMessage)
				{
					MessageBox.Show(ex.ToString());
				}
			}

			return s;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the current user interface culture.
		/// </summary>
		private static CultureInfo GetCultureInfo() 
		{
			return CurrentUICulture.Instance.CultureInfo;
		}

		#endregion
	}
}
