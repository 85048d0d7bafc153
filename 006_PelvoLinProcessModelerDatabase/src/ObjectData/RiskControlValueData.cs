using System.Text;
using PelvoLin.ProcessModeler.Database.Util;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	/// <summary>
	/// Summary description for RVValue.
	/// </summary>
	public abstract class RiskControlValueData
	{
		protected const int MaxValueLength = 255;
		/// <summary>
		/// generated unique ID
		/// </summary>
		protected int riskControlValueId;
		/// <summary>
		/// Identity column of table
		/// </summary>
		protected string value;
		/// <summary>
		/// Value as string
		/// </summary>
		protected string value_string;



		/// <summary>
		/// Intersection class risk - pm_riskattribute
		/// </summary>
		public abstract RiskControlAttributeData RiskControlAttributeData {get;}

		public virtual int RiskControlValueId
		{
			get
			{
				return riskControlValueId;
			}
			set
			{
				riskControlValueId = value;
			}
		}

		/// <summary>
		/// Sets RV_value for DB
		/// </summary>
		protected string Value
		{
			set
			{
				// Truncates when either the character count or the UTF-16 byte count exceeds 255.
				// With two bytes per character, a 128-character string is already 256 bytes and
				// gets cut.
				this.value = value != null && ( value.Length > MaxValueLength || Encoding.Unicode.GetByteCount( value ) > MaxValueLength ) ? DatabaseHelper.GetCuttedString( value, MaxValueLength ) : value;
			}
			get
			{
				return value;
			}
		}

		/// <summary>
		/// Sets RV_value_string for DB
		/// </summary>
		protected string ValueString
		{
			set
			{
				value_string = value;
			}
			get
			{
				return value_string;
			}
		}

		/// <summary>
		/// Gets/sets RV_value_string or RV_value
		/// </summary>
		public virtual string Val
		{
			get
			{
				// ValueString is set only for over-long input, so Value alone holds shorter text.
				return ValueString != null ? ValueString : Value;
			}
			set
			{
				// Long input keeps a truncated copy in Value and the full text in ValueString.
				if ( value != null && ( value.Length > MaxValueLength || Encoding.Unicode.GetByteCount( value ) > MaxValueLength ) )
				{
					Value = DatabaseHelper.GetCuttedString( value, MaxValueLength );
					ValueString = value;
				}
				else
				{
					Value = value;
					// Clearing ValueString stops an earlier long value from shadowing the new
					// short one.
					ValueString = null;
				}
			}
		}

		public virtual object ConvertedVal
		{
			get
			{
				return RiskControlAttributeData.RiskControlAttributeFormat.ValueToObject( Val );
			}
			set
			{
				Val = RiskControlAttributeData.RiskControlAttributeFormat.ObjectToValue( value );
			}
		}

		public virtual string DisplayVal
		{
			get
			{
				return RiskControlAttributeData.RiskControlAttributeFormat.DisplayText( Val );
			}
		}
	}
}
