/*
 * Maps the condition of a conditional BPMN event to an XPDL TriggerRule element and back. Only the
 * Name of the event detail's ConditionRef is carried, as the rule name attribute.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    public class XPDLTriggerRule : XPDLElement
    {
        public XPDLTriggerRule(XPDLDocument document, bool isLoading)  : base(XPDLConstants.ELEMENT_TRIGGER_RULE, document, isLoading)
        {
        }

        public void Update(BPMNEventDetail eventDetail)
        {
            BPMNSupportingType conditionRef = (BPMNSupportingType)eventDetail.GetAttributeByName("ConditionRef").GetAttributeValue();
            // Without a ConditionRef, the rule name attribute keeps whatever value it had before.
            if (conditionRef != null)
                SetAttribute(XPDLConstants.ATTRIBUTE_RULE_NAME, 
                    conditionRef.GetAttributeByName("Name").GetStringAttributeValue());
        }

        public void ImportTo(BPMNEvent bpmnEvent)
        {
            // The event is switched to conditional only if it is not already, and then its detail
            // is imported.
            if (!bpmnEvent.IsEventTypeConditional)
                bpmnEvent.SetEventTypeConditional();

            ImportTo(bpmnEvent.GetEventDetail());
        }

        public void ImportTo(BPMNEventDetail bpmnEventDetail)
        {
            // The detail is made conditional before its ConditionRef is read. With no
            // ConditionRef, the imported rule name is dropped.
            bpmnEventDetail.SetEventTypeConditional();

            BPMNSupportingType conditionRef = (BPMNSupportingType)bpmnEventDetail.GetAttributeByName("ConditionRef").GetAttributeValue();
            if (conditionRef != null)
                conditionRef.GetAttributeByName("Name").SetStringAttributeValue(GetAttribute(XPDLConstants.ATTRIBUTE_RULE_NAME));
        }
    }
}
