/*
 * Wraps a types container that holds three unbounded lists of child elements: element-type,
 * supporting-type and basic-type entries. Each list is exposed through its own wrapper class. For
 * each list the class offers count, index access, add, insert, replace and remove, all delegated
 * to Node's DOM helpers with the child's local name and namespace. Each list also has a lookup by
 * name that scans its children in document order and returns the first exact match, or null.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
    using System;
    using System.Xml;
    using PelvoLin.ProcessModeler.BPMNSpecification;

    public class SpecTypes : Node
    {
        // Constructors
        public SpecTypes()
            : base()
        {

        }

        public SpecTypes(XmlDocument doc)
            : base(doc)
        {

        }

        public SpecTypes(XmlNode node)
            : base(node)
        {

        }

        public SpecTypes(Node node)
            : base(node)
        {

        }

        // Get, Insert, Remove, Replace Methods
        public int GetElementTypeMinCount()
        {
            // Each of the three lists runs from zero up to Int32.MaxValue entries, so there is no
            // fixed upper bound. The bounds are only reported, never checked.
            return 0;
        }

        public int GetElementTypeMaxCount()
        {
            return Int32.MaxValue;
        }

        public int GetElementTypeCount()
        {
            // Counts only element-type children, so indices here skip any supporting-type or
            // basic-type entries placed among them.
            return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "element-type");
        }

        public bool HasElementType()
        {
            return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "element-type");
        }

        public SpecElementType GetElementTypeAt(int index)
        {
            // Builds a fresh SpecElementType over the child node each time. Its node constructor
            // is empty, so this read does not alter the XML.
            return new SpecElementType(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "element-type", index));
        }

        public SpecElementType GetElementType()
        {
            return this.GetElementTypeAt(0);
        }

        public SpecElementType GetElementType(string name)
        {
            SpecElementType ret = null;
            for (int i = 0; i < this.GetElementTypeCount(); ++i)
            {
                ret = this.GetElementTypeAt(i);
                // Exact, case-sensitive match on the name only. Unlike
                // SpecElementType.GetAttribute, no dotted or short form is tried.
                if (ret.GetName().ToString() == name)
                {
                    // The first match in document order is returned; duplicates later in the list
                    // are never seen.
                    return ret;
                }
            }
            // Returns null when no element type has this name, including when the list is empty.
            return null;
        }

        public void RemoveElementTypeAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "element-type", index);
        }

        public void RemoveElementType()
        {
            // Removes all element-type children one at a time from index 0, since each removal
            // shifts the rest down.
            while (this.HasElementType())
            {
                this.RemoveElementTypeAt(0);
            }
        }

        public void AddElementType(SpecElementType newValue)
        {
            // Add appends. Insert and Replace take an index counted among element-type children
            // only.
            this.AppendDomElement("http://www.modeler-vendor.example", "element-type", newValue);
        }

        public void InsertElementTypeAt(SpecElementType newValue, int index)
        {
            this.InsertDomElementAt("http://www.modeler-vendor.example", "element-type", index, newValue);
        }

        public void ReplaceElementTypeAt(SpecElementType newValue, int index)
        {
            this.ReplaceDomElementAt("http://www.modeler-vendor.example", "element-type", index, newValue);
        }

        // Get, Insert, Remove, Replace Methods
        public int GetSupportingTypeMinCount()
        {
            return 0;
        }

        public int GetSupportingTypeMaxCount()
        {
            return Int32.MaxValue;
        }

        public int GetSupportingTypeCount()
        {
            // Counts supporting-type children alone, separate from the other two lists.
            return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "supporting-type");
        }

        public bool HasSupportingType()
        {
            return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "supporting-type");
        }

        public SpecSupportingType GetSupportingTypeAt(int index)
        {
            return new SpecSupportingType(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "supporting-type", index));
        }

        public SpecSupportingType GetSupportingType()
        {
            return this.GetSupportingTypeAt(0);
        }

        public SpecSupportingType GetSupportingType(string name)
        {
            SpecSupportingType ret = null;
            for (int i = 0; i < this.GetSupportingTypeCount(); ++i)
            {
                ret = this.GetSupportingTypeAt(i);
                // Same first-match scan as the element-type lookup, over supporting-type children
                // only. A name that belongs to an element type or basic type does not match here.
                if (ret.GetName().ToString() == name)
                {
                    return ret;
                }
            }
            // Returns null when no supporting type matches.
            return null;
        }

        public void RemoveSupportingTypeAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "supporting-type", index);
        }

        public void RemoveSupportingType()
        {
            while (this.HasSupportingType())
            {
                // Index-0 removal loop, clearing every supporting-type child.
                this.RemoveSupportingTypeAt(0);
            }
        }

        public void AddSupportingType(SpecSupportingType newValue)
        {
            this.AppendDomElement("http://www.modeler-vendor.example", "supporting-type", newValue);
        }

        public void InsertSupportingTypeAt(SpecSupportingType newValue, int index)
        {
            this.InsertDomElementAt("http://www.modeler-vendor.example", "supporting-type", index, newValue);
        }

        public void ReplaceSupportingTypeAt(SpecSupportingType newValue, int index)
        {
            this.ReplaceDomElementAt("http://www.modeler-vendor.example", "supporting-type", index, newValue);
        }

        // Get, Insert, Remove, Replace Methods
        public int GetBasicTypeMinCount()
        {
            return 0;
        }

        public int GetBasicTypeMaxCount()
        {
            return Int32.MaxValue;
        }

        public int GetBasicTypeCount()
        {
            return this.DomChildCount(Node.NodeType.Element, "http://www.modeler-vendor.example", "basic-type");
        }

        public bool HasBasicType()
        {
            return this.HasDomChild(Node.NodeType.Element, "http://www.modeler-vendor.example", "basic-type");
        }

        public SpecBasicType GetBasicTypeAt(int index)
        {
            // Each call wraps the basic-type child at this index, counted among basic-type
            // children only.
            return new SpecBasicType(this.GetDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "basic-type", index));
        }

        public SpecBasicType GetBasicType()
        {
            return this.GetBasicTypeAt(0);
        }

        public SpecBasicType GetBasicType(string name)
        {
            SpecBasicType ret = null;
            for (int i = 0; i < this.GetBasicTypeCount(); ++i)
            {
                ret = this.GetBasicTypeAt(i);
                // Exact name comparison, as in the other two lookups.
                if (ret.GetName().ToString() == name)
                {
                    return ret;
                }
            }
            // Returns null when no basic type carries the name.
            return null;
        }

        public void RemoveBasicTypeAt(int index)
        {
            this.RemoveDomChildAt(Node.NodeType.Element, "http://www.modeler-vendor.example", "basic-type", index);
        }

        public void RemoveBasicType()
        {
            while (this.HasBasicType())
            {
                // Index-0 removal loop, clearing every basic-type child.
                this.RemoveBasicTypeAt(0);
            }
        }

        public void AddBasicType(SpecBasicType newValue)
        {
            this.AppendDomElement("http://www.modeler-vendor.example", "basic-type", newValue);
        }

        public void InsertBasicTypeAt(SpecBasicType newValue, int index)
        {
            this.InsertDomElementAt("http://www.modeler-vendor.example", "basic-type", index, newValue);
        }

        public void ReplaceBasicTypeAt(SpecBasicType newValue, int index)
        {
            this.ReplaceDomElementAt("http://www.modeler-vendor.example", "basic-type", index, newValue);
        }

    }

}
