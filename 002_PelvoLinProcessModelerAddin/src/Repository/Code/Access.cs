/*
 * Checks whether the connected repository may be used. A stored or supplied license is tested
 * against a fixed order of rules, and the schema version is compared with the one this add-in
 * expects. The current user's password is confirmed, and the repository id is read or created.
 * Each Check method returns an empty string when it passes and a localized message otherwise;
 * CheckRepositoryUser returns null when its login prompt is cancelled. The license checks also
 * leave a resource key in a static field, which GetRepositoryLicenseStatus reports to any instance
 * until the next check overwrites it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Repository.License;
using PelvoLin.ProcessModeler.Addin.Repository.Preference;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using DBHash = PelvoLin.ProcessModeler.Database.License.DBHash;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code
{
	/// <summary>
	/// Summary description for Access.
	/// </summary>
	public class Access
	{
        /// <summary>
        /// Static, so all instances share it: it holds the resource key of the last failed license
        /// check, or an empty string after a check that passed, and stays null until the first
        /// check runs.
        /// </summary>
        private static string repositoryLicenseStatus;
        /// <summary>
        /// Static; holds the message of the last parameterless CheckRepositoryLicense call, which
        /// is the only method that sets it.
        /// </summary>
        private static string repositoryLicenseMessage;

        /// <summary>
        /// Instance query used for the database type, the user count, the schema version and the
        /// repository id; the stored license list comes from a static AccessQuery call instead.
        /// </summary>
        private AccessQuery query;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Access()
        {
            query = new AccessQuery();
        }

        /// <summary>
        /// Check Repository License
        /// </summary>
        /// <param name="licensee"></param>
        /// <param name="licenseKey"></param>
        /// <param name="activationKey"></param>
        /// <param name="checkActivation">true = check the activation key</param>
        /// <returns></returns>
        public string CheckRepositoryLicense(String licensee, String licenseKey, String activationKey, Boolean checkActivation)
        {
            // Cleared first, so a passing check leaves an empty status rather than the key from an
            // earlier failure.
            repositoryLicenseStatus = string.Empty;
            string error = string.Empty;
            PelvoLin.ProcessModeler.Core.License.License license = new PelvoLin.ProcessModeler.Core.License.License(licensee, licenseKey);
            
            // The checks run in this order and stop at the first failure: validity for repository
            // use, expiry, database type, edition, activation, then seat count.
            if (!license.IsValidForRepository())
            {
                repositoryLicenseStatus = "repository.error.license.invalid";
                error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid");
                return error;
            }
            //
            // check expire date
            DateTime dbTime = DBAccess.Instance.GetDBTime();
            // Expiry is measured against the database server's clock from GetDBTime, so a client's
            // local clock setting does not change the outcome.
            if (license.ExpiresAt() < dbTime)
            {
                repositoryLicenseStatus = "repository.error.license.expired";
                error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.expired").Replace("{0}", license.ExpiresAt().ToShortDateString());
                return error;
            }

            //
            // check rdbms type
            if (!license.GetNatures().Contains(Nature.Site))
            {
                // Licenses with the Site nature skip this check and accept any database type;
                // otherwise the upper-cased type reported by the database must equal the name of
                // the type in the license.
                string rdbms = query.GetRDBMSType().ToUpper();
                if (!rdbms.Equals(license.getRdbmsType().GetName()))
                {
                    repositoryLicenseStatus = "repository.error.license.invalid.rdbms.type";
                    error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid.rdbms.type");
                    // The message shows the database type as reported, before upper-casing, next
                    // to the licensed type's ToString form.
                    error = error.Replace("{0}", query.GetRDBMSType());
                    error = error.Replace("{1}", license.getRdbmsType().ToString());
                    return error;
                }
            }
			//
			// check edition
			if (ConnectionConfigurations.IsClient
				&& license.getRepositoryEdition() == RepositoryEdition.SOX
				&& !LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
			{
				// Reached only on a client configuration with a SOX-edition license when the local
				// LicenseManager says the RiskControl feature is not executable; this message is
				// filled with string.Format instead of Replace.
				repositoryLicenseStatus = "repository.error.license.invalid.edition";
				error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid.edition");
				error = string.Format(error, license.getRepositoryEdition().GetName());
				return error;
			}
			
			//
            // check activation -- not for evaluation version
            if (checkActivation && !license.GetNatures().Contains(Nature.Evaluation))
            {
                // Activation is checked only when the caller asks for it and the license lacks the
                // Evaluation nature; a null or empty key counts as not activated.
                if (activationKey == null || activationKey.Equals(string.Empty))
                {
                    repositoryLicenseStatus = "repository.error.license.notactivated";
                    error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.notactivated");
                    return error;
                }
                else
                {
                    // The key is validated by DBHash against both the license key and the database
                    // type reported by the query.
                    DBHash dbHash = new DBHash();
                    if (!dbHash.IsActivationKeyValid(activationKey, license.GetKey(), query.GetRDBMSType()))
                    {
                        repositoryLicenseStatus = "repository.error.license.invalid.dbhash";
                        error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid.dbhash");
                        return error;
                    }
                }
            }

            //
            // check max seat
            if (license.getMaxSeats() != 0)
            {
                // A maximum of zero skips the seat check. The count arrives as an object and is
                // parsed through its string form. For example, 12 users against 10 seats fails and
                // the message shows 12 and 10 for {0} and {1}, while 10 users against 10 seats
                // passes, because only a count above the maximum fails.
                Object cnt = query.GetUsersCount();
                int usersCount = System.Int32.Parse(cnt.ToString());
                if (usersCount > license.getMaxSeats())
                {
                    repositoryLicenseStatus = "repository.error.license.max.seats";
                    error = CoreResourceHelper.Instance.GetStringValue("repository.error.license.max.seats");
                    error = error.Replace("{0}",usersCount.ToString());
                    error = error.Replace("{1}",license.getMaxSeats().ToString());
                    return error;
                }
            }
            // Empty here means every check that applied has passed.
            return error;
        }

        /// <summary>
        /// Check the license stored in the repository.
        /// </summary>
        /// <returns></returns>
        public string CheckRepositoryLicense()
        {
            // Exactly one license row must be stored; a null list, an empty list or several rows
            // all fail with the count message before any license rule is tested.
            IList repositoryLicenses = AccessQuery.GetRepositoryLicense();
            if (repositoryLicenses == null || repositoryLicenses.Count != 1)
            {
                repositoryLicenseStatus = "repository.error.license.invalid.count";
                repositoryLicenseMessage = CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid.count");
                return repositoryLicenseMessage;
            }
            TLicense repositoryLicense = (TLicense)repositoryLicenses[0];
            // The stored license is always checked with activation enabled, and the result is also
            // kept in the static message field.
            repositoryLicenseMessage =  CheckRepositoryLicense(repositoryLicense.Licensee, repositoryLicense.LicenseKey, repositoryLicense.ActivationKey, true);
            return repositoryLicenseMessage;
        }

        /// <summary>
        /// Returns the current LicenseStatus.
        /// </summary>
        /// <returns></returns>
        public string GetRepositoryLicenseStatus()
        {
            // Returns the resource key of the last failure, an empty string after a passing check,
            // or null if no check has run yet.
            return repositoryLicenseStatus;
        }

        /// <summary>
        /// Check Repository Version.
        /// </summary>
        /// <returns></returns>
        public string CheckRepositoryVersion()
        {
            //=======
            //PMR Version Checking...
            //=======
            object currentSchemaVersion = query.GetRepositoryVersion();
            // Only a string version is parsed; any other value, including null, returns an empty
            // string, the same result as a matching version.
            if (currentSchemaVersion is string)
            {
                string schemaString = currentSchemaVersion.ToString().Trim();
                string message = null;
                try
                {
                    // The version is split at its first and last dot into major, minor and build,
                    // so "2.3.5" gives 2, 3 and 5. With one dot or none, a Substring length turns
                    // negative; with a non-numeric part, Convert fails. Either exception leads to
                    // the unknown-version message.
                    int i1 = Convert.ToInt32(schemaString.Substring(0, schemaString.IndexOf(".")));
                    int i2 = Convert.ToInt32(schemaString.Substring(schemaString.IndexOf(".") + 1, schemaString.LastIndexOf(".") - (schemaString.IndexOf(".") + 1)));
                    int i3 = Convert.ToInt32(schemaString.Substring(schemaString.LastIndexOf(".") + 1));
                    // Each part is weighted so versions compare as single numbers. "2.3.5" becomes
                    // 2,000,003,000,005 and the expected 2.2.1103 becomes 2,000,002,001,103, so
                    // that schema counts as newer.
                    double schemaInt = (i1 * 1000000000000.0) + (i2 * 1000000.0) + i3;
                    double addInSchemaInt = (2 * 1000000000000.0) + (2 * 1000000.0) + 1103;
                    // Equal values leave message null, so a matching schema returns an empty
                    // string.
                    if (schemaInt > addInSchemaInt)
                    {
                        message = CoreResourceHelper.Instance.GetStringValue("pmr.version.newer");
                    }
                    if (schemaInt < addInSchemaInt)
                    {
                        message = CoreResourceHelper.Instance.GetStringValue("pmr.version.older");
                    }
                }
                catch (Exception e)
                {
                    PMLogger.Instance.ErrorLog(GetType(), e.Message);
                    PMLogger.Instance.DebugLog(e);
                    message = CoreResourceHelper.Instance.GetStringValue("pmr.version.unknown");
                }
                if (message != null)
                {
                    // {0} is filled with the version the add-in expects, not the version found in
                    // the database.
                    return message.Replace("{0}", "2.2.1103");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Check repository user.
        /// </summary>
        /// <param name="currentUser"></param>
        /// <param name="pmUserPassword"></param>
        /// <param name="currentConnectionId"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public string CheckRepositoryUser(UserData currentUser, String pmUserPassword, String currentConnectionId, ConnectionConfig config)
        {
            if (currentUser == null)
            {
                // A missing user yields the unknown-user message, which names
                // License.License.Username.
                return CoreResourceHelper.Instance.GetStringValue("pmr.user.unknown").Replace("{0}", License.License.Username);
            }
            // A user without a password passes at once with an empty string.
            if (currentUser.HasPassword())
            {
                // The login dialog opens when the connection id differs from the configured one
                // and the configuration asks for a password, or when the supplied hash does not
                // match. Otherwise the supplied hash has already matched, and the else branch
                // returns success.
                if ((currentConnectionId != config.Id && config.PromptForPmUserPassword) || !currentUser.IsValidPasswordHash(pmUserPassword))
                {
                    RepositoryLoginForm rlf = new RepositoryLoginForm();
                    rlf.RepositoryLoginControl.Init(string.Empty, config.PromptForPmUserPassword, true);
                    // The dialog is modal. OK with a matching hash returns an empty string; Cancel
                    // returns null, so callers can tell an abort apart from a failure; any other
                    // outcome falls through to the invalid-password message.
                    DialogResult dr = rlf.ShowDialog();
                    if (dr == System.Windows.Forms.DialogResult.OK && currentUser.IsValidPasswordHash(rlf.RepositoryLoginControl.PasswordHash))
                    {
                        return string.Empty;
                    }
                    if (dr == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return null;
                    }
                }
                else if (currentUser.IsValidPasswordHash(pmUserPassword))
                {
                    return string.Empty;
                }
                // Reached after the dialog closes with OK but a wrong password, or with a result
                // other than OK or Cancel.
                return CoreResourceHelper.Instance.GetStringValue("pmr.invalid.user.password").Replace("{0}", License.License.Username);
            }
            return string.Empty;
        }

        /// <summary>
        /// Load Repository ID from database.
        /// </summary>
        /// <param name="createIfNull">Create object if not available.</param>
        /// <returns>RepositoryID</returns>
        public String GetRepositoryId(bool createIfNull)
        {
            // A string value is returned trimmed. For any other value, the query creates and
            // returns a new id when createIfNull is set, and null is returned otherwise.
            Object repId = query.GetRepositoryID();
            if (repId is String)
            {
                return repId.ToString().Trim();
            }
            else if (createIfNull)
            {
                return query.CreateRepositoryID();
            }
            return null;
        }

        /// <summary>
        /// Return whether the current server is available to the client.
        /// </summary>
        public DBAccess.ServerAvailabilityStatus GetServerAvailability()
        {
            // Reads a static status kept by DBAccess; no query is made here.
            return DBAccess.ServerAvailability;
        }
	}
}
