/*
 * Wraps an XPDL DataType element whose content is a BasicType child. Two instances are equal only
 * when both have a BasicType and those BasicTypes are equal.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
  public class XPDLDataType : XPDLElement
  {
    public XPDLDataType(XPDLDocument document, bool isLoading)
      : base("DataType", document, isLoading) { }

    public XPDLDataType(XPDLBasicType basicType, XPDLDocument document) : base("DataType", document, false)
    {
      AppendChild(basicType);
    }

    public override bool Equals(object obj)
    {
      if (obj is XPDLDataType)
      {
        XPDLDataType arg = (XPDLDataType)obj;
        // Gives false whenever either side has no BasicType child, even when both sides are the
        // same instance.
        if (BasicType != null && arg.BasicType != null)
        {
          return this.BasicType.Equals(arg.BasicType);
        }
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
