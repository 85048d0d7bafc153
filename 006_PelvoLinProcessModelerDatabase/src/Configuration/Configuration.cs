/*
 * Reads and writes the repository preferences as static properties. Each one is keyed by a path
 * constant from Constants and goes through RegistryHelper. A getter first checks that a value is
 * stored (non-null), then converts it with System.Convert; if nothing is stored it returns a
 * default from Constants. Setters always write the given value back. UseRepository also needs the
 * Repository license feature or the IPM_PP product before it reads its stored value.
 * UseExclusiveLock is the only boolean that defaults to true when nothing is stored. The class
 * holds no state of its own.
 */
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Database.Configuration
{
    /// <summary>
    /// Summary for Configuration.
    /// </summary>
    public sealed class Configuration 
    {
        /// <summary>
        /// The private constructor means the class is only used through its static properties.
        /// </summary>
        private Configuration () {}

        //////////////////// Client Repository\ ////////////////////

        // should be used via ServerProperties or ConnectionManager.IsConnectionActive
        public static bool UseRepository
        {
            get
            {
                // The license or product check comes before the registry read. If neither holds,
                // the result is false whatever is stored, so setting true through the setter can
                // still read back as false.
                if (LicenseManager.GetInstance ().IsExecutable (Feature.Repository)
                    || PelvoLin.ProcessModeler.Common.Util.Product.ProductId == PelvoLin.ProcessModeler.Common.Util.ProductId.IPM_PP)
                {
                    // A missing registry value leaves the inner block skipped, so the getter falls
                    // through to false.
                    if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_USE_SERVER) != null)
                    {
                        // Convert.ToBoolean parses text such as "True" or "false". Stored text
                        // that is not a boolean makes it throw instead of returning false.
                        return System.Convert.ToBoolean (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_USE_SERVER));
                    }
                }

                return false;
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_USE_SERVER, value);
            }
        }

        // should be used via ServerProperties or ConnectionManager.IsOpenForUpdate
        public static bool OpenForUpdate
        {
            get
            {
                // The && short-circuits, so a missing value yields false without any conversion
                // being attempted.
                return RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_OPEN_FOR_UPDATE) != null &&
                    System.Convert.ToBoolean (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_OPEN_FOR_UPDATE));
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_OPEN_FOR_UPDATE, value);
            }
        }

        // should be used via ServerProperties.GetAlwaysCreateNewRevision
        // true, if within changing RA elements a new revision should be created
        public static bool AlwaysCreateNewRevision
        {
            get
            {
                // Same pattern as OpenForUpdate: a missing value means false, and a stored value
                // is converted with Convert.ToBoolean.
                return RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_REVISION) != null &&
                    System.Convert.ToBoolean (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_REVISION));
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_REVISION, value);
            }
        }

        // should be used via ServerProperties.GetAlwaysCreateNewDocument
        // true, if within changing RA elements a new document should be created
        public static bool AlwaysCreateNewDocument
        {
            get
            {
                // Same pattern as OpenForUpdate: a missing value means false, and a stored value
                // is converted with Convert.ToBoolean.
                return RegistryHelper.GetValueData(Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_DOCUMENT) != null &&
                    System.Convert.ToBoolean (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_DOCUMENT));
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_ALWAYS_CREATE_NEW_DOCUMENT, value);
            }
        }

        // should be used via ServerProperties Preference
        // Maximum count of search results
        public static int MaximumSearchResults
        {
            get
            {
                // The stored number is returned as it is. The MIN and MAX bounds in Constants (0
                // and 9999) are not applied here.
                if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_SEARCH_RESULTS) != null)
                {
                    return System.Convert.ToInt32 (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_SEARCH_RESULTS));
                }
                // With no stored value the result is 300.
                return Constants.REPOSITORY_MAXIMUM_SEARCH_RESULTS_DEFAULT;
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_SEARCH_RESULTS, value);
            }
        }
        
        public static int DatabaseCommandTimeout
        {
            get
            {
                // A stored value is converted with Convert.ToInt32; anything not convertible to an
                // integer throws.
                if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_DATABASE_COMMAND_TIMEOUT) != null)
                {
                    return System.Convert.ToInt32(RegistryHelper.GetValueData(Constants.REGISTRY_PREFERENCE_REPOSITORY_DATABASE_COMMAND_TIMEOUT));
                }
                // With no stored value the result is the constant 120.
                return Constants.REPOSITORY_DATABASE_COMMAND_TIMEOUT;
            }
            set
            {
                RegistryHelper.SetValue(Constants.REGISTRY_PREFERENCE_REPOSITORY_DATABASE_COMMAND_TIMEOUT, value);
            }
        }

        // should be used via ServerProperties Preference
        public static int ExplorerRefreshInterval
        {
            get
            {
                // The stored value is returned unclamped. The bounds of 1 to 9999 in Constants are
                // not checked here.
                if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_EXPLORER_REFRESH_INTERVAL) != null)
                {
                    return System.Convert.ToInt32 (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_EXPLORER_REFRESH_INTERVAL));
                }
                // With no stored value the result is 10.
                return Constants.REPOSITORY_EXPLORER_REFRESH_INTERVAL_DEFAULT;
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_EXPLORER_REFRESH_INTERVAL, value);
            }
        }

        // Logfile for debugging Repository-Access is moved to ServerProperties Preferences
        public static string LogFilePath
        {
            get
            {
              // The stored value is converted to a string as it is, with no check that the path
              // exists.
              if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH) != null)
              {
                return System.Convert.ToString (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH));
              }
              // With no stored value the result is the bare file name "ralog.txt", which has no
              // directory part.
              return Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH_DEFAULT;
            }
            set
            {
              RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_PATH, value);
            }
        }

        // Logfile for debugging Repository-Access is moved to ServerProperties Preferences
        public static int LogLevel
        {
            get
            {
                // A stored value is converted with Convert.ToInt32, so it must hold a whole
                // number.
                if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL) != null)
                {
                    return System.Convert.ToInt32 (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL));
                }
                // The default is kept as the string "1" in Constants, so it is converted here to
                // the integer 1.
                return System.Convert.ToInt32 (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL_DEFAULT);
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_RA_LOG_FILE_LEVEL, value);
            }
        }

        public static int HibernateLevel
        {
            get
            {
                // A stored value is converted with Convert.ToInt32, so it must hold a whole
                // number.
                if (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL) != null)
                {
                    return System.Convert.ToInt32 (RegistryHelper.GetValueData (Constants.REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL));
                }
                // The default string "0" converts to the integer 0.
                return System.Convert.ToInt32 (Constants.REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL_DEFAULT);
            }
            set
            {
                RegistryHelper.SetValue (Constants.REGISTRY_PREFERENCE_REPOSITORY_HIBERNATE_LEVEL, value);
            }
        }
        
        public static bool UseExclusiveLock
        {
            get
            {
                // This check is the reverse of the other booleans. A missing value returns true
                // through the || short-circuit, and only a stored value that converts to false
                // turns the lock off.
                return RegistryHelper.GetValueData (Constants.Registry_PREFERENCE_REPOSITORY_USE_EXCLUSIVE_LOCK) == null ||
                    System.Convert.ToBoolean (RegistryHelper.GetValueData (Constants.Registry_PREFERENCE_REPOSITORY_USE_EXCLUSIVE_LOCK));
            }
            set
            {
                RegistryHelper.SetValue (Constants.Registry_PREFERENCE_REPOSITORY_USE_EXCLUSIVE_LOCK, value);
            }
        }
    
    }
}
