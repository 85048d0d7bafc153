/*
 * Maps BPMN error events to an XLANGS Throw element and back. Export copies the event's ErrorCode
 * attribute into a ThrownReference property. ConvertInto creates an error end event when the
 * element is an end activity and an error intermediate event otherwise, and restores ErrorCode
 * from ThrownReference when that property exists. It then registers the new event in the
 * containing pool or subprocess and returns it along with its new outgoing sequence flow.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
	/// <summary>
	///  updates XLANGS element <Throw> for BPMN end events.
	/// </summary>
	public class ThrowUpdater : ElementUpdater
	{
		public ThrowUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		public XLANGSElement UpdateElement(BPMNEndEvent bpmnEndEvent)
		{
			// Common element data is written by the base updater before the Throw-specific
			// property.
			base.UpdateElement(bpmnEndEvent);

			this.XlangsElement.SetProperty("ThrownReference", bpmnEndEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue());

			return this.XlangsElement;
		}

		public XLANGSElement UpdateElement(BPMNIntermediateEvent bpmnIntermediateEvent)
		{
			base.UpdateElement(bpmnIntermediateEvent);

			this.XlangsElement.SetProperty("ThrownReference", bpmnIntermediateEvent.GetEventDetail().GetAttributeByName("ErrorCode").GetStringAttributeValue());

			return this.XlangsElement;
		}

		/// <summary>
		/// Returns the created event as the start object and its new outgoing flow, so the caller
		/// can attach the next converted element.
		/// </summary>
		public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject, out BPMNSequenceFlow outgoingSequenceFlow)
		{
			BPMNFlowObject convertedBpmnFlowObject;
			if (this.XlangsElement.IsEndActivity())
			{
				convertedBpmnFlowObject = BPMNElementFactory.GetInstance().CreateEndEvent();
				((BPMNEndEvent)convertedBpmnFlowObject).SetEventTypeError();

				// Without the property, ErrorCode keeps the value the new event was created with.
				if (this.XlangsElement.HasProperty("ThrownReference"))
				{
					((BPMNEndEvent)convertedBpmnFlowObject).GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(this.XlangsElement.GetProperty("ThrownReference").ValueAttr);
				}
			}
			else
			{
				convertedBpmnFlowObject = BPMNElementFactory.GetInstance().CreateIntermediateEvent();
				((BPMNIntermediateEvent)convertedBpmnFlowObject).SetEventTypeError();

				if (this.XlangsElement.HasProperty("ThrownReference"))
				{
					((BPMNIntermediateEvent)convertedBpmnFlowObject).GetEventDetail().GetAttributeByName("ErrorCode").SetStringAttributeValue(this.XlangsElement.GetProperty("ThrownReference").ValueAttr);
				}
			}

			// The event must be registered in the pool or subprocess before its outgoing flow is
			// added.
			XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, convertedBpmnFlowObject, this.XlangsElement);
			startFlowObject = convertedBpmnFlowObject;
			outgoingSequenceFlow = this.XlangsElement.AddOutgoingSequenceFlow(convertedBpmnFlowObject);
		}
	}
}
