/*
 * Runs read-only HQL queries for risks and risk attributes through DBAccess.Instance. Entity names
 * come from typeof(...), so the queries use the mapped class names, and filter values are passed
 * as named parameters. Substring searches wrap the search text in % on both sides.
 */
using System;
using System.Collections;

using NHibernate;
using PelvoLin.ProcessModeler.Database.Transport;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Configuration;


namespace PelvoLin.ProcessModeler.Database.Queries
{
	/// <summary>
	/// Summary description for RiskQuery.
	/// </summary>
	public class RiskQuery
	{
		/// <summary>
		/// Wildcard put on both sides of search text in like queries; for example, R1 becomes %R1%.
		/// </summary>
		private string LIKE_HOLDER = "%";
		public RiskQuery()
		{}

		public IList GetAllRiskData()
		{
			string query_string = "from "+typeof(TRisk);
			IList ret_list = DBAccess.Instance.ExecuteHibernateQuery(query_string);
			// A null result from the query layer becomes an empty list, so callers can iterate
			// without a null check.
			if (ret_list == null)
			{
				return new ArrayList();
			}
			return ret_list;
		}

		public IList GetAllRiskAttributeData()
		{
			string query_string = "from "+typeof(TRiskAttribute);
			IList ret_list = DBAccess.Instance.ExecuteHibernateQuery(query_string);
			if (ret_list == null)
			{
				return new ArrayList();
			}
			return ret_list;
		}

		public RiskControlData GetRiskDataByIdQuery(string id)
		{
			string query_string = "from "+typeof(TRisk)+" r where r.Id = :id";
			IDictionary parameters = new Hashtable();
			parameters.Add("id", id);
			IList ret_list = DBAccess.Instance.ExecuteParametarizedQuery(query_string, parameters);
			// Null comes back both when no risk matches and when more than one does; a result is
			// returned only for exactly one hit.
			if (ret_list == null || ret_list.Count != 1)	// risk schould be unique
			{
                return null;
			}
			return (RiskControlData)ret_list[0];
		}

		public IList GetRiskAttributeDataQuery(RiskControlData riskData)
		{
			string query_string = "from "+typeof(TRiskAttribute)+" ra  where ra.RiskRiskAttributeList.LnRisk = :risk";
			IDictionary parameters = new Hashtable();
			parameters.Add("risk", (RiskControlData)riskData);
			IList ret_list = DBAccess.Instance.ExecuteParametarizedQuery(query_string, parameters);
			// Unlike the getters above, a null result is passed through unchanged.
			return ret_list;
		}
		
		public IList SearchForRiskByRiskIdQuery(String riskIdExpression)
		{
			string query_string = "from "+typeof(TRisk)+" risk where risk.Id like :exp";
			IDictionary parameters = new Hashtable();
			// The search text is not escaped, so any % or _ it contains acts as a wildcard too.
			parameters.Add("exp", LIKE_HOLDER + riskIdExpression + LIKE_HOLDER);
			return DBAccess.Instance.ExecuteParametarizedQuery(query_string,parameters);
		}

		public IList SearchForRisksQuery(RiskControlAttributeData data, string expression)
		{
			IDictionary parameters = new Hashtable();
			parameters.Add("exp", LIKE_HOLDER + expression + LIKE_HOLDER);
			ArrayList ris = new ArrayList();
			// The join yields each row as a risk and a value entry; only row[0], the risk, is
			// kept, so a risk matching several values appears once per match.
			string query_string = "from "+typeof(TRisk)+" risk inner join risk.LazyValueList list where list.Value like :exp";
			if(data != null)
			{
				// With an attribute, matches are limited to that attribute's values; with null,
				// all attributes are searched.
				query_string += " and list.LnRiskAttribute = :attr";
				parameters.Add("attr", data);
			}
			IList res = DBAccess.Instance.ExecuteParametarizedQuery(query_string, parameters);
			if (res == null)
			{
				// Here null propagates rather than becoming an empty list.
				return null;
			}
			foreach (IList row in res)
			{
				ris.Add(row[0]);
			}
			return ris;
		}

	}
}
