/*
 * Flags signal events when converting to XPDL 2.0. Each override walks the event details of a
 * start, end or intermediate event and adds that event kind's signal violation on the first detail
 * typed "Signal".
 */
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Validation
{
	/// <summary>
	/// Validator for interchanging from XPDL 1.0 to XPDL 2.0
	/// </summary>
	public class InterValidator : XPDLValidator
	{
		public InterValidator()
		{
		}

		public override void Validate(BPMNStartEvent startEvent)
		{
			// signal events are not supported in XPDL 2.0
			foreach (BPMNEventDetail eventDetail in startEvent.GetEventDetails())
			{
				// The comparison is exact and case-sensitive, so a detail typed "signal" would not
				// match.
				if (eventDetail.EventDetailType == "Signal")
				{
					startEvent.AddViolation(TViolationCode.STARTEVENT_SIGNAL);
					// Stopping here means an event with several signal details gets one violation
					// rather than one per detail.
					break;
				}
			}
		}

		public override void Validate(BPMNEndEvent endEvent)
		{
			// signal events are not supported in XPDL 2.0
			foreach (BPMNEventDetail eventDetail in endEvent.GetEventDetails())
			{
				if (eventDetail.EventDetailType == "Signal")
				{
					endEvent.AddViolation(TViolationCode.ENDEVENT_SIGNAL);
					break;
				}
			}
		}

		public override void Validate(BPMNIntermediateEvent intermediateEvent)
		{
			// signal events are not supported in XPDL 2.0
			foreach (BPMNEventDetail eventDetail in intermediateEvent.GetEventDetails())
			{
				if (eventDetail.EventDetailType == "Signal")
				{
					// Events with no details, or only non-signal ones, get no violation.
					intermediateEvent.AddViolation(TViolationCode.INTERMEDIATEEVENT_SIGNAL);
					break;
				}
			}
		}
	}
}
