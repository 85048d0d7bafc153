/*
 * Converts the compensation detail of a BPMN event to and from an XPDL ResultCompensation element.
 * The element refers to the compensated activity through an ActivityId attribute that holds its
 * external id. Import cannot resolve the reference at once, so it registers the element with the
 * relation updater. UpdateRelations later searches the finished model for the activity with that
 * id.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
  public class XPDLResultCompensation : XPDLElement , IRelationUpdatable
  {
    public XPDLResultCompensation(XPDLDocument document, bool isLoading) : base("ResultCompensation", document, isLoading) { }

    public void Update(BPMNEventDetail eventDetail)
    {
      UpdateActivity((BPMNElement)eventDetail.GetAttributeByName("ActivityRef").GetAttributeValue());
    }

    private void UpdateActivity(BPMNElement bpmnElement)
    {
      // A null reference or one to a non-activity removes ActivityId instead of leaving an old
      // value.
      if (bpmnElement is BPMNActivity)
      {
        SetAttribute("ActivityId", bpmnElement.GetExternalId());
      }
      else
      {
        RemoveAttribute("ActivityId");
      }
    }

    public void ImportTo(BPMNEvent bpmnEvent , XPDLRelationUpdater xpdlRelationUpdater)
    {
      // The event is switched to compensation only when it is not one already; the detail is then
      // set up by the overload.
      if (!bpmnEvent.IsEventTypeCompensation)
      {
        bpmnEvent.SetEventTypeCompensation();
      }
      ImportTo(bpmnEvent.GetEventDetail(), xpdlRelationUpdater);
    }

    public void ImportTo(BPMNEventDetail bpmnEventDetail, XPDLRelationUpdater xpdlRelationUpdater)
    {
      // Only the pairing is registered here; the activity reference is set later, in
      // UpdateRelations.
      xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnEventDetail);
      bpmnEventDetail.SetEventTypeCompensation();
    }

    #region IRelationUpdatable メンバ

    public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel)
    {
      if (bpmnAttrValue is BPMNEventDetail)
      {
        BPMNEventDetail bpmnEventDetail = (BPMNEventDetail)bpmnAttrValue;
        string activityId = GetAttribute("ActivityId");
        // The first activity whose external id matches wins. If none matches, ActivityRef is set
        // to null, so a dangling id yields no reference.
        foreach (BPMNElement bpmnElement in bpmnElementModel.Elements)
        {
          if (bpmnElement is BPMNActivity && bpmnElement.GetExternalId() == activityId)
          {
            bpmnEventDetail.GetAttributeByName("ActivityRef").SetAttributeValue(bpmnElement);
            return;
          }
        }
        bpmnEventDetail.GetAttributeByName("ActivityRef").SetAttributeValue(null);
      }
    }

    #endregion
  }
}
