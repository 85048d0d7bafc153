/*
 * Reads and edits one supporting type held in an XML node, through the DOM helpers of the Node
 * base class. The type has a required name attribute, an optional spec-ref attribute and any
 * number of attribute child elements, which are wrapped as SpecAttribute. Every accessor names the
 * same node kind, namespace and local name, so a value added here is also found by the count, has
 * and get calls of its group.
 */
using System;
using System.Xml;
namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	public class SpecSupportingType:Node
	{
		public SpecSupportingType():base(){}
		public SpecSupportingType(XmlDocument doc):base(doc){}
		public SpecSupportingType(XmlNode node):base(node){}
		public SpecSupportingType(Node node):base(node){}
    /// <summary>
    /// Fixed bounds from the schema: exactly one name, so GetName reads index 0.
    /// </summary>
    public int GetNameMinCount(){return 1;}
    public int GetNameMaxCount(){return 1;}
    public int GetNameCount()
    {
      return DomChildCount(NodeType.Attribute,"","name");
    }
    public bool HasName()
    {
      return HasDomChild(NodeType.Attribute,"","name");
    }
    public SchemaString GetNameAt(int index)
    {
      // Wraps the text value of the indexed name attribute in a SchemaString; the index counts
      // from 0.
      return new SchemaString(GetDomNodeValue(GetDomChildAt(NodeType.Attribute,"","name",index)));
    }
    public SchemaString GetName()
    {
      return GetNameAt(0);
    }
    public void RemoveNameAt(int index)
    {
      RemoveDomChildAt(NodeType.Attribute,"","name",index);
    }
    public void RemoveName()
    {
      // Always removes index 0 and checks again, so the loop ends only when no name is left; with
      // one name it runs once.
      while(HasName()) 
      {
        RemoveNameAt(0);
      }
    }
    public void AddName(SchemaString newValue)
    {
      AppendDomChild(NodeType.Attribute,"","name",newValue.ToString());
    }
    public void InsertNameAt(SchemaString newValue, int index)
    {
      InsertDomChildAt(NodeType.Attribute,"","name",index,newValue.ToString());
    }
    public void ReplaceNameAt(SchemaString newValue, int index)
    {
      ReplaceDomChildAt(NodeType.Attribute,"","name",index,newValue.ToString());
    }
    /// <summary>
    /// The spec-ref attribute is optional: zero or one.
    /// </summary>
    public int GetSpecRefMinCount(){return 0;}
    public int GetSpecRefMaxCount(){return 1;}
    public int GetSpecRefCount()
    {
      return DomChildCount(NodeType.Attribute,"","spec-ref");
    }
    public bool HasSpecRef()
    {
      return HasDomChild(NodeType.Attribute,"","spec-ref");
    }
    public SchemaString GetSpecRefAt(int index)
    {
      return new SchemaString(GetDomNodeValue(GetDomChildAt(NodeType.Attribute,"","spec-ref",index)));
    }
    public SchemaString GetSpecRef()
    {
      return GetSpecRefAt(0);
    }
    public void RemoveSpecRefAt(int index)
    {
      RemoveDomChildAt(NodeType.Attribute,"","spec-ref",index);
    }
    public void RemoveSpecRef()
    {
      while(HasSpecRef()) 
      {
        RemoveSpecRefAt(0);
      }
    }
    public void AddSpecRef(SchemaString newValue)
    {
      AppendDomChild(NodeType.Attribute,"","spec-ref",newValue.ToString());
    }
    public void InsertSpecRefAt(SchemaString newValue, int index)
    {
      InsertDomChildAt(NodeType.Attribute,"","spec-ref",index,newValue.ToString());
    }
    public void ReplaceSpecRefAt(SchemaString newValue, int index)
    {
      ReplaceDomChildAt(NodeType.Attribute,"","spec-ref",index,newValue.ToString());
    }
    public int GetAttributeMinCount(){return 0;}
    /// <summary>
    /// int.MaxValue stands for no upper bound on attribute children.
    /// </summary>
    public int GetAttributeMaxCount(){return int.MaxValue;}
    public int GetAttributeCount()
    {
      return DomChildCount(NodeType.Element,"http://www.modeler-vendor.example","attribute");
    }
    public bool HasAttribute()
    {
      return HasDomChild(NodeType.Element,"http://www.modeler-vendor.example","attribute");
    }
    public SpecAttribute GetAttributeAt(int index)
    {
      return new SpecAttribute(GetDomChildAt(NodeType.Element,"http://www.modeler-vendor.example","attribute",index));
    }
    public SpecAttribute GetAttribute()
    {
      return GetAttributeAt(0);
    }
    /// <summary>
    /// Linear scan that returns the first child whose name equals the given string, with the
    /// case-sensitive ordinal == comparison; it returns null when no child matches or there are
    /// none. The count is read again on each pass.
    /// </summary>
    public SpecAttribute GetAttribute(string name)
    {
      SpecAttribute attrAttr = null;
      for(int i=0; i<GetAttributeCount(); i++) 
      {
        attrAttr = GetAttributeAt(i);
        if(attrAttr.GetName().ToString() == name) 
        {
          return attrAttr;
        }
      }
      return null;
    }
    public void RemoveAttributeAt(int index)
    {
      RemoveDomChildAt(NodeType.Element,"http://www.modeler-vendor.example","attribute",index);
    }
    public void RemoveAttribute()
    {
      while(HasAttribute()) 
      {
        RemoveAttributeAt(0);
      }
    }
    public void AddAttribute(SpecAttribute newValue)
    {
      // The new child goes under the same namespace and local name that the readers above use, so
      // GetAttributeCount grows by one.
      AppendDomElement("http://www.modeler-vendor.example","attribute",newValue);
    }
    public void InsertAttributeAt(SpecAttribute newValue,int index)
    {
      InsertDomElementAt("http://www.modeler-vendor.example","attribute",index,newValue);
    }
    public void ReplaceAttributeAt(SpecAttribute newValue,int index)
    {
      ReplaceDomElementAt("http://www.modeler-vendor.example","attribute",index,newValue);
    }
  }

}
