/*
 * Keeps an XPDL TriggerIntermediateMultiple element in step with a list of BPMN event details, and
 * rebuilds that list from the element. Each supported detail type maps to one child name: Message
 * to TriggerResultMessage, Timer to TriggerTimer, Error to ResultError, Compensation to
 * ResultCompensation, Conditional to TriggerRule and Link to TriggerResultLink. Update creates or
 * refreshes the children for the types present and removes the rest. ImportTo clears the event's
 * detail attribute and adds one new detail for each child that exists.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    using System;
    using System.Collections.Generic;

    using PelvoLin.ProcessModeler.Core.ObjectModel;
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

    public class XPDLTriggerIntermediateMultiple : XPDLElement
    {

        /// <summary>
        /// Child element names that ChildNameOrder returns; these are exactly the six kinds that
        /// Update and ImportTo handle.
        /// </summary>
        private static string[] TriggerIntermediateMultipleChildNameOrder =
            new string[]
            {
                "TriggerResultMessage",
                "TriggerTimer",
                "ResultError",
                "ResultCompensation",
                "TriggerRule",
                "TriggerResultLink"
            };


        public XPDLTriggerIntermediateMultiple(XPDLDocument document, bool isLoading) :
            base("TriggerIntermediateMultiple", document, isLoading)
        { }


        protected override string[] ChildNameOrder
        {
            get { return TriggerIntermediateMultipleChildNameOrder; }
        }


        /// <summary>
        /// Each local records whether its kind was seen; after the loop, every kind still null has
        /// its child removed. Since each kind has one child, details Message A, Timer and Message B
        /// update the same TriggerResultMessage twice, A first and then B, plus one TriggerTimer.
        /// </summary>
        public void Update(List<BPMNEventDetail> bpmnEventDetails)
        {
            XPDLTriggerResultMessage triggerResultMessage = null;
            XPDLTriggerTimer triggerTimer = null;
            XPDLResultError resultError = null;
            XPDLResultCompensation resultCompensation = null;
            XPDLTriggerRule triggerRule = null;
            XPDLTriggerResultLink triggerResultLink = null;

            foreach (BPMNEventDetail eventDetail in bpmnEventDetails)
            {
                // A detail type outside the six names matches no branch and is dropped without
                // error. The ifs are independent, but the names differ, so at most one branch
                // applies to each detail.
                string eventDetailType =
                    eventDetail.GetAttributeByName("EventDetailType").
                    GetStringAttributeValue();

                if (eventDetailType.Equals("Message"))
                {
                    triggerResultMessage = MakeOrGetTriggerResultMessage();
                    triggerResultMessage.Update(eventDetail);
                }
                if (eventDetailType.Equals("Timer"))
                {
                    triggerTimer = MakeOrGetTriggerTimer();
                    triggerTimer.Update(eventDetail);
                }
                if (eventDetailType.Equals("Error"))
                {
                    resultError = MakeOrGetResultError();
                    resultError.Update(eventDetail);
                }
                if (eventDetailType.Equals("Compensation"))
                {
                    resultCompensation = MakeOrGetResultCompensation();
                    resultCompensation.Update(eventDetail);
                }
                if (eventDetailType.Equals("Conditional"))
                {
                    triggerRule = MakeOrGetTriggerRule();
                    triggerRule.Update(eventDetail);
                }
                if (eventDetailType.Equals("Link"))
                {
                    triggerResultLink = MakeOrGetTriggerResultLink();
                    triggerResultLink.Update(eventDetail);
                }
            }
            // An empty list reaches here with every local null, so all six children are removed.
            if (triggerResultMessage == null)
            {
                RemoveChildElement("TriggerResultMessage");
            }
            if (triggerTimer == null)
            {
                RemoveChildElement("TriggerTimer");
            }
            if (resultError == null)
            {
                RemoveChildElement("ResultError");
            }
            if (resultCompensation == null)
            {
                RemoveChildElement("ResultCompensation");
            }
            if (triggerRule == null)
            {
                RemoveChildElement("TriggerRule");
            }
            if (triggerResultLink == null)
            {
                RemoveChildElement("TriggerResultLink");
            }
        }


        /// <summary>
        /// The six accessors differ only in child name and cast type. Each cast relies on MakeOrGet
        /// returning the wrapper type that matches that name.
        /// </summary>
        public XPDLTriggerResultMessage MakeOrGetTriggerResultMessage()
        {
            return (XPDLTriggerResultMessage)MakeOrGet("TriggerResultMessage");
        }


        public XPDLTriggerTimer MakeOrGetTriggerTimer()
        {
            return (XPDLTriggerTimer)MakeOrGet("TriggerTimer");
        }


        public XPDLResultError MakeOrGetResultError()
        {
            return (XPDLResultError)MakeOrGet("ResultError");
        }


        public XPDLResultCompensation MakeOrGetResultCompensation()
        {
            return (XPDLResultCompensation)MakeOrGet("ResultCompensation");
        }


        public XPDLTriggerRule MakeOrGetTriggerRule()
        {
            return (XPDLTriggerRule)MakeOrGet("TriggerRule");
        }


        public XPDLTriggerResultLink MakeOrGetTriggerResultLink()
        {
            return (XPDLTriggerResultLink)MakeOrGet("TriggerResultLink");
        }


        /// <summary>
        /// Clearing first makes the import replace any details the event already had instead of
        /// appending to them. Details are added in the fixed order of the checks below, not in
        /// document order. A TriggerTimer placed before a TriggerResultMessage in the XML still
        /// yields the message detail first.
        /// </summary>
        public void ImportTo(BPMNEvent bpmnEvent, XPDLRelationUpdater xpdlRelationUpdater)
        {
            BPMNAttribute eventDetailAttr = bpmnEvent.GetEventDetailAttribute();

            eventDetailAttr.ClearAttributeValues();

            if (HasChildElement("TriggerResultMessage"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                // The new detail is attached to the attribute before the child fills it in, and
                // each block below follows the same order.
                eventDetailAttr.AddAttributeValue(eventDetail);

                MakeOrGetTriggerResultMessage().ImportTo(eventDetail);
            }
            if (HasChildElement("TriggerTimer"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                eventDetailAttr.AddAttributeValue(eventDetail);

                MakeOrGetTriggerTimer().ImportTo(eventDetail);
            }
            if (HasChildElement("ResultError"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                eventDetailAttr.AddAttributeValue(eventDetail);

                MakeOrGetResultError().ImportTo(eventDetail);
            }
            if (HasChildElement("ResultCompensation"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                eventDetailAttr.AddAttributeValue(eventDetail);

                // Only the compensation import receives the relation updater passed in by the
                // caller.
                MakeOrGetResultCompensation().ImportTo(eventDetail, xpdlRelationUpdater);
            }
            if (HasChildElement("TriggerRule"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                eventDetailAttr.AddAttributeValue(eventDetail);

                MakeOrGetTriggerRule().ImportTo(eventDetail);
            }
            if (HasChildElement("TriggerResultLink"))
            {
                BPMNEventDetail eventDetail = BPMNElementFactory.GetInstance().
                    CreateEventDetail();

                eventDetailAttr.AddAttributeValue(eventDetail);

                MakeOrGetTriggerResultLink().ImportTo(eventDetail);
            }
        }
    }
}
