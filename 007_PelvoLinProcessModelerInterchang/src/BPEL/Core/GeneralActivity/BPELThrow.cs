/*
 * Maps a BPEL throw activity to and from BPMN error events. The constructors build the element
 * from an end event, an intermediate event or a bare fault name, and store a non-empty ErrorCode
 * as faultName after turning it into a valid QName. ConvertInto works in the other direction. It
 * creates an error end event when this throw ends its path and an intermediate error event
 * otherwise, registers that event, and attaches an outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
	public class BPELThrow : BPELActivity
	{
		/// <summary>
		/// Only target and source children are allowed, in this order.
		/// </summary>
		static private string[] ThrowChildNameOrder =	{
															"target",
															"source"
														};

		protected override string[] ChildNameOrder
		{
			get { return ThrowChildNameOrder; }
		}

		public BPELThrow(BPELDocument document, bool isLoading) : base("throw", document, isLoading)
		{			
		}

		/// <summary>
		/// A null or empty ErrorCode leaves faultName unset, so the throw is written without a
		/// fault name.
		/// </summary>
		public BPELThrow(BPMNEndEvent bpmnEndEvent, BPELDocument document) : base("throw", bpmnEndEvent, document)
		{
			string faultName = bpmnEndEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue();
			if(faultName != null && faultName != "")
			{
				SetAttribute("faultName", XmlNameUtil.Instance.MakeValidQName(faultName));
			}
		}


		public BPELThrow(BPMNIntermediateEvent bpmnIntermediateEvent, BPELDocument document) : base("throw", bpmnIntermediateEvent, document)
		{
			string faultName = bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue();
			if(faultName != null && faultName != "")
			{
				SetAttribute("faultName", XmlNameUtil.Instance.MakeValidQName(faultName));
			}
		}

		/// <summary>
		/// Builds a throw without any BPMN event, passing pmId to the base in place of a BPMN
		/// element.
		/// </summary>
		public BPELThrow(string faultName, string pmId, BPELDocument document) : base("throw", pmId, document)
		{
			if(faultName != null && faultName != "")
			{
				SetAttribute("faultName", XmlNameUtil.Instance.MakeValidQName(faultName));
			}
		}

		public override void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			BPMNFlowObject flowObject;
			// IsEndActivity picks the event kind; both branches copy faultName back into ErrorCode
			// unchanged, so a name made into a valid QName on export comes back in that changed
			// form.
			if(IsEndActivity())
			{
				flowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
				((BPMNEndEvent) flowObject).SetEventTypeError();
				if(HasAttribute("faultName"))
				{
					((BPMNEndEvent) flowObject).GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(GetAttribute("faultName"));
				}
			}
			else
			{
				flowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
				((BPMNIntermediateEvent) flowObject).SetEventTypeError();
				if(HasAttribute("faultName"))
				{
					((BPMNIntermediateEvent) flowObject).GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(GetAttribute("faultName"));
				}
			}

			BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, flowObject, this);

			startFlowObject = flowObject;
			// An outgoing sequence flow is attached even to an end event; the caller receives it
			// through the out parameter.
			outgoingSequenceFlow = AddOutgoingSequenceFlow(flowObject);
		}
	}
}
