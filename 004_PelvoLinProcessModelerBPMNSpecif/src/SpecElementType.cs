/*
 * Wraps an element-type element. Its own XML attributes (name, base-type-ref-name, spec-ref,
 * spec-description) are read and written as text, and any number of base-condition and attribute
 * child elements are exposed as SpecBaseCondition and SpecAttribute wrappers. SpecAttribute's node
 * constructor reads this element's name from the parent node, so the name stored here becomes the
 * prefix of every attribute child's qualified name. GetAttribute(string) searches the attribute
 * children by either qualified or simple name. Creating each wrapper along the way may rewrite
 * that child's name in the XML.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
    using System;
    using System.Xml;
    using PelvoLin.ProcessModeler.BPMNSpecification;

    public class SpecElementType : Node
    {
        // Constructors
        public SpecElementType()
            : base()
        {

        }

        public SpecElementType(XmlDocument doc)
            : base(doc)
        {

        }

        public SpecElementType(XmlNode node)
            : base(node)
        {

        }

        public SpecElementType(Node node)
            : base(node)
        {

        }

        // Get, Insert, Remove, Replace Methods
        public int GetNameMinCount()
        {
            // Name is required exactly once. The other three XML attributes are optional with an
            // upper bound of one, and these constants are not checked by the setters.
            return 1;
        }

        public int GetNameMaxCount()
        {
            return 1;
        }

        public int GetNameCount()
        {
            // Counts the no-namespace "name" XML attribute.
            return this.DomChildCount(Node.NodeType.Attribute, "", "name");
        }

        public bool HasName()
        {
            return this.HasDomChild(Node.NodeType.Attribute, "", "name");
        }

        public SchemaString GetNameAt(int index)
        {
            return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "name", index)));
        }

        public SchemaString GetName()
        {
            // This value is what SpecAttribute places before each attribute child's own name when
            // it qualifies that name.
            return this.GetNameAt(0);
        }

        public void RemoveNameAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Attribute, "", "name", index);
        }

        public void RemoveName()
        {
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

        /// <summary>
        /// Changes only this XML attribute. Attribute children that were already qualified keep
        /// their old prefix, and later wrappers leave them alone because they already contain a
        /// dot.
        /// </summary>
        public void ReplaceNameAt(SchemaString newValue, int index)
        {
            this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "name", index, newValue.ToString());
        }

        public int GetBaseTypeRefNameMinCount()
        {
            // base-type-ref-name is optional and held as plain text.
            return 0;
        }

        public int GetBaseTypeRefNameMaxCount()
        {
            return 1;
        }

        public int GetBaseTypeRefNameCount()
        {
            return this.DomChildCount(Node.NodeType.Attribute, "", "base-type-ref-name");
        }

        public bool HasBaseTypeRefName()
        {
            return this.HasDomChild(Node.NodeType.Attribute, "", "base-type-ref-name");
        }

        public SchemaString GetBaseTypeRefNameAt(int index)
        {
            return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "base-type-ref-name", index)));
        }

        public SchemaString GetBaseTypeRefName()
        {
            return this.GetBaseTypeRefNameAt(0);
        }

        public void RemoveBaseTypeRefNameAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Attribute, "", "base-type-ref-name", index);
        }

        public void RemoveBaseTypeRefName()
        {
            // Removes at index 0 until none is left.
            while (this.HasBaseTypeRefName())
            {
                this.RemoveBaseTypeRefNameAt(0);
            }
        }

        public void AddBaseTypeRefName(SchemaString newValue)
        {
            this.AppendDomChild(Node.NodeType.Attribute, "", "base-type-ref-name", newValue.ToString());
        }

        public void InsertBaseTypeRefNameAt(SchemaString newValue, int index)
        {
            this.InsertDomChildAt(Node.NodeType.Attribute, "", "base-type-ref-name", index, newValue.ToString());
        }

        public void ReplaceBaseTypeRefNameAt(SchemaString newValue, int index)
        {
            this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "base-type-ref-name", index, newValue.ToString());
        }

        public int GetSpecRefMinCount()
        {
            // spec-ref is optional and held as plain text.
            return 0;
        }

        public int GetSpecRefMaxCount()
        {
            return 1;
        }

        public int GetSpecRefCount()
        {
            return this.DomChildCount(Node.NodeType.Attribute, "", "spec-ref");
        }

        public bool HasSpecRef()
        {
            return this.HasDomChild(Node.NodeType.Attribute, "", "spec-ref");
        }

        public SchemaString GetSpecRefAt(int index)
        {
            return new SchemaString(Node.GetDomNodeValue(this.GetDomChildAt(Node.NodeType.Attribute, "", "spec-ref", index)));
        }

        public SchemaString GetSpecRef()
        {
            return this.GetSpecRefAt(0);
        }

        public void RemoveSpecRefAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Attribute, "", "spec-ref", index);
        }

        public void RemoveSpecRef()
        {
            while (this.HasSpecRef())
            {
                this.RemoveSpecRefAt(0);
            }
        }

        public void AddSpecRef(SchemaString newValue)
        {
            this.AppendDomChild(Node.NodeType.Attribute, "", "spec-ref", newValue.ToString());
        }

        public void InsertSpecRefAt(SchemaString newValue, int index)
        {
            this.InsertDomChildAt(Node.NodeType.Attribute, "", "spec-ref", index, newValue.ToString());
        }

        public void ReplaceSpecRefAt(SchemaString newValue, int index)
        {
            this.ReplaceDomChildAt(Node.NodeType.Attribute, "", "spec-ref", index, newValue.ToString());
        }

        public int GetSpecDescriptionMinCount()
        {
            // spec-description is optional and held as plain text.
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

        // Get, Insert, Remove, Replace Methods
        public int GetBaseConditionMinCount()
        {
            // Base conditions may be absent or repeated. Int32.MaxValue is returned as the upper
            // bound, so there is no fixed limit.
            return 0;
        }

        public int GetBaseConditionMaxCount()
        {
            return Int32.MaxValue;
        }

        public int GetBaseConditionCount()
        {
            // Counts only base-condition children in the namespace, so indices here skip any
            // attribute children placed between them.
            return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "base-condition");
        }

        public bool HasBaseCondition()
        {
            return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "base-condition");
        }

        public SpecBaseCondition GetBaseConditionAt(int index)
        {
            // Each call builds a fresh SpecBaseCondition over the base-condition child at this
            // index.
            return new SpecBaseCondition(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "base-condition", index));
        }

        public SpecBaseCondition GetBaseCondition()
        {
            return this.GetBaseConditionAt(0);
        }

        public void RemoveBaseConditionAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "base-condition", index);
        }

        public void RemoveBaseCondition()
        {
            // Removes every base-condition child one at a time from index 0.
            while (this.HasBaseCondition())
            {
                this.RemoveBaseConditionAt(0);
            }
        }

        public void AddBaseCondition(SpecBaseCondition newValue)
        {
            // Appends the wrapper as a new base-condition child element.
            this.AppendDomElement("http://www.modeler-vendor.example", "base-condition", newValue);
        }

        public void InsertBaseConditionAt(SpecBaseCondition newValue, int index)
        {
            this.InsertDomElementAt("http://www.modeler-vendor.example", "base-condition", index, newValue);
        }

        public void ReplaceBaseConditionAt(SpecBaseCondition newValue, int index)
        {
            this.ReplaceDomElementAt("http://www.modeler-vendor.example", "base-condition", index, newValue);
        }

        // Get, Insert, Remove, Replace Methods
        public int GetAttributeMinCount()
        {
            return 0;
        }

        public int GetAttributeMaxCount()
        {
            // Attribute children are also unbounded above.
            return Int32.MaxValue;
        }

        public int GetAttributeCount()
        {
            return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "attribute");
        }

        public bool HasAttribute()
        {
            return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "attribute");
        }

        public SpecAttribute GetAttributeAt(int index)
        {
            // Building the SpecAttribute runs its node constructor. That constructor qualifies the
            // child's name with this element's name if it has no dot yet and writes it back, so
            // even a read here can change the XML.
            return new SpecAttribute(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "attribute", index));
        }

        public SpecAttribute GetAttribute()
        {
            return this.GetAttributeAt(0);
        }

        public SpecAttribute GetAttribute(string name)
        {
            SpecAttribute ret = null;
            // Linear scan over attribute children in document order. The count is re-read on every
            // pass.
            for (int i = 0; i < this.GetAttributeCount(); ++i)
            {
                ret = this.GetAttributeAt(i);
                // Matches either form of the name. For an element "Task" with a child named
                // "Priority", both "Task.Priority" and "Priority" find it, because GetAttributeAt
                // has already qualified the child. The == comparison is ordinal and
                // case-sensitive.
                if (ret.GetName().ToString() == name ||
                    ret.GetSimpleName().ToString() == name)
                {
                    // The first match wins, so later children with the same name are never
                    // reached.
                    return ret;
                }
            }
            // Returns null rather than throwing when nothing matches, including when there are no
            // attribute children at all.
            return null;
        }

        public void RemoveAttributeAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "attribute", index);
        }

        public void RemoveAttribute()
        {
            // Removes every attribute child one at a time from index 0.
            while (this.HasAttribute())
            {
                this.RemoveAttributeAt(0);
            }
        }

        public void AddAttribute(SpecAttribute newValue)
        {
            this.AppendDomElement("http://www.modeler-vendor.example", "attribute", newValue);
        }

        public void InsertAttributeAt(SpecAttribute newValue, int index)
        {
            this.InsertDomElementAt("http://www.modeler-vendor.example", "attribute", index, newValue);
        }

        public void ReplaceAttributeAt(SpecAttribute newValue, int index)
        {
            this.ReplaceDomElementAt("http://www.modeler-vendor.example", "attribute", index, newValue);
        }

    }

}
