/*
 * Wraps a WSDL message element in the standard WSDL namespace; Parts returns its part children,
 * looked up by the wsdl prefix.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLMessage : WSDLElement
	{
		public WSDLMessage(WSDLDocument wsdlDocument) : base(wsdlDocument,
			"wsdl", "message", "http://schemas.xmlsoap.org/wsdl/")
		{
		}

		public WSDLMessage(WSDLDocument wsdlDocument, string attrName) : base(wsdlDocument,
			"wsdl", "message", "http://schemas.xmlsoap.org/wsdl/",
			attrName)
		{
		}
	
		public XmlNodeList Parts
		{
			get
			{
				return base.GetChildElements("wsdl", "part");
			}
		}
	}
}
