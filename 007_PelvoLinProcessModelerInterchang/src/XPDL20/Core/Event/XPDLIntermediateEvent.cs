/*
 * Converts a BPMN intermediate event to the XPDL IntermediateEvent element and back. Update writes
 * the Trigger and Target attributes, then for each event-type flag either updates the matching
 * child element or removes it, so children left over from an earlier type do not remain. ImportTo
 * registers the element with the relation updater, reads Trigger and hands the event to the
 * matching child. Target is stored only as an external id, so it is resolved later in
 * UpdateRelations, once all model elements exist.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
	public class XPDLIntermediateEvent :  XPDLElement, IRelationUpdatable
	{
		public XPDLIntermediateEvent(XPDLDocument document, bool isLoading) : base("IntermediateEvent", document, isLoading) { }

		public void Update(BPMNIntermediateEvent bpmnIntermediateEvent)
		{
			SetAttribute("Trigger", XPDLEvent.EventDetailTypeToXpdl(bpmnIntermediateEvent));

			if (bpmnIntermediateEvent.HasTarget())
			{
				// Stores the target's external id rather than the object; UpdateRelations turns it
				// back into an activity.
				SetAttribute("Target", bpmnIntermediateEvent.GetTarget().GetExternalId());
			}
			else
			{
				RemoveAttribute("Target");
			}


			// The message case also writes an Implementation attribute, so the else branch removes
			// both the child and the attribute.
			if (bpmnIntermediateEvent.IsEventTypeMessage) {
				MakeOrGetTriggerResultMessage().Update(bpmnIntermediateEvent.GetEventDetail());
				XPDLUtil.Instance.UpdateImplementation(bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("Implementation"), this);
			}
			else
			{
				RemoveChildElement("TriggerResultMessage");
				RemoveAttribute("Implementation");
			}
			// The flags are tested in separate ifs, not an else-if chain, so if several were true
			// each matching child would be written.
			if (bpmnIntermediateEvent.IsEventTypeTimer) {
				MakeOrGetTriggerTimer().Update(bpmnIntermediateEvent.GetEventDetail());
			}
			else 
			{
				RemoveChildElement("TriggerTimer");
			}
			if (bpmnIntermediateEvent.IsEventTypeError) {
				MakeOrGetResultError().Update(bpmnIntermediateEvent.GetEventDetail());
			}
			else 
			{
				RemoveChildElement("ResultError");
			}
			if (bpmnIntermediateEvent.IsEventTypeCompensation) {
				MakeOrGetResultCompensation().Update(bpmnIntermediateEvent.GetEventDetail());
			}
			else 
			{
				RemoveChildElement("ResultCompensation");
			}
			if (bpmnIntermediateEvent.IsEventTypeConditional) {
				MakeOrGetTriggerRule().Update(bpmnIntermediateEvent.GetEventDetail());
			}
			else 
			{
				RemoveChildElement("TriggerRule");
			}
			if (bpmnIntermediateEvent.IsEventTypeLink) {
				MakeOrGetTriggerResultLink().Update(bpmnIntermediateEvent.GetEventDetail());
			}
			else 
			{
				RemoveChildElement("TriggerResultLink");
			}
			if (bpmnIntermediateEvent.IsEventTypeMultiple) {
				// Multiple passes the whole list of event details, while the other cases pass a
				// single detail.
				MakeOrGetTriggerIntermediateMultiple().Update(bpmnIntermediateEvent.GetEventDetails());
			}
			else 
			{
				RemoveChildElement("TriggerIntermediateMultiple");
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

		public XPDLTriggerIntermediateMultiple MakeOrGetTriggerIntermediateMultiple()
		{
			return (XPDLTriggerIntermediateMultiple)MakeOrGet("TriggerIntermediateMultiple");
		}

		public bool ImportTo(BPMNIntermediateEvent bpmnIntermediateEvent, XPDLRelationUpdater xpdlRelationUpdater)
		{
			// Registration comes before the Trigger check, so the event is registered even when
			// the method then returns false.
			xpdlRelationUpdater.RegisterForRelationUpdate(this, bpmnIntermediateEvent);
			string eventType = GetAttribute("Trigger");
			// The exact-case string comparisons mean that a value such as "message" matches no
			// branch.
			if (eventType == "None") 
			{
				bpmnIntermediateEvent.SetEventTypeNone();
			} 
			else if (eventType == "Message") 
			{
				MakeOrGetTriggerResultMessage().ImportTo(bpmnIntermediateEvent);
			}
			else if (eventType == "Timer") 
			{
				MakeOrGetTriggerTimer().ImportTo(bpmnIntermediateEvent);
			}
			else if (eventType == "Error") 
			{
				MakeOrGetResultError().ImportTo(bpmnIntermediateEvent);
			}
			else if (eventType == "Cancel") 
			{
				bpmnIntermediateEvent.SetEventTypeCancel();
			}
			else if (eventType == "Compensation") 
			{
				// Compensation and Multiple also receive the relation updater, so these children
				// can register references of their own.
				MakeOrGetResultCompensation().ImportTo(bpmnIntermediateEvent, xpdlRelationUpdater);
			}
			else if (eventType == "Rule") 
			{
				MakeOrGetTriggerRule().ImportTo(bpmnIntermediateEvent);
			}
			else if (eventType == "Link") 
			{
				MakeOrGetTriggerResultLink().ImportTo(bpmnIntermediateEvent);
			}
			else if (eventType == "Multiple") 
			{
				MakeOrGetTriggerIntermediateMultiple().ImportTo(bpmnIntermediateEvent, xpdlRelationUpdater);
			}
			else 
			{
				// An unknown Trigger value leaves the event type unset and reports false to the
				// caller.
				return false;
			}
			return true;
		}

		public void UpdateRelations(IBPMNAttributeValue bpmnAttrValue, BPMNElementModel bpmnElementModel)
		{
			// Without a Target attribute, or when no activity has that id, the event's target is
			// left as it was. Elements that are not activities never match, even if their id is
			// equal.
			if (bpmnAttrValue is BPMNIntermediateEvent && HasAttribute("Target"))
			{
				string target = GetAttribute("Target");
				foreach (BPMNElement bpmnElement in bpmnElementModel.Elements) 
				{
					if (bpmnElement is BPMNActivity && bpmnElement.GetExternalId() == target) 
					{
						((BPMNIntermediateEvent)bpmnAttrValue).SetTarget(bpmnElement);
						// The first matching activity is used and the search stops there.
						return;
					}
				}
			}
		}
	}
}
