using System;
using System.Collections;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Database;

namespace PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl
{
    /// <summary>
    /// Repository access for risk or control entries; every query is filtered by the current type.
    /// </summary>
    public class RiskControl
    {
        private RiskControlQuery query;
        private PelvoLin.ProcessModeler.Database.ObjectData.RiskControlData.Type type;

        public RiskControl(PelvoLin.ProcessModeler.Database.ObjectData.RiskControlData.Type type)
        {
            query = new RiskControlQuery();
            this.type = type;
        }

        /// <summary>
        /// Gets the type of the Risk/Control.
        /// </summary>
        /// <value>The type of the Risk/Control.</value>
        public PelvoLin.ProcessModeler.Database.ObjectData.RiskControlData.Type Type
        {
            get { return type; }
        }

        /// <summary>
        /// Sets the type of the Risk/Control.
        /// </summary>
        /// <param name="type">Type of the Risk/Control.</param>
        public void SetType(PelvoLin.ProcessModeler.Database.ObjectData.RiskControlData.Type type)
        {
            this.type = type;
        }

        /// <summary>
        /// Get all RiskControls of a specific type.
        /// </summary>
        public IList GetRiskControlData()
        {
            return query.GetAllRiskControlData(type);
        }

        /// <summary>
        /// Get all RiskControlAttributes of a specific type.
        /// </summary>
        /// <returns>GetRiskControlAttributeData</returns>
        public IList GetRiskControlAttributeData()
        {
            return query.GetAllRiskControlAttributeData(type);
        }

        /// <summary>
        /// Get the RiskControl with the given id.
        /// </summary>
        public RiskControlData GetRiskControlDataById(string id)
        {
            // Null when no entry of this type has the id.
            object riskControlData = query.GetRiskControlDataByIdQuery(id, type);
            if (riskControlData == null)
            {
                return null;
            }
            return (RiskControlData)riskControlData;
        }

        /// <summary>
        /// Get all RiskControlAttributeData for the given RiskControlData.
        /// </summary>
        public ICollection GetRiskControlAttributeData(RiskControlData riskControlData)
        {
            IList riskControlDatas = query.GetRiskControlAttributeDataQuery(riskControlData);
            return riskControlDatas;
        }
        
        /// <summary>
        /// Searches for RiskControls with the given string expression(expression).
        /// </summary>
        /// <param name="attributeData">The RiskControlAttributeData for the search</param>
        /// <param name="expression">The expression for the search.</param>
        /// <returns>RiskControls</returns>
        public ICollection Search(RiskControlAttributeData attributeData, string expression)
        {
            IList riskControlDatas = query.SearchForRisksControlsQuery(attributeData, expression, type);
            return riskControlDatas;
        }

        /// <summary>
        /// Searches for RiskControls with the given string expression(Id).
        /// </summary>
        /// <returns>RiskControls</returns>
        public ICollection Search(string idExpression)
        {
            IList riskControlDatas = query.SearchForRiskControlByIdQuery(idExpression, type);
            return riskControlDatas;
        }

        /// <summary>
        /// Inserts the given RiskControl into the database.
        /// </summary>
        public void InsertRiskControl(RiskControlData riskControlData)
        {
            query.InsertRiskControlQuery(riskControlData);
        }

        /// <summary>
        /// Updates the given RiskControl.
        /// </summary>
        public void UpdateRiskControl(RiskControlData riskControlData)
        {
            query.UpdateRiskControlQuery(riskControlData);
        }

        /// <summary>
        /// Deletes the given object.
        /// </summary>
        /// <param name="data">The data.</param>
        public void DeleteRiskControlObject(object data)
        {
            query.DeleteRiskControlObjectQuery(data);
        }

        /// <summary>
        /// Cleans the risc control entries.
        /// </summary>
        public void CleanRiscControlEntries()
        {
            // Clears all entries and all attribute definitions of the current type. Any type other
            // than CONTROL is treated as risk.
            string tableName1 = String.Empty;
            string tableName2 = String.Empty;
            Type type1 = null;
            Type type2 = null;
            if (type == PelvoLin.ProcessModeler.Database.ObjectData.RiskControlData.Type.Control)
            {
                tableName1 = Database.Transport.TControl.TableName;
                tableName2 = Database.Transport.TControlAttribute.TableName;
                type1 = typeof(Database.Transport.TControl);
                type2 = typeof(Database.Transport.TControlAttribute);
            }
            else
            {
                tableName1 = Database.Transport.TRisk.TableName;
                tableName2 = Database.Transport.TRiskAttribute.TableName;
                type1 = typeof(Database.Transport.TRisk);
                type2 = typeof(Database.Transport.TRiskAttribute);
            }

            // Table names come from transport constants, not from input.
            string sql1 = "delete from " + tableName1;
            string sql2 = "delete from " + tableName2;

            // Entries are deleted before their attribute table; reversing the order could break
            // references from entries to attributes.
            DBAccess.Instance.ExecutePlainSql(sql1,type1);
            DBAccess.Instance.ExecutePlainSql(sql2,type2);
            // Flushes so the deletions reach the database before the session is used again.
            DBAccess.Instance.FlushSession();
          
        }

        /// <summary>
        /// Inserts the riscControlAttributeData into the database.
        /// </summary>
        /// <param name="rcad">The rcad.</param>
        public void InsertRiscControlAttributeData(RiskControlAttributeData rcad)
        {
            query.InsertRiskControlAttributeDataQuery(rcad);
        }

    }
}
