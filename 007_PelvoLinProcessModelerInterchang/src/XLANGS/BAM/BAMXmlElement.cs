/*
 * Base XmlElement for BAM documents. Every element sits in the BAM namespace with an empty prefix,
 * and queries address it as bam through the document's namespace manager. It provides child lookup
 * by name, ID, GUID or Name attribute, ordered insertion, get-or-create by GUID, and renaming that
 * keeps sibling names unique. CreateElement backs document loading: known names get typed
 * BAMElement subclasses and all others become plain BAMXmlElement nodes.
 */
using System;
using System.Xml;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
	public class BAMXmlElement : XmlElement
	{
		/// <summary>
		/// The empty prefix makes the BAM namespace the default, so no prefix is written on output.
		/// </summary>
		public BAMXmlElement (string elementLocalName, BAMDocument document): 
			base (string.Empty, elementLocalName, "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM", document)
		{
		}
		public BAMXmlElement(string elementLocalName, string innerText, BAMDocument document): 
				base (string.Empty, elementLocalName, "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM", document)
		{
			this.InnerText = innerText;
		}

		public BAMDocument BamDocument
		{
			get
			{
				// The cast assumes the owner document is a BAMDocument.
				return (BAMDocument)(this.OwnerDocument);
			}
		}
		public override string GetAttribute (string attributeName)
		{
			if (HasAttribute (attributeName))
				return base.GetAttribute (attributeName);
			else
				return string.Empty;
		}

		//--------------------------------
		// BAM Informations for BAMElement
		//--------------------------------

		public bool HasChildElement (string bamChildElementName)
		{
			return GetChildElement (bamChildElementName) != null;
		}
		/// <summary>
		/// Returns null when there is no match or when the first match is not a BAMElement.
		/// </summary>
		public BAMElement GetChildElement (string bamChildElementName)
		{
			return SelectSingleElement ("child::" + XmlNameUtil.Instance.Name (bamChildElementName,"bam"));
		}
		public XmlNodeList GetChildElements (string bamChildElementName)
		{
			return this.SelectNodes ("child::" + XmlNameUtil.Instance.Name (bamChildElementName,"bam"),BamDocument.BamNamespaceManager);
		}
		/// <summary>
		/// Looks for a child whose ID is derived from the GUID and otherwise creates one with that
		/// ID and inserts it in order. bamElementName must be a name CreateBAMElement knows.
		/// </summary>
		public BAMElement MakeOrGetByGuid (string bamElementName, string guid)
		{
			BAMElement element = GetChildElementByGuid (bamElementName, guid);

			if (element == null)
			{
				element = BAMElement.CreateBAMElement (bamElementName, BamDocument, false);
				element.SetIdFromGuid (guid);
				InsertChildOrdered (element);
			}
			return element;
		}
		public BAMElement GetChildElementById (string bamChildElementName, string id)
		{
			XmlNodeList nodeList = this.SelectNodes ("child::" + XmlNameUtil.Instance.Name(bamChildElementName,"bam") + "[@ID='" +id+"']",BamDocument.BamNamespaceManager);
			
			if (nodeList.Count > 0 && nodeList[0] is BAMElement)
				return (BAMElement)nodeList[0];
			else
				return null;
		}
		public BAMElement GetChildElementByGuid (string bamChildElementName, string guid)
		{
			XmlNodeList nodeList = this.SelectNodes ("child::" + XmlNameUtil.Instance.Name(bamChildElementName,"bam") + "[@ID='" + BAMElement.GetIdFromGuid (guid)+"']",BamDocument.BamNamespaceManager);
			
			if (nodeList.Count > 0 && nodeList[0] is BAMElement)
				return (BAMElement)nodeList[0];
			else
				return null;
		}
		public BAMElement GetChildElementByName (string bamChildElementName, string name)
		{
			XmlNodeList nodeList = this.SelectNodes ("child::" + XmlNameUtil.Instance.Name(bamChildElementName,"bam") + "[@Name='" +BAMElement.GetIdFromGuid (name)+"']",BamDocument.BamNamespaceManager);
			
			if (nodeList.Count > 0 && nodeList[0] is BAMElement)
				return (BAMElement)nodeList[0];
			else
				return null;
		}
		public BAMElement SelectSingleElement (string xPath)
		{
			XmlNode selectedNode = this.SelectSingleNode (xPath,BamDocument.BamNamespaceManager);
			if (selectedNode is BAMElement)
				return (BAMElement)selectedNode;
			else 
				return null;
		}
		//in subclasses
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
		/// <summary>
		/// Same algorithm as the WSDL version: insert before the first child whose name comes later
		/// in ChildNameOrder, otherwise append.
		/// </summary>
		protected BAMElement InsertChildOrdered (BAMElement newBamElement)
		{
			if (newBamElement == null) return null;
			bool newChildElementFound = false;

			for (int i=0;i<ChildNameOrder.Length;i++)
			{
				if (!newChildElementFound && ChildNameOrder[i].Equals (newBamElement.Name))
				{
					newChildElementFound = true;
				}
				else if (newChildElementFound && HasChildElement (ChildNameOrder[i]))
				{
					return (BAMElement)InsertBefore (newBamElement, GetChildElement (ChildNameOrder[i]));
				}
			}
			return  (BAMElement)AppendChild (newBamElement);
		}
		/// <summary>
		/// A missing child is built by the BAMElement factory, which gives it a fresh random ID.
		/// </summary>
		protected BAMElement MakeOrGet (string bamElementName)
		{
			if (HasChildElement (bamElementName))
				return GetChildElement (bamElementName);
			else 
				return InsertChildOrdered (BAMElement.CreateBAMElement (bamElementName, BamDocument, false));

		}
		/// <summary>
		/// Only children with the given element name are checked, and the first holder of a name
		/// keeps it. For example, names A, A, A become A, A1, A2: the third finds A1 taken and
		/// moves on to 2.
		/// </summary>
		public void EnsureUniqueChildNames (string bamChildElementName)
		{
            int i;
			Hashtable ht = new Hashtable ();
			foreach (XmlNode node in this.GetChildElements (bamChildElementName))
			{
				if (node is BAMElement)
				{
					BAMElement bEle = (BAMElement)node;
					if (ht.Contains (bEle.NameAttr))
					{
						i = 1;
						while (ht.Contains (bEle.NameAttr+i)) i++;
						bEle.NameAttr = bEle.NameAttr + i;
					}
					ht.Add (bEle.NameAttr,null);
				}
			}
		}
		/// <summary>
		/// Passes loading as true, so no random ID replaces the one read from the file.
		/// </summary>
		public static BAMXmlElement CreateElement (string localName, BAMDocument bamDocument)
		{
			BAMXmlElement element = BAMElement.CreateBAMElement (localName,bamDocument, true);
			
			if (element == null)
				element = new BAMXmlElement (localName, bamDocument);

			return element;
		}
	}

}
