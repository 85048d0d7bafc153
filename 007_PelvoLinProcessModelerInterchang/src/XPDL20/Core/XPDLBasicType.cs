/*
 * Represents an XPDL BasicType element whose Type attribute names a primitive data type, written
 * as the enum member's upper-case name.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLBasicType : XPDLElement
	{
		public enum BasicType { STRING, FLOAT, INTEGER, REFERENCE, DATETIME, BOOLEAN, PERFORMER };

		public XPDLBasicType(XPDLDocument document, bool isLoading) : base("BasicType", document, isLoading) 
		{ }

		public XPDLBasicType(BasicType basicType, XPDLDocument document) : base("BasicType", document, false) 
		{ 
			SetAttribute("Type", BasicTypeToString(basicType));
		}

		/// <summary>
		/// Two instances are equal only when both carry a Type attribute with identical text; any
		/// other object, or a missing attribute on either side, gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is XPDLBasicType)
			{
				XPDLBasicType element = (XPDLBasicType) obj;
				if (HasAttribute("Type") && element.HasAttribute("Type"))
				{
					return GetAttribute("Type").Equals(element.GetAttribute("Type"));
				} 
			}
			return false;
		}

		public override int GetHashCode()
		{ 
			return base.GetHashCode();
		}

		/// <summary>
		/// Maps each enum member to its name; the default branch covers PERFORMER and any value
		/// outside the declared members.
		/// </summary>
		private string BasicTypeToString(BasicType basicType) 
		{
			switch (basicType)
			{
				case BasicType.STRING:
					return "STRING";
				case BasicType.FLOAT: 
					return "FLOAT"; 
				case BasicType.INTEGER: 
					return "INTEGER"; 
				case BasicType.REFERENCE: 
					return "REFERENCE"; 
				case BasicType.DATETIME: 
					return "DATETIME"; 
				case BasicType.BOOLEAN: 
					return "BOOLEAN"; 
				default: // PERFORMER
					return "PERFORMER";
			}
		}
	}
}
