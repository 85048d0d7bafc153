/*
 * Builds an XPDL Deadline from the time detail of a BPMN intermediate event, or wraps a Deadline
 * read while loading.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLDeadline : XPDLElement
	{
		public XPDLDeadline(XPDLDocument document, bool isLoading) : base("Deadline", document, isLoading) { }

		public XPDLDeadline(BPMNIntermediateEvent bpmnIntermediateEvent, XPDLDocument document) : base("Deadline", document, false)
		{
			SetAttribute("Execution", "SYNCHR");

			// The event detail is cast to BPMNSupportingType and must carry both a TimeCycle and a
			// TimeDate attribute.
			string timeCycle = ((BPMNSupportingType)bpmnIntermediateEvent.GetEventDetail()).GetAttributeByName("TimeCycle").GetStringAttributeValue();
			string timeDate = ((BPMNSupportingType)bpmnIntermediateEvent.GetEventDetail()).GetAttributeByName("TimeDate").GetStringAttributeValue();
			// A non-empty cycle wins: TimeCycle "" with TimeDate "D" gives "D".
			MakeOrGet("DeadlineCondition").SetInnerText(timeCycle.Length > 0 ? timeCycle : timeDate);

			// The exception is named by the event's external id.
			MakeOrGet("ExceptionName").SetInnerText(bpmnIntermediateEvent.GetExternalId());
		}	

		protected override string[] ChildNameOrder
		{
			get { return XPDLDeadline.DeadlineChildNameOrder; }
		}

		private static string[] DeadlineChildNameOrder = {"DeadlineCondition",
														  "ExceptionName"};
	}
}
