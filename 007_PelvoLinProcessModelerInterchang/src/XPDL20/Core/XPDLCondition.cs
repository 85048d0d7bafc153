using System;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	/// <summary>
	/// Wraps an XML element of the type xpdl:XPDLCondition.
	/// </summary>
	public class XPDLCondition : XPDLElement
	{
	    public enum ConditionType { CONDITION, OTHERWISE, EXCEPTION, DEFAULTEXCEPTION };

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"></param>
		/// <param name="isLoading"></param>
        public XPDLCondition(XPDLDocument document, bool isLoading)
			: base("Condition", document, isLoading)
        {
        }

		/// <summary>
		/// Updates the Condition element.
		/// </summary>
		public void Update(ConditionType conditionType, string condition)
		{
			SetConditionType(conditionType);

			// A null or empty condition leaves the element empty, but the Type attribute has
			// already been set above.
			if ( condition == null  ||  condition.Length == 0 )
				IsEmpty = true;
			else
			{
				// True and false in any letter case are normalised to upper case "TRUE" and
				// "FALSE"; any other text is written exactly as given.
				if ( condition.ToLower().Equals(Boolean.TrueString.ToLower()) )
					condition = "TRUE";
				else if ( condition.ToLower().Equals(Boolean.FalseString.ToLower()) )
					condition = "FALSE";
				InnerText = condition;
			}
		}

		/// <summary>
		/// Sets the condition type value.
		/// </summary>
		/// <param name="conditionType"></param>
		private void SetConditionType(ConditionType conditionType)
		{
			// Any enum value outside the four cases falls back to CONDITION.
			string value = "CONDITION";
			switch ( conditionType )
	        {
	            case ConditionType.CONDITION:
	                value = "CONDITION";
	                break;
	            case ConditionType.OTHERWISE:
	                value = "OTHERWISE";
	                break;
	            case ConditionType.EXCEPTION:
	                value = "EXCEPTION";
	                break;
	            case ConditionType.DEFAULTEXCEPTION:
	                value = "DEFAULTEXCEPTION";
	                break;
	        }
			SetAttribute("Type", value);
		}

		/// <summary>
		/// Gets the Type attribute value and converts it into the corresponding value or type ConditionType.
		/// </summary>
		public ConditionType GetConditionType()
		{
			// A missing Type attribute or an unrecognised value both read back as CONDITION,
			// matching the default used when writing.
			if ( HasAttribute("Type") )
			{
				string value = GetAttribute("Type");
				// The comparison is case-sensitive, so "otherwise" in lower case reads as
				// CONDITION.
				if ( value.Equals("CONDITION") )
					return ConditionType.CONDITION;
				if ( value.Equals("OTHERWISE") )
					return ConditionType.OTHERWISE;
				if ( value.Equals("EXCEPTION") )
					return ConditionType.EXCEPTION;
				if ( value.Equals("DEFAULTEXCEPTION") )
					return ConditionType.DEFAULTEXCEPTION;
			}
			return ConditionType.CONDITION;
		}

		/// <summary>
		/// Indicates if the condition type is a condition.
		/// </summary>
		public bool IsConditionTypeCondition
		{
			get { return (GetConditionType().Equals(ConditionType.CONDITION)); }
		}

		/// <summary>
		/// Indicates if the condition type is an otherwise condition.
		/// </summary>
		public bool IsConditionTypeOtherwise
		{
			get { return (GetConditionType().Equals(ConditionType.OTHERWISE)); }
		}

		/// <summary>
		/// Indicates if the condition type is an exception condition.
		/// </summary>
		public bool IsException
		{
			get { return (GetConditionType().Equals(ConditionType.EXCEPTION)); }
		}

		/// <summary>
		/// Indicates if the condition type is a default exception condition.
		/// </summary>
		public bool IsDefaultException
		{
			get { return (GetConditionType().Equals(ConditionType.DEFAULTEXCEPTION)); }
		}
	}
}
