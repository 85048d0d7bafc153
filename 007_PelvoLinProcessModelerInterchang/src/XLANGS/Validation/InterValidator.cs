/*
 * Checks BPMN elements against rules that XLANGS export needs, and records each broken rule as a
 * violation on the element. Neither check throws an exception or stops at the first violation, so
 * one element can collect several violations.
 */
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

using PelvoLin.ProcessModeler.Interchange.XLANGS.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Validation
{
	public class InterValidator : XLANGSValidator
	{
		// constructor ===========================================
		
		public InterValidator(){}
			
		// validation ============================================
				
		public override void Validate(BPMNIntermediateEvent intermediateEvent)
		{			
			// A link event may have incoming flows or outgoing flows, but not both.
			if (intermediateEvent.IsEventTypeLink && intermediateEvent.CountIncomingSequenceFlows() > 0 && intermediateEvent.CountOutgoingSequenceFlows() > 0)
			{
				intermediateEvent.AddViolation(TViolationCode.XlangsLinkEventWithIncomingAndOutgoingFlows);
			}
			// When an event has no target, a message or timer event needs exactly one incoming
			// flow. Zero or two incoming flows are both flagged. Other event types are not checked
			// here.
			if (!intermediateEvent.HasTarget() && intermediateEvent.CountIncomingSequenceFlows() != 1)
			{
				if (intermediateEvent.IsEventTypeMessage || intermediateEvent.IsEventTypeTimer)
				{
					intermediateEvent.AddViolation(TViolationCode.XlangsIntermediateEventNeedsOneIncomingFlow);
				}
			}
		}

		/// <summary>
		/// Sorts the outgoing flows into three groups: no condition, expression condition, and
		/// every other condition type.
		/// </summary>
		public override void Validate(BPMNActivity activity)
		{
			int noOfNONE = 0;
			int noOfEXPRESSION = 0;
			int noOfOTHERWISE = 0;
			foreach (BPMNSequenceFlow sequenceFlow in activity.GetOutgoingSequenceFlows())
			{
				if (sequenceFlow.IsConditionTypeNone())
				{
					noOfNONE++;
				}
				else if (sequenceFlow.IsConditionTypeExpression())
				{
					noOfEXPRESSION++;
				}
				else
				{
					noOfOTHERWISE++;
				}
			}
			// An activity may have at most one flow in the third group, and may not mix
			// unconditioned flows with expression flows. Two expression flows plus one other flow
			// pass. One unconditioned flow plus one expression flow is flagged.
			if (noOfOTHERWISE > 1 || (noOfNONE > 0 && noOfEXPRESSION > 0))
			{
				activity.AddViolation(TViolationCode.XlangsActivityMixedOutgoingConditions);
			}
		}
	}
}
