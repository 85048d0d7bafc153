/*
 * Keeps an XPDL Event element that holds the one child matching the kind of a BPMN event, and
 * reads that child back. Update creates or refreshes StartEvent, IntermediateEvent or EndEvent and
 * removes the other two, so an event whose kind changed does not keep its old child. The static
 * helpers turn a BPMN event or event detail into the XPDL trigger or result name.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
    using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

    public class XPDLEvent : XPDLElement
    {
        public XPDLEvent(XPDLDocument document, bool isLoading)
            : base("Event", document, isLoading)
        {
        }

        /// <summary>
        /// Each of the three checks runs independently. For example, an event that was a start
        /// event and is now an end event loses StartEvent and gains EndEvent in one call.
        /// </summary>
        public void Update(BPMNEvent bpmnEvent)
        {
            if (bpmnEvent is BPMNStartEvent)
            {
                this.MakeOrGetStartEvent().Update((BPMNStartEvent)bpmnEvent);
            }
            else
            {
                this.RemoveChildElement("StartEvent");
            }
            if (bpmnEvent is BPMNIntermediateEvent)
            {
                this.MakeOrGetIntermediateEvent().Update((BPMNIntermediateEvent)bpmnEvent);
            }
            else
            {
                this.RemoveChildElement("IntermediateEvent");
            }
            if (bpmnEvent is BPMNEndEvent)
            {
                this.MakeOrGetEndEvent().Update((BPMNEndEvent)bpmnEvent);
            }
            else
            {
                this.RemoveChildElement("EndEvent");
            }
        }

        /// <summary>
        /// None and Multiple are decided on the event itself before its detail is consulted.
        /// </summary>
        public static string EventDetailTypeToXpdl(BPMNEvent bpmnEvent)
        {
            if (bpmnEvent.IsEventTypeNone)
            {
                return "None";
            }
            else if (bpmnEvent.IsEventTypeMultiple)
            {
                return "Multiple";
            }
            else
            {
                return EventDetailTypeToXpdl(bpmnEvent.GetEventDetail());
            }
        }

        /// <summary>
        /// Names pass through unchanged except Conditional, which becomes Rule; any unrecognized
        /// detail type yields Message.
        /// </summary>
        public static string EventDetailTypeToXpdl(BPMNEventDetail bpmnEventDetail)
        {
            switch (bpmnEventDetail.EventDetailType)
            {
                case "Message":
                    return "Message";

                case "Timer":
                    return "Timer";

                case "Error":
                    return "Error";

                case "Conditional":
                    return "Rule";

                case "Link":
                    return "Link";

                case "Compensation":
                    return "Compensation";

                case "Cancel":
                    return "Cancel";

                case "Terminate":
                    return "Terminate";

                default:
                    return "Message";
            }
        }

        public XPDLStartEvent MakeOrGetStartEvent()
        {
            return (XPDLStartEvent)this.MakeOrGet("StartEvent");
        }

        public XPDLIntermediateEvent MakeOrGetIntermediateEvent()
        {
            return (XPDLIntermediateEvent)this.MakeOrGet("IntermediateEvent");
        }

        public XPDLEndEvent MakeOrGetEndEvent()
        {
            return (XPDLEndEvent)this.MakeOrGet("EndEvent");
        }

        /// <summary>
        /// Each branch needs the matching child to be present already. A kind mismatch, or an Event
        /// with no child, returns false without calling any MakeOrGet method. The start event
        /// import is given no relation updater.
        /// </summary>
        public bool ImportTo(BPMNEvent bpmnEvent, XPDLRelationUpdater xpdlRelationUpdater)
        {
            if (bpmnEvent is BPMNStartEvent && this.HasChildElement("StartEvent"))
            {
                return this.MakeOrGetStartEvent().ImportTo((BPMNStartEvent)bpmnEvent);
            }
            else if (bpmnEvent is BPMNIntermediateEvent && this.HasChildElement("IntermediateEvent"))
            {
                return this.MakeOrGetIntermediateEvent().ImportTo((BPMNIntermediateEvent)bpmnEvent, xpdlRelationUpdater);
            }
            else if (bpmnEvent is BPMNEndEvent && this.HasChildElement("EndEvent"))
            {
                return this.MakeOrGetEndEvent().ImportTo((BPMNEndEvent)bpmnEvent, xpdlRelationUpdater);
            }
            else
            {
                return false;
            }
        }
    }
}
