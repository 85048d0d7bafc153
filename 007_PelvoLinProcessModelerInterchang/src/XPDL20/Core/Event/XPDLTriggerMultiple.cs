/*
 * Maps between a BPMN event's list of event details and an XPDL TriggerMultiple element with up to
 * four child triggers: message, timer, rule and link. Update makes or reuses one child per detail
 * type it finds, then removes the children whose type did not occur, so the element mirrors the
 * current details. ImportTo goes the other way: it clears the event's detail attribute and adds
 * one new detail per child present. ChildNameOrder supplies the fixed sequence of the four child
 * names to the base element.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    public class XPDLTriggerMultiple: XPDLElement
    {
        public XPDLTriggerMultiple(XPDLDocument document, bool isLoading)
            : base("TriggerMultiple", document, isLoading)
        {}

        private static string[] TriggerMultipleChildNameOrder = new string[] {"TriggerResultMessage", "TriggerTimer", "TriggerRule", "TriggerResultLink"};

        protected override string[] ChildNameOrder
		{
			get { return TriggerMultipleChildNameOrder; }
		}

        public void Update(List<BPMNEventDetail> bpmnEventDetails)
        {
            XPDLTriggerResultMessage xpdlTriggerResultMessage = null;
            XPDLTriggerTimer xpdlTriggerTimer = null;
            XPDLTriggerRule xpdlTriggerRule = null;
            XPDLTriggerResultLink xpdlTriggerResultLink = null;
            string eventType;

            // Each detail is dispatched on its EventDetailType string using exact, case-sensitive
            // matches. Message, Timer, Conditional and Link map to the four children, and any
            // other type is skipped. Two details of the same type reach the same child, which is
            // updated once per detail in list order.
            foreach (BPMNEventDetail bpmnEventDetail in bpmnEventDetails)
            {
                eventType = bpmnEventDetail.GetAttributeByName("EventDetailType").GetStringAttributeValue();
                if (eventType.Equals("Message") == true)
                {
                    xpdlTriggerResultMessage = MakeOrGetTriggerResultMessage();
                    xpdlTriggerResultMessage.Update(bpmnEventDetail);
                }
                if (eventType.Equals("Timer") == true)
                {
                    xpdlTriggerTimer = MakeOrGetTriggerTimer();
                    xpdlTriggerTimer.Update(bpmnEventDetail);
                }
                if (eventType.Equals("Conditional") == true)
                {
                    xpdlTriggerRule = MakeOrGetTriggerRule();
                    xpdlTriggerRule.Update(bpmnEventDetail);
                }
                if (eventType.Equals("Link") == true)
                {
                    xpdlTriggerResultLink = MakeOrGetTriggerResultLink();
                    xpdlTriggerResultLink.Update(bpmnEventDetail);
                }
            }

            // A local that is still null means no detail of that type appeared, so any child left
            // from an earlier update is removed. Example: details Message and Timer leave
            // TriggerRule and TriggerResultLink removed, and an empty list removes all four.
            if (xpdlTriggerResultMessage == null)
            {
                RemoveChildElement("TriggerResultMessage");
            }
            if (xpdlTriggerTimer == null)
            {
                RemoveChildElement("TriggerTimer");
            }
            if (xpdlTriggerRule == null)
            {
                RemoveChildElement("TriggerRule");
            }
            if (xpdlTriggerResultLink == null)
            {
                RemoveChildElement("TriggerResultLink");
            }
        }
        public XPDLTriggerResultMessage MakeOrGetTriggerResultMessage()
        {
            return (XPDLTriggerResultMessage)MakeOrGet("TriggerResultMessage");
        }

        public XPDLTriggerTimer MakeOrGetTriggerTimer()
        {
            return (XPDLTriggerTimer)MakeOrGet("TriggerTimer");
        }

        public XPDLTriggerRule MakeOrGetTriggerRule()
        {
            return (XPDLTriggerRule)MakeOrGet("TriggerRule");
        }

        public XPDLTriggerResultLink MakeOrGetTriggerResultLink()
        {
            return (XPDLTriggerResultLink)MakeOrGet("TriggerResultLink");
        }

        public void ImportTo(BPMNEvent bpmnEvent)
        {
            BPMNAttribute eventDetails = bpmnEvent.GetEventDetailAttribute();
            // Clearing first means details that were on the event before the import are replaced,
            // not merged.
            eventDetails.ClearAttributeValues();

            // Details are rebuilt in the fixed order message, timer, rule, link, one per child
            // present. Because the child exists, MakeOrGet returns it instead of creating one.
            // Each detail is added to the attribute before it is filled.
            if (HasChildElement("TriggerResultMessage") == true)
            {
                BPMNEventDetail bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetails.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerResultMessage().ImportTo(bpmnEventDetail);
            }
            if (HasChildElement("TriggerTimer") == true)
            {
                BPMNEventDetail bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetails.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerTimer().ImportTo(bpmnEventDetail);
            }
            if (HasChildElement("TriggerRule") == true)
            {
                BPMNEventDetail bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetails.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerRule().ImportTo(bpmnEventDetail);
            }
            if (HasChildElement("TriggerResultLink") == true)
            {
                BPMNEventDetail bpmnEventDetail = BPMNElementFactory.GetInstance().CreateEventDetail();
                eventDetails.AddAttributeValue(bpmnEventDetail);
                MakeOrGetTriggerResultLink().ImportTo(bpmnEventDetail);
            }
        }
    }
}
