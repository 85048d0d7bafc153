/*
 * Answers repository-wide questions: database driver type, licence limits, user count, repository
 * version and repository id. The licence path runs GetRepositoryLicense, then GetLicense, then
 * GetMaxDocs, then CanInsertDocument, and each step turns a missing licence or an error into a
 * fallback value instead of an exception. Licence and repository info come from HQL over the
 * transport types, while user count and id creation run raw SQL against schema-qualified table
 * names.
 */
using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
	// The licence of Core; the namespace Database.License would hide it otherwise.
	using License = PelvoLin.ProcessModeler.Core.License.License;

	/// <summary>
	/// Responsible for accessing static access information
	/// </summary>
	public class AccessQuery
	{

		/// <summary>
		/// Provides database driver name currently in use
		/// by the application
		/// </summary>
		/// <returns></returns>
		public string GetRDBMSType()
		{
			return DBAccess.Instance.ConnectionConfiguration.Type;
		}
		#region License queries
		/// <summary>
		/// Returns -1 when no licence row exists or reading it failed.
		/// </summary>
		public static int GetMaxDocs()
        {
            License license = GetLicense();
            if (license != null)
            {
                return license.getMaxDocs();
            }
            return -1;
        }

		/// <summary>
		/// Only the first licence row is used; an empty result or any exception gives null, and
		/// exceptions are logged and shown to the user first.
		/// </summary>
		public static License GetLicense()
		{
			try
			{
				IList licenses = GetRepositoryLicense();

                if (licenses == null || licenses.Count == 0)
                {
                    return null;
                }

                PelvoLin.ProcessModeler.Database.Transport.TLicense licenseObject = (PelvoLin.ProcessModeler.Database.Transport.TLicense)licenses[0];

                return new License(licenseObject.Licensee, licenseObject.LicenseKey);
			}
			catch (Exception ex)
			{
				PMLogger.Instance.Log(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}

			return null;
		}


        /// <summary>
        /// Decides from GetMaxDocs: 0 allows insertion at once. Otherwise every document row is
        /// loaded and counted, e.g. a limit of 50 allows insertion with 49 documents and refuses it
        /// with 50. A limit of -1 (no licence) never exceeds a count, so it always refuses; an
        /// exception also refuses.
        /// </summary>
        public static bool CanInsertDocument() 
        { 
        	//first get the maximum number of documents allowed into the 
            //repository

            int maxDocs = GetMaxDocs();

            if (maxDocs == 0)
            {
                return true;
            }

            //if max doc was defined (meaning non unlimited license), then find the current 
            //number of documents in the repository

            try
			{
				IList documents = DBAccess.Instance.Get(typeof(PelvoLin.ProcessModeler.Database.Transport.TDocument));
				
				if (documents != null && documents.Count < maxDocs)
                {
                    return true; 
                } 
			}
			catch (Exception ex)
			{
				PMLogger.Instance.Log(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
			
			return false; 
        }

		#endregion

		#region User queries


		/// <summary>
		/// Returns the raw scalar from the driver, so its runtime type depends on the database.
		/// </summary>
		public object GetUsersCount()
		{
			string queryString = "SELECT COUNT(*) FROM " + TPmuser.TableName;
			object sqlScalar = DBAccess.Instance.ExecuteSimpleQuery(queryString);
			return sqlScalar;
		}
		#endregion
		#region RepositoryInfo queries

		public static IList GetRepositoryLicense()
		{
			string queryString = "from "+typeof(PelvoLin.ProcessModeler.Database.Transport.TLicense);
			return DBAccess.Instance.ExecuteSessionedHql(queryString);
		}

		/// <summary>
		/// Returns the first version value, or an empty string after logging an error when the
		/// table has no row.
		/// </summary>
		public object GetRepositoryVersion()
		{
			string queryString = "select ri.Version from "+typeof(TRepositoryInfo)+" ri";

			IList versionList = DBAccess.Instance.ExecuteSessionedHql(queryString);

			if (versionList != null && versionList.Count > 0) 
			{
				return versionList[0];
			}
			else 
			{
				PMLogger.Instance.ErrorLog("Repository version entry was not found. Please check the repository info table!");
				return string.Empty;
			}
		}

		/// <summary>
		/// Null when the table has no row; otherwise the id of the first row, which may itself be
		/// null.
		/// </summary>
		public object GetRepositoryID()
		{
			string hql = "from "+typeof(TRepositoryInfo)+" as ri";
			IList repositoryList = DBAccess.Instance.ExecuteSessionedHql(hql);
			TRepositoryInfo repositoryInfo = null;
			if (repositoryList != null && repositoryList.Count > 0)
			{
				repositoryInfo = (TRepositoryInfo) repositoryList[0];
			}
			if (repositoryInfo == null)
			{
				return null;
			}
			return repositoryInfo.Id;
		}

		/// <summary>
		/// A fresh guid is returned even when the update changes nothing because an id already
		/// exists, so the result can differ from the stored id; GetRepositoryID reads the stored
		/// one.
		/// </summary>
		public string CreateRepositoryID()
		{
			Guid guid = Guid.NewGuid();
			string guidString = guid.ToString();
			string updateString = "update " + TRepositoryInfo.TableName + " set id = '" + guidString + "' where id is null";
			DBAccess.Instance.ExecuteSimpleQuery(updateString);
			return guidString;
		}
		#endregion
	}
}
