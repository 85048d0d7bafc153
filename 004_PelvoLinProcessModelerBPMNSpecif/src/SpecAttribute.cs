/*
 * Wraps an XML element that describes one attribute of an element type. Its own XML attributes
 * (name, type-ref-name, cardinality, default-value, spec-description) are read and written as
 * typed text values, and its condition and allowed-value child elements are handed out as wrapper
 * objects. Every accessor delegates to Node's DOM helpers, so reads and writes go straight to the
 * underlying XML and nothing is cached in this class. When a wrapper is built over an existing
 * node, the constructor turns a plain name into a qualified "Element.attribute" form using the
 * parent element type's name. GetElementName and GetSimpleName split that form back apart at the
 * first dot.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	using System;
	using System.Xml;
	using PelvoLin.ProcessModeler.BPMNSpecification;

	public class SpecAttribute : Node
	{
		// Constructors
		public SpecAttribute()
			: base()
		{

		}

		/// <summary>
		/// Builds over a document without touching the name; only the two node-based constructors
		/// below qualify it.
		/// </summary>
		public SpecAttribute(XmlDocument doc)
			: base(doc)
		{

		}

		/// <summary>
		/// Qualifies the name with the owning element type's name. For a node named "Priority"
		/// under an element-type node named "Task", the name becomes "Task.Priority". The parent
		/// DOM node is read as a SpecElementType, so this node is expected to sit directly under an
		/// element-type node.
		/// </summary>
		public SpecAttribute(XmlNode node)
			: base(node)
		{
			string elementName = (new SpecElementType(this.getDOMNode().ParentNode)).GetName().Value;
			// A name that already holds a dot is left alone. Each GetAttributeAt call on the
			// element type builds a new wrapper over the same node, and this check keeps a repeat
			// from yielding "Task.Task.Priority".
			if (this.GetName().Value.IndexOf(".") == -1)
			{
				SchemaString newName = new SchemaString(elementName + "." + GetNameAt(0).Value);
				// The qualified name is written back through ReplaceNameAt. The change lands in
				// the XML itself, so any later reader of the node sees the dotted form.
				this.ReplaceNameAt(newName, 0);
			}
		}

		/// <summary>
		/// Same qualification as the XmlNode constructor, applied when the node is already held by
		/// another Node.
		/// </summary>
		public SpecAttribute(Node node)
			: base(node)
		{
			string elementName = (new SpecElementType(this.getDOMNode().ParentNode)).GetName().Value;
			if (this.GetName().Value.IndexOf(".") == -1)
			{
				SchemaString newName = new SchemaString(elementName + "." + GetNameAt(0).Value);
				this.ReplaceNameAt(newName, 0);
			}
		}

		// Get, Insert, Remove, Replace Methods
		public int GetNameMinCount()
		{
			// The Min and Max count methods in this class return fixed occurrence bounds. No Add,
			// Insert or Replace method here checks them against the current count.
			return 1;
		}

		public int GetNameMaxCount()
		{
			return 1;
		}

		public int GetNameCount()
		{
			// Counts only the no-namespace XML attribute called "name", not child elements.
			return this.DomChildCount(Node.NodeType.Attribute, "", "name");
		}

		public bool HasName()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "name");
		}

		public SchemaString GetNameAt(int index)
		{
			// Reads the attribute's raw text through GetDomNodeValue and wraps it as a
			// SchemaString.
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "name", index)));
		}

		public SchemaString GetName()
		{
			return this.GetNameAt(0);
		}

		public void RemoveNameAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "name", index);
		}

		public void RemoveName()
		{
			// Always removes index 0, because each removal shifts the rest down. The loop ends
			// once HasName turns false, whatever the starting count was.
			while (this.HasName())
			{
				this.RemoveNameAt(0);
			}
		}

		public void AddName(SchemaString newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "name", newValue.ToString());
		}

		public void InsertNameAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "name", index, newValue.ToString());
		}

		public void ReplaceNameAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "name", index, newValue.ToString());
		}

		public SchemaString GetElementName()
		{
			// Takes the text before the first dot, so "Task.Priority" gives "Task". Without a dot,
			// IndexOf returns -1 and Substring(0, -1) throws ArgumentOutOfRangeException. This
			// method therefore needs the qualified form that the node-based constructors produce.
			return new SchemaString(this.GetName().Value.Substring(0, this.GetName().Value.IndexOf(".")));
		}

		public SchemaString GetQualifiedName()
		{
			// Returns the stored name unchanged; after node-based construction that is already the
			// dotted form.
			return this.GetName();
		}

		public SchemaString GetSimpleName()
		{
			// Takes everything after the first dot: "Task.Priority" gives "Priority" and
			// "Task.A.B" gives "A.B". With no dot, IndexOf returns -1, the start becomes 0, and
			// the whole name comes back.
			return new SchemaString(this.GetName().Value.Substring(this.GetName().Value.IndexOf(".") + 1));
		}



		public int GetTypeRefNameMinCount()
		{
			// type-ref-name is bounded to exactly one occurrence, like name.
			return 1;
		}

		public int GetTypeRefNameMaxCount()
		{
			return 1;
		}

		public int GetTypeRefNameCount()
		{
			return this.DomChildCount(Node.NodeType.Attribute, "", "type-ref-name");
		}

		public bool HasTypeRefName()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "type-ref-name");
		}

		public SchemaString GetTypeRefNameAt(int index)
		{
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "type-ref-name", index)));
		}

		public SchemaString GetTypeRefName()
		{
			return this.GetTypeRefNameAt(0);
		}

		public void RemoveTypeRefNameAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "type-ref-name", index);
		}

		public void RemoveTypeRefName()
		{
			while (this.HasTypeRefName())
			{
				this.RemoveTypeRefNameAt(0);
			}
		}

		public void AddTypeRefName(SchemaString newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "type-ref-name", newValue.ToString());
		}

		public void InsertTypeRefNameAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "type-ref-name", index, newValue.ToString());
		}

		public void ReplaceTypeRefNameAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "type-ref-name", index, newValue.ToString());
		}

		public int GetCardinalityMinCount()
		{
			// Cardinality is optional, with bounds 0 to 1.
			return 0;
		}

		public int GetCardinalityMaxCount()
		{
			return 1;
		}

		public int GetCardinalityCount()
		{
			return this.DomChildCount(Node.NodeType.Attribute, "", "cardinality");
		}

		public bool HasCardinality()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "cardinality");
		}

		public SpecCardinality GetCardinalityAt(int index)
		{
			// The raw text is parsed by SpecCardinality's string constructor. The Add, Insert and
			// Replace methods below write it back through ToString, so the value round-trips as
			// text.
			return new SpecCardinality(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "cardinality", index)));
		}

		public SpecCardinality GetCardinality()
		{
			return this.GetCardinalityAt(0);
		}

		public void RemoveCardinalityAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "cardinality", index);
		}

		public void RemoveCardinality()
		{
			while (this.HasCardinality())
			{
				this.RemoveCardinalityAt(0);
			}
		}

		public void AddCardinality(SpecCardinality newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "cardinality", newValue.ToString());
		}

		public void InsertCardinalityAt(SpecCardinality newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "cardinality", index, newValue.ToString());
		}

		public void ReplaceCardinalityAt(SpecCardinality newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "cardinality", index, newValue.ToString());
		}

		public int GetDefaultValueMinCount()
		{
			// default-value is optional and stored as plain text with no parsing.
			return 0;
		}

		public int GetDefaultValueMaxCount()
		{
			return 1;
		}

		public int GetDefaultValueCount()
		{
			return this.DomChildCount(Node.NodeType.Attribute, "", "default-value");
		}

		public bool HasDefaultValue()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "default-value");
		}

		public SchemaString GetDefaultValueAt(int index)
		{
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "default-value", index)));
		}

		public SchemaString GetDefaultValue()
		{
			return this.GetDefaultValueAt(0);
		}

		public void RemoveDefaultValueAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "default-value", index);
		}

		public void RemoveDefaultValue()
		{
			while (this.HasDefaultValue())
			{
				this.RemoveDefaultValueAt(0);
			}
		}

		public void AddDefaultValue(SchemaString newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "default-value", newValue.ToString());
		}

		public void InsertDefaultValueAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "default-value", index, newValue.ToString());
		}

		public void ReplaceDefaultValueAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "default-value", index, newValue.ToString());
		}

		public int GetSpecDescriptionMinCount()
		{
			// spec-description is optional and stored as plain text.
			return 0;
		}

		public int GetSpecDescriptionMaxCount()
		{
			return 1;
		}

		public int GetSpecDescriptionCount()
		{
			return this.DomChildCount(Node.NodeType.Attribute, "", "spec-description");
		}

		public bool HasSpecDescription()
		{
			return this.HasDomChild(Node.NodeType.Attribute, "", "spec-description");
		}

		public SchemaString GetSpecDescriptionAt(int index)
		{
			return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "spec-description", index)));
		}

		public SchemaString GetSpecDescription()
		{
			return this.GetSpecDescriptionAt(0);
		}

		public void RemoveSpecDescriptionAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Attribute, "", "spec-description", index);
		}

		public void RemoveSpecDescription()
		{
			while (this.HasSpecDescription())
			{
				this.RemoveSpecDescriptionAt(0);
			}
		}

		public void AddSpecDescription(SchemaString newValue)
		{
			this.AppendDomChild(Node.NodeType.Attribute, "", "spec-description", newValue.ToString());
		}

		public void InsertSpecDescriptionAt(SchemaString newValue, int index)
		{
			this.InsertDomChildAt(Node.NodeType.Attribute, "", "spec-description", index, newValue.ToString());
		}

		public void ReplaceSpecDescriptionAt(SchemaString newValue, int index)
		{
			this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "spec-description", index, newValue.ToString());
		}

		public int GetConditionMinCount()
		{
			return 1;
		}

		public int GetConditionMaxCount()
		{
			return 1;
		}

		public int GetConditionCount()
		{
			// Condition and allowed-value are namespaced child elements, not XML attributes. They
			// are counted and fetched with NodeType.Element and come back as wrapper objects
			// rather than parsed text.
			return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "condition");
		}

		public bool HasCondition()
		{
			return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "condition");
		}

		public SpecCondition GetConditionAt(int index)
		{
			// The SpecCondition is built from the child DOM node rather than from its text value.
			return new SpecCondition(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "condition", index));
		}

		public SpecCondition GetCondition()
		{
			return this.GetConditionAt(0);
		}

		public void RemoveConditionAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "condition", index);
		}

		public void RemoveCondition()
		{
			// Same index-0 removal loop as for the XML attributes, applied here to condition child
			// elements.
			while (this.HasCondition())
			{
				this.RemoveConditionAt(0);
			}
		}

		public void AddCondition(SpecCondition newValue)
		{
			// Element children are added with AppendDomElement, which takes the wrapper object
			// itself. The attribute setters above pass a string instead.
			this.AppendDomElement("http://www.modeler-vendor.example", "condition", newValue);
		}

		public void InsertConditionAt(SpecCondition newValue, int index)
		{
			this.InsertDomElementAt("http://www.modeler-vendor.example", "condition", index, newValue);
		}

		public void ReplaceConditionAt(SpecCondition newValue, int index)
		{
			this.ReplaceDomElementAt("http://www.modeler-vendor.example", "condition", index, newValue);
		}

		public int GetAllowedValueMinCount()
		{
			return 1;
		}

		public int GetAllowedValueMaxCount()
		{
			return 1;
		}

		public int GetAllowedValueCount()
		{
			return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "allowed-value");
		}

		public bool HasAllowedValue()
		{
			return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "allowed-value");
		}

		public SpecAllowedValue GetAllowedValueAt(int index)
		{
			// Builds a fresh SpecAllowedValue over the allowed-value child at this index, counted
			// among allowed-value children only.
			return new SpecAllowedValue(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "allowed-value", index));
		}

		public SpecAllowedValue GetAllowedValue()
		{
			return this.GetAllowedValueAt(0);
		}

		public void RemoveAllowedValueAt(int index)
		{
			this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "allowed-value", index);
		}

		public void RemoveAllowedValue()
		{
			while (this.HasAllowedValue())
			{
				this.RemoveAllowedValueAt(0);
			}
		}

		public void AddAllowedValue(SpecAllowedValue newValue)
		{
			// Passes the wrapper rather than a string, as with conditions.
			this.AppendDomElement("http://www.modeler-vendor.example", "allowed-value", newValue);
		}

		public void InsertAllowedValueAt(SpecAllowedValue newValue, int index)
		{
			this.InsertDomElementAt("http://www.modeler-vendor.example", "allowed-value", index, newValue);
		}

		public void ReplaceAllowedValueAt(SpecAllowedValue newValue, int index)
		{
			this.ReplaceDomElementAt("http://www.modeler-vendor.example", "allowed-value", index, newValue);
		}

	}

}
