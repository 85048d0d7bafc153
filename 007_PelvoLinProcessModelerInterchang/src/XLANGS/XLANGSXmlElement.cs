/*
 * Extends XmlElement for XLANGS designer data, using the "om" prefix and a fixed namespace. It
 * adds helpers that query child Element nodes by their Type attribute through the document's
 * namespace manager. The static CreateElement factory maps the local names MetaModel, Element and
 * Property to their specialized classes and builds a plain instance for any other name.
 */
using System.Xml;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	public class XLANGSXmlElement : XmlElement
	{
		public XLANGSXmlElement(string elementLocalName, XLANGSDocument document, bool isLoading) 
			:base("om", elementLocalName, "http://schemas.microsoft.com/BizTalk/2003/DesignerData", document)
		{
		}

		public XLANGSDocument XlangsDocument
		{
			get { return (XLANGSDocument)base.OwnerDocument; }
		}

		public override XmlNode AppendChild(XmlNode newChild)
		{
			// A null child is ignored and null is returned, so callers can pass a possibly null
			// node without checking it.
			if(newChild != null) 
			{
				return base.AppendChild(newChild);
			}
			else 
			{
				return null;
			}
		}

		public override XmlNode PrependChild(XmlNode newChild)
		{
			if(newChild != null) 
			{
				return base.PrependChild(newChild);
			}
			else 
			{
				return null;
			}
		}

		public XLANGSXmlElement SelectSingleElement(string xPath)
		{
			XmlNode node = SelectSingleNode(xPath, XlangsDocument.XlangsNamespaceManager);
			// Returns null both when nothing matches and when the match is not an
			// XLANGSXmlElement.
			if(node is XLANGSXmlElement)
			{
				return (XLANGSXmlElement)node;
			}
			return null;
		}

		public XLANGSElement GetChildElement(string typeAttr)
		{
			// Builds an XPath of the form child::<Element name>[@Type='Task'], with the name taken
			// from XmlNameUtil, and returns only the first matching child.
			return (XLANGSElement)SelectSingleElement(
				"child::" + XmlNameUtil.Instance.Name("Element", "om") + "[@Type=" + "'" + typeAttr + "'" + "]");
		}

		public XmlNodeList GetChildElements()
		{
			return SelectNodes("child::" + XmlNameUtil.Instance.Name("Element", "om"), XlangsDocument.XlangsNamespaceManager);
		}

		public XmlNodeList GetChildElements(string typeAttr)
		{
			return SelectNodes(
				"child::" + XmlNameUtil.Instance.Name("Element", "om") + "[@Type=" + "'" + typeAttr + "'" + "]", XlangsDocument.XlangsNamespaceManager);
		}

		public void RemoveChild(string typeAttr) 
		{
			// Removes only the first child Element with that Type; nothing happens when none
			// matches.
			XLANGSElement xlangsElement = GetChildElement(typeAttr);
			if(xlangsElement != null) {
				RemoveChild(xlangsElement);
			}
		}

		public override string GetAttribute(string attributeName)
		{
			// Missing attributes yield string.Empty.
			if(HasAttribute(attributeName))
			{
				return base.GetAttribute(attributeName);
			}
			return string.Empty;
		}

		public override string GetAttribute(string localName, string namespaceURI)
		{
			if(HasAttribute(localName, namespaceURI))
			{
				return base.GetAttribute(localName, namespaceURI);
			}
			return string.Empty;
		}
        
		//    factory methods                                                                  

		public static XLANGSXmlElement CreateElement(string localName, XLANGSDocument xlangsDocument) 
		{
			// Defaults isLoading to true.
			return CreateElement(localName, xlangsDocument, true);
		}

		public static XLANGSXmlElement CreateElement(string localName, XLANGSDocument xlangsDocument, bool isLoading) 
		{
			// The local-name checks are case-sensitive ordinal comparisons.
			if(localName.Equals("MetaModel")) 
			{
				return XLANGSMetaModel.CreateElement(xlangsDocument, isLoading);
			} 
			else if(localName.Equals("Element")) 
			{
				return XLANGSElement.CreateElement(xlangsDocument, isLoading);
			} 
			else if(localName.Equals("Property")) 
			{
				return XLANGSProperty.CreateElement(xlangsDocument, isLoading);
			} 
			else 
			{
				return new XLANGSXmlElement(localName, xlangsDocument, isLoading);
			}
		}
	}
}
