/*
 * Represents an XPDL DataType element that wraps a BasicType child, and compares data types by
 * their basic types.
 */
using System;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
  public class XPDLDataType : XPDLElement
  {
    public XPDLDataType(XPDLDocument document, bool isLoading) : base("DataType", document, isLoading) {}
    public XPDLDataType(XPDLBasicType basicType, XPDLDocument document) : base ("DataType", document, false) 
    {
      AppendChild(basicType);
    }

    public override bool Equals(object obj)
    {
      if (obj is XPDLDataType)
      {
	XPDLDataType otherDT = (XPDLDataType)obj;

	// Equality needs both sides to have a BasicType; if either lacks one, the result is false,
	// even when an instance is compared with itself.
	if (BasicType != null && otherDT.BasicType != null)
	  return BasicType.Equals(otherDT.BasicType);
      }

      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public XPDLBasicType BasicType
    {
      get { return (XPDLBasicType)GetChildElement("BasicType"); }
    }
  }
}
