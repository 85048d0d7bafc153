/*
 * Builds HQL queries over risks, controls and their attributes and runs them through the DBAccess
 * singleton. Each method picks the mapped class from a RiskControlData.Type or from the runtime
 * type of a passed object. Control selects TControl or TControlAttribute, and any other value
 * selects TRisk or TRiskAttribute. The class enters the query text by concatenating its Type,
 * while ids and search text enter only as named parameters. Inserts, updates and deletes are
 * single calls straight to DBAccess.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using System.Runtime;
namespace PelvoLin.ProcessModeler.Database.Queries {

	public class RiskControlQuery {

    /// <summary>
    /// Wraps search text on both sides, so "R1" becomes "%R1%" and the LIKE matches it anywhere in
    /// the value.
    /// </summary>
    private string LIKE_HOLDER = "%";

    #region Risk Control Related Methods

    public IList GetAllRiskControlData(RiskControlData.Type type) {
      // A Type concatenated into a string gives its full name, so the query reads "from
      // PelvoLin.ProcessModeler.Database.Transport.TControl" or the TRisk equivalent.
      string query = "from " + ((type == RiskControlData.Type.Control) ? typeof(TControl) : typeof(TRisk));
      IList riskControlDatas =  DBAccess.Instance.ExecuteHibernateQuery (query);
      // A null result turns into an empty list, so callers can iterate without a null check.
      if (riskControlDatas == null) {
        return new ArrayList();
      }
      return riskControlDatas;
    }

    public IList GetAllRiskControlAttributeData(RiskControlData.Type type) {
      // Makes the same class choice as above, but over the attribute classes.
      string query = "from " + ((type == RiskControlData.Type.Control) ? typeof(TControlAttribute) : typeof(TRiskAttribute));
      IList riskControlAttributeDatas = DBAccess.Instance.ExecuteHibernateQuery(query);
      if (riskControlAttributeDatas == null) {
        return new ArrayList();
      }
      return riskControlAttributeDatas;
    }

    /// <summary>
    /// Retrieves a risk or control with a specified id.
    /// </summary>
    public RiskControlData GetRiskControlDataByIdQuery(string id, RiskControlData.Type type) {
      // Binds the id as the named parameter ":id" instead of placing it in the query text.
      string query = "from " + ((type == RiskControlData.Type.Control) ? typeof(TControl) : typeof(TRisk)) + " r where r.Id = :id";
      IDictionary param = new Hashtable();
      param.Add("id", id);
      IList riskControlDatas = DBAccess.Instance.ExecuteParametarizedQuery(query, param);
      // No match and more than one match both return null, so a result comes back only for a
      // single hit.
      if (riskControlDatas == null || riskControlDatas.Count != 1) {
        return null;
      } else {
        return (RiskControlData) riskControlDatas[0];
      }
    }

    public IList GetRiskControlAttributeDataQuery(RiskControlData riskControlData) {
      // Any object that is not a TControl selects the risk attribute class; the query result is
      // returned unchanged, null included.
      string query = "from " + ((riskControlData is TControl) ? typeof(TControlAttribute) : typeof(TRiskAttribute)) + " ra  where ra.LazyValueList.LnRisk = :val";
      IDictionary param = new Hashtable();
      param.Add("val", riskControlData);
      IList result = DBAccess.Instance.ExecuteParametarizedQuery(query, param);
      return result;
    }

    public IList SearchForRiskControlByIdQuery(string idExpression, RiskControlData.Type type) {
      // Fetches one row past the configured limit, so a result with more than MaximumSearchResults
      // entries shows that further matches exist; with a limit of 100, at most 101 rows come back.
      int maxNumRows = Configuration.Configuration.MaximumSearchResults + 1;
      string query = "from " + ((type == RiskControlData.Type.Control) ? typeof(TControl) : typeof(TRisk)) + " rc where rc.Id like :exp";
      IDictionary param = new Hashtable();
      param.Add("exp", LIKE_HOLDER + idExpression + LIKE_HOLDER);
      return DBAccess.Instance.ExecuteParametarizedQuery(query, param, maxNumRows);
    }

    /// <summary>
    /// Finds risks or controls whose attribute values contain expression. A null data searches all
    /// attributes, while a non-null one limits the match to that attribute.
    /// </summary>
    public IList SearchForRisksControlsQuery(RiskControlAttributeData data, string expression,
        RiskControlData.Type type) {
      int maxNumRows = Configuration.Configuration.MaximumSearchResults + 1;
      IDictionary param = new Hashtable();
      param.Add("exp", LIKE_HOLDER + expression + LIKE_HOLDER);
      ArrayList result = new ArrayList();

      string query = "from " + ((type == RiskControlData.Type.Control) ? typeof(TControl) : typeof(TRisk)) + " rc inner join rc.LazyValueList list where list.Value like :exp";

      if (data != null) {
        // The attribute link property has a different name on control and risk value lists, so the
        // filter picks the name by type.
        query += " and " + ((type == RiskControlData.Type.Control) ? "list.LnControlAttribute" : "list.LnRiskAttribute") + " = :attr";
        param.Add("attr", data);
      }
      IList queryResult = DBAccess.Instance.ExecuteParametarizedQuery(query, param, maxNumRows);
      // Unlike the GetAll methods, this method returns a null result as null.
      if (queryResult == null) {
        return null;
      }
      // Each joined row is a list whose first item is the risk or control, and only that item is
      // kept. An object matching on several values is therefore added more than once.
      foreach (IList stat in queryResult) {
        result.Add(stat[0]);
      }
      return result;
    }

    public void InsertRiskControlQuery(RiskControlData data) {
      DBAccess.Instance.Insert(data);
    }

    public void UpdateRiskControlQuery(RiskControlData data) {
      // SaveOrUpdate inserts an object that NHibernate treats as new and updates one it treats as
      // persistent.
      DBAccess.Instance.SaveOrUpdate(data);
    }

    /// <summary>
    /// Takes any object, so risks, controls and attribute records all go through this one delete.
    /// </summary>
    public void DeleteRiskControlObjectQuery(object data) {
      DBAccess.Instance.Delete(data);
    }

    public void InsertRiskControlAttributeDataQuery(RiskControlAttributeData rcad) {
      DBAccess.Instance.Insert(rcad);
    }

    #endregion
  }
}
