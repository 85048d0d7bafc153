/*
 * Represents an XPDL BasicType element whose Type attribute holds one of seven upper-case type
 * names. Elements built from an enum value get that attribute at construction, and loaded elements
 * carry whatever the file held.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLBasicType: XPDLElement
	{
		public enum BasicType {STRING, FLOAT, INTEGER, REFERENCE, DATETIME, BOOLEAN, PERFORMER};

		public XPDLBasicType(XPDLDocument document, bool isLoading)
			: base("BasicType", document, isLoading)
		{
		}

		public XPDLBasicType(BasicType basicType, XPDLDocument document)
			: base("BasicType", document, false)
		{
			SetAttribute("Type", BasicTypeToString(basicType));
		}

		/// <summary>
		/// Two elements are equal only when both have a Type attribute and the values match as
		/// strings. If either side lacks the attribute, the result is false, even when both lack
		/// it.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is XPDLBasicType)
			{
				XPDLBasicType basicType = (XPDLBasicType)obj;
				if (HasAttribute("Type") && basicType.HasAttribute("Type"))
				{
					return GetAttribute("Type").Equals(basicType.GetAttribute("Type"));
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		private string BasicTypeToString(BasicType basicType)
		{
			switch (basicType)
			{
				case BasicType.STRING: return "STRING";
				case BasicType.FLOAT: return "FLOAT";
				case BasicType.INTEGER: return "INTEGER";
				case BasicType.REFERENCE: return "REFERENCE";
				case BasicType.DATETIME: return "DATETIME";
				case BasicType.BOOLEAN: return "BOOLEAN";
			}
			// PERFORMER is the fall-through result, returned both for BasicType.PERFORMER and for
			// any enum value not listed above.
			return "PERFORMER";
		}
	}
}
