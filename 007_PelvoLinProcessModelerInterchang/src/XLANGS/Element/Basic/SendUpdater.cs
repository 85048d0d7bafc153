/*
 * Turns one XLANGS send element into a single BPMN flow object. The object is a message end event
 * when the element is the end activity, and otherwise a task whose TaskType is Send. Update only
 * refreshes the parent link.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic {
	public class SendUpdater : BasicUpdater {

		public SendUpdater(XLANGSElement xlangsElement)
			: base( xlangsElement ) {
		}

		public void Update()
		{
			UpdateParentLink();
		}


    public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, out BPMNFlowObject startFlowObject,
                            out BPMNSequenceFlow outgoingSequenceFlow)
    {
      BPMNFlowObject endElement;
      // The end-activity check comes first, so a send that closes the orchestration ends the flow
      // instead of leaving a dangling task.
      if (XlangsElement.IsEndActivity())
      {
        endElement = BPMNElementFactory.GetInstance().CreateEndEvent();        
        ((BPMNEndEvent)endElement).SetEventTypeMessage();
      }
      else
      {
        endElement = BPMNElementFactory.GetInstance().CreateTask();
        endElement.GetAttributeByName("TaskType").SetStringAttributeValue("Send");
      }
      XLANGSUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, endElement, XlangsElement);
      // A send maps to exactly one flow object, so the same object is the fragment's entry and its
      // exit, and the caller chains onward from the returned sequence flow.
      startFlowObject = endElement;
      outgoingSequenceFlow = XlangsElement.AddOutgoingSequenceFlow(endElement);
    }
	}
}
