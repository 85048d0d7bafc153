/*
 * Base XmlElement for WSDL nodes. It keeps the owning WSDLDocument and reads and writes the name
 * attribute. It finds children with XPath through the document's namespace manager and inserts
 * children in the order given by ChildNameOrder. The static CreateElement maps a namespace and
 * local name to the matching typed subclass, and MakeOrGet uses it to build missing children.
 */
using System;
using System.Xml;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLElement : XmlElement
	{
		/// <summary>
		/// Empty by default, so InsertChildOrdered simply appends for subclasses that do not
		/// override it.
		/// </summary>
		protected virtual string[] ChildNameOrder
		{
			get
			{
				//Define a natural order to extension elements
				//  as soon as required, they are sorted by child name
				//  if none exist, append to end of list
				return new string[]{};
			}
		}
		private WSDLDocument wsdlDocument;
		protected WSDLElement (WSDLDocument wsdlDocument, string prefix, string localName, string namespaceURI): base (prefix, localName, namespaceURI, wsdlDocument)
		{
			this.wsdlDocument = wsdlDocument;
		}

		/// <summary>
		/// The name attribute is written only when attrName is not null.
		/// </summary>
		protected WSDLElement (WSDLDocument wsdlDocument, string prefix,  string localName,  string namespaceURI, string attrName) : base (prefix, localName, namespaceURI, wsdlDocument)
		{
			this.wsdlDocument = wsdlDocument;

			if (attrName != null)
				SetAttribute ("name", attrName);
		}

		public WSDLDocument WsdlDocument
		{
			get
			{
				return wsdlDocument;
			}
		}

		public virtual string GetIdentifier ()
		{
			return GetAttrName();
		}

		public bool HasAttrName ()
		{
			return HasAttribute ("name");
		}
		public string GetAttrName ()
		{
			return GetAttribute ("name");
		}
		/// <summary>
		/// For example, PrefixForBpel p and name Order give p:Order.
		/// </summary>
		public string GetAttrNameWithBpelPrefix ()
		{
			return wsdlDocument.PrefixForBpel + ':' + GetAttrName ();
		}
		/// <summary>
		/// Scans ChildNameOrder until it reaches the new element's name, then inserts before the
		/// first existing child of any later name. If the name is unlisted or no later child
		/// exists, the element is appended. For example, with the order message, portType, service,
		/// a new message goes after existing messages and before the first portType.
		/// </summary>
		protected WSDLElement InsertChildOrdered (WSDLElement newElement)
		{
			if (newElement == null) return null;
			bool newChildElementFound = false;

			for (int i=0;i<ChildNameOrder.Length;i++)
			{
				if (!newChildElementFound && ChildNameOrder[i].Equals (newElement.Name))
				{
					newChildElementFound = true;
				}
				else if (newChildElementFound && HasChildElement (ChildNameOrder[i]))
				{
					return (WSDLElement)InsertBefore (newElement, GetChildElement (ChildNameOrder[i]));
				}
			}
			return (WSDLElement)AppendChild (newElement);
		}
		public bool HasChildElementWithName (string prefix, string localName, string name)
		{
			return GetChildElementByName (prefix, localName, name) != null;
		}
		public WSDLElement GetChildElementByName (string prefix, string localName, string name)
		{
			// Matches on the name attribute, and only among direct children.
			return SelectSingleElement ("child::" + XmlNameUtil.Instance.Name (localName,prefix) + "[@name='" + name +"']");
		}
		public WSDLElement SelectSingleElement (string xPath)
		{
			XmlNode selectedNode = this.SelectSingleNode (xPath,WsdlDocument.WsdlNamespaceManager);
			// A matching node that is not a WSDLElement is reported as null, the same as no match.
			if (selectedNode is WSDLElement)
				return (WSDLElement)selectedNode;
			else 
				return null;
		}

		/// <summary>
		/// Creates the child in the namespace the document maps to the prefix. CreateElement
		/// returns null for other namespaces, and InsertChildOrdered then returns null.
		/// </summary>
		protected WSDLElement MakeOrGet (string prefix, string localName)
		{
			if (HasChildElement (prefix, localName))
				return GetChildElement (prefix, localName);
			else 
				return InsertChildOrdered (CreateElement (prefix, localName,WsdlDocument.GetNamespaceOfPrefix(prefix),WsdlDocument));
		}
		public bool HasChildElement (string prefix, string localName)
		{
			return GetChildElement (prefix, localName) != null;
		}
		public WSDLElement GetChildElement (string prefix, string localName)
		{
			return SelectSingleElement ("child::" + XmlNameUtil.Instance.Name (localName,prefix));
		}
		/// <summary>
		/// The name goes into the XPath as given, so it must be qualified, such as wsdl:message.
		/// </summary>
		public bool HasChildElement (string name)
		{
			return GetChildElement (name) != null;
		}
		public WSDLElement GetChildElement (string name)
		{
			return SelectSingleElement ("child::" + name);
		}
		public XmlNodeList GetChildElements (string prefix, string localName)
		{
			return this.SelectNodes ("child::" + XmlNameUtil.Instance.Name (localName,prefix),WsdlDocument.WsdlNamespaceManager);
		}
		protected XmlNodeList GetElements (string localName, string namespaceURI)
		{
			return this.GetElementsByTagName(localName,namespaceURI);
		}
		/// <summary>
		/// Returns an empty string for a missing attribute.
		/// </summary>
		public override string GetAttribute (string attributeName)
		{
			if (HasAttribute (attributeName))
				return base.GetAttribute(attributeName);
			else
				return "";
		}

		/// <summary>
		/// In the WSDL namespace, definitions, message, part, portType, operation and fault get
		/// typed subclasses, and any other name becomes a generic element with the wsdl prefix. In
		/// the partner-link namespace, partnerLinkType and role get typed subclasses, and other
		/// names become generic elements with the plnk prefix. Any other namespace returns null.
		/// Namespaces are compared as exact strings.
		/// </summary>
		public static WSDLElement CreateElement (string prefix, string localName, string namespaceURI, WSDLDocument wsdlDocument)
		{
			if (namespaceURI == "http://schemas.xmlsoap.org/wsdl/")
			{
				if (localName.Equals("definitions"))
					return new WSDLDefinitions(wsdlDocument);
				else if (localName.Equals("message"))
					return new WSDLMessage(wsdlDocument);
				else if (localName.Equals("part"))
					return new WSDLPart(wsdlDocument);
				else if (localName.Equals("portType"))
					return new WSDLPortType(wsdlDocument);
				else if (localName.Equals("operation"))
					return new WSDLOperation(wsdlDocument);
				else if (localName.Equals("fault"))
					return new WSDLFault(wsdlDocument);
				else 
					return new WSDLElement(wsdlDocument, "wsdl", localName, namespaceURI);
			}
			else if (namespaceURI == "http://schemas.xmlsoap.org/ws/2003/05/partner-link/")
			{
				if (localName.Equals ("partnerLinkType"))
					return new WSDLPartnerLinkType (wsdlDocument);
				else if (localName.Equals ("role"))
					return new WSDLRole (wsdlDocument);
				else 
					return new WSDLElement(wsdlDocument, "plnk", localName, namespaceURI);
			}
			return null;												
		}

	}
}
