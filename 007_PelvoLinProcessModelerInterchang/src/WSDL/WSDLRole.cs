/*
 * Wraps a partner link role element that carries its port type as the name attribute of a portType
 * child; the second constructor builds that child.
 */
using System;
using System.Xml;


namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLRole : WSDLElement
	{		
		#region Methods
		
		public WSDLRole(WSDLDocument wsdlDocument) : 
			base(wsdlDocument, "plnk", "role", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/")
		{
		}


		public WSDLRole(WSDLDocument wsdlDocument, String attrName, String attrPortTypeName) :
			base(wsdlDocument, "plnk", "role", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/", attrName)
		{
			XmlElement portType = (XmlElement)wsdlDocument.CreatePartnerLinkElement("portType");
			portType.SetAttribute("name", attrPortTypeName);
			AppendChild(portType);
		}


		public String PortTypeName
		{
			get
			{
				String portTypeName = "";
				XmlNodeList portTypes = GetElements("portType", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/");
				// Zero or several portType children, or a single one without a name, all give the
				// empty string rather than null.
				if(portTypes.Count == 1)
				{
                    XmlElement portType = (XmlElement)portTypes[0];
					if(portType.HasAttribute("name"))	
					{
						portTypeName = portType.GetAttribute("name");
					}
				}						
				return portTypeName;						
			}
		}

		#endregion Methods
	}
}
