/*
 * Converts between a BPMN start event and an XPDL StartEvent element in both directions. Update
 * writes the Trigger attribute, then for each trigger kind either updates the matching child
 * element or removes it, so stale children from a previous event type do not remain. ImportTo
 * reads Trigger and hands the event to the child element for that trigger value, returning false
 * when the value is not recognised.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;


namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
    public class XPDLStartEvent : XPDLElement
    {
        public XPDLStartEvent(XPDLDocument document, Boolean isLoading)
            : base("StartEvent", document, isLoading)
        {
        }

        public void Update(BPMNStartEvent bpmnStartEvent)
        {
            // The Trigger value is derived from the event's detail type by
            // XPDLEvent.EventDetailTypeToXpdl.
            this.SetAttribute("Trigger", XPDLEvent.EventDetailTypeToXpdl(bpmnStartEvent));

            // Message triggers also carry an Implementation attribute. When the event is not a
            // message, both the child element and that attribute are removed.
            if (bpmnStartEvent.IsEventTypeMessage)
            {
                this.MakeOrGetTriggerResultMessage().Update(bpmnStartEvent.GetEventDetail());
                XPDLUtil.Instance.UpdateImplementation(bpmnStartEvent.GetEventDetail().GetAttributeByName("Implementation"), this);
            }
            else
            {
                this.RemoveChildElement("TriggerResultMessage");
                this.RemoveAttribute("Implementation");
            }
            if (bpmnStartEvent.IsEventTypeTimer)
            {
                this.MakeOrGetTriggerTimer().Update(bpmnStartEvent.GetEventDetail());
            }
            else
            {
                this.RemoveChildElement("TriggerTimer");
            }
            // Conditional events are written as a TriggerRule child. ImportTo maps the Trigger
            // value "Rule" back through the same child.
            if (bpmnStartEvent.IsEventTypeConditional)
            {
                this.MakeOrGetTriggerRule().Update(bpmnStartEvent.GetEventDetail());
            }
            else
            {
                this.RemoveChildElement("TriggerRule");
            }
            if (bpmnStartEvent.IsEventTypeLink)
            {
                this.MakeOrGetTriggerResultLink().Update(bpmnStartEvent.GetEventDetail());
            }
            else
            {
                this.RemoveChildElement("TriggerResultLink");
            }
            if (bpmnStartEvent.IsEventTypeMultiple)
            {
                // Multiple triggers pass all event details, not just a single one.
                this.MakeOrGetTriggerMultiple().Update(bpmnStartEvent.GetEventDetails());
            }
            else
            {
                this.RemoveChildElement("TriggerMultiple");
            }
        }

        /// <summary>
        /// These accessors cast the element for each trigger child name to its trigger type.
        /// </summary>
        public XPDLTriggerResultMessage MakeOrGetTriggerResultMessage()
        {
            return (XPDLTriggerResultMessage)this.MakeOrGet("TriggerResultMessage");
        }

        public XPDLTriggerTimer MakeOrGetTriggerTimer()
        {
            return (XPDLTriggerTimer)this.MakeOrGet("TriggerTimer");
        }

        public XPDLTriggerRule MakeOrGetTriggerRule()
        {
            return (XPDLTriggerRule)this.MakeOrGet("TriggerRule");
        }

        public XPDLTriggerResultLink MakeOrGetTriggerResultLink()
        {
            return (XPDLTriggerResultLink)this.MakeOrGet("TriggerResultLink");
        }

        public XPDLTriggerMultiple MakeOrGetTriggerMultiple()
        {
            return (XPDLTriggerMultiple)this.MakeOrGet("TriggerMultiple");
        }

        /// <summary>
        /// Only one trigger child is read, chosen by the Trigger attribute. For example,
        /// Trigger="Timer" imports from TriggerTimer only. "None" sets the event type directly. Any
        /// other value, including a missing attribute, returns false and leaves the event
        /// unchanged.
        /// </summary>
        public Boolean ImportTo(BPMNStartEvent bpmnStartEvent)
        {
            String type = this.GetAttribute("Trigger");
            if (type == "None")
            {
                bpmnStartEvent.SetEventTypeNone();
            }
            else if (type == "Message")
            {
                this.MakeOrGetTriggerResultMessage().ImportTo(bpmnStartEvent);
            }
            else if (type == "Timer")
            {
                this.MakeOrGetTriggerTimer().ImportTo(bpmnStartEvent);
            }
            else if (type == "Rule")
            {
                this.MakeOrGetTriggerRule().ImportTo(bpmnStartEvent);
            }
            else if (type == "Link")
            {
                this.MakeOrGetTriggerResultLink().ImportTo(bpmnStartEvent);
            }
            else if (type == "Multiple")
            {
                this.MakeOrGetTriggerMultiple().ImportTo(bpmnStartEvent);
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
