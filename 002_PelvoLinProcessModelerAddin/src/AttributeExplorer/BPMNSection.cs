using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
  /// <summary>
  /// A section based on a BPMN object, to shows its BPMN attributes in PropertyGrid.
  /// </summary>
  public class BPMNSection : BPMNObjectSection
  {
    /// <summary>
    /// Creates new BPMN attribute section using specified BPMN object.
    /// </summary>
    /// <param name="bpmnObject">BPMN object</param>
    /// <param name="userView">user view</param>
    public BPMNSection(BPMNObject bpmnObject, UserView userView)
      : base(bpmnObject,
      CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.bpmnattributes"),
      userView)
    {
    }

    /// <summary>
    /// Gets attributes from BPMN object
    /// </summary>
    /// <returns></returns>
    protected override ICollection GetAttributes()
    {
      // Takes the plain attributes collection, not the system-defined or user-defined ones, which
      // the sibling sections list.
      return BpmnObject.GetAttributesCollection();
    }

    /// <summary>
    /// Removes an attribute node
    /// </summary>
    /// <param name="attributeNode">attribute to be removed</param>
    /// <returns></returns>
    public override bool ANRemoveNode(AttributeNode attributeNode)
    {
      if (attributeNode is BPMNAttribute)
      {
        BPMNAttribute bpmnObj = (BPMNAttribute)attributeNode;
        // Only an optional single-valued string attribute that currently holds exactly one value
        // is emptied; any other cardinality, type or value count is refused with false.
        if (bpmnObj.Cardinality.Max == 1 && bpmnObj.Cardinality.Min == 0 &&
          bpmnObj.GetAttributeValuesCollection().Count == 1 &&
          bpmnObj.Type == BPMNSpecification.BPMNType.STRING)
        {
          // The attribute stays on the object with its values cleared, rather than being taken off
          // the object.
          bpmnObj.ClearAttributeValues();
          return true;
        }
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
      // Nodes that are not BPMNAttribute always count as in the view, so they show in both modes.
      return (!(attributeNode is BPMNAttribute) ||
        UserView.IsBPMNAttributeInUserView((BPMNAttribute)attributeNode));
    }

    /// <summary>
    /// Sets whether an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <param name="userView"></param>
    public override void SetUserView(AttributeNode attributeNode, bool userView)
    {
      // Nodes of any other type are ignored without error.
      if (attributeNode is BPMNAttribute)
      {
        UserView.SetUserViewForBPMNAttribute((
          BPMNAttribute)attributeNode, userView);
      }
    }
  }
}
