/*
 * Copies the categories of a BPMN object to Category children of an XPDL element and back. Export
 * rebuilds every child from the attribute's values, and import replaces the attribute's values
 * with the children. Only the category names carry over in both directions.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
  public class XPDLCategories : XPDLElement
  {
    public XPDLCategories(XPDLDocument document, bool isLoading)
      : base("Categories", document, isLoading) {}

    public void Update(BPMNAttribute bpmnCategories)
    {
      // Old Category children are removed first, so repeated updates do not pile up.
      RemoveChildElementsByName("Category");
      string pid = bpmnCategories.OwnerBPMNObject.GetExternalId();
      int idCount = 1;
      foreach (BPMNSupportingType bpmnCategory in bpmnCategories.GetAttributeValuesCollection())
      {
        string name = bpmnCategory.GetAttributeByName("Name").GetStringAttributeValue();
        // Ids are the owner's external id indexed from 1 in value order; the third category, for
        // example, gets index 3.
        AppendChild(new XPDLCategory(XmlElementWrapper.MakeIndexedId(pid, idCount), name, XpdlDocument));
        idCount++;
      }
    }

    public bool ImportTo(BPMNAttribute bpmnCategories)
    {
      // Existing values are cleared and replaced in child order, with names copied but category
      // ids dropped; the method always returns true.
      bpmnCategories.ClearAttributeValues();
      foreach (XPDLCategory xpdlCategory in GetChildElements("Category"))
      {
        BPMNSupportingType bpmnCategory = BPMNElementFactory.GetInstance().CreateSupporingType("Category");
        bpmnCategory.GetAttributeByName("Name").SetStringAttributeValue(xpdlCategory.NameAttr);
        bpmnCategories.AddAttributeValue(bpmnCategory);
      }
      return true;
    }
  }
}
