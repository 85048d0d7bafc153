using System;
using System.Collections;

using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;

namespace PelvoLin.ProcessModeler.Database.Queries
{
  /// <summary>
  /// Select Query for the Controls.
  /// </summary>
  public class ControlQuery
  {
      public ControlQuery()
      {
      }
      /// <summary>
      /// Retrieves all risk controls from the database.
      /// </summary>
      /// <returns>List of all risk controls</returns>
      public IList GetAllRiskControlData()
      {
          String query = "from " + typeof(TControl);
          IList res = DBAccess.Instance.ExecuteHibernateQuery(query);
          // A null result is returned as an empty list, so callers can always iterate.
          if (res == null)
              return new ArrayList();
          return res;
      }

      /// <summary>
      /// Retrieves all risk control attributes from the database.
      /// </summary>
      /// <returns>List of all risk control attributes</returns>
      public IList GetAllRiskControlAttributeData()
      {
          String query = "from " + typeof(TControlAttribute);
          IList res = DBAccess.Instance.ExecuteHibernateQuery(query);
          if (res == null)
              return new ArrayList();
          return res; 
      }

      /// <summary>
      /// Retrieves the risk control with the given id from the database.
      /// </summary>
      /// <returns>The risk control</returns>
      public Object GetRiskControlDataByIdQuery(String id)
      {
          String query = "from " + typeof(TControl) + " r where r.Id = :id";
          IDictionary idParams = new Hashtable();
          // A null id is bound as an empty string, so the parameter always has a value.
          idParams.Add("id", id ?? string.Empty);
          IList res = DBAccess.Instance.ExecuteParametarizedQuery(query, idParams);
          // For a non-empty result only the first row is returned; any further matches are ignored.
          if (res == null || res.Count == 0)
              return new ArrayList();
          return res[0];
      }

      /// <summary>
      /// Retrieves all Attributes for one Control from the database.
      /// </summary>
      /// <returns>List of all Attributes forthe control</returns>
      public IList GetRiskControlAttributeDataQuery(RiskControlData riskData)
      {
          // Filters through the ControlControlAttributeList association path on the attribute
          // entity.
          String query = "from " + typeof(TControlAttribute) + " ra " +
                      " where ra.ControlControlAttributeList.LnControl = :risk" ;
          IDictionary avParams = new Hashtable();

          // The whole RiskControlData entity is bound as the parameter value, not its id.
          avParams.Add("risk", riskData);

          IList res = DBAccess.Instance.ExecuteParametarizedQuery(query, avParams);
          return res;
      }
  } 
}
