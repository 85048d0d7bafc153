
/*
 * Creates XPDL ExtendedAttribute elements. One constructor forwards the loading flag to the base,
 * and the others pass false and set Name, plus Value when one is given.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLExtendedAttribute : XPDLElement
	{
		public XPDLExtendedAttribute(XPDLDocument document, bool isLoading)
			: base("ExtendedAttribute", document, isLoading)
		{
		}
		
		public XPDLExtendedAttribute(string name, XPDLDocument document)
			: base("ExtendedAttribute", document, false)
		{
			SetAttribute("Name", name);
		}
		
		public XPDLExtendedAttribute(string name, string value, XPDLDocument document)
			: base("ExtendedAttribute", document, false)
		{
			SetAttribute("Name", name);
			SetAttribute("Value", value);
		}
	}
}
