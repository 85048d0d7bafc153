/*
 * Represents the root definitions element of a WSDL document. Its children are kept in a fixed
 * order: import, types, message, portType, bindings, service, partnerLinkType. Messages, port
 * types and partner link types are found by their name attribute, and each kind has an Add method
 * that rejects duplicates and a Create method that gets or creates. The constructors that take a
 * target namespace declare the namespaces and attach the element to the document as its child.
 */
using System;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLDefinitions : WSDLElement
	{
		/// <summary>
		/// Matched against each element's qualified Name, so the prefixes here must be the ones the
		/// child elements carry.
		/// </summary>
		private static string[] DefinitionsChildNameOrder = 
			new string[]{"wsdl" + ':' + "import","wsdl" + ':' + "types","wsdl" + ':' + "message","wsdl" + ':' + "portType","wsdl" + ':' + "bindings","wsdl" + ':' + "service","plnk" + ':' + "partnerLinkType"};

		protected override string[] ChildNameOrder
		{
			get {return DefinitionsChildNameOrder;}
		}

		/// <summary>
		/// Used by the element factory while loading: sets no attributes and does not attach itself
		/// to the document.
		/// </summary>
		public WSDLDefinitions (WSDLDocument wsdlDocument): base (wsdlDocument,"wsdl","definitions", "http://schemas.xmlsoap.org/wsdl/")
		{
		}

		public WSDLDefinitions (WSDLDocument wsdlDocument, string nameAttr, string targetNamespace):
				base (wsdlDocument, "wsdl", "definitions", "http://schemas.xmlsoap.org/wsdl/", nameAttr)
		{
			InitNamespaceAttributes (targetNamespace);
			wsdlDocument.AppendChild (this);
		}

		public WSDLDefinitions (WSDLDocument wsdlDocument, string targetNamespace):
				base (wsdlDocument, "wsdl", "definitions", "http://schemas.xmlsoap.org/wsdl/")
		{
			InitNamespaceAttributes (targetNamespace);
			wsdlDocument.AppendChild (this);
		}

		/// <summary>
		/// The default namespace and wsdl are both bound to the WSDL namespace, and tns is bound to
		/// the target namespace so that tns-prefixed references resolve inside this document.
		/// </summary>
		private void InitNamespaceAttributes (string targetNamespace)
		{
			SetAttribute ("targetNamespace", targetNamespace);
			SetAttribute ("xmlns", "http://schemas.xmlsoap.org/wsdl/");
			SetAttribute ("xmlns:wsdl", "http://schemas.xmlsoap.org/wsdl/");
			SetAttribute ("xmlns:plnk", "http://schemas.xmlsoap.org/ws/2003/05/partner-link/");
			SetAttribute ("xmlns:xsd","http://www.w3.org/2001/XMLSchema");
			SetAttribute ("xmlns:tns",targetNamespace);
		}

		public string TargetNameSpace
		{
			get
			{
				// Returns an empty string when the attribute is missing, through the GetAttribute
				// override.
				return GetAttribute ("targetNamespace");
			}
		}
		public XmlNodeList Messages
		{
			get
			{
				return GetChildElements("wsdl","message");
			}
		}
		public XmlNodeList PortTypes
		{
			get
			{
				return GetChildElements ("wsdl", "portType");
			}
		}
		public XmlNodeList PartnerLinkTypes
		{
			get
			{
				return GetChildElements ("plnk", "partnerLinkType");
			}
		}
		public WSDLMessage GetMessage (string messageName)
		{
			return (WSDLMessage)GetChildElementByName ("wsdl", "message", messageName);
		}
		public WSDLPortType GetPortType (string portTypeName)
		{
			return (WSDLPortType)GetChildElementByName ("wsdl", "portType", portTypeName);
		}
		public WSDLPartnerLinkType GetPartnerLinkType (string partnerLinkTypeName)
		{
			return (WSDLPartnerLinkType)GetChildElementByName ("plnk", "partnerLinkType", partnerLinkTypeName);
		}
		/// <summary>
		/// Returns null and adds nothing when the message is null or a message with the same name
		/// already exists. Callers that want the existing one use CreateMessage.
		/// </summary>
		public WSDLMessage AddMessage (WSDLMessage message)
		{
			if (message != null && GetMessage (message.GetAttrName()) == null)
				return (WSDLMessage)InsertChildOrdered (message);
			else
				return null;
		}
		/// <summary>
		/// Get-or-create, so repeated calls with one name give the same element and never a
		/// duplicate.
		/// </summary>
		public WSDLMessage CreateMessage (string messageName)
		{
			WSDLMessage message = GetMessage (messageName);
			if (message == null)
				message = AddMessage (new WSDLMessage (WsdlDocument, messageName));
			return message;
		}

		public WSDLPortType AddPortType (WSDLPortType portType)
		{
			if (portType != null && GetPortType (portType.GetAttrName())==null)
				return (WSDLPortType)InsertChildOrdered (portType);
			else
				return null;
		}
		public WSDLPortType CreatePortType (string portTypeName)
		{
			WSDLPortType portType = GetPortType (portTypeName);
			if (portType == null)
				portType = AddPortType (new WSDLPortType (WsdlDocument, portTypeName));
			return portType;
		}
		public WSDLPartnerLinkType AddPartnerLinkType (WSDLPartnerLinkType partnerLinkType)
		{
			if (partnerLinkType != null && GetPartnerLinkType (partnerLinkType.GetAttrName())==null)
				return (WSDLPartnerLinkType)InsertChildOrdered (partnerLinkType);
			else
				return null;
		}

		/// <summary>
		/// Gets or creates the partner link type, then adds one role pointing at the port type on
		/// every call. The role is DefaultMyRole when isMyRole is set and DefaultPartnerRole
		/// otherwise.
		/// </summary>
		public WSDLPartnerLinkType CreatePartnerLinkType (string partnerLinkTypeName, bool isMyRole, string portTypeName)
		{
			WSDLPartnerLinkType partnerLinkType = GetPartnerLinkType (partnerLinkTypeName);

			if (partnerLinkType == null)
				partnerLinkType = AddPartnerLinkType (new WSDLPartnerLinkType (WsdlDocument, partnerLinkTypeName, null));
			// A name such as p:Order, where p is the document's PrefixForBpel, becomes tns:Order,
			// the prefix this document binds to the target namespace.
			if (XmlNameUtil.Instance.Prefix (portTypeName).Equals(WsdlDocument.PrefixForBpel))
				portTypeName = XmlNameUtil.Instance.ChangePrefix (portTypeName,"tns");
			if (isMyRole)
				partnerLinkType.AddRole (new WSDLRole (WsdlDocument, "DefaultMyRole", portTypeName));
			else
				partnerLinkType.AddRole (new WSDLRole (WsdlDocument, "DefaultPartnerRole", portTypeName));
			return partnerLinkType;
		}
	}
}
