/*
 * Represents a risk record whose values are kept in an in-memory list. Both constructors set the
 * type to Risk. AddValue appends to the same list that LazyValueList exposes, so the base class's
 * Values and GetValueDataByAttributeName see added values. TableName prefixes the active
 * connection's schema onto the risk table name.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Database.ObjectData;
namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TRisk.
	/// </summary>
	[Serializable]
	public class TRisk : RiskControlData, INonUpdatable
	{
		private System.Collections.IList riskRiskAttributeList;

		#region ctors
		public TRisk()
		{
			riskRiskAttributeList = new System.Collections.ArrayList();
			type = RiskControlData.Type.Risk;
		}

		/// <summary>
		/// Id goes through the base setter, so a value over 255 characters is truncated.
		/// </summary>
		public TRisk( string id ) : this()
		{
			Id = id;
			type = RiskControlData.Type.Risk;
		}
		#endregion ctors

		#region lazy load relations

		protected override System.Collections.IList LazyValueList
		{
			get { return riskRiskAttributeList; }
			set { riskRiskAttributeList = value; }
		}
		#endregion lazy load relations

		/// <summary>
		/// Appends without checking for duplicates; throws if LazyValueList was set to null.
		/// </summary>
		public override void AddValue(RiskControlValueData value)
		{
			riskRiskAttributeList.Add(value);
		}

		private static readonly string tableName = "risk";
		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
