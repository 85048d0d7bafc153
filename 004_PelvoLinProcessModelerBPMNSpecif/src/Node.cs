using System;
using System.Xml;

namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	/// <summary>
	/// Base of the wrappers of the BPMN description: a node of its XML document, with helpers to
	/// count, read, add, insert, replace and remove the node's attributes (no namespace) and
	/// child elements (by namespace and local name). Indexes count only the children of the
	/// given name. A wrapper made with the parameterless constructor holds a detached element
	/// until it is added to a document, which copies it there.
	/// </summary>
	public class Node
	{
		public enum NodeType
		{
			Attribute,
			Element
		}

		protected XmlNode domNode;

		public Node()
		{
			domNode = new XmlDocument().CreateElement("node");
		}

		public Node(XmlDocument doc)
		{
			domNode = doc.DocumentElement;
		}

		public Node(XmlNode node)
		{
			domNode = node;
		}

		public Node(Node node)
		{
			domNode = node.domNode;
		}

		public XmlNode getDOMNode()
		{
			return domNode;
		}

		/// <summary>
		/// The value of an attribute, or the text of an element.
		/// </summary>
		public static string GetDomNodeValue(XmlNode node)
		{
			if (node is XmlAttribute)
			{
				return node.Value;
			}
			return node.InnerText;
		}

		private XmlDocument Document
		{
			get { return domNode is XmlDocument ? (XmlDocument)domNode : domNode.OwnerDocument; }
		}

		private static bool Matches(XmlNode node, string namespaceURI, string localName)
		{
			return node.LocalName == localName && (node.NamespaceURI ?? "") == (namespaceURI ?? "");
		}

		private XmlAttribute FindAttribute(string namespaceURI, string localName)
		{
			if (domNode.Attributes == null)
			{
				return null;
			}
			foreach (XmlAttribute attribute in domNode.Attributes)
			{
				if (Matches(attribute, namespaceURI, localName))
				{
					return attribute;
				}
			}
			return null;
		}

		/// <summary>
		/// The index-th child element of the name, or null.
		/// </summary>
		private XmlElement FindElement(string namespaceURI, string localName, int index)
		{
			int found = 0;
			foreach (XmlNode child in domNode.ChildNodes)
			{
				if (child is XmlElement && Matches(child, namespaceURI, localName))
				{
					if (found == index)
					{
						return (XmlElement)child;
					}
					++found;
				}
			}
			return null;
		}

		protected int DomChildCount(NodeType type, string namespaceURI, string localName)
		{
			if (type == NodeType.Attribute)
			{
				return FindAttribute(namespaceURI, localName) != null ? 1 : 0;
			}
			int count = 0;
			foreach (XmlNode child in domNode.ChildNodes)
			{
				if (child is XmlElement && Matches(child, namespaceURI, localName))
				{
					++count;
				}
			}
			return count;
		}

		protected bool HasDomChild(NodeType type, string namespaceURI, string localName)
		{
			return DomChildCount(type, namespaceURI, localName) > 0;
		}

		/// <summary>
		/// The index-th child of the name; throws when there is none.
		/// </summary>
		protected XmlNode GetDomChildAt(NodeType type, string namespaceURI, string localName, int index)
		{
			XmlNode node;
			if (type == NodeType.Attribute)
			{
				node = index == 0 ? FindAttribute(namespaceURI, localName) : null;
			}
			else
			{
				node = FindElement(namespaceURI, localName, index);
			}
			if (node == null)
			{
				throw new ArgumentOutOfRangeException("index", index,
					"'" + localName + "' number " + index + " is not in <" + domNode.Name + ">");
			}
			return node;
		}

		protected void RemoveDomChildAt(NodeType type, string namespaceURI, string localName, int index)
		{
			XmlNode node = GetDomChildAt(type, namespaceURI, localName, index);
			if (type == NodeType.Attribute)
			{
				((XmlElement)domNode).RemoveAttributeNode((XmlAttribute)node);
			}
			else
			{
				domNode.RemoveChild(node);
			}
		}

		private XmlElement CreateElement(string namespaceURI, string localName)
		{
			string prefix = domNode.GetPrefixOfNamespace(namespaceURI);
			return Document.CreateElement(prefix, localName, namespaceURI);
		}

		/// <summary>
		/// Puts the element before the index-th child element of its name, or after the last one
		/// (at the end when there is none).
		/// </summary>
		private void InsertElementAt(XmlElement element, string namespaceURI, string localName, int index)
		{
			XmlElement before = FindElement(namespaceURI, localName, index);
			if (before != null)
			{
				domNode.InsertBefore(element, before);
				return;
			}
			int count = DomChildCount(NodeType.Element, namespaceURI, localName);
			if (count > 0)
			{
				domNode.InsertAfter(element, FindElement(namespaceURI, localName, count - 1));
			}
			else
			{
				domNode.AppendChild(element);
			}
		}

		/// <summary>
		/// Sets an attribute (a node has each attribute once) or appends a child element with the
		/// value as its text.
		/// </summary>
		protected XmlNode AppendDomChild(NodeType type, string namespaceURI, string localName, string value)
		{
			if (type == NodeType.Attribute)
			{
				XmlElement owner = (XmlElement)domNode;
				XmlAttribute attribute = owner.GetAttributeNode(localName, namespaceURI ?? "");
				if (attribute == null)
				{
					attribute = owner.SetAttributeNode(Document.CreateAttribute(localName, namespaceURI));
				}
				attribute.Value = value;
				return attribute;
			}
			return InsertDomChildAt(type, namespaceURI, localName, int.MaxValue, value);
		}

		protected XmlNode InsertDomChildAt(NodeType type, string namespaceURI, string localName, int index, string value)
		{
			if (type == NodeType.Attribute)
			{
				// A node has each attribute once: inserting sets it.
				return AppendDomChild(type, namespaceURI, localName, value);
			}
			XmlElement element = CreateElement(namespaceURI, localName);
			element.InnerText = value;
			InsertElementAt(element, namespaceURI, localName, index);
			return element;
		}

		/// <summary>
		/// Sets the value of the index-th child of the name; throws when there is none.
		/// </summary>
		protected XmlNode ReplaceDomChildAt(NodeType type, string namespaceURI, string localName, int index, string value)
		{
			XmlNode node = GetDomChildAt(type, namespaceURI, localName, index);
			if (type == NodeType.Attribute)
			{
				node.Value = value;
			}
			else
			{
				node.InnerText = value;
			}
			return node;
		}

		/// <summary>
		/// A new element of this document with the name and a copy of the attributes and children
		/// of the node.
		/// </summary>
		private XmlElement CopyAs(Node node, string namespaceURI, string localName)
		{
			XmlElement element = CreateElement(namespaceURI, localName);
			XmlNode source = node.domNode;
			if (source.Attributes != null)
			{
				foreach (XmlAttribute attribute in source.Attributes)
				{
					element.Attributes.Append((XmlAttribute)Document.ImportNode(attribute, true));
				}
			}
			foreach (XmlNode child in source.ChildNodes)
			{
				element.AppendChild(Document.ImportNode(child, true));
			}
			return element;
		}

		/// <summary>
		/// Appends a copy of the node as child element; the wrapper then stands for the copy.
		/// </summary>
		protected void AppendDomElement(string namespaceURI, string localName, Node newValue)
		{
			XmlElement element = CopyAs(newValue, namespaceURI, localName);
			InsertElementAt(element, namespaceURI, localName, int.MaxValue);
			newValue.domNode = element;
		}

		protected void InsertDomElementAt(string namespaceURI, string localName, int index, Node newValue)
		{
			XmlElement element = CopyAs(newValue, namespaceURI, localName);
			InsertElementAt(element, namespaceURI, localName, index);
			newValue.domNode = element;
		}

		protected void ReplaceDomElementAt(string namespaceURI, string localName, int index, Node newValue)
		{
			XmlNode old = GetDomChildAt(NodeType.Element, namespaceURI, localName, index);
			XmlElement element = CopyAs(newValue, namespaceURI, localName);
			domNode.ReplaceChild(element, old);
			newValue.domNode = element;
		}
	}
}
