/*
 * Wraps a partner link type element whose children are role elements. Roles are added at most once
 * per name and are looked up by name or by port type. Port types are compared after
 * XmlNameUtil.LocalName is applied to both sides, so their prefixes need not match.
 */
using System;
using System.Xml;


namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
    public class WSDLPartnerLinkType : WSDLElement
	{		
		#region Methods
		
		public WSDLPartnerLinkType(WSDLDocument wsdlDocument) : 
			base(wsdlDocument, "plnk", "partnerLinkType", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/")
		{
		}

	
		public WSDLPartnerLinkType(WSDLDocument wsdlDocument, String attrName, WSDLRole role) :
			base(wsdlDocument, "plnk", "partnerLinkType", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/", attrName)
		{
			AddRole(role);
		}		


		public XmlNodeList Roles
		{
			get
			{
				return GetChildElements("plnk", "role");
			}
		}


		public WSDLRole GetRole(String roleName)
		{
			return (WSDLRole)GetChildElementByName("plnk", "role", roleName);
		}


		public WSDLRole AddRole(WSDLRole role)
		{
			// A null role, or one whose name is already present, is not inserted and yields null,
			// so callers can tell a rejected role by the null result.
			if(role != null && GetRole(role.GetAttrName()) == null)
			{				
				return (WSDLRole)InsertChildOrdered(role);
			}
			return null;
		}


		public String GetRoleByPortType(String portTypeName)
		{
			foreach(WSDLRole wsdlRole in Roles)
			{							
				if(XmlNameUtil.Instance.LocalName(wsdlRole.PortTypeName).Equals(XmlNameUtil.Instance.LocalName(portTypeName)))
				{
					return wsdlRole.GetAttrName();
				}
			}
			return null;
		}


		public bool ReferencesPortType(String portTypeName)
		{
			foreach(WSDLRole wsdlRole in Roles)
			{							
				if(XmlNameUtil.Instance.LocalName(wsdlRole.PortTypeName).Equals(XmlNameUtil.Instance.LocalName(portTypeName)))
				{
					return true;
				}
			}
			return false;
		}



		#endregion Methods
	}
}
