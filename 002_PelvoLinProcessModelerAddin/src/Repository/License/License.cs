/*
 * Exposes the current user name from the environment and a licensee name that is read from the
 * registry through the core license type. The licensee and key are cached in static fields shared
 * by all callers. Both getters log any exception and return an empty string instead of throwing.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.License
{
    using System;
    using PelvoLin.ProcessModeler.Common.Logger;
    using PelvoLin.ProcessModeler.Core.Util;
    using CoreLicense = PelvoLin.ProcessModeler.Core.License.License;

    /// <summary>
    /// Represents the License.
    /// </summary>
    public sealed class License
    {
        /// <summary>
        /// License
        /// </summary>
        private static String licensee = null;

        /// <summary>
        /// Key
        /// </summary>
        private static String key = null;

        /// <summary>
        /// Overwritten on every Username read, so it is never returned stale.
        /// </summary>
        private static string username = string.Empty;

        /// <summary>
        /// Prevents a default instance of the <see cref="License" /> class from being created.
        /// </summary>
        private License()
        {
        }

        public static string Username
        {
            get
            {
                try
                {
                    username = System.Environment.UserName;

                    return username;
                }
                catch (Exception ex)
                {
                    // Logs the message at error level and the full exception at debug level.
                    PMLogger.Instance.ErrorLog(typeof(License), ex.Message);
                    PMLogger.Instance.DebugLog(ex);

                    return "";
                }
            }
        }


        /// <summary>
        /// Gets the Licensee.
        /// </summary>
        /// <value>The Licensee.</value>
        public static string Licensee
        {
            get
            {
                try
                {
                    // The registry is reloaded unless both cached values are set. A failed load
                    // leaves them null, so the next read tries again.
                    if ((licensee == null) || (key == null))
                    {
                        CoreLicense val = new CoreLicense(RegistryHelper.GetValueData(@"License\Licensee").ToString(), RegistryHelper.GetValueData(@"License\LicenseKey").ToString());
                        licensee = val.GetLicensee();
                        key = val.GetKey();
                    }

                    return licensee;
                }
                catch (Exception ex)
                {
                    PMLogger.Instance.ErrorLog(typeof(License), ex.Message);
                    PMLogger.Instance.DebugLog(ex);

                    return "";
                }
            }
        }

    }
}
