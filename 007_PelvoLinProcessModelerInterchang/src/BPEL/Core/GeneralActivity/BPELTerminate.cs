/*
 * Represents a BPEL terminate activity, built from a BPMN end event, that converts back into a
 * BPMN end event of type terminate.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;


namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity
{
  public class BPELTerminate : BPELActivity
  {
    public BPELTerminate(BPELDocument document, bool isLoading) : base("terminate", document, isLoading) { }
    public BPELTerminate(BPMNEndEvent bpmnEndEvent, BPELDocument document) : base("terminate", bpmnEndEvent, document) { }

    public override void ConvertInto(BPMNPool containingPool, 
				     BPMNSubProcess containingSubProcess, 
				     out BPMNFlowObject startFlowObject, 
				     out BPMNSequenceFlow outgoingSequenceFlow)
    {
      BPMNEndEvent bpelTerminateEndEvent = BPMNElementFactory.GetInstance().CreateEndEvent();
 
      BPELUtil.Instance.UpdateConvertedBpmnElement(containingPool, containingSubProcess, bpelTerminateEndEvent, this);
      bpelTerminateEndEvent.SetEventTypeTerminate();

      startFlowObject = bpelTerminateEndEvent;

      // An end event has no successor, so no outgoing flow is returned, unlike BPELEmpty; a caller
      // cannot chain anything after it.
      outgoingSequenceFlow = null;
    }
  }
}
