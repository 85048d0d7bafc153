/*
 * Maps a BPMN end event to an XPDL 2.0 EndEvent element and back. Update first writes the Result
 * attribute. Then, for each of message, error, compensation, link and multiple, it either creates
 * or reuses the matching child and fills it from the event detail, or removes that child, so
 * children left from an earlier result type disappear. ImportTo reads Result back and either sets
 * a plain event type or hands off to the matching child, creating it if it is absent. The
 * MakeOrGet accessors cast whatever MakeOrGet returns for the child name.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Event
{
	// <EndEvent Result="Terminate">
	//	<TriggerResultMessage CatchThrow = "THROW">
	//		<OperationRef Id="XV1O" />
	//		<DataMapping Id="DM5" Direction="IMPORT">
	//			<Source>Proc_XV1Input</Source>
	//			<Target>Input</Target>
	//		</DataMapping>
	//	</TriggerResultMessage>
	//	<ResultError Error="XV1Error">
	//		<DataMapping Id="DM5" Direction="IMPORT">
	//			<Source>Proc_XV1Input</Source>
	//			<Target>Input</Target>
	//		</DataMapping>
	//	</ResultError>
	//	<ResultCompensation ActivityId="XP333A6763163210CE99438320E431037E125F" WaitForCompletion = "YES" />
	//	<TriggerResultLink LinkId="Lx1" />
    //	<ResultMultiple>
    //		<Type Result = "Message" />
    //		<Type Result = "Error" />
    //	</ResultMultiple>
	// </EndEvent>

	public class XPDLEndEvent : XPDLElement
	{
		/// <summary>
		/// Passes isLoading through to the base unchanged.
		/// </summary>
		public XPDLEndEvent(XPDLDocument document, bool isLoading) : base("EndEvent", document, isLoading)
		{
		}

		public void Update(BPMNEndEvent bpmnEndEvent)
		{
			// The Result text comes from XPDLEvent.EventDetailTypeToXpdl; ImportTo must recognise
			// every value it produces, or reading the file back returns false.
			SetAttribute("Result", XPDLEvent.EventDetailTypeToXpdl(bpmnEndEvent));

			if (bpmnEndEvent.IsEventTypeMessage)
			{
				MakeOrGetTriggerResultMessage().Update(bpmnEndEvent.GetEventDetail());
				// Only message events carry an Implementation taken from the event detail; every
				// other type has that attribute removed.
				XPDLUtil.Instance.UpdateImplementation(bpmnEndEvent.GetEventDetail().GetAttributeByName("Implementation"), this);
			}
			else
			{
				RemoveChildElement("TriggerResultMessage");
				RemoveAttribute("Implementation");
			}

			if (bpmnEndEvent.IsEventTypeError)
			{
				MakeOrGetResultError().Update(bpmnEndEvent.GetEventDetail());
			}
			else
			{
				RemoveChildElement("ResultError");
			}

			if (bpmnEndEvent.IsEventTypeCompensation)
			{
				MakeOrGetResultCompensation().Update(bpmnEndEvent.GetEventDetail());
			}
			else
			{
				RemoveChildElement("ResultCompensation");
			}

			if (bpmnEndEvent.IsEventTypeLink)
			{
				MakeOrGetTriggerResultLink().Update(bpmnEndEvent.GetEventDetail());
			}
			else
			{
				RemoveChildElement("TriggerResultLink");
			}

			if (bpmnEndEvent.IsEventTypeMultiple)
			{
				// Multiple takes the whole list from GetEventDetails rather than a single detail.
				MakeOrGetResultMultiple().Update(bpmnEndEvent.GetEventDetails());
			}
			else
			{
				RemoveChildElement("ResultMultiple");
			}
		}

		public XPDLTriggerResultMessage MakeOrGetTriggerResultMessage()
		{
			return (XPDLTriggerResultMessage)MakeOrGet("TriggerResultMessage");
		}

		public XPDLResultError MakeOrGetResultError()
		{
			return (XPDLResultError)MakeOrGet("ResultError");
		}

		public XPDLResultCompensation MakeOrGetResultCompensation()
		{
			return (XPDLResultCompensation)MakeOrGet("ResultCompensation");
		}

		public XPDLTriggerResultLink MakeOrGetTriggerResultLink()
		{
			return (XPDLTriggerResultLink)MakeOrGet("TriggerResultLink");
		}

		public XPDLResultMultiple MakeOrGetResultMultiple()
		{
			return (XPDLResultMultiple)MakeOrGet("ResultMultiple");
		}

		public bool ImportTo(BPMNEndEvent bpmnEndEvent, XPDLRelationUpdater xpdlRelationUpdater)
		{
			// Comparisons are exact and case-sensitive, so "terminate" in lower case falls through
			// to false. None, Cancel and Terminate set the type directly; the other types depend
			// on their child element, which is created empty if the file has none.
			string resultType = GetAttribute("Result");
			if (resultType == "None")
			{
				bpmnEndEvent.SetEventTypeNone();
			}
			else if (resultType == "Message")
			{
				MakeOrGetTriggerResultMessage().ImportTo(bpmnEndEvent);
			}
			else if (resultType == "Error")
			{
				MakeOrGetResultError().ImportTo(bpmnEndEvent);
			}
			else if (resultType == "Cancel")
			{
				bpmnEndEvent.SetEventTypeCancel();
			}
			else if (resultType == "Compensation")
			{
				// Only compensation and multiple receive the relation updater.
				MakeOrGetResultCompensation().ImportTo(bpmnEndEvent, xpdlRelationUpdater);
			}
			else if (resultType == "Link")
			{
				MakeOrGetTriggerResultLink().ImportTo(bpmnEndEvent);
			}
			else if (resultType == "Terminate")
			{
				bpmnEndEvent.SetEventTypeTerminate();
			}
			else if (resultType == "Multiple")
			{
				MakeOrGetResultMultiple().ImportTo(bpmnEndEvent, xpdlRelationUpdater);
			}
			else
			{
				// An unrecognised Result leaves the event unchanged and reports false to the
				// caller.
				return false;
			}
			return true;
		}
	}
}
