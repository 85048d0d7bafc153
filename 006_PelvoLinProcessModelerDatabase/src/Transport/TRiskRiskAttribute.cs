/*
 * Links one TRisk to one TRiskAttribute and carries a value and a value string.
 * RiskControlAttributeData returns the attribute link. This is how
 * RiskControlData.GetValueDataByAttributeName matches a value by the attribute's Name. TableName
 * prefixes the active connection's schema onto risk_riskattr.
 */
using System;

using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Summary description for TRiskRiskAttribute.
	/// </summary>
	[Serializable]
	public class TRiskRiskAttribute : RiskControlValueData, INonUpdatable
	{
		private TRisk ln_risk;
		private TRiskAttribute ln_riskattr;

		#region ctors

		/// <summary>
		/// Starts both links as new empty objects so they are not null; the four-argument
		/// constructor runs this first and then replaces them.
		/// </summary>
		public TRiskRiskAttribute()
		{
			ln_risk = new TRisk();
			ln_riskattr = new TRiskAttribute();
		}

		public TRiskRiskAttribute(
			TRisk ln_risk,
			TRiskAttribute ln_riskattr,
			string value,
			string value_string)
			:this()
		{
			this.ln_risk = ln_risk;
			this.ln_riskattr = ln_riskattr;
			Value = value;
			ValueString = value_string;
		}
		#endregion ctors

		#region properties

		public virtual TRisk LnRisk
		{
			get { return ln_risk; }
			set { ln_risk = value; }
		}

		public virtual TRiskAttribute LnRiskAttribute
		{
			get { return ln_riskattr; }
			set { ln_riskattr = value; }
		}
		#endregion properties

		public override PelvoLin.ProcessModeler.Database.ObjectData.RiskControlAttributeData RiskControlAttributeData
		{
			get
			{
				// Returns the risk attribute link, whose Name the base-class search compares; it
				// is null if LnRiskAttribute was set to null.
				return LnRiskAttribute;
			}
		}

		private static readonly string tableName = "risk_riskattr";
		public static string TableName
		{
			get
			{
				return new ConnectionConfigurations().GetActiveConnectionConfig().SchemaName + "." + tableName;
			}
		}
	}
}
