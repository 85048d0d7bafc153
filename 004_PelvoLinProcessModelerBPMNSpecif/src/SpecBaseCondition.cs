/*
 * Wraps a base-condition element that holds an attribute-name and attribute-value pair. Both are
 * stored as XML attributes without a namespace, and both are read and written as SchemaString text
 * through Node's DOM helpers. The class has no child elements and no name rewriting.
 * SpecElementType hands out instances of it from its base-condition children.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	using System;
	using System.Xml;
	using PelvoLin.ProcessModeler.BPMNSpecification;

	public class SpecBaseCondition : Node
	{
		// Constructors
		public SpecBaseCondition()
			: base()
		{

		}

		public SpecBaseCondition(XmlDocument doc)
			: base(doc)
		{

		}

		public SpecBaseCondition(XmlNode node)
			: base(node)
		{

		}

		public SpecBaseCondition(Node node)
			: base(node)
		{

		}

		// Get, Insert, Remove, Replace Methods
		public int GetAttributeNameMinCount()
		{
			// Both XML attributes are bounded to exactly one occurrence. The methods here only
			// report these bounds; they do not enforce them.
			return 1;
		}

		public int GetAttributeNameMaxCount()
		{
			return 1;
		}

		public int GetAttributeNameCount()
		{
			// Counts the no-namespace attribute-name XML attribute on this element.
			return this.DomChildCount(Node.NodeType.Attribute, "", "attribute-name");
		}

		public bool HasAttributeName()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "attribute-name");
		}

		public SchemaString GetAttributeNameAt(int index)
		{
			// Reads the raw text through GetDomNodeValue. attribute-name and attribute-value are
			// separate XML attributes, so each can be changed without touching the other.
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "attribute-name", index)));
		}

		public SchemaString GetAttributeName()
		{
			return this.GetAttributeNameAt(0);
		}

		public void RemoveAttributeNameAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "attribute-name", index);
		}

		public void RemoveAttributeName()
		{
			// Removes at index 0 until none is left, since each removal shifts any remaining match
			// down.
			while (this.HasAttributeName())
			{
				this.RemoveAttributeNameAt(0);
			}
		}

		public void AddAttributeName(SchemaString newValue)
		{
			// Writes the value's ToString text as the XML attribute's value.
			this.AppendDomChild(Node.NodeType.Attribute, "", "attribute-name", newValue.ToString());
		}

		public void InsertAttributeNameAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "attribute-name", index, newValue.ToString());
		}

		public void ReplaceAttributeNameAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "attribute-name", index, newValue.ToString());
		}

		public int GetAttributeValueMinCount()
		{
			return 1;
		}

		public int GetAttributeValueMaxCount()
		{
			return 1;
		}

		public int GetAttributeValueCount()
		{
			return this.DomChildCount(Node.NodeType.Attribute, "", "attribute-value");
		}

		public bool HasAttributeValue()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "attribute-value");
		}

		public SchemaString GetAttributeValueAt(int index)
		{
			// Same text read as for attribute-name, on the attribute-value XML attribute.
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "attribute-value", index)));
		}

		public SchemaString GetAttributeValue()
		{
			return this.GetAttributeValueAt(0);
		}

		public void RemoveAttributeValueAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "attribute-value", index);
		}

		public void RemoveAttributeValue()
		{
			while (this.HasAttributeValue())
			{
				// Same index-0 removal loop as for attribute-name.
				this.RemoveAttributeValueAt(0);
			}
		}

		public void AddAttributeValue(SchemaString newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "attribute-value", newValue.ToString());
		}

		public void InsertAttributeValueAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "attribute-value", index, newValue.ToString());
		}

		public void ReplaceAttributeValueAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "attribute-value", index, newValue.ToString());
		}

	}

}
