using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
  /// <summary>
  /// A section based on a BPMN object, to shows its system defined attributes in PropertyGrid.
  /// </summary>
  public class SystemDefinedSection : BPMNObjectSection
  {
    /// <summary>
    /// Creates new section based on a BPMN object.
    /// </summary>
    /// <param name="bpmnObject">BPMN object</param>
    /// <param name="userView">user view</param>
    public SystemDefinedSection(BPMNObject bpmnObject, UserView userView)
      : base(bpmnObject,
      CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.systemdefinedattributes"),
      userView)
    {
    }

    /// <summary>
    /// Gets child attributes of this section, which consists of
    /// system defined attributes.
    /// </summary>
    protected override ICollection GetAttributes()
    {
      return BpmnObject.GetSystemDefinedAttributesCollection();
    }

    /// <summary>
    /// Removes an attribute node
    /// </summary>
    /// <param name="attributeNode">attribute to be removed</param>
    /// <returns></returns>
    public override bool ANRemoveNode(AttributeNode attributeNode)
    {
      // Membership is checked against the object's own collection first, so a node from another
      // object or section returns false and the cast below only runs on a member.
      if (BpmnObject.GetSystemDefinedAttributesCollection().Contains(attributeNode))
      {
        // Removing it from the object also drops it from this section, since the children are read
        // again from the object.
        BpmnObject.RemoveSystemDefinedAttribute(
          (SystemDefinedAttribute)attributeNode);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Checks if an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <returns></returns>
    public override bool IsInUserView(AttributeNode attributeNode)
    {
      // Nodes that are not SystemDefinedAttribute always count as in the view, so they show in
      // both modes.
      return (!(attributeNode is SystemDefinedAttribute) ||
        UserView.IsSystemDefinedAttributeInUserView((SystemDefinedAttribute)attributeNode));
    }

    /// <summary>
    /// Sets whether an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <param name="userView"></param>
    public override void SetUserView(AttributeNode attributeNode, bool userView)
    {
      // Nodes of any other type are ignored without error.
      if (attributeNode is SystemDefinedAttribute)
      {
        UserView.SetUserViewForSystemDefinedAttribute(
          (SystemDefinedAttribute)attributeNode, userView);
      }
    }
  }
}
