using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    public class XPDLTriggerRule : XPDLElement
    {
        public XPDLTriggerRule(XPDLDocument document, bool isLoading)  : base(Constants.TriggerRule, document, isLoading)
        {
        }

        public void Update(BPMNEventDetail eventDetail)
        {
            // The cast fails if the condition reference holds any other attribute type. A null
            // value leaves RuleName unchanged.
            BPMNSupportingType conditionRef = (BPMNSupportingType)eventDetail.GetAttributeByName(XPDLConstants.ConditionRef).GetAttributeValue();
            if (conditionRef != null)
                SetAttribute(XPDLConstants.RuleName, 
                    conditionRef.GetAttributeByName(XPDLConstants.Name).GetStringAttributeValue());
        }

        public void ImportTo(BPMNEvent bpmnEvent)
        {
            // The event type changes only when it is not already conditional, so an existing
            // conditional setup is kept.
            if (!bpmnEvent.IsEventTypeConditional)
                bpmnEvent.SetEventTypeConditional();

            ImportTo(bpmnEvent.GetEventDetail());
        }

        public void ImportTo(BPMNEventDetail bpmnEventDetail)
        {
            // The detail is always forced to conditional before the rule name is copied.
            bpmnEventDetail.SetEventTypeConditional();

            BPMNSupportingType conditionRef = (BPMNSupportingType)bpmnEventDetail.GetAttributeByName(XPDLConstants.ConditionRef).GetAttributeValue();
            if (conditionRef != null)
                conditionRef.GetAttributeByName(XPDLConstants.Name).SetStringAttributeValue(GetAttribute(XPDLConstants.RuleName));
        }
    }
}
