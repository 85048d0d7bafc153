using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
  /// <summary>
  /// A section based on a BPMN object, to shows its user defined attributes in PropertyGrid.
  /// </summary>
  public class UserDefinedSection : BPMNObjectSection
  {
    /// <summary>
    /// Creates new UserDefinedSection using specified BPMN object.
    /// </summary>
    /// <param name="bpmnObject">BPMN object</param>
    /// <param name="userView">user view</param>
    public UserDefinedSection(BPMNObject bpmnObject, UserView userView)
      : base(bpmnObject,
      CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.userdefinedattributes"),
      userView)
    {
    }

    /// <summary>
    /// Specify whether child nodes can be added
    /// </summary>
    public override bool ANCanAddNodes
    {
      get
      {
        // Repository elements take no new attributes through this section.
        return !BpmnObject.IsRepositoryElement;
      }
    }

    /// <summary>
    /// Specify whether child nodes can be removed
    /// </summary>
    public bool ANCanRemoveNodes
    {
      get
      {
        //BpmnO from repository should not allow to remove attribute.
        return ANNodes != null && ANNodes.Count > 0 && !BpmnObject.IsRepositoryElement;
      }
    }

    /// <summary>
    /// Adds an attribute node
    /// </summary>
    /// <param name="attributeNode">attribute to be added</param>
    /// <returns></returns>
    public override bool ANAddNode(AttributeNode attributeNode)
    {
      // Names must be unique on the object: a second attribute with an existing name is refused
      // and false is returned.
      if (attributeNode is UserDefinedAttribute &&
            BpmnObject.GetUserDefinedAttributeByName(attributeNode.ANName) == null)
      {
        BpmnObject.AddUserDefinedAttribute((UserDefinedAttribute)attributeNode);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Removes an attribute node
    /// </summary>
    /// <param name="attributeNode">attribute to be removed</param>
    /// <returns></returns>
    public override bool ANRemoveNode(AttributeNode attributeNode)
    {
      // Checked against the object's collection first, so a node not on this object returns false
      // and the cast runs only on a member.
      if (BpmnObject.GetUserDefinedAttributesCollection().Contains(attributeNode))
      {
        // This method does not itself check IsRepositoryElement; that check is made only in
        // ANCanRemoveNodes.
        BpmnObject.RemoveUserDefinedAttribute((UserDefinedAttribute)attributeNode);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Gets child attributes of this section, which consists of
    /// user defined attributes.
    /// </summary>
    protected override ICollection GetAttributes()
    {
      return BpmnObject.GetUserDefinedAttributesCollection();
    }

    /// <summary>
    /// Checks if an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <returns></returns>
    public override bool IsInUserView(AttributeNode attributeNode)
    {
      // Nodes that are not UserDefinedAttribute always count as in the view, so they show in both
      // modes.
      return (!(attributeNode is UserDefinedAttribute) ||
        UserView.IsUserDefinedAttributeInUserView((UserDefinedAttribute)attributeNode));
    }

    /// <summary>
    /// Sets whether an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <param name="userView"></param>
    public override void SetUserView(AttributeNode attributeNode, bool userView)
    {
      // Nodes of any other type are ignored without error.
      if (attributeNode is UserDefinedAttribute)
      {
        UserView.SetUserViewForUserDefinedAttribute(
          (UserDefinedAttribute)attributeNode, userView);
      }
    }
  }
}
