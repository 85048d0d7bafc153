/*
 * Adds XPDL export violations to BPMN start events, intermediate events and activities; some of
 * the rules apply only when CarnotSupport is on.
 */
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Validation
{
	public class InterValidator : XPDLValidator
	{
		public InterValidator() : base()
		{
		}

		public override void Validate(BPMNStartEvent startEvent)
		{
			// Only a triggered start event inside a sub-process is flagged, and only under Carnot
			// support.
			if (this.CarnotSupport && 
				startEvent.IsInsideSubProcess() && 
				!startEvent.IsEventTypeNone)
			{
				startEvent.AddViolation(TViolationCode.XPDL_001_Start_Event_Is_Not_Allowed);
			}
		}

		public override void Validate(BPMNIntermediateEvent intermediateEvent)
		{
			// Without a target, only link events pass; under Carnot support an error event also
			// gets a second violation.
			if (!intermediateEvent.HasTarget())
			{
				if (!intermediateEvent.IsEventTypeLink)
				{
					intermediateEvent.AddViolation(TViolationCode.XPDL_002_Target_Event_Is_Not_Supported);
				}

				if (this.CarnotSupport && intermediateEvent.IsEventTypeError)
				{
					intermediateEvent.AddViolation(TViolationCode.XPDL_013_Start_Event_Is_Not_Supported);
				}
			}
			else
			{
				// With a target, only error and timer events pass, so a message event under Carnot
				// support collects both 003 and 012.
				if (!intermediateEvent.IsEventTypeError && 
					!intermediateEvent.IsEventTypeTimer)
				{
					intermediateEvent.AddViolation(TViolationCode.XPDL_003_Intermediate_Event_Is_Not_Supported);
				}

				if (this.CarnotSupport && intermediateEvent.IsEventTypeMessage)
				{
					intermediateEvent.AddViolation(TViolationCode.XPDL_012_End_Event_Is_Not_Supported);
				}
			}
		}

		public override void Validate(BPMNActivity activity)
		{
			// Flags an activity that has border events and also more than one outgoing sequence
			// flow.
			if (activity.GetBorderIntermediateEvents(false).Count > 0 && activity.CountOutgoingSequenceFlows() > 1)
			{
				activity.AddViolation(TViolationCode.XPDL_005_Outgoing_Sequence_Flows_Are_Not_Supported);
			}
		}
	}
}
